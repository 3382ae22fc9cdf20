/*
 * Screen edge of the taskbar; SetPosition uses it to choose the popup offsets and its slide-in
 * direction.
 */
namespace InkWorkspace.Uwp.Enums
{
    public enum TaskbarPlacement
    {
        Left,
        Top,
        Right,
        Bottom,
    }
}
