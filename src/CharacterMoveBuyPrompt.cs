/*
 * Shows and hides a price prompt for the current character's special move and buys that move with
 * virtual currency. Show fills in the price, then eases the animator in. When a purchase fails,
 * the level is paused and a coin store view is opened, and the purchase is tried again once that
 * view closes.
 */
using UnityEngine;

public class CharacterMoveBuyPrompt : MonoBehaviour
{
  public tk2dTextMesh PriceText;
  public Collider PriceButtonCollider;

  public EaseInEaseOutAnimator.States AnimatorState
  {
    get
    {
      return _cachedAnimator.CurrentState;
    }
  }
  
  public void Show()
  {
    LoadPurchasableIfNeeded();
    _cachedAnimator.EaseIn();
    PriceButtonCollider.enabled = true;
  }
  
  public void Hide()
  {
    PriceButtonCollider.enabled = false;
    _cachedAnimator.EaseOut();
  }

  /// <summary>
  /// The lookup only runs while nothing is cached, so the first price found stays for the life of
  /// this component. An id whose purchasable is not a virtual-currency one casts to null, shows
  /// "-", and is looked up again on the next Show.
  /// </summary>
  private void LoadPurchasableIfNeeded()
  {
    if (LevelManager.Instance.CurrentCharacter != null && _cachedPurchasable == null)
    {
      _cachedPurchasable = Database.Instance.PurchasablesData.GetPurchasableById(LevelManager.Instance.CurrentCharacter.SpecialMovePurchasableId) as PurchasablesData.VirtualCurrencyPurchasable;
      PriceText.text = _cachedPurchasable != null ? _cachedPurchasable.Price.ToString() : "-";
    }
  }

  private void OnBuy()
  {
    if (_cachedPurchasable == null)
    {
      return;
    }

    if (!PurchasesManager.Instance.Purchase(_cachedPurchasable))
    {
      LevelManager.Instance.Pause();
      CoinStore coinsStoreView = ViewManager.Instance.ShowView("GetCoinsMenu") as CoinStore;
      coinsStoreView.CloseWhenHasEnoughCoins(_cachedPurchasable.Price);
      coinsStoreView.OnClosed += OnCoinStoreClosed;
    }
    else
    {
      GameHUD.Instance.ShowPowerupsAndSpecialMovesMeter();
    }
  }

  private void OnCoinStoreClosed(View view)
  {
    // The handler unsubscribes first, so a later close of the same view does not retry again. The
    // purchase is then tried once more, and the meter shows only if it now succeeds.
    view.OnClosed -= OnCoinStoreClosed;
    LevelManager.Instance.Resume();
    if ( PurchasesManager.Instance.Purchase(_cachedPurchasable) )
    {
      GameHUD.Instance.ShowPowerupsAndSpecialMovesMeter();
    }
  }

  private void Awake()
  {
    _cachedAnimator = gameObject.GetComponent<EaseInEaseOutAnimator>();
    PriceButtonCollider.enabled = true;
  }

  private EaseInEaseOutAnimator _cachedAnimator;
  private PurchasablesData.VirtualCurrencyPurchasable _cachedPurchasable;
}
