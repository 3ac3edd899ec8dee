/*
 * Popup that reveals a reward in one of three modes chosen by SetContent. A gift or mystery box
 * scales in and then opens to reveal the item, a video reward shows its icon directly, and a plain
 * item is drawn on the gift sprite. Opening is triggered by a click, by back, two seconds after
 * the scale-in, or by Update's DelayUntilAutoGiftOpen timer; _alreadyClicked lets only the first
 * trigger play the effect and reveal 0.8 s later. After the gift timer fires, or at once for
 * non-gifts, Update closes the popup when DelayUntilAutoRewardNext elapses. Awake records the
 * gift's original scale and position so that each SetContent can restore them.
 */
using System.Collections;
using UnityEngine;

public class RewardItemPopup : View
{
    public tk2dTextMesh Title;
    public tk2dTextMesh ItemName;
    public tk2dSprite ItemIcon;
    public GameObject Icon;
    public GameObject Gift;
    public tk2dSprite GiftIcon;
    public GameObject NextButton;
    public GameObject NewStamp;
    public GameObject ItemNameGO;
    public Transform NextButtonDot;
    public Collider GiftOpenCollider;

    public tk2dTextMesh DescriptionTextMesh;
    public EaseInEaseOutAnimator DescriptionPoleAnimator;
    public EaseInEaseOutAnimator DescriptionTextAnimator;

    public tk2dTextMesh CoinPlusQuantity;

    /// <summary>
    /// Both delays are measured with Time.time from OnShow; with the defaults 4 and 7, a gift popup
    /// closes 11 s after showing, because the auto-next delay restarts when the auto-open fires.
    /// </summary>
    public float DelayUntilAutoGiftOpen = 4.0f;
    public float DelayUntilAutoRewardNext = 7.0f;

    private Transform _giftCachedTransform;

    private FXHelper.Effect _giftOpeningEffect;

    /// <summary>
    /// Guards OnGiftClicked so that the opening effect and the reveal coroutine start only once for
    /// each SetContent.
    /// </summary>
    private bool _alreadyClicked = false;

    private string _title;
    private string _name;
    private string _description;

    private bool _isMysteryBox;

    private FXHelper.Effect _coinEffect;
    private float _showTime;

    private bool _isGift;

    private Vector3 _originalGiftSpriteScale;
    private Vector3 _originalGiftLocalPosition;

    public override void Init(ViewManager menuManager)
    {
        base.Init(menuManager);
        _giftCachedTransform = Gift.transform;
    }

    public void SetContent(string title, string icon, string name, string description, bool isGift, bool isMysteryBox = false, bool isVideoReward = false)
    {
        _title = title;
        _name = name;
        _description = description;
        _isMysteryBox = isMysteryBox;
        _alreadyClicked = false;

        // A mystery box counts as a gift, so it also goes through the scale-in and opening flow.
        _isGift = isGift || isMysteryBox;

        DescriptionPoleAnimator.gameObject.SetActive(false);
        DescriptionTextAnimator.gameObject.SetActive(false);

        ItemName.gameObject.SetActive(true);

        // Restores the values captured in Awake, undoing any coin-layout overrides from an earlier
        // call.
        GiftIcon.scale = _originalGiftSpriteScale;
        _giftCachedTransform.localPosition = _originalGiftLocalPosition;

        if (_isGift)
        {
            Icon.SetActive(false);
            NextButton.SetActive(false);
            GiftOpenCollider.enabled = true;
            
            Gift.SetActive(true);

            // The item icon is set now but stays hidden until OnGiftOpened activates Icon.
            ItemIcon.SetSprite(icon);

            if (_isMysteryBox)
            {
                GiftIcon.SetSprite(Database.Instance.MysteryBoxData.BoxSpriteName);
                Title.text = SellariaLocalization.Instance.GetValue("MysteryBox_Title");
                ItemName.gameObject.SetActive(false);
            }
            else
            {
                Title.text = SellariaLocalization.Instance.GetValue("RewardItemPopup_GiftReceived");
                ItemName.gameObject.SetActive(false);
            }

            StartCoroutine(ScaleGift());
        }
        else if (isVideoReward)
        {
            GiftOpenCollider.enabled = false;
            Gift.SetActive(false);
            Icon.SetActive(true);

            ItemIcon.SetSprite(icon);

            NextButton.SetActive(true);
            ItemName.text = name;
            Title.text = title;

            // The gift's idle animator is turned off in the non-gift modes; ScaleGift turns it
            // back on for gifts.
            Gift.GetComponent<UIAnimator>().enabled = false;
        }
        else
        {
            GiftOpenCollider.enabled = false;
            Gift.SetActive(true);
            Gift.GetComponent<tk2dSprite>().SetSprite(icon);
            Icon.SetActive(false);

            NextButton.SetActive(true);
            ItemName.text = name;
            Title.text = title;

            Gift.GetComponent<UIAnimator>().enabled = false;
        }

        // The "CoinsGift" icon switches to a coin layout: an FX burst, a "+" label built from the
        // name (name "50" shows "+50"), and the gift sprite reset to unit scale at local x and y
        // of zero.
        if (icon == "CoinsGift")
        {
            _coinEffect = FXHelper.Instance.GetOrCreateEffect("FX_CoinUI");

            FXHelper.Instance.PlayInstantEffect(_coinEffect, Icon.transform.position - new Vector3(0, 0, 10), _coinEffect.CachedTransform.rotation, null);

            //Needed to show the plus symbol
            CoinPlusQuantity.gameObject.SetActive(true);
            CoinPlusQuantity.text = "+" + name;

            //Needed to hide the coin symbol
            GiftIcon.scale = Vector3.one;
            _giftCachedTransform.localPosition = new Vector3(0, 0, _originalGiftLocalPosition.z);

            ItemName.gameObject.SetActive(false);
        }
        else
        {
            CoinPlusQuantity.gameObject.SetActive(false);
        }
    }

    private IEnumerator ScaleGift()
    {

        // The scale-in goes from 3x to the original scale over 0.25 s of unscaled time; at 60 fps
        // each frame adds about 0.067 to ratio, so it takes about 15 frames, and Lerp clamps the
        // last overshoot.
        Vector3 startScale = new Vector3(3.0f, 3.0f, 1.0f);
        Vector3 endScale = _originalGiftSpriteScale;

        float ratio = 0;

        while (ratio < 1.0f)
        {
            yield return null;

            ratio += Time.unscaledDeltaTime / 0.25f;

            GiftIcon.scale = Vector3.Lerp(startScale, endScale, ratio);
        }

        Gift.GetComponent<UIAnimator>().enabled = true;

        // WaitForSeconds uses scaled time, unlike the unscaled scale-in loop above.
        yield return new WaitForSeconds(2.0f);

        if (!_alreadyClicked)
        {
            OnGiftClicked();
        }
    }

    void Awake()
    {
        // Chains the animations: when the pole finishes easing in, the description text eases in.
        DescriptionPoleAnimator.OnShown = EaseInDescriptionText;

        _giftCachedTransform = Gift.transform;

        _originalGiftSpriteScale = GiftIcon.scale;
        _originalGiftLocalPosition = _giftCachedTransform.localPosition;
    }

    void OnDestroy()
    {
        // Clears the callback so the animator holds no delegate pointing at this destroyed popup.
        DescriptionPoleAnimator.OnShown = null;
    }

    public void EaseInDescription()
    {
        DescriptionPoleAnimator.gameObject.SetActive(true);
        DescriptionTextAnimator.gameObject.SetActive(true);
        DescriptionPoleAnimator.EaseIn();
    }

    private void EaseInDescriptionText()
    {
        DescriptionTextAnimator.EaseIn();
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Starts the timers that Update uses for auto-open and auto-next.
        _showTime = Time.time;
    }

    void Update()
    {
        if (_isGift)
        {
            if (Time.time - _showTime >= DelayUntilAutoGiftOpen)
            {
                OnGiftClicked();
                // Resetting the start time makes the auto-next delay count from this point, and
                // clearing _isGift moves Update to the auto-next branch.
                _showTime = Time.time;
                _isGift = false;
            }
        }
        else
        {
            if (Time.time - _showTime >= DelayUntilAutoRewardNext)
            {
                OnNextClicked();
            }
        }

        // Each frame rotates by 180 * deltaTime degrees, which is half a turn per second at any
        // frame rate; at 60 fps that is 360 / 60 / 2 = 3 degrees.
        float currentFramePerSecond = 1 / Time.deltaTime; 
        NextButtonDot.Rotate(Vector3.forward, -(360 / currentFramePerSecond / 2));
    }

    private void OnGiftOpened()
    {
        // The reveal runs 0.8 s after the click, and Unity's overloaded null check skips it if the
        // component was destroyed in the meantime.
        if(this != null)
        {
            Gift.SetActive(false);
            Icon.SetActive(true);
            NextButton.SetActive(true);
            Title.text = _title;
            
            if (!string.IsNullOrEmpty(_name))
            {
                ItemName.text = _name;
                ItemName.gameObject.SetActive(true);
            }

            DescriptionTextMesh.text = _description;

            // The description pole and text ease in only when a description was given.
            if(!string.IsNullOrEmpty(_description))
            {
                EaseInDescription();
            }

            // The new stamp appears for regular gifts and stays hidden for mystery boxes.
            if (_isMysteryBox)
            {
                NewStamp.SetActive(false);
            }
            else
            {
                NewStamp.SetActive(true);
            }
        }
    }

    private void OnGiftClicked()
    {
        if (!_alreadyClicked)
        {
            _giftOpeningEffect = FXHelper.Instance.GetOrCreateEffect("GiftOpening");
            FXHelper.Instance.PlayInstantEffect(_giftOpeningEffect, _giftCachedTransform.position + new Vector3(0, 0, -10), Quaternion.identity, null);

            GiftOpenCollider.enabled = false;
            _alreadyClicked = true;
            StartCoroutine(GiftAnimation());
        }
    }

    private IEnumerator GiftAnimation()
    {
        yield return new WaitForSeconds(0.8f);
        OnGiftOpened();
    }

    private void OnNextClicked()
    {
        // Stops any effects still playing before closing.
        if (_giftOpeningEffect != null && _giftOpeningEffect.Fx.isPlaying)
        {
            _giftOpeningEffect.Fx.Stop();
        }

        if (_coinEffect != null && _coinEffect.Fx.isPlaying)
        {
            _coinEffect.Fx.Stop();
        }

        Close();
    }

    public override void OnBack()
    {
        // Until the gift timer fires, back only opens the gift, and repeat presses are absorbed by
        // _alreadyClicked; after that, back closes the popup.
        if (_isGift)
        {
            OnGiftClicked();
        }
        else
        {
            OnNextClicked();
        }
    }
}
