/*
 * Singleton component. On Awake it replaces each assigned data asset with a runtime clone, or with
 * a blank instance when the slot is empty, so changes made while playing stay off the source
 * asset. Each clone remembers its source in OriginalPage, which ResetToDefaultData uses to rebuild
 * a page that was marked dirty.
 */
using UnityEngine;

public class Database : MonoBehaviour {

	#region singleton
	
	private static Database sInstance = null;

	public static Database Instance
	{
		get { return sInstance; }
	}

	#endregion

	#region values

	public ConfigurationData ConfigurationData;
	public PurchasablesData PurchasablesData;
	public WheelOfSmekData WheelOfSmekData;
	public EmbeddedMessagesData EmbeddedMessagesData;
	public MysteryBoxData MysteryBoxData;
	public RewardablesData RewardablesData;
	public VideoAdData VideoAdData;
	public ABTestingData ABTestingData;
	public SpecialOfferData SpecialOfferData;
	public SpecialOfferData StarterPackData;

	#endregion

	#region methods

	private void Awake()
	{
		sInstance = this;

		InitPage(ref ConfigurationData);
		InitPage(ref PurchasablesData);
		InitPage(ref WheelOfSmekData);
		InitPage(ref EmbeddedMessagesData);
		InitPage(ref MysteryBoxData);
		InitPage(ref RewardablesData);
		InitPage(ref VideoAdData);
		InitPage(ref ABTestingData);
		InitPage(ref SpecialOfferData);
		InitPage(ref StarterPackData);
	}

	/// <summary>
	/// reference keeps the asset from before page is overwritten, and that asset becomes the
	/// clone's OriginalPage. A blank instance gets no OriginalPage.
	/// </summary>
	private void InitPage<T>(ref T page) where T : DataPage
	{
		T reference = page;
		
		if(page == null)
		{
			page = ScriptableObject.CreateInstance<T>();
		}
		else
		{
			page = Instantiate(reference) as T;
			page.OriginalPage = reference;
		}
	}
	
	/// <summary>
	/// Does nothing unless SetDirty was called on page. Otherwise it destroys the page and rebuilds
	/// it from OriginalPage, or as a blank instance when there is none, and writes the result back
	/// to the caller's field through ref.
	/// </summary>
	public void ResetToDefaultData<T>(ref T page) where T : DataPage
	{
		if(page.IsDirty)
		{
			DataPage reference = page.OriginalPage;
			
			Destroy(page);
			
			if(reference == null)
			{
				page = ScriptableObject.CreateInstance<T>();
			}
			else
			{
				page = Instantiate(reference) as T;
				page.OriginalPage = reference;
			}
		}
	}
	
	#endregion
}
