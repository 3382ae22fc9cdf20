using System;
using System.Runtime.InteropServices;

namespace InkWorkspace.Wpf.Platform
{
    /// <summary>
    /// Win32 calls the host makes where neither WPF nor WinRT offers them.
    /// </summary>
    internal static class NativeMethods
    {
        #region Process and session

        [StructLayout(LayoutKind.Sequential)]
        public struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(ref Win32Point lpPoint);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetProcessWorkingSetSize(IntPtr hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool LockWorkStation();

        #endregion

        #region Desktop and windows

        #endregion

        #region Keyboard

        #endregion
    }
}
