/*
 * Turns the game's typed analytics events into named Swrve events, user-property updates and
 * purchase or IAP records. The constructor registers one private handler per event class through
 * the base adapter's MapEventType. Each handler reads the event plus global game state (player
 * profile, persistent settings, level and flow managers), builds a string-to-string parameter
 * dictionary and calls the shared _swrveAnalytics instance. Dynamic name segments such as level
 * names, gate IDs and item IDs pass through EncodeForEventName, so only letters, digits,
 * underscore and hyphen reach those parts of event names. Purchase start and completion handlers
 * share LogMonetizationEvents, and for life purchases they also share one cached field, so the
 * value reported at completion is the one captured at the preceding start.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using UnityEngine;
using Analytics;

public class HomeSwrveAnalyticsAdapter : BaseSwrveAnalyticsAdapter
{
	/// <summary>
	/// Buckets the player's virtual currency for the video-ad start parameter; it is built once in
	/// the constructor from the arguments 0, 200 and 5000 and read only in LogVideoAdFlowEvent.
	/// </summary>
	private AnalyticsRangeClassificator _remainingCoinsClassificator;

	// Used to share the game's state value between purchase started and completed events.
	private string _cachedRemainingLifeParamValue = string.Empty;

	/// <summary>
	/// Each MapEventType call ties one event class to exactly one handler below; an event class
	/// missing from this list gets no handler from this adapter.
	/// </summary>
	public HomeSwrveAnalyticsAdapter(SwrveAnalytics swrveAnalytics) : base(swrveAnalytics)
	{
		// Game/App Flow Analytics
		MapEventType<FacebookLoginStartedEvent>(LogFacebookLoginStarted);
		MapEventType<FacebookLoginCompletedEvent>(LogFacebookLoginCompleted);
		MapEventType<FacebookFriendCountUpdatedEvent>(LogFacebookFriendCountUpdated);
		MapEventType<GamePlatformLoginCompletedEvent>(LogGamePlatformLoginCompleted);
		MapEventType<AchievementUnlockedCountUpdatedEvent>(LogAchievementCountUpdated);
		MapEventType<LevelLoadedEvent>(LogLevelLoaded);
		MapEventType<LevelStartedEvent>(LogLevelStarted);
		MapEventType<LevelRestartedEvent>(LogLevelRestarted);
		MapEventType<LevelQuitEvent>(LogLevelQuit);
		MapEventType<LevelCompletedEvent>(LogLevelCompleted);
		MapEventType<LevelFailedEvent>(LogLevelFailed);
		MapEventType<LevelRetriedEvent>(LogLevelRetried);
		MapEventType<LevelContinueEvent>(LogLevelContinue);

		// Monetization Analytics
		MapEventType<StoreEnteredEvent>(LogStoreEntered);
		MapEventType<PurchaseStartedEvent>(LogPurchaseStarted);
		MapEventType<PurchaseCompletedEvent>(LogPurchaseCompleted);
		MapEventType<IAPStartedEvent>(LogIAPStarted);
		MapEventType<IAPCompletedEvent>(LogIAPCompleted);
		MapEventType<IAPValidationEvent>(LogIAPValidation);

		// UI Events
		MapEventType<MainScreenUIEvent>(LogMainScreenUIEvent);
		MapEventType<SettingsMenuUIEvent>(LogSettingsMenuUIEvent);
		MapEventType<PauseMenuUIEvent>(LogPauseMenuUIEvent);
		MapEventType<NavigationMenuUIEvent>(LogNavigationMenuUIEvent);

		// Triggers
		MapEventType<AppLaunch>(LogAppLaunch);
		MapEventType<InAppMessageTrigger>(LogInAppMessageTrigger);
		MapEventType<GateReached>(LogGateReached);
		MapEventType<GateUnlocked>(LogGateUnlocked);
		MapEventType<PowerUpUsedEvent>(LogPowerUpUsed);
		MapEventType<BoosterUsedEvent>(LogBoosterUsed);
		MapEventType<CurrencyGivenEvent>(LogCurrencyGiven);

		// Tutorial Events
		MapEventType<TutorialEvent>(LogTutorialEvent);

		// Login Events
		MapEventType<LoginFlowEvent>(LogLoginFlowEvent);

		// Rate This App Events
		MapEventType<RateThisAppEvent>(LogRateThisAppEvent);

		// Wheel Of Smek Events
		MapEventType<WheelOfSmekFlowEvent>(LogWheelOfSmekFlowEvent);

		// Video Ad Events
		MapEventType<VideoAdFlowEvent>(LogVideoAdFlowEvent);

		_remainingCoinsClassificator = AnalyticsRangeClassificator.FromStep(0, 200, 5000);
	}

	#region Event Handlers - App/Game Flows

	private void LogAppLaunch(AppLaunch e)
	{
		var parameters = new Dictionary<string, string>();
		parameters["device_type"] = SystemInfo.deviceModel;
		parameters["OS_version"] = SystemInfo.operatingSystem;
		parameters["game_version"] = "2.0.0";

		// A SessionCount of zero or below selects the first-session event and any positive count
		// selects the regular one, so which fires depends on whether the count was already raised
		// for this session.
		if(HomePlayerProfile.Stats.SessionCount <= 0) // First Launch
		{
			_swrveAnalytics.LogNamedEvent("sellaria.usage.device.first_session_start", parameters);	
		}
		else // Subsequent Launches (Over Backgrounding)
		{
			_swrveAnalytics.LogNamedEvent("sellaria.usage.device.session_start", parameters);	
		}	
	}

	private void LogFacebookLoginStarted(FacebookLoginStartedEvent e)
	{
		var parameters = new Dictionary<string, string>();
		// Sent as "True" when the player has never finished a Facebook login, using the
		// capitalised form from bool.ToString.
		parameters["never_logged_in"] = (!AppPersistentData.General.LoggedToFacebookOnce).ToString();
		_swrveAnalytics.LogNamedEvent("social.facebook.click", parameters);
	}

	private void LogFacebookLoginCompleted(FacebookLoginCompletedEvent e)
	{
		// Reports only the first Facebook login: once the persistent flag reads true when this
		// runs, later completions log nothing.
		if(!AppPersistentData.General.LoggedToFacebookOnce)
		{
			var parameters = new Dictionary<string, string>();
			AddContextualLevelInfoInParams(parameters);
			// Records whether the game platform also had the player authenticated at the moment of
			// this first Facebook login.
			parameters["logged_into_GC"] = GamePlatformServicesManager.Instance.IsPlayerAuthenticated.ToString();

			_swrveAnalytics.LogNamedEvent("social.facebook.first_login", parameters);
		}
	}

	private void LogFacebookFriendCountUpdated(FacebookFriendCountUpdatedEvent e)
	{
		// Kept as a user property rather than a logged event.
		_swrveAnalytics.UpdateUserProperty("friends_#_playing_home", e.FriendCount.ToString());
	}

	private void LogGamePlatformLoginCompleted(GamePlatformLoginCompletedEvent e)
	{
		// Like the Facebook handler, only logs while the persistent game-platform flag still reads
		// false.
		if(!AppPersistentData.General.LoggedToGamePlatformOnce)
		{
			var parameters = new Dictionary<string, string>();
			AddContextualLevelInfoInParams(parameters);
			parameters["logged_into_FB"] = FB.IsLoggedIn.ToString();

			_swrveAnalytics.LogNamedEvent("social.game_center.first_login", parameters);
		}
	}

	private void LogAchievementCountUpdated(AchievementUnlockedCountUpdatedEvent e)
	{
		_swrveAnalytics.UpdateUserProperty("achievements_#_reached", e.AchievementCount.ToString());
	}

	private void LogLevelLoaded(LevelLoadedEvent e)
	{
		// Every level handler returns early for test levels, so they never reach analytics.
		if(e.Level.IsTestLevel) return;
		var parameters = new Dictionary<string, string>();
		// "F1" with the invariant culture gives one decimal and a dot separator on any device
		// locale, e.g. 2.46 seconds becomes "2.5".
		parameters["load_time"] = e.LoadingTime.ToString("F1", CultureInfo.InvariantCulture);
		// The level name becomes part of the event name after stripping, e.g. "Level 1-2" gives
		// "gameplay.level_detailed.Level1-2.loaded".
		_swrveAnalytics.LogNamedEvent("gameplay.level_detailed." + EncodeForEventName(e.Level.name) + ".loaded", parameters);
	}

	private void LogLevelStarted(LevelStartedEvent e)
	{
		if(e.Level.IsTestLevel) return;
		// Every start logs gameplay.level.start; a first play additionally logs first_played, so a
		// first play produces two events.
		LogBasicLevelEvent(e, "gameplay.level.start");
		if(e.FirstPlay) LogBasicLevelEvent(e, "gameplay.level.first_played");
	}

	private void LogLevelRestarted(LevelRestartedEvent e)
	{
		if(e.Level.IsTestLevel) return;
		LogBasicLevelEvent(e, "gameplay.level.restart");
	}

	private void LogLevelQuit(LevelQuitEvent e)
	{
		if(e.Level.IsTestLevel) return;
		LogBasicLevelEvent(e, "gameplay.level.quit");
	}

	private void LogLevelCompleted(LevelCompletedEvent e)
	{
		if(e.Level.IsTestLevel) return;
		// The summary event with level_ID goes first, then the per-level detailed event.
		LogBasicLevelEvent(e, "gameplay.level.completed");

		var parameters = new Dictionary<string,string>();
		// "F" uses two decimals with the invariant culture, e.g. 0.5 becomes "0.50".
		parameters["restriction_left_ratio"] = e.RestrictionLeftRatio.ToString("F", CultureInfo.InvariantCulture);
		_swrveAnalytics.LogNamedEvent("gameplay.level_detailed." + EncodeForEventName(e.Level.name) + ".completed", parameters);
	}

	private void LogLevelFailed(LevelFailedEvent e)
	{
		if(e.Level.IsTestLevel) return;
		LogBasicLevelEvent(e, "gameplay.level.failed");

		var parameters = new Dictionary<string,string>();
		parameters["restriction_left_ratio"] = e.RestrictionLeftRatio.ToString("F", CultureInfo.InvariantCulture);
		parameters["completion_ratio"] = e.CompletionRatio.ToString("F", CultureInfo.InvariantCulture);
		_swrveAnalytics.LogNamedEvent("gameplay.level_detailed." + EncodeForEventName(e.Level.name) + ".failed", parameters);
	}

	private void LogLevelRetried(LevelRetriedEvent e)
	{
		if(e.Level.IsTestLevel) return;
		LogBasicLevelEvent(e, "gameplay.level.retried");
	}

	private void LogLevelContinue(LevelContinueEvent e)
	{
		if(e.Level.IsTestLevel) return;
		LogBasicLevelEvent(e, "gameplay.level.continue");
	}

	/// <summary>
	/// Shared by the simple level handlers; unlike the event-name segments elsewhere, the level_ID
	/// value is sent without EncodeForEventName.
	/// </summary>
	private void LogBasicLevelEvent(LevelEvent e, string eventName)
	{
		var parameters = new Dictionary<string, string>();
		parameters["level_ID"] = e.Level.name;
		_swrveAnalytics.LogNamedEvent(eventName, parameters);
	}

	/// <summary>
	/// The power-up and booster handlers have no IsTestLevel check, so usage inside test levels is
	/// reported too.
	/// </summary>
	private void LogPowerUpUsed(PowerUpUsedEvent e)
	{
		var parameters = new Dictionary<string,string>();
		parameters["level_ID"] = e.Level.name;
		parameters["power_up_ID"] = e.PowerUpId;
		_swrveAnalytics.LogNamedEvent("usage.power_up", parameters);
	}

	private void LogBoosterUsed(BoosterUsedEvent e)
	{
		var parameters = new Dictionary<string, string>();
		parameters["level_ID"] = e.Level.name;
		parameters["booster_ID"] = e.BoosterId;
		_swrveAnalytics.LogNamedEvent("usage.booster", parameters);
	}

	private void LogInAppMessageTrigger(InAppMessageTrigger e)
	{
		// The trigger string is appended to the event name without EncodeForEventName, and no
		// parameters are sent.
		_swrveAnalytics.LogNamedEvent("triggers." + e.Trigger, null);
	}

	private void LogGateReached(GateReached e)
	{
		var parameters = new Dictionary<string,string>();
		// Both gate events carry the session count and cumulative games started as read when the
		// event is handled.
		parameters["sessions_#"] = HomePlayerProfile.Stats.SessionCount.ToString();
		parameters["cumulated_game_started_#"] = HomePlayerProfile.Stats.GamesStarted.ToString();
		_swrveAnalytics.LogNamedEvent("gameplay.gate.reached." + EncodeForEventName(e.GateId), parameters);
	}

	private void LogGateUnlocked(GateUnlocked e)
	{
		var parameters = new Dictionary<string,string>();
		parameters["via"] = e.Via.ToString();
		parameters["sessions_#"] = HomePlayerProfile.Stats.SessionCount.ToString();
		parameters["cumulated_game_started_#"] = HomePlayerProfile.Stats.GamesStarted.ToString();
		_swrveAnalytics.LogNamedEvent("gameplay.gate.unlocked." + EncodeForEventName(e.GateId), parameters);
	}

	private void LogCurrencyGiven(CurrencyGivenEvent e)
	{
		// Passes the currency enum's name and the amount straight to the Swrve currency call.
		_swrveAnalytics.LogCurrencyGiven(e.Currency.ToString(), e.Amount);
	}

	#endregion

	#region Event Handlers - Monetization

	private void LogStoreEntered(StoreEnteredEvent e)
	{
		var parameters = new Dictionary<string,string>();
		parameters["store_ID"] = e.Store;
		_swrveAnalytics.LogNamedEvent("monetization.enter_store", parameters);
	}
		
	private void LogPurchaseStarted(PurchaseStartedEvent e)
	{
		// Starting a purchase only feeds LogMonetizationEvents; the purchase record itself is
		// written on completion.
		LogMonetizationEvents(e.Purchasable, true);
	}
	
	private void LogPurchaseCompleted(PurchaseCompletedEvent e)
	{
		// Records the purchase with item ID, amount, price and currency name before the category
		// events.
		_swrveAnalytics.LogPurchase(e.Purchasable.Id, e.Amount, e.PurchasablePrice, e.Purchasable.Currency.ToString());
		LogMonetizationEvents(e.Purchasable, false);
	}
	
	private void LogIAPStarted(IAPStartedEvent e)
	{
		LogMonetizationEvents(e.Purchasable, true);		
	}
	
	private void LogIAPCompleted(IAPCompletedEvent e)
	{
		var currency = string.Empty;
		var receipt = string.Empty;
		var storeItem = e.StoreItem;
		// Money spent is tracked in hundredths: the price is multiplied by 100 and truncated to
		// int, e.g. 4.5 becomes 450.
		HomePlayerProfile.Stats.IncrementMoneySpent((int)(storeItem.Price * 100f));
		// Only the purchasable's currency items become IAP rewards; the quantity passed to LogIAP
		// is 1.
		var rewards = GetIapRewardsForPurchasable(e.Purchasable);
		_swrveAnalytics.LogIAP(storeItem.ItemId, storeItem.Price, storeItem.CurrencyCode, rewards, 1, currency, receipt);

		LogMonetizationEvents(e.Purchasable, false);
	}

	/// <summary>
	/// On completion during day 0 it first logs monetization.first_day_purchase and refreshes the
	/// day-0 purchase count property. Then the analytic category picks one branch that logs
	/// "&lt;category&gt;.start_purchase" or "&lt;category&gt;.complete_purchase" and, on completion
	/// only, a second event named after the encoded item ID. Categories outside these branches log
	/// nothing beyond the day-0 event.
	/// </summary>
	private void LogMonetizationEvents(PurchasablesData.BasePurchasable purchasable, bool isStartPurchase)
	{
		var parameters = new Dictionary<string,string>();
		var when = isStartPurchase ? "start_purchase" : "complete_purchase";

		if(!isStartPurchase && HomePlayerProfile.Stats.IsDay0)
		{
			parameters["item_ID"] = purchasable.Id;
			AddContextualLevelInfoInParams(parameters);
			_swrveAnalytics.LogNamedEvent("monetization.first_day_purchase", parameters);
			_swrveAnalytics.UpdateUserProperty("day0_purchase_count", HomePlayerProfile.Stats.Day0PurchaseCount.ToString());
		}

		if(purchasable.AnalyticCategory == PurchasablesData.AnalyticCategory.SCPack)
		{
			// A fresh dictionary per event keeps keys from the previous event, such as item_ID,
			// out of the next one.
			parameters = new Dictionary<string,string>();
			parameters["item_ID"] = purchasable.Id;
			AddContextualLevelInfoInParams(parameters);
			_swrveAnalytics.LogNamedEvent("monetization.SC_pack." + when, parameters);

			if(!isStartPurchase)
			{
				parameters = new Dictionary<string,string>();
				AddContextualLevelInfoInParams(parameters);
				// e.g. completing an SC pack with ID "pack_1" logs "monetization.SC_pack.pack_1"
				// carrying only level_#.
				_swrveAnalytics.LogNamedEvent("monetization.SC_pack." + EncodeForEventName(purchasable.Id), parameters);
			}
		}
		else if(purchasable.AnalyticCategory == PurchasablesData.AnalyticCategory.Life)
		{
			parameters = new Dictionary<string,string>();
			parameters["item_ID"] = purchasable.Id;
			_swrveAnalytics.LogNamedEvent("monetization.life." + when, parameters);

			// Captured at start as "lives/max", e.g. "2/5"; completion sends this text, which is
			// an empty string if no life purchase has started since the adapter was created.
			if(isStartPurchase)
			{
				_cachedRemainingLifeParamValue = HomePlayerProfile.Player.Lives + "/" + HomePlayerProfile.Player.MaxLives;
			}
			else
			{
				parameters = new Dictionary<string,string>();
				parameters["remaining_life_#"] = _cachedRemainingLifeParamValue;
				AddContextualLevelInfoInParams(parameters);
				_swrveAnalytics.LogNamedEvent("monetization.life." + EncodeForEventName(purchasable.Id), parameters);
			}
		}
		else if(purchasable.AnalyticCategory == PurchasablesData.AnalyticCategory.PowerUp)
		{
			parameters = new Dictionary<string, string>();
			parameters["power_up_ID"] = purchasable.Id;
			_swrveAnalytics.LogNamedEvent("monetization.power_up." + when, parameters);

			if(!isStartPurchase)
			{
				parameters = new Dictionary<string,string>();
				AddContextualLevelInfoInParams(parameters);
				_swrveAnalytics.LogNamedEvent("monetization.power_up." + EncodeForEventName(purchasable.Id), parameters);
				// Refreshes the cumulative power-up purchase count from the player's stats.
				_swrveAnalytics.UpdateUserProperty("cumul_power_up_bought", HomePlayerProfile.Stats.PowerUpPurchaseCount.ToString());
			}
		}
		else if(purchasable.AnalyticCategory == PurchasablesData.AnalyticCategory.CharacterAbility)
		{
			parameters = new Dictionary<string, string>();
			parameters["id"] = purchasable.Id;
			_swrveAnalytics.LogNamedEvent("monetization.character_ability." + when, parameters);

			if(!isStartPurchase)
			{
				parameters = new Dictionary<string,string>();
				AddContextualLevelInfoInParams(parameters);
				_swrveAnalytics.LogNamedEvent("monetization.character_ability." + EncodeForEventName(purchasable.Id), parameters);
			}
		}
		else if(purchasable.AnalyticCategory == PurchasablesData.AnalyticCategory.Booster)
		{
			// The conditional covers the whole OR: no LevelManager, or a level still Playing,
			// counts as "pre-game" and any other completion state as "post-game"; both booster
			// events send this same value.
			var boosterContext = (LevelManager.Instance == null || (LevelManager.Instance.CompletionState == LevelManager.GameCompletionStates.Playing) ? "pre-game" : "post-game");

			parameters = new Dictionary<string,string>();
			parameters["booster_ID"] = purchasable.Id;
			parameters["when"] = boosterContext;
			_swrveAnalytics.LogNamedEvent("monetization.booster." + when, parameters);

			if(!isStartPurchase)
			{
				parameters = new Dictionary<string,string>();
				parameters["when"] = boosterContext;
				AddContextualLevelInfoInParams(parameters);
				_swrveAnalytics.LogNamedEvent("monetization.booster." + EncodeForEventName(purchasable.Id), parameters);
			}
		}
		else if(purchasable.AnalyticCategory == PurchasablesData.AnalyticCategory.SpecialOffer)
		{
			parameters = new Dictionary<string,string>();
			parameters["special_offer_ID"] = purchasable.Id;
			_swrveAnalytics.LogNamedEvent("monetization.special_offer." + when, parameters);

			if(!isStartPurchase)
			{
				parameters = new Dictionary<string,string>();
				AddContextualLevelInfoInParams(parameters);
				_swrveAnalytics.LogNamedEvent("monetization.special_offer." + EncodeForEventName(purchasable.Id), parameters);
			}
		}
	}

	private void AddContextualLevelInfoInParams(Dictionary<string, string> parameters)
	{
		// Picks level_# by priority: the current level's name when in a level with one loaded,
		// otherwise the progression gate ID when a gate is active, otherwise the furthest reached
		// map level. The key is always written, overwriting any earlier value.
		if((GameFlowManager.Instance.CurrentState == GameFlowManager.GameFlowStates.InLevel) && (LevelManager.Instance != null) && (LevelManager.Instance.Level != null))
		{
			parameters["level_#"] = LevelManager.Instance.Level.name;
		}
		else if(HomePlayerProfile.Progression.ProgressionGate)
		{
			parameters["level_#"] = HomePlayerProfile.Progression.ProgressionGateId;
		}
		else
		{
			parameters["level_#"] = HomePlayerProfile.SocialMap.ReachedLevel;
		}
	}

	private IapRewards GetIapRewardsForPurchasable(PurchasablesData.BasePurchasable purchasable)
	{
		var rewards = new IapRewards();
		// Non-currency item types are skipped, so a purchasable with no currency items yields
		// empty rewards.
		for(int i = 0; i < purchasable.Items.Count; i++)
		{
			var item = purchasable.Items[i];

			if(item.Type.IsCurrency())
			{
				rewards.AddCurrency(item.Type.ToString(), item.Quantity);
			}
		}
	
		return rewards;
	}

	private void LogIAPValidation(IAPValidationEvent e)
	{
		var _params = new Dictionary<string, string>();

		// One summary string, e.g. "KillSwitch: Off, ApplyValidation: True, Validation: Valid,
		// Delivery: " followed by the delivery result's name. Validation reads Valid or Invalid
		// after a successful request, Skipped when cancelled, and "Failed (code)" for any other
		// result.
		_params ["process"] =
			"KillSwitch: " + (e.MirrorsKillSwitchOn ? "On" : "Off") + 
			", ApplyValidation: " + (e.ValidationApplied ? "True" : "False") +
			", Validation: " + (e.ValidationRequestResult == RequestResult.Success ? (e.ReceiptIsValid ? "Valid" : "Invalid") : (e.ValidationRequestResult == RequestResult.Cancelled ? "Skipped" : "Failed (" + e.ValidationRequestErrorCode + ")")) +
			", Delivery: " + e.PurchasedItemsDeliveryResult.ToString();

		_swrveAnalytics.LogNamedEvent("sellaria.iap.validation", _params);
	}

	#endregion
	
	#region Event Handlers - UI

	private void LogMainScreenUIEvent(MainScreenUIEvent e)
	{
		var parameters = new Dictionary<string,string>();
		// Enter logs only the ui.visit.menus visit and returns; every other type, including ones
		// without a case, logs ui.visit.main_start_screen.<Type> with whatever the case added.
		switch(e.Type)
		{
		case MainScreenUIEvent.Types.Enter:
			LogEnterUIEvent("main_start_screen");
			return;

		case MainScreenUIEvent.Types.FBButton:
			parameters["never_logged_in"] = (!AppPersistentData.General.LoggedToFacebookOnce).ToString();
			break;
		}

		LogUIEvent("main_start_screen", e.Type.ToString(), parameters);
	}

	private void LogSettingsMenuUIEvent(SettingsMenuUIEvent e)
	{
		var parameters = new Dictionary<string,string>();
		switch(e.Type)
		{
		case SettingsMenuUIEvent.Types.Enter:
			LogEnterUIEvent("settings_menu");
			return;

		case SettingsMenuUIEvent.Types.MusicButton:
			// muted is the inverse of the stored setting at handling time, so its value depends on
			// whether the toggle has already been applied.
			parameters["muted"] = (!AppPersistentData.Settings.MusicOn).ToString();
			break;

		case SettingsMenuUIEvent.Types.SoundButton:
			parameters["muted"] = (!AppPersistentData.Settings.SoundOn).ToString();
			break;

		case SettingsMenuUIEvent.Types.HelpButton:
			AddContextualLevelInfoInParams(parameters);
			break;
		
		case SettingsMenuUIEvent.Types.FBButton:
			parameters["never_logged_in"] = (!AppPersistentData.General.LoggedToFacebookOnce).ToString();
			break;
		}

		LogUIEvent("settings_menu", e.Type.ToString(), parameters);
	}

	private void LogPauseMenuUIEvent(PauseMenuUIEvent e)
	{
		var parameters = new Dictionary<string,string>();
		switch(e.Type)
		{
		case PauseMenuUIEvent.Types.Enter:
			LogEnterUIEvent("pause_menu");
			return;

		case PauseMenuUIEvent.Types.MusicButton:
			parameters["muted"] = (!AppPersistentData.Settings.MusicOn).ToString();
			break;

		case PauseMenuUIEvent.Types.SoundButton:
			parameters["muted"] = (!AppPersistentData.Settings.SoundOn).ToString();
			break;
		
		case PauseMenuUIEvent.Types.HelpButton:
			AddContextualLevelInfoInParams(parameters);
			break;
		}

		LogUIEvent("pause_menu", e.Type.ToString(), parameters);
	}

	private void LogNavigationMenuUIEvent(NavigationMenuUIEvent e)
	{
		var parameters = new Dictionary<string,string>();
		switch(e.Type)
		{
		case NavigationMenuUIEvent.Types.Enter:
			LogEnterUIEvent("hand_menu");
			return;

		case NavigationMenuUIEvent.Types.HomeButton:
			parameters["last_level_ID_reached"] = HomePlayerProfile.SocialMap.ReachedLevel;
			break;
		}

		LogUIEvent("hand_menu", e.Type.ToString(), parameters);
	}

	private void LogEnterUIEvent(string menuID)
	{
		var parameters = new Dictionary<string,string>();
		parameters["menu_ID"] = menuID;
		_swrveAnalytics.LogNamedEvent("ui.visit.menus", parameters);
	}

	/// <summary>
	/// e.g. menu "settings_menu" and event "MusicButton" give "ui.visit.settings_menu.MusicButton";
	/// neither part passes through EncodeForEventName.
	/// </summary>
	private void LogUIEvent(string menuID, string eventName, Dictionary<string,string> parameters = null)
	{
		_swrveAnalytics.LogNamedEvent("ui.visit." + menuID + "." + eventName, parameters);
	}
	#endregion
	
	
	#region Event Handlers - Tutorial
	private void LogTutorialEvent(TutorialEvent e)
	{
		// The tutorial name is appended as given, with no parameters.
		_swrveAnalytics.LogNamedEvent("gameplay.tutorial." + e.Name, null);	
	}
	#endregion

	#region Event Handlers - Login
	private void LogLoginFlowEvent(LoginFlowEvent e)
	{
		var parameters = new Dictionary<string, string>();
		// The event supplies its own string form of the login endpoints.
		parameters["endpoints"] = e.GetEventString();
		_swrveAnalytics.LogNamedEvent("login.flow_endpoints", parameters);
	}
	#endregion

	#region Event Handlers - Rate This App
	private void LogRateThisAppEvent(RateThisAppEvent e)
	{
		// On a first prompt the name becomes "social.app_rating.first_time_" plus the lowercased
		// answer name; otherwise the prefix is empty.
		var subCategory = e.IsFirstTime ? "first_time_" : string.Empty;
		var detail = e.Answer.ToString().ToLower();

		_swrveAnalytics.LogNamedEvent("social.app_rating." + subCategory + detail, null);	
	}
	#endregion

	#region Event Handlers - Wheel Of Smek
	private void LogWheelOfSmekFlowEvent(WheelOfSmekFlowEvent e)
	{
		var eventName = "gameplay.wheel_of_smek.";
		// "first_time_" is added for a first-time enter or start but never for the back flow
		// point, e.g. a first spin logs "gameplay.wheel_of_smek.first_time_start".
		if ((e.FlowPoint != WheelOfSmekFlowEvent.FlowPoints.WheelBackBeforeStart) && e.IsFirstTime) 
		{
			eventName += "first_time_";	
		}

		switch (e.FlowPoint) 
		{
			case WheelOfSmekFlowEvent.FlowPoints.WheelEnter: {
				eventName += "click";
				break;
			}

			case WheelOfSmekFlowEvent.FlowPoints.WheelStarted: {
				eventName += "start";
				break;
			}

			case WheelOfSmekFlowEvent.FlowPoints.WheelBackBeforeStart: {
				eventName += "back";
				break;
			}
		}	

		_swrveAnalytics.LogNamedEvent(eventName, null);		
	}
	#endregion

	#region Event Handlers - Video Ad
	private void LogVideoAdFlowEvent(VideoAdFlowEvent e)
	{
		var eventParams = new Dictionary<string, string>();

		var eventName = "monetization.video_ad.";
		// MapScreen gives the "world_map." segment; every other context shares "level.".
		eventName += (e.Context == VideoAdFlowEvent.Contexts.MapScreen) ? "world_map." : "level.";

		// As with the wheel, a closed video never gets the "first_time_" prefix.
		if ((e.FlowPoint != VideoAdFlowEvent.FlowPoints.VideoClosed) && e.IsFirstTime) 
		{
			eventName += "first_time_";	
		}

		switch (e.FlowPoint) 
		{
			case VideoAdFlowEvent.FlowPoints.PopupEntered: {
				eventName += "click";
				break;
			}

			case VideoAdFlowEvent.FlowPoints.VideoStarted: {
				
				// In the level context a video start uses "click", the same suffix as
				// PopupEntered, so both flow points share one event name there; only the start
				// adds Remaining_Coins. On the map it gives e.g.
				// "monetization.video_ad.world_map.play".
				eventName += (e.Context == VideoAdFlowEvent.Contexts.MapScreen) ? "play" : "click";
				eventParams.Add("Remaining_Coins", _remainingCoinsClassificator.GetClassification(HomePlayerProfile.Player.VirtualCurrency));
				break;
			}

			case VideoAdFlowEvent.FlowPoints.RewardClaimed: {
				eventName += "complete";
				break;
			}

			case VideoAdFlowEvent.FlowPoints.VideoClosed: {
				eventName += "close";
				break;
			}
		}	

		_swrveAnalytics.LogNamedEvent(eventName, eventParams);		
	}
	#endregion

	/// <summary>
	/// e.g. "Gate #3" becomes "Gate3". A new Regex is built on each call.
	/// </summary>
	private string EncodeForEventName(string str)
	{
		// Remove all characters that are not a-zA-Z0-9_-
		var regex = new Regex("[^a-zA-Z0-9_-]");
		return regex.Replace(str, string.Empty);
	}
}
