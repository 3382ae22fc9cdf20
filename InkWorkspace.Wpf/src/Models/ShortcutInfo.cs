/*
 * Settable record of a shortcut's target path, arguments and icon path.
 */
namespace InkWorkspace.Wpf.Models
{
    public class ShortcutInfo
    {
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string IconPath { get; set; }
    }
}
