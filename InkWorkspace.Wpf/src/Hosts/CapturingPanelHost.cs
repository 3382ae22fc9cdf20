/*
 * Hosts a UWP capturing-panel control inside WPF through a XAML island. The constructor creates
 * the control by its full type name through UWPTypeFactory and wraps it in a WindowsXamlHost,
 * which is exposed as Host. The flyout methods pass screen and theme information on to the
 * control.
 */
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Factories;
using Microsoft.Toolkit.Wpf.UI.XamlHost;
using Microsoft.Toolkit.Win32.UI.XamlHost;
using Windows.UI.Xaml;

namespace InkWorkspace.Wpf.Hosts
{
    public class CapturingPanelHost : IXamlHost
    {
        private readonly WindowsXamlHost _xamlHostControl;

        private readonly CapturingPanelControl _capturingPanelControl;

        public CapturingPanelHost()
        {
            // The as cast leaves this field null if the factory returns another type, and the
            // flyout methods then do nothing.
            _capturingPanelControl =
                UWPTypeFactory.CreateXamlContentByType(typeof(CapturingPanelControl).FullName) as
                    CapturingPanelControl;
            _xamlHostControl = XamlHostControlFactory.Create(_capturingPanelControl);
        }

        public bool IsPopupOpen => _capturingPanelControl.IsPopupOpen;


        public WindowsXamlHost Host => _xamlHostControl;

        public UIElement Control => _capturingPanelControl;

        public void ShowFlyout(ScreenInfo screenInfo)
        {
            _capturingPanelControl?.Show(screenInfo);
        }

        public void RefreshFlyout(ScreenInfo screenInfo, ThemeInfo themeInfo)
        {
            _capturingPanelControl?.Refresh(screenInfo, themeInfo);
        }

        public void HideFlyout()
        {
            _capturingPanelControl?.Hide();
        }
    }
}
