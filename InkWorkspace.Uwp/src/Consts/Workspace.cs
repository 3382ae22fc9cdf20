/*
 * Derives the workspace popup sizes, in effective pixels, from the content width and the flyout
 * margin. SetPosition uses them to place the popup for each Windows style.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace InkWorkspace.Uwp.Consts
{
    public class Workspace
    {
        /// <summary>
        /// Each read returns a new clip rectangle of 412 by 652, taken from the Win10 sizes below.
        /// </summary>
        public static Geometry WorkspaceClip => new RectangleGeometry { Rect = new Rect(0, 0, AbsoluteWidthWin10, AbsoluteHeightWin10) };
        public static int AbsoluteWidthWithMarginsWin10 => 444;
        public static int AbsoluteWidthWithMarginsWin11 => 446;
        /// <summary>
        /// Evaluates to 364 + 48 = 412.
        /// </summary>
        public static int AbsoluteWidthWin10 => ContentWidthWin10 + (FlyoutMargin * 2); // 364 + 24 + 24
        public static int AbsoluteWidthWin11 => 414;
        public static int AbsoluteHeightWithMargins => 700; // 648 + 24 + 24
        /// <summary>
        /// Evaluates to 700 - 48 = 652.
        /// </summary>
        public static int AbsoluteHeightWin10 => AbsoluteHeightWithMargins - (FlyoutMargin * 2); // 700 - 24 - 24
        /// <summary>
        /// Evaluates to 652 + 2 = 654.
        /// </summary>
        public static int AbsoluteHeightWin11 => AbsoluteHeightWin10 + 2;
        public static int FlyoutMargin => 24;

        //
        // Content
        //

        public static int ContentWidthWin10 => 364;
        public static int ContentWidthWin11 => 364;
        public static int ContentWidth => 364;
        public static int SmallTileSize => 52;
        /// <summary>
        /// Tile sizes with margin: 52 + 4 = 56 here, and 108 + 4 = 112 for TileSizeWithMargin.
        /// </summary>
        public static int SmallTileSizeWithMargin => SmallTileSize + 4;
        public static int TileSize => 108;
        public static int TileSizeWithMargin => TileSize + 4;

        public static int HomeActionWidth => 166;
        public static GridLength ContentLength => new GridLength(ContentWidth, GridUnitType.Pixel);
    }
}
