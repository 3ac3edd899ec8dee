/*
 * Runs an in-level store of three boosters. Awake attaches one booster component to each of the
 * three booster objects, choosing a time or move booster for the first by the level's restriction.
 * Showing the store turns blur off and grows the three icons along their curves, blocking closing
 * meanwhile. Each buy attempts the purchase: on success it disables that booster, raises
 * OnBoosterBought and lights its VFX; on failure it opens GetCoinsMenu. Once none of the three
 * colliders is enabled on an active object, the store closes itself after a short delay, which
 * resumes the level and restores blur and the normal HUD.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;

public class BoosterMenu : View
{
    public List<Booster> Boosters = new List<Booster>();
    public List<GameObject> BoosterGO = new List<GameObject>();

    public int TimeOut;

    public GameObject BoosterOneIcon;
    public GameObject BoosterTwoIcon;
    public GameObject BoosterThreeIcon;

    public BoxCollider Booster1Collider;
    public BoxCollider Booster2Collider;
    public BoxCollider Booster3Collider;

    public AnimationCurve Booster1ScaleCurve;
    public AnimationCurve Booster2ScaleCurve;
    public AnimationCurve Booster3ScaleCurve;

    public GameObject Booster1BoughtVFX;
    public GameObject Booster2BoughtVFX;
    public GameObject Booster3BoughtVFX;

    public List<GameObject> BackgroundObjects;

    /// <summary>
    /// Starts with an empty handler, so raising it needs no subscribers.
    /// </summary>
    public event System.Action OnBoosterBought = () => { };

    private Booster _chosenBooster;
    private Stopwatch _stopwatch;
    /// <summary>
    /// Gate read by Close: it is cleared during the intro animation and the 0.6 s close delay, so
    /// the store cannot be closed then.
    /// </summary>
    private bool _isClosable;
    private Transform _booster1Transform;
    private Transform _booster2Transform;
    private Transform _booster3Transform;
    /// <summary>
    /// Purchasable ids whose purchase-started analytics event was already logged; it is reset in
    /// Init and Close, so each id logs once per opening.
    /// </summary>
    private List<string> _startedPurchases;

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

    public void ShowBackground()
    {
        if (BackgroundObjects == null)
        {
            return;
        }

        for (int o =0; o<BackgroundObjects.Count; o++)
        {
            BackgroundObjects[o].SetActive(true);
        }
    }

    public void HideBackground()
    {
        if (BackgroundObjects == null)
        {
            return;
        }

        for (int o = 0; o < BackgroundObjects.Count; o++)
        {
            BackgroundObjects[o].SetActive(false);
        }
    }

    public override void Init(ViewManager menuManager)
    {
        base.Init(menuManager);
        _startedPurchases = new List<string>();

        // Purchased flags are cleared so the VFX and scale restoration on refocus reflect only
        // this opening.
        for (int i=0; i<Boosters.Count; i++)
        {
            Boosters[i].Purchased = false;
        }

        HideVFX();
        ShowBackground();
    }

    private void Awake()
    {
        _isClosable = true;
        // Expects at least three entries in BoosterGO; indices 0 to 2 feed the three cached
        // transforms.
        _booster1Transform = BoosterGO[0].transform;
        _booster2Transform = BoosterGO[1].transform;
        _booster3Transform = BoosterGO[2].transform;

        _stopwatch = new Stopwatch();
        _stopwatch.Start();

        // The first slot holds a time booster on time-limited levels and a move booster otherwise;
        // the other two slots are fixed. Boosters are added in object order, so when the list
        // starts empty Boosters[i] sits on BoosterGO[i], which BuyBooster and ActivateBoosterVFX
        // index by.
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
        base.OnLostFocus();
        // VFX are hidden while another view has focus and are relit on recovery for purchased
        // boosters only.
        HideVFX();
    }

    protected override void OnRecoverFocus()
    {
        base.OnRecoverFocus();
        // Bought boosters are set back to their fixed purchased scale before their VFX are relit.
        SetCurrentScaleState();

        for (int i = 0; i < Boosters.Count; i++)
        {
            if (Boosters[i].Purchased)
            {
                ActivateBoosterVFX(Boosters[i]);
            }
        }
    }

    private void HideVFX()
    {
        Booster1BoughtVFX.SetActive(false);
        Booster2BoughtVFX.SetActive(false);
        Booster3BoughtVFX.SetActive(false);
    }

    protected override void OnShow()
    {
        gameObject.SetActive(true);
        
        if (ViewManager.Instance != null)
        {
            // Blur is turned off while the store is open; Close turns it back on.
            ViewManager.Instance.EnableBlur = false;
        }
        
        GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.Currency, false);
        
        StartCoroutine(ShowElements());
        // The logged store name is the runtime type name, so a subclass logs its own name.
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.StoreEnteredEvent(GetType().ToString()));
    }

    IEnumerator ShowElements()
    {
        SetCollidersState(true);
        ShowPriceInfo(true);

        // The previous gate value is kept so the end of the animation does not make an unclosable
        // store closable.
        bool isClosablePreviousState = _isClosable;
        _isClosable = false;

        // The third curve's last key sets the duration for all three curves; for example, a last
        // key at 0.5 s runs about 31 frames at 60 fps, with the other curves sampled over the same
        // span.
        float curveDuration = Booster3ScaleCurve.keys[Booster3ScaleCurve.length - 1].time;
        float animTime = 0f;
        float ratio = 0f;
        while (animTime <= curveDuration)
        {
            // Unscaled time keeps the animation running when Time.timeScale is zero.
            animTime += Time.unscaledDeltaTime;
            _booster1Transform.localScale = new Vector3(Booster1ScaleCurve.Evaluate(animTime),
                                                        Booster1ScaleCurve.Evaluate(animTime),
                                                        1f);
            
            _booster2Transform.localScale = new Vector3(Booster2ScaleCurve.Evaluate(animTime),
                                                        Booster2ScaleCurve.Evaluate(animTime),
                                                        1f);
            
            _booster3Transform.localScale = new Vector3(Booster3ScaleCurve.Evaluate(animTime),
                                                        Booster3ScaleCurve.Evaluate(animTime),
                                                        1f);

            ratio += Time.unscaledDeltaTime / curveDuration;
            yield return null;
        }

        if (isClosablePreviousState)
        {
            _isClosable = true;
        }

    }

    public override void Close()
    {
        // Ignored while the gate is off, which covers the intro animation and the close delay.
        if(!_isClosable)
        {
            return;
        }

     
        HideVFX();
        // A fresh list lets purchase-started events log again on the next opening.
        _startedPurchases = new List<string>();
        GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.Normal, false);
        base.Close();
        LevelManager.Instance.Resume();

        if (ViewManager.Instance != null)
        {
            ViewManager.Instance.EnableBlur = true;
        }
    }

    void ChooseBooster(int index)
    {
        // An out-of-range index leaves the previous choice in place.
        if (Boosters.Count == 0 || Boosters.Count <= index)
        {
            return;
        }

        _chosenBooster = Boosters[index];  
    }

    void BuyBoosterOne()
    {
        BuyBooster(0);
    }

    void BuyBoosterTwo()
    {
        BuyBooster(1);      
    }

    void BuyBoosterThree()
    {
        BuyBooster(2);     
    }

    void BuyBooster(int index)
    {
        ChooseBooster(index);
        
        // The started event fires once per purchasable id per opening, however many attempts
        // follow.
        if (!_startedPurchases.Contains(_chosenBooster.PurchasableId))
        {
            _startedPurchases.Add(_chosenBooster.PurchasableId);
            UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.PurchaseStartedEvent(_chosenBooster.Purchasable));
        }

        BuyBooster();

        // The store stays open while any of the three configured colliders is enabled on an active
        // booster object; when none is, it closes after the delay.
        if (Booster1Collider.enabled && _booster1Transform.gameObject.activeSelf || 
            Booster2Collider.enabled  && _booster2Transform.gameObject.activeSelf ||
            Booster3Collider.enabled && _booster3Transform.gameObject.activeSelf)
        {
            return;
        }

        StartCoroutine(CloseAfterDelay());
    }

    void BuyBooster()
    {
        // Purchase reports success as a bool; a false result sends the player to GetCoinsMenu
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
            ViewManager.Instance.ShowView("GetCoinsMenu");
        }
    }

    private void ActivateBoosterVFX(Booster booster)
    {
        if (booster == null)
        {
            return;
        }

        // Matched by reference against the first three list entries; any other booster lights
        // nothing.
        if (booster == Boosters[0])
        {
            Booster1BoughtVFX.SetActive(true);
        }

        else if (booster == Boosters[1])
        {
            Booster2BoughtVFX.SetActive(true);
        }

        else if (booster == Boosters[2])
        {
            Booster3BoughtVFX.SetActive(true);
        }    
    }

    IEnumerator CloseAfterDelay()
    {
        // The gate stays off for 0.6 s of unscaled time, then is forced on so this coroutine's own
        // Close goes through.
        _isClosable = false;
        float elapsedTime = 0.0f;
        while (elapsedTime < 0.6f) { elapsedTime += Time.unscaledDeltaTime; yield return null; }
        _isClosable = true;
        Close();
    }

    void SetCollidersState(bool state)
    {
        // Each booster object must carry a Booster component.
        foreach (GameObject b in BoosterGO)
	    {
            Booster booster = b.GetComponent<Booster>();
            booster.collider.enabled = state;
	    }
    }

    void ShowPriceInfo(bool state)
    {
        foreach (GameObject b in BoosterGO)
	    {
            Booster booster = b.GetComponent<Booster>();
            booster.CostText.gameObject.SetActive(state);
            booster.CoinIcon.SetActive(state);
	    }
    }

    void SetCurrentScaleState()
    {
        foreach (GameObject b in BoosterGO)
	    {
            Booster booster = b.GetComponent<Booster>();
            // Purchased boosters get a fixed uniform scale of 1.3; the others keep whatever scale
            // they have.
            if (booster.Purchased)
            {
                booster.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            }
	    }    
    }
}
