/*
 * Shows the special move charge as a clipped sprite that eases toward the last ratio set, and
 * swaps sprite and spins when full. The ease animator decides visibility through two delegates
 * that consult GetScoreMeterState. That state is hidden when forced or required by the context,
 * shown when full or when the boosters or the buy prompt need it, and otherwise normal. SetRatio
 * pops the meter in when the charge crosses a quarter mark or reaches full. A particle effect
 * plays when the bar finishes showing at full and stops while it hides.
 */
using UnityEngine;

public class SpecialMoveMeter : MonoBehaviour
{
    //******************************************************************************** Public members
    public tk2dClippedSprite Sprite;
    public EaseInEaseOutAnimator Animator;

    [HideInInspector]
    public bool ForceHidden = false;

    //******************************************************************************** Private members
    private float _oldRatio;
    private float _currentRatioShown = 0;

    private GameObject _cachedGameObject;

    private FXHelper.Effect _fullVFX;

    //******************************************************************************** Monobehaviour channels
    private void Awake()
    {
        _cachedGameObject = gameObject;

        Animator.MustStayShownDelegate = IsScoreMeterMustStayShown;
        Animator.MustStayHiddenDelegate = IsScoreMeterMustStayHidden;
        Animator.OnShown = OnBarShown;
        Animator.OnEasingOut = OnBarHiding;

        // Applies the initial ratio of zero before anything has been set.
        UpdateRatioUI();
    }

    private void Start()
    {
        // VFX
        _fullVFX = FXHelper.Instance.GetOrCreateEffect("PowerUpBar", true);
        // Parented at zero local position so the effect follows the meter and stays centred on it.
        _fullVFX.CachedTransform.parent = transform;
        _fullVFX.CachedTransform.localPosition = Vector3.zero;
    }

    private void OnBarShown()
    {
        if (_fullVFX != null)
        {
            // The effect plays only if the target ratio is exactly 1 at the moment the bar
            // finishes showing.
            if (_oldRatio == 1.0f)
            {
                _fullVFX.CachedGameObject.SetActive(true);
                _fullVFX.Fx.Play(true);
            }
        }
    }

    private void OnBarHiding()
    {
        if (_fullVFX != null)
        {
            _fullVFX.Fx.Stop();
            _fullVFX.CachedGameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (_currentRatioShown != _oldRatio)
        {
            // Uses unscaled time, so the fill keeps moving even when time is scaled down. Each
            // frame closes deltaTime*3 of the remaining gap.
            _currentRatioShown = Mathf.Lerp(_currentRatioShown, _oldRatio, Time.unscaledDeltaTime * 3);
            UpdateRatioUI();
        }

        if (Mathf.CeilToInt(_currentRatioShown * 100) == 100)
        {
            // Spins at 360 degrees per second on scaled time, unlike the fill.
            Sprite.transform.Rotate(0, 0, Time.deltaTime * 360 / 1);
        }
    }
    
    //******************************************************************************** Public channels 
    private void UpdateRatioUI()
    {
        // Rounding up makes any shown ratio above 0.99 count as full; for example, 0.991 gives 100
        // and switches to the AbilityOn sprite.
        int nbPercentagePoints = Mathf.CeilToInt(_currentRatioShown * 100);
        Sprite.SetSprite(nbPercentagePoints == 100 ? "AbilityOn" : "AbilityOff");
        // Clipping the top edge at the ratio reveals the sprite from the bottom up.
        Sprite.clipTopRight = new Vector2(1, _currentRatioShown);
    }

    private bool IsScoreMeterMustStayHidden()
    {
        return GetScoreMeterState() == ScoreMeterState.Hidden;
    }

    private bool IsScoreMeterMustStayShown()
    {
        return GetScoreMeterState() == ScoreMeterState.Shown;
    }

    private enum ScoreMeterState
    {
        Shown,
        Hidden,
        Normal
    }

    /// <summary>
    /// The checks run in priority order, so any hidden condition beats every shown condition.
    /// Normal leaves visibility to the animator's usual behaviour.
    /// </summary>
    private ScoreMeterState GetScoreMeterState()
    {
        if (ForceHidden)
        {
            return ScoreMeterState.Hidden;
        }

        //in slushious challenge the special move is not supported at all so we hide it
        if (LevelManager.Instance.Level.IsSlushiousChallenge)
        {
            return ScoreMeterState.Hidden;
        }

        if (LevelManager.Instance.CurrentCharacter != null && LevelManager.Instance.CurrentCharacter.MustHideSpecialMove())
        {
            return ScoreMeterState.Hidden;
        }

        //must be shown if the ratio is 100%
        if (_oldRatio == 1)
        {
            return ScoreMeterState.Shown;
        }

        //must be shown if the buy character move prompt is displayed
        if (GameHUD.Instance.CharacterMoveBuyPrompt.AnimatorState == EaseInEaseOutAnimator.States.Shown ||
            GameHUD.Instance.CharacterMoveBuyPrompt.AnimatorState == EaseInEaseOutAnimator.States.EasingIn)
        {
            return ScoreMeterState.Shown;
        }

        //if we're in boosters, this must be shown.
        if (ViewManager.Instance.CurrentView != null && ViewManager.Instance.CurrentView.Name == "BoosterMenu")
        {
            return ScoreMeterState.Shown;
        }

        //if boosters are unlocked, but the player has not already been prompted for any, this must be shown
        if (HomePlayerProfile.Boosters.IsBoosterMenuUnlocked() && !LevelManager.Instance.PromptedBoosters)
        {
            return ScoreMeterState.Shown;
        }

        return ScoreMeterState.Normal;
    }

    public void SetUnlocked(bool unlocked)
    {
        if (!_cachedGameObject.activeSelf && unlocked)
        {
            _cachedGameObject.SetActive(true);
        }
        else if (_cachedGameObject.activeSelf && !unlocked)
        {
            _cachedGameObject.SetActive(false);
        }
    }

    public void SetRatio(float ratio)
    {
        if (ratio == 0)
        {
            // A reset to zero snaps the shown fill at once instead of draining it.
            _currentRatioShown = 0.0f;
            //only update if necessary, otherwise we can get weird effects while hiding when updating something that was at 100%
            if (_oldRatio == 1)
            {
                UpdateRatioUI();
            }
        }

        if (ratio == 1 && _oldRatio != 1)
        {
            Show();
        }
        else if ((_oldRatio < 0.25f && ratio >= 0.25f) ||
                 (_oldRatio < 0.5f && ratio >= 0.5f) ||
                 (_oldRatio < 0.75f && ratio >= 0.75f))
        {
            Show();
        }
        _oldRatio = ratio;
    }

    public void Show()
    {
        if (!ForceHidden)
        {
            Animator.EaseIn();
        }
    }

    public void Hide()
    {
        // Keeps the delegate reporting Hidden and blocks Show until ForceHidden is set back to
        // false.
        ForceHidden = true;
        Animator.EaseOut();
    }
}
