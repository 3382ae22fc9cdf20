using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using InkWorkspace.Wpf.Models;

namespace InkWorkspace.Wpf.Helpers
{
    public class ShellLinkHelper
    {
        private const int MaxPath = 260;
        private const int MaxArguments = 1024;
        private const int StgmRead = 0;

        /// <summary>
        /// Reads a .lnk file through the shell; a link that cannot be loaded throws.
        /// </summary>
        public static ShortcutInfo GetShortcutInfo(string path)
        {
            var shellLink = (IShellLinkW)new ShellLink();
            ((IPersistFile)shellLink).Load(path, StgmRead);

            var targetPath = new StringBuilder(MaxPath);
            shellLink.GetPath(targetPath, targetPath.Capacity, IntPtr.Zero, 0);

            var arguments = new StringBuilder(MaxArguments);
            shellLink.GetArguments(arguments, arguments.Capacity);

            // Unlike the target, the icon location comes with variables such as %LOCALAPPDATA%
            // unexpanded; the icon index is not needed.
            var iconPath = new StringBuilder(MaxPath);
            shellLink.GetIconLocation(iconPath, iconPath.Capacity, out _);

            return new ShortcutInfo
            {
                TargetPath = targetPath.ToString(),
                Arguments = arguments.ToString(),
                IconPath = Environment.ExpandEnvironmentVariables(iconPath.ToString())
            };
        }

        [ComImport]
        [Guid("00021401-0000-0000-C000-000000000046")]
        private class ShellLink
        {
        }

        /// <summary>
        /// The leading methods of IShellLinkW, in vtable order, up to the last one read here.
        /// </summary>
        [ComImport]
        [Guid("000214F9-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, uint fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
        }
    }
}
