/*
 * HUD for the wheel screen. It stores itself in the static Instance on Awake and shows or hides an
 * exit button and the lives and currency boxes through their EaseInEaseOutAnimator components.
 * Awake caches those animators and the exit collider, so it must run before any other call.
 * ShowTopElements records the requested state and, for each box, switches it instantly or eases it
 * depending on immediate.
 */
using UnityEngine;

public class WheelHUD : MonoBehaviour
{
	public enum TopMenuState
	{
		None,
		LifeAndCurrency,
		Life,
		Currency,
	}

	public static WheelHUD Instance = null;
	
	public NewLivesBox LifeContainer = null;
	public VirtualCurrencyBox VirtualCurrencyContainer = null;
	public GameObject ExitButton;
	
	public TopMenuState TopElementState { get; protected set; }
	
	/// <summary>
	/// Fixed slots in _topElementsAnimators; the array is sized 2 to match.
	/// </summary>
	private const int kLifeContainerAnimatorIndex = 0;
	private const int kVirtualCurrencyContainerIndex = 1;
	private EaseInEaseOutAnimator[] _topElementsAnimators;
	
	private EaseInEaseOutAnimator _cachedExitButtonAnimator;
	private Collider _cachedExitButtonCollider;
	
	private void Awake()
	{
		Instance = this;
		TopElementState = TopMenuState.None;
		
		_cachedExitButtonAnimator = ExitButton.GetComponent<EaseInEaseOutAnimator>();
		_cachedExitButtonCollider = ExitButton.GetComponent<Collider>();
		
		_topElementsAnimators = new EaseInEaseOutAnimator[2];
		_topElementsAnimators[kLifeContainerAnimatorIndex] = LifeContainer.GetComponent<EaseInEaseOutAnimator>();
		_topElementsAnimators[kVirtualCurrencyContainerIndex] = VirtualCurrencyContainer.GetComponent<EaseInEaseOutAnimator>();
	}

	public void ShowExitButton()
	{
		// The collider is toggled together with the animation, so the button takes clicks only
		// while shown.
		_cachedExitButtonCollider.enabled = true;
		_cachedExitButtonAnimator.EaseIn();
	}
	
	public void HideExitButton()
	{
		_cachedExitButtonCollider.enabled = false;
		_cachedExitButtonAnimator.EaseOut();
	}
	
	public void ShowTopElements(TopMenuState state, bool immediate = false)
	{
		// The state is recorded first; a value outside the listed cases changes only this
		// property.
		TopElementState = state;
		switch (state)
		{
		case TopMenuState.None:
			
			if (immediate)
			{
				_topElementsAnimators[kLifeContainerAnimatorIndex].Hide();
				_topElementsAnimators[kVirtualCurrencyContainerIndex].Hide();
			}
			else
			{
				_topElementsAnimators[kLifeContainerAnimatorIndex].EaseOut();
				_topElementsAnimators[kVirtualCurrencyContainerIndex].EaseOut();
			}
			
			break;
		case TopMenuState.LifeAndCurrency:
			
			for (int i = 0; i < _topElementsAnimators.Length; ++i)
			{
				if (immediate)
				{
					_topElementsAnimators[i].Show();
				}
				else
				{
					_topElementsAnimators[i].EaseIn();
				}
			}
			
			break;
		case TopMenuState.Life:
			
			if (immediate)
			{
				_topElementsAnimators[kLifeContainerAnimatorIndex].Show ();
				_topElementsAnimators[kVirtualCurrencyContainerIndex].Hide();
			}
			else
			{
				_topElementsAnimators[kLifeContainerAnimatorIndex].EaseIn();
				_topElementsAnimators[kVirtualCurrencyContainerIndex].EaseOut();
			}
			
			break;
		case TopMenuState.Currency:
			
			if (immediate)
			{
				_topElementsAnimators[kLifeContainerAnimatorIndex].Hide ();
				_topElementsAnimators[kVirtualCurrencyContainerIndex].Show();
			}
			else
			{
				_topElementsAnimators[kLifeContainerAnimatorIndex].EaseOut();
				_topElementsAnimators[kVirtualCurrencyContainerIndex].EaseIn();
			}
			
			break;
		}
	}
	
	/// <summary>
	/// Hides the exit button before telling the wheel manager to exit.
	/// </summary>
	private void OnQuit()
	{
		HideExitButton();
		
		WheelOfSmekManager.Instance.Exit();
	}
}
