/*
 * Shows the currency count and animates its changes. Each frame the target is the profile currency
 * minus the amount still pending feedback. On a change, a reward effect and up to 20 coins fly
 * from a fixed world position along a cubic path to this box, pulsing it as each arrives. The
 * shown number stays put until the effect arrives, then moves from the value at the change toward
 * the target.
 */
using UnityEngine;
using System.Collections;

public class VirtualCurrencyBox : MonoBehaviour
{
    public tk2dTextMesh TextField;
    public GameObject Coin;
    public PulseAnimator Pulser;
	public GameObject AddButton;

    private View _buyCoinsView = null;

    public float IncrementAnimationTime = 5.0f;
    private float _animationMultiplierIncrement = 1.0f;
    private int _targetValue = 0;
    private int _currentValue = 0;
    private float _animationTime = 0.0f;
    private int _startAnimValue = 0;
    private float _sellBuyMultiplier = 0.0f;

    private bool _coinsAreAnimating = false;
    private bool _firstCoinReachedHUD = false;
    private int _animatedCoinsCount = 0;
    private int _maxCoinsToCreate = 0;


    private void Start()
    {
        _targetValue = _currentValue = GetValueToShow();
        TextField.text = _currentValue.ToString();

        if (IncrementAnimationTime != 0.0f)
        {
            // A duration of 5 gives 0.2, so after one second the interpolation factor is 0.2, or
            // 0.4 when spending.
            _animationMultiplierIncrement = 1.0f / IncrementAnimationTime;
        }
    }

    private void Update()
    {
        UpdateTargetIfNeeded();

		// Outside the map screen the add button is left as it is; on it, the button is shown only
		// while the map view is also current.
		if (AddButton != null && ViewManager.Instance != null && ViewManager.Instance.CurrentScreen != null && ViewManager.Instance.CurrentScreen.Name == "MapScreen")
		{
			AddButton.SetActive(ViewManager.Instance.CurrentView.Name == "MapScreen");	
		}
        
        if (_targetValue != _currentValue)
        {
            // Defaults to the target, so once the interpolation window below ends, the count jumps
            // straight to the target.
            int nextVal = _targetValue;
            
            if (!_coinsAreAnimating)
            {
                Vector3 startPos = new Vector3(-972.0f, 215.0f, -33.0f);
                FXHelper.Effect fx = FXHelper.Instance.GetOrCreateEffect("FX_CoinReward", false);

                FXHelper.Instance.PlayInstantEffect(fx, startPos, fx.CachedTransform.rotation, null);

                // The flight time shrinks with the size of the change; a change of 50 gives 1/50 +
                // 0.8 = 0.82 s.
                StartCoroutine(FlyEffectToTopHUD(fx, 1.0f / Mathf.Abs(_targetValue - _startAnimValue) + 0.8f, () => PulseCurrencyBox()));
                _coinsAreAnimating = true;
                // Capped at 20 coins; on a decrease this is negative and no coins launch.
                _maxCoinsToCreate = Mathf.Min(_targetValue - _currentValue, 20);
            }
            if (_firstCoinReachedHUD)
            {
                _animationTime += Time.unscaledDeltaTime;
            }
            float increment = _animationTime * _animationMultiplierIncrement * _sellBuyMultiplier;
            // Interpolates only during the first second after the effect arrives. From 100 to 200
            // at 0.5 s with multiplier 1, the factor is 0.1 and the count shows 110.
            if (_animationTime < 1.0f && _firstCoinReachedHUD)
            {
                nextVal = (int)Mathf.Lerp((float)_startAnimValue, (float)_targetValue, increment);
            }

            // Before the effect arrives nextVal equals the target, so a coin and the sound start
            // each frame until the cap is reached.
            if (nextVal != _currentValue)
            {
                if (_targetValue > _currentValue)
                {
                    _animatedCoinsCount ++;

                    AudioController.Play("sfx_ui_coins_get");

                    float duration = 1.0f / (_targetValue - _startAnimValue) + 0.8f;
                    if (_animatedCoinsCount <= _maxCoinsToCreate)
                        StartCoroutine(FlyCoinToTopHUD(duration, () => PulseCurrencyBox()));
                }
                if (_firstCoinReachedHUD)
                {
                    _currentValue = nextVal;
                    TextField.text = _currentValue.ToString();
                }
            }
        }
        else
        {
            _coinsAreAnimating = false;
            _firstCoinReachedHUD = false;
            _animatedCoinsCount = 0;
        }
    }

    private void PulseCurrencyBox()
    {   
        Pulser.Pulse();
    }

    private IEnumerator FlyEffectToTopHUD(FXHelper.Effect fx, float duration, System.Action callback)
    {
        yield return new WaitForSeconds(1.0f);

        Vector3 temporaryStartLocation = new Vector3(-972.0f, 215.0f, 99.0f);
        Vector3 temporaryEndLocation = transform.position - new Vector3(13, 140, 0);

        float ratio = 0.0f;
        float power = 3.0f;
        float h = temporaryStartLocation.x;
        float k = temporaryStartLocation.y;
        // The constant is chosen so the curve y = ((x - h) / c1)^3 + k runs from the start point
        // through the end point.
        float c1 = (temporaryEndLocation.x - h) / Mathf.Pow(temporaryEndLocation.y - k, 1.0f/power);
        
        while (ratio < 1.0f)
        {
            // The ratio may pass 1, but Mathf.Lerp clamps, so the last frame lands exactly on the
            // end x.
            ratio += Time.unscaledDeltaTime / duration;
            float x = Mathf.Lerp(temporaryStartLocation.x, temporaryEndLocation.x, ratio);
            float y = Mathf.Pow((x - h) / c1, power) + k;
            fx.CachedTransform.position = new Vector3(x, y, -33);

            yield return null;
        }

        // This is what releases Update to start changing the number.
        _firstCoinReachedHUD = true;
        callback();
    }

    private IEnumerator FlyCoinToTopHUD(float duration, System.Action callback)
    {
        yield return new WaitForSeconds(1.0f);

        Vector3 temporaryStartLocation = new Vector3(-972.0f, 320.0f, 99.0f);
        Vector3 temporaryEndLocation = transform.position;

        // A random delay of up to 0.5 s staggers coins launched on consecutive frames.
        float delay = Random.Range(0.0f, 0.5f);
        yield return new WaitForSeconds(delay);

        GameObject newCoin = Instantiate(Coin) as GameObject;
        newCoin.transform.position = temporaryStartLocation;
        newCoin.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        float ratio = 0.0f;
        float power = 3.0f;
        float h = temporaryStartLocation.x;
        float k = temporaryStartLocation.y;
        float c1 = (temporaryEndLocation.x - h) / Mathf.Pow(temporaryEndLocation.y - k, 1.0f/power);
        
        while (ratio < 1.0f)
        {
            ratio += Time.unscaledDeltaTime / duration;
            float x = Mathf.Lerp(temporaryStartLocation.x, temporaryEndLocation.x, ratio);

            float y = Mathf.Pow((x - h) / c1, power) + k;
            newCoin.transform.position = new Vector3(x, y, 99.0f);

            yield return null;
        }

        callback();
        Destroy(newCoin);
    }

    
    private int GetValueToShow()
    {
        int showableValue = HomePlayerProfile.Player.VirtualCurrency - RewardFeedBackManager.Instance.VirtualCurrencyPendingFeedback;

        return showableValue;
    }

    /// <summary>
    /// A change restarts the animation from the value currently shown. A drop below it counts as
    /// spending, which doubles the speed and plays the spend sound.
    /// </summary>
    private void UpdateTargetIfNeeded()
    {
        int newValue = GetValueToShow();
        if (newValue != _targetValue)
        {
            _sellBuyMultiplier = 1.0f;

            if (newValue < _currentValue)
            {
                _sellBuyMultiplier = 2.0f;
                AudioController.Play("sfx_ui_coins_spend");
            }
            
            _targetValue = newValue;
            _animationTime = 0.0f;
            _startAnimValue = _currentValue;
        }
    }

    private void BuyCoins()
    {
        // Opens the coins menu only if no instance from an earlier call is still active.
        if (null == _buyCoinsView || !_buyCoinsView.gameObject.activeSelf)
        {
            _buyCoinsView = ViewManager.Instance.ShowView("GetCoinsMenu");
        }
    }
}
