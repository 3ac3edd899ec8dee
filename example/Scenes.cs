using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stands in for the game's scenes, which are not in the project: for each scene name, the prefabs
/// (Resources/ paths) that the scene holds. The start and the tests place scenes through it.
/// </summary>
public static class Scenes
{
	public const string First = "Menus";

	public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>
	{
		{ "Menus", new[] { "Scenes/GameInitializer", "Scenes/Menus/ViewManager", "Scenes/Common/FXHelper" } },
		{ "Main", new[] { "Scenes/GameInitializer", "Scenes/Main/ViewManager", "Scenes/Common/FXHelper", "Scenes/Main/Level" } },
		{ "WheelOfSmek", new[] { "Scenes/GameInitializer", "Scenes/WheelOfSmek/ViewManager", "Scenes/Common/FXHelper", "Scenes/WheelOfSmek/WheelOfSmekManager" } },
	};

	/// <summary>Resets the engine and opens the first scene, as the player starting the app.</summary>
	public static void Start(string scene = First)
	{
		EngineHost.Reset();
		EngineHost.PlaceScene = Place;
		Application.LoadLevel(scene);
		EngineHost.Frame(0f);
	}

	/// <summary>Places the objects of a scene (the engine calls it on each scene load).</summary>
	public static void Place(string scene)
	{
		string[] prefabs;
		if (!Table.TryGetValue(scene, out prefabs))
		{
			Debug.LogWarning("No such scene: " + scene);
			return;
		}
		foreach (string path in prefabs)
		{
			GameObject instance = Object.Instantiate(Resources.Load<GameObject>(path)) as GameObject;
			instance.name = path.Substring(path.LastIndexOf('/') + 1);
		}
	}

	/// <summary>Runs frames at 30 a second for the given time.</summary>
	public static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 1f / 30f)
		{
			EngineHost.Frame(1f / 30f);
		}
	}
}
