/*
 * Lets the body move under physics after each played move. It is made kinematic again once more
 * than a second has passed and its vertical velocity is below 2, which any downward speed meets.
 */
using UnityEngine;

public class DeliverDown : LevelObject
{
	private float _timer;

	protected override void Awake()
	{
		base.Awake();
		LevelManager.Instance.OnMovePlayed += OnMovePlayed;
	}

	private void Destroy()
	{
		LevelManager.Instance.OnMovePlayed -= OnMovePlayed;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		Destroy();
	}

	private void Update()
	{
		_timer += Time.deltaTime;
		if (CachedRigidBody.velocity.y < 2f && _timer > 1f)
		{
			CachedRigidBody.isKinematic = true;
		}
	}

	private void OnMovePlayed()
	{
		CachedRigidBody.isKinematic = false;
		_timer = 0f;
	}
}
