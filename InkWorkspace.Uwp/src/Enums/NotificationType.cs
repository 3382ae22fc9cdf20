/*
 * Kinds of notifications: alarms, errors, saved captures, first-run and rating prompts, and
 * reminders.
 */
namespace InkWorkspace.Uwp.Enums
{
    public enum NotificationType
    {
        Alarm,
        ApplicationCantRun,
        CantSaveFile,
        CapturingError,
        CapturingSaved,
        FirstRunExperience,
        RateAndReview,
        SilentReminder,
    }
}
