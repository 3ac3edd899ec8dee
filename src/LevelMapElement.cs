/*
 * Represents one level node on the map. Awake caches components, pins the node at local z of -21,
 * links a progression gate when the level has one, and records whether the first goal clears Gorg
 * obstacles. UpdateProgress takes progress flags from its caller and sets the collider, number
 * text, stars, gift and Gorg icons, and the font style. While the level is the last available one,
 * Update scales the icon along the stored curve. A click stores the selected level and opens the
 * character popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelMapElement : MapElement {
	private const string kGoalLowestScoreName = "GoalLowestScore";
	private const string kGoalMatchName = "GoalMatch";
	private const string kGoalObstaclesName = "GoalObstacles";
	private const string kGoalBabyBoovName = "GoalBoovette";

    private const string kLockedSpriteName = "map_level_locked";
    private const string kUnlockedSpriteName = "map_level_unlocked";

    private const string kLastBubbleSpriteName = "LevelBubble_on";

    public Level Level;

    public tk2dSprite LevelIcon;
	public tk2dSprite GorgIcon;

    public tk2dTextMesh LevelNumberText;

	public StarRatingUI StarRatingObject;      

    public GameObject PlayerIconLocation;
    public GameObject FriendIconLocation1;
    public GameObject FriendIconLocation2;
    public GameObject FriendIconLocation3;

	public GameObject Gift;

	public tk2dFontData NormalFont;
	public tk2dFontData OutlineFont;

    private bool _isGorgLevel;

    private GameObject _cachedGameObject;
    private Transform _cachedTransform;
    
    private BoxCollider _cachedCollider;

    public GameObject CachedGameObject
    {
        get { return _cachedGameObject; }
    }

    public Transform CachedTransform
    {
        get { return _cachedTransform; }
    }

    public Transform CachedPlayerLocationTransform
    {
        get { return _cachedPlayerIconLocationTransform; }
    }

	private MapParallax _cachedMapParallax;

    public MapParallax CachedMapParallax
    {
        get { return _cachedMapParallax; }
    }

    /// <summary>
    /// Level, PlayerIconLocation and Gift must be assigned, because each is dereferenced here
    /// without a null check.
    /// </summary>
    private void Awake() {
        _cachedGameObject = gameObject;
        _cachedTransform = transform; 
        _cachedCollider = gameObject.GetComponent<BoxCollider>();
        _cachedPlayerIconLocationTransform = PlayerIconLocation.transform;
		_cachedMapParallax = gameObject.GetComponent<MapParallax>();

		_animationTimer = 0;

		_giftSprite = Gift.GetComponent<tk2dSprite>();

        _cachedTransform.localPosition = new Vector3(_cachedTransform.localPosition.x, _cachedTransform.localPosition.y, -21);

        // progression gate
        if (Level.ProgressionGateAfterLevel)
        {
            ProgressionGateManager.Instance.LinkGateToLevel(Level.ProgressionGateId, Level.LevelNumber);
        }

        _isGorgLevel = IsGorgLevel();
    }

    public override Transform GetPlayerIconTransform()
    {
        return CachedPlayerLocationTransform;
    }

    public override void PerformClick()
    {
        OnClick();
    }

    // animation curves
	private AnimationCurve _animationXCurve;
	private float _animationTimer;

    /// <summary>
    /// Stores the curve that Update evaluates against elapsed time to get the icon's uniform scale.
    /// </summary>
    public void SetAnimationCurves(AnimationCurve xCurve, AnimationCurve yCurve)
    {
        _animationXCurve = xCurve;
    }

    private Transform _cachedPlayerIconLocationTransform;

    private bool _isLastLevelAvailable;

	private tk2dSprite _giftSprite;

    public void UpdateProgress(bool requirementsMet, bool isCompleted, bool isPlayed, int starRating, bool isLastLevelAvailable)
    {
		RewardablesData.UnlockableItem item = UnlockLib.GetLevelUnlockableItem (Level.LevelNumber);
		// A gift shows only when the level has an unlockable item that is not yet unlocked and is
		// not a mystery box.
		bool showGift = item != null && !RewardSystemLib.ItemIsUnlocked (item) && item.ItemType != RewardablesData.UnlockableItem.Type.MysteryBox;

		// Each visibility choice below also requires the icon's renderer to be enabled. So a
		// hidden icon also hides the number, gift and Gorg marker and blocks clicks.
		_cachedCollider.enabled = requirementsMet && LevelIcon.renderer.enabled;

        LevelNumberText.text = Level.LevelNumber;

		// The number is hidden whenever the gift is shown, so the two never appear together.
		LevelNumberText.gameObject.SetActive (requirementsMet && !showGift && LevelIcon.renderer.enabled);

        StarRatingObject.StarRating = starRating;
        StarRatingObject.gameObject.SetActive(isCompleted);

		///make it only visible for the gorg levels when playing an unlocked level
		GorgIcon.gameObject.SetActive (_isGorgLevel && LevelIcon.renderer.enabled);
		Gift.SetActive (showGift && LevelIcon.renderer.enabled);

		// item cannot be null here, because Gift is active only when showGift held.
		if (Gift.activeSelf && item.ItemType == RewardablesData.UnlockableItem.Type.Coins) {
			_giftSprite.SetSprite ("CoinsGift");
		}

        _isLastLevelAvailable = isLastLevelAvailable;

        if (isCompleted || isLastLevelAvailable)
        {
            LevelIcon.SetSprite(kLastBubbleSpriteName);
        }

        // The last available level gets a gradient and the outline font. Any other level resets to
        // plain white with the normal font.
        if (isLastLevelAvailable)
        {
            LevelNumberText.useGradient = true;
			LevelNumberText.color = new Color(173f/255f, 43f/255f, 226f/255f); // top AD2BE2
			LevelNumberText.color2 = new Color(247f/255f, 22f/255f, 241f/255f); // bottom F716F1
			LevelNumberText.font = OutlineFont;
        }
        else
        {
            LevelNumberText.useGradient = false;
            LevelNumberText.color = Color.white;
			LevelNumberText.font = NormalFont;
        }
    }

	void Update() {

        // The timer is reset only in Awake, so the curve continues from its previous time if this
        // flag turns on again.
        if (_isLastLevelAvailable)
        {
            _animationTimer += Time.deltaTime;

            float val = _animationXCurve.Evaluate(_animationTimer);

			LevelIcon.transform.localScale = new Vector3(val, val, val);
        }
	}
	
	public void OnClick()
    {
        GameFlowManager.Instance.SelectedLevel = Level;
        SelectCharacter selectCharacterPopup = ViewManager.Instance.ShowView("SelectCharacterPopup") as SelectCharacter;
        // The level number, with its own prefix, fills the {0} slot of the localized title, which
        // gets a prefix too.
        selectCharacterPopup.Title = string.Format("^Gad2be2fff716f1ff" + SellariaLocalization.Instance.GetValue("SelectChar_Level"), "^Gcf4400fffb7853ff" + Level.LevelNumber);

        MapScreen.Instance.SetSelectedLevelVFX(this);
    }

	/// <summary>
	/// Returns true only when the first goal is a ClearObstacles goal of the Gorg type. Later goals
	/// are not checked, and an empty list gives false.
	/// </summary>
	private bool IsGorgLevel()
	{
		List<GoalBase> goals = Level.Goals;
		if (goals.Count == 0)
			return false;
		ClearObstacles clearObstacles = goals[0] as ClearObstacles;
		if(clearObstacles != null && clearObstacles.Obstacle == ClearObstacles.ObstacleType.Gorg)
		{
			return true;
		}
		return false;
	}
}
