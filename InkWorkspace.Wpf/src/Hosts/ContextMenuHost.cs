using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Factories;
using Microsoft.Toolkit.Wpf.UI.XamlHost;
using Microsoft.Toolkit.Win32.UI.XamlHost;
using Windows.UI.Xaml;

namespace InkWorkspace.Wpf.Hosts
{
    /// <summary>
    /// Wraps the UWP context menu in a WindowsXamlHost so WPF can show it. The UWP control is
    /// created through the type factory before the host is built around it.
    /// </summary>
    public class ContextMenuHost : IXamlHost
    {
        private readonly WindowsXamlHost _xamlHostControl;

        private readonly ContextMenuControl _contextMenuControl;

        public ContextMenuHost()
        {
            _contextMenuControl =
                UWPTypeFactory.CreateXamlContentByType(typeof(ContextMenuControl).FullName) as ContextMenuControl;
            _xamlHostControl = XamlHostControlFactory.Create(_contextMenuControl);
        }

        public bool IsPopupOpen => _contextMenuControl.IsPopupOpen;

        public WindowsXamlHost Host => _xamlHostControl;

        public UIElement Control => _contextMenuControl;

        public void ShowFlyout(ScreenInfo screenInfo)
        {
            _contextMenuControl.Show(screenInfo);
        }

        public void RefreshFlyout(ScreenInfo screenInfo, ThemeInfo themeInfo)
        {
            _contextMenuControl.Refresh(screenInfo, themeInfo);
        }

        public void HideFlyout()
        {
            _contextMenuControl.Hide();
        }
    }
}
