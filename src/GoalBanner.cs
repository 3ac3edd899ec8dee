/*
 * Pre-level banner that shows the level title and goals and offers up to three boosters for
 * purchase. Awake attaches the three booster components and Init resets the title and purchase
 * state. OnShow decides which boosters are visible and lays them out, and the buy handlers go
 * through BuyBooster to PurchasesManager. The intro animation, the delayed auto-close and Close
 * all share the _isClosable flag, so closing is blocked while either coroutine holds it. Closing
 * restores the HUD, resumes the level and re-enables blur.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GoalBanner : View
{
    public tk2dTextMesh GoalTitle;
    public GoalContainer GoalContainer;
    public tk2dTextMesh BoosterTitle;
    public GameObject BoosterOneIcon;
    public GameObject BoosterTwoIcon;
    public GameObject BoosterThreeIcon;
    public BoxCollider Booster1Collider;
    public BoxCollider Booster2Collider;
    public BoxCollider Booster3Collider;
    public AnimationCurve Booster1ScaleCurve;
    public AnimationCurve Booster2ScaleCurve;
    public AnimationCurve Booster3ScaleCurve;
    /// <summary>
    /// Boosters[i] is the component added to BoosterGO[i] in Awake, so both lists share indexes;
    /// index 2 is the power booster.
    /// </summary>
    public List<Booster> Boosters = new List<Booster>();
    public List<GameObject> BoosterGO = new List<GameObject>();
    public GameObject Booster1BoughtVFX;
    public GameObject Booster2BoughtVFX;
    public GameObject Booster3BoughtVFX;
    public List<GameObject> ToHideDuringBoosterFTUE;
    private Transform _cachedTransform;
    private bool focusLost;
    private Booster _chosenBooster;
    private Transform _booster1Transform;
    private Transform _booster2Transform;
    private Transform _booster3Transform;
    /// <summary>
    /// Purchasable ids whose purchase-start event was already logged. Init and Close recreate the
    /// list, so each showing logs each booster once.
    /// </summary>
    private List<string> _startedPurchases;
    private bool _isClosable;

    /// <summary>
    /// Both events start with an empty delegate, so raising them needs no subscriber.
    /// </summary>
    public event Action OnGoalBannerTimeOut = delegate() { };
    public event Action OnBoosterBought = delegate() { };

    public bool IsClosable
    {
        get
        {
            return _isClosable;
        }
        set
        {
            _isClosable = value;
        }
    }

    /// <summary>
    /// Needs at least three entries in BoosterGO. The first slot gets a time booster on
    /// time-limited levels and a move booster otherwise.
    /// </summary>
    private void Awake()
    {
        _isClosable = true;
        _booster1Transform = BoosterGO[0].transform;
        _booster2Transform = BoosterGO[1].transform;
        _booster3Transform = BoosterGO[2].transform;
        _cachedTransform = transform;
        GoalContainer.IsFullFormat = false;
        GoalContainer.InGoalBanner = true;
        GoalContainer.Level = LevelManager.Instance.Level;

        if (LevelManager.Instance.Level.Restriction is TimeLimit)
        {
            Boosters.Add(BoosterGO[0].AddComponent("TimeBooster") as TimeBooster);
        }
        else
        {
            Boosters.Add(BoosterGO[0].AddComponent("MoveBooster") as MoveBooster);
        }
        Boosters.Add(BoosterGO[1].AddComponent("RainbowBooster") as RainbowBooster);
        Boosters.Add(BoosterGO[2].AddComponent("BoovPowerBooster") as BoovPowerBooster);
    }

    protected override void OnLostFocus()
    {
        focusLost = true;
    }

    protected override void OnRecoverFocus()
    {
        focusLost = false;
    }

    public void ShowBackground()
    {
        if (ToHideDuringBoosterFTUE == null)
            return;
        for (int i = 0; i < ToHideDuringBoosterFTUE.Count; ++i)
        {
            ToHideDuringBoosterFTUE[i].SetActive(true);
        }
    }

    public void HideBackground()
    {
        if (ToHideDuringBoosterFTUE == null)
            return;
        for (int i = 0; i < ToHideDuringBoosterFTUE.Count; ++i)
        {
            ToHideDuringBoosterFTUE[i].SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Fires whenever the banner is destroyed, whatever the cause.
        if (OnGoalBannerTimeOut != null)
        {
            OnGoalBannerTimeOut();
        }
    }

    public override void Init(ViewManager menuManager)
    {
        base.Init(menuManager);

        // The optional title key wins; otherwise the first goal's objective key gives the title,
        // so Goals must be non-empty here.
        if (!string.IsNullOrEmpty(LevelManager.Instance.Level.OptionalTitleKey))
            GoalTitle.text = SellariaLocalization.Instance.GetValue(LevelManager.Instance.Level.OptionalTitleKey);
        else
            GoalTitle.text = SellariaLocalization.Instance.GetValue(LevelManager.Instance.Level.Goals[0].GetSpecificObjectiveKey());

        if (ViewManager.Instance != null)
            ViewManager.Instance.EnableBlur = false;
        HideVFX();
        // Resets per-showing state, so a reopened banner starts with no logged purchases and no
        // bought boosters.
        _startedPurchases = new List<string>();
        for (int i = 0; i < Boosters.Count; ++i)
        {
            Boosters[i].Purchased = false;
        }
    }

    protected override void OnShow()
    {
        gameObject.SetActive(true);

        if (ViewManager.Instance != null)
            ViewManager.Instance.EnableBlur = false;

        GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.Currency, false);

        // The whole booster row is hidden once boosters were prompted for this level or while the
        // booster menu is locked; otherwise the intro animation runs.
        if (LevelManager.Instance.PromptedBoosters || !HomePlayerProfile.Boosters.IsBoosterMenuUnlocked())
        {
            for (int i = 0; i < BoosterGO.Count; ++i)
            {
                BoosterGO[i].SetActive(false);
            }
            BoosterTitle.gameObject.SetActive(false);
        }
        else
            StartCoroutine(ShowElements());

        // if we're in a Suga level, don't show the Boov power button.
        if(LevelManager.Instance.Level.IsSlushiousChallenge && BoosterGO.Count >= 3)
        {
            BoosterGO[2].SetActive(false);
        }

        // if needed disable the BoovPower and bring the other boosters to the right position
        var character = LevelManager.Instance.CurrentCharacter;
        if(character != null)
        {
            // The power slot also hides while the character's special ability is locked.
            if(!HomePlayerProfile.BoovMoves.IsBoovMoveUnlocked(Character.GetSpecialAbilityIdForCharacter(character.name)) && BoosterGO.Count >= 3)
            {
                BoosterGO[2].SetActive(false);
            }

            // if the BoovPower is already at full charge, then show it as already charged
            if(character.SpecialMoveRatio >= 1.0f && BoosterGO.Count >= 3 && BoosterGO[2].activeSelf && Boosters.Count >= 3)
            {
                // Reaching here needs slot 2 active, which means ShowElements already ran inside
                // StartCoroutine up to its first yield and enabled every collider. This later
                // disable therefore sticks, and a fully charged power booster cannot be bought.
                Boosters[2].collider.enabled = false;
                ActivateBoosterVFX(Boosters[2]);
            }
        }
        
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.StoreEnteredEvent(this.GetType().ToString()));


        // Order boosters
        var activeBoosterGOs = new List<GameObject>();
        for(int i = 0; i < BoosterGO.Count; i++)
        {
            var currentBoosterGO = BoosterGO[i];
            if(currentBoosterGO.activeSelf)  
                activeBoosterGOs.Add(currentBoosterGO);
        }

        // Active boosters are packed toward the right. One active booster moves to slot 2's
        // position; two move to slots 0 and 2. For example, with the power booster hidden, slot
        // 1's booster moves to where slot 2 was.
        if(activeBoosterGOs.Count == 1)
            activeBoosterGOs[0].transform.position = BoosterGO[2].transform.position;
        else if(activeBoosterGOs.Count == 2)
        {
            activeBoosterGOs[0].transform.position = BoosterGO[0].transform.position;
            activeBoosterGOs[1].transform.position = BoosterGO[2].transform.position;
        }
    }

    /// <summary>
    /// Pops the booster icons in by scaling each along its own curve, timed by the last key of
    /// Booster3ScaleCurve. Unscaled delta time keeps the animation running even when Time.timeScale
    /// is 0.
    /// </summary>
    private IEnumerator ShowElements()
    {
        SetCollidersState(true);
        ShowPriceInfo(true);

        // To avoid that a double tap closes the banner before the end of the icon animation
        bool isClosablePreviousState = _isClosable;
        _isClosable = false;

        var curveDuration = Booster3ScaleCurve.keys[Booster3ScaleCurve.length - 1].time;
        var animTime = 0.0f;
        float ratio = 0.0f;

        while(animTime <= curveDuration)
        {
            animTime += Time.unscaledDeltaTime;
            _booster1Transform.localScale = new Vector3(Booster1ScaleCurve.Evaluate(animTime), Booster1ScaleCurve.Evaluate(animTime), 1.0f);
            _booster2Transform.localScale = new Vector3(Booster2ScaleCurve.Evaluate(animTime), Booster2ScaleCurve.Evaluate(animTime), 1.0f);
            _booster3Transform.localScale = new Vector3(Booster3ScaleCurve.Evaluate(animTime), Booster3ScaleCurve.Evaluate(animTime), 1.0f);
            ratio += Time.unscaledDeltaTime / curveDuration;
            yield return null;
        }

        // Restores closability only if it was set before, so a banner made unclosable elsewhere
        // stays that way.
        if(isClosablePreviousState)
        {
            _isClosable = true;
        }
    }

    private void HideVFX()
    {
        Booster1BoughtVFX.SetActive(false);
        Booster2BoughtVFX.SetActive(false);
        Booster3BoughtVFX.SetActive(false);
    }

    private void Start()
    {
        // Raises the banner 100 units on its first frame, using the transform cached in Awake.
        _cachedTransform.position = new Vector3(_cachedTransform.position.x, _cachedTransform.position.y + 100, _cachedTransform.position.z);
    }

    public override void Close()
    {
        // Ignored while the intro animation or the delayed auto-close holds the flag, or after a
        // caller set IsClosable to false.
        if (!_isClosable)
            return;

        HideVFX();
        _startedPurchases = new List<string>();
        GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.Normal);
        base.Close();
        LevelManager.Instance.Resume();
        if (ViewManager.Instance != null)
            ViewManager.Instance.EnableBlur = true;
        GameHUD.Instance.ShowPowerupsAndSpecialMovesMeter();
    }

    private void ChooseBooster(int index)
    {
        // An out-of-range index leaves _chosenBooster unchanged, so the previous choice stays
        // selected.
        if (Boosters.Count == 0 || Boosters.Count <= index)
        {
            return;
        }
        _chosenBooster = Boosters[index];
    }
	
    private void BuyBoosterOne()
    {
        BuyBooster(0);
    }

    private void BuyBoosterTwo()
    {
        BuyBooster(1);
    }

    private void BuyBoosterThree()
    {
        BuyBooster(2);
    }

    private void BuyBooster(int index)
    {
        ChooseBooster(index);
        // The start event is logged once per purchasable per showing, however many taps follow.
        if (!_startedPurchases.Contains(_chosenBooster.PurchasableId))
        {
            _startedPurchases.Add(_chosenBooster.PurchasableId);
            UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.PurchaseStartedEvent(_chosenBooster.Purchasable));
        }
        BuyBooster();

        // Once every booster is either hidden or has its collider off (bought or already charged),
        // nothing is left to buy and the banner closes itself.
        if((!Booster1Collider.enabled || !_booster1Transform.gameObject.activeSelf) &&
           (!Booster2Collider.enabled || !_booster2Transform.gameObject.activeSelf) &&
           (!Booster3Collider.enabled || !_booster3Transform.gameObject.activeSelf))
        {
            StartCoroutine(CloseAfterDelay());
        }
    }

    /// <summary>
    /// Blocks manual closing for 0.6 s of unscaled time, then reopens the flag so that Close's
    /// guard lets this call through.
    /// </summary>
    private IEnumerator CloseAfterDelay()
    {
        _isClosable = false;

        float elapsedTime = 0f;
        while( elapsedTime < 0.6f )
        {
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        _isClosable = true;
        Close();
    }

    private void BuyBooster()
    {
        // On success the collider is disabled so the same booster cannot be bought twice, then
        // listeners are told and the matching VFX shows. A failed purchase opens the coin menu
        // instead.
        if (PurchasesManager.Instance.Purchase(_chosenBooster.Purchasable, 1, _chosenBooster.PriceModifier))
        {
            _chosenBooster.Purchased = true;
            _chosenBooster.collider.enabled = false;
            UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.BoosterUsedEvent(LevelManager.Instance.Level, _chosenBooster.Id));
            if (OnBoosterBought != null)
            {
                OnBoosterBought();
            }
            ActivateBoosterVFX(_chosenBooster);
        }
        else
        {
            // Unaffordable
            ViewManager.Instance.ShowView("GetCoinsMenu");
        }
    }

    private void ActivateBoosterVFX(Booster booster)
    {
        if (booster == null)
            return;

        // Matches by reference against the three slots; a booster that is none of the first three
        // shows no effect.
        if (booster == Boosters[0])
            Booster1BoughtVFX.SetActive(true);
        else if (booster == Boosters[1])
            Booster2BoughtVFX.SetActive(true);
        else if (booster == Boosters[2])
            Booster3BoughtVFX.SetActive(true);
    }

    private void SetCollidersState(bool state)
    {
        foreach (GameObject go in BoosterGO)
        {
            // GetComponent<Booster> finds the derived booster added in Awake, so every BoosterGO
            // must have been set up there first.
            var booster = go.GetComponent<Booster>();
            booster.collider.enabled = state;
        }
    }

    private void ShowPriceInfo(bool state)
    {
        foreach(GameObject go in BoosterGO)
        {
            var booster = go.GetComponent<Booster>();
            booster.CostText.gameObject.SetActive(state);
            booster.CoinIcon.SetActive(state);
        }
    }

    private void SetCurrentScaleState()
    {
        foreach (GameObject go in BoosterGO)
        {
            var booster = go.GetComponent<Booster>();

            // Purchased boosters get a fixed 1.3 scale; the others keep their current scale.
            if (booster.Purchased)
                booster.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        }
    }
}
