// Stands in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dClippedSprite, tk2dSlicedSprite) and their
// sprite collection. No art: a sprite keeps its sprite name, colour, scale, clip and dimensions; ids come from one
// shared collection that gives every new name the next id.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData
{
	public static readonly tk2dSpriteCollectionData Default = new tk2dSpriteCollectionData();

	public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Count; i++)
		{
			if (spriteDefinitions[i].name == name)
				return i;
		}
		spriteDefinitions.Add(new tk2dSpriteDefinition { name = name });
		return spriteDefinitions.Count - 1;
	}
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] string _spriteName = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection { get { return tk2dSpriteCollectionData.Default; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	public int spriteId
	{
		get { return Collection.GetSpriteIdByName(_spriteName); }
		set { _spriteName = Collection.spriteDefinitions[value].name; }
	}

	public tk2dSpriteDefinition CurrentSprite { get { return Collection.spriteDefinitions[spriteId]; } }

	public int GetSpriteIdByName(string name)
	{
		return Collection.GetSpriteIdByName(name);
	}

	public void SetSprite(string spriteName)
	{
		_spriteName = spriteName;
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		_spriteName = newCollection.spriteDefinitions[newSpriteId].name;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		_spriteName = spriteName;
	}

	// Local bounds: a sprite with no art is one unit square, times its scale.
	public virtual Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(_scale.x, _scale.y, 0f));
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Vector2 clipBottomLeft = Vector2.zero;
	public Vector2 clipTopRight = Vector2.one;
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);

	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }

	public override Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(_dimensions.x * scale.x, _dimensions.y * scale.y, 0f));
	}
}
