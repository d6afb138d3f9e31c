// Stand-in for MahApps.Metro's ToggleSwitch: a button whose click flips IsOn and raises Toggled.
// It shows its Header followed by the content of its current state.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls;

public class ToggleSwitch : Button
{
    bool isOn;
    object header;
    object onContent = "On";
    object offContent = "Off";

    public ToggleSwitch() => Show();

    public event RoutedEventHandler Toggled;

    public bool IsOn
    {
        get => isOn;
        set
        {
            if (isOn == value) return;
            isOn = value;
            Show();
            Toggled?.Invoke(this, new RoutedEventArgs());
        }
    }

    public object Header { get => header; set { header = value; Show(); } }
    public object OnContent { get => onContent; set { onContent = value; Show(); } }
    public object OffContent { get => offContent; set { offContent = value; Show(); } }

    protected override void OnClick()
    {
        base.OnClick();
        IsOn = !IsOn;
    }

    void Show() => Content = $"{Header} {(IsOn ? OnContent : OffContent)}".Trim();
}
