/*
 * Downloads avatar images for a friends list and the active player and packs them into one texture
 * atlas. Each player's UV rectangle is recorded in an in-memory repository keyed by player id.
 * CoroutineRefreshFriends rebuilds the repository only when it belongs to another active player or
 * is older than CacheTimeoutHours. Callers then use GetPlayerEntry to find the rectangle to sample
 * from Atlas. While a refresh runs, the _refreshing flag makes later callers wait for it instead
 * of starting another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MirrorsPlayer;

public class AvatarImageManager : MonoBehaviour
{
	private const string ATLAS_PATH = "Temp/AvatarImageManager/Atlas.png";
	private const string REPOSITORY_PATH = "Temp/AvatarImageManager/Repository.json";

	#region Singleton
	private static AvatarImageManager sInstance;
	public static AvatarImageManager Instance { get { return sInstance; } }
	#endregion

	/// <summary>
	/// Maximum cache age in hours. At 1.0, a repository stamped more than an hour ago is rebuilt on
	/// the next refresh.
	/// </summary>
	public float CacheTimeoutHours = 1.0f;

	private Texture2D _atlas;
	public Texture2D Atlas
	{
		get { return _atlas; }
		set { _atlas = value; }
	}

	private PlayerRepository _playerRepository = new PlayerRepository();
	private bool _refreshing = false;

	void Awake()
	{
		sInstance = this;
	}

	public void ClearAllPicture()
	{
		// Clearing the id makes MustRefreshPlayers see a mismatch, so the next refresh rebuilds,
		// unless the active id is also empty.
		_playerRepository.MirrorsPlayerId = string.Empty;
		_playerRepository.Players.Clear();
	}

	private bool MustRefreshPlayers()
	{
		//	player repository not available yet
		if (_playerRepository == null)
			return true;

		//	repository is outdated
		if(_playerRepository.MirrorsPlayerId != MirrorsCache.Instance.ActivePlayerId)
			return true;

		// Timestamp stores UTC ticks, so it is turned back into a DateTime to measure the
		// repository's age.
		System.TimeSpan expiracy = System.DateTime.UtcNow.Subtract(new System.DateTime(_playerRepository.Timestamp));
		if (expiracy.TotalHours > this.CacheTimeoutHours)
			return true;

		return false;
	}

	string GetAtlasPath()
	{
		return System.IO.Path.Combine(Application.persistentDataPath, AvatarImageManager.ATLAS_PATH);
	}

	string GetRepositoryPath()
	{
		return System.IO.Path.Combine(Application.persistentDataPath, AvatarImageManager.REPOSITORY_PATH);
	}

	public PlayerEntry GetPlayerEntry(string playerId)
	{
		if(_playerRepository == null || string.IsNullOrEmpty(playerId))
			return null;

		PlayerEntry entry = null;
		// TryGetValue leaves entry null for an unknown id.
		_playerRepository.Players.TryGetValue(playerId, out entry);

		return entry;
	}

	public IEnumerator CoroutineRefreshFriends(FriendsList friendList)
	{
		//	no need to refresh
		if (MustRefreshPlayers() == false)
			yield break;

		//	there's nothing to refresh
		if (friendList == null)
			yield break;

		// A second caller waits frame by frame until the running refresh clears the flag, then
		// returns without rebuilding.
		if (_refreshing == true)
		{
			while (_refreshing == true)
				yield return null;

			yield break;
		}

		_refreshing = true;

		List<Friend> players = friendList.Result;

		//	add ourself
		if (MirrorsCache.Instance.ActivePlayer != null && !string.IsNullOrEmpty(MirrorsCache.Instance.ActivePlayer.AvatarImageUrl))
		{
			Friend ourself = new Friend();
			ourself.Id = MirrorsCache.Instance.ActivePlayer.Id;
			ourself.AvatarImageUrl = MirrorsCache.Instance.ActivePlayer.AvatarImageUrl;
			players.Add(ourself);
		}

		List<Texture2D> playerPictures = new List<Texture2D>();
		Texture2D playerPictureAtlas = new Texture2D(1, 1, TextureFormat.ARGB32, false);

		// At most 64 players are processed, and players without a URL get no texture.
		int playerCount = Mathf.Min(players.Count, 64);
		for (int i = 0; i < playerCount; i++)
		{
			Friend player = players[i];

			if (string.IsNullOrEmpty(player.AvatarImageUrl))
				continue;

			// Start a download of the given URL
			WWW url = new WWW(player.AvatarImageUrl);

			// wait until the download is done
			yield return url;

			// 128x128 is only the starting size; LoadImageIntoTexture replaces it with the
			// downloaded image.
			Texture2D texture = new Texture2D(128, 128, TextureFormat.ARGB32, false);
			url.LoadImageIntoTexture(texture);

			playerPictures.Add(texture);
		}

		// The rectangles come back in the same order as the texture array. There is no padding,
		// and the atlas is at most 1024 pixels on a side.
		Rect[] textUVs = playerPictureAtlas.PackTextures(playerPictures.ToArray(), 0, 1024);
		playerPictureAtlas.wrapMode = TextureWrapMode.Clamp;

		Atlas = playerPictureAtlas;

		int lastVersion = 0;
		if (_playerRepository != null)
			lastVersion = _playerRepository.Version;

		// A new repository replaces the old one, and its version is one higher than before.
		_playerRepository = new PlayerRepository();
		_playerRepository.Timestamp = System.DateTime.UtcNow.Ticks;
		_playerRepository.MirrorsPlayerId = MirrorsCache.Instance.ActivePlayerId;
		_playerRepository.Version = lastVersion + 1;

		int uvIndex = 0;
		// Players without a URL are skipped here exactly as in the download loop. This keeps
		// uvIndex in step with playerPictures, so each id gets its own rectangle.
		for (int i = 0; i < playerCount; i++)
		{
			Friend player = players[i];

			if (string.IsNullOrEmpty(player.AvatarImageUrl))
				continue;

			PlayerEntry entry = new PlayerEntry();
			entry.AltasUVs = textUVs[uvIndex++];

			_playerRepository.Players.Add(player.Id, entry);
		}

		_refreshing = false;
	}

	public class PlayerEntry
	{
		public Rect AltasUVs { get; set; }
	}

	public class PlayerRepository
	{
		public PlayerRepository()
		{
			Players = new Dictionary<string, PlayerEntry>();
			Timestamp = System.DateTime.UtcNow.Ticks;
		}

		public Dictionary<string, PlayerEntry> Players { get; set; }
		public long Timestamp { get; set; }
		public string MirrorsPlayerId { get; set; }
		public int Version { get; set; }
	}
}
