using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Starts the game for a job's test as a new process would: the engine reset, the game's static state
/// back to its start values, the device's saved data in a new empty folder, then the first scene placed
/// through the start's own Scenes table.
/// </summary>
public static class AppStart
{
	/// <summary>The device folder (Application.persistentDataPath) of the current run.</summary>
	public static string DataFolder { get; private set; }

	/// <summary>A new process with nothing saved on the device, no scene placed yet.</summary>
	public static void Fresh()
	{
		DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataFolder);
		Restart();
	}

	/// <summary>The app started again on the same device: only what was saved survives.</summary>
	public static void Restart()
	{
		EngineHost.Reset();
		ResetStatics();
	}

	/// <summary>Starts the app on a new device and runs frames until the main menu shows.</summary>
	public static void ToMainMenu()
	{
		Fresh();
		Scenes.Start();
		RunUntil(() => CurrentViewName() == "MainMenu", 30f);
	}

	/// <summary>Runs frames at 30 a second until the condition holds or the time runs out; false if it ran out.</summary>
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0; t < seconds; t += 1f / 30f)
		{
			if (condition())
				return true;
			EngineHost.Frame(1f / 30f);
		}
		return condition();
	}

	/// <summary>The device already holds the WheelOfSmek bundle (levels 4 to 14 and the wheel).</summary>
	public static void WheelOfSmekBundleOnDevice()
	{
		File.WriteAllText(Path.Combine(DataFolder, "Bundlr", "masterbundles.txt"), "WheelOfSmek\n");
	}

	/// <summary>The name of the view on top, or null.</summary>
	public static string CurrentViewName()
	{
		ViewManager manager = UnityEngine.Object.FindObjectOfType<ViewManager>();
		return manager != null && manager.CurrentView != null ? manager.CurrentView.Name : null;
	}

	// The static fields of the game and of the plug-in stand-ins (not the engine's: EngineHost.Reset does those)
	// as a new process has them: read once, after every static constructor ran.
	static readonly Dictionary<FieldInfo, object> s_StartValues = ReadStartValues(typeof(GameInitializer).Assembly, typeof(InAppPurchasesManager).Assembly);

	static Dictionary<FieldInfo, object> ReadStartValues(params Assembly[] assemblies)
	{
		Dictionary<FieldInfo, object> values = new Dictionary<FieldInfo, object>();
		foreach (Type type in assemblies.SelectMany(a => a.GetTypes()))
		{
			if (type.ContainsGenericParameters || type.Namespace == "UnityEngine")
				continue;
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsLiteral && !field.IsInitOnly)
					values[field] = field.GetValue(null);
			}
		}
		return values;
	}

	// Static fields go back to their start values, as in a new process.
	static void ResetStatics()
	{
		foreach (KeyValuePair<FieldInfo, object> start in s_StartValues)
			start.Key.SetValue(null, start.Value);
	}
}
