/*
 * Carries theme state as plain values: whether the app and the system use the light theme, whether
 * colour prevalence is on, and the system accent colour with three lighter and three darker
 * shades.
 */
using Windows.UI;

namespace InkWorkspace.Uwp.Models
{
    public class ThemeInfo
    {
        public bool IsAppLightThemeEnabled { get; set; }
        public bool IsSystemLightThemeEnabled { get; set; }
        public bool IsColorPrevalenceEnabled { get; set; }
        public Color SystemAccentColor { get; set; }
        public Color SystemAccentColorLight1 { get; set; }
        public Color SystemAccentColorLight2 { get; set; }
        public Color SystemAccentColorLight3 { get; set; }
        public Color SystemAccentColorDark1 { get; set; }
        public Color SystemAccentColorDark2 { get; set; }
        public Color SystemAccentColorDark3 { get; set; }
    }
}
