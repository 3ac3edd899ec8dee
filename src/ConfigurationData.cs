/*
 * Support e-mail recipient and subject, both empty until set on the asset.
 */
using UnityEngine;

public class ConfigurationData : DataPage {

	public string SupportEmailTo = string.Empty;
	public string SupportEmailTitle = string.Empty; 
}
