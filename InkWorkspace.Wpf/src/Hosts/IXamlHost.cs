/*
 * Contract for a host that wraps a UWP XAML control in a WPF WindowsXamlHost and can show, refresh
 * or hide its flyout.
 */
using InkWorkspace.Uwp.Models;
using Microsoft.Toolkit.Wpf.UI.XamlHost;
using Windows.UI.Xaml;

namespace InkWorkspace.Wpf.Hosts
{
    public interface IXamlHost
    {
        void ShowFlyout(ScreenInfo screenInfo);
        /// <summary>
        /// Unlike ShowFlyout, this also takes ThemeInfo, so a refresh can pick up theme changes.
        /// </summary>
        void RefreshFlyout(ScreenInfo screenInfo, ThemeInfo themeInfo);
        void HideFlyout();
        bool IsPopupOpen { get; }
        WindowsXamlHost Host { get; }
        UIElement Control { get; }
    }
}
