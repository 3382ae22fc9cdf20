using System;

namespace InkWorkspace.Uwp.Helpers;

public static class OsVersionHelper
{
    /// <summary>
    /// Windows 11 starts at build 22000.
    /// </summary>
    public static bool IsWindows11()
    {
        return GetWindowsBuild() >= 22000;
    }

    public static int GetWindowsBuild()
    {
        return Environment.OSVersion.Version.Build;
    }
}
