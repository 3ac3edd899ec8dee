// Stands in for UnityEngine.AssetBundle: a bundle opened from a file that exists; its assets are read as
// Resources.Load reads them (from Resources/), by name and type.
using System;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public static AssetBundle CreateFromFile(string path)
		{
			if (!System.IO.File.Exists(path))
				return null;
			AssetBundle bundle = new AssetBundle();
			bundle.name = System.IO.Path.GetFileNameWithoutExtension(path);
			return bundle;
		}

		public Object Load(string name, Type type) { return Resources.Load(name, type); }
	}
}
