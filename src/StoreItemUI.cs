/*
 * Drives one coin-pack slot: CoinStore writes its id, price, quantity, discount and top-seller
 * state through these properties, and Buy reports the slot's Id through OnBuy. A positive percent
 * off swaps the normal look for the discounted one and may recolour the slot with a named style
 * chosen by the database's store override.
 */
using UnityEngine;
using System;

public class StoreItemUI : MonoBehaviour
{
	#region Inner classes
	[Serializable]
	public struct ColorStyle
	{
		public string Name;
		public Color BackgroundFillColor;
		public Color BackgroundStrokeColor;
		public Color ButtonFillColor;
		public Color ButtonStrokeColor;
	}
	#endregion Inner classes


	#region Unity Inspector Variables
	public tk2dSprite Icon;
	public GameObject TopSellerIcon;
	public tk2dTextMesh QuantityText;
	public tk2dTextMesh PriceText;
	public tk2dTextMesh RegularPriceText;
	public tk2dTextMesh DiscountedPriceText;
	public tk2dTextMesh PercentOffText;
	public tk2dTextMesh OffText;

	public GameObject NormalItemUI;
	public GameObject DiscountedItemUI;
	public GameObject DiscountedItemFullTextGo;

	public tk2dBaseSprite BackgroundFill;
	public tk2dBaseSprite BackgroundStroke;
	public tk2dBaseSprite ButtonFill;
	public tk2dBaseSprite ButtonStroke;
	public tk2dBaseSprite IconBackground;
	public ColorStyle[] ColorStyles;
	#endregion Unity Inspector Variables


	#region Properties
	public string Id
	{
		set;
		get;
	}

	public string FormattedPrice
	{
		set
		{
			// Unchanged text is not rewritten; the price is copied to the discounted price text
			// when that exists.
			if (PriceText.text != value)
			{
				PriceText.text = value;

				if (DiscountedPriceText != null)
					DiscountedPriceText.text = value;
			}
		}
	}

	public string FormattedRegularPrice
	{
		set
		{
			if (RegularPriceText != null && RegularPriceText.text != value)
			{
				RegularPriceText.text = value;
			}
		}
	}

	private int _percentOff;
	public int PercentOff
	{
		get
		{
			return _percentOff;
		}
		set
		{
			// _percentOff starts at 0, so assigning 0 to a fresh slot does nothing and Awake sets
			// the initial look; e.g. 30 writes "30%" and turns the discount UI on.
			if (_percentOff != value)
			{
				_percentOff = value;
				PercentOffText.text = value + "%";
				ActivateDeactivateDiscountUI(value > 0);
			}
		}
	}

	public string FormattedQuantity
	{
		set
		{
			if (QuantityText.text != value)
			{
				QuantityText.text = value;
			}
		}
	}

	public bool IsValid
	{
		get;
		set;
	}

	public bool IsTopSeller
	{
		set
		{
			if (TopSellerIcon != null)
				TopSellerIcon.SetActive(value);
		}
	}
	#endregion Properties


	#region Members
	public Action<string> OnBuy = delegate { };
	#endregion Members


	#region Methods
	public void Buy()
	{
		if (OnBuy != null)
			OnBuy(Id);
	}
	#endregion

	#region Unity Methods
	void Awake()
	{
		ActivateDeactivateDiscountUI(_percentOff > 0);
		UpdateDiscountOffLocalization();
	}
	#endregion


	#region Public Helpers
	public void ActivateDeactivateDiscountUI(bool activate)
	{
		// Slots without a discounted UI ignore discounts entirely.
		if (DiscountedItemUI == null)
			return;

		NormalItemUI.SetActive(!activate);
		DiscountedItemUI.SetActive(activate);

		if (activate && ColorStyles != null && ColorStyles.Length > 0 && Database.Instance != null &&
			Database.Instance.PurchasablesData.CoinStoreOverride != null &&
			!string.IsNullOrEmpty(Database.Instance.PurchasablesData.CoinStoreOverride.SaleItemColorStyle))
		{
			string colorStyle = Database.Instance.PurchasablesData.CoinStoreOverride.SaleItemColorStyle;

			for (int i = 0; i < ColorStyles.Length; i++)
			{
				ColorStyle color = ColorStyles[i];

				// Each style whose Name matches is applied; the icon background gets the fill
				// colour darkened by MakeDarkerColor.
				if (color.Name == colorStyle)
				{
					BackgroundFill.color = color.BackgroundFillColor;
					BackgroundStroke.color = color.BackgroundStrokeColor;
					ButtonFill.color = color.ButtonFillColor;
					ButtonStroke.color = color.ButtonStrokeColor;
					IconBackground.color = MakeDarkerColor(color.BackgroundFillColor);
				}
			}
		}
	}

	public void UpdateDiscountOffLocalization()
	{
		if (DiscountedItemUI == null)
			return;

		// For example the Japanese localization: "50%割引".
		if (OffText.text == "n/a")
		{
			// E.g. "30%" becomes "-30%", the text moves up to y 0, and the separate off label is
			// hidden.
			PercentOffText.text = "-" + PercentOffText.text;

			// move up
			DiscountedItemFullTextGo.transform.localPosition = new Vector3
			(
				DiscountedItemFullTextGo.transform.localPosition.x,
				0,
				DiscountedItemFullTextGo.transform.localPosition.z
			);

			OffText.gameObject.SetActive(false);
		}
	}
	#endregion Public Helpers


	#region Private Methods
	private Color MakeDarkerColor(Color color)
	{
		float factor = 0.8f;
		// Scales r, g and b by 0.8, so (1, 0.5, 0) gives (0.8, 0.4, 0); this constructor sets
		// alpha to 1.
		return new Color(color.r * factor, color.g * factor, color.b * factor);
	}
	#endregion
}
