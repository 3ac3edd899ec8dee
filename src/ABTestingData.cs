/*
 * Holds optional override values and a list of enabled feature flags that other code can read to
 * replace default settings per level, power-up, character and view. Numeric fields use -1 and
 * reference fields use null to mean "not overridden", and OnEnable puts every field back into that
 * empty state. The Add methods key each override by its own id, so a later add for the same key
 * replaces the earlier one. The Get methods return null when nothing was registered for a key.
 */
using UnityEngine;
using System.Collections.Generic;


public class ABTestingData : DataPage {

	/// <summary>
	/// Members carry explicit numbers starting at 1, so no feature maps to 0, which is the default
	/// value of the enum type.
	/// </summary>
	public enum ABTestedFeatures
	{
		WheelOfSmek = 1,
      SpecialOffer = 2,
      Helpshift = 3,
      MapScreenTheater = 4,
	  FailScreenTheater = 5,
	  MessageCenter = 6,
	  OSControlledNotifications = 7,
		StarterPack = 8,
		LifeGifting = 9,
	}

	///////////////////
	//Optional config//
	///////////////////
	public class LevelManagerDataOverride
	{
		/// <summary>
		/// A value of -1 in either field means it is not overridden.
		/// </summary>
		public int CoinOdd = -1;
		public int SpawnCoinsAtBoovNumber = -1;
	}
	
	/// <summary>
	/// Overrides for a single level, keyed in LevelDataOverrides by LevelName. The int fields use
	/// -1 and GoalObjectSpawnAtStart uses null for "not overridden", while the restriction and
	/// lists are left for the caller to fill.
	/// </summary>
	public class LevelDataOverride
	{
		public string LevelName;
		
		// Required variables
		public RestrictionBase Restriction;
		public List<int> StarRequirements;
		public List<int> GoalCounts;
		
		// Optional variables
		public int RainbowSpawnRate = -1;
		public int BombDetonationCounter = -1;
		public int BoovCount = -1;
		public int GoalObjectSpawnEvery = -1;
		public int MaxGoalObjectOnScreen = -1;
		public bool? GoalObjectSpawnAtStart = null;
		/// <summary>
		/// Created empty for each instance and keyed by prefab name, so entries can be added
		/// without a null check.
		/// </summary>
		public Dictionary<string, OtherObjectToSpawnOverride> OtherObjectToSpawnOverrides = new Dictionary<string, OtherObjectToSpawnOverride>();
		
		public LevelDataOverride (string levelName)
		{
			LevelName = levelName;
		}
	}
	
	/// <summary>
	/// Per-prefab spawn tuning inside a level override, where -1 in SpawnEvery or MaxOnScreen means
	/// not overridden.
	/// </summary>
	public class OtherObjectToSpawnOverride
	{
		public string PrefabName;
		
		public int SpawnEvery = -1;
		public int MaxOnScreen = -1;
		
		public OtherObjectToSpawnOverride (string prefabName)
		{
			PrefabName = prefabName;
		}
	}
	
	/// <summary>
	/// A Cooldown of -1 means this power-up's cooldown is not overridden.
	/// </summary>
	public class PowerUpOverride
	{
		public string PowerUpId;
		public int Cooldown = -1;

		public PowerUpOverride (string powerUpId)
		{
			PowerUpId = powerUpId;
		}		
	}
	
	/// <summary>
	/// A SpecialMoveBoovCount of -1 means this character's value is not overridden.
	/// </summary>
	public class CharacterOverride
	{
		public string CharacterId;
		public int SpecialMoveBoovCount = -1;
		
		public CharacterOverride (string characterId)
		{
			CharacterId = characterId;
		}		
	}
	
	public int Version { get; set; }
	
	public LevelManagerDataOverride LevelManagerOverride { get; set; }
	public Dictionary<string, LevelDataOverride> LevelDataOverrides { get; protected set; }
	public Dictionary<string, PowerUpOverride> PowerUpOverrides { get; protected set; }
	public Dictionary<string, CharacterOverride> CharacterOverrides { get; protected set; }

	/// <summary>
	/// Contains replacement View names for given base View names.
	/// </summary>
	/// <value>
	/// Dictionary<baseViewName, replacementViewName>
	/// </value>
	public Dictionary<string, string> ViewOverrides { get; protected set; }

	/// <summary>
	/// The int overrides here use -1 and the string overrides use null for "not set", matching what
	/// OnEnable assigns.
	/// </summary>
	public int MirrorsRequestTimeoutOverride { get; set; }
	public string ProgressionGateKeyFacebookIdOverride { get; set; }
	public string LifeFacebookIdOverride { get; set; }
	public string DownloadLinkOverride { get; set; }
	public int MaxLivesOverride { get; set; }
	public int ExtendedMaxLivesOverride { get; set; }

	public bool ApplyReceiptValidation { get; set; }

	public List<string> DisabledAnalyticServices { get; set; }

	public List<ABTestedFeatures> EnabledABTestedFeatures { get; protected set;}
	
	/// <summary>
	/// Unity does not serialize these auto-properties, so this is where each instance gets its
	/// starting values. base.OnEnable also clears the dirty flag.
	/// </summary>
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		Version = 0;
		
		LevelDataOverrides = new Dictionary<string, LevelDataOverride>();
		PowerUpOverrides = new Dictionary<string, PowerUpOverride>();
		CharacterOverrides = new Dictionary<string, CharacterOverride>();
		ViewOverrides = new Dictionary<string, string>();

		EnabledABTestedFeatures = new List<ABTestedFeatures>();
		
		LevelManagerOverride = null;
		ApplyReceiptValidation = false;
		ProgressionGateKeyFacebookIdOverride = null;
		LifeFacebookIdOverride = null;
		DownloadLinkOverride = null;
		
		MirrorsRequestTimeoutOverride = -1;
		MaxLivesOverride = -1;
		ExtendedMaxLivesOverride = -1;
		DisabledAnalyticServices = new List<string>();
	}
	
	/// <summary>
	/// Keyed by the override's own LevelName, so adding a second override for the same level
	/// replaces the first. The power-up, character and view adders below follow the same last-wins
	/// rule.
	/// </summary>
	public void AddLevelDataOverride(LevelDataOverride dataOverride)
	{
		LevelDataOverrides[dataOverride.LevelName] = dataOverride;
	}
	
	public void AddPowerUpOverride(PowerUpOverride dataOverride)
	{
		PowerUpOverrides[dataOverride.PowerUpId] = dataOverride;
	}
	
	public void AddCharacterOverride(CharacterOverride dataOverride)
	{
		CharacterOverrides[dataOverride.CharacterId] = dataOverride;
	}

	public void AddViewOverride(string baseViewName, string replacementViewName)
	{
		ViewOverrides[baseViewName] = replacementViewName;
	}
	
	/// <summary>
	/// Keeps the list free of duplicates, so each feature appears at most once however often it is
	/// added.
	/// </summary>
	public void AddEnabledABTestedFeature(ABTestedFeatures feature)
	{
		if(EnabledABTestedFeatures.Contains(feature) == false)
		{
			EnabledABTestedFeatures.Add(feature);
		}
	}
	
	/// <summary>
	/// TryGetValue already leaves dataOverride null on a miss, so an unknown level name yields null
	/// either way.
	/// </summary>
	public LevelDataOverride GetLevelDataOverride(string levelName)
	{
		LevelDataOverride dataOverride = null;
		
		if(LevelDataOverrides.TryGetValue(levelName, out dataOverride) == false)
		{
			return null;
		}
		
		return dataOverride;
	}
	
	public PowerUpOverride GetPowerUpOverride(string powerUpId)
	{
		PowerUpOverride dataOverride = null;
		
		if(PowerUpOverrides.TryGetValue(powerUpId, out dataOverride) == false)
		{
			return null;
		}
		
		return dataOverride;
	}
	
	public CharacterOverride GetCharacterOverride(string characterId)
	{
		CharacterOverride dataOverride = null;
		
		if(CharacterOverrides.TryGetValue(characterId, out dataOverride) == false)
		{
			return null;
		}
		
		return dataOverride;
	}

	public string GetViewOverride(string viewName)
	{
		string replacementViewName = null;

		if(ViewOverrides.TryGetValue(viewName, out replacementViewName) == false)
		{
			return null;
		}
		
		return replacementViewName;
	}

	/// <summary>
	/// Returns false for any feature not added since the last OnEnable.
	/// </summary>
	public bool IsABTestedFeatureEnabled(ABTestedFeatures feature)
	{
		return EnabledABTestedFeatures.Contains(feature);
	}
}
