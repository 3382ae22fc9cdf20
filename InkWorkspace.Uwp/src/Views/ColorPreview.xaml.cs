/*
 * Small preview page showing a color swatch, its hex text and an X, Y position. The constructor
 * applies the theme once from settings and the workspace, and callers then push each new color and
 * point through UpdateValues.
 */
using InkWorkspace.Uwp.Helpers;
using ColorHelper = InkWorkspace.Uwp.Helpers.ColorHelper;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Point = System.Drawing.Point;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class ColorPreview : Page
    {
        /// <summary>
        /// Filled with the "as" cast, so it is null unless Application.Current is an App, and
        /// SetTheme then fails when it reads CommonViewModel.
        /// </summary>
        private App _currentApp;
        public ColorPreview()
        {
            InitializeComponent();
            _currentApp = Application.Current as App;
            SetTheme();
        }

        /// <summary>
        /// Sets one style state (Windows11Style or Windows10Style) and then one theme state within
        /// it. The settings it reads are cast straight to bool, so each must hold a bool.
        /// </summary>
        private void SetTheme()
        {
            RequestedTheme = Workspace.Current.RequestedTheme;
            var themeInfo = Controls.WorkspaceControl.Current.ThemeInfo;
            
            if((bool)SettingsHelper.GetValue("Windows11Style"))
            {
                VisualStateManager.GoToState(this, "Windows11Style", true);
                if(RequestedTheme == ElementTheme.Light)
                {
                    VisualStateManager.GoToState(this, "Windows11LightTheme", true);
                }
                else
                {
                    // The color state needs both the system color prevalence and the
                    // BackgroundColorPrevalence setting. A light theme under the Windows 11 style
                    // never uses it.
                    if(themeInfo.IsColorPrevalenceEnabled && (bool)SettingsHelper.GetValue("BackgroundColorPrevalence"))
                    {
                        VisualStateManager.GoToState(this, "Windows11ColorTheme", true);
                    }
                    else
                    {
                        VisualStateManager.GoToState(this, "Windows11DarkTheme", true);
                    }
                }
            }
            else
            {
                VisualStateManager.GoToState(this, "Windows10Style", true);
                if(themeInfo.IsColorPrevalenceEnabled && (bool)SettingsHelper.GetValue("BackgroundColorPrevalence"))
                {
                    VisualStateManager.GoToState(this, "Windows10ColorTheme", true);
                }
                else
                {
                    VisualStateManager.GoToState(this, "Windows10NormalTheme", true);
                }
            }
            if((bool)SettingsHelper.GetValue("PopupThemeShadow"))
            {
                // Raises PreviewGrid by 36 on the Z axis only when PopupThemeShadow is on.
                PreviewGrid.Translation = new System.Numerics.Vector3(0, 0, 36);
            }
            PreviewGrid.CornerRadius = _currentApp.CommonViewModel.PopupRoundedCornersRadius;
        }

        public void UpdateValues(Color color, Point position)
        {
            try
            {
                Preview.Background = new SolidColorBrush(color);
                // Removes the characters at index 1 and 2; if ToHex gave "#FF112233", the text
                // would be "#112233".
                HexColor.Text = ColorHelper.ToHex(color).Remove(1, 2);
                Position.Text = string.Format("{0}, {1}", position.X, position.Y);
            }
            catch
            {
            }
        }
    }
}
