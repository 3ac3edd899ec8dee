// Stands in for the device's own music player plug-in (MusicPlayerController). No user music ever plays.
using UnityEngine;

public class MusicPlayerController : MonoBehaviour
{
	public static MusicPlayerController Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public bool IsUserMusicPlaying()
	{
		return false;
	}
}
