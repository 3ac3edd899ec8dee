using System;
using System.IO;
using UnityEngine;
using Xunit;

// Job 12: the settings menu's music and sound buttons.
public class SettingsTests : IDisposable
{
	public SettingsTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "settings-tests-" + Guid.NewGuid().ToString("N")));
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	[Fact]
	public void MusicAndSoundButtonsTurnTheMusicOffAndMuteTheSoundsAndSaveIt()
	{
		Scenes.Start();
		Scenes.Run(3f);
		AudioController audio = UnitySingleton<AudioController>.GetSingleton();
		Assert.True(audio.MusicEnabled);
		Assert.False(audio.SoundMuted);
		ViewManager.Instance.ShowView("Settings", null);
		Scenes.Run(1f);

		Program.Click("Settings/MusicButton");
		Program.Click("Settings/SoundButton");

		Assert.False(audio.MusicEnabled);
		Assert.True(audio.SoundMuted);
		Assert.False(AppPersistentData.Settings.MusicOn);
		Assert.False(AppPersistentData.Settings.SoundOn);
	}
}
