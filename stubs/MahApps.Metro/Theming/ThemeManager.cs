// Stand-in for ControlzEx's ThemeManager: swaps the merged theme dictionary
// (Styles/Themes/<base colour>.<accent>.xaml) for the one of another base colour with the same accent.
using System;
using System.IO;
using System.Windows;

namespace ControlzEx.Theming;

public class ThemeManager
{
    const string ThemesFolder = "/Styles/Themes/";

    public static ThemeManager Current { get; } = new();

    /// <summary>
    /// Unlike ControlzEx's lookup of registered themes, this stub only renames the first merged
    /// dictionary under /Styles/Themes/, doing nothing if none.
    /// </summary>
    public void ChangeThemeBaseColor(Application application, string baseColor)
    {
        var dictionaries = application.Resources.MergedDictionaries;
        for (int i = 0; i < dictionaries.Count; i++)
        {
            string source = dictionaries[i].Source?.OriginalString ?? string.Empty;
            int folder = source.IndexOf(ThemesFolder, StringComparison.Ordinal);
            if (folder < 0) continue;

            string theme = Path.GetFileNameWithoutExtension(source);
            string accent = theme.Substring(theme.IndexOf('.') + 1);
            string newSource = source.Substring(0, folder + ThemesFolder.Length) + baseColor + "." + accent + ".xaml";
            dictionaries[i] = new ResourceDictionary { Source = new Uri(newSource, UriKind.RelativeOrAbsolute) };
            return;
        }
    }
}
