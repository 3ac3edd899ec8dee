using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the progression gate's current bonus challenge: the first of Challenge1, Challenge2...
/// that is unlocked and not completed, played on ChallengeLevels at the same index. Play selects
/// its level and opens the character selection, as a level bubble on the map does.
/// </summary>
public class SlushiousChallengePopup : View
{
	public List<Level> ChallengeLevels = new List<Level>();
	public tk2dTextMesh TitleText;
	public GameObject PlayButton;

	private Level _challengeLevel;

	protected override void OnShow()
	{
		_challengeLevel = null;
		for (int i = 0; i < ChallengeLevels.Count && _challengeLevel == null; i++)
		{
			string challengeId = "Challenge" + (i + 1);
			if (HomePlayerProfile.Progression.IsSlushiousChallengeUnlocked(challengeId) && !HomePlayerProfile.Progression.IsSlushiousChallengeCompleted(challengeId))
			{
				_challengeLevel = ChallengeLevels[i];
			}
		}

		// With no challenge to play (the next one is still waiting), there is nothing to select.
		PlayButton.SetActive(_challengeLevel != null);
		TitleText.text = SellariaLocalization.Instance.GetValue(_challengeLevel != null ? _challengeLevel.OptionalTitleKey : "Progression_Slushious_Title");
	}

	protected void PlayClicked()
	{
		GameFlowManager.Instance.SelectedLevel = _challengeLevel;
		SelectCharacter selectCharacterPopup = ViewManager.Instance.ShowView("SelectCharacterPopup") as SelectCharacter;
		selectCharacterPopup.Title = TitleText.text;
	}
}
