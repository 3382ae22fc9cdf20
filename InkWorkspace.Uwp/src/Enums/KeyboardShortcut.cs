/*
 * Shortcuts whose registration the host is asked to change; StopCapturing is sent on every capture
 * state change.
 */
namespace InkWorkspace.Uwp.Enums
{
    public enum KeyboardShortcut
    {
        OpenDashboard,
        StopCapturing
    }
}
