/*
 * Lets the user pick an action and a countdown length, start and stop the countdown, and watch it
 * run. The countdown itself lives in WorkspaceControl.Current: the page writes its action and
 * target time through UpdateTimerState on start and stop. It reads them back when shown (SetState)
 * and once a second afterwards (CheckState, driven by a DispatcherTimer). The combo box index and
 * the TimerAction value are offset by one: index 0 pairs with enum value 1.
 */
using System;
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Enums;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class Timer
    {
        #region Fields and Properties

        /// <summary>
        /// A new instance is made on every navigation to the page and stopped on navigation away.
        /// </summary>
        private DispatcherTimer _dispatcherTimer;

        #endregion

        /// <summary>
        /// Last action read from the host; CheckState compares against it to notice a start or stop
        /// made outside this page.
        /// </summary>
        private TimerAction _timerAction;

        public Timer()
        {
            InitializeComponent();
            // Keeps the start button enabled only while the chosen length is above zero.
            TimerControl.TimeSpanChanged += TimeSpanChanged;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Runs before the timer starts so _timerAction already matches the host when the first
            // tick compares against it.
            SetState();

            // The countdown runs in the host; while the page is shown it is read every second.
            _dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _dispatcherTimer.Tick += CheckState;
            _dispatcherTimer.Start();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Stops ticks from touching the page once it is left; OnNavigatedTo builds a fresh
            // timer on return.
            _dispatcherTimer.Stop();
        }

        private void TimeSpanChanged(TimeSpan timeSpan)
        {
            // For example, 0:00:00 has TotalSeconds 0 and disables the button, while 0:00:01
            // enables it.
            StartButton.IsEnabled = timeSpan.TotalSeconds > 0;
        }

        private void SetState()
        {
            _timerAction = WorkspaceControl.Current.TimerAction;
            if (_timerAction != TimerAction.None)
            {
                // Enum value 2, for example, selects index 1.
                SelectedActionComboBox.SelectedIndex = (int)_timerAction - 1;
                SelectedActionComboBox.IsEnabled = false;

                StartButton.Visibility = Visibility.Collapsed;
                StopButton.Visibility = Visibility.Visible;

                // Remaining time is the target minus now: a 10:05:00 target read at 10:02:30 shows
                // 2 min 30 s.
                TimerControl.SetTimeSpan(WorkspaceControl.Current.TimerDateTime - DateTime.Now, false);
                TimerControl.SetState(true);
            }
            else
            {
                SelectedActionComboBox.SelectedIndex = 0;
                SelectedActionComboBox.IsEnabled = true;

                StartButton.Visibility = Visibility.Visible;
                StopButton.Visibility = Visibility.Collapsed;

                // With no countdown running, five minutes is offered as the starting length.
                TimerControl.SetTimeSpan(new TimeSpan(0, 5, 0), true);
                TimerControl.SetState(false);
            }
        }

        private void CheckState(object sender = null, object e = null)
        {
            var newAction = WorkspaceControl.Current.TimerAction;
            // The controls are reset only when the action changes, so ticks don't undo the user's
            // selection each second.
            if (_timerAction != newAction)
            {
                _timerAction = newAction;
                if (newAction != TimerAction.None)
                {
                    SelectedActionComboBox.SelectedIndex = (int)newAction - 1;
                    SelectedActionComboBox.IsEnabled = false;

                    StartButton.Visibility = Visibility.Collapsed;
                    StopButton.Visibility = Visibility.Visible;

                    TimerControl.SetState(true);
                }
                else
                {
                    SelectedActionComboBox.SelectedIndex = 0;
                    SelectedActionComboBox.IsEnabled = true;

                    StartButton.Visibility = Visibility.Visible;
                    StopButton.Visibility = Visibility.Collapsed;

                    TimerControl.SetState(false);
                }
            }

            // While an action is set, the remaining time is refreshed on every tick, not only on a
            // change.
            if (newAction != TimerAction.None)
            {
                TimerControl.SetTimeSpan(WorkspaceControl.Current.TimerDateTime - DateTime.Now, false);
                TimerControl.SetState(true);
            }
        }

        private void StartTimer(object sender, RoutedEventArgs e)
        {
            StartButton.IsEnabled = false;
            StartButton.Visibility = Visibility.Collapsed;
            StopButton.Visibility = Visibility.Visible;
            TimerControl.SetState(true);

            SelectedActionComboBox.IsEnabled = false;

            // Index 0 becomes enum value 1, the reverse of the mapping in SetState.
            var action = (TimerAction)(SelectedActionComboBox.SelectedIndex + 1);

            // The target is now plus the chosen length: 0 h 5 m 0 s started at 10:00:00 gives
            // 10:05:00.
            var timerDateTime = DateTime.Now.AddHours(TimerControl.Hours).AddMinutes(TimerControl.Minutes)
                .AddSeconds(TimerControl.Seconds);
            WorkspaceControl.Current.UpdateTimerState(action, timerDateTime);
        }

        private void StopTimer(object sender, RoutedEventArgs e)
        {
            // Clearing the host to None lets CheckState see the countdown as stopped on the next
            // tick.
            WorkspaceControl.Current.UpdateTimerState(TimerAction.None, DateTime.Now);
            TimerControl.Hours = 0;
            TimerControl.Minutes = 0;
            TimerControl.Seconds = 0;
            TimerControl.SetState(false);

            SelectedActionComboBox.SelectedIndex = 0;
            SelectedActionComboBox.IsEnabled = true;

            StartButton.Visibility = Visibility.Visible;
            StopButton.Visibility = Visibility.Collapsed;
        }

        private void SelectedActionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The description opens for any action past the first entry; any exception from
                // opening it is swallowed.
                ReminderDescription.IsOpen = SelectedActionComboBox.SelectedIndex > 0;
            }
            catch
            {
                // ignored
            }
        }

        private void TimerControlTapped(object sender, TappedRoutedEventArgs e)
        {
            // Marked handled so the tap isn't routed on to tap handlers on elements that contain
            // the control.
            e.Handled = true;
            TimerControl.CancelFocus();
        }

        private void CancelTimerFocus(object sender, TappedRoutedEventArgs e)
        {
            TimerControl.CancelFocus();
        }

        private void HideFlyoutsOnTapped(object sender, TappedRoutedEventArgs e)
        {
            HideFlyouts();
        }

        private void HideFlyoutsOnBackgroundTapped(object sender, TappedRoutedEventArgs e)
        {
            HideFlyouts();
        }

        #region Functions

        private void HideFlyouts()
        {
            SelectedActionComboBox.IsDropDownOpen = false;
        }

        /// <summary>
        /// Gives the combo box the workspace's theme, as the menus get it, so its drop-down matches
        /// the workspace rather than the system.
        /// </summary>
        private void SetComboBoxTheme(object sender, RoutedEventArgs e)
        {
            (sender as ComboBox).RequestedTheme = Workspace.Current.RequestedTheme;
        }

        #endregion
    }
}
