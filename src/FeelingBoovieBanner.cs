/*
 * A banner view that picks a random numbered pair of localized texts each time it is enabled, then
 * eases all its animators out once it may close. It may close when no victory fanfare is on, or
 * after three seconds. The first animator both gates the ease-out and, once hidden, tells the
 * level manager to hide the banner.
 */
using UnityEngine;

public class FeelingBoovieBanner : View
{
  public UIAnimator[] AnimationsToEaseOutOnClose;

  public string FeelingBaseKey;
  public SellariaLocalize FeelingLocalize;
  public string BoovieBaseKey;
  public SellariaLocalize BoovieLocalize;

  public int RandomPossibilitesCount = 5;

  private const float FanfareMinimumTimeToWait = 3.0f;

  void Awake()
  {
    AnimationsToEaseOutOnClose[0].OnHidden = OnHidden;
  }

  void OnEnable()
  {
    // The integer Random.Range excludes its upper bound, so the default of 5 gives suffixes 1 to
    // 4. Both keys share the number, so the two texts stay paired.
    int rand = Random.Range(1, RandomPossibilitesCount);
    FeelingLocalize.Key = FeelingBaseKey + rand.ToString();
    BoovieLocalize.Key = BoovieBaseKey + rand.ToString();

    FeelingLocalize.Localize();
    BoovieLocalize.Localize();

    _timeSinceShown = 0.0f;

    if (GameHUD.Instance != null)
    {
      GameHUD.Instance.HidePowerUpsAndCharacterMovePrompt();
    }

    SellariaAudioManager.PlayEvent("AudioObjectEvent_Feeling_Boovie");
  }

  void Update()
  {
    _timeSinceShown += Time.deltaTime;
    
    if(!LevelManager.Instance.VictoryFanfareOn || _timeSinceShown >= FanfareMinimumTimeToWait)
    {
      if(AnimationsToEaseOutOnClose[0].CurrentState != UIAnimator.States.EasingOut && AnimationsToEaseOutOnClose[0].CurrentState != UIAnimator.States.Hidden)
      {
        for(int i = 0; i < AnimationsToEaseOutOnClose.Length; ++i)
        {
          AnimationsToEaseOutOnClose[i].EaseOut();
        }
      }
    }
  }

  private void OnHidden()
  {
    LevelManager.Instance.HideFeelingBoovieBanner();
  }

  public override void OnBack()
  {
    // disable back button
  }

  private float _timeSinceShown = 0.0f;
}
