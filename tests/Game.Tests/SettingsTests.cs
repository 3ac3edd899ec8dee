using Xunit;

// Job 12: the settings menu's music and sound buttons.
public class SettingsTests
{
	[Fact]
	public void MusicAndSoundButtonsTurnTheMusicOffAndMuteTheSoundsAndSaveIt()
	{
		AppStart.ToMainMenu();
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
