/// <summary>
/// Maps a known icon name to its glyph string and returns an empty string otherwise.
/// </summary>
public class IconCharUtils {

    public static string GetUnicodeFromIconName(string iconName) {

        switch (iconName) {
          case "icon_smekcoin":
              return "\u05FB";
        }

        return string.Empty;
    }
}
