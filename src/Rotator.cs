/*
 * Rotates this object about its Z axis in response to each move that LevelManager reports through
 * OnMovePlayed. Rotate queues a true entry per move. Update works only on the head entry: it turns
 * by Speed degrees per second until that move is done, sets the entry to false, and removes it on
 * the following frame. Type chooses between turning freely, swinging back and forth within
 * MaxAngle, and stopping for good once MaxAngle is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rotator : MonoBehaviour {

	public enum RotationType
	{
		Normal,Stop, Return
	}

	public RotationType Type;
	public float MaxAngle;
	[Range(-360,360)] public float RotateDegree;
	public float Speed;

	private Transform _cachedTransform;
	
	/// <summary>
	/// Degrees turned so far within the current move.
	/// </summary>
	private float _cumulatedRotation;
	/// <summary>
	/// Degrees turned toward MaxAngle across moves; in Return mode it resets when the limit is
	/// reached.
	/// </summary>
	private float _cumulatedMaxRotation;
	
	/// <summary>
	/// In Return mode this marks the backward swing; in Stop mode it marks that MaxAngle was
	/// reached and later moves are dropped.
	/// </summary>
	private bool _stopped;

	// for multiple moves to be queued
	private List<bool> _rotationQueue = new List<bool>();

	private void Awake()
	{
		LevelManager.Instance.OnMovePlayed += Rotate;
		_cachedTransform = this.transform;
		
		// Gives MaxAngle the sign of RotateDegree, so RotateDegree -30 with MaxAngle 90 turns
		// MaxAngle into -90 and both limits point the same way.
		if(Mathf.Sign(RotateDegree) != Mathf.Sign(MaxAngle)) {
			MaxAngle = MaxAngle * (-1);
		}
	}

	private void OnDestroy()
	{
		LevelManager.Instance.OnMovePlayed -= Rotate;
	}

	private void Update()
	{
		if(_rotationQueue.Count > 0) {
			switch(Type) {
			case RotationType.Normal: // No Stop, No Return
				if(_rotationQueue[0]) {
					float angle = Speed * Time.deltaTime;
					_cumulatedRotation += angle;
					// Normal mode ignores MaxAngle.
					if(_cumulatedRotation<Mathf.Abs(RotateDegree)) {
						if(RotateDegree>0) {
							_cachedTransform.Rotate(new Vector3(0,0,1), angle);
						}
						else {
							_cachedTransform.Rotate(new Vector3(0,0,1), -angle);
						}
					}
					else { // Đến đích
						// On the frame that would overshoot, the step is undone and only the
						// remainder is turned: with RotateDegree 90, 80 degrees done and a step of
						// 20, just 10 is turned, landing exactly on 90.
						_cumulatedRotation -= angle;
						angle = Mathf.Abs(RotateDegree) - _cumulatedRotation;
						if(RotateDegree>0) {
							_cachedTransform.Rotate(new Vector3(0,0,1), angle);
						}
						else {
							_cachedTransform.Rotate(new Vector3(0,0,1), -angle);
						}
						_cumulatedRotation = 0;
						_rotationQueue[0] = false;
					}
				}
				else {
					// A finished entry is removed one frame after it completes, so the next queued
					// move starts a frame later.
					_rotationQueue.RemoveAt(0);
				}
				break;
			case RotationType.Return: // Return
				if(_rotationQueue[0]) {
					float delta = Speed * Time.deltaTime;
					_cumulatedRotation += delta;
					_cumulatedMaxRotation += delta;
					if(!_stopped) {
						// A move ends early if the MaxAngle limit comes first: with RotateDegree
						// 40 and MaxAngle 90, moves turn 40, 40, then only 10.
						if(_cumulatedMaxRotation < Mathf.Abs(MaxAngle) && _cumulatedRotation<Mathf.Abs(RotateDegree)) {
							if(RotateDegree>0) {
								_cachedTransform.Rotate(new Vector3(0,0,1), delta);
							}
							else {
								_cachedTransform.Rotate(new Vector3(0,0,1), -delta);
							}
						}
						else { // Đến đích
							float correction;
							// The limit check comes first, so when both limits are hit on the same
							// frame the swing reverses; with RotateDegree 30 and MaxAngle 90, the
							// third move reaches 90 and flips direction.
							if(_cumulatedMaxRotation>=Mathf.Abs(MaxAngle)) { // Đã quay hết góc max rồi
								_cumulatedMaxRotation -= delta;
								correction = Mathf.Abs(MaxAngle) - _cumulatedMaxRotation;
								if(MaxAngle>0) {
									_cachedTransform.Rotate(new Vector3(0,0,1), correction);
								}
								else {
									_cachedTransform.Rotate(new Vector3(0,0,1), -correction);
								}
								_stopped = true;
								_cumulatedRotation = 0;
								_cumulatedMaxRotation = 0;
								_rotationQueue[0] = false;
							}
							else {
								_cumulatedRotation -= delta;
								_cumulatedMaxRotation -= delta;
								correction = Mathf.Abs(RotateDegree) - _cumulatedRotation; // Quay phần còn thiếu, xong phần quay qua lại bên trên
								// Adds back the clamped remainder so the running total matches the
								// angle actually turned.
								_cumulatedMaxRotation += correction;
								if(RotateDegree>0) {
									_cachedTransform.Rotate(new Vector3(0,0,1), correction);
								}
								else {
									_cachedTransform.Rotate(new Vector3(0,0,1), -correction);
								}
								_cumulatedRotation = 0;
								_rotationQueue[0] = false;
							}
						}
					}
					else {
						// Backward swing with the same limits and the rotation sign reversed;
						// _cumulatedMaxRotation counts up from zero again, so the swing covers the
						// full MaxAngle back.
						if(_cumulatedMaxRotation < Mathf.Abs(MaxAngle) && _cumulatedRotation<Mathf.Abs(RotateDegree)) {
							if(RotateDegree>0) {
								_cachedTransform.Rotate(new Vector3(0,0,1), -delta);
							}
							else {
								_cachedTransform.Rotate(new Vector3(0,0,1), delta);
							}
						}
						else { // Đến đích
							float correction;
							if(_cumulatedMaxRotation>=Mathf.Abs(MaxAngle)) { // Đã quay hết góc max rồi
								_cumulatedMaxRotation -= delta;
								correction = Mathf.Abs(MaxAngle) - _cumulatedMaxRotation;
								if(MaxAngle>0) {
									_cachedTransform.Rotate(new Vector3(0,0,1), -correction);
								}
								else {
									_cachedTransform.Rotate(new Vector3(0,0,1), correction);
								}
								_stopped = false;
								_cumulatedRotation = 0;
								_cumulatedMaxRotation = 0;
								_rotationQueue[0] = false;
							}
							else {
								_cumulatedRotation -= delta;
								_cumulatedMaxRotation -= delta;
								correction = Mathf.Abs(RotateDegree) - _cumulatedRotation;
								_cumulatedMaxRotation += correction;
								if(RotateDegree>0) {
									_cachedTransform.Rotate(new Vector3(0,0,1), -correction);
								}
								else {
									_cachedTransform.Rotate(new Vector3(0,0,1), correction);
								}
								_cumulatedRotation = 0;
								_rotationQueue[0] = false;
							}
						}
					}
				}
				else {
					_rotationQueue.RemoveAt(0);
				}
				break;
			case RotationType.Stop: // Stop
				if(!_stopped) {
					if(_rotationQueue[0]) {
						float delta = Speed * Time.deltaTime;
						_cumulatedRotation += delta;
						_cumulatedMaxRotation += delta;
						if(_cumulatedMaxRotation < Mathf.Abs(MaxAngle) && _cumulatedRotation<Mathf.Abs(RotateDegree)) {
							if(RotateDegree>0) {
								_cachedTransform.Rotate(new Vector3(0,0,1), delta);
							}
							else {
								_cachedTransform.Rotate(new Vector3(0,0,1), -delta);
							}
						}
						else { // Đến đích
							float correction;
							if(_cumulatedMaxRotation>=Mathf.Abs(MaxAngle)) { // Đã quay hết góc max rồi
								_cumulatedMaxRotation -= delta;
								correction = Mathf.Abs(MaxAngle) - _cumulatedMaxRotation;
								if(MaxAngle>0) {
									_cachedTransform.Rotate(new Vector3(0,0,1), correction);
								}
								else {
									_cachedTransform.Rotate(new Vector3(0,0,1), -correction);
								}
								// The counters are not reset here because once stopped no further
								// rotation happens.
								_stopped = true;
								_rotationQueue[0] = false;
							}
							else {
								_cumulatedRotation -= delta;
								_cumulatedMaxRotation -= delta;
								correction = Mathf.Abs(RotateDegree) - _cumulatedRotation; // Quay phần còn thiếu, xong phần quay qua lại bên trên
								_cumulatedMaxRotation += correction;
								if(RotateDegree>0) {
									_cachedTransform.Rotate(new Vector3(0,0,1), correction);
								}
								else {
									_cachedTransform.Rotate(new Vector3(0,0,1), -correction);
								}
								_cumulatedRotation = 0;
								_rotationQueue[0] = false;
							}
						}
					}
					else {
						_rotationQueue.RemoveAt(0);
					}
				}
				else {
					// Moves played after the limit is reached are discarded every frame.
					_rotationQueue.Clear();
				}
				break;
			}
		}
	}

	private void Rotate()
	{
		_rotationQueue.Add(true);
	}
}
