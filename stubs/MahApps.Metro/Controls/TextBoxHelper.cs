// Stand-in for MahApps.Metro's TextBoxHelper: the Watermark attached property, shown as the
// element's tool tip.
using System.Windows;

namespace MahApps.Metro.Controls;

public static class TextBoxHelper
{
    public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached(
        "Watermark", typeof(string), typeof(TextBoxHelper),
        new PropertyMetadata(null, (element, e) => ((FrameworkElement)element).ToolTip = e.NewValue));

    public static string GetWatermark(DependencyObject element) => (string)element.GetValue(WatermarkProperty);

    public static void SetWatermark(DependencyObject element, string value) => element.SetValue(WatermarkProperty, value);
}
