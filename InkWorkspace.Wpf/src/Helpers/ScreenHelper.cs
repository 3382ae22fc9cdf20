/*
 * Builds one rectangle that encloses the working area of every screen by widening running minimum
 * and maximum edges while scanning Screen.AllScreens, then returns the result as a WPF Rect.
 */
using System.Windows;
using System.Windows.Forms;

namespace InkWorkspace.Wpf.Helpers
{
    public class ScreenHelper
    {
        public static Rect GetAllDisplaysRectangle()
        {
            // Bounds start at the extremes, so the result spans only the screens' working areas.
            var minimumX = int.MaxValue;
            var minimumY = int.MaxValue;
            var maximumX = int.MinValue;
            var maximumY = int.MinValue;

            foreach (var screen in Screen.AllScreens)
            {
                // Each edge is compared on its own, so the edges of the result can come from
                // different screens, such as the left from one and the bottom from another. Any
                // gaps between screens end up inside the rectangle.
                var screenBounds = screen.WorkingArea;
                if (minimumX > screenBounds.Left)
                {
                    minimumX = screenBounds.Left;
                }
                if (minimumY > screenBounds.Top)
                {
                    minimumY = screenBounds.Top;
                }
                if (maximumX < screenBounds.Right)
                {
                    maximumX = screenBounds.Right;
                }
                if (maximumY < screenBounds.Bottom)
                {
                    maximumY = screenBounds.Bottom;
                }
            }

            // Working areas exclude the taskbar. Example: screens at (-1920,0)-(0,1080) and
            // (0,0)-(1920,1040) give (-1920,0)-(1920,1080), 3840 wide.
            return new Rect(new Point(minimumX, minimumY), new Point(maximumX, maximumY));
        }
    }
}
