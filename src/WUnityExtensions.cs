using UnityEngine;

public static class WUnityExtensions
{
	/// <summary>
	/// The text of a localization key in the current language.
	/// </summary>
	public static string Localize(this string key)
	{
		return SellariaLocalization.Instance.GetValue(key);
	}

	public static Vector3 ToVector3(this Vector2 vector)
	{
		return new Vector3(vector.x, vector.y, 0f);
	}

	public static Vector2 ToVector2(this Vector3 vector)
	{
		return new Vector2(vector.x, vector.y);
	}
}
