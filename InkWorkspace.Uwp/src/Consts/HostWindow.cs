/*
 * The host window is square, so this single constant gives both its width and its height.
 */
namespace InkWorkspace.Uwp.Consts
{
    public class HostWindow
    {
        public const int Size = 1; // 1 x 1 px
    }
}
