/// <summary>
/// Exposes fixed build constants and a download link. The link uses the override from the loaded
/// ABTestingData when one is set, and the built-in default otherwise.
/// </summary>
public class BundleVersion
{
	public const string Version = "2.0.0";
	
	public const string MirrorsGameId = "YOUR_MIRRORS_GAME_ID";

	private const string kDefaultDownloadLink = "http://www.studio.example/home";
	
	public static string DownloadLink
	{
		get
		{
			// Database.Instance stays null until a Database has run Awake, so it is checked first.
			if(Database.Instance != null && Database.Instance.ABTestingData.DownloadLinkOverride != null)
			{
				return Database.Instance.ABTestingData.DownloadLinkOverride;
			}
			
			return kDefaultDownloadLink;
		}
	}
}
