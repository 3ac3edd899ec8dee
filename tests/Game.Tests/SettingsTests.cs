/*
 * Drives the settings popup from a started main menu. The music and sound buttons change both the
 * AudioController and the saved settings, and About fills in its credits.
 */
using System.Linq;
using Xunit;

// The settings menu's music and sound buttons, still off after a restart, and its About showing the credits.
public class SettingsTests
{
	[Fact]
	public void MusicAndSoundButtonsAreSavedAndAboutShowsTheCredits()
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

		Program.Click("Settings/AboutButton");
		Scenes.Run(2f);
		string[] credits = Program.Find("About/Credits").GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text).ToArray();
		Assert.Contains("Development team", credits);
		Assert.DoesNotContain(credits, t => t.Contains("Credits_"));

		AppStart.Restart();
		Scenes.Start();
		// Waiting for the second session shows that the restarted app has finished starting, so
		// the settings read next come from what was saved.
		Assert.True(AppStart.RunUntil(() => HomePlayerProfile.Stats.SessionCount == 2, 30f));
		Assert.False(AppPersistentData.Settings.MusicOn);
		Assert.False(AppPersistentData.Settings.SoundOn);
	}
}
