using Microsoft.Win32;

namespace InkWorkspace.Wpf.Helpers
{
    /// <summary>
    /// Reads the theme switches of the Personalize key; a missing value reads as the Windows
    /// default (light apps, dark system, no accent colour on surfaces).
    /// </summary>
    public class RegistryHelper
    {
        public static bool IsAppLightThemeEnabled => ReadFlag("AppsUseLightTheme", 1);

        public static bool IsSystemLightThemeEnabled => ReadFlag("SystemUsesLightTheme", 0);

        public static bool IsColorizationEnabled => ReadFlag("ColorPrevalence", 0);

        private static bool ReadFlag(string valueName, int defaultValue)
        {
            var value = Registry.GetValue(Uwp.Consts.System.PersonalizeKey, valueName, defaultValue) ?? defaultValue;
            return (int)value == 1;
        }
    }
}
