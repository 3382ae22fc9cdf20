using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using Microsoft.Toolkit.Win32.UI.XamlHost;

namespace InkWorkspace.Uwp
{
    /// <summary>
    /// The UWP application of the host process; its resources hold the accent brushes that
    /// WorkspaceControl rewrites when the theme changes.
    /// </summary>
    public sealed partial class App : XamlApplication
    {
        /// <summary>
        /// Shared appearance state that the controls and views bind to.
        /// </summary>
        public CommonViewModel CommonViewModel { get; }

        public App()
        {
            InitializeComponent();

            // The view model reads the settings in its constructor, so they must exist first.
            SettingsHelper.CreateSettings();
            CommonViewModel = new CommonViewModel();
        }
    }
}
