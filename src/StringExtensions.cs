public static class StringExtensions
{
	/// <summary>
	/// The whole number a string holds, or 0 when it holds none (empty text, "Level 3").
	/// </summary>
	public static int ToInt(this string text)
	{
		int value;
		int.TryParse(text, out value);
		return value;
	}
}
