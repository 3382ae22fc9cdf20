/*
 * Shows and maintains the notification-area icon. The constructor creates the icon with a loading
 * tooltip, forwards mouse clicks through IconClicked, and rebuilds the icon when system
 * preferences or the window's DPI change. UpdateIcon swaps the icon on the UI dispatcher, using a
 * file chosen by system theme and loading state. IsApplicationLoaded switches both that file and
 * the tooltip.
 */
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Wpf.Extensions;
using InkWorkspace.Wpf.Helpers;
using InkWorkspace.Wpf.Platform;
using InkWorkspace.Wpf.Providers;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Forms;

namespace InkWorkspace.Wpf.Services
{
    public class TrayIconService : ITrayIconService
    {
        private const string LoadingSuffix = "_Loading";
        private const string LightThemeIconPath = "/Icons/TrayIconBlack";
        private const string DarkThemeIconPath = "/Icons/TrayIconWhite";

        private readonly Window _window;
        private readonly Windows.ApplicationModel.Resources.ResourceLoader _resourceLoader;
        private readonly NotifyIcon _notifyIcon;

        public event EventHandler<MouseEventArgs> IconClicked;

        private bool _isApplicationLoaded;

        public TrayIconService(Window window, IResourceLoaderProvider resourceLoaderProvider)
        {
            _notifyIcon = new NotifyIcon();
            _resourceLoader = resourceLoaderProvider.GetResourceLoader();
            _notifyIcon.Text = _resourceLoader.GetString("TrayIcon_Loading");
            _notifyIcon.Visible = true;
            _notifyIcon.MouseClick += OpenFlyout;
            _notifyIcon.Tag = "InkWorkspaceNotifyIcon";
            // Rebuilding on any user preference change lets a theme switch pick up the other icon
            // file.
            SystemEvents.UserPreferenceChanged += (_, __) =>
            {
                UpdateIcon();
            };

            _window = window;
            // Passes true so that UpdateIcon also hides and reshows the icon after swapping it.
            _window.DpiChanged += (_, __) =>
            {
                UpdateIcon(true);
            };
            UpdateIcon();
        }

        #region Public members

        public bool IsApplicationLoaded 
        { 
            get { return _isApplicationLoaded; }
            set
            {
                _isApplicationLoaded = value;
                UpdateIcon();
            }
        }

        public void HideIcon()
        {
            _notifyIcon.Visible = false;
            // Hiding first takes the icon out of the notification area before its resources are
            // released.
            _notifyIcon.Dispose();
        }

        #endregion

        #region Private members

        private void UpdateIcon(bool isDpiChanged = false)
        {
            try
            {
                // All icon work runs synchronously on the WPF dispatcher, since the events that
                // trigger it may arrive on other threads. Any exception, such as a missing icon
                // file, is swallowed.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var path = BuildIconPath();
                    var dpi = _window.Dpi();
                    // Sixteen pixels scaled by the window's DPI factor: at 1.5 the icon is
                    // requested at 24 by 24.
                    var iconSize = new System.Drawing.Size((int)(16 * dpi), (int)(16 * dpi));
                    var previousIcon = _notifyIcon.Icon;
                    // Above build 22000 the icon is loaded at the file's default size; older
                    // builds request the DPI-scaled size.
                    if (OsVersionHelper.GetWindowsBuild() > 22000)
                    {
                        _notifyIcon.Icon = new System.Drawing.Icon(path);
                    }
                    else
                    {
                        _notifyIcon.Icon = new System.Drawing.Icon(path, iconSize);
                    }
                    // The replaced icon's handle is released once the new one is shown.
                    previousIcon?.Dispose();
                    _notifyIcon.Text = IsApplicationLoaded ? _resourceLoader.GetString("ApplicationName") : _resourceLoader.GetString("TrayIcon_Loading");
                    if (isDpiChanged)
                    {
                        // Toggling visibility removes the icon from the notification area and adds
                        // it back with the current image.
                        _notifyIcon.Visible = false;
                        _notifyIcon.Visible = true;
                    }
                });
            }
            catch 
            { }
        }

        private void OpenFlyout(object sender, MouseEventArgs e)
        {
            // Raised with a null sender, so subscribers get only the mouse arguments.
            IconClicked?.Invoke(null, e);
        }

        private string BuildIconPath()
        {
            // Example: light theme while still loading gives the base directory plus
            // /Icons/TrayIconBlack_Loading.ico, and dark theme once loaded gives
            // /Icons/TrayIconWhite.ico.
            var iconPath = AppDomain.CurrentDomain.BaseDirectory;
            iconPath += RegistryHelper.IsSystemLightThemeEnabled ? LightThemeIconPath : DarkThemeIconPath;
            if (!IsApplicationLoaded)
            {
                iconPath += LoadingSuffix;
            }
            return iconPath + ".ico";
        }

        #endregion
    }
}
