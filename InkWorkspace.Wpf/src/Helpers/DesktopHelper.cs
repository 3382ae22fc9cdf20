using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Wpf.Platform;

namespace InkWorkspace.Wpf.Helpers
{
    public class DesktopHelper
    {
        /// <summary>
        /// The working area, in pixels, of the screen the cursor is on.
        /// </summary>
        public static Rectangle GetCurrentWorkingArea()
        {
            return Screen.FromPoint(Cursor.Position).WorkingArea;
        }

        /// <summary>
        /// The edge the taskbar is docked to; bottom when the shell does not answer. The shell's
        /// edge values (left, top, right, bottom) run in the enum's order.
        /// </summary>
        public static TaskbarPlacement GetTaskbarPlacement()
        {
            var appBarData = new NativeMethods.AppBarData
            {
                Size = (uint)Marshal.SizeOf<NativeMethods.AppBarData>()
            };

            if (NativeMethods.SHAppBarMessage(NativeMethods.ABM_GETTASKBARPOS, ref appBarData) == UIntPtr.Zero)
            {
                return TaskbarPlacement.Bottom;
            }

            return (TaskbarPlacement)appBarData.Edge;
        }
    }
}
