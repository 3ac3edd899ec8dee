using UnityEngine;
using Xunit;

public class ServicesTests
{
	[Fact]
	public void LocalizationGivesTheTextOfAKeyInTheCurrentLanguageAndTheKeyItselfWhenItHasNone()
	{
		EngineHost.Reset();
		SellariaLocalization localization = new GameObject("Localization").AddComponent<SellariaLocalization>();

		Assert.Equal("English", SellariaLocalization.Instance.CurrentLanguage);
		Assert.Equal("Level 7", string.Format(localization.GetValue("HUD_Level"), 7));
		Assert.Equal("No_Such_Key", localization.GetValue("No_Such_Key"));
	}
}
