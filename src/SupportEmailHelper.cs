using UnityEngine;

public static class SupportEmailHelper
{
	/// <summary>
	/// Opens a new mail to the support address, with the subject that the configuration data give.
	/// </summary>
	public static void OpenSupportEmail()
	{
		ConfigurationData configuration = Database.Instance.ConfigurationData;
		string url = SellariaMailToUrlBuilder.MailToBuilder(new string[] { configuration.SupportEmailTo }, null, null, configuration.SupportEmailTitle);
		Application.OpenURL(url);
	}
}
