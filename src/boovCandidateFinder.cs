/*
 * Flags, through IsCandidateRotating, which board boovs can still join the current selection. It
 * rebuilds at most once a second, unless forced or unless the selection switches between empty and
 * non-empty. With nothing selected, every flag is just cleared. Two scratch lists are reused
 * across calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoovCandidateFinder
{
	/// <summary>
	/// The work list holds unselected boovs not yet reached; the candidate list holds selected
	/// boovs plus those reached from them.
	/// </summary>
	private List<Boov> _tempWorkList = new List<Boov>();

	private List<Boov> _tempCandidateList = new List<Boov>();

	private float _timeSinceUpdateRotatingCandidates;

	private bool _lastMustRotateCandidates;

	public void UpdateRotatingCandidates<T>(List<T> objects, List<Boov> selectedBoovs, bool forceRefresh = false) where T : LevelObject
	{
		_timeSinceUpdateRotatingCandidates += Time.deltaTime;
		bool mustRotateCandidates = selectedBoovs.Count > 0;
		// For example, with 0.4 s accumulated and an unchanged selection state, the call does
		// nothing.
		if (forceRefresh || !(_timeSinceUpdateRotatingCandidates < 1f) || mustRotateCandidates != _lastMustRotateCandidates)
		{
			_tempWorkList.Clear();
			_tempCandidateList.Clear();
			_timeSinceUpdateRotatingCandidates = 0f;
			_lastMustRotateCandidates = mustRotateCandidates;
			for (int i = 0; i < objects.Count; i++)
			{
				Boov boov = objects[i] as Boov;
				if (!(boov == null))
				{
					boov.IsCandidateRotating = false;
					if (!selectedBoovs.Contains(boov))
					{
						_tempWorkList.Add(boov);
					}
					else
					{
						_tempCandidateList.Add(boov);
					}
				}
			}
			if (mustRotateCandidates)
			{
				int previousCount = -1;
				// Passes repeat until one moves nothing, so reach spreads through chains: a boov
				// next to a newly added candidate is found on the next pass.
				while (previousCount != _tempWorkList.Count)
				{
					previousCount = _tempWorkList.Count;
					// Walking backwards lets RemoveAt drop the current item without skipping the
					// rest.
					for (int workIndex = _tempWorkList.Count - 1; workIndex >= 0; workIndex--)
					{
						Boov workBoov = _tempWorkList[workIndex];
						for (int candidateIndex = _tempCandidateList.Count - 1; candidateIndex >= 0; candidateIndex--)
						{
							Boov candidateBoov = _tempCandidateList[candidateIndex];
							// A boov joins if it is not an obstacle or is a Bomb, shares the
							// candidate's color or is a rainbow, and is its neighbour.
							if ((!workBoov.IsObstacle() || workBoov is Bomb) && (workBoov.Color == candidateBoov.Color || workBoov.Color == Boov.Colors.Rainbow) && LevelManager.Instance.IsNeighbour(workBoov, candidateBoov))
							{
								workBoov.IsCandidateRotating = true;
								_tempCandidateList.Add(_tempWorkList[workIndex]);
								_tempWorkList.RemoveAt(workIndex);
								break;
							}
						}
					}
				}
				for (int j = 0; j < _tempCandidateList.Count; j++)
				{
					Boov candidate = _tempCandidateList[j];
					// A selected rainbow boov also flags each non-obstacle neighbour left in the
					// work list, of any color, without making it a candidate.
					if (candidate.Color != Boov.Colors.Rainbow || !selectedBoovs.Contains(candidate))
					{
						continue;
					}
					for (int k = 0; k < _tempWorkList.Count; k++)
					{
						Boov neighbour = _tempWorkList[k];
						if (!neighbour.IsObstacle() && LevelManager.Instance.IsNeighbour(neighbour, candidate))
						{
							neighbour.IsCandidateRotating = true;
						}
					}
				}
			}
		}
	}
}
