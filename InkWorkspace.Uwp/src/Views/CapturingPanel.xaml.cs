/*
 * Runs a short countdown before capture begins and themes the panel. StartCounting starts a timer
 * that drains a progress bar from 100; when it empties, the panel is hidden and the workspace
 * enters the capturing state. CancelCapture only acts while the countdown is still running, and it
 * resets the workspace state to none. SetTheme picks visual states from the theme info and stored
 * settings. Focus or pointer presses on the layout reactivate the hosting window.
 */
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class CapturingPanel : Page
    {
        private App _currentApp;

        private DispatcherTimer _dispatcherTimer;

        /// <summary>
        /// Remaining countdown value, shared by CheckCount and CancelCapture; a value of 0 or less
        /// means the countdown has finished.
        /// </summary>
        private double _count;

        public CapturingPanel()
        {
            _count = 100;
            InitializeComponent();
            _currentApp = Application.Current as App;

            LayoutGrid.GotFocus += (_, __) => 
                CapturingPanelControl.Current.ActivateWindow();

            LayoutGrid.PointerPressed += (_, __) => 
                CapturingPanelControl.Current.ActivateWindow();
        }

        public async void SetTheme(ThemeInfo themeInfo)
        {
            // The theme is set before the dispatched block runs, so the light or dark branch below
            // reads the updated theme.
            RequestedTheme = themeInfo.IsSystemLightThemeEnabled ? ElementTheme.Light : ElementTheme.Dark;
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                if ((bool)SettingsHelper.GetValue("Windows11Style"))
                {
                    VisualStateManager.GoToState(this, "Windows11Style", true);
                    if (RequestedTheme == ElementTheme.Light)
                    {
                        VisualStateManager.GoToState(this, "Windows11LightTheme", true);
                    }
                    else if (themeInfo.IsColorPrevalenceEnabled && (bool)SettingsHelper.GetValue("BackgroundColorPrevalence"))
                    {
                        VisualStateManager.GoToState(this, "Windows11ColorTheme", true);
                    }
                    else
                    {
                        VisualStateManager.GoToState(this, "Windows11DarkTheme", true);
                    }
                }
                else
                {
                    VisualStateManager.GoToState(this, "Windows10Style", true);
                    if (themeInfo.IsColorPrevalenceEnabled && (bool)SettingsHelper.GetValue("BackgroundColorPrevalence"))
                    {
                        VisualStateManager.GoToState(this, "Windows10ColorTheme", true);
                    }
                    else
                    {
                        VisualStateManager.GoToState(this, "Windows10NormalTheme", true);
                    }
                }
            });
        }

        public void StartCounting()
        {
            StartCaptureProgress.Value = 100;
            _count = 100;
            // Each call creates a new timer subscribed to CheckCount.
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(30);
            _dispatcherTimer.Tick += CheckCount;
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// Each 30 ms tick subtracts 1.5. From 100, 67 ticks bring the count to -0.5, and the next
        /// tick ends the countdown, about 2 seconds in all.
        /// </summary>
        private void CheckCount(object sender, object e)
        {
            if (_count > 0)
            {
                _count -= 1.5;
                StartCaptureProgress.Value = _count;
            }
            else
            {
                _dispatcherTimer.Stop();
                CapturingPanelControl.Current.IsDismissEnabled = true;
                CapturingPanelControl.Current.Hide();
                WorkspaceControl.Current.SetCapturingState(CapturingState.Capturing);
            }
        }

        private void CancelCapture(object sender, RoutedEventArgs e)
        {
            // Once the countdown has reached zero, a cancel does nothing, because capture has
            // already started.
            if (_count > 0)
            {
                _dispatcherTimer.Stop();
                CapturingPanelControl.Current.IsDismissEnabled = true;
                CapturingPanelControl.Current.Hide();
                WorkspaceControl.Current.SetCapturingState(CapturingState.None);
            }
        }
    }
}
