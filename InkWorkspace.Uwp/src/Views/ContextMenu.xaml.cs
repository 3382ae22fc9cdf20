/*
 * Builds a context menu page whose stop-capturing controls follow the workspace's capturing state.
 * On Windows 11 the inline grid is collapsed, and a menu flyout attached to PopupGrid is shown
 * each time the context menu control raises PopupOpened. On other versions the grid stays visible
 * and a flyout shadow is cast onto ShadowGrid. Both click handlers hide the context menu before
 * acting.
 */
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Helpers;
using Microsoft.Toolkit.Win32.UI.XamlHost;
using System;
using System.Threading.Tasks;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class ContextMenu : Page
    {
        #region fields

        /// <summary>
        /// Last capturing state received, kept so the Windows 11 flyout can enable its first item
        /// when it opens later.
        /// </summary>
        private bool _isCapturing;

        #endregion fields

        #region constructors

        public ContextMenu()
        {
            InitializeComponent();
            InitializeContextMenu();
        }

        #endregion constructors

        #region private methods

        private void InitializeContextMenu()
        {
            WorkspaceControl.Current
                .CapturingStateChanged += OnCaptureStateChanged;

            if (OsVersionHelper.IsWindows11())
            {
                ContextMenuGrid.Visibility = Visibility.Collapsed;

                ContextMenuControl.Current.PopupOpened += () => ShowPopup();
            }
            else
            {
                FlyoutShadow.Receivers.Add(ShadowGrid);
            }
        }

        private async void ShowPopup()
        {
            // Waits 20 ms before reading and showing the flyout.
            await Task.Delay(20);

            // The flyout comes from PopupGrid's attached-flyout property, and its first item is
            // enabled only while capturing.
            var flyout = PopupGrid.GetValue(FlyoutBase.AttachedFlyoutProperty) as FlyoutBase;

            (flyout as MenuFlyout).Items[0].IsEnabled = _isCapturing;

            flyout.ShowAt(PopupGrid);
        }

        private void OnCaptureStateChanged(CapturingState captureState)
        {
            // True only for Capturing, so Stoping or any other state disables the button, the menu
            // item and the flag together.
            StopCapturingButton.IsEnabled = _isCapturing = StopCapturingMenuItem.IsEnabled = captureState == CapturingState.Capturing;
        }

        #endregion private methods

        private void StopCapturing(object sender, RoutedEventArgs e)
        {
            ContextMenuControl.Current.Hide();

            WorkspaceControl.Current.SetCapturingState(CapturingState.Stoping);
        }

        private void CloseApp(object sender, RoutedEventArgs e)
        {
            ContextMenuControl.Current.Hide();

            ContextMenuControl.Current.CloseApp();
        }
    }
}
