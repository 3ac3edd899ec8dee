using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Bundlr.DefaultProviders
{
	/// <summary>
	/// Keeps the bundles downloaded from the server, the dictionary and the list of downloaded master
	/// bundles in a folder under Application.persistentDataPath.
	/// </summary>
	public class FileBundleProvider : BundleProvider
	{
		/// <summary>
		/// Outcome of one UpdateFile.
		/// </summary>
		public class DownloadRequest
		{
			public bool Failed;
		}

		private const string DictionaryFile = "dictionary.txt";
		private const string MasterBundleFile = "masterbundles.txt";

		private readonly string _serverPath;
		private readonly string _extension;
		private readonly string _folder;

		public FileBundleProvider(string serverPath, string extension)
		{
			_serverPath = serverPath;
			_extension = extension ?? string.Empty;
			_folder = Path.Combine(Application.persistentDataPath, "Bundlr");
			Directory.CreateDirectory(Path.Combine(_folder, "bundles"));
		}

		private string BundlePath(string bundleName)
		{
			return Path.Combine(Path.Combine(_folder, "bundles"), bundleName + _extension);
		}

		/// <summary>
		/// Downloads serverPath/bundleName+extension into the bundle folder; sets request.Failed on an error.
		/// </summary>
		public IEnumerator UpdateFile(string bundleName, DownloadRequest request)
		{
			WWW www = new WWW(_serverPath + "/" + bundleName + _extension);
			yield return www;
			if (www.error != null)
			{
				Debug.LogWarning("Bundle " + bundleName + " not downloaded: " + www.error);
				request.Failed = true;
				yield break;
			}
			File.WriteAllBytes(BundlePath(bundleName), www.bytes);
		}

		public void DeleteFiles(string[] bundleNames)
		{
			foreach (var bundleName in bundleNames)
				File.Delete(BundlePath(bundleName));
		}

		/// <summary>
		/// Names of the bundles on the device.
		/// </summary>
		public string[] GetDownloadedFiles()
		{
			var names = new List<string>();
			foreach (var file in Directory.GetFiles(Path.Combine(_folder, "bundles"), "*" + _extension))
			{
				string name = Path.GetFileName(file);
				names.Add(name.Substring(0, name.Length - _extension.Length));
			}
			return names.ToArray();
		}

		public override AssetBundle GetBundleSync(string bundleName)
		{
			string path = BundlePath(bundleName);
			return File.Exists(path) ? AssetBundle.CreateFromFile(path) : null;
		}

		/// <summary>
		/// The dictionary saved on the device, or null.
		/// </summary>
		public string GetDictionnary()
		{
			string path = Path.Combine(_folder, DictionaryFile);
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		public void UpdateDictionnary(string content)
		{
			File.WriteAllText(Path.Combine(_folder, DictionaryFile), content);
		}

		/// <summary>
		/// The master bundles whose files are all on the device, or null.
		/// </summary>
		public string[] GetDownloadedMasterBundle()
		{
			string path = Path.Combine(_folder, MasterBundleFile);
			if (!File.Exists(path)) return null;
			var names = new List<string>();
			foreach (var line in File.ReadAllLines(path))
				if (line.Length > 0) names.Add(line);
			return names.Count == 0 ? null : names.ToArray();
		}

		public void SetDownloadedMasterBundle(string[] masterBundles)
		{
			string path = Path.Combine(_folder, MasterBundleFile);
			if (masterBundles == null) File.Delete(path);
			else File.WriteAllLines(path, masterBundles);
		}
	}
}
