/*
 * Loads each stored setting into its control when the page is shown, and writes each later change
 * back through SettingsHelper. The shared flag _isInitialized joins the two phases: handlers
 * ignore events until OnNavigatedTo has finished filling the controls. Some handlers also push the
 * new value to the shared view model or to WorkspaceControl.Current so the running workspace
 * updates at once. The remaining handlers close the quality combo box's drop-down when the page is
 * tapped.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Uwp.Extensions;
using InkWorkspace.Uwp.Helpers;
using Windows.System;


namespace InkWorkspace.Uwp.Views
{
    /// <summary>
    /// Page that shows and changes the application settings
    /// </summary>
    public sealed partial class Settings : Page
    {
        /// <summary>
        /// Stays false until OnNavigatedTo has assigned every control, so the values it assigns are
        /// not saved back or acted on as if the user had changed them. It is never reset.
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// Initialize Settings class
        /// </summary>
        public Settings()
        {
            // Must run before the constructor touches VideoQuialityLevelSetting, because the named
            // controls exist only after the XAML is loaded.
            InitializeComponent();

            // Avoid Close if user clicks on any popup control
            VideoQuialityLevelSetting.AddHandler(Control.TappedEvent, new TappedEventHandler((object _, TappedRoutedEventArgs args) =>
            {
                // Marking the tap handled keeps it from bubbling up to RootTapped or
                // ContentTapped, which would call HideFlyouts and close the drop-down.
                args.Handled = true;
            }), false);
        }

        /// <summary>
        /// Shows each stored setting, then lets the handlers act on the user's changes
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Each cast assumes the key holds a boxed bool. A missing or differently typed value
            // throws here instead of falling back to a default.
            Windows11StyleSetting.IsOn = (bool)SettingsHelper.GetValue("Windows11Style");
            BackgroundColorPrevalenceSetting.IsOn = (bool)SettingsHelper.GetValue("BackgroundColorPrevalence");
            PopupThemeShadowSetting.IsOn = (bool)SettingsHelper.GetValue("PopupThemeShadow");
            PopupRoundedCornersSetting.IsOn = (bool)SettingsHelper.GetValue("PopupRoundedCorners");
            TilesRoundedCornersSetting.IsOn = (bool)SettingsHelper.GetValue("ControlsRoundedCorners");
            UserFirstNameOnGreetsSetting.IsOn = (bool)SettingsHelper.GetValue("UserFirstNameOnGreets");

            // Only the panel's visibility depends on the product edition. The audio switches below
            // are filled from storage either way.
            CapturingAudioOptionsPanel.Visibility = Consts.Product.IsProVersion ? Visibility.Visible : Visibility.Collapsed;
            CaptureDefaultMicrophoneSetting.IsOn = (bool)SettingsHelper.GetValue("CapturingEnableMicrophone");
            CaptureSystemSoundsSetting.IsOn = (bool)SettingsHelper.GetValue("CapturingEnableSounds");
            ((int)SettingsHelper.GetValue("CapturingFpsRate") == 60 ? FrameRate60Setting : FrameRate30Setting).IsChecked = true;
            // The stored value is the combo box index, not a bit rate.
            // ChangeVideoQuialityLevelSetting has no initialization guard, so this assignment can
            // store the same index back.
            VideoQuialityLevelSetting.SelectedIndex = (int)SettingsHelper.GetValue("CapturingBitRate");

            OpenWorkspaceKeyboardShortcutSetting.IsOn = (bool)SettingsHelper.GetValue("OpenWorkspaceKeyboardShortcut");
            StopCapturingKeyboardShortcutSetting.IsOn = (bool)SettingsHelper.GetValue("StopCapturingKeyboardShortcut");

            // Set last, so none of the assignments above count as user changes.
            _isInitialized = true;
        }

        #region Appereance Settings

        /// <summary>
        /// Every toggle handler follows one pattern: read IsOn from the sender, store it under its
        /// key, then optionally refresh the workspace.
        /// </summary>
        private void ChangeWindows11StyleSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            bool isOn = (sender as ToggleSwitch).IsOn;
            // The value is saved before RefreshTheme is called, so anything that reads the stored
            // setting during the refresh sees the new value.
            SettingsHelper.SetValue("Windows11Style", isOn);

            // Update Theme
            WorkspaceControl.Current.RefreshTheme();
        }

        private void ChangeBackgroundColorPrevalenceSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            bool isOn = (sender as ToggleSwitch).IsOn;
            SettingsHelper.SetValue("BackgroundColorPrevalence", isOn);

            // Update Theme
            WorkspaceControl.Current.RefreshTheme();
        }

        private void ChangePopupThemeShadowSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            bool isOn = (sender as ToggleSwitch).IsOn;
            SettingsHelper.SetValue("PopupThemeShadow", isOn);

            // Update Shadow property
            (App.Current as App).CommonViewModel.PopupThemeShadow = isOn;
            // The view model is updated before SetShadow is called, so the call sees the new flag.
            WorkspaceControl.Current.SetShadow();
        }

        private void ChangePopupRoundedCornersSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            bool isOn = (sender as ToggleSwitch).IsOn;
            SettingsHelper.SetValue("PopupRoundedCorners", isOn);

            // Update CornerRadius property
            (App.Current as App).CommonViewModel.PopupRoundedCorners = isOn;
            WorkspaceControl.Current.SetCornerRadius();
        }

        private void ChangeTilesRoundedCornersSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            bool isOn = (sender as ToggleSwitch).IsOn;
            // The stored key is "ControlsRoundedCorners", not the control's name.
            SettingsHelper.SetValue("ControlsRoundedCorners", isOn);

            // Update CornerRadius property
            // Don't need to call SetCornerRadius, update will automatically rise now.
            (App.Current as App).CommonViewModel.ControlsRoundedCorners = isOn;
        }

        private void ChangeUserFirstNameOnGreetsSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            bool isOn = (sender as ToggleSwitch).IsOn;
            // This setting is only stored. Nothing on this page applies it right away.
            SettingsHelper.SetValue("UserFirstNameOnGreets", isOn);
        }

        #endregion

        #region Capturing Settings

        private void ChangeCaptureDefaultMicrophoneSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            bool isOn = (sender as ToggleSwitch).IsOn;
            SettingsHelper.SetValue("CapturingEnableMicrophone", isOn);
        }

        private void ChangeCaptureSystemSoundsSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            bool isOn = (sender as ToggleSwitch).IsOn;
            SettingsHelper.SetValue("CapturingEnableSounds", isOn);
        }

        private void SetVideoFrameRateSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            try
            {
                // The Tag gives the rate, for example "60" becomes 60. A non-numeric Tag throws
                // and the catch stores nothing. A null Tag converts to 0, which OnNavigatedTo
                // later shows as 30, because any rate other than 60 selects the 30 button.
                int fps = Convert.ToInt32((sender as RadioButton).Tag);
                SettingsHelper.SetValue("CapturingFpsRate", fps);
            }
            catch { }
        }

        private void ChangeVideoQuialityLevelSetting(object sender, SelectionChangedEventArgs e)
        {
            // Runs even before initialization, unlike the other handlers.
            int level = (sender as ComboBox).SelectedIndex;
            SettingsHelper.SetValue("CapturingBitRate", level);
        }

        #endregion

        #region Keyboard Shortcut Settings

        private void ChangeOpenWorkspaceKeyboardShortcutSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            bool isOn = (sender as ToggleSwitch).IsOn;
            // Only the shortcut identifier is passed, not isOn, so the switch state reaches the
            // workspace only through the stored setting.
            SettingsHelper.SetValue("OpenWorkspaceKeyboardShortcut", isOn);

            // Update
            WorkspaceControl.Current.ChangeKeyboardRegistration(KeyboardShortcut.OpenDashboard);
        }

        private void ChangeStopCapturingKeyboardShortcutSetting(object sender, RoutedEventArgs e)
        {
            if (!_isInitialized) return;

            bool isOn = (sender as ToggleSwitch).IsOn;
            SettingsHelper.SetValue("StopCapturingKeyboardShortcut", isOn);

            // Update
            WorkspaceControl.Current.ChangeKeyboardRegistration(KeyboardShortcut.StopCapturing);
        }

        #endregion

        #region Flyout Logic

        /// <summary>
        /// The quality combo box is the only drop-down on the page that this closes.
        /// </summary>
        private void HideFlyouts()
        {
            VideoQuialityLevelSetting.IsDropDownOpen = false;
        }

        /// <summary>
        /// Gives the combo box the workspace's theme, as the menus get it, so its drop-down matches
        /// the workspace rather than the system.
        /// </summary>
        private void SetComboBoxTheme(object sender, RoutedEventArgs e)
        {
            (sender as ComboBox).RequestedTheme = Workspace.Current.RequestedTheme;
        }

        /// <summary>
        /// Taps inside the combo box never reach here, because the constructor marks them handled.
        /// </summary>
        private void RootTapped(object sender, TappedRoutedEventArgs _)
        {
            HideFlyouts();
        }

        /// <summary>
        /// Does the same as RootTapped, for taps on the content area.
        /// </summary>
        private void ContentTapped(object sender, TappedRoutedEventArgs _)
        {
            HideFlyouts();
        }

        #endregion
    }
}
