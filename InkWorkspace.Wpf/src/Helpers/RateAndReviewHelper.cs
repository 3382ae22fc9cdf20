using System;
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Helpers;

namespace InkWorkspace.Wpf.Helpers
{
    /// <summary>
    /// Answers the rate-and-review toast, in the settings RateAndReviewService reads.
    /// </summary>
    public class RateAndReviewHelper
    {
        /// <summary>
        /// "Not now": the next prompt is planned 60 days ahead, as after a shown prompt.
        /// </summary>
        public static void PlanNewNotification()
        {
            SettingsHelper.SetValue(Settings.ReviewIsPlanned, true);
            SettingsHelper.SetValue(Settings.ReviewPlannedDateTime, DateTime.Now.AddDays(60).ToString());
        }

        /// <summary>
        /// The prompt is never shown again.
        /// </summary>
        public static void MarkAsReviewed()
        {
            SettingsHelper.SetValue(Settings.ReviewIsReviewed, true);
        }
    }
}
