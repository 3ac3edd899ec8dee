/*
 * Holds colour constants and turns colours into the hex text used in inline gradient styles.
 */
using UnityEngine;

public static class HomeColors
{
    // ========================================
    // COINS
    public static readonly Color CoinsTop = ConvertColor(255, 247, 131);
    public static readonly Color CoinsBottom = ConvertColor(214, 168, 35);

    // ========================================
    // FUNCTIONS
    public static Color ConvertColor(float r, float g, float b, float a = 255)
    {
        // Maps 0–255 channels to Unity's 0–1 range; alpha defaults to 255, i.e. fully opaque.
        return new Color(r / 255, g / 255, b / 255, a / 255);
    }

    public static string ColorToHex(Color32 color)
    {
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
        return hex;
    }

    public static string GetInlineStyleString(Color topGradient, Color bottomGradient)
    {
        // The Color arguments convert implicitly to Color32, so the result is the prefix followed
        // by two 8-digit RGBA codes; for example, CoinsTop gives FFF783FF.
        return "^G" + ColorToHex(topGradient) + ColorToHex(bottomGradient);
    }
}
