using System;
using System.Collections.Generic;
using System.IO;
using Async;
using UnityEngine;
using Xunit;
using Status = BundleManager.BundlesStatus;

// Job 8: BundleManager fetches the dictionary and the bundles from the address in BUNDLE_SERVER_PATH (here a
// file:// folder the test writes) into persistentDataPath.
public class BundleTests : IDisposable
{
	static readonly string[] Settings = { "UNITY_RESOURCES_PATH", "UNITY_PERSISTENT_DATA_PATH", "BUNDLE_SERVER_PATH" };
	readonly Dictionary<string, string> _saved = new Dictionary<string, string>();
	readonly string _root = Path.Combine(Path.GetTempPath(), "bundle-test-" + Guid.NewGuid().ToString("N"));
	readonly List<Status> _statuses = new List<Status>();

	public BundleTests()
	{
		EngineHost.Reset();
		foreach (string name in Settings)
			_saved[name] = Environment.GetEnvironmentVariable(name);
		Directory.CreateDirectory(Path.Combine(_root, "server"));
		Directory.CreateDirectory(Path.Combine(_root, "res"));
		File.WriteAllText(Path.Combine(_root, "res", "BundleManager.json"), @"{""components"": [{""type"": ""BundleManager"",
			""MasterBundleList"": [""World2""], ""SubBundleList"": [{""Value"": [""World2Map""]}],
			""DictionaryName"": ""dictionary.txt"", ""BundleExtention"": "".unity3d"",
			""CustomBundleData"": [{""MasterBundleName"": ""World2"", ""LastLevel"": 40}],
			""CustomGameSetting"": {""LastLevelWithoutBundle"": 20},
			""TextureHashIndex"": [" + "World2Mat".GetHashCode() + @"],
			""TextureKeyList"": [{""Value"": [{""TextureName"": ""World2Map"", ""VariableTag"": ""_MainTex""}]}]}]}");
		File.WriteAllText(Path.Combine(_root, "server", "dictionary.txt"), "world2|24\n-\nWorld2Map|0\n-\n");
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(_root, "res"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(_root, "device"));
		Environment.SetEnvironmentVariable("BUNDLE_SERVER_PATH", new Uri(Path.Combine(_root, "server")).AbsoluteUri);
		BundleManager.SetStatus(Status.Initing);
		BundleManager.OnBundleManagerStatusChange += OnStatus;
	}

	public void Dispose()
	{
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
		for (int i = 0; i < 100 && !_statuses.Contains(Status.FinishedUpdating); i++)
			EngineHost.Frame(1f / 30f);
	}

	[Fact]
	public void DownloadsTheBundlesOfTheProgression()
	{
		File.WriteAllText(Path.Combine(_root, "server", "world2.unity3d"), @"{""World2Map"": ""world2.png""}");
		var material = new Material((Shader)null) { name = "World2Mat" };

		RunUntilUpdated();
		BundleManager.UpdateAllLoadedMaterial();

		Assert.Equal(new[] { Status.ValidatingDatabase, Status.NeedDownloading, Status.FinishedDownloading, Status.FinishedUpdating }, _statuses);
		Assert.True(BundleManager.IsMasterBundleDownloaded("World2"));
		Assert.True(File.Exists(Path.Combine(_root, "device", "Bundlr", "bundles", "world2.unity3d")));
		int lastLevel;
		Assert.Equal(40, BundleData.GetMaxLevelFromDownloadedBundle(out lastLevel));
		Assert.Equal("World2Map", material.GetTexture("_MainTex").name);
	}

	[Fact]
	public void AMissingBundleIsReportedAndNotMarkedDownloaded()
	{
		RunUntilUpdated();

		Assert.Equal(new[] { Status.ValidatingDatabase, Status.NeedDownloading, Status.ErrorDownloadingBundle, Status.FinishedDownloading, Status.FinishedUpdating }, _statuses);
		Assert.False(BundleManager.IsMasterBundleDownloaded("World2"));
		int lastLevel;
		Assert.Equal(20, BundleData.GetMaxLevelFromDownloadedBundle(out lastLevel));
	}

	[Fact]
	public void AServerWithNoDictionaryFailsToContactTheCdn()
	{
		Environment.SetEnvironmentVariable("BUNDLE_SERVER_PATH", new Uri(Path.Combine(_root, "nowhere")).AbsoluteUri);

		RunUntilUpdated();

		Assert.Equal(new[] { Status.ValidatingDatabase, Status.FailedToContactCDN, Status.FinishedUpdating }, _statuses);
		Assert.False(BundleManager.IsMasterBundleDownloaded("World2"));
	}

	[Fact]
	public void ChainedFuturesRunWhenThePromiseResolves()
	{
		var first = new Promise<int>();
		var second = new Promise<string>();
		string result = null;
		first.Future.Then<string>(i => { Assert.Equal(7, i); return second.Future; }).Then(s => result = s);

		first.Resolve(7);
		Assert.Null(result);
		second.Resolve("seven");

		Assert.Equal("seven", result);
	}
}
