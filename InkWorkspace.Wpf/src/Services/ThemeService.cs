/*
 * Tracks the Windows theme: whether apps and the system use light mode, whether accent colour is
 * applied, and the accent colour shades. RefreshTheme reads the flags through RegistryHelper and
 * the colours from UISettings, then compares the result with the cached ThemeInfo. It runs when
 * the user's preferences change, when an update action is registered, and on the first
 * GetThemeInfo call. The registered action is invoked only when the values actually differ.
 */
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Helpers;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Windows;
using Windows.UI.ViewManagement;

namespace InkWorkspace.Wpf.Services
{
    public class ThemeService : IThemeService
    {
        /// <summary>
        /// Only one action is kept; registering again replaces the previous one.
        /// </summary>
        private Action _updateThemeAction;
        private ThemeInfo _themeInfo;
        private bool _isThemeUpdating;

        public ThemeService()
        {
            _isThemeUpdating = false;
            SystemEvents.UserPreferenceChanged += (_, __) => RefreshTheme();
        }

        public void RegisterUpdateThemeAction(Action action)
        {
            _updateThemeAction = action;
            // If the theme is already cached and unchanged, this refresh does not invoke the new
            // action.
            RefreshTheme();
        }

        public ThemeInfo GetThemeInfo()
        {
            // Lazily builds the theme the first time it is read, so callers never receive null
            // after a successful refresh.
            if (_themeInfo == null)
            {
                RefreshTheme();
            }
            return _themeInfo;
        }

        private void RefreshTheme()
        {
            // Stops a refresh from starting while another one is still running.
            if (_isThemeUpdating)
            {
                return;
            }

            _isThemeUpdating = true;

            bool isAppLightThemeEnabled = RegistryHelper.IsAppLightThemeEnabled;
            bool isSystemLightThemeEnabled = RegistryHelper.IsSystemLightThemeEnabled;
            bool isColorizationEnabled = RegistryHelper.IsColorizationEnabled;

            UISettings uiSettings = new UISettings();
            ThemeInfo newThemeInfo = new ThemeInfo()
            {
                IsAppLightThemeEnabled = isAppLightThemeEnabled,
                IsSystemLightThemeEnabled = isSystemLightThemeEnabled,
                IsColorPrevalenceEnabled = isColorizationEnabled,

                SystemAccentColor = uiSettings.GetColorValue(UIColorType.Accent),
                SystemAccentColorDark1 = uiSettings.GetColorValue(UIColorType.AccentDark1),
                SystemAccentColorDark2 = uiSettings.GetColorValue(UIColorType.AccentDark2),
                SystemAccentColorDark3 = uiSettings.GetColorValue(UIColorType.AccentDark3),

                SystemAccentColorLight1 = uiSettings.GetColorValue(UIColorType.AccentLight1),
                SystemAccentColorLight2 = uiSettings.GetColorValue(UIColorType.AccentLight2),
                SystemAccentColorLight3 = uiSettings.GetColorValue(UIColorType.AccentLight3),
            };

            // The cache and callback change together, so a repeated preference event with
            // identical values causes no UI update.
            if (!AreEqual(_themeInfo, newThemeInfo))
            {
                _themeInfo = newThemeInfo;
                _updateThemeAction?.Invoke();
            }

            _isThemeUpdating = false;
        }

        private bool AreEqual(ThemeInfo oldThemeInfo, ThemeInfo newThemeInfo)
        {
            // A null old value counts as different, so the first refresh always stores the result
            // and notifies.
            if (oldThemeInfo == null)
            {
                return false;
            }

            // Compares all serialized properties at once, so any flag or any of the seven colours
            // differing makes the two unequal.
            string oldThemeInfoString = JsonConvert.SerializeObject(oldThemeInfo);
            string newThemeInfoString = JsonConvert.SerializeObject(newThemeInfo);
            return oldThemeInfoString == newThemeInfoString;
        }
    }
}
