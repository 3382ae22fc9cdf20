/*
 * Hosts a UWP color-picker control inside WPF through a XAML island, built the same way as the
 * capturing panel: the control is created by its full type name and wrapped in a WindowsXamlHost.
 * Show and Refresh pass screen and theme information straight on to the control.
 */
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Factories;
using Microsoft.Toolkit.Wpf.UI.XamlHost;
using Microsoft.Toolkit.Win32.UI.XamlHost;
using Windows.UI.Xaml;


namespace InkWorkspace.Wpf.Hosts
{
    public class ColorPickerHost : IXamlHost
    {
        private readonly WindowsXamlHost _xamlHostControl;

        private readonly ColorPickerControl _colorPickerControl;

        public ColorPickerHost()
        {
            // If the factory returns another type, the as cast stores null here.
            _colorPickerControl =
                UWPTypeFactory.CreateXamlContentByType(typeof(ColorPickerControl).FullName) as ColorPickerControl;
            _xamlHostControl = XamlHostControlFactory.Create(_colorPickerControl);
        }

        public bool IsPopupOpen => _colorPickerControl.IsPopupOpen;

        public WindowsXamlHost Host => _xamlHostControl;

        public UIElement Control => _colorPickerControl;

        public void ShowFlyout(ScreenInfo screenInfo)
        {
            _colorPickerControl.Show(screenInfo);
        }

        public void RefreshFlyout(ScreenInfo screenInfo, ThemeInfo themeInfo)
        {
            _colorPickerControl.Refresh(screenInfo, themeInfo);
        }

        public void HideFlyout()
        {
        }
    }
}
