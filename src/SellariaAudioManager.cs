using UnityEngine;

/// <summary>
/// Plays the game's audio events: each event is the audio of the same name in the AudioController.
/// Every event plays unplaced, so the object an event comes from is not used.
/// </summary>
public static class SellariaAudioManager
{
	public static void PlayEvent(string eventName, GameObject source = null)
	{
		AudioController.Play(eventName);
	}

	public static void PlayEvent(AudioEventDefinition.AudioObjectEvent audioEvent)
	{
		PlayEvent(audioEvent.ToString());
	}
}
