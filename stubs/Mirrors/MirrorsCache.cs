// Stands in for the game-server client's cache of the logged-in player: nobody is logged in.
using MirrorsPlayer;

public class MirrorsCache
{
	private static MirrorsCache sInstance;

	public static MirrorsCache Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new MirrorsCache();
			}
			return sInstance;
		}
	}

	public Player ActivePlayer;
	public string ActivePlayerId = string.Empty;
	public string ActivePlayerName = string.Empty;
	public string LoginUserId = string.Empty;

	public void Clear()
	{
		ActivePlayer = null;
		ActivePlayerId = string.Empty;
		ActivePlayerName = string.Empty;
		LoginUserId = string.Empty;
	}
}
