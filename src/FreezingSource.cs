/*
 * Freezing sources share one static list, and only one of them, the master, subscribes
 * SpreadFreeze to LevelManager.OnMovePlayed, so freeze spreads once per move however many sources
 * exist. On each move, every normal, non-obstacle Boov next to a source or to one of that source's
 * Frozen children becomes a candidate. One candidate is picked at random, then one of its sources,
 * and a new Frozen block with HP equal to that source's FreezingLevel takes the Boov's place.
 * Damage to any Frozen child sets a shared flag that cancels the next spread. When the master is
 * destroyed, the first remaining source becomes master.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FreezingSource : LevelObject
{

	/// <summary>
	/// Shared by all instances; list order decides which source inherits mastership when the master
	/// is destroyed.
	/// </summary>
	private static List<FreezingSource> _sources = new List<FreezingSource>(); 
	
	private bool _isMaster;
	/// <summary>
	/// Static, so a hit on any source's ice suppresses the next spread for every source.
	/// </summary>
	private static bool _skipNextSpread = false;

	[Range(1, 5)]
	public int FreezingLevel = 1;
	
	public List<Frozen> FrozenChilds = new List<Frozen>();

	struct FreezeCandidate
	{
		public Boov Candidate;
		public List<FreezingSource> Sources;
		
		public FreezeCandidate(Boov candidate)
		{
			Candidate = candidate;
			Sources = new List<FreezingSource>();
		}
	};	
	
	protected override void Awake()
	{
		base.Awake();

		IsRecyclable = false;
		
		// Only the first source to awake registers as master; the others are reached through
		// _sources inside the master's SpreadFreeze.
		if (_sources.Count == 0)
		{
			RegisterAsMaster();
		}
		
		_sources.Add(this);
		
		for (var i = 0 ; i < FrozenChilds.Count ; ++i) 
		{
			FrozenChilds[i].OnBreak += OnFrozenChildBreak;
			FrozenChilds[i].OnBroken += OnFrozenChildBroken;
		}
	}

	protected void RegisterAsMaster()
	{
		_isMaster = true;
		_skipNextSpread = false;
		if (LevelManager.Instance != null)
		{
			// Removing before adding keeps the handler from being subscribed twice if
			// RegisterAsMaster runs again.
			LevelManager.Instance.OnMovePlayed -= SpreadFreeze;
			LevelManager.Instance.OnMovePlayed += SpreadFreeze;
		}
	}

	protected void SpreadFreeze()
	{
		if (_skipNextSpread)
		{
			_skipNextSpread = false;
			return;
		}
	
		LevelObject obj;
		var candidates = new List<FreezeCandidate>();
		for (var i = 0 ; i < LevelManager.Instance.Objects.Count ; ++ i)
		{
			obj = LevelManager.Instance.Objects[i];
			if (obj is Boov && ((Boov)obj).State == Boov.StateNormal && !((Boov)obj).IsObstacle())
			{
				var candidate = new FreezeCandidate((Boov)obj);
				FreezingSource freezingSource = null;
				// A source is added at most once per candidate: a matching child adds it and
				// breaks, and the source itself is tested only when no child matched.
				for (var j = 0 ; j < _sources.Count ; ++j) 
				{
					var shouldCheckNext = false;
					freezingSource = _sources[j];
					for (var k = 0 ; k < freezingSource.FrozenChilds.Count ; ++k) 
					{
						if (CanFreezeSpread(freezingSource.FrozenChilds[k], obj))
						{
							shouldCheckNext = true;
							candidate.Sources.Add(freezingSource);
							break;
						}
					}
					if (!shouldCheckNext && CanFreezeSpread(freezingSource, obj))
					{
						candidate.Sources.Add(freezingSource);
					}
				}
				
				if (candidate.Sources.Count > 0)
				{
					candidates.Add(candidate);
				}
			}
		}
		
		if (candidates.Count > 0)
		{
			var newFrozen = LevelManager.Instance.GetOrCreateLevelObject("Frozen", false) as Frozen;
			var damageable = newFrozen.GetComponent<Damageable>();
			
			// Each candidate has equal odds; the source is then drawn from that candidate's list,
			// so a Boov next to two sources may freeze at either level.
			var theChosenCandidate = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			var freezingSourceToUse = theChosenCandidate.Sources[UnityEngine.Random.Range(0, theChosenCandidate.Sources.Count)];
			
			// For example, FreezingLevel 3 yields ice needing three hits; Reset runs after TotalHP
			// is set so the new total takes effect.
			damageable.TotalHP = freezingSourceToUse.FreezingLevel;
			damageable.Reset();
			newFrozen.CachedTransform.localPosition = theChosenCandidate.Candidate.CachedTransform.localPosition;
			newFrozen.OnBreak += freezingSourceToUse.OnFrozenChildBreak;
			newFrozen.OnBroken += freezingSourceToUse.OnFrozenChildBroken;
			// Once listed as a child, the new ice also acts as a spread origin on later moves.
			freezingSourceToUse.FrozenChilds.Add(newFrozen);
			
			AudioController.Play("sfx_ice_break");
			LevelManager.Instance.RecycleObject(theChosenCandidate.Candidate);
		}
	}

	protected bool CanFreezeSpread(LevelObject fromObject, LevelObject toObject)
	{
		return LevelManager.Instance.IsNeighbour(fromObject, toObject);
	}
	
	protected void OnFrozenChildBreak(Frozen frozenChild)
	{
		// Any damage to a child sets this, even when the ice survives the hit.
		_skipNextSpread = true;
	}
	
	protected void OnFrozenChildBroken(Frozen frozenChild)
	{
		frozenChild.OnBreak -= OnFrozenChildBreak;
		frozenChild.OnBroken -= OnFrozenChildBroken;
		// Unsubscribing and removing the child stops the broken ice from acting as a spread
		// origin.
		FrozenChilds.Remove(frozenChild);
	}
	
	public override void OnDestroy()
	{
		for (var i = 0 ; i < FrozenChilds.Count ; ++i) 
		{
			FrozenChilds[i].OnBreak -= OnFrozenChildBreak;
			FrozenChilds[i].OnBroken -= OnFrozenChildBroken;
		}
		
		FrozenChilds = null;
		_sources.Remove(this);
		
		if (_isMaster)
		{
			_isMaster = false;
			if (LevelManager.Instance != null)
			{
				LevelManager.Instance.OnMovePlayed -= SpreadFreeze;
			}
			
			// Mastership passes to the first remaining source, so spreading continues while any
			// source is alive.
			if (_sources.Count > 0)
			{
				_sources[0].RegisterAsMaster();
			}
		}
		
		base.OnDestroy();
	}


}
