/*
 * Size of the square home button, 108 by 108, the same as Workspace.TileSize.
 */
namespace InkWorkspace.Uwp.Consts
{
    public class Home
    {
        public static int HomeButtonWidth => 108;
        public static int HomeButtonHeight => 108;
    }
}
