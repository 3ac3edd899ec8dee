/*
 * Lets the player choose between the local profile and its online counterpart when the two
 * conflict. OnShow fills two panels with the save date, level, stars and coins of each side. The
 * local choice resolves in place and closes after a short delay; the online choice records the
 * choice and resets to the map screen. Both choices disable the buttons first, so only one goes
 * through, and both send the login analytics event with the chosen resolution.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerProfileConflictPopup : View
{
	public EaseInEaseOutAnimator NPCAnimator;
	public PlayerProfileConflictPopup.PlayerProfileInfoUI LocalProfileUI;
	public PlayerProfileConflictPopup.PlayerProfileInfoUI OnlineProfileUI;

	public bool ConflictResolved
	{
		get;
		protected set;
	}

	protected override void OnShow()
	{
		this.SetButtonsColliderEnabled(true);
		this.ConflictResolved = false;
		// Marks the warning as shown; either choice clears the flag again.
		GameFlowManager.Instance.PlayerProfileConflictWarningShownOnce = true;
		this.NPCAnimator.EaseIn();
		this.UpdateUI();
	}

	private void UpdateUI()
	{
		PlayerProfileConflictPopup.PlayerProfileInfo playerProfileInfo = new PlayerProfileConflictPopup.PlayerProfileInfo();
		PlayerProfileConflictPopup.PlayerProfileInfo playerProfileInfo2 = new PlayerProfileConflictPopup.PlayerProfileInfo();
		// Online values come from named pages of the counterpart, cast with as, so a page of
		// another type gives null.
		var pageSaveInfo = HomePlayerProfile.Instance.GetCurrentProfileOnlineCounterpart("SaveInfo") as PlayerProfilePages.PageSaveInfo;
		var pageProgression = HomePlayerProfile.Instance.GetCurrentProfileOnlineCounterpart("Progression") as PlayerProfilePages.PageProgression;
		var pageSocialMap = HomePlayerProfile.Instance.GetCurrentProfileOnlineCounterpart("SocialMap") as PlayerProfilePages.PageSocialMap;
		var pagePlayer = HomePlayerProfile.Instance.GetCurrentProfileOnlineCounterpart("Player") as PlayerProfilePages.PagePlayer;
		playerProfileInfo.LatestSave = HomePlayerProfile.SaveInfo.LastSave;
		// Strips the "Level " prefix, so "Level 12" shows as 12.
		playerProfileInfo.LevelReached = HomePlayerProfile.SocialMap.ReachedLevel.Replace("Level ", string.Empty);
		playerProfileInfo.CollectedStars = HomePlayerProfile.Progression.CollectedStars;
		playerProfileInfo.VirtualCurrency = HomePlayerProfile.Player.VirtualCurrency;
		playerProfileInfo2.LatestSave = pageSaveInfo.LastSave;
		playerProfileInfo2.LevelReached = pageSocialMap.ReachedLevel.Replace("Level ", string.Empty);
		playerProfileInfo2.CollectedStars = pageProgression.CollectedStars;
		playerProfileInfo2.VirtualCurrency = pagePlayer.VirtualCurrency;
		this.SetProfileInfo(playerProfileInfo, this.LocalProfileUI);
		this.SetProfileInfo(playerProfileInfo2, this.OnlineProfileUI);
	}

	private void SetProfileInfo(PlayerProfileConflictPopup.PlayerProfileInfo profileInfo, PlayerProfileConflictPopup.PlayerProfileInfoUI ui)
	{
		// The save time is converted to local time and shown with the short date pattern d,
		// followed by the localized level line.
		ui.InfoLine.text = SellariaLocalization.Instance.GetFormattedDateTime(profileInfo.LatestSave.ToLocalTime(), "d") + " \u00AD- " + string.Format(SellariaLocalization.Instance.GetValue("PlayerProfile_Conflict_Level"), profileInfo.LevelReached);
		ui.Coins.text = profileInfo.VirtualCurrency.ToString();
		ui.CollectedStars.text = profileInfo.CollectedStars.ToString();
	}

	private void OnLocalProfileChoosen()
	{
		this.SetButtonsColliderEnabled(false);
		this.ConflictResolved = true;
		GameFlowManager.Instance.PlayerProfileConflictWarningShownOnce = false;
		HomePlayerProfile.Instance.ResolveConflicts(HomePlayerProfile.ConflictResolution.Local);
		// Set before Close, whose analytics send then carries the local choice.
		GameFlowManager.Instance.LoginFlowAnalyticEvent.ConflictResolution = HomePlayerProfile.ConflictResolution.Local;
		this.Close();
	}

	private void OnOnlineProfileChoosen()
	{
		this.SetButtonsColliderEnabled(false);
		this.ConflictResolved = true;
		GameFlowManager.Instance.PlayerProfileConflictWarningShownOnce = false;
		// This path does not call Close, so the analytics event is sent here before the reset.
		GameFlowManager.Instance.LoginFlowAnalyticEvent.ConflictResolution = HomePlayerProfile.ConflictResolution.Online;
		GameFlowManager.Instance.SendLoginFlowAnalyticEvent();
		GameFlowManager.Instance.ResetToMapScreen(true);
	}

	private void SetButtonsColliderEnabled(bool value)
	{
		this.LocalProfileUI.ButtonCollider.enabled = value;
		this.OnlineProfileUI.ButtonCollider.enabled = value;
	}

	/// <summary>
	/// The NPC eases out and the view closes 0.05 s later; analytics are sent at once, not after
	/// the delay.
	/// </summary>
	public override void Close()
	{
		this.NPCAnimator.EaseOut();
		base.StartCoroutine(this.DelayedClose());
		GameFlowManager.Instance.SendLoginFlowAnalyticEvent();
	}

	private IEnumerator DelayedClose()
	{
		yield return new WaitForSeconds(0.05f);
		this.NPCAnimator.gameObject.SetActive(false);
		base.Close();
		yield break;
	}

	/// <summary>
	/// Serializable, so each side's text fields and button collider can be assigned in the
	/// inspector.
	/// </summary>
	[Serializable]
	public class PlayerProfileInfoUI
	{
		public tk2dTextMesh InfoLine;
		public tk2dTextMesh Coins;
		public tk2dTextMesh CollectedStars;
		public Collider ButtonCollider;
	}

	private class PlayerProfileInfo
	{
		public string LevelReached;
		public int VirtualCurrency;
		public int CollectedStars;
		public DateTime LatestSave;
	}
}
