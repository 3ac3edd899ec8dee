// Stands in for UnityEngine.Texture, Texture2D and RenderTexture: sizes, format and wrap mode; no pixels.
// PackTextures lays the textures out in rows and gives each one's rect in the atlas (0..1 coordinates).
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			return true;
		}

		/// <summary>
		/// Unity scales the textures down when they don't fit within maximumAtlasSize, but this
		/// stub never scales them: it only places them in rows.
		/// </summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			Rect[] placed = new Rect[textures.Length];
			int x = 0, y = 0, rowHeight = 0, usedWidth = 1;
			for (int i = 0; i < textures.Length; i++)
			{
				int w = textures[i] != null ? textures[i].width : 0, h = textures[i] != null ? textures[i].height : 0;
				if (x > 0 && x + w > maximumAtlasSize) { x = 0; y += rowHeight + padding; rowHeight = 0; }
				placed[i] = new Rect(x, y, w, h);
				x += w + padding;
				usedWidth = Math.Max(usedWidth, x - padding);
				rowHeight = Math.Max(rowHeight, h);
			}
			int atlasWidth = PowerOfTwo(usedWidth), atlasHeight = PowerOfTwo(Math.Max(1, y + rowHeight));
			Resize(Math.Min(atlasWidth, maximumAtlasSize), Math.Min(atlasHeight, maximumAtlasSize));
			for (int i = 0; i < placed.Length; i++)
				placed[i] = new Rect(placed[i].x / atlasWidth, placed[i].y / atlasHeight, placed[i].width / atlasWidth, placed[i].height / atlasHeight);
			return placed;
		}

		private static int PowerOfTwo(int n)
		{
			int p = 1;
			while (p < n) p <<= 1;
			return p;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; set; }

		/// <summary>Nothing is drawn, so there is no GPU memory to free.</summary>
		public void Release()
		{
		}
	}
}
