/*
 * Shows a rate-and-review notification on a schedule kept in settings. Initialize builds a
 * 30-minute timer and, unless a review is already recorded, starts it and, on first use, plans a
 * date 15 days ahead. Each tick shows the notification only after the planned date has passed,
 * then moves the date 60 days ahead and stops the timer.
 */
using System;
using System.Timers;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Helpers;

namespace InkWorkspace.Wpf.Services
{
    public class RateAndReviewService : IRateAndReviewService
    {
        /// <summary>
        /// Null until Initialize, which must run before any tick.
        /// </summary>
        private Timer _timer = null;
        private readonly INotificationService _notificationService;

        public RateAndReviewService(INotificationService notificationService)
        {
            _notificationService = notificationService;
        }

        public void Initialize()
        {
            _timer = new Timer(TimeSpan.FromMinutes(30).TotalMilliseconds);
            _timer.Elapsed += (_, __) => { ShowNotification(); };
            CheckRateAndReview();
        }

        private void CheckRateAndReview()
        {
            // Once a review is recorded, the timer is disposed before it ever starts.
            if ((bool)SettingsHelper.GetValue("ReviewIsReviewed"))
            {
                _timer.Dispose();
                return;
            }

            _timer.Enabled = true;
            _timer.Start();
            // An existing plan keeps its date, so restarting the app never pushes the first prompt
            // further back.
            if ((bool)SettingsHelper.GetValue("ReviewIsPlanned"))
            {
                return;
            }

            // For example, a first run on day 0 means the first tick after day 15 shows the
            // prompt.
            var plannedDateTime = DateTime.Now.AddDays(15);
            SettingsHelper.SetValue("ReviewIsPlanned", true);
            SettingsHelper.SetValue("ReviewPlannedDateTime", plannedDateTime.ToString());
        }

        private void ShowNotification()
        {
            if ((bool)SettingsHelper.GetValue("ReviewIsReviewed"))
            {
                _timer.Stop();
                return;
            }

            // The date is written with ToString and read with DateTime.Parse, both using the
            // current culture.
            if (DateTime.Parse((string)SettingsHelper.GetValue("ReviewPlannedDateTime")) >= DateTime.Now)
            {
                return;
            }

            _notificationService.ShowNotification(NotificationType.RateAndReview, null);
            var plannedDateTime = DateTime.Now.AddDays(60);
            SettingsHelper.SetValue("ReviewPlannedDateTime", plannedDateTime.ToString());
            // Stopping after one prompt means at most one notification until Initialize runs
            // again.
            _timer.Stop();
        }
    }
}
