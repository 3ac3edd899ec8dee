/*
 * Character entry for the picker: its unlock state and description text come from the player
 * profile, the rewardables database and localized strings.
 */
using System;
using UnityEngine;

public class CharacterCarouselItem : CarouselItem
{
	public string CharacterId;
	public string SpecialMoveId;

	public override bool IsUnlocked()
	{
		// A character named in CharacterToForce reads as locked even if the profile unlocks it,
		// until the carousel's unlock animation clears that field.
		return !(HomePlayerProfile.Progression.CharacterToForce == this.CharacterId) && HomePlayerProfile.Characters.IsCharacterUnlocked(this.CharacterId);
	}

	private bool IsSpecialMoveUnlocked()
	{
		return HomePlayerProfile.BoovMoves.IsBoovMoveUnlocked(this.SpecialMoveId);
	}

	private string GetUnlockableDescription(string id)
	{
		string text = "CharacterSelect_" + id + "_LockedText";
		RewardablesData.UnlockableItem unlockableItemByName = Database.Instance.RewardablesData.GetUnlockableItemByName(id);
		if (unlockableItemByName != null)
		{
			if (!string.IsNullOrEmpty(unlockableItemByName.LevelNumber))
			{
				return string.Format(SellariaLocalization.Instance.GetValue(text), unlockableItemByName.LevelNumber);
			}
			if (unlockableItemByName.CollectedStars > 0)
			{
				// Remaining stars never go below 0, and the _Multiple key is used for 0 or for
				// more than 1. Needing 30 with 25 collected gives 5 and the plural key; with 29
				// collected it gives 1 and the singular key.
				int num = Math.Max(0, unlockableItemByName.CollectedStars - HomePlayerProfile.Progression.CollectedStars);
				return string.Format(SellariaLocalization.Instance.GetValue(text + ((num > 1 || num == 0) ? "_Multiple" : string.Empty)), num);
			}
		}
		return SellariaLocalization.Instance.GetValue(text);
	}

	/// <summary>
	/// Checked in order: the ComingSoon placeholder, a locked character, a locked special move, and
	/// otherwise the special move's description.
	/// </summary>
	public override string GetDescriptionText()
	{
		if (this.CharacterId == "ComingSoon")
		{
			return SellariaLocalization.Instance.GetValue("CharacterSelect_ComingSoon");
		}
		if (!this.IsUnlocked())
		{
			return this.GetUnlockableDescription(this.CharacterId);
		}
		if (!string.IsNullOrEmpty(this.SpecialMoveId) && !this.IsSpecialMoveUnlocked())
		{
			return this.GetUnlockableDescription(this.SpecialMoveId);
		}
		return SellariaLocalization.Instance.GetValue("UnlockSystem_BoovMoveDescription" + this.SpecialMoveId);
	}
}
