using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. Places the first scene, runs frames at 30 a second until the main
/// menu shows, prints the screen, then takes input lines:
///   click &lt;object path&gt;   clicks the tk2dUIItem of that object (path: names from any ancestor down, '/'-separated)
///   touch &lt;object path&gt;   presses and releases the screen where the main camera shows that object
///   key escape            presses the Back key for one frame
///   wait &lt;seconds&gt;        runs frames
///   screen                prints the active views and their texts, then the other texts shown (HUD, banners)
///   quit
/// It also stops when the game quits (Application.Quit).
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Start();
		for (int i = 0; i < 30 * 30 && !IsShown("MainMenu"); i++)
		{
			EngineHost.Frame(1f / 30f);
		}
		Scenes.Run(1f);
		PrintScreen();

		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			string argument = words.Length > 1 ? words[1] : "";
			switch (words[0])
			{
			case "click":
				Click(argument);
				Scenes.Run(1f);
				break;
			case "touch":
				Touch(argument);
				Scenes.Run(1f);
				break;
			case "key":
				if (argument == "escape")
				{
					EngineHost.PressKey(KeyCode.Escape);
				}
				Scenes.Run(1f);
				break;
			case "wait":
				Scenes.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "screen":
				PrintScreen();
				break;
			case "quit":
				return;
			default:
				Console.WriteLine("? " + line);
				break;
			}
		}
	}

	static bool IsShown(string viewName)
	{
		return ViewManager.Instance != null && ViewManager.Instance.CurrentView != null && ViewManager.Instance.CurrentView.Name == viewName;
	}

	/// <summary>Finds an active object by its path: the names of some of its ancestors and its own, '/'-separated.</summary>
	public static GameObject Find(string path)
	{
		string[] names = path.Split('/');
		foreach (Transform candidate in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			Transform t = candidate;
			int i = names.Length - 1;
			while (t != null && i >= 0)
			{
				if (Clean(t.name) == names[i])
					i--;
				else if (i == names.Length - 1)
					break;
				t = t.parent;
			}
			if (i < 0 && candidate.gameObject.activeInHierarchy)
				return candidate.gameObject;
		}
		return null;
	}

	public static void Click(string path)
	{
		GameObject target = Find(path);
		tk2dUIItem item = target != null ? target.GetComponent<tk2dUIItem>() : null;
		if (item == null)
		{
			Console.WriteLine("Nothing to click at " + path);
			return;
		}
		item.SimulateClick();
	}

	/// <summary>A tap on the screen point where the camera tagged MainCamera shows the object.</summary>
	public static void Touch(string path)
	{
		GameObject target = Find(path);
		GameObject camera = GameObject.FindWithTag("MainCamera");
		if (target == null || camera == null)
		{
			Console.WriteLine("Nothing to touch at " + path);
			return;
		}
		EngineHost.SetMousePosition(camera.camera.WorldToScreenPoint(target.transform.position));
		EngineHost.PressMouseButton(0);
		EngineHost.Frame(1f / 30f);
		EngineHost.ReleaseMouseButton(0);
	}

	static Transform Root(Transform t)
	{
		while (t.parent != null)
			t = t.parent;
		return t;
	}

	static string Clean(string name)
	{
		return name.Replace("(Clone)", "").Trim();
	}

	static void PrintScreen()
	{
		Console.WriteLine("--- screen ---");
		foreach (View view in UnityEngine.Object.FindObjectsOfType<View>().Where(v => v.gameObject.activeInHierarchy))
		{
			Console.WriteLine("[" + view.Name + "] " + view.Type);
			foreach (tk2dTextMesh text in view.GetComponentsInChildren<tk2dTextMesh>())
			{
				if (!string.IsNullOrEmpty(text.text))
					Console.WriteLine("  " + Clean(text.name) + ": " + text.text);
			}
		}
		// Texts outside the views (the level's HUD, banners), under the name of their root object.
		foreach (var root in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>()
			.Where(t => !string.IsNullOrEmpty(t.text) && t.GetComponentInParent<View>() == null)
			.GroupBy(t => Root(t.transform).name))
		{
			Console.WriteLine("[" + Clean(root.Key) + "]");
			foreach (tk2dTextMesh text in root)
				Console.WriteLine("  " + Clean(text.name) + ": " + text.text);
		}
		Console.WriteLine("--------------");
	}
}
