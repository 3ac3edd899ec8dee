// Stands in for the audio toolkit's AudioController. Nothing is audible: the live controller remembers whether music
// is on and sound muted, and lists the music and sounds asked to play and to stop, in order.
// With no controller in the scene a call does nothing.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : UnitySingleton<AudioController>
{
	public bool MusicEnabled = true;
	public bool SoundMuted = false;
	public string CurrentMusic;
	public List<string> MusicPlayed = new List<string>();
	public List<string> SoundsPlayed = new List<string>();
	public List<string> SoundsStopped = new List<string>();

	public static void EnableMusic(bool on)
	{
		AudioController controller = GetSingleton();
		if (controller != null)
			controller.MusicEnabled = on;
	}

	public static void MuteSound(bool mute)
	{
		AudioController controller = GetSingleton();
		if (controller != null)
			controller.SoundMuted = mute;
	}

	public static void PlayMusic(string audioID)
	{
		AudioController controller = GetSingleton();
		if (controller != null)
		{
			controller.CurrentMusic = audioID;
			controller.MusicPlayed.Add(audioID);
		}
	}

	public static void Play(string audioID)
	{
		Play(audioID, 1f, 0f, 0f);
	}

	public static void Play(string audioID, float volume, float delay, float startTime)
	{
		AudioController controller = GetSingleton();
		if (controller != null)
			controller.SoundsPlayed.Add(audioID);
	}

	public static void Stop(string audioID)
	{
		Stop(audioID, 0f);
	}

	public static void Stop(string audioID, float fadeOutLength)
	{
		AudioController controller = GetSingleton();
		if (controller != null)
			controller.SoundsStopped.Add(audioID);
	}
}
