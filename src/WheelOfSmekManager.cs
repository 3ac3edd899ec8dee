/*
 * Runs the reward-wheel screen: it builds or restores a stored set of weighted rewards, reveals
 * them slot by slot, and spins a highlight along the slots until it stops on a chosen target slot.
 * Awake hides the visuals and picks the rewards, and Start launches the entrance and reveal
 * coroutines. StartSpin computes a start speed from the target slot, and Update advances the spin
 * under constant friction while redrawing the slots and the dot ring. When the speed runs out,
 * EndOfSpin plays the reward sequence and ends in CollectReward, which grants the item. StartSpin
 * and Update share the spin distance, speed and index fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WheelOfSmekManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points to the most recently awakened manager.
    /// </summary>
    public static WheelOfSmekManager Instance { get { return sInstance; } }

    public GameObject MainSlotPlayButton;
    public GameObject MainSlotBorder;
    public tk2dSprite MainSlotRewardSprite;
    public ParticleSystem RewardParticules;
    public tk2dTextMesh MainSlotRewardTextMesh;
    public tk2dTextMesh RewardTextMesh;
    public AnimationCurve MainSlotRewardPulseCurve;
    public AnimationCurve MainSlotPlayButtonPulseCurve;
    public GameObject RewardBackgroundVFX;
    public Animator SmekAnimator;

    // Dots

    public GameObject DotsParent;

    /// <summary>
    /// Spin distance per dot step: the lit pattern shifts by one dot each time this much distance
    /// is covered.
    /// </summary>
    public float DistanceBetweenDots = 0.5f;
    /// <summary>
    /// Lengths, in dots, of the lit and unlit runs in the rotating pattern, for example 3 on then 2
    /// off, repeating.
    /// </summary>
    public int DotSpinOnFor = 3;
    public int DotSpinOffFor = 2;

    /// <summary>
    /// Number of on/off flashes after the spin; each flash is one off step followed by one on step.
    /// </summary>
    public int DotCollectFlashCount = 4;
    public float DotCollectFlashOnTime = 0.2f;
    public float DotCollectFlashOffTime = 0.15f;

    public float DotAfterCollectChangeTime = 0.5f;

    // Slots

    public List<WheelOfSmekRewardSlot> Slots;

    /// <summary>
    /// Start speed in distance per second. With Friction as the deceleration per second, it sets
    /// how far the wheel travels on its own before StartSpin adds extra distance to land on the
    /// target.
    /// </summary>
    public float InitialSpinSpeed = 20f;
    public float DistanceBetweenSlots = 1f;
    public float Friction = 0.1f;

    // Exposed members end

    private static WheelOfSmekManager sInstance;

    private Transform _cachedPlayButtonTransform;
    private tk2dSprite _cachedPlayButtonSprite;
    private Collider _cachedPlayButtonCollider;
    private Transform _cachedMainSlotRewardTransform;
    private Transform _cachedMainSlotBorderTransform;

    /// <summary>
    /// All dot sprites under DotsParent in hierarchy order; that order defines the ring the lit
    /// pattern rotates around.
    /// </summary>
    private tk2dSprite[] _cachedDots;

    /// <summary>
    /// Rewards shown on the slots: index i maps to Slots[i], and slots beyond this count are
    /// hidden.
    /// </summary>
    private List<WheelOfSmekData.Reward> _rewardSelection;

    /// <summary>
    /// Set once the spin begins; Exit reads it to log a departure before any spin.
    /// </summary>
    private bool _spinStarted;
    private int _targetSlotIndex;
    private float _currentSpinSpeed;
    /// <summary>
    /// Distance covered by the current spin, zero when idle; Update also relies on that zero to
    /// allow idle animations and to detect the end of a spin.
    /// </summary>
    private float _cumulatedSpinDistance;
    private float _targetSpinDistance;
    /// <summary>
    /// -1 means nothing has been drawn yet for this spin, which forces the first Update to draw.
    /// </summary>
    private int _currentSlotIndex;
    private int _currentDotIndex;
    private float _mainSlotPulseTime;

    /// <summary>
    /// Groups item types so that SelectNewRewards can offer one reward from each group.
    /// </summary>
    private enum WheelRewardCategory
    {
        Unknown = 0,
        Lives,
        Coins,
        PowerUps,
        CharacterMove
    }

    private void Awake()
    {
        // Init singleton
        sInstance = this;

        // This must run before Start, because RevealRewards and StartSpin read _rewardSelection.
        _rewardSelection = GetRewardsSelection();

        // Datas 
        _cachedDots = DotsParent.GetComponentsInChildren<tk2dSprite>();

        _cachedMainSlotRewardTransform = MainSlotRewardSprite.gameObject.transform;
        _cachedMainSlotBorderTransform = MainSlotBorder.transform;

        _cachedPlayButtonSprite = MainSlotPlayButton.GetComponent<tk2dSprite>();
        _cachedPlayButtonTransform = MainSlotPlayButton.transform;
        _cachedPlayButtonCollider = MainSlotPlayButton.GetComponent<Collider>();

        // The play button stays invisible and unclickable until RevealRewards finishes.
        _cachedPlayButtonCollider.enabled = false;
        _cachedPlayButtonSprite.color = new Color(_cachedPlayButtonSprite.color.r,
            _cachedPlayButtonSprite.color.g,
            _cachedPlayButtonSprite.color.b,
            0f);
        MainSlotRewardSprite.gameObject.SetActive(false);
        MainSlotRewardTextMesh.gameObject.SetActive(false);
        RewardTextMesh.gameObject.SetActive(false);
        RewardParticules.gameObject.SetActive(false);
        RewardBackgroundVFX.SetActive(false);
        SmekAnimator.gameObject.SetActive(false);
    }

    private void Start()
    {
        // Both coroutines run side by side: the character appears after 1 s, and the slot reveal
        // begins after 2 s.
        StartCoroutine(SmekEntrance());
        StartCoroutine(RevealRewards());

        BundleManager.UpdateAllLoadedMaterial(null);
    }

    public void Exit()
    {
        // Logs leaving the wheel only when no spin has begun.
        if (!_spinStarted)
        {
            UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.WheelOfSmekFlowEvent(Analytics.WheelOfSmekFlowEvent.FlowPoints.WheelBackBeforeStart, false));
        }

        SmekAnimator.SetTrigger("Trigger_Exit");
        GameFlowManager.Instance.ExitWheelOfSmek();
    }

    IEnumerator SmekEntrance()
    {
        yield return new WaitForSeconds(1f);
        SmekAnimator.gameObject.SetActive(true);
    }

    IEnumerator RevealRewards()
    {
        yield return new WaitForSeconds(2f);

        // Slots reveal 0.1 s apart; with 8 slots and 6 rewards, the last 2 slots are hidden
        // without any wait.
        for (int i = 0; i < Slots.Count; i++)
        {
            if (i >= _rewardSelection.Count)
            {
                Slots[i].gameObject.SetActive(false);
                continue;
            }

            ConfigureSlot(Slots[i], _rewardSelection[i]);

            Slots[i].Reveal();

            yield return new WaitForSeconds(0.1f);
        }

        // The play button becomes clickable only here, after every slot is shown.
        _cachedPlayButtonCollider.enabled = true;
        StartCoroutine(RevealPlayButton());
    }

    IEnumerator RevealPlayButton()
    {
        yield return new WaitForSeconds(0.25f);
        WheelHUD.Instance.ShowTopElements(WheelHUD.TopMenuState.LifeAndCurrency, false);
        WheelHUD.Instance.ShowExitButton();

        float cumulatedTime = 0f;
        // The lerp factor is elapsed time, and Mathf.Lerp clamps it, so alpha reaches 1 about one
        // second in at most, and sooner, since each step starts from the current alpha.
        while (_cachedPlayButtonSprite.color.a < 1f)
        {
            float alpha = Mathf.Lerp(_cachedPlayButtonSprite.color.a, 1f, cumulatedTime);
            _cachedPlayButtonSprite.color = new Color(_cachedPlayButtonSprite.color.r,
                _cachedPlayButtonSprite.color.g,
                _cachedPlayButtonSprite.color.b,
                alpha);

            cumulatedTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Sets up a spin so that, slowing at Friction, the wheel comes to rest exactly on the target
    /// slot.
    /// </summary>
    private void StartSpin()
    {
        // Computing distance to reach stop
        float spinTime = InitialSpinSpeed / Friction;
        // Under constant deceleration the wheel stops after speed / friction seconds, having
        // covered friction * t² / 2, which equals speed² / (2 * friction); with 20 and 0.1 that is
        // 200 s and 2000 units.
        float totalDistanceFromInitialSpeed = Friction * Mathf.Pow(spinTime, 2) / 2;

        // Computing current reward slot
        int currenteSlotFromTotalDistance = Mathf.FloorToInt(totalDistanceFromInitialSpeed / DistanceBetweenSlots) % _rewardSelection.Count;
        // The natural stop slot is the distance in whole slots modulo the reward count: 2000 units
        // at 1 unit per slot over 5 rewards gives slot 0.
        int additionalSlotCount = 0;

        _spinStarted = true;

        // FirstTimeStarted is reported before it is cleared, so it reads true only for the first
        // spin.
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.WheelOfSmekFlowEvent(Analytics.WheelOfSmekFlowEvent.FlowPoints.WheelStarted, HomePlayerProfile.WheelOfSmek.FirstTimeStarted));
        HomePlayerProfile.WheelOfSmek.FirstTimeStarted = false;
        // A stored TargetSlot is reused, capped at the last reward. A negative value means none
        // was chosen, so below a random slot is picked and stored on the profile, and later reads
        // return the same slot.
        _targetSlotIndex = Mathf.Min(_rewardSelection.Count - 1, HomePlayerProfile.WheelOfSmek.TargetSlot);
        SmekAnimator.SetTrigger("Trigger_Dance");
        WheelHUD.Instance.HideExitButton();
        MainSlotPlayButton.SetActive(false);

        MainSlotRewardSprite.gameObject.SetActive(true);

        if (_targetSlotIndex < 0) {
            _targetSlotIndex = UnityEngine.Random.Range(0, _rewardSelection.Count);
            HomePlayerProfile.WheelOfSmek.TargetSlot = _targetSlotIndex;
        }

        // Computing slot count to reach
        additionalSlotCount = _targetSlotIndex - currenteSlotFromTotalDistance;
        // Wraps forward so the wheel only ever travels further; natural stop 3, target 1 and 5
        // rewards gives -2 + 5 = 3 extra slots.
        if (additionalSlotCount < 0)
        {
            additionalSlotCount = _rewardSelection.Count + additionalSlotCount;
        }

        // Example: 2000 natural units plus 3 extra slots at 1 unit each gives a target of 2003.
        float additionalSpinDistanceToTargetSlot = additionalSlotCount * DistanceBetweenSlots;
        ConfigureRewardText(_rewardSelection[_targetSlotIndex]);

        _targetSpinDistance = totalDistanceFromInitialSpeed + additionalSpinDistanceToTargetSlot;
        // Solving distance = v² / (2 * friction) for v gives sqrt(2 * distance * friction), which
        // this expression equals. With 2000 and 0.1 it returns the original 20; extra distance
        // raises it slightly, so the wheel slows to rest right on the target.
        _currentSpinSpeed = Mathf.Sqrt(_targetSpinDistance * 2f / Friction) * Friction;
        // -1 forces the first Update of the spin to select a slot and redraw the dots.
        _currentSlotIndex = -1;
        _currentDotIndex = -1;
    }

    private void Update()
    {
        // Idle animations play only while no spin is in progress; in the stand state, roughly one
        // frame in 200 fires one.
        if (_cumulatedSpinDistance == 0f)
        {
            if (SmekAnimator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Smek_Stand") && UnityEngine.Random.Range(0f, 1f) < 0.005f)
            {
                SmekAnimator.SetTrigger(string.Format("Trigger_Idle0{0}", UnityEngine.Random.Range(1, 2)));
            }
        }

        // Play button pulse
        if (MainSlotPlayButton.activeSelf)
        {
            // The curve is evaluated at absolute game time, so past its last key the pulse follows
            // the curve's wrap mode.
            float scale = MainSlotPlayButtonPulseCurve.Evaluate(Time.time);
            _cachedPlayButtonTransform.localScale = new Vector3(scale, scale, 1f);
        }
    
        if (_currentSpinSpeed > 0f)
        {
            // Clamping to the target distance stops frame-time overshoot from moving the highlight
            // past the target slot.
            _cumulatedSpinDistance = Math.Min(_targetSpinDistance, _cumulatedSpinDistance + Time.deltaTime * _currentSpinSpeed);

            // Example: distance 7.4, at 1 unit per slot with 5 rewards, gives slot 7 % 5 = 2.
            int currentSlotIndex = Mathf.FloorToInt(_cumulatedSpinDistance / DistanceBetweenSlots) % _rewardSelection.Count;

            if(_currentSlotIndex != currentSlotIndex)
            {
                int amount = 0;
                // Timing to change slot
                if (_currentSlotIndex >= 0)
                {
                    // Unselects the previous slot; this is skipped at a spin's first change, while
                    // the index is still -1.
                    Slots[_currentSlotIndex].Selected = false;
                }
                _currentSlotIndex = currentSlotIndex;

                // The amount label appears only for quantities above one, and its text is assigned
                // only when it changes.
                amount = Database.Instance.RewardablesData.GetGivableItemByName(_rewardSelection[_currentSlotIndex].LinkedGivableId).Amount;

                Slots[_currentSlotIndex].Selected = true;

                MainSlotRewardTextMesh.gameObject.SetActive(amount > 1);
                string reward = "+" + amount;
                if (amount > 1 && MainSlotRewardTextMesh.text != reward) {
                    MainSlotRewardTextMesh.text = reward;
                }

                MainSlotRewardSprite.SetSprite(Slots[_currentSlotIndex].IconOn);
                // Restarting the pulse curve at each slot change makes the center icon pop on
                // every step.
                _mainSlotPulseTime = 0f;
            }
            else
                _mainSlotPulseTime += Time.deltaTime;

            _cachedMainSlotRewardTransform.localScale = Vector3.one * MainSlotRewardPulseCurve.Evaluate(_mainSlotPulseTime);

            // Dot steps are counted separately from slots, so the dots can move faster or slower
            // than the highlight.
            int targetDotIndex = Mathf.FloorToInt(_cumulatedSpinDistance / DistanceBetweenDots) % _cachedDots.Length;
            if(_currentDotIndex != targetDotIndex)
            {
                int dotSwapCounter = 0;
                bool isCurrentDotOn = true;
                int targetSwapCount = DotSpinOnFor;
                // Builds the on/off runs starting at dot targetDotIndex and wrapping round. With
                // 10 dots, 3 on and 2 off, offsets 0–2 are on, 3–4 off, 5–7 on and 8–9 off, and
                // the whole pattern shifts one dot per step.
                for (int i = 0; i < _cachedDots.Length; i++)
                {
                    if (dotSwapCounter >= targetSwapCount)
                    {
                        dotSwapCounter = 0;
                        isCurrentDotOn = !isCurrentDotOn;
                        targetSwapCount = isCurrentDotOn ? DotSpinOnFor : DotSpinOffFor;
                    }

                    tk2dSprite currentDot = _cachedDots[(i + targetDotIndex) % _cachedDots.Length];
                    string currentDotSpriteName = isCurrentDotOn ? "Dot_On01" : "Dot_Off01";

                    // Only dots whose sprite differs are set, which avoids redundant sprite
                    // changes.
                    if (currentDot.CurrentSprite.name != currentDotSpriteName)
                    {
                        currentDot.SetSprite(currentDotSpriteName);
                    }

                    dotSwapCounter++;
                }
            }

            // Constant deceleration, matching the Friction that StartSpin's distance math assumes.
            _currentSpinSpeed -= Time.deltaTime * Friction;
        }
        else if(_cumulatedSpinDistance > 0f)
        {
            // Zeroing the distance means this branch runs once per spin, and it lets idle
            // animations resume.
            _cumulatedSpinDistance = 0f;
            StartCoroutine(EndOfSpin());
        }
    }

    IEnumerator EndOfSpin()
    {
        SmekAnimator.SetTrigger("Trigger_SpinCompleted");

        // Waits a brief moment after triggering the animation before showing the effects.
        yield return new WaitForSeconds(0.01f);

        RewardBackgroundVFX.SetActive(true);
        RewardParticules.gameObject.SetActive(true);

        // The dot flashing runs alongside the rest of this sequence.
        StartCoroutine(DotsOnReward());

        yield return new WaitForSeconds(2f);

        // After 2 s every slot hides; then the border zoom and the icon rise start together.
        for (int i = 0; i < Slots.Count; i++)
        {
            Slots[i].Hide();
        }

        yield return new WaitForSeconds(0.2f);

        StartCoroutine(EndOfSpinCenterZoom());
        StartCoroutine(EndOfSpinRewardIconTranslation());

        yield return new WaitForSeconds(0.5f);

        RewardTextMesh.color = new Color(RewardTextMesh.color.r, RewardTextMesh.color.g, RewardTextMesh.color.b, 0f);
        RewardTextMesh.gameObject.SetActive(true);

        // Fades the reward text in at 2 alpha per second, about half a second, and grants the
        // reward only after that.
        while (RewardTextMesh.color.a < 1f)
        {
            float newValue = Math.Min(1f, RewardTextMesh.color.a + 2f * Time.deltaTime);
            RewardTextMesh.color = new Color(RewardTextMesh.color.r, RewardTextMesh.color.g, RewardTextMesh.color.b, newValue);
            yield return null;
        }

        CollectReward();
    }

    IEnumerator EndOfSpinCenterZoom()
    {
        // Grows the border at 3 units of scale per second up to 2.1, then hides it.
        while(_cachedMainSlotBorderTransform.transform.localScale.x < 2.1f)
        {
            float newValue = Math.Min(2.1f, _cachedMainSlotBorderTransform.transform.localScale.x + 3f * Time.deltaTime);
            _cachedMainSlotBorderTransform.transform.localScale = new Vector3(newValue, newValue, 1f);
            yield return null;
        }
        MainSlotBorder.SetActive(false);
    }

    IEnumerator EndOfSpinRewardIconTranslation()
    {
        // The icon rises 85 units at 200 units per second, which takes roughly 0.43 s.
        float yToReach = _cachedMainSlotRewardTransform.localPosition.y + 85f;
        while(_cachedMainSlotRewardTransform.localPosition.y < yToReach)
        {
            float newValue = Math.Min(yToReach, _cachedMainSlotRewardTransform.localPosition.y + 200f * Time.deltaTime);
            _cachedMainSlotRewardTransform.localPosition = new Vector3(_cachedMainSlotRewardTransform.localPosition.x, 
                                                            newValue, 
                                                            _cachedMainSlotRewardTransform.localPosition.z);
            yield return null;
        }
    }

    IEnumerator DotsOnReward()
    {
        yield return new WaitForSeconds(0.25f);
        // Even steps are off and odd steps are on, so with 4 flashes the sequence runs off, on
        // four times and ends lit.
        int flashStepCount = DotCollectFlashCount * 2;
        for (int flashStep = 0; flashStep < flashStepCount; flashStep++)
        {
            bool isOn = flashStep % 2 == 1;
            string currentDotSpriteName = isOn ? "Dot_On01" : "Dot_Off01";
            for (int dotIndex = 0; dotIndex < _cachedDots.Length; dotIndex++)
            {
                _cachedDots[dotIndex].SetSprite(currentDotSpriteName);
            }

            yield return new WaitForSeconds(isOn ? DotCollectFlashOnTime : DotCollectFlashOffTime);
        }

        StartCoroutine(DotsAfterReward());
    }

    IEnumerator DotsAfterReward()
    {
        yield return new WaitForSeconds(1.1f);
        // Loops while the coroutine lives, re-randomizing each dot with even odds every
        // DotAfterCollectChangeTime seconds.
        while (true)
        {
            for (int dotIndex = 0; dotIndex < _cachedDots.Length; dotIndex++)
            {
                tk2dSprite currentDot = _cachedDots[dotIndex];

                string currentDotSpriteName = UnityEngine.Random.value >= 0.5 ? "Dot_On01" : "Dot_Off01";

                // Perf
                if (currentDot.CurrentSprite.name != currentDotSpriteName) {
                    currentDot.SetSprite(currentDotSpriteName);
                }

            }

            yield return new WaitForSeconds(DotAfterCollectChangeTime);
        }
    }

    private void CollectReward()
    {
        // Grants the target reward, the same one StartSpin used for the reward text, then
        // invalidates the stored selection and marks the wheel unavailable.
        RewardSystemLib.Give(Database.Instance.RewardablesData.GetGivableItemByName(_rewardSelection[_targetSlotIndex].LinkedGivableId));
        HomePlayerProfile.WheelOfSmek.InvalidateRewardSelection();
        HomePlayerProfile.WheelOfSmek.SetAsUnavailable();
        WheelHUD.Instance.ShowExitButton();
    }

    List<WheelOfSmekData.Reward> GetRewardsSelection()
    {
        var selection = GetCurrentRewardSelection();
        // With no usable stored selection, new rewards are drawn and their ids are stored on the
        // profile, so a later call reads back the same set.
        if (selection == null) {
            selection = SelectNewRewards();

            var ids = new List<string>();
            for (int i = 0; i < selection.Count; i++) {
                ids.Add(selection[i].LinkedGivableId);
            }

            HomePlayerProfile.WheelOfSmek.RewardSelection = ids;
        }

        return selection;
    }

    List<WheelOfSmekData.Reward> GetCurrentRewardSelection()
    {
        var ids = HomePlayerProfile.WheelOfSmek.RewardSelection;
        // Returns null for a missing or empty list, and also when any stored id no longer
        // resolves, so a partly stale selection is discarded whole rather than shortened.
        if (ids == null || ids.Count == 0) {
            return null;
        }

        var selection = new List<WheelOfSmekData.Reward>();
        for (int i = 0; i < ids.Count; i++) {
            var r = Database.Instance.WheelOfSmekData.GetRewardById(ids[i]);
            if (r == null) {
                return null;
            }

            selection.Add(r);
        }

        return selection;
    }

    List<WheelOfSmekData.Reward> SelectNewRewards()
    {
        List<WheelOfSmekData.Reward> result = new List<WheelOfSmekData.Reward>();

        WheelRewardList wholePool = new WheelRewardList ();

        var gatherableMap = new Dictionary<WheelRewardCategory, WheelRewardList>();
        WheelRewardList perCategoryList;

        for (int i = 0; i < Database.Instance.WheelOfSmekData.Rewards.Count; i++)
        {
            WheelOfSmekData.Reward reward = Database.Instance.WheelOfSmekData.Rewards[i];
            // Rewards with no weight, with no matching item, or whose item is locked are never
            // offered.
            if (reward.Weight <= 0) {
                continue;
            }

            RewardablesData.GivableItem rewardableItem = Database.Instance.RewardablesData.GetGivableItemByName(reward.LinkedGivableId);
            if (rewardableItem == null || !RewardSystemLib.ItemIsUnlocked(rewardableItem)) { continue; }

            wholePool.Add(reward);

            WheelRewardCategory category = GetGivableWheelRewardCategory(rewardableItem);

            // Items with an Unknown category join only the whole pool, so they can appear only as
            // filler.
            if (category != WheelRewardCategory.Unknown)
            {
                if (!gatherableMap.TryGetValue(category, out perCategoryList)) {
                    perCategoryList = new WheelRewardList();
                    gatherableMap.Add(category, perCategoryList);
                }

                perCategoryList.Add(reward);
            }
        }

        // One random reward per category, at a random position
        foreach (var category in gatherableMap) {
            // Each category contributes one weighted pick, inserted at a random index. If there
            // are more categories than slots, the later categories in dictionary order get none.
            result.Insert(UnityEngine.Random.Range(0, result.Count + 1), category.Value.GetRandomReward());
            if (result.Count == Slots.Count) {
                break;
            }
        }

        // Fill the rest at random
        for (int i = result.Count; i < Slots.Count; i++) {
            // Filler comes from the whole weighted pool, so a reward can repeat, including one
            // already picked for its category.
            result.Insert(UnityEngine.Random.Range(0, result.Count + 1), wholePool.GetRandomReward());
        }

        return result;
    }

    private void ConfigureSlot(WheelOfSmekRewardSlot slot, WheelOfSmekData.Reward reward)
    {
        // Item types not listed here leave the slot's icons as they were.
        switch (Database.Instance.RewardablesData.GetGivableItemByName(reward.LinkedGivableId).ItemType)
        {
            case RewardablesData.GivableItem.Type.Coin:
                slot.IconOn = "SmekCoinBig";
                slot.IconOff = "SmekCoinOff";
                break;
            case RewardablesData.GivableItem.Type.Life:
                slot.IconOn = "LivesBig";
                slot.IconOff = "LivesOff";
                break;
            case RewardablesData.GivableItem.Type.RainbowfyPowerUp:
                slot.IconOn = "RainbowfyBig";
                slot.IconOff = "RainbowfyOff";
                break;
            case RewardablesData.GivableItem.Type.CrossClearPowerUp:
                slot.IconOn = "CrossClearBig";
                slot.IconOff = "CrossClearOff";
                break;
            case RewardablesData.GivableItem.Type.MagneticPowerUp:
                slot.IconOn = "MagneticBig";
                slot.IconOff = "MagneticOff";
                break;
            case RewardablesData.GivableItem.Type.OhBoovMove:
            case RewardablesData.GivableItem.Type.TipBoovMove:
            case RewardablesData.GivableItem.Type.SmekBoovMove:
                slot.IconOn = "BoovMoveUnlocked";
                slot.IconOff = "BoovMoveOff";
                break;
            case RewardablesData.GivableItem.Type.AllPowerUps:
                slot.IconOn = "PowerupsAllBig";
                slot.IconOff = "PowerupsAllOff";
                break;
        }
    }

    /// <summary>
    /// Weighted picker: it keeps running weight totals so that a single random number maps to one
    /// reward.
    /// </summary>
    private class WheelRewardList
    {
        private int _cumulatedRewardWeight = 0;
        private List<int> _rewardsCumulatedWeights = new List<int>();
        private List<WheelOfSmekData.Reward> _rewards = new List<WheelOfSmekData.Reward>();

        public void Add(WheelOfSmekData.Reward reward)
        {
            _rewards.Add(reward);
            _cumulatedRewardWeight += reward.Weight;
            _rewardsCumulatedWeights.Add(_cumulatedRewardWeight);
        }

        public WheelOfSmekData.Reward GetRandomReward()
        {
            // Rolls 1 to the total, inclusive. With weights 3, 5 and 2 the totals are 3, 8 and 10,
            // so rolls 4 to 8 return the second reward, a 5-in-10 chance. An empty list rolls 1
            // and returns null.
            int currentIndex = UnityEngine.Random.Range(0, _cumulatedRewardWeight) + 1;

            for (int searchIdx = 0; searchIdx < _rewardsCumulatedWeights.Count; searchIdx++)
            {
                if (currentIndex <= _rewardsCumulatedWeights[searchIdx])
                {
                    return _rewards[searchIdx];
                }
            }

            return null;
        }
    }

    WheelRewardCategory GetGivableWheelRewardCategory(RewardablesData.GivableItem givable)
    {
        switch (givable.ItemType)
        {
            case RewardablesData.GivableItem.Type.Coin:
                return WheelRewardCategory.Coins;

            case RewardablesData.GivableItem.Type.Life:
                return WheelRewardCategory.Lives;

            case RewardablesData.GivableItem.Type.RainbowfyPowerUp:
            case RewardablesData.GivableItem.Type.CrossClearPowerUp:
            case RewardablesData.GivableItem.Type.MagneticPowerUp:
            case RewardablesData.GivableItem.Type.AllPowerUps:
                return WheelRewardCategory.PowerUps;

            case RewardablesData.GivableItem.Type.OhBoovMove:
            case RewardablesData.GivableItem.Type.TipBoovMove:
            case RewardablesData.GivableItem.Type.SmekBoovMove:
                return WheelRewardCategory.CharacterMove;
        }

        // Types outside these groups fall back to Unknown, which SelectNewRewards leaves out of
        // the per-category picks.
        return WheelRewardCategory.Unknown;
    }

    private void ConfigureRewardText(WheelOfSmekData.Reward reward)
    {
        RewardablesData.GivableItem givableItem = Database.Instance.RewardablesData.GetGivableItemByName(reward.LinkedGivableId);

        // Builds the localization key from the item type's name. A Coin item with amount 50 reads
        // "WheelOfSmek_RewardText_Coin_Multiple" and fills in "50"; single items use the key
        // without the suffix and no formatting.
        string key = "WheelOfSmek_RewardText_" + givableItem.ItemType.ToString();
        string rewardText;

        if (givableItem.Amount > 1)
        {
            key += "_Multiple";
            rewardText = string.Format(SellariaLocalization.Instance.GetValue(key), givableItem.Amount.ToString());
        }
        else
        {
            rewardText = SellariaLocalization.Instance.GetValue(key);
        }

        RewardTextMesh.text = rewardText;
    }
}
