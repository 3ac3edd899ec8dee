/*
 * Drives a full-screen loading transition. StartLoading fades material alpha and child animators
 * in, FinishLoading fades them back out, and Update advances whichever fade is active using
 * unscaled time. A lazily created, persistent instance is shared through Instance. The callback
 * given to StartLoading runs when the fade that is running at that moment completes.
 */
using System;
using UnityEngine;

public class Loading : MonoBehaviour
{
  // Public Attributes
  public float InAnimatorsDuration = 1.0f;
  public float OutAnimatorsDuration = 1.0f;

  public float LoadingAnimationRatio = 0.0f;
  public MaterialInfo[] FadeMaterials;

  /// <summary>
  /// On first access this loads the "Loading" prefab from Resources and keeps the copy across
  /// scenes. IsValid checks for the instance without creating it.
  /// </summary>
  public static Loading Instance
  {
    // If no instance available, create it from the prefab
    get
    {
      if (sInstance == null)
      {
        Loading loadingPrefab = Resources.Load<Loading>("Loading");
        sInstance = Instantiate(loadingPrefab) as Loading;
        DontDestroyOnLoad(sInstance.gameObject);
      }
      
      return sInstance;
    }
  }

  public bool FadingIn { get; private set; }

  public static bool IsValid
  {
    get 
    { 
      return sInstance != null;
    }
  }

  public void Update()
  {
    // The frame delay only holds back a fade-out. Each held frame returns before any time is
    // added, so a delayInFrames of 2 starts the fade on the third Update.
    if (!FadingIn && _delayInFrames > 0)
    {
      --_delayInFrames;
      return;
    }

    // Unscaled time keeps the fade running while the game is paused. The clamp stops one long
    // frame from advancing the fade by more than maximumDeltaTime.
    _elapsed += Mathf.Clamp(Time.unscaledDeltaTime, 0, Time.maximumDeltaTime);

    // On completion the callback runs once and the delegate is then cleared. A fade-out deactivates
    // the object, which stops further Updates.
    if (_elapsed >= _duration)
    {
      LoadingAnimationRatio = FadingIn ? 1.0f : 0.0f;

      if (_onAnimationFinishedDelegate != null)
      {
        Action onFinished = _onAnimationFinishedDelegate;
        _onAnimationFinishedDelegate = null;
        onFinished();
      }

      if (!FadingIn)
      {
        gameObject.SetActive(false);
      }
    }
    else
    {
      // For example, a duration of 2 with 0.5 elapsed gives a ratio of 0.25 when fading in and
      // 0.75 when fading out.
      LoadingAnimationRatio = Mathf.Min(1.0f, _elapsed / _duration);

      if (!FadingIn)
      {
        LoadingAnimationRatio = 1.0f - LoadingAnimationRatio;
      }
    }
    
    SetAlpha(LoadingAnimationRatio);
  }
  
  public void StartLoading(InTransition inTransition, float duration, Action onStarted = null)
  {
    _duration = duration;
    _elapsed = 0.0f;
    LoadingAnimationRatio = 0.0f;
    _onAnimationFinishedDelegate = onStarted;

    gameObject.SetActive(true);
    SetAlpha(0);

    FadingIn = true;

    // The speed stretches clips that last InAnimatorsDuration to fit the requested duration. For
    // example, clips of 1 second played over 0.5 seconds get speed 2.
    SetAnimatorsSpeed(InAnimatorsDuration / duration);
    ClearAnimatorsParameters();

    AudioController.Play("sfx_ui_transition_in");
  }

  private void SetAlpha(float ratio)
  {
    for (int i = 0; i < FadeMaterials.Length; ++i)
    {
      // Only alpha changes: the original RGB is kept, and the original alpha is multiplied by the
      // ratio.
      FadeMaterials[i].Material.SetColor(FadeMaterials[i].ColorParameterName, FadeMaterials[i].OriginalColor * new Color(1, 1, 1, ratio));
    }
  }
  
  public void FinishLoading(OutTransition outTransition, float duration, int delayInFrames = 0)
  {
    _duration = duration;
    _delayInFrames = delayInFrames;
    _elapsed = 0.0f;
    gameObject.SetActive(true);
    LoadingAnimationRatio = 1.0f;

    SetAlpha(1);
    // FinishLoading does not replace the delegate, so an onStarted callback from StartLoading that
    // has not yet run is called when the fade-out ends.
    SetAnimatorsLoadingCompletionParameter(outTransition, true);
    
    FadingIn = false;

    if(outTransition == OutTransition.Normal)
    {
      // A GoingUp transition keeps whatever animator speed StartLoading set.
      SetAnimatorsSpeed(OutAnimatorsDuration / duration);
    }

    AudioController.Play("sfx_ui_transition_out");
  }

  private void SetAnimatorsSpeed(float speed)
  {
    for (int i = 0; i < _cachedAnimators.Length; ++i)
    {
      _cachedAnimators[i].speed = speed;
    }
  }

  private void ClearAnimatorsParameters()
  {
    for (int i = 0; i < _cachedAnimators.Length; ++i)
    {
      _cachedAnimators[i].SetBool("IsNormalOutTransition", false);
      _cachedAnimators[i].SetBool("IsGoingUpOutTransition", false);
      _cachedAnimators[i].SetBool("LoadingCompleted", false);
    }
  }
  
  private void SetAnimatorsLoadingCompletionParameter(OutTransition outTransition, bool value)
  {
    for(int i = 0; i < _cachedAnimators.Length; ++i)
    {
      _cachedAnimators[i].SetBool(outTransition == OutTransition.GoingUp ? "IsGoingUpOutTransition" : "IsNormalOutTransition", value);
      _cachedAnimators[i].SetBool("LoadingCompleted", value);
    }
  }
  
  //Private Attributes
  [Serializable]
  public struct MaterialInfo
  {
    public Material Material;
    public Color OriginalColor;
    public string ColorParameterName;
  }

  private float _elapsed;
  private float _duration;
  private int _delayInFrames;
  private Action _onAnimationFinishedDelegate;
  private Animator[] _cachedAnimators;
  private static Loading sInstance;

  public enum InTransition { Normal };
  public enum OutTransition { Normal, GoingUp };

  private void Awake()
  {
    // This includes an Animator on this object itself. The array is cached once here, so animators
    // added later are not driven.
    _cachedAnimators = gameObject.GetComponentsInChildren<Animator>();
  }
}
