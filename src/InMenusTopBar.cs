/*
 * Eases the lives box and the currency box in or out. Both come in once a valid loading screen's
 * animation ratio drops to 0.5 or lower. ShowTopElements later chooses which of the two stays
 * visible. Instance holds the last awakened bar.
 */
using UnityEngine;
using System.Collections;

public class InMenusTopBar : MonoBehaviour
{
    public enum TopMenuState
    {
        Normal,
        Life,
        Currency
    }

    public static InMenusTopBar Instance;

    public TopMenuState TopElementState { get; protected set; }
	public AnimationCurve InitialScaleCurve;
	public NewLivesBox LifeContainer;
	public VirtualCurrencyBox VirtualCurrencyContainer;

	private EaseInEaseOutAnimator _lifeAnimator;
	private EaseInEaseOutAnimator _currencyAnimator;

	void Awake()
	{
		Instance = this;

		TopElementState = TopMenuState.Normal;

		_lifeAnimator = LifeContainer.GetComponent<EaseInEaseOutAnimator>();
		_currencyAnimator = VirtualCurrencyContainer.GetComponent<EaseInEaseOutAnimator>();
		// Started by name so it could be stopped by name, after the animators it uses are fetched.
		StartCoroutine("InitialPositioning");
	}

	private IEnumerator InitialPositioning()
	{
		// Waits one frame at a time while a valid loading screen is above half its animation
		// ratio. With no valid loading, the coroutine's first step runs inside Awake, so both
		// boxes ease in at once.
		while (Loading.IsValid && Loading.Instance.LoadingAnimationRatio > 0.5)
		{
			yield return null;
		}
		_lifeAnimator.EaseIn();
		_currencyAnimator.EaseIn();
	}

	public void ShowTopElements(TopMenuState state)
	{
		TopElementState = state;
		switch(state)
		{
		case TopMenuState.Normal:
			_lifeAnimator.EaseIn();
			_currencyAnimator.EaseIn();
			break;

		case TopMenuState.Life:
			_lifeAnimator.EaseIn();
			_currencyAnimator.EaseOut();
			break;

		case TopMenuState.Currency:
			_lifeAnimator.EaseOut();
			_currencyAnimator.EaseIn();
			break;
		}
	}
}
