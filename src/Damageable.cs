/*
 * Keeps an object's hit points and turns typed damage into HP loss through a DamageTable asset.
 * Damage fires OnDamageBegin, applies the table entry for the context's type and fires
 * OnDamageEnd; DelayedDamage fires begin at once and the rest after a wait. OnDamaged fires only
 * when HP changes, and OnDestruction fires when HP reaches zero. DamageContext links hits into a
 * chain that counts each type seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageTable : ScriptableObject
{
	[Serializable]
	public class DamageTableItem
	{
		public int BaseValue;

		public int Min;

		public int Max = 1000;
	}

	public DamageTableItem MatchDamage;

	public DamageTableItem SideMatchDamage;

	public DamageTableItem PowerBoovDamage;

	public DamageTableItem PowerUpDamage;

	public DamageTableItem BoovMoveDamage;

	public DamageTableItem DeliveryLineDamage;

	/// <summary>
	/// Every enum value has a field; null comes back only for values outside the enum.
	/// </summary>
	public DamageTableItem GetDamageTableItem(Damageable.DamageTypes type)
	{
		switch (type)
		{
		case Damageable.DamageTypes.Match:
			return MatchDamage;
		case Damageable.DamageTypes.SideMatch:
			return SideMatchDamage;
		case Damageable.DamageTypes.PowerBoovs:
			return PowerBoovDamage;
		case Damageable.DamageTypes.PowerUps:
			return PowerUpDamage;
		case Damageable.DamageTypes.BoovMove:
			return BoovMoveDamage;
		case Damageable.DamageTypes.DeliveryLine:
			return DeliveryLineDamage;
		default:
			return null;
		}
	}
}
public class Damageable : MonoBehaviour
{
	public enum DamageTypes
	{
		Match,
		SideMatch,
		PowerBoovs,
		PowerUps,
		BoovMove,
		DeliveryLine
	}

	public class DamageContext
	{
		private object _damager;

		private DamageTypes _damageType;

		private DamageContext _previousContextInChain;

		private int _indexInChain;

		/// <summary>
		/// How often each type occurs from the first context of the chain up to this one.
		/// </summary>
		private Dictionary<DamageTypes, int> _cumulativeTypesInChain = new Dictionary<DamageTypes, int>();

		public object Damager => _damager;

		public DamageContext PreviousContextInChain => _previousContextInChain;

		public int IndexInChain => _indexInChain;

		public DamageTypes DamageType => _damageType;

		protected DamageContext(DamageTypes type, object damager)
		{
			_cumulativeTypesInChain = new Dictionary<DamageTypes, int>();
			_damageType = type;
			_damager = damager;
			_cumulativeTypesInChain[type] = 1;
		}

		protected DamageContext(DamageContext previousContext, DamageTypes type, object damager)
		{
			_damageType = type;
			_damager = damager;
			if (previousContext != null)
			{
				// Copies the previous counts so later links never change earlier ones. An Initial
				// Match gives {Match:1}; chaining PowerUps onto it gives {Match:1, PowerUps:1} at
				// index 1.
				_cumulativeTypesInChain = new Dictionary<DamageTypes, int>(previousContext._cumulativeTypesInChain);
				_previousContextInChain = previousContext;
				_indexInChain = previousContext.IndexInChain + 1;
			}
			else
			{
				_cumulativeTypesInChain = new Dictionary<DamageTypes, int>();
			}
			if (_cumulativeTypesInChain.ContainsKey(type))
			{
				_cumulativeTypesInChain[type]++;
			}
			else
			{
				_cumulativeTypesInChain[type] = 1;
			}
		}

		public static DamageContext Initial(DamageTypes type, object damager)
		{
			return new DamageContext(type, damager);
		}

		public static DamageContext Chained(DamageContext previousContext, DamageTypes type, object damager)
		{
			return new DamageContext(previousContext, type, damager);
		}

		/// <summary>
		/// Returns 0 for a type absent from the chain.
		/// </summary>
		public int GetDamageTypeCountInChain(DamageTypes type)
		{
			_cumulativeTypesInChain.TryGetValue(type, out var value);
			return value;
		}
	}

	public DamageTable DamageTable;

	public tk2dUIProgressBar HPBar;

	public int TotalHP = 1;

	private int _currentHp;

	public int HP => _currentHp;

	public float RemainingHPRatio => (float)_currentHp / (float)TotalHP;

	/// <summary>
	/// Events start with an empty handler; OnDestroy later sets two of them to null, so invocations
	/// use ?.
	/// </summary>
	public event Action<DamageContext> OnDamageBegin = delegate
	{
	};

	public event Action<DamageContext, int, int> OnDamaged = delegate
	{
	};

	public event Action<DamageContext> OnDestruction = delegate
	{
	};

	public event Action<DamageContext> OnDamageEnd = delegate
	{
	};

	private void Awake()
	{
		_currentHp = TotalHP;
		if (HPBar != null)
		{
			HPBar.Value = 1f;
		}
	}

	public void Damage(DamageContext context, float multiplier = 1f)
	{
		// Nothing happens while the component is disabled or has no table.
		if (base.enabled && !(DamageTable == null))
		{
			this.OnDamageBegin?.Invoke(context);
			ApplyDamage(context, multiplier);
			this.OnDamageEnd?.Invoke(context);
		}
	}

	public void DelayedDamage(DamageContext context, float delay, float multiplier = 1f)
	{
		// The enabled and table checks run only here, when the call is made, not after the wait.
		if (base.enabled && !(DamageTable == null))
		{
			this.OnDamageBegin?.Invoke(context);
			StartCoroutine(DelayedDamageCoroutine(context, delay, multiplier));
		}
	}

	private IEnumerator DelayedDamageCoroutine(DamageContext context, float delay, float multiplier)
	{
		yield return new WaitForSeconds(delay);
		ApplyDamage(context, multiplier);
		this.OnDamageEnd?.Invoke(context);
	}

	private void ApplyDamage(DamageContext context, float multiplier)
	{
		DamageTable.DamageTableItem damageTableItem = DamageTable.GetDamageTableItem(context.DamageType);
		// Damage is floor(BaseValue × multiplier) clamped to [Min, Max], and HP stops at 0. With
		// BaseValue 3, multiplier 1.5, Min 0 and Max 1000, floor(4.5) is 4, so HP 3 becomes max(0,
		// -1) = 0.
		UpdateHP(context, Mathf.Max(0, _currentHp - Mathf.Clamp(Mathf.FloorToInt((float)damageTableItem.BaseValue * multiplier), damageTableItem.Min, damageTableItem.Max)));
	}

	private void UpdateHP(DamageContext context, int newHPValue)
	{
		int currentHp = _currentHp;
		// A hit that leaves HP unchanged fires no events. Since HP cannot drop below 0,
		// OnDestruction fires once until Reset restores TotalHP.
		if (newHPValue != _currentHp)
		{
			_currentHp = newHPValue;
			if (HPBar != null)
			{
				HPBar.Value = (float)_currentHp / (float)TotalHP;
			}
			this.OnDamaged?.Invoke(context, currentHp, _currentHp);
			if (_currentHp <= 0)
			{
				this.OnDestruction?.Invoke(context);
			}
		}
	}

	public void OnDestroy()
	{
		this.OnDamaged = null;
		this.OnDestruction = null;
	}

	public void Reset()
	{
		_currentHp = TotalHP;
		if (HPBar != null)
		{
			HPBar.Value = 1f;
		}
	}
}
