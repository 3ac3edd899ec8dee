/*
 * Base for a shop booster tile. Subclasses supply the id, the sprite name and the quantity label.
 * Awake finds the child UI, fills the labels and hides the tile if the booster is still locked.
 * The shown price is the database purchasable's price passed through an adjustable modifier, and
 * setting PriceModifier redraws it at once.
 */
using UnityEngine;

public abstract class Booster : MonoBehaviour
{
	/// <summary>
	/// Filled on the first Purchasable read. If the lookup yields null or another purchasable type,
	/// the field stays null and the lookup repeats on every read.
	/// </summary>
	private PurchasablesData.VirtualCurrencyPurchasable _cachedPurchasable;

	private GameObject _cachedGameObject;

	private BoxCollider _cachedBoxCollider;

	public abstract string Id { get; }

	public abstract string SpriteName { get; }

	public abstract string QuantityText { get; }

	public string PurchasableId
	{
		get
		{
			return Id;
		}
	}

	public bool Purchased { get; set; }

	private PriceModifier _priceModifier = PriceModifier.Identity();

	public PriceModifier PriceModifier
	{
		get
		{
			return _priceModifier;
		}
		set
		{
			// The setter redraws CostText, so it must not run before Awake has found CostText.
			_priceModifier = value;
			UpdatePrice();
		}
	}

	public PurchasablesData.VirtualCurrencyPurchasable Purchasable
	{
		get
		{
			if (_cachedPurchasable == null)
			{
				_cachedPurchasable = Database.Instance.PurchasablesData.GetPurchasableById(PurchasableId) as PurchasablesData.VirtualCurrencyPurchasable;
			}
			return _cachedPurchasable;
		}
	}

	public int PurchasablePrice
	{
		get
		{
			return _priceModifier.Apply(Purchasable.Price);
		}
	}

	public tk2dSprite SpriteIcon;

	public tk2dTextMesh CostText;

	public tk2dTextMesh QuantityTextMesh;

	public GameObject CoinIcon;

	public GameObject PriceButton;

	public virtual void Awake()
	{
		SpriteIcon = base.gameObject.transform.GetComponentInChildren<tk2dSprite>();
		// These child paths are fixed. FindChild returns null for a missing path and the
		// .gameObject access then throws, so the prefab hierarchy must keep these names.
		CostText = base.transform.FindChild("BottomPart/PriceText").gameObject.GetComponent<tk2dTextMesh>();
		PriceButton = base.transform.FindChild("BottomPart/SmallYellowButton").gameObject;
		CoinIcon = base.transform.FindChild("BottomPart/Coin").gameObject;
		QuantityTextMesh = base.transform.FindChild("TopPart/QuantityText").gameObject.GetComponent<tk2dTextMesh>();
		_cachedGameObject = base.gameObject;
		_cachedBoxCollider = _cachedGameObject.GetComponent<BoxCollider>();
		QuantityTextMesh.text = QuantityText;
		QuantityTextMesh.Commit();
		Purchased = false;
		SetBoosterSprite();
		UpdatePrice();
	}

	private void UpdatePrice()
	{
		int purchasablePrice = PurchasablePrice;
		// A modified price of zero shows the localized "Free" text instead of the number.
		CostText.text = ((PurchasablePrice == 0) ? SellariaLocalization.Instance.GetValue("Free") : purchasablePrice.ToString());
		CostText.Commit();
	}

	protected void SetBoosterSprite()
	{
		if (HomePlayerProfile.Boosters.IsBoosterUnlocked(Id))
		{
			SpriteIcon.SetSprite(SpriteName);
		}
		else
		{
			SetIconLocked();
		}
	}

	private void SetIconLocked()
	{
		// A locked booster is not shown with a locked icon: its collider is disabled and the whole
		// tile is deactivated.
		_cachedBoxCollider.enabled = false;
		base.gameObject.SetActive(false);
	}
}
