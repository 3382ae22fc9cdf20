using System;
using System.Diagnostics;
using System.IO;

namespace InkWorkspace.Wpf.Helpers
{
    /// <summary>
    /// Opens a saved recording, named as in the CapturingSaved toast, from the folder under Videos
    /// where MediaProcessor saves it.
    /// </summary>
    public class CapturingFolderHelper
    {
        public static void OpenFile(string name)
        {
            Process.Start(new ProcessStartInfo(GetFilePath(name)) { UseShellExecute = true });
        }

        public static void ShowFileInFolder(string name)
        {
            Process.Start("explorer.exe", $"/select,\"{GetFilePath(name)}\"");
        }

        /// <summary>
        /// The name arrives as an escaped URI path segment, e.g. with %20 for a space.
        /// </summary>
        private static string GetFilePath(string name)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "Ink Workspace Pro");
            return Path.Combine(folder, Uri.UnescapeDataString(name));
        }
    }
}
