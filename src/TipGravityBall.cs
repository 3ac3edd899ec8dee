/*
 * Bubble effect for Tip's gravity ball. Every frame it copies the pelvis joint's local position
 * and rotation onto the effect, and PlayEffects restarts the particles when Tip enters Dancing.
 */
using UnityEngine;

public class TipGravityBall : MonoBehaviour
{
	public ParticleSystem BubbleEffects;
	public GameObject Joint_Pelvis;
	
	private Transform _pelvis_transform;
	private Transform _effectTransform;
	
	void Awake()
	{
		BubbleEffects.Play();
		_pelvis_transform = Joint_Pelvis.transform;
		_effectTransform = BubbleEffects.transform;
	}
	
	void Start ()
	{
		// Clears only the local Y rotation and keeps X and Z as they were.
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, 0f, transform.localEulerAngles.z);
	}
	
	void Update ()
	{
		_effectTransform.localPosition = new Vector3(_pelvis_transform.localPosition.x, _pelvis_transform.localPosition.y, _pelvis_transform.localPosition.z);
		_effectTransform.localRotation = _pelvis_transform.localRotation;
	}
	
	public void PlayEffects()
	{
		BubbleEffects.Play();
	}
}
