using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Bundlr;
using Bundlr.Dictionary;
using Bundlr.DefaultProviders;

	/// <summary>
	/// Allow to add a texture to a specific field in a certain material
	/// </summary>
public class BundleManager : MonoBehaviour {
	#region attributes

	public List<int> TextureHashIndex; //to know what texture is attached to the current material
	public List<string> TextureMaterialNames; //the material of each TextureKeyList entry, hashed into TextureHashIndex at Awake

	/// <summary>
	/// Entry i matches the material hash at TextureHashIndex[i].
	/// </summary>
	public aMatTexture[] TextureKeyList; //map the string key to the real resources
		[System.Serializable]
	public class aMatTexture{
		public BundleData.MaterialTextureList[] Value;
	}


	public List<string> MasterBundleList;
	/// <summary>
	/// Entry i lists the sub bundles of MasterBundleList[i]; both lists must stay aligned.
	/// </summary>
	public aString[] SubBundleList;
		//so we have to crate a structure to contain the reel list
	[System.Serializable]
	public class aString
	{
		public string[] Value;
	}

	/// <summary>
	/// Store the data of all bundles per platform, so we can build the currently called bundle
	/// </summary>
	public BundleData.CustomSingleBundleData[] CustomBundleData;
	public string BundleExtention; //should start with a "."

	public string DictionaryName;
	public string BundleServerPath = Environment.GetEnvironmentVariable("BUNDLE_SERVER_PATH"); // server path, from the setting BUNDLE_SERVER_PATH: a file:// folder or a loopback http:// address on this machine

	//for debug
	public string DEBUG_LocalServerPath;
	public string DEBUG_DownloadedBundlePath;
	#endregion

	#region CUSTOM
		/// <summary>
		/// Bundle parameters specified only in this game
		/// </summary>
	public BundleData.CustomBundleManagerSetting CustomGameSetting;

	#endregion

	#region local attributes

		// bundle updated event
	public delegate void MaterialUpdateCompletion();

		// Bundlr.BundlrDictionary of the resource bundle we will deal with
	private BundlrDictionary _dictionnaryCurrent;
		/// <summary>
		/// List of currently downloaded texture, used to avoid duplicates
		/// </summary>
	private Dictionary<int, List<BundleData.MaterialTextureList>>
			MaterialUpdateDatabaseCurrentlyLoaded = new Dictionary<int, List<BundleData.MaterialTextureList>>();

	private Dictionary<string, string> _textureToBundle = new Dictionary<string, string>();
	private Dictionary<string, AssetBundle> _textureToAssetBundle = new Dictionary<string, AssetBundle>();

	#endregion

	#region preload
		/// <summary>
		/// Specific bundle manager reachable in all scene. Data will be updated once and stay until destroy
		/// </summary>
	public static string FileName = "BundleManager";		public static string FilePath = "Assets/Resources/";

	/// <summary>
	/// The status is static and shared by all instances, and it starts as Initing before any
	/// instance exists.
	/// </summary>
	private static BundlesStatus _managerStatus = BundlesStatus.Initing;

	public enum BundlesStatus
	{
		None = 0,
		NoBundle = 1,
		Offline = 2, //if no connection or directory not found
		Initing = 3, //if downloading files
		ValidatingDatabase = 4, //if downloading file dictionnary from server, but also if file dictionnary from device local cache
		NeedDownloading = 5, //user specific bundle need updating
		FinishedDownloading = 6,
		FinishedUpdating = 7, //if bundle inited and no files to download

			//errors:
		FailedToContactCDN = 30,
		ErrorDownloadingBundle = 31,
		DownloadingSkipped = 32,
	};
	/// <summary>
	/// thanks to this, you we will know what is the current bundledata status of the game
	/// </summary>
	public static BundlesStatus GetStatus()
	{
		var mainInstance = GetInstance_FriendOnly();
		if(mainInstance == null) return BundlesStatus.NoBundle;
		
		// Offline is reported from current reachability, whatever status is stored, so it can hide
		// a stored FinishedUpdating.
		if(!HavePotentialConnection()) return BundlesStatus.Offline;
		return _managerStatus;
	}

	public static event OnStatusChange OnBundleManagerStatusChange;
	public delegate void OnStatusChange(BundlesStatus newStatus, BundlesStatus oldStatus);
	public static event OnProgressChange OnBundleManagerProgress;
	public delegate void OnProgressChange(int currentFile, int MaxNumberFile, long TotalSizeDownloaded, long totalSizeToDownload);
		

		/// <summary>
		/// Force the instance to init itself
		/// </summary>
	public static void InitInstance()
	{
		GetInstance_FriendOnly();
	}

		/// <summary>
		/// Fill all material with bundle resource. Work one material at once
		/// </summary>
		/// <param name="onCompletionCallback">On completion callback.</param>
	public static void UpdateAllLoadedMaterial(MaterialUpdateCompletion onCompletionCallback = null)
	{
		var mainInstance = GetInstance_FriendOnly();
		if(mainInstance == null) return;
		
		// Calls that come in while the instance is locked are dropped without queueing, and their
		// callback is never invoked.
		if(!mainInstance._lock)
		{
			mainInstance._Lock(true, onCompletionCallback);
			mainInstance._UpdateAllLoadedMaterial_Priv();
		}
	}
	private void _UpdateAllLoadedMaterial_Priv()
	{
		if(MaterialUpdateDatabaseCurrentlyLoaded == null || MaterialUpdateDatabaseCurrentlyLoaded.Count == 0) //if i don't have anything to update, cancel
		{
			_Lock(false, null);
			return;
		}
		var materialToUpdate = Resources.FindObjectsOfTypeAll<Material>();
		if(materialToUpdate != null)
		{
			var tempTextureList = new Dictionary<string, Texture>(); //to avoid loading the same texture 10 times

			var fileAlreadyLoaded = new List<string>(); //don't need this, use textureToBundle
			for(int i = 0; i < materialToUpdate.Length; i++)
			{
				var targetMat = materialToUpdate[i];
				if(string.IsNullOrEmpty(targetMat.name)) continue; //in case the current material is null.
				// Materials are matched by the hash of their name, so every material with the same
				// name gets the same textures, and TextureHashIndex must be built with the same
				// string hash on the same runtime.
				var targetHash = targetMat.name.GetHashCode();
				if(!MaterialUpdateDatabaseCurrentlyLoaded.ContainsKey(targetHash)) continue; //if there is no modification to apply
				var materialTextureIndices = MaterialUpdateDatabaseCurrentlyLoaded[targetHash]; //get back the list of modification to do.
				if(materialTextureIndices == null || materialTextureIndices.Count == 0) continue;
				for(int j = 0; j < materialTextureIndices.Count; j++) //all modification for the current material
				{
					AssetBundle assetBundle = null;
					Texture currentTexture = null;
					var textureNameCopy = materialTextureIndices[j].TextureName;
					if(string.IsNullOrEmpty(textureNameCopy)) continue; //if no texture name, cancel

					// Cached textures are reused across materials within this one pass only; the
					// cache is dropped when the method returns, while the loaded asset bundles
					// stay in _textureToAssetBundle.
					if(tempTextureList.ContainsKey(textureNameCopy))
					{
						targetMat.SetTexture(materialTextureIndices[j].VariableTag, tempTextureList[textureNameCopy]);
					}
					else
					{
						if(!_textureToBundle.ContainsKey(textureNameCopy)) continue;
						if(_textureToAssetBundle.ContainsKey(textureNameCopy)) //if alreay loaded, get the loaded file
							assetBundle = _textureToAssetBundle[textureNameCopy];
						else //else get from date
						{
							// A bundle that fails to load is not recorded, so each later texture
							// from that bundle retries the synchronous load.
							assetBundle = _localDeviceProvider.GetBundleSync(_textureToBundle[textureNameCopy]); //bundle needed to load the texture
							if(assetBundle != null)
							{
								_textureToAssetBundle.Add(textureNameCopy, assetBundle);
							}
						}
						if(assetBundle != null) //if mandatory bundle is loaded correctly
						{

							currentTexture = assetBundle.Load(textureNameCopy, typeof(Texture)) as Texture; //get the texture
						}
						if(currentTexture)
						{
							tempTextureList.Add(textureNameCopy, currentTexture); //memory hoarding of texture in order to avoid duplicates
							targetMat.SetTexture(materialTextureIndices[j].VariableTag, currentTexture); //add the texture.
						}
					}
				}
			}
		}
		_Lock(false, null);
	}

	/// <summary>
	/// Download and intall the given bundle name
	/// </summary>
	/// <param name="bundleName">Bundle name.</param>
	/// <param name="onCompletionCallback">On completion callback.</param>
	public static void DownloadBundle(string bundleName, MaterialUpdateCompletion onCompletionCallback = null)
	{
		var mainInstance = GetInstance_FriendOnly();
		if(mainInstance == null) return;
		
		if(!mainInstance._lock)
		{
			mainInstance._Lock(true, onCompletionCallback);
			mainInstance.StartCoroutine(mainInstance._DownloadBundle_Priv(bundleName));
		}
	}
	public delegate void ReturnTexture(Texture newTexture);

	/// <summary>
	/// Request a texture from the current Cache, instantaneous, a delegate will be called when instantiation is complete (can be null)
	/// </summary>
	/// <param name="textureName">Texture name.</param>
	/// <param name="textureCallback">Texture callback.</param>
	public static void RequestTextureAsync(string textureName, ReturnTexture textureCallback)
	{
		if(textureCallback == null || string.IsNullOrEmpty(textureName)) return;
		// Textures in the Resources folder take precedence over bundle content with the same name.
		var res = Resources.Load<Texture>(textureName);
		if(res != null)
		{
			textureCallback(res);
			return;
		}
		var mainInstance = GetInstance_FriendOnly();
		if(mainInstance != null)
		{
			mainInstance.RequestTexture_Priv(textureName, textureCallback);
		}
		else
			textureCallback(null);
	}

	/// <summary>
	/// Look for the sub bundle holding the texture, load it from its bundle and give it back (null if not found)
	/// </summary>
	/// <param name="textureName">Texture name.</param>
	/// <param name="textureCallback">Texture callback.</param>
	private void RequestTexture_Priv(string textureName, ReturnTexture textureCallback)
	{
		if(textureCallback == null || string.IsNullOrEmpty(textureName)) return;
		string resourceName = textureName;
		Texture foundTexture = null;
		if(SubBundleList != null && SubBundleList.Length > 0)
		{
			bool found = false;
			for(int i = 0; i < SubBundleList.Length && !found; i++)
			{
				var subBundles = SubBundleList[i].Value;
				if(subBundles == null || subBundles.Length == 0) continue;
				for(int j = 0; j < subBundles.Length; j++)
				{
					// The match uses Contains, so a short name also matches any longer sub bundle
					// name that includes it; the first hit in list order wins.
					if(!string.IsNullOrEmpty(subBundles[j]) && subBundles[j].Contains(textureName))
					{
						resourceName = subBundles[j];
						found = true;
						break;
					}
				}
			}
		}
		AssetBundle assetBundle = null;
		if(_textureToAssetBundle.ContainsKey(resourceName)) //if alreay loaded, get the loaded file
			assetBundle = _textureToAssetBundle[resourceName];
		else if(_textureToBundle.ContainsKey(resourceName))
		{
			assetBundle = _localDeviceProvider.GetBundleSync(_textureToBundle[resourceName]); //bundle needed to load the texture
			if(assetBundle != null)
				_textureToAssetBundle.Add(resourceName, assetBundle);
		}
		if(assetBundle != null)
			foundTexture = assetBundle.Load(resourceName, typeof(Texture)) as Texture;
		// The callback always runs exactly once here, with null when the texture is not found, so
		// callers must handle null.
		textureCallback(foundTexture);
	}

		/// <summary>
		/// Allow to toggle manual bundle initialisation, so we can switch server
		/// </summary>
	public static void ForceInit()
	{
		var mainInstance = GetInstance_FriendOnly();
		if(mainInstance == null) return;
		
		if(!mainInstance._lock)
		{
			BundleManager.SetStatus(BundlesStatus.Initing);
			// The manual flag is never cleared in the code shown, so IsManualForceInit stays true
			// after the first forced init.
			_privateInstance._manualInit = true; //will skip the bundle download to only force a "new dictionnary" download
			_privateInstance.StartCoroutine(_privateInstance._Init());
		}
	}

		/// <summary>
		/// Return true if the bundles are in a manual init, which mean that we are looking for a custom server
		/// </summary>
		/// <returns>true if is manually inited, false otherwise</returns>
	public static bool IsManualForceInit() //true if init manually because it have the right to exist on the device (avoid duing anything "default" such as init from serv instead of local)
	{
		var mainInstance = GetInstance_FriendOnly();
		if(mainInstance == null || mainInstance._localDeviceProvider == null) return false;
		return mainInstance._manualInit;
	}

		/// <summary>
		/// Return true if the master bundle is already downloaded
		/// </summary>
		/// <returns><c>true</c> if downloaded; otherwise, <c>false</c>.</returns>
		/// <param name="masterBundleName">Master bundle name.</param>
	public static bool IsMasterBundleDownloaded(string masterBundleName)
	{
		if(string.IsNullOrEmpty(masterBundleName)) return true;
		var mainInstance = GetInstance_FriendOnly();
		if(mainInstance == null || mainInstance._localDeviceProvider == null) return true;
		
		string[] BundleList = mainInstance._localDeviceProvider.GetDownloadedMasterBundle ();
		if (BundleList != null) {
			for(int i = 0; i < BundleList.Length; i++)
			{
				if(BundleList[i] == masterBundleName)
					return true;
			}
		}
		return false;
	}
	#endregion
	
	#region Instance
	private static BundleManager _privateInstance;

	/// <summary>
	/// Used by any get/set in the global class to 'lock' the ability to do commands while loading.
	/// </summary>
	private bool _lock;
	private bool _manualInit;
		//Completion callback, will be triggered localy on the current instance if the bundle manager is destroyed
	private MaterialUpdateCompletion _callback; 
	
	/// <summary>
	/// This class is instantiated from Resources folder and then destroyed when game end (no effect, if it haven't already finished, it will turn off then)
	/// </summary>
	public static BundleManager GetInstance_FriendOnly()
	{
		// The first call of any public static method creates the instance from the prefab and
		// starts _Init, so even GetStatus can start network work.
		if(_privateInstance == null)
		{
			var tempGo = Resources.Load<GameObject>(FileName);
			if(tempGo == null)
			{
				Debug.LogWarning("No BundleData Database in the ressources folder. File: Assets/Resources/"+FileName+" Not found");
				return null;
			}
			tempGo = Instantiate(tempGo) as GameObject;
			if(tempGo == null) return null;
			DontDestroyOnLoad(tempGo);
			_privateInstance = tempGo.GetComponent<BundleManager>();
			//initiate the node manager
			if(_privateInstance != null) 
			{
				SetStatus(BundlesStatus.Initing);
				_privateInstance.StartCoroutine(_privateInstance._Init());
			}
		}
		return _privateInstance;
	}

		/// <summary>
		/// only return if there is a potential internet connection (do not mean he is still connected)
		/// </summary>
	private static bool HavePotentialConnection()
	{
		bool returnResult = false;
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			returnResult = true;
		}
		return returnResult;
	}
	#endregion

	#region private function

	public static void SetStatus(BundlesStatus newStatus)
	{
		var oldStatus = _managerStatus;
		if(oldStatus != newStatus)
		{
			_managerStatus = newStatus;

			if(OnBundleManagerStatusChange != null)
				OnBundleManagerStatusChange(newStatus, oldStatus);
		}
	}

		/// <summary>
		/// ONLY FOR DEBUG, shit in production, get the mater bundle list possible to download
		/// </summary>
		/// <returns>The all potential master bundle list.</returns>
	public static string[] DEBUG_GetAllPotentialMasterBundleList()
	{
		if(_privateInstance != null && _privateInstance.MasterBundleList != null && _privateInstance.MasterBundleList.Count > 0)
			return _privateInstance.MasterBundleList.ToArray();
		return null;
	}

		/// <summary>
		/// ONLY FOR DEBUG, shit in production, get the mater bundle list already downloaded
		/// </summary>
		/// <returns>The all downloaded master bundle list.</returns>
	public static string[] DEBUG_GetAllDownloadedMasterBundleList()
	{
		if(_privateInstance != null && _privateInstance._localDeviceProvider != null)
			return _privateInstance._localDeviceProvider.GetDownloadedMasterBundle();
		return null;
	}

		/// <summary>
		/// Force a bundle update from the newest dictionnary we have, will return null if nothing new is found
		/// </summary>
		/// <param name="ExtraBundleToDownload">the list of extra bundle you want to add on top of the ones user currently have, bundle destined to DLC</param>
	private static void ForceBundleUpdate(string[] ExtraBundleToDownload = null, string customDictionnary = null)
	{
		var mainInstance = GetInstance_FriendOnly();
		if(mainInstance == null || mainInstance._localDeviceProvider == null) return;
		string[] BundleList = BundleData.BundleToGetFromProgression();
		if(ExtraBundleToDownload != null && ExtraBundleToDownload.Length > 0)
		{
			if(BundleList == null || BundleList.Length == 0)
			{
				BundleList = ExtraBundleToDownload;
			}
			else
			{
				var newList = new List<string>(ExtraBundleToDownload);
				for(int i = 0; i < BundleList.Length; i++) //add one by one to avoid duplicates
				{
					if(!newList.Contains(BundleList[i]))
						newList.Add(BundleList[i]);
				}
				BundleList = newList.ToArray();
			}
		}
		mainInstance.StartCoroutine(mainInstance._ForceUpdateDictionnary((customDictionnary == null) ? (mainInstance._localDeviceProvider.GetDictionnary()) : customDictionnary, BundleList));
	}

		/// <summary>
		/// Loop throught all single bundle in the dictionary dependance to add all needed data
		/// </summary>
		/// <param name="BundleLoaded">the array of loaded bundle we will check recusively to get the list of needed bundle</param>
	private void SetBundleLoaded_Priv(string[] BundleLoaded)
	{
		//Map new as the new reference
		if(MaterialUpdateDatabaseCurrentlyLoaded == null)
			MaterialUpdateDatabaseCurrentlyLoaded = new Dictionary<int, List<BundleData.MaterialTextureList>>();
		// The lock is released here on every path, including the early returns below, so status
		// listeners can start new commands as soon as the FinishedUpdating status is raised.
		_lock = false;
		MaterialUpdateDatabaseCurrentlyLoaded.Clear();

		//start iterating to find new files
		if(TextureHashIndex == null || TextureHashIndex.Count == 0) //if the list is empty, cancel
		{
			SetStatus(BundlesStatus.FinishedUpdating);

			return;
		}
		if(BundleLoaded == null || BundleLoaded.Length == 0)
		{
			SetStatus(BundlesStatus.FinishedUpdating);
			return;
		}

		//1
		//1 init the array containing all string we have from the dictionnary
		var SubBundleToLoad = new List<string>();
		//1.2 Fill the new list we have, get all bundle loaded, then for each get all contained bundle
		for(int i = 0; i < BundleLoaded.Length; i++) //any master bundle loaded
		{
			//get the string from the code
			if(string.IsNullOrEmpty(BundleLoaded[i])) continue;
			if(!MasterBundleList.Contains(BundleLoaded[i])) continue; //inexist, cancel
			int j = 0;
			while(MasterBundleList[j] != BundleLoaded[i]) j++; //get back the index
			//get the single bundle
			var BundleListSingle = SubBundleList[j];
			if(BundleListSingle == null || BundleListSingle.Value == null || BundleListSingle.Value.Length == 0) continue;
				//cradle of single bundle
			for(int k = 0; k < BundleListSingle.Value.Length; k++) //any sub bundle
			{
				if(string.IsNullOrEmpty(BundleListSingle.Value[k])) continue;
				if(!SubBundleToLoad.Contains(BundleListSingle.Value[k])) //if bundle not loaded, then load it (contain bundle name)
				{
					SubBundleToLoad.Add(BundleListSingle.Value[k]);
				}
			}
		}

		//2
		//2.1 for each map we have, check if there is something to add for the current material
		var tmpTextureKeyList = new Dictionary<int, List<BundleData.MaterialTextureList>>();
		for(int i = 0; i < TextureHashIndex.Count; i++) //any material
		{
			var matTextureToLoad = new List<BundleData.MaterialTextureList>(); //for material i, get all new list of bundle
			// TextureKeyList is indexed with the same i as TextureHashIndex, so both lists must
			// stay the same length and in the same order, or this throws an out-of-range
			// exception.
			var textList = TextureKeyList[i] == null ? null : TextureKeyList[i].Value;
			if(textList == null || textList.Length == 0) continue;
			//2.1.1 future mat to load get all texture
			for(int j = 0; j < textList.Length; j++) //get the reel list
			{
				if(string.IsNullOrEmpty(textList[j].TextureName))continue;
				if(!SubBundleToLoad.Contains(textList[j].TextureName)) continue; //if not in list, then not loaded, skip
				matTextureToLoad.Add(textList[j]);
			}
			if(matTextureToLoad.Count == 0) continue; //no new texture to load for this material
			// Adding fails with an exception if two materials share the same hash in
			// TextureHashIndex.
			tmpTextureKeyList.Add(TextureHashIndex[i], matTextureToLoad);
		}
		_textureToBundle.Clear();
		if(_dictionnaryCurrent != null)
		{
			var tmpResourceList = new List<ResourceDescription>(_dictionnaryCurrent.Resources);
			if(tmpResourceList != null && tmpResourceList.Count > 0)
			{
				for(int i = 0; i < SubBundleToLoad.Count; i++)
				{
					string bundleOwningCurrentResource = null;
					if(string.IsNullOrEmpty(SubBundleToLoad[i])) continue;
					for(int j = 0; j < tmpResourceList.Count; j++)
					{
						if(string.IsNullOrEmpty(tmpResourceList[j].Name)) continue;
						if(SubBundleToLoad[i] == tmpResourceList[j].Name) //we found the bundle you want
						{
							// Only the first bundle listed for a resource is kept; resources
							// spread over several bundles map to that first one alone.
							foreach(var res in tmpResourceList[j].Bundles)
							{
								bundleOwningCurrentResource = res.Name;
								break;
							}
							break;
						}
					}
					if(string.IsNullOrEmpty(bundleOwningCurrentResource)) continue;
					_textureToBundle.Add(SubBundleToLoad[i], bundleOwningCurrentResource);
				}
			}
		}

		//need Guarantee MaterialUpdateDatabaseCurrentlyLoaded updated and setStatus = finishedUpdating;
		MaterialUpdateDatabaseCurrentlyLoaded = tmpTextureKeyList; //must put this command now because the callback will ask to update the material
		SetStatus(BundlesStatus.FinishedUpdating);

	}

	/// <summary>
	/// Download the given bundle, Bundle manipulation will be locked
	/// </summary>
	/// <returns>The bundle_ priv.</returns>
	/// <param name="bundleName">Bundle name.</param>
	private IEnumerator _DownloadBundle_Priv(string bundleName)
	{
		if(!MasterBundleList.Contains(bundleName)) { _Lock(false, null); yield break; }
		if(_localDeviceProvider == null) { _Lock(false, null); yield break; }
		string[] BundleList = _localDeviceProvider.GetDownloadedMasterBundle ();

		bool alreadyDownloaded = false;
		if (BundleList != null) {
			// The loop only runs while alreadyDownloaded is true, and it starts false, so the
			// early exit for a bundle already on the device is never reached here.
			for(int i = 0, length = BundleList.Length; i < length && alreadyDownloaded; i++)
			{
				if(BundleList[i] == bundleName)
					yield break;
			}
		}
		var callback = _callback;
		_callback = null;
		ForceBundleUpdate (new string[]{bundleName});
		while(_lock) yield return null; //wait for the update coroutine to end
		_callback = callback;
		_Lock(false, null); //reset the lock
		
		yield break;
	}

	// A string's hash changes from one run to the next, so the names are hashed here rather than
	// kept as numbers in the prefab.
	void Awake()
	{
		TextureHashIndex = TextureMaterialNames.ConvertAll(name => name.GetHashCode());
	}

	// Use this for initialization
	private IEnumerator _Init ()  {
		/// <summary>
		/// Get the latest dictionnary from server if there is, and then update content if necessary.
		/// </summary>
		_lock = true;
		bool error = false;
		SetStatus(BundlesStatus.ValidatingDatabase);

		BundleProvider LocalProvider = null;
		_localDeviceProvider = new FileBundleProvider (BundleServerPath, BundleExtention);
		LocalProvider = _localDeviceProvider;
		
		// The cached local dictionary is the fallback content; it is replaced only when the server
		// download succeeds.
		string content = (_localDeviceProvider == null) ? null : _localDeviceProvider.GetDictionnary();
		string[] ListAlreadyDownloadedMasterBundle = null;
		if (HavePotentialConnection ())
		{
			WWW hs_post = new WWW (BundleServerPath + "/" + DictionaryName);
			yield return hs_post;
			if (hs_post.error != null)
			{
				error = true;
				SetStatus(BundlesStatus.FailedToContactCDN);
				if(_localDeviceProvider != null)
					ListAlreadyDownloadedMasterBundle = _localDeviceProvider.GetDownloadedMasterBundle ();
			}
			else
				content = hs_post.text;
		}
		else
		{
			// When offline, only master bundles already recorded on the device are applied.
			SetStatus(BundlesStatus.Offline); //this status is 'final', because if there is no connection, the bundle can't do anything
			if(_localDeviceProvider != null)
			{
				error = true;
				ListAlreadyDownloadedMasterBundle = _localDeviceProvider.GetDownloadedMasterBundle ();
			}
		}

		if(!string.IsNullOrEmpty(content))
		{

			_dictionnaryCurrent = new BundlrDictionary ();
			_dictionnaryCurrent.Load (content); //bundle manager line
			LoaderBuilder builder = Bundlr.Loader.CreateBuilder ().SetBundleProvider (LocalProvider);
			_dictionnaryCurrent.LoadInto (builder);
			_provider = builder.Build();
		}

		// When the server request fails, the master bundles already recorded on the device are
		// applied, as in the offline path.
		if(error || string.IsNullOrEmpty(content)) //if there is an error comming from the HTTP download
			SetBundleLoaded_Priv(ListAlreadyDownloadedMasterBundle);
		else
		{
			if(_localDeviceProvider != null)
			{
				//here should be only the modification from current bundle version
				ForceBundleUpdate(null, content);
			}
			else
			{
				SetBundleLoaded_Priv((MasterBundleList == null || MasterBundleList.Count == 0) ? null : MasterBundleList.ToArray());
			}
		}
		// On the success path the lock is released by SetBundleLoaded_Priv when the update
		// coroutine started by ForceBundleUpdate ends.
		if(error || string.IsNullOrEmpty(content))
			_lock = false;
		yield break;
	}

	private IEnumerator _ForceUpdateDictionnary(string content, string[] newBundleDownloaded = null) {
		/// <summary>
		/// Get the latest dictionnary from server if there is, and then update content if necessary.
		/// </summary>
		string[] ListAlreadyDownloadedMasterBundle = _localDeviceProvider.GetDownloadedMasterBundle(); //list of all masterbundle downloaded (from app or confirmed by dlc)
		var NewListAlreadyDownloadedMasterBundle = ListAlreadyDownloadedMasterBundle;
			bool newDownload = false;
		if(newBundleDownloaded != null && newBundleDownloaded.Length > 0)
		{
			var tempList = (ListAlreadyDownloadedMasterBundle != null && ListAlreadyDownloadedMasterBundle.Length > 0) ? new List<string>(ListAlreadyDownloadedMasterBundle) : new List<string>();//avoid potential error
			for(int i = 0; i < newBundleDownloaded.Length; i++)
			{
				if(string.IsNullOrEmpty(newBundleDownloaded[i])) continue;
				// New bundles are recorded as downloaded before their files are fetched; the list
				// is saved to the device only after the whole download loop succeeds.
				if(!tempList.Contains(newBundleDownloaded[i])) //tag the bundle as downloaded, even if we don't have donwloaded it right now (check after if we have enought space in next lines)
				{
					tempList.Add(newBundleDownloaded[i]);
					newDownload = true;
				}
			}
			if(newDownload)
			{
				NewListAlreadyDownloadedMasterBundle = (tempList.Count == 0)?null:(tempList.ToArray());
			}
		}

		if(!string.IsNullOrEmpty(content) && _localDeviceProvider != null)
		{
			string oldDictionnary = _localDeviceProvider.GetDictionnary();

			//trigger the preprocessor
			if(oldDictionnary != content || newDownload)
			{
				List<string> FilesWeHave = new List<string> ();
				List<string> FilesWeNeed = new List<string> ();
				List<string> FilesMustDownload = new List<string> ();
				List<string> FilesMustDelete = new List<string> ();
				List<ResourceDescription> listNew = null;
				string[] oldFileList = _localDeviceProvider.GetDownloadedFiles ();
				if (oldFileList != null && oldFileList.Length > 0)
				{
					FilesWeHave = new List<string> (oldFileList);
				}
				
				if (NewListAlreadyDownloadedMasterBundle != null && NewListAlreadyDownloadedMasterBundle.Length > 0 && !string.IsNullOrEmpty(content)) 
				{
					var dictNew = new BundlrDictionary ();
					dictNew.Load (content);
					listNew = new List<ResourceDescription> (dictNew.Resources);
					
					for (int i = 0; i < NewListAlreadyDownloadedMasterBundle.Length; i++)
					{
						string BundleName = NewListAlreadyDownloadedMasterBundle[i];
						if(string.IsNullOrEmpty(BundleName)) continue;
						if(!MasterBundleList.Contains(BundleName)) continue; 
						var indexSubBundle = MasterBundleList.IndexOf(BundleName);
						if(indexSubBundle >= MasterBundleList.Count) continue;
						var subBundleList = SubBundleList[indexSubBundle]; //duplicateAttention
						if(subBundleList == null || subBundleList.Value == null || subBundleList.Value.Length == 0) continue;
						for(int j = 0; j < subBundleList.Value.Length; j++)
						{
							var subBundleName = subBundleList.Value[j];
							if(string.IsNullOrEmpty(subBundleName)) continue; //this subBundle should never be Nul, but in case
							for(int k = 0; k < listNew.Count; k++)
							{
								if(string.IsNullOrEmpty(listNew[k].Name)) continue;
								if(listNew[k].Name != subBundleName) continue;
								foreach(var bdl in listNew[k].Bundles)
								{
									if(FilesWeNeed.Contains(bdl.Name))continue;;
									FilesWeNeed.Add(bdl.Name);
								}
							}
						}
					}
				}
				//then check wat we really need to download.
				
				for (int k = 0; k < FilesWeHave.Count; k++) //check wat we don't need
				{
					if(string.IsNullOrEmpty(FilesWeHave[k])) continue;
					if(FilesWeNeed.Contains(FilesWeHave[k])) continue;
					if(FilesMustDelete.Contains(FilesWeHave[k])) continue;
					FilesMustDelete.Add(FilesWeHave[k]);
				}

				for (int k = 0; k < FilesWeNeed.Count; k++) //check wat we need to download
				{
					if(string.IsNullOrEmpty(FilesWeNeed[k])) continue;
					if(FilesWeHave.Contains(FilesWeNeed[k])) continue;
					if(FilesMustDownload.Contains(FilesWeNeed[k])) continue;
					FilesMustDownload.Add(FilesWeNeed[k]);
				}

				//---------------------------------
				if(FilesMustDownload.Count > 0)
				{
					SetStatus(BundlesStatus.NeedDownloading);
					
						//calcul the download size
					var SizeArray = new long[FilesMustDownload.Count];
					long totalFileSize = 0;	
					for(int i = 0; i < FilesMustDownload.Count; i++)
					{
							//bouh!! foeach and double for... Must improve
						for(int j = 0; j < listNew.Count; j++)
							foreach(var bdl in listNew[j].Bundles)
						{
							if(bdl.Name == FilesMustDownload[i])
							{
								SizeArray[i] = bdl.Size;
								// Setting j to the list count ends the outer loop after the break
								// ends the foreach; a file with no size entry adds 0 to the total.
								j = listNew.Count; //to quit the upper for
								totalFileSize += bdl.Size;
								break;
							}
						}
					}

					if(OnBundleManagerProgress != null) OnBundleManagerProgress(0, FilesMustDownload.Count, 0, totalFileSize);
					
					//Download with smart progress bar...
					long CumulSize = 0;
						//Retry part, only usefull for automatic download, not for usual control download
					int retryLeft = 3; //how many tentative of download before failing
					var Completer = new FileBundleProvider.DownloadRequest(); //the return tester
					for(int i = 0; i < FilesMustDownload.Count; i++)
					{
						Completer.Failed = false;
						yield return StartCoroutine(_localDeviceProvider.UpdateFile(FilesMustDownload[i], Completer));
						if(Completer.Failed)
						{
							if(retryLeft > 0)
							{
								retryLeft--;
								// Decrementing i makes the continue repeat the same file, and the
								// size is not counted until that file succeeds.
								i--; //retry the download
								continue;
							}
							else
							{
								SetStatus(BundlesStatus.ErrorDownloadingBundle);
								// On final failure, the download is reported, then finished, and
								// the pre-download bundle list is applied; the dictionary and the
								// downloaded list are not saved, so the next run computes the same
								// diff again.
								SetStatus(BundlesStatus.FinishedDownloading);
								SetBundleLoaded_Priv(ListAlreadyDownloadedMasterBundle); //dont update bundle status
								yield break;
							}
						}
						CumulSize += SizeArray[i];
						// The progress events report i, the index of the file just finished, not a
						// count; the final event below reports the full count and full size.
						if(OnBundleManagerProgress != null) OnBundleManagerProgress(i, FilesMustDownload.Count, CumulSize, totalFileSize);
					}
					//fail safe: after downloading all, inform the progress because we are downloading bytes, not files count
					if(OnBundleManagerProgress != null) OnBundleManagerProgress(FilesMustDownload.Count, FilesMustDownload.Count, totalFileSize, totalFileSize);

					SetStatus(BundlesStatus.FinishedDownloading);
				}
				if(FilesMustDelete.Count > 0)
				{
					//deal with user space
					_localDeviceProvider.DeleteFiles(FilesMustDelete.ToArray());
				}
				//now that we have deleted the old and downloaded the news, update the dictionnary
				_localDeviceProvider.UpdateDictionnary (content);
				//update the master bundle that are fully downloaded
				_localDeviceProvider.SetDownloadedMasterBundle(NewListAlreadyDownloadedMasterBundle);
			}
		}

		SetStatus(BundlesStatus.FinishedDownloading);
		// This also runs when nothing changed, so the material table is always rebuilt from the
		// final master bundle list.
		SetBundleLoaded_Priv(NewListAlreadyDownloadedMasterBundle);
	}

	private void _Lock(bool lockInstance, MaterialUpdateCompletion onCompletionCallback = null)
	{
		if(lockInstance)
		{
			_lock = lockInstance;
			_callback = onCompletionCallback;
		}
		else
		{
			
			_lock = false;
			//remap, more secure, i keep a local copy in case a new call is done in between
			if(_callback != null)
			{
				// The callback is cleared before it is invoked, so a callback that starts a new
				// locked command keeps its own new callback.
				var temp = _callback;
				_callback = null;
				temp();


			}
		}
	}
	#endregion

	private Bundlr.Loader _provider; //For dictionnarry loading and dictionnary updating

	private Bundlr.DefaultProviders.FileBundleProvider _localDeviceProvider; //for prividing the files
}
