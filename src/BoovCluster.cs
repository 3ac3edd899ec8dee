/*
 * Holds a group of Boovs stuck together with tar. Awake gives each child an index id and adds a
 * Tar sprite to it. It links children closer than 110 units and spawns one TarConnector per linked
 * pair, kept in _connectors. RemoveChild frees one boov and recycles its connectors. Unless the
 * cluster body is kinematic, AdjustCluster then moves any part no longer joined into a new
 * cluster, and the cluster destroys itself once it has no Boov children.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoovCluster : LevelObject
{
	public GameObject BoovPrefab;

	public bool Preplaced;

	/// <summary>
	/// Keyed "idA-idB" by ClusterId; each pair is stored under one order only, so every lookup
	/// tries both orders.
	/// </summary>
	private Dictionary<string, LevelObject> _connectors = new Dictionary<string, LevelObject>();

	protected override void Awake()
	{
		base.Awake();
		IsRecyclable = false;
		Boov[] componentsInChildren = GetComponentsInChildren<Boov>();
		SetBoovsId(componentsInChildren);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Boov boov = componentsInChildren[i];
			Transform transform = boov.transform;
			boov.IsInCluster = true;
			boov.IsRecyclable = false;
			Transform tarTransform = (Object.Instantiate(Resources.Load("Tar", typeof(GameObject))) as GameObject).transform;
			tarTransform.name = "Tar";
			tarTransform.parent = transform;
			tarTransform.localPosition = new Vector3(0f, 0f, -1f);
			tarTransform.localScale = Vector3.one;
			// Every ordered pair is visited, so both boovs of a close pair list each other in
			// LinkedBoovs. The second SetSpriteConnector call for a pair finds the key and
			// returns. With boovs at x 0, 100 and 200, pairs 0–1 and 1–2 link, and 0–2 does not.
			for (int j = 0; j < componentsInChildren.Length; j++)
			{
				if (i != j && IsNeighbour(boov, componentsInChildren[j]))
				{
					boov.LinkedBoovs.Add(componentsInChildren[j]);
					SetSpriteConnector(boov, componentsInChildren[j]);
				}
			}
		}
	}

	private void Update()
	{
		Boov[] componentsInChildren = GetComponentsInChildren<Boov>();
		if (componentsInChildren.Length < 1)
		{
			Object.Destroy(CachedGameObject);
		}
	}

	public void RemoveChild(Boov boov)
	{
		boov.CachedTransform.parent = LevelManager.Instance.LevelObjectsParent;
		tk2dSprite[] componentsInChildren = boov.GetComponentsInChildren<tk2dSprite>();
		foreach (tk2dSprite sprite in componentsInChildren)
		{
			// Destroys only the tk2dSprite component on Tar children, not their GameObjects.
			if (sprite.name.Contains("Tar"))
			{
				Object.Destroy(sprite);
			}
		}
		boov.CachedGameObject.AddComponent<Rigidbody2D>();
		// The removed boov keeps its own LinkedBoovs list; AdjustCluster uses it to start a search
		// from each former neighbour.
		for (int j = 0; j < boov.LinkedBoovs.Count; j++)
		{
			boov.LinkedBoovs[j].LinkedBoovs.Remove(boov);
			string key = boov.ClusterId + "-" + boov.LinkedBoovs[j].ClusterId;
			string key2 = boov.LinkedBoovs[j].ClusterId + "-" + boov.ClusterId;
			if (_connectors.TryGetValue(key, out var value))
			{
				LevelManager.Instance.RecycleObject(_connectors[key]);
				_connectors.Remove(key);
			}
			else if (_connectors.TryGetValue(key2, out value))
			{
				LevelManager.Instance.RecycleObject(_connectors[key2]);
				_connectors.Remove(key2);
			}
		}
		BoovClusterManager.Instance.RemoveBoovInList(boov);
		if (!CachedRigidBody.isKinematic)
		{
			AdjustCluster(boov);
		}
	}

	private void AdjustCluster(Boov removedBoov)
	{
		List<List<Boov>> connectedGroups = new List<List<Boov>>();
		List<Boov> connectedBoovs = new List<Boov>();
		// connectedBoovs is reused and cleared for each neighbour, so each result is copied into
		// its own list first.
		for (int i = 0; i < removedBoov.LinkedBoovs.Count; i++)
		{
			removedBoov.LinkedBoovs[i].GetAllConnectedBoovs(ref connectedBoovs);
			List<Boov> group = new List<Boov>();
			foreach (Boov item in connectedBoovs)
			{
				group.Add(item);
			}
			connectedGroups.Add(group);
			connectedBoovs.Clear();
		}
		// Drops any later group whose members all appear in an earlier group; the last index is
		// skipped since nothing follows it.
		for (int j = 0; j < connectedGroups.Count; j++)
		{
			if (j == connectedGroups.Count - 1)
			{
				continue;
			}
			for (int k = j + 1; k < connectedGroups.Count; k++)
			{
				if (CompareLists(connectedGroups[j], connectedGroups[k]))
				{
					connectedGroups.RemoveAt(k);
					k--;
				}
			}
		}
		// A single group means the former neighbours are still joined, so this cluster stays
		// whole.
		if (connectedGroups.Count <= 1)
		{
			return;
		}
		// Group 0 stays here and every other group moves to a new BoovCluster with its own
		// Rigidbody2D. If the removed boov linked A and B and no path now joins them, A's group
		// stays and B's group moves.
		for (int l = 1; l < connectedGroups.Count; l++)
		{
			GameObject gameObject = new GameObject();
			Transform transform = gameObject.transform;
			gameObject.name = "BoovCluster";
			// AddComponent runs the new cluster's Awake at once, before any boov is parented to
			// it, so it finds no children and the moved boovs keep their ClusterIds.
			BoovCluster boovCluster = gameObject.AddComponent<BoovCluster>();
			gameObject.AddComponent<Rigidbody2D>();
			transform.parent = LevelManager.Instance.LevelObjectsParent;
			for (int m = 0; m < connectedGroups[l].Count; m++)
			{
				connectedGroups[l][m].CachedTransform.parent = transform;
				for (int n = 0; n < connectedGroups[l][m].LinkedBoovs.Count; n++)
				{
					string key = connectedGroups[l][m].ClusterId + "-" + connectedGroups[l][m].LinkedBoovs[n].ClusterId;
					string key2 = connectedGroups[l][m].LinkedBoovs[n].ClusterId + "-" + connectedGroups[l][m].ClusterId;
					if (_connectors.TryGetValue(key, out var value))
					{
						// Connectors between moved boovs follow them and are registered under the
						// same key in the new cluster.
						value.CachedTransform.parent = transform;
						boovCluster.AddConnectorToCluster(value, key);
					}
					else if (_connectors.TryGetValue(key2, out value))
					{
						value.CachedTransform.parent = transform;
						boovCluster.AddConnectorToCluster(value, key2);
					}
				}
			}
		}
	}

	public void AddConnectorToCluster(LevelObject tarConnector, string key)
	{
		_connectors[key] = tarConnector;
	}

	/// <summary>
	/// True when every item of list1 is in list2; an empty list1 gives true.
	/// </summary>
	private bool CompareLists(List<Boov> list1, List<Boov> list2)
	{
		foreach (Boov item in list1)
		{
			if (!list2.Contains(item))
			{
				return false;
			}
		}
		return true;
	}

	private void SetBoovsId(Boov[] boovs)
	{
		for (int i = 0; i < boovs.Length; i++)
		{
			boovs[i].ClusterId = i.ToString();
		}
	}

	private bool IsNeighbour(LevelObject obj1, LevelObject obj2)
	{
		if (obj1 == null)
		{
			return true;
		}
		// Distance in the xy plane only; z is ignored.
		return Vector2.Distance(obj1.CachedTransform.position, obj2.CachedTransform.position) < 110f;
	}

	private void SetSpriteConnector(Boov boov1, Boov boov2)
	{
		string key = boov1.ClusterId + "-" + boov2.ClusterId;
		string key2 = boov2.ClusterId + "-" + boov1.ClusterId;
		if (_connectors.TryGetValue(key, out var value) || _connectors.TryGetValue(key2, out value))
		{
			return;
		}
		float x = Mathf.Lerp(boov1.CachedTransform.position.x, boov2.CachedTransform.position.x, 0.5f);
		float y = Mathf.Lerp(boov1.CachedTransform.position.y, boov2.CachedTransform.position.y, 0.5f);
		value = (Object.Instantiate(Resources.Load("TarConnector", typeof(LevelObject))) as LevelObject);
		value.IsRecyclable = false;
		value.name = "TarConnector";
		value.CachedTransform.parent = CachedTransform;
		value.CachedTransform.position = new Vector3(x, y, 1f);
		float deltaX = boov1.CachedTransform.position.x - boov2.CachedTransform.position.x;
		float deltaY = boov1.CachedTransform.position.y - boov2.CachedTransform.position.y;
		// Atan2 in radians times 57.29578 gives degrees, shifted into 0–360 and then by -90. With
		// boov1 straight above boov2, this gives 90 - 90 = 0.
		float angle = (Mathf.Atan2(deltaY, deltaX) * 57.29578f + 360f) % 360f - 90f;
		value.CachedTransform.Rotate(new Vector3(0f, 0f, 1f), angle);
		tk2dSprite component = value.GetComponent<tk2dSprite>();
		// The integer overload excludes 4, so one of the three connector sprites is picked.
		switch (Random.Range(1, 4))
		{
		case 1:
			component.SetSprite("Tar_Connector_01");
			break;
		case 2:
			component.SetSprite("Tar_Connector_02");
			break;
		case 3:
			component.SetSprite("Tar_Connector_03");
			break;
		}
		_connectors[key] = value;
		LevelManager.Instance.Objects.Add(value);
	}
}
