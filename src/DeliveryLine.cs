/*
 * Counts objects delivered to a line against a quota, where 0 means no limit. A normal line
 * recycles itself once the quota is met; a reset line hides its child particle system and never
 * recycles itself.
 */
using UnityEngine;

public class DeliveryLine : LevelObject
{
	public int NumberOfObjectToReceive;

	public bool IsResetLine;

	private int _objectsReceived;

	protected override void Awake()
	{
		base.Awake();
		IsRecyclable = false;
		if (IsResetLine)
		{
			GetComponentInChildren<ParticleSystem>().gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		if (!IsResetLine && NumberOfObjectToReceive != 0 && _objectsReceived >= NumberOfObjectToReceive)
		{
			LevelManager.Instance.RecycleObject(this);
		}
	}

	public bool CanReceiveObject()
	{
		if (NumberOfObjectToReceive == 0)
		{
			return true;
		}
		return _objectsReceived < NumberOfObjectToReceive;
	}

	public void ObjectReceived()
	{
		_objectsReceived++;
	}
}
