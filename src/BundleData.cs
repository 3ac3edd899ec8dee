using System;
using System.Collections.Generic;

/// <summary>
/// The game's own bundle settings (kept on the BundleManager prefab) and the rules built on them:
/// which master bundles the player's progression calls for, and how far the map goes with the
/// master bundles on the device.
/// </summary>
public static class BundleData
{
	/// <summary>
	/// A texture of a sub bundle and the material property it goes into.
	/// </summary>
	[Serializable]
	public class MaterialTextureList
	{
		public string TextureName;
		public string VariableTag;
	}

	/// <summary>
	/// One master bundle: the last level it brings, and the level to complete before it is fetched
	/// on its own (0: at once).
	/// </summary>
	[Serializable]
	public class CustomSingleBundleData
	{
		public string MasterBundleName;
		public int LastLevel;
		public int DownloadAfterLevel;
	}

	[Serializable]
	public class CustomBundleManagerSetting
	{
		/// <summary>
		/// Levels shipped in the build, playable with no bundle.
		/// </summary>
		public int LastLevelWithoutBundle;
	}

	/// <summary>
	/// The master bundles to fetch for the player's progression.
	/// </summary>
	public static string[] BundleToGetFromProgression()
	{
		var manager = BundleManager.GetInstance_FriendOnly();
		if (manager == null || manager.CustomBundleData == null) return null;
		var list = new List<string>();
		foreach (var bundle in manager.CustomBundleData)
		{
			if (bundle.DownloadAfterLevel <= 0 || HomePlayerProfile.Progression.GetLevelIsCompleted("Level " + bundle.DownloadAfterLevel, false))
				list.Add(bundle.MasterBundleName);
		}
		return list.ToArray();
	}

	/// <summary>
	/// The last level the map may show: the build's levels, then those of each master bundle in
	/// order while it is on the device. internalIndex gets the same level number. With no
	/// BundleManager nothing is capped (9999).
	/// </summary>
	public static int GetMaxLevelFromDownloadedBundle(out int internalIndex)
	{
		internalIndex = 9999;
		var manager = BundleManager.GetInstance_FriendOnly();
		if (manager == null || manager.CustomGameSetting == null) return internalIndex;
		internalIndex = manager.CustomGameSetting.LastLevelWithoutBundle;
		if (manager.CustomBundleData != null)
		{
			foreach (var bundle in manager.CustomBundleData)
			{
				if (!BundleManager.IsMasterBundleDownloaded(bundle.MasterBundleName)) break;
				internalIndex = Math.Max(internalIndex, bundle.LastLevel);
			}
		}
		return internalIndex;
	}
}
