using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using SellariaMiniJSON;

/// <summary>
/// The texts of the current language, read from the strings file Resources/Localization/&lt;language&gt;.json
/// (one JSON object of key to text). A key with no text gives the key itself.
/// </summary>
public class SellariaLocalization : MonoBehaviour
{
	private static SellariaLocalization _instance;

	/// <summary>
	/// A language name as the game knows it ("English", "French", "FrenchCanadian"...).
	/// </summary>
	public string CurrentLanguage = "English";

	private Dictionary<string, object> _texts = new Dictionary<string, object>();

	public static SellariaLocalization Instance { get { return _instance; } }

	public static bool IsValid()
	{
		return _instance != null;
	}

	private void Awake()
	{
		_instance = this;
		TextAsset strings = Resources.Load<TextAsset>("Localization/" + CurrentLanguage);
		Dictionary<string, object> texts = strings != null ? Json.Deserialize(strings.text) as Dictionary<string, object> : null;
		if (texts != null)
		{
			_texts = texts;
		}
	}

	public string GetValue(string key)
	{
		object text;
		if (key != null && _texts.TryGetValue(key, out text) && text != null)
		{
			return text.ToString();
		}
		return key;
	}

	public string GetFormattedDateTime(DateTime dateTime, string format)
	{
		return dateTime.ToString(format, CultureInfo.CurrentCulture);
	}
}
