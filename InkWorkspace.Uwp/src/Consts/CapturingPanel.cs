/*
 * Fixed capture panel sizes in pixels, one for each Windows style. Each Win11 value is 2 px larger
 * than its Win10 value.
 */
using Windows.UI.Xaml;

namespace InkWorkspace.Uwp.Consts
{
    public class CapturingPanel
    {
        public static int AbsoluteWidthWithMarginsWin10 => 444;
        public static int AbsoluteWidthWithMarginsWin11 => 446;
        public static int AbsoluteWidthWin10 => 412;
        public static int AbsoluteWidthWin11 => 414;
        public static int AbsoluteHeightWin10 => 80;
        public static int AbsoluteHeightWin11 => 82;

        //
        // View
        //

        public static int FlyoutMargin => 24;
        /// <summary>
        /// Each read builds a new Thickness, with a deeper bottom margin (36) than the other sides
        /// (16).
        /// </summary>
        public static Thickness FlyoutShadowMargin => new Thickness(16, 16, 16, 36);
    }
}
