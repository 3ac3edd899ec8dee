using System;
using System.IO;
using UnityEngine;
using Xunit;

// Job 2: the app starts in the menus scene, boots its services and shows the main menu, ready to play.
public class StartTests
{
	[Fact]
	public void StartShowsTheMainMenuReadyToPlay()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N")));
		Scenes.Start();
		Scenes.Run(5f);

		View current = UnityEngine.Object.FindObjectOfType<ViewManager>().CurrentView;
		Assert.Equal("MainMenu", current.Name);
		Assert.True(current.transform.FindChild("PlayButton").gameObject.activeSelf);
	}
}
