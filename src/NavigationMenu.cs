/*
 * Drives the in-game navigation widget. It scales in on creation, spins a decorative donut and
 * opens or closes a fan of option buttons with staggered motion. It slides itself off toward the
 * lower left whenever the current view is a popup. Coroutines are started by name so that a new
 * start can stop an older run. Home closes the fan and returns to the main menu once the closing
 * animation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class NavigationMenu : MonoBehaviour
{
	public GameObject MenuButton;
	public GameObject MenuOptions;
	public Transform CircleDonutTransform;
	public Transform[] IconTransforms;
	public Transform[] ButtonTransforms;
	public AnimationCurve InitialScaleCurve;
	public AnimationCurve OptXCurve;
	public AnimationCurve OptYCurve;
    public GamePlatformServicesData GameData;
    bool _isOpen;
    Transform _cachedTransform;
	private Transform _optTransform;
	private Transform _strokeTransform;
	/// <summary>
	/// Set while ToggleButtons runs, so a new toggle resumes from the current scale instead of
	/// restarting.
	/// </summary>
	private bool _toggleIsAnimating;
	/// <summary>
	/// Set by OnHomeClick and consumed at the end of ToggleButtons.
	/// </summary>
	private bool _goToMainMenu;
	private bool _showAchievementScreen;
	
	private Vector3 _zAxisVector = new Vector3(0,0,1);
	private Vector3 _defaultPosition;
	private Vector3 _hiddenPosition;
	/// <summary>
	/// True while the menu is sliding to, or resting at, the hidden position because a popup is the
	/// current view.
	/// </summary>
	private bool _popupState;
	
	private Vector3[] buttonsFinalPositions;
	private Vector3 buttonsInitialPosition = new Vector3(0,0,-0.2f);
    private float _ratio;

    void Awake()
    {
		_optTransform = MenuButton.transform;
		_cachedTransform = transform;
		_strokeTransform = MenuOptions.transform;
		
		// Zero x and y scale hides the menu until InitialScaleUp grows it, and hides the options
		// until they are first opened.
		_cachedTransform.localScale = _zAxisVector;
		_strokeTransform.localScale = _zAxisVector;
		
		_defaultPosition = _cachedTransform.localPosition;
		// 160 units left and down of the authored spot; only x is used to measure slide progress.
		_hiddenPosition = new Vector3(_defaultPosition.x-160, _defaultPosition.y-160, _defaultPosition.z);

		buttonsFinalPositions = new Vector3[ButtonTransforms.Length];

		for(int i=0;i<ButtonTransforms.Length;i++)
		{
			// Authored button spots become the open targets, and the buttons start collapsed at
			// buttonsInitialPosition.
			buttonsFinalPositions[i] = ButtonTransforms[i].localPosition;
			ButtonTransforms[i].localPosition = buttonsInitialPosition;
		}
		
		GamePlatformServicesManager.Instance.OnAuthenticatePlayerSuccess += AuthenticateSuccess;
		GamePlatformServicesManager.Instance.OnAuthenticatePlayerFail += AuthenticateFailed;
	
		// StopCoroutine with a string only stops coroutines started through the string overload,
		// as these are.
		StartCoroutine("InitialScaleUp");
		StartCoroutine("DisableAchievementsButton");
    }
	
	void OnDestroy()
	{
		GamePlatformServicesManager.Instance.OnAuthenticatePlayerSuccess -= AuthenticateSuccess;
		GamePlatformServicesManager.Instance.OnAuthenticatePlayerFail -= AuthenticateFailed;
	}
    void Update()
    {	   
		// Turns the donut -360/6 = -60 degrees per second.
		CircleDonutTransform.localEulerAngles = new Vector3(0,0,CircleDonutTransform.localEulerAngles.z+Time.deltaTime*-360/6);
	
		// Restarts the slide whenever popup presence changes, including a reversal mid-slide.
		if(_popupState != (ViewManager.Instance.CurrentView != null && ViewManager.Instance.CurrentView.Type == View.ViewTypes.Popup))
		{
			_popupState = !_popupState;
			StopCoroutine("ToggleButtonVisibility");
			StartCoroutine("ToggleButtonVisibility");
		}

		if(_popupState)
		{
			// Progress comes from the current x each frame: halfway through the 160-unit slide
			// gives 0.5. Each frame then adds deltaTime / 0.25, so a full slide takes 0.25
			// seconds. This runs alongside ToggleButtonVisibility, which moves the same transform.
			_ratio = Mathf.Abs((_cachedTransform.localPosition.x-_defaultPosition.x)/(_hiddenPosition.x-_defaultPosition.x));
			_ratio+=Time.deltaTime/.25f;

			if(_ratio < 1)
				_cachedTransform.localPosition = Vector3.Lerp(_defaultPosition, _hiddenPosition, _ratio);
		}
		else
		{
			_ratio = Mathf.Abs((_cachedTransform.localPosition.x-_hiddenPosition.x)/(_defaultPosition.x-_hiddenPosition.x));
			_ratio+=Time.deltaTime/.25f;

			if(_ratio < 1)
				_cachedTransform.localPosition = Vector3.Lerp(_hiddenPosition, _defaultPosition, _ratio);
		}
    }

	IEnumerator ToggleButtonVisibility()
	{
		float ratio = 0;
		Vector3 startVector = new Vector3();
		Vector3 endVector = new Vector3();

		if(_popupState)
		{
			startVector = _defaultPosition;
			endVector = _hiddenPosition;
		}
		else
		{
			startVector = _hiddenPosition;
			endVector = _defaultPosition;
		}

		// Starting from the current x lets a reversal continue from where the menu is. Lerp
		// clamps, so the last step lands exactly on the end position.
		ratio = Mathf.Abs((_cachedTransform.localPosition.x-startVector.x)/(endVector.x-startVector.x));

		while(ratio < 1)
		{
			ratio+=Time.deltaTime/.25f;
			_cachedTransform.localPosition = Vector3.Lerp(startVector, endVector, ratio);
			yield return null;
		}
	}

	private void OnMenuButtonClick()
	{	
		if(_toggleIsAnimating)
		{
			StopCoroutine("ToggleButtons");
		}
		StartCoroutine("ToggleButtons", !_isOpen);
		StartCoroutine("ButtonClicked");
	}

	void OnHomeClick()
	{
		// Closes the fan; the flag makes ToggleButtons reset to the main menu when that closing
		// animation finishes.
		this.Reset();
		_goToMainMenu = true;
	}

	void OnOptionsClick()
	{
		ViewManager.Instance.ShowView("Settings", null);
	}

	void OnHowToPlayClick()
	{
		//nothingness
	}

    void OnMailClick()
    {
    }

	void OnLeaderboardClick()
	{
		//nothingness
	}
	
	void OnExchangeButtonClick()
	{
		string cnInfo = CocosPayIAP.getReportInfo();
		CocosPayIAP.showExchangeView();
	}

    void ShowAchievementsScreen()
    {
        _showAchievementScreen = false;
		GamePlatformServicesManager.Instance.SetGamePlatformServicesData(GameData);
        GamePlatformServicesManager.Instance.ShowAchievementsScreen();
    }

    private void Reset()
    {
        StartCoroutine(this.ToggleButtons(false));
    }

	private IEnumerator ToggleButtons(bool activate)
    {
        bool wasAnimating = _toggleIsAnimating;
		_isOpen = activate;
        _toggleIsAnimating = true;

		float ratio=0;

		if(wasAnimating)
		{
			// An interrupted toggle resumes from the options' current scale. Opening from scale
			// 0.4 starts at 0.4; closing from 0.4 starts at 0.6.
			ratio = activate ? _strokeTransform.localScale.x : 1-_strokeTransform.localScale.x;
		}

		Vector3 finalRotationVector = new Vector3(0,0,360);

		// Running to 1.2 instead of 1 lets the staggered buttons finish. Button i lags by 0.1 per
		// index, so with three buttons the last reaches its target at 1.2. From zero the run lasts
		// 1.2 * 0.3 = 0.36 seconds.
		while(ratio < 1.2f)
		{
			ratio += Time.deltaTime / .3f;

			Vector3 newScale = activate ? Vector3.Lerp(Vector3.zero,Vector3.one, ratio) : Vector3.Lerp(Vector3.one,Vector3.zero, ratio);
			Vector3 newRotation = activate ? Vector3.Lerp(Vector3.zero, finalRotationVector, ratio) : Vector3.Lerp(finalRotationVector, Vector3.zero, ratio);

			_strokeTransform.localScale = newScale;
			
			for(int i=0;i<ButtonTransforms.Length;i++)
			{
				// Opening staggers from the first button and closing from the last. IconTransforms
				// is indexed alongside, so it needs at least as many entries as ButtonTransforms.
				Vector3 newPosition = activate ? Vector3.Lerp(buttonsInitialPosition, buttonsFinalPositions[i], ratio-.1f*i) : Vector3.Lerp(buttonsFinalPositions[i],buttonsInitialPosition, ratio-.1f*(ButtonTransforms.Length-1-i));
				ButtonTransforms[i].localPosition = newPosition;
				IconTransforms[i].localEulerAngles = newRotation;
			}

			yield return null;
		}

        _toggleIsAnimating = false;
		if(_goToMainMenu)
		{
			_goToMainMenu = false;
			GameFlowManager.Instance.ResetToMainMenu();
		}
    }

	private IEnumerator ButtonClicked()
	{
		float animTime = 0;

        // Samples the curves over 0.3 seconds; the yield comes first, so sampling starts after one
        // frame's time has passed.
        while (animTime < .3)
		{
			yield return null;
			animTime += Time.deltaTime;

			_optTransform.localScale = new Vector3(OptXCurve.Evaluate(animTime), OptYCurve.Evaluate(animTime), 1);
		}
	}

	private IEnumerator InitialScaleUp()
	{
		float animTime = 0;

        while (animTime < .6)
		{
			yield return null;
			animTime += Time.deltaTime;

			_cachedTransform.localScale = new Vector3(InitialScaleCurve.Evaluate(animTime), InitialScaleCurve.Evaluate(animTime), 1);

		}
	}
	
	private void AuthenticateSuccess()
	{
		if(_showAchievementScreen)	ShowAchievementsScreen();
	}
	
	private void AuthenticateFailed(string message)
	{
	}
	
	private IEnumerator DisableAchievementsButton()
	{
		// Polls each frame until the purchase disclaimer has been seen, and only then applies the
		// age check to the first button.
		while(!AppPersistentData.General.IAPDisclaimerHasBeenSeen)
		{
			yield return null;
		}
		if(AppPersistentData.General.IsAgeMinor)
		{
			ButtonTransforms[0].gameObject.SetActive(false);
		}
	}
}
