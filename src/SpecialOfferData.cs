using UnityEngine;

public class SpecialOfferData : DataPage
{
	public string Description = string.Empty;
	public string DescriptionLocalizationKey = string.Empty;
	
	public int PurchaseLimit = -1;

	/// <summary>
	/// Defaults to a non-empty placeholder rather than an empty id.
	/// </summary>
	public string UniqueId = "UnknownId";

	// Min level the player has to pass before they can see the offer.
	public int MinimumLevel = 1;
}
