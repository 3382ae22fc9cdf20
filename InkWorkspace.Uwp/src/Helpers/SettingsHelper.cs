/*
 * Reads and writes the app's local settings and seeds their defaults. GetValue returns null for a
 * missing key. CreateSettings writes each group of defaults only when that group's first key is
 * absent, so stored values survive later runs.
 */
using System;
using System.Linq;
using Windows.Storage;

namespace InkWorkspace.Uwp.Helpers;

public static class SettingsHelper
{
    private static readonly ApplicationDataContainer Settings = Windows.Storage.ApplicationData.Current.LocalSettings;

    public static void SetValue(string key, object value)
    {
        Settings.Values[key] = value;
    }

    public static object GetValue(string key)
    {
        if (Settings.Values.Any(x => x.Key == key))
        {
            return Settings.Values[key];
        }

        return null;
    }

    public static void CreateSettings()
    {
        #region Settings

        // Each group is guarded by a single marker key: if ShowRestartInfoInPinnedView exists,
        // PinWorkspaceAfterColorPicked is not written, even when it is missing.
        if (!Settings.Values.Any(x => x.Key == "ShowRestartInfoInPinnedView"))
        {
            Settings.Values["ShowRestartInfoInPinnedView"] = true;
            Settings.Values["PinWorkspaceAfterColorPicked"] = false;
        }

        if (!Settings.Values.Any(x => x.Key == "Windows11Style"))
        {
            // CapturingPanelControl.SetPosition reads this value to choose panel dimensions; on
            // first run it comes from OsVersionHelper.IsWindows11.
            Settings.Values["Windows11Style"] = OsVersionHelper.IsWindows11();
        }

        #endregion

        if (!Settings.Values.Any(x => x.Key == "ShowFirstRunExperience"))
        {
            Settings.Values["ShowFirstRunExperience"] = true;
            Settings.Values["PickedColor"] = string.Empty;
            Settings.Values["BackgroundColorPrevalence"] = true;
            Settings.Values["PopupThemeShadow"] = true;
            Settings.Values["PopupRoundedCorners"] = true;
            Settings.Values["ControlsRoundedCorners"] = false;
            Settings.Values["UserFirstNameOnGreets"] = false;

            Settings.Values["CapturingEnableMicrophone"] = false;
            Settings.Values["CapturingEnableSounds"] = false;
            Settings.Values["CapturingFpsRate"] = 30;
            Settings.Values["CapturingBitRate"] = 1;

            Settings.Values["OpenWorkspaceKeyboardShortcut"] = true;
            Settings.Values["StopCapturingKeyboardShortcut"] = true;
        }

        if (!Settings.Values.Any(x => x.Key == "ReviewIsPlanned"))
        {
            Settings.Values["ReviewIsPlanned"] = false;
            Settings.Values["ReviewIsReviewed"] = false;
            // Stored as text in the current culture's format, so reading it back needs a parse
            // that uses the same culture.
            Settings.Values["ReviewPlannedDateTime"] = DateTime.Now.ToString();
        }

        if (!Settings.Values.Any(x => x.Key == "InitializePinnedApplications"))
        {
            Settings.Values["InitializePinnedApplications"] = true;
        }
    }
}
