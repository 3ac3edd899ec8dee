/*
 * Drives a ball's look. While not picked, it fades the renderer's material between two copies of a
 * base material. Once picked, it turns on trail and selection particles, which follow the ball
 * model every frame. ChangeColor tints the particles and material and restarts the fade. Reset
 * clears the picked state and hides the particles one second later.
 */
using System;
using System.Collections;
using UnityEngine;

public class GravityBall : MonoBehaviour
{
	public SkinnedMeshRenderer MeshRenderer;

	public Material BaseMaterial;

	public Transform BallModelTransform;

	public ParticleSystem TrailParticle;

	public ParticleSystem SelectParticle;

	private float _time;

	private float _lerpRatio;

	private float _fadeDuration;

	private Material _lerpStartMat;

	private Material _lerpEndMat;

	private bool _picked;

	private void Awake()
	{
		// Three separate copies of BaseMaterial keep fading and recoloring off the asset itself:
		// two fade endpoints and one for the renderer.
		_lerpStartMat = UnityEngine.Object.Instantiate(BaseMaterial) as Material;
		_lerpEndMat = UnityEngine.Object.Instantiate(BaseMaterial) as Material;
		SetBallMaterial(UnityEngine.Object.Instantiate(BaseMaterial) as Material);
	}

	private void Update()
	{
		SetPosition();
		// Fading runs only until the ball is picked; after that the particles are switched on
		// every frame.
		if (!_picked)
		{
			UpdateColor();
			return;
		}
		SelectParticle.gameObject.SetActive(value: true);
		TrailParticle.gameObject.SetActive(value: true);
	}

	public void PickedColor()
	{
		_picked = true;
	}

	public void ChangeColor(Color c)
	{
		SetParticlesColor(c);
		Material sharedMaterial = MeshRenderer.sharedMaterial;
		// The color is written before both endpoints copy the material, so both endpoints carry
		// the new color.
		sharedMaterial.SetColor("_Color", c);
		_time = 0f;
		_lerpRatio = 0f;
		// With 0.2 s, the ratio is 0.5 after 0.1 s; lerping stops on the first frame after the
		// ratio passes 1.
		_fadeDuration = 0.2f;
		_lerpStartMat.CopyPropertiesFromMaterial(sharedMaterial);
		_lerpEndMat.CopyPropertiesFromMaterial(sharedMaterial);
		MeshRenderer.sharedMaterial.CopyPropertiesFromMaterial(_lerpStartMat);
	}

	public void Reset()
	{
		_picked = false;
		if (TrailParticle != null && SelectParticle != null && base.gameObject.activeSelf)
		{
			// Coroutines cannot start on an inactive object, so the delayed hide is scheduled only
			// while this object is active.
			StartCoroutine("WaitForResetParticles");
		}
	}

	private void UpdateColor()
	{
		_time += Time.deltaTime;
		if (_lerpRatio <= 1f)
		{
			_lerpRatio = _time / _fadeDuration;
			MeshRenderer.sharedMaterial.Lerp(_lerpStartMat, _lerpEndMat, _lerpRatio);
		}
	}

	private void SetBallMaterial(Material mat)
	{
		Material sharedMaterial = MeshRenderer.sharedMaterial;
		// The local variable only holds the reference; assigning it back to the renderer is what
		// swaps the material.
		sharedMaterial = mat;
		MeshRenderer.sharedMaterial = sharedMaterial;
	}

	private void SetPosition()
	{
		if (BallModelTransform != null && TrailParticle != null && SelectParticle != null)
		{
			TrailParticle.transform.position = BallModelTransform.position;
			SelectParticle.transform.position = BallModelTransform.position;
		}
	}

	private void SetParticlesColor(Color c)
	{
		// Only the start color changes, so particles already emitted keep their old color.
		TrailParticle.particleSystem.startColor = c;
		SelectParticle.particleSystem.startColor = c;
	}

	private IEnumerator WaitForResetParticles()
	{
		yield return new WaitForSeconds(1f);
		TrailParticle.gameObject.SetActive(value: false);
		SelectParticle.gameObject.SetActive(value: false);
	}
}
