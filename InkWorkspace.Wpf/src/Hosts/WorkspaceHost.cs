using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Factories;
using Microsoft.Toolkit.Wpf.UI.XamlHost;
using Microsoft.Toolkit.Win32.UI.XamlHost;
using Windows.UI.Xaml;

namespace InkWorkspace.Wpf.Hosts
{
    /// <summary>
    /// Wraps the UWP workspace in a WindowsXamlHost so WPF can show it. The UWP control is created
    /// through the type factory before the host is built around it.
    /// </summary>
    public class WorkspaceHost : IXamlHost
    {
        private readonly WindowsXamlHost _xamlHostControl;

        private readonly WorkspaceControl _workspaceControl;

        public WorkspaceHost()
        {
            _workspaceControl =
                UWPTypeFactory.CreateXamlContentByType(typeof(WorkspaceControl).FullName) as WorkspaceControl;
            _xamlHostControl = XamlHostControlFactory.Create(_workspaceControl);
        }

        public bool IsPopupOpen => _workspaceControl.IsPopupOpen;

        public WindowsXamlHost Host => _xamlHostControl;

        public UIElement Control => _workspaceControl;

        public void ShowFlyout(ScreenInfo screenInfo)
        {
            _workspaceControl.Show(screenInfo);
        }

        public void RefreshFlyout(ScreenInfo screenInfo, ThemeInfo themeInfo)
        {
            _workspaceControl.Refresh(screenInfo, themeInfo);
        }

        public void HideFlyout()
        {
            _workspaceControl.Hide();
        }
    }
}
