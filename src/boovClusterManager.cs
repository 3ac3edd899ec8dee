/*
 * Lazily created singleton tracking boov clusters, each with an optional index into LevelManager's
 * other-objects counts. RemoveBoovInList drops a boov from every cluster holding it and records an
 * obstacle match per removal. Update then discards emptied clusters, decrements any linked count,
 * and destroys the manager once no clusters remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoovClusterManager : MonoBehaviour
{
	private List<List<Boov>> _clusters = new List<List<Boov>>();

	/// <summary>
	/// Parallel to _clusters: entry i belongs to cluster i, and -1 means no linked index.
	/// </summary>
	private List<int> _indexesInOtherObjectList = new List<int>();

	private static BoovClusterManager _instance = null;

	public static BoovClusterManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// Created on first access, on a new game object named after the type.
				GameObject gameObject = new GameObject(typeof(BoovClusterManager).ToString());
				_instance = gameObject.AddComponent<BoovClusterManager>();
			}
			return _instance;
		}
	}

	private void Update()
	{
		for (int i = 0; i < _clusters.Count; i++)
		{
			if (_clusters[i].Count == 0)
			{
				_clusters.RemoveAt(i);
				if (_indexesInOtherObjectList[i] != -1)
				{
					LevelManager.Instance.DecrementOtherObjectsCountAtIndex(_indexesInOtherObjectList[i]);
				}
				_indexesInOtherObjectList.RemoveAt(i);
				// Stepping back after RemoveAt keeps the next cluster from being skipped.
				i--;
			}
		}
		// Clusters must be added before this object's first Update, or the empty list destroys it.
		if (_clusters.Count == 0)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void RemoveBoovInList(Boov boov)
	{
		for (int i = 0; i < _clusters.Count; i++)
		{
			for (int j = 0; j < _clusters[i].Count; j++)
			{
				if (_clusters[i][j] == boov)
				{
					_clusters[i].RemoveAt(j);
					j--;
					// A boov held by several clusters counts once per cluster.
					LevelManager.Instance.RegisterObstacleMatch("BoovCluster");
				}
			}
		}
	}

	public void AddClusterToList(List<Boov> clusterInListFormat, int indexInOtherObjectList = -1)
	{
		_clusters.Add(clusterInListFormat);
		_indexesInOtherObjectList.Add(indexInOtherObjectList);
	}

	public int GetClustersCount()
	{
		return _clusters.Count;
	}
}
