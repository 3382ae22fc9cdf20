/*
 * Names the keys under which user settings are stored and read through SettingsHelper;
 * SetPosition, for example, casts the Windows11Style value to bool. The keys are grouped by area:
 * first-run and pinned-app setup, color picking, appearance, capture options, keyboard shortcuts,
 * and a final group of planning keys.
 */
namespace InkWorkspace.Uwp.Consts
{
    public class Settings
    {
        public const string ShowFirstRunExperience = "ShowFirstRunExperience";
        public const string InitializePinnedApplications = "InitializePinnedApplications";
        public const string ShowRestartInfoInPinnedView = "ShowRestartInfoInPinnedView";

        /// <summary>
        /// Color picking keys: whether to pin the workspace after a pick, and the color that was
        /// picked.
        /// </summary>
        public const string PinWorkspaceAfterColorPicked = "PinWorkspaceAfterColorPicked";
        public const string PickedColor = "PickedColor";

        public const string Windows11Style = "Windows11Style";
        public const string BackgroundColorPrevalence = "BackgroundColorPrevalence";
        public const string PopupThemeShadow = "PopupThemeShadow";
        public const string PopupRoundedCorners = "PopupRoundedCorners";
        public const string ControlsRoundedCorners = "ControlsRoundedCorners";
        public const string UserFirstNameOnGreets = "UserFirstNameOnGreets";

        /// <summary>
        /// Capture option keys: microphone and sound toggles, plus frame rate and bit rate.
        /// </summary>
        public const string CapturingEnableMicrophone = "CapturingEnableMicrophone";
        public const string CapturingEnableSounds = "CapturingEnableSounds";
        public const string CapturingFpsRate = "CapturingFpsRate";
        public const string CapturingBitRate = "CapturingBitRate";

        public const string OpenWorkspaceKeyboardShortcut = "OpenWorkspaceKeyboardShortcut";
        public const string StopCapturingKeyboardShortcut = "StopCapturingKeyboardShortcut";

        public const string ReviewIsPlanned = "ReviewIsPlanned";
        public const string ReviewIsReviewed = "ReviewIsReviewed";
        public const string ReviewPlannedDateTime = "ReviewPlannedDateTime";
    }
}
