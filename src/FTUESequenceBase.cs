/*
 * Base for tutorial step components that shows a shared banner and animates a pointer hand sprite
 * over the UI. Each animation helper creates the hand on demand, sets its sprite and rotation,
 * then starts a coroutine that loops until another animation starts or the hand is destroyed. The
 * coroutines share the _handVersion counter. Each one takes a new number when it starts and exits
 * once the counter moves on, so only the latest animation drives the hand. Subclasses call these
 * helpers and set _mustShowPowerUp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class FTUESequenceBase : MonoBehaviour
{
	#region Fields

	public bool MustShowPowerUp
	{
		get { return _mustShowPowerUp; }
	}
	
	private  GenericFTUEBanner _genericBanner;
	private GameObject _hand;
	private Transform _handCachedTransform;
	private tk2dBaseSprite _handCachedSprite;

	/// <summary>
	/// Generation counter for hand animations. Starting any hand coroutine or calling DestroyHand
	/// increments it, so every older coroutine fails its version check and stops.
	/// </summary>
	private int _handVersion = 0;
	/// <summary>
	/// Durations are in seconds and measured with unscaled time, so the animations still play when
	/// the game's time scale is zero.
	/// </summary>
	private const float _kHandPointDuration = 0.4f;
	private const float _kHandClickDuration = 0.2f;
	private const float _kHandStayAfterClickDuration = 0.2f;
	private const float _kHandSlideDuration = 1f;
	private const float _kHandSlideReturningDuration = 0.4f;
	private const float _kHandSlideListDuration = 0.2f;
	private const float _kHandSlideListReturningDuration = 0.05f;

	protected bool _mustShowPowerUp;
	#endregion
	#region Methods

	protected void ShowGenericBanner(string title, string description)
	{
		// The banner is requested from BannerManager only once; later calls just replace the title
		// and description on the same instance.
		if(_genericBanner==null)
		{
			_genericBanner = BannerManager.Instance.ShowBanner("GenericFTUEBanner").GetComponent<GenericFTUEBanner>();
		}
		_genericBanner.Title = title;
		_genericBanner.Description = description;
	}

	private void CreateHand()
	{
		// Loads and instantiates the hand prefab once and caches its transform and sprite. Every
		// animation helper calls this first because the helpers use the cached references
		// directly.
		if(_hand == null)
		{
			_hand = Instantiate(Resources.Load("HandUI", typeof(GameObject))) as GameObject;
			_handCachedTransform = _hand.transform;
			_handCachedSprite = _hand.GetComponent<tk2dBaseSprite>();
		}
	}

	protected Vector3 GetPositionInUICoordinates(LevelObject levelObject)
	{
		// Convert the object position in game camera coordinates and then ui camera coordinates
		Vector3 screenPosition = LevelManager.Instance.GameCamera.WorldToScreenPoint(levelObject.CachedTransform.position);
		// The screen point keeps the game camera depth in z, and ScreenToWorldPoint uses that z as
		// the distance in front of the UI camera.
		return LevelManager.Instance.UICamera.ScreenToWorldPoint(screenPosition);
	}
	

	protected void DestroyHand()
	{
		if(_hand==null) return;

		Destroy(_hand);
		_hand = null;
		_handCachedSprite = null;
		_handCachedTransform = null;
		_handVersion++;
		
	}

	protected void SlideHand(Vector3 start, Vector3 end, float handRotation)
	{
		CreateHand();
		_handCachedSprite.SetSprite("TutorialHand2");
		_handCachedTransform.rotation = Quaternion.Euler(0,0, handRotation);
		StartCoroutine(CoroutineSlideHand(start,end));
	}

	private IEnumerator CoroutineSlideHand(Vector3 start, Vector3 end)
	{
	  int currentHandVersion = ++_handVersion;
		// The axis with the larger travel decides the shape of the return arc. Example: start
		// (0,0) and end (300,0) slide on x, giving halfWidth 150, halfHeight 100, xCenter 150 and
		// yCenter 0.
		bool slidingOnXAxis = Mathf.Abs(start.x - end.x) > Mathf.Abs(start.y - end.y);
		float halfWidth = Mathf.Abs(end.x - start.x)/ 2;
		float halfHeight = Mathf.Abs(end.x - start.x)/ 3;
		float xCenter = Mathf.Min(start.x, end.x) + halfWidth;
		float yCenter = Mathf.Min(start.y, end.y);

		// For a mostly vertical slide the roles swap. The ellipse spans the y travel, bulges
		// toward positive x by a third of it, and is centred on the lower y plus half the travel.
		if(!slidingOnXAxis)
		{
			halfHeight = Mathf.Abs(end.y - start.y)/ 2;
			halfWidth = Mathf.Abs(end.y - start.y)/ 3;
			xCenter = Mathf.Min(start.x, end.x);
			yCenter = Mathf.Min(start.y, end.y) + halfHeight;
		}
		while(currentHandVersion == _handVersion)
		{
			float elapsedTime = 0;
			
			while(elapsedTime < _kHandSlideDuration)
			{
				if(currentHandVersion != _handVersion) yield break;
				// Each frame's step is capped at Time.maximumDeltaTime, so a long hitch cannot
				// skip most of the slide in one jump.
				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
				
				_handCachedTransform.position = Vector3.Lerp(start, end, elapsedTime/_kHandSlideDuration);
				yield return null;
  		}
			
			// Pauses 0.5 s (0.4 × 1.25) at the end point before the hand returns.
			yield return new WaitForSecondsRealtime(_kHandSlideReturningDuration*1.25f);

			float xPosition = 0, yPosition=0;
			elapsedTime = 0;
			while(elapsedTime < _kHandSlideReturningDuration)
			{
				if(currentHandVersion != _handVersion) yield break;
				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
				
			  // The return follows the lower half of the ellipse. With the example numbers, x =
			  // 150 gives y = 0 - sqrt(100² × 1) = -100, while x = 0 or 300 gives y = 0, so the
			  // hand dips below the line on the way back.
			  if(slidingOnXAxis)
			  {
					xPosition =Mathf.Lerp(end.x, start.x, elapsedTime/_kHandSlideReturningDuration);
					yPosition = SolveElipseEquationForY(xPosition, xCenter, yCenter, halfWidth, halfHeight);

				}else
		  	{
					yPosition =Mathf.Lerp(end.y, start.y, elapsedTime/_kHandSlideReturningDuration);
					xPosition = SolveElipseEquationForX(yPosition, xCenter, yCenter, halfWidth, halfHeight);
				}
				_handCachedTransform.position = new Vector3(xPosition, yPosition,-0.1f);
				yield return null;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Solves the ellipse equation for the right-hand x at height y. When y lies outside the
	/// ellipse the term under the root is not positive, and the centre x is returned instead of
	/// NaN.
	/// </summary>
	protected static float SolveElipseEquationForX(float y, float xCenter, float yCenter, float halfWidth, float halfHeight)
	{
		
		float sqrtTerm = halfWidth * halfWidth *(-((y - yCenter) * (y - yCenter)) /  (halfHeight * halfHeight) + 1);
		float result = xCenter + ((sqrtTerm > 0) ?  Mathf.Sqrt(sqrtTerm) : 0);
		return result;
	}

	/// <summary>
	/// The same equation solved for y, taking the lower root (yCenter minus the square root). An x
	/// outside the ellipse yields yCenter.
	/// </summary>
	protected static float SolveElipseEquationForY(float x, float xCenter, float yCenter, float halfWidth, float halfHeight)
	{
		float sqrtTerm = halfHeight*halfHeight *(-((x - xCenter) * (x - xCenter)) /  (halfWidth * halfWidth) + 1);
		float result = yCenter + ((sqrtTerm > 0) ? -Mathf.Sqrt(sqrtTerm) : 0);
		return result;
	}

	protected void SlideHandList(List<Vector3> Points, float handRotation)
	{
		CreateHand();
		_handCachedSprite.SetSprite("TutorialHand2");
		_handCachedTransform.rotation = Quaternion.Euler(0,0, handRotation);
		StartCoroutine(CoroutineSlideHandList(Points));
	}

	private IEnumerator CoroutineSlideHandList(List<Vector3> Points)
	{
		// The hand steps through consecutive pairs of Points at 0.2 s per segment. After a 0.5 s
		// pause it jumps back to the first point and repeats. With a single point the inner loop
		// never runs, and the hand just keeps being placed on that point.
		int currentHandVersion = ++_handVersion;
		
		/* Points used to slide on a list of points*/
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		while(currentHandVersion == _handVersion)
		{
			for(int i =0; i <Points.Count-1 ; ++i)
			{
				start= Points[i];
				end = Points[i+1];

				float elapsedTime =0;
				while(elapsedTime < _kHandSlideListDuration)
				{
					if(currentHandVersion != _handVersion) yield break;
					elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
					_handCachedTransform.position = Vector3.Lerp(start, end, elapsedTime/_kHandSlideListDuration);
					yield return null;
				}
			}
			yield return new WaitForSecondsRealtime(_kHandSlideReturningDuration * 1.25f);
			// DestroyHand during the pause clears the cached transform. This check avoids using it
			// before the outer loop sees the changed version and exits.
			if(_handCachedTransform != null)
			{
				_handCachedTransform.position = Points[0];
			}
		}
	}

	protected void ShowPointAndClickHand(Vector3 positionToPoint, float rotationAngle)
	{
		CreateHand();
		_handCachedSprite.SetSprite("TutorialHand2");
		_handCachedTransform.rotation = Quaternion.Euler(0,0, rotationAngle);
		StartCoroutine(CoroutinePointAndClick(positionToPoint, rotationAngle));
	}

	protected void ShowPointHand(Vector3 positionToPoint,float rotationAngle)
	{
		CreateHand();
		_handCachedSprite.SetSprite("TutorialHand2");
		_handCachedTransform.rotation = Quaternion.Euler(0,0, rotationAngle);
		StartCoroutine(CoroutinePoint(positionToPoint,rotationAngle));
	}

	private IEnumerator CoroutinePoint(Vector3 positionToPoint, float rotationAngle)
	{
		// For active detection of the version of hand animation playing
		int currentHandVersion = ++_handVersion;

		while(currentHandVersion == _handVersion)
		{
			// The hand starts 70 units from the target along the rotation angle (at 0° it is 70 to
			// the right) and moves straight onto it. Both ends share the same z offset of -140, so
			// only x and y change.
			Vector3 pointStartPosition = positionToPoint + new Vector3(Mathf.Cos(rotationAngle * Mathf.Deg2Rad), Mathf.Sin(rotationAngle * Mathf.Deg2Rad), -2) * 70f;  
			Vector3 pointEndPosition = positionToPoint + new Vector3(0, 0, -140f);

			// Slowly point down
			float elapsedTime = 0;
			while(elapsedTime < _kHandPointDuration)
			{
				if(currentHandVersion != _handVersion) yield break;
				
				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);

				_handCachedTransform.position = Vector3.Lerp(pointStartPosition, pointEndPosition, elapsedTime/_kHandPointDuration);

				yield return null;
			}

			elapsedTime = 0;
			while(elapsedTime < 0.5f)
			{
				if(currentHandVersion != _handVersion) yield break;

				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);

				yield return null;
			}
			yield return null;
		}
	}

	private IEnumerator CoroutinePointAndClick(Vector3 positionToPoint, float rotationAngle)
	{
		// For active detection of the version of hand animation playing
		int currentHandVersion = ++_handVersion;

		while(currentHandVersion == _handVersion)
		{
			Vector3 pointStartPosition = positionToPoint + new Vector3(Mathf.Cos(rotationAngle * Mathf.Deg2Rad), Mathf.Sin(rotationAngle * Mathf.Deg2Rad), -2) * 70f;  
			Vector3 pointEndPosition = positionToPoint + new Vector3(0, 0, -140f);

			// Slowly point down
			float elapsedTime = 0;
			while(elapsedTime < _kHandPointDuration)
			{
				if(currentHandVersion != _handVersion) yield break;
				
				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);

				_handCachedTransform.position = Vector3.Lerp(pointStartPosition, pointEndPosition, elapsedTime/_kHandPointDuration);

				yield return null;
			}

			// Click by scaling down and back up
			elapsedTime = 0;
			Vector3 clickStartScale = Vector3.one;
			Vector3 clickEndScale = clickStartScale * 0.8f; // 80% scale
			while(elapsedTime < _kHandClickDuration)
			{
				if(currentHandVersion != _handVersion) yield break;

				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
				
				_handCachedTransform.localScale = Vector3.Lerp(clickStartScale, clickEndScale, elapsedTime/_kHandClickDuration);

  			yield return null;
  		}
			elapsedTime = 0;
			while(elapsedTime < _kHandClickDuration)
			{
				if(currentHandVersion != _handVersion) yield break;

				elapsedTime +=  Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
				
				_handCachedTransform.localScale = Vector3.Lerp(clickEndScale, clickStartScale, elapsedTime/_kHandClickDuration);

				yield return null;
			}
			
			elapsedTime = 0;
			while(elapsedTime < _kHandStayAfterClickDuration)
			{
				if(currentHandVersion != _handVersion) yield break;

				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);

				yield return null;
			}
			yield return null;
		}
	}

	protected void HideAllPowerups()
	{
		GameHUD.Instance.HidePowerUps();
	}

	protected void ShowAllPowerups()
	{
		GameHUD.Instance.ShowPowerUps();
	}
	
	#endregion
}
