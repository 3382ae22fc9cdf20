using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace InkWorkspace.Wpf.Extensions
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Creates the window's handle if it has none yet, so a window that was never shown still
        /// gives one.
        /// </summary>
        public static IntPtr GetHandle(this Window window)
        {
            return new WindowInteropHelper(window).EnsureHandle();
        }

        /// <summary>
        /// The window's scale against 96 dpi, e.g. 1.5 at 144 dpi; pixels divided by it give WPF
        /// units.
        /// </summary>
        public static double Dpi(this Window window)
        {
            return VisualTreeHelper.GetDpi(window).DpiScaleX;
        }
    }
}
