/*
 * Tutorial step shown after losing a life. It shows a full-screen banner, offsets the banner and
 * the HUD life container, and points the hand at the life box. A press after more than one second
 * ends it: the offsets are undone, OnFTUEEnded is raised, the hand is destroyed and the component
 * removes itself.
 */
using UnityEngine;

public class LostALife : FTUESequenceBase {

	public event System.Action OnFTUEEnded = delegate {};

	private static readonly Vector3 _kBannerOffset = new Vector3(0,-100,-85);
	private static readonly Vector3 _kLiveContainerOffset= new Vector3(0f, 0f, -195f);

  private GenericFTUEBanner _genericBanner;
  private float _cumulatedDeltaTimeBeforeClose = 0;

  private TimerUI _timerUI;
  private Transform _timerUICachedTransform;
  private bool _tutorialEnded = false;

  void Start () 
  {
    _genericBanner = BannerManager.Instance.ShowBanner("GenericFTUEBanner").GetComponent<GenericFTUEBanner>();
    _genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_LostALife");
    _genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_LivesRefillOverTime");
		_genericBanner.ShowFullScreenBackground();
		
		_genericBanner.transform.localPosition += _kBannerOffset;
		
		GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.LifeAndCurrency,true);
		GameHUD.Instance.LifeContainer.transform.localPosition += _kLiveContainerOffset;
		
		Vector3 boxPosition = GameHUD.Instance.LifeContainer.transform.position;
		boxPosition += new Vector3(23f, -32f, 139.95f);

		ShowPointHand(boxPosition,-70);
  }

	private void EndTutorial()
	{
		// The flag turns repeat calls into no-ops, so the offsets are subtracted only once.
		if(_tutorialEnded) return;
		_genericBanner.transform.localPosition -= _kBannerOffset;
		
		GameHUD.Instance.LifeContainer.transform.localPosition -= _kLiveContainerOffset;
		
		_tutorialEnded = true;
		_genericBanner.HideFullScreenBackground();

	  BannerManager.Instance.HideAllBanners();
	  OnFTUEEnded();
		DestroyHand();
	
	  Destroy(this);
	}
  
	private void Update()
	{
		if (Input.GetMouseButton(0) && _cumulatedDeltaTimeBeforeClose > 1)
		{
			EndTutorial();
		}
		// Scaled time accumulates here, so the close delay counts game time, unlike the hand
		// animation, which uses unscaled time.
		_cumulatedDeltaTimeBeforeClose += Time.deltaTime;
	}
}
