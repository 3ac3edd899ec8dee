using System;
using System.Collections.Generic;
using Swrve;
using Swrve.ResourceManager;

using SwrveLogger = Swrve.Messaging.SwrveLogger;
using SwrveResource = Swrve.ResourceManager.SwrveResource;
using SwrveResourceMetadata = Swrve.ResourceManager.SwrveResourceMetadata;

public class MainABTestingDataHandler : BaseABTestingDataHandler
{
	private float _defaultMirrorsTimeout = 30;

	public override void Init(SwrveSDK swrveSDK) 
	{
		base.Init(swrveSDK);

		// map the classes to the handler for that class
		MapResourceClass("configuration", delegate(SwrveResource res) { ManageConfigurationResource(res); });
		MapResourceClass("ui", delegate(SwrveResource res) { ManageUIResource(res); });
		MapResourceClass("features", delegate(SwrveResource res) { ManageFeaturesResource(res); });
		MapResourceClass("level_manager", delegate(SwrveResource res) { ManageLevelManagerResource(res); });
		MapResourceClass("level", delegate(SwrveResource res) { ManageLevelResource(res); });
		MapResourceClass("power_up", delegate(SwrveResource res) { ManagePowerUpResource(res); });
		MapResourceClass("character", delegate(SwrveResource res) { ManageCharacterResource(res); });
		MapResourceClass("life_system", delegate(SwrveResource res) { ManageLifeSystemResource(res); });

		if(ConfigPattern<MirrorsConfig, UnityMirrorsConfig>.Instance.IsValid())
		{
			_defaultMirrorsTimeout = ConfigPattern<MirrorsConfig, UnityMirrorsConfig>.Instance.Config.RequestTimeOut;
		}

		ProcessData();
	}

	public override void OnDataInvalidated()
	{
		base.OnDataInvalidated();
		ProcessData();

		if(Database.Instance.ABTestingData.IsABTestedFeatureEnabled(ABTestingData.ABTestedFeatures.OSControlledNotifications))
		{
			SwrveService.Instance.SDK.NamedEvent("Swrve.push_notification_permission");
			AppPersistentData.Permissions.PushNotificationsPermissionAsked = true;
		}
	}

	public override void OnPreDataProcess()
	{
		int version = Database.Instance.ABTestingData.Version;
		Database.Instance.ResetToDefaultData<ABTestingData>(ref Database.Instance.ABTestingData);
		Database.Instance.ABTestingData.Version = version = (version+1);
	}

	public override void OnPostDataProcess()
	{
		Database.Instance.ABTestingData.SetDirty();

		if(ConfigPattern<MirrorsConfig, UnityMirrorsConfig>.Instance.IsValid())
		{
			ConfigPattern<MirrorsConfig, UnityMirrorsConfig>.Instance.Config.RequestTimeOut = ( (Database.Instance.ABTestingData.MirrorsRequestTimeoutOverride >= 0) 
			                                                                                   ? Database.Instance.ABTestingData.MirrorsRequestTimeoutOverride 
			                                                                                   : _defaultMirrorsTimeout );
		}

		HomeSwrveAnalyticsAdapter analyticsAdapter = UnityService<AnalyticsService>.Instance.GetAdapter<HomeSwrveAnalyticsAdapter>();
		if(analyticsAdapter != null)
		{
			analyticsAdapter.Enabled = !Database.Instance.ABTestingData.DisabledAnalyticServices.Contains("swrve");
		}
	}

	private void ManageConfigurationResource(SwrveResource res)
	{
		int iValue;
		string sValue;

		if(res.TryGetAttribute("disable_analytics", null, out sValue))
		{
			Database.Instance.ABTestingData.DisabledAnalyticServices = ExtractParts(',', sValue);
		}

		if(res.TryGetAttribute("mirrors_request_timeout", -1, out iValue))
		{
			Database.Instance.ABTestingData.MirrorsRequestTimeoutOverride = iValue;
		}

		if(res.TryGetAttribute("apply_iap_validation", (int)1, out iValue))
		{
			Database.Instance.ABTestingData.ApplyReceiptValidation = (iValue != 0);
		}

		if(res.TryGetAttribute("progression_gate_key_facebook_id", (string)null, out sValue))
		{
			Database.Instance.ABTestingData.ProgressionGateKeyFacebookIdOverride = sValue;
		}

		if(res.TryGetAttribute("life_facebook_id", (string)null, out sValue))
		{
			Database.Instance.ABTestingData.LifeFacebookIdOverride = sValue;
		}

		if(res.TryGetAttribute("download_link", (string)null, out sValue))
		{
			Database.Instance.ABTestingData.DownloadLinkOverride = sValue;
		}
	}
	
	private void ManageUIResource(SwrveResource res)
	{
		string sValue;
		foreach(KeyValuePair<string, string> view in res.Attributes)
		{
			if(res.TryGetAttribute(view.Key, (string)null, out sValue))
			{
				Database.Instance.ABTestingData.AddViewOverride(view.Key, sValue);	
			}
		}
	}
	
	private void ManageFeaturesResource(SwrveResource res)
	{
		int iValue;
		foreach(ABTestingData.ABTestedFeatures feature in Enum.GetValues(typeof(ABTestingData.ABTestedFeatures)))
		{
			string featureKey = feature.ToString();
			if(res.TryGetAttribute(featureKey, (int)0, out iValue)
			   && iValue == 1)
			{
				Database.Instance.ABTestingData.AddEnabledABTestedFeature(feature);
			}
		}
	}

	private void ManageLevelManagerResource(SwrveResource res)
	{
		ABTestingData.LevelManagerDataOverride levelManagerOverride = new ABTestingData.LevelManagerDataOverride();
		bool hasValue = false;
		int iValue;
		
		if(res.TryGetAttribute("coin_odd", (int)0, out iValue))
		{
			hasValue = true;
			levelManagerOverride.CoinOdd = iValue;
		}
		
		if(res.TryGetAttribute("spawn_coins_at_boov_number", (int)0, out iValue))
		{
			hasValue = true;
			levelManagerOverride.SpawnCoinsAtBoovNumber = iValue;
		}
		
		if(hasValue)
		{
			Database.Instance.ABTestingData.LevelManagerOverride = levelManagerOverride;	
		}
	}

	private void ManageLevelResource(SwrveResource res)
	{
		string uid = res.GetUid();
		if(uid == null)
		{
			return;
		}
		
		ABTestingData.LevelDataOverride levelOverride = new ABTestingData.LevelDataOverride(uid);
		bool hasValue = false;
		string sValue;

		if(res.TryGetAttribute("stars", (string)null, out sValue))
		{
			List<string> parts = ExtractParts(',', sValue);
			
			if(parts.Count == 3)
			{
				int starValue = -1;
				levelOverride.StarRequirements = new List<int>();
				for(int i=0; i<parts.Count; ++i)
				{
					if(int.TryParse(parts[i], out starValue))
					{
						levelOverride.StarRequirements.Add(starValue);
					}
					else
					{
						levelOverride.StarRequirements = null;
						break;
					}
				}
				
				if(levelOverride.StarRequirements != null)
				{
					hasValue = true;
					levelOverride.StarRequirements.Sort();
				}
			}
			else
			{
				#if UNITY_EDITOR
				SwrveLogger.Error("ManageLevelResource - Level "+uid+ " - Error parsing stars - '"+sValue+"'");
				#endif
			}
		}

		if(res.TryGetAttribute("restriction", (string)null, out sValue))
		{
			List<string> parts = ExtractParts(',', sValue);
			if(parts.Count == 2)
			{
				Level.RestrictionType? type = GetRestrictionType(parts[0]);
				if(type.HasValue)
				{
					int restrictionValue = -1;
					if(int.TryParse(parts[1], out restrictionValue))
					{
						if(type == Level.RestrictionType.TimeLimit)
						{
							TimeLimit timeLimit = new TimeLimit();
							timeLimit.Limit = restrictionValue;
							levelOverride.Restriction = timeLimit;
							hasValue = true;
						}
						else if(type == Level.RestrictionType.LimitedMoves)
						{
							LimitedMoves limitedMoves = new LimitedMoves();
							limitedMoves.MaximumMoves = restrictionValue;
							levelOverride.Restriction = limitedMoves;
							hasValue = true;
						}
						else
						{
							#if UNITY_EDITOR
							SwrveLogger.Error("ManageLevelResource - Level "+uid+ " - Error parsing restriction - '"+sValue+"' - unknow Restriction");
							#endif
						}
					}
					else
					{
						#if UNITY_EDITOR
						SwrveLogger.Error("ManageLevelResource - Level "+uid+ " - Error parsing restriction - '"+sValue+"' - value not an int");
						#endif
					}
				}
				else
				{
					#if UNITY_EDITOR
					SwrveLogger.Error("ManageLevelResource - Level "+uid+ " - Error parsing restriction - '"+sValue+"' - unknow type code '"+parts[0]+"'");
					#endif
				}
			}
			else
			{
				#if UNITY_EDITOR
				SwrveLogger.Error("ManageLevelResource - Level "+uid+ " - Error parsing restriction - '"+sValue+"'");
				#endif
			}
		}

		if(res.TryGetAttribute("goal_counts", (string)null, out sValue))
		{
			List<string> parts = ExtractParts(',', sValue);
			levelOverride.GoalCounts = new List<int>();
			
			foreach(string count in parts)
			{
				int countValue;
				
				if(count == "all")
				{
					levelOverride.GoalCounts.Add(int.MaxValue);
				}
				else if (int.TryParse(count, out countValue))
				{
					levelOverride.GoalCounts.Add(countValue);
				}
				else
				{
					levelOverride.GoalCounts = null;
					break;
				}
				
				if(levelOverride.GoalCounts != null)
				{
					hasValue = true;
				}
			}
		}
		


		int iValue;
		if(res.TryGetAttribute("rainbow_spawn_rate", (int)0, out iValue))
		{
			hasValue = true;
			levelOverride.RainbowSpawnRate = iValue;
		}

		if(res.TryGetAttribute("bomb_detonation_counter", (int)0, out iValue))
		{
			hasValue = true;
			levelOverride.BombDetonationCounter = iValue;
		}

		if(res.TryGetAttribute("boov_count", (int)0, out iValue))
		{
			hasValue = true;
			levelOverride.BoovCount = iValue;
		}

		if(res.TryGetAttribute("goal_object_spawn_at_start", (int)0, out iValue))
		{
			hasValue = true;
			levelOverride.GoalObjectSpawnAtStart = (iValue > 0);
		}

		if(res.TryGetAttribute("goal_object_spawn_every", (int)0, out iValue))
		{
			hasValue = true;
			levelOverride.GoalObjectSpawnEvery = iValue;
		}

		if(res.TryGetAttribute("max_goal_object_on_screen", (int)0, out iValue))
		{
			hasValue = true;
			levelOverride.MaxGoalObjectOnScreen = iValue;
		}

		// other objects
		if(res.TryGetAttribute("other_objects_overrides", (string)null, out sValue))
		{
			List<string> others = ExtractParts(';', sValue);
			for(int i=0; i<others.Count; ++i)
			{
				List<string> parts = ExtractParts(',', others[i]);
				if(parts.Count == 3)
				{
					int spawnEvery, maxOnScreen;
					if(int.TryParse(parts[1], out maxOnScreen) && int.TryParse(parts[2], out spawnEvery))
					{
						ABTestingData.OtherObjectToSpawnOverride overrideObject = new ABTestingData.OtherObjectToSpawnOverride(parts[0]);
						overrideObject.SpawnEvery = spawnEvery;
						overrideObject.MaxOnScreen = maxOnScreen;
						levelOverride.OtherObjectToSpawnOverrides[overrideObject.PrefabName] = overrideObject;
						hasValue = true;
					}
					else
					{
						#if UNITY_EDITOR
						SwrveLogger.Error("ManageLevelResource - Level "+uid+ " - Error parsing other_objects_overrides - '"+others[i]+"' - Error parsing integers");
						#endif
					}
				}
				else
				{
					#if UNITY_EDITOR
					SwrveLogger.Error("ManageLevelResource - Level "+uid+ " - Error parsing other_objects_overrides - '"+others[i]+"'");
					#endif
				}
			}
		}
		
		if(hasValue)
		{
			Database.Instance.ABTestingData.AddLevelDataOverride(levelOverride);	
		}
	}
	
	private void ManagePowerUpResource(SwrveResource res)
	{
		string uid = res.GetUid();
		if(uid == null)
		{
			return;
		}
		
		ABTestingData.PowerUpOverride powerUpOverride = new ABTestingData.PowerUpOverride(uid);
		bool hasValue = false;
		
		int iValue;
		if(res.TryGetAttribute("cooldown", (int)0, out iValue))
		{
			hasValue = true;
			powerUpOverride.Cooldown = iValue;
		}	
		
		if(hasValue)
		{
			Database.Instance.ABTestingData.AddPowerUpOverride(powerUpOverride);	
		}
	}

	private void ManageCharacterResource(SwrveResource res)
	{
		string uid = res.GetUid();
		if(uid == null)
		{
			return;
		}
		
		ABTestingData.CharacterOverride characterOverride = new ABTestingData.CharacterOverride(uid);
		bool hasValue = false;
		
		int iValue;
		if(res.TryGetAttribute("special_move_boov_count", (int)0, out iValue))
		{
			hasValue = true;
			characterOverride.SpecialMoveBoovCount = iValue;
		}	
		
		if(hasValue)
		{
			Database.Instance.ABTestingData.AddCharacterOverride(characterOverride);	
		}
	}

	private void ManageLifeSystemResource(SwrveResource res)
	{
		int iValue;
		if(res.TryGetAttribute("max_lives", (int)-1, out iValue))
		{
			Database.Instance.ABTestingData.MaxLivesOverride = iValue;
		}
		
		if(res.TryGetAttribute("max_lives_extended", (int)-1, out iValue))
		{
			Database.Instance.ABTestingData.ExtendedMaxLivesOverride = iValue;
		}
	}

	private Level.RestrictionType? GetRestrictionType(string restrictionTypeCode)
	{
		switch(restrictionTypeCode)
		{
			case "moves":
				return Level.RestrictionType.LimitedMoves;
			case "time":
				return Level.RestrictionType.TimeLimit;
			default:
			{
				#if UNITY_EDITOR
				SwrveLogger.Error("GetRestrictionType - Unknow typeCode["+restrictionTypeCode+"]");
				#endif
				break;
			}
		}
		return null;
	}
}
