using UnityEngine;

/// <summary>
/// A friend's avatar on the map: a quad whose UVs pick the friend's picture in the avatar atlas.
/// The components are looked up on first use, since the map also reads them on the prefab.
/// </summary>
public class FriendIcon : MonoBehaviour
{
	private Transform _cachedTransform;
	private MeshFilter _cachedMeshFilter;
	private Renderer _cachedRenderer;
	private MapParallax _cachedMapParallax;

	public Transform CachedTransform
	{
		get
		{
			if (_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	public MeshFilter CachedMeshFilter
	{
		get
		{
			if (_cachedMeshFilter == null)
			{
				_cachedMeshFilter = GetComponent<MeshFilter>();
			}
			return _cachedMeshFilter;
		}
	}

	public Renderer CachedRenderer
	{
		get
		{
			if (_cachedRenderer == null)
			{
				_cachedRenderer = GetComponent<Renderer>();
			}
			return _cachedRenderer;
		}
	}

	public MapParallax CachedMapParallax
	{
		get
		{
			if (_cachedMapParallax == null)
			{
				_cachedMapParallax = GetComponent<MapParallax>();
			}
			return _cachedMapParallax;
		}
	}
}
