using UnityEngine;

public class AlphaUIAnimation : BaseUIAnimation
{
	public AnimationCurve Curve;

	public override void UpdateAnimation(UIAnimator uiAnimator, float animationTime)
	{
		SetAlpha(uiAnimator, Curve.Evaluate(animationTime));
	}

	private void SetAlpha(UIAnimator uiAnimator, float alpha)
	{
		tk2dBaseSprite[] validSprites = uiAnimator.CachedSprites;

		if (validSprites != null)
		{
			for (int validIndex = 0; validIndex < validSprites.Length; validIndex++)
			{
				tk2dBaseSprite sprite = validSprites[validIndex];
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
			}
		}

		tk2dTextMesh[] validMeshes = uiAnimator.CachedTextMeshes;

		if (validMeshes != null)
		{
			for (int validIndex = 0; validIndex < validMeshes.Length; validIndex++)
			{
				tk2dTextMesh text = validMeshes[validIndex];
				text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);

				if (text.useGradient)
				{
					text.color2 = new Color(text.color2.r, text.color2.g, text.color2.b, alpha);
				}
			}
		}

		// This is a sweet hack to animate the background of a store item
		// SetActive is called on a store item to hide/show it.
		// The problem is the background needs to be more animated compared to the generic
		// showing/hiding animations.
		// We want an extremely quick fade in and float up and the opposite when it disappears.
		// To do this better we need to have more animations that go in and out of visibility.
		// But for now this would do just fine so we don't pay more texture
		// cost.
		MeshFilter meshFilter = uiAnimator.CachedMeshFilter;

		// Only for objects with no sprites or text meshes; those arrays must be non-null here or
		// Length throws.
		if (meshFilter != null && validSprites.Length == 0 && validMeshes.Length == 0)
		{
			Color32[] colors = meshFilter.mesh.colors32;
			if (colors.Length > 0)
			{
				for (int i = 0; i < colors.Length; ++i)
				{
					// Alpha 0.5 gives byte 127, since the cast truncates.
					colors[i].a = (byte)(alpha * 255f);
				}

				meshFilter.mesh.colors32 = colors;
			}
			else
			{
				// A mesh without vertex colours gets white vertices so only its alpha changes.
				colors = new Color32[meshFilter.mesh.vertexCount];

				for (int i = 0; i < colors.Length; i++)
				{
					colors[i].r = 255;
					colors[i].g = 255;
					colors[i].b = 255;
					colors[i].a = (byte)(alpha * 255f);
				}

				meshFilter.mesh.colors32 = colors;
			}
		}
	}
}

public class PositionUIAnimation : BaseUIAnimation
{
	public AnimationCurve XCurve;
	public AnimationCurve YCurve;
	public AnimationCurve ZCurve;
	public Vector3 Offset;

	public override void UpdateAnimation(UIAnimator uiAnimator, float animationTime)
	{
		// Offsets are from the original position each frame, so they never accumulate.
		Vector3 newPosition = uiAnimator.OriginalLocalPosition + new Vector3(XCurve.Evaluate(animationTime) * Offset.x, YCurve.Evaluate(animationTime) * Offset.y, ZCurve.Evaluate(animationTime) * Offset.z);

		if (uiAnimator.CachedTransform.localPosition != newPosition)
		{
			uiAnimator.CachedTransform.localPosition = newPosition;
		}
	}
}

public class RotationUIAnimation : BaseUIAnimation
{
	public AnimationCurve Curve;
	public float RotationSpeed = 1;

	public override void UpdateAnimation(UIAnimator uiAnimator, float animationTime)
	{
		// Unscaled time keeps the spin going when the game is paused, capped so a long frame
		// cannot jump.
		float deltaTime = Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
		uiAnimator.CachedTransform.Rotate(Vector3.forward, Curve.Evaluate(animationTime) * RotationSpeed * deltaTime);
	}
}

public class ScaleUIAnimation : BaseUIAnimation
{
	public AnimationCurve Curve;

	public float Multiplier = 1f;

	public override void UpdateAnimation(UIAnimator uiAnimator, float animationTime)
	{
		// The curve value multiplies the original scale, so a curve value of 1 with Multiplier 1
		// gives the original size.
		Vector3 newScale = uiAnimator.OriginalLocalScale * Curve.Evaluate(animationTime) * Multiplier;

		if (uiAnimator.CachedTransform.localScale != newScale)
		{
			uiAnimator.CachedTransform.localScale = newScale;
		}
	}
}
