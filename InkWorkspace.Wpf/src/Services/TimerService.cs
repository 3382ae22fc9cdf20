/*
 * Runs a scheduled alarm or power action at a chosen time by checking the clock every two seconds.
 * UpdateTimerState stores the action and target time and starts a fresh timer. Each tick runs
 * CheckDateTime, which sends one silent reminder in the final minute. Once the time has passed,
 * CheckDateTime stops checking, runs the action and clears the workspace control's timer action.
 */
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Wpf.Platform;
using InkWorkspace.Wpf.Providers;
using System;
using System.Diagnostics;
using System.Timers;

namespace InkWorkspace.Wpf.Services
{
    public class TimerService : ITimerService
    {
        private readonly WorkspaceControl _workspaceControl;
        private readonly INotificationService _notificationService;

        private Timer _timer;
        private TimerAction _timerAction;
        private DateTime _dateTime;
        private bool _notificationSent;

        public TimerService(IHostProvider hostProvider, INotificationService notificationService)
        {
            _workspaceControl = hostProvider.GetWorkspaceHost().Control as WorkspaceControl;
            _notificationService = notificationService;
        }

        public void UpdateTimerState(TimerAction timerAction, DateTime dateTime)
        {
            if (timerAction == TimerAction.None)
            {
                StopTimer();
                return;
            }

            _timerAction = timerAction;
            _dateTime = dateTime;

            // The previous timer is disposed so only one timer keeps ticking after a reschedule.
            _timer?.Dispose();

            var timeSpan = TimeSpan.FromSeconds(2);
            _timer = new Timer(timeSpan.TotalMilliseconds);
            // Elapsed fires on a thread-pool thread, not the UI thread.
            _timer.Elapsed += (_, __) =>
            {
                CheckDateTime();
            };
            _timer.Enabled = true;
            _timer.Start();
        }

        private void CheckDateTime()
        {
            if (_timerAction == TimerAction.None)
            {
                StopTimer();
                return;
            }

            var currentTime = DateTime.Now;
            // Example: with a target of 10:00:00, a tick at 09:59:30 gives 30 seconds, which is
            // inside the reminder window; a tick at 10:00:01 gives minus one second and triggers
            // the action.
            var dateInterval = _dateTime - currentTime;

            var isNotificationTime = dateInterval < TimeSpan.FromMinutes(1) && dateInterval > TimeSpan.Zero;
            // The flag limits the reminder to one per schedule until StopTimer clears it, and the
            // Alarm action gets no reminder.
            if (isNotificationTime && _timerAction != TimerAction.Alarm && !_notificationSent)
            {
                _notificationService.ShowNotification(NotificationType.SilentReminder, _timerAction);
                _notificationSent = true;
            }

            if (dateInterval <= TimeSpan.Zero)
            {
                // Copied first because StopTimer sets _timerAction to None.
                var timerAction = _timerAction;
                StopTimer();

                InvokeAction(timerAction);

                _workspaceControl.TimerAction = TimerAction.None;
            }
        }

        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Enabled = false;
                _timer.Stop();
            }

            _timerAction = TimerAction.None;
            _notificationSent = false;
        }

        private void InvokeAction(TimerAction timerAction)
        {
            // Any failure to start a process or lock the session is swallowed.
            try
            {
                switch (timerAction)
                {
                    case TimerAction.Alarm:
                        _notificationService.ShowNotification(NotificationType.Alarm, null);
                        break;
                    case TimerAction.Hibernate:
                        // Standard Windows shutdown switches: /h hibernates, /r restarts, /s shuts
                        // down, /f forces running applications closed and /t 0 removes the delay.
                        Process.Start("shutdown", "/h");
                        break;
                    case TimerAction.LockDevice:
                        NativeMethods.LockWorkStation();
                        break;
                    case TimerAction.Restart:
                        Process.Start("shutdown", "/r /f /t 0");
                        break;
                    case TimerAction.SignOut:
                        Process.Start("logoff");
                        break;
                    case TimerAction.Shutdown:
                        Process.Start("shutdown", "/s /f /t 0");
                        break;
                }
            }
            catch
            { }
        }
    }
}
