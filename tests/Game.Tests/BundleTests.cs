/*
 * Checks BundleManager's start-up update against a local folder that plays the server. The
 * constructor points the persistent data path and BUNDLE_SERVER_PATH at a fresh temporary folder,
 * writes the server's Dictionary.json there, and subscribes OnStatus so every status change lands
 * in _statuses in order. Each test then calls RunUntilUpdated and compares the whole status
 * sequence. Dispose unsubscribes, resets the engine, restores both variables and deletes the
 * folder. The last test checks Promise/Future chaining on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Async;
using UnityEngine;
using Xunit;
using Status = BundleManager.BundlesStatus;

// BundleManager, set up by the project's Resources/BundleManager.json, fetches the dictionary and the
// bundles from the address in BUNDLE_SERVER_PATH (here a file:// folder the test writes) into persistentDataPath.
public class BundleTests : IDisposable
{
	/// <summary>
	/// Dispose restores the previous values of both variables saved in _saved, so later tests see
	/// the process's own settings.
	/// </summary>
	static readonly string[] Settings = { "UNITY_PERSISTENT_DATA_PATH", "BUNDLE_SERVER_PATH" };
	readonly Dictionary<string, string> _saved = new Dictionary<string, string>();
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets its own server and device folders.
	/// </summary>
	readonly string _root = Path.Combine(Path.GetTempPath(), "bundle-test-" + Guid.NewGuid().ToString("N"));
	readonly List<Status> _statuses = new List<Status>();

	// A guest who has completed level 3, after which the level 4 bundle is fetched.
	public BundleTests()
	{
		EngineHost.Reset();
		foreach (string name in Settings)
			_saved[name] = Environment.GetEnvironmentVariable(name);
		Directory.CreateDirectory(Path.Combine(_root, "server"));
		File.WriteAllText(Path.Combine(_root, "server", "Dictionary.json"), "wheelofsmek|30\n-\nWheelOfSmekTextures|0\n-\n");
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(_root, "device"));
		Environment.SetEnvironmentVariable("BUNDLE_SERVER_PATH", new Uri(Path.Combine(_root, "server")).AbsoluteUri);
		new GameObject("PlayerProfile").AddComponent<HomePlayerProfile>();
		HomePlayerProfile.Progression.SetLevelIsCompleted("Level 3", true);
		// Set before subscribing, so Initing is never recorded and each sequence starts at
		// ValidatingDatabase.
		BundleManager.SetStatus(Status.Initing);
		BundleManager.OnBundleManagerStatusChange += OnStatus;
	}

	public void Dispose()
	{
		// The event is static: without this, a finished test's handler would keep collecting the
		// next test's statuses.
		BundleManager.OnBundleManagerStatusChange -= OnStatus;
		EngineHost.Reset();
		foreach (var setting in _saved)
			Environment.SetEnvironmentVariable(setting.Key, setting.Value);
		Directory.Delete(_root, true);
	}

	void OnStatus(Status newStatus, Status oldStatus)
	{
		_statuses.Add(newStatus);
	}

	void RunUntilUpdated()
	{
		BundleManager.InitInstance();
		// Capped at 100 frames (about 3.3 s at 1/30 s). If FinishedUpdating never comes, the loop
		// simply ends and the sequence assertion reports it.
		for (int i = 0; i < 100 && !_statuses.Contains(Status.FinishedUpdating); i++)
			EngineHost.Frame(1f / 30f);
	}

	[Fact]
	public void DownloadsTheBundlesOfTheProgression()
	{
		File.WriteAllText(Path.Combine(_root, "server", "wheelofsmek.unity3d"), @"{""WheelOfSmekTextures"": ""level4.png""}");
		Level level4 = Resources.Load<Level>("Levels/Level4");
		// Loaded before the update, so the texture check proves that UpdateAllLoadedMaterial
		// changes a material that is already loaded.
		Material material = Resources.Load<GameObject>(level4.ObstaclePacks[0].Path).GetComponentInChildren<MeshRenderer>().sharedMaterial;

		RunUntilUpdated();
		BundleManager.UpdateAllLoadedMaterial();

		Assert.Equal(new[] { Status.ValidatingDatabase, Status.NeedDownloading, Status.FinishedDownloading, Status.FinishedUpdating }, _statuses);
		Assert.True(BundleManager.IsMasterBundleDownloaded("WheelOfSmek"));
		Assert.True(File.Exists(Path.Combine(_root, "device", "Bundlr", "bundles", "wheelofsmek.unity3d")));
		int lastLevel;
		// With the bundle on the device the maximum level rises from the completed level 3 to 14;
		// without it, as below, it stays 3.
		Assert.Equal(14, BundleData.GetMaxLevelFromDownloadedBundle(out lastLevel));
		Assert.Equal("WheelOfSmekTextures", material.GetTexture("_MainTex").name);

		// The next start can't reach the server: the bundle on the device still textures the levels.
		EngineHost.Reset();
		// The second start sees a server folder that does not exist, so only the bundle saved by
		// the first start can texture the level.
		Environment.SetEnvironmentVariable("BUNDLE_SERVER_PATH", new Uri(Path.Combine(_root, "nowhere")).AbsoluteUri);
		new GameObject("PlayerProfile").AddComponent<HomePlayerProfile>();
		material = Resources.Load<GameObject>(level4.ObstaclePacks[0].Path).GetComponentInChildren<MeshRenderer>().sharedMaterial;
		BundleManager.SetStatus(Status.Initing);
		// Cleared after SetStatus, whose Initing the still-subscribed handler has just recorded.
		_statuses.Clear();
		RunUntilUpdated();
		BundleManager.UpdateAllLoadedMaterial();

		Assert.Equal(new[] { Status.ValidatingDatabase, Status.FailedToContactCDN, Status.FinishedUpdating }, _statuses);
		Assert.Equal("WheelOfSmekTextures", material.GetTexture("_MainTex").name);
	}

	[Fact]
	public void AMissingBundleIsReportedAndNotMarkedDownloaded()
	{
		RunUntilUpdated();

		// A failed bundle still ends with FinishedDownloading, but is not marked downloaded.
		Assert.Equal(new[] { Status.ValidatingDatabase, Status.NeedDownloading, Status.ErrorDownloadingBundle, Status.FinishedDownloading, Status.FinishedUpdating }, _statuses);
		Assert.False(BundleManager.IsMasterBundleDownloaded("WheelOfSmek"));
		int lastLevel;
		Assert.Equal(3, BundleData.GetMaxLevelFromDownloadedBundle(out lastLevel));
	}

	[Fact]
	public void AServerWithNoDictionaryFailsToContactTheCdn()
	{
		Environment.SetEnvironmentVariable("BUNDLE_SERVER_PATH", new Uri(Path.Combine(_root, "nowhere")).AbsoluteUri);

		RunUntilUpdated();

		Assert.Equal(new[] { Status.ValidatingDatabase, Status.FailedToContactCDN, Status.FinishedUpdating }, _statuses);
		Assert.False(BundleManager.IsMasterBundleDownloaded("WheelOfSmek"));
	}

	[Fact]
	public void ChainedFuturesRunWhenThePromiseResolves()
	{
		var first = new Promise<int>();
		var second = new Promise<string>();
		string result = null;
		first.Future.Then<string>(i => { Assert.Equal(7, i); return second.Future; }).Then(s => result = s);

		first.Resolve(7);
		// The chain waits for the second future as well: resolving the first only runs the lambda
		// that returns it.
		Assert.Null(result);
		second.Resolve("seven");

		Assert.Equal("seven", result);
	}
}
