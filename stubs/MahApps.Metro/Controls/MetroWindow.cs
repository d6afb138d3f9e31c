// Stand-in for MahApps.Metro's MetroWindow: a plain Window whose background and text follow the
// brushes of the theme dictionary that the application merges (see ThemeManager).
using System.Windows;

namespace MahApps.Metro.Controls;

public class MetroWindow : Window
{
    public MetroWindow()
    {
        SetResourceReference(BackgroundProperty, "Theme.Background");
        SetResourceReference(ForegroundProperty, "Theme.Foreground");
    }
}
