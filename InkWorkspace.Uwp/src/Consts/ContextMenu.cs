/*
 * Fixed context menu sizes in pixels for each Windows style. On Win10 the margins add 12 to each
 * dimension: 240 becomes 252 and 82 becomes 94.
 */
namespace InkWorkspace.Uwp.Consts
{
    public class ContextMenu
    {
        public static int AbsoluteWidthWithMarginsWin10 => 252;
        public static int AbsoluteWidthWithMarginsWin11 => 1;
        public static int AbsoluteHeightWithMarginsWin10 => 94;
        public static int AbsoluteHeightWithMarginsWin11 => 8;
        public static int AbsoluteWidthWin10 => 240;
        public static int AbsoluteHeightWin10 => 82;
    }
}
