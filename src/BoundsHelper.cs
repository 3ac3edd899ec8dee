/*
 * Computes bounding boxes over object hierarchies. One method merges tk2d sprite bounds in world
 * space. The other walks mesh filters recursively and gathers their box corners in a chosen root's
 * local space. The public entry seeds min/max sentinels, runs the walk, and returns a default zero
 * Bounds when no mesh was found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoundsHelper
{
	/// <summary>
	/// Sign patterns for the eight box corners; scaling the extents by each one gives a corner's
	/// offset from the center.
	/// </summary>
	private static readonly Vector3[] boxExtents = new Vector3[8]
	{
		new Vector3(-1f, -1f, -1f),
		new Vector3(1f, -1f, -1f),
		new Vector3(-1f, 1f, -1f),
		new Vector3(1f, 1f, -1f),
		new Vector3(-1f, -1f, 1f),
		new Vector3(1f, -1f, 1f),
		new Vector3(-1f, 1f, 1f),
		new Vector3(1f, 1f, 1f)
	};

	public static Bounds GetSpriteBoundsInChildren(GameObject root)
	{
		// Starts as a zero-size box at the root position, so the result always contains that
		// point.
		Bounds result = new Bounds(root.transform.position, Vector3.zero);
		tk2dBaseSprite[] sprites = root.GetComponentsInChildren<tk2dBaseSprite>();
		foreach (tk2dBaseSprite sprite in sprites)
		{
			Bounds bounds = sprite.GetBounds();
			// Only the center is moved to world space; the size keeps the sprite's local scale and
			// ignores rotation.
			bounds.center = sprite.transform.localToWorldMatrix.MultiplyPoint(bounds.center);
			result.Encapsulate(bounds);
		}
		return result;
	}

	private static void GetRendererBoundsInChildren(Matrix4x4 rootWorldToLocal, Vector3[] minMax, HashSet<Transform> ignoreItems, Transform t, bool includeAllChildren)
	{
		if (ignoreItems.Contains(t))
		{
			return;
		}
		MeshFilter meshFilter = t.GetComponent<MeshFilter>();
		if (meshFilter != null && meshFilter.sharedMesh != null)
		{
			Bounds bounds = meshFilter.sharedMesh.bounds;
			// Maps mesh-local points to world space and then into the root's local space.
			Matrix4x4 toRootMatrix = rootWorldToLocal * t.localToWorldMatrix;
			for (int i = 0; i < 8; i++)
			{
				// Transforming all eight corners, not just min and max, keeps the box correct
				// under rotation.
				Vector3 point = bounds.center + Vector3.Scale(bounds.extents, boxExtents[i]);
				Vector3 corner = toRootMatrix.MultiplyPoint(point);
				minMax[0] = Vector3.Min(minMax[0], corner);
				minMax[1] = Vector3.Max(minMax[1], corner);
			}
		}
		for (int j = 0; j < t.childCount; j++)
		{
			Transform child = t.GetChild(j);
			// When includeAllChildren is false, a child with a collider is skipped along with its
			// whole subtree.
			if (includeAllChildren || child.collider == null)
			{
				GetRendererBoundsInChildren(rootWorldToLocal, minMax, ignoreItems, child, includeAllChildren);
			}
		}
	}

	private static Bounds GetRendererBoundsInChildren(Transform root, HashSet<Transform> ignoreItems, Transform transform, bool includeAllChildren)
	{
		Vector3 lowestValue = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		Vector3 highestValue = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		// Index 0 is the running minimum, seeded with float.MaxValue, and index 1 the maximum,
		// seeded with float.MinValue, so the first corner replaces both.
		Vector3[] minMax = new Vector3[2] { highestValue, lowestValue };
		GetRendererBoundsInChildren(root.worldToLocalMatrix, minMax, ignoreItems, transform, includeAllChildren);
		Bounds result = default(Bounds);
		result = new Bounds();
		// Untouched sentinels mean no mesh was visited, and the zero Bounds is returned.
		if (minMax[0] != highestValue && minMax[1] != lowestValue)
		{
			result.SetMinMax(minMax[0], minMax[1]);
		}
		return result;
	}

	public static Bounds GetRendererBoundsInChildren(Transform root, Transform transform)
	{
		// The public overload ignores nothing and follows every child.
		return GetRendererBoundsInChildren(root, new HashSet<Transform>(), transform, includeAllChildren: true);
	}
}
