/*
 * A color-building page with two modes: HSV sliders with four lighter and darker shade swatches,
 * and a Microsoft.UI.Xaml ColorPicker paired with a separate brightness slider. Every change path
 * ends by refreshing the RGB, HSV, HSL, CMYK and hex texts and writing the color's hex to the
 * "PickedColor" setting, which OnNavigatedTo reads back to restore the last color. Recent colors
 * live in the shared workspace view model, and their grid is shown only while that list is
 * non-empty. The page also talks to WorkspaceControl.Current to toggle whether the workspace may
 * be dismissed, to hide it and to start its PickColor. Context menus on recent colors are themed
 * to the workspace, and the last one shown is kept so it can be closed when leaving the page.
 */
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Helpers;
using ColorHelper = InkWorkspace.Uwp.Helpers.ColorHelper;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Uwp.Structures;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Shapes;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class ColorPicker : Page
    {
        /// <summary>
        /// The last context flyout opened by TryShowContextMenu, kept so OnNavigatingFrom can hide
        /// it. It stays null until a menu has been opened once.
        /// </summary>
        private FlyoutBase _flyout = null;
        public ColorPicker()
        {
            InitializeComponent();
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Subscribing here and unsubscribing in OnNavigatingFrom keeps the page from reacting
            // to the shared collection after it has been left.
            WorkspaceControl.Current.WorkspaceViewModel.RecentColors.CollectionChanged += SetRecentColorsVisibility;
            // If no color has been saved yet (null or empty), the light accent color is used
            // instead.
            string pickedColor = (string)SettingsHelper.GetValue("PickedColor");
            if (string.IsNullOrEmpty(pickedColor))
            {
                pickedColor = ColorHelper.ToHex(WorkspaceControl.Current.ThemeInfo.SystemAccentColorLight1);
            }
            // Restoring goes through slider mode, which also writes the color straight back to
            // PickedColor.
            ChangeColorForSliders(ColorHelper.ToColor(pickedColor));
            
            // The handler ignores its arguments, so calling it with nulls sets the initial
            // visibility before any collection change happens.
            SetRecentColorsVisibility(null, null);
            if ((bool)SettingsHelper.GetValue("Windows11Style"))
            {
                VisualStateManager.GoToState(this, "Windows11Style", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Windows10Style", true);
            }
        }
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Leaving the page re-enables dismissal, so a pin set on this page does not outlast
            // it.
            WorkspaceControl.Current.WorkspaceViewModel.RecentColors.CollectionChanged -= SetRecentColorsVisibility;
            WorkspaceControl.Current.IsDismissEnabled = true;
            // With the transitions cleared, only AddColor and RemoveColor animate items, because
            // each installs an AddDeleteThemeTransition just before it changes the list.
            RecentColorsGridView.ItemContainerTransitions = new TransitionCollection();
            if (_flyout != null)
            {
                _flyout.Hide();
            }
        }
        private void SetRecentColorsVisibility(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (WorkspaceControl.Current.WorkspaceViewModel.RecentColors.Count > 0)
            {
                RecentColorsGridView.Visibility = Windows.UI.Xaml.Visibility.Visible;
            }
            else
            {
                RecentColorsGridView.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// If the workspace is pinned (dismissal disabled), that fact is saved so SetPinToTopState
        /// can restore the pin next time. Dismissal is then enabled and the workspace hidden before
        /// WorkspaceControl.PickColor runs.
        /// </summary>
        private void PickColor(object sender, RoutedEventArgs e)
        {
            if (!WorkspaceControl.Current.IsDismissEnabled)
            {
                SettingsHelper.SetValue("PinWorkspaceAfterColorPicked", true);
            }
            WorkspaceControl.Current.IsDismissEnabled = true;
            WorkspaceControl.Current.Hide();
            WorkspaceControl.Current.PickColor();
        }
        private void AddColor(object sender, RoutedEventArgs e)
        {
            // The transition is set just before the add, so the new item animates in.
            RecentColorsGridView.ItemContainerTransitions = new TransitionCollection { new AddDeleteThemeTransition() };
            // This reads the slider-mode preview, which is why ShowPickerPanel hides the add
            // button while picker mode is active.
            var color = new ColorInfo()
            {
                Color = ColorHelper.ToHex(ColorPreview.Color),
                CreationDate = DateTime.Now
            };
            WorkspaceControl.Current.WorkspaceViewModel.AddColor(color);
        }
        /// <summary>
        /// Switching to picker mode hands the color over by seeding the picker controls from
        /// ColorPreview.
        /// </summary>
        private void ShowPickerPanel(object sender, RoutedEventArgs e)
        {
            AddNewColorButton.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            ShowSlidersPanelButton.Visibility = Windows.UI.Xaml.Visibility.Visible;
            ShowPickerPanelButton.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            ChangeColorForPicker(ColorPreview.Color);
            ShowPickerPanelAnimation.Begin();
            VisualStateManager.GoToState(this, "SecondModeState", true);
        }
        private void ShowSlidersPanel(object sender, RoutedEventArgs e)
        {
            AddNewColorButton.Visibility = Windows.UI.Xaml.Visibility.Visible;
            ShowPickerPanelButton.Visibility = Windows.UI.Xaml.Visibility.Visible;
            ShowSlidersPanelButton.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            // Switching back does the reverse and carries ColorPreview2 into the sliders.
            ChangeColorForSliders(ColorPreview2.Color);
            ShowSlidersPanelAnimation.Begin();
            VisualStateManager.GoToState(this, "FirstModeState", true);
        }
        /// <summary>
        /// Tag names which of the four swatches was tapped. Lightness moves by ±0.05 or ±0.1 and is
        /// clamped to [0, 1]; these are the same offsets ChangeColorForSliders uses to draw the
        /// swatches. For example, L 0.5 with DarkColor2 gives 0.4, and L 0.03 with DarkColor2 gives
        /// 0.
        /// </summary>
        private void ChangeColor(object sender, TappedRoutedEventArgs e)
        {
            string tag = Convert.ToString((sender as Border).Tag);
            HslColor hslColor = ColorHelper.ToHsl(ColorPreview.Color);
            float newLightness = 0;
            switch (tag)
            {
                case "DarkColor2":
                    newLightness = (float)Math.Max(0, hslColor.L - 0.1);
                    break;
                case "DarkColor1":
                    newLightness = (float)Math.Max(0, hslColor.L - 0.05);
                    break;
                case "LightColor1":
                    newLightness = (float)Math.Min(1, hslColor.L + 0.05);
                    break;
                case "LightColor2":
                    newLightness = (float)Math.Min(1, hslColor.L + 0.1);
                    break;
            }
            // Unlike the swatch previews, the new color keeps the current alpha.
            var newColor = ColorHelper.FromHsl(hslColor.H, hslColor.S, newLightness, hslColor.A);
            // Going through ChangeColorForSliders moves the sliders to the new color and
            // recomputes the swatches around it.
            ChangeColorForSliders(newColor);
        }
        private void ChangeColor(object sender, ItemClickEventArgs e)
        {
            // Recent colors are stored as hex strings and parsed back here.
            Color color = ColorHelper.ToColor((e.ClickedItem as ColorInfo).Color);
            ChangeColorForSliders(color);
        }
        /// <summary>
        /// The three slider values are combined into one color. Unlike ChangeColorForSliders, this
        /// path never writes slider values back, so the sliders that raised the event are left
        /// alone.
        /// </summary>
        private void ChangeColor(object sender, RangeBaseValueChangedEventArgs e)
        {
            var color = ColorHelper.FromHsv(ColorHueSlider.Value, ColorSaturationSlider.Value, ColorValueSlider.Value);
            ChangeColorFromHsvSliders(color);
        }
        private void ChangeColor(Microsoft.UI.Xaml.Controls.ColorPicker sender, Microsoft.UI.Xaml.Controls.ColorChangedEventArgs args)
        {
            ChangeColorFromColorPicker(sender.Color);
        }
        /// <summary>
        /// ColorHueSlider2 acts as the V (brightness) channel. It is combined with the hue and
        /// saturation of the picker, whose own V ChangeColorForPicker holds at 1.
        /// </summary>
        private void ChangeLightness(object sender, RangeBaseValueChangedEventArgs e)
        {
            var hsv = ColorHelper.ToHsv(ColorPickerControl.Color);
            var newColor = ColorHelper.FromHsv(hsv.H, hsv.S, ColorHueSlider2.Value);
            ChangeColorFromHueSlider(newColor);
        }
        private void RemoveColor(object sender, RoutedEventArgs e)
        {
            RecentColorsGridView.ItemContainerTransitions = new TransitionCollection { new AddDeleteThemeTransition() };
            var color = (sender as MenuFlyoutItem).DataContext as ColorInfo;
            WorkspaceControl.Current.WorkspaceViewModel.RemoveColor(color);
        }
        private void RemoveAllColors(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.WorkspaceViewModel.RemoveAllColors();
        }
        /// <summary>
        /// Only the start of a hold opens the menu, so a single press-and-hold opens it once.
        /// </summary>
        private void ShowContextMenu(object sender, HoldingRoutedEventArgs e)
        {
            if (e.HoldingState == HoldingState.Started)
            {
                var source = e.OriginalSource as UIElement;
                var position = e.GetPosition(null);
                TryShowContextMenu(source, position);
            }
        }
        private void ShowContextMenu(object sender, RightTappedRoutedEventArgs e)
        {
            var source = e.OriginalSource as UIElement;
            var position = e.GetPosition(null);
            TryShowContextMenu(source, position);
        }
        private void TryShowContextMenu(UIElement source, Point position)
        {
            // The menu comes from the flyout attached to the original source element. Elements
            // without an attached flyout get no menu.
            var flyout = (FlyoutBase)source.GetValue(FlyoutBase.AttachedFlyoutProperty);
            if (flyout == null)
            {
                return;
            }
            SetFlyoutTheme(flyout);
            ((flyout as MenuFlyout).Items.First() as MenuFlyoutItem).FlowDirection = FlowDirection;
            try
            {
                // On Windows 11 the menu opens at the pointer position, taken from
                // GetPosition(null) as window coordinates, with WorkspaceControl as the target.
                // Otherwise it opens attached to the source element. Any exception is swallowed,
                // and the flyout is still recorded afterwards.
                if (OsVersionHelper.IsWindows11())
                {
                    var options = new FlyoutShowOptions()
                    {
                        ShowMode = FlyoutShowMode.Standard,
                        Placement = FlyoutPlacementMode.Auto,
                        Position = position
                    };
                    flyout.ShowAt(WorkspaceControl.Current, options);
                }
                else
                {
                    FlyoutBase.ShowAttachedFlyout(source as FrameworkElement);
                }
            }
            catch
            {
                // ignored
            }
            _flyout = flyout;
        }
        private void SetFlyoutTheme(FlyoutBase flyout)
        {
            // A new presenter style is built on every call, carrying the workspace's
            // RequestedTheme so the menu matches the workspace theme.
            var theme = Workspace.Current.RequestedTheme;
            var menuFlyoutPresenterStyle = new Style
            {
                TargetType = typeof(MenuFlyoutPresenter)
            };
            menuFlyoutPresenterStyle.Setters.Add(new Setter(RequestedThemeProperty, theme));

            (flyout as MenuFlyout).MenuFlyoutPresenterStyle = menuFlyoutPresenterStyle;
        }
        private void PinToTop(object sender, RoutedEventArgs e)
        {
            UnpinFromTopButton.Visibility = Windows.UI.Xaml.Visibility.Visible;
            PinToTopButton.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            // Pinning disables dismissal; OnNavigatingFrom and PickColor both turn it back on.
            WorkspaceControl.Current.IsDismissEnabled = false;
        }
        private void UnpinFromTop(object sender, RoutedEventArgs e)
        {
            UnpinFromTopButton.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            PinToTopButton.Visibility = Windows.UI.Xaml.Visibility.Visible;
            WorkspaceControl.Current.IsDismissEnabled = true;
        }
        /// <summary>
        /// This is a one-shot restore: if PickColor recorded a pin, the pinned state is reapplied
        /// and the flag cleared, so it takes effect only once.
        /// </summary>
        private void SetPinToTopState(object sender, RoutedEventArgs e)
        {
            if ((bool)SettingsHelper.GetValue("PinWorkspaceAfterColorPicked"))
            {
                PinToTopButton.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                UnpinFromTopButton.Visibility = Windows.UI.Xaml.Visibility.Visible;
                WorkspaceControl.Current.IsDismissEnabled = false;
                SettingsHelper.SetValue("PinWorkspaceAfterColorPicked", false);
            }
        }
        private void CopyValue(object sender)
        {
            var dataPackage = new DataPackage();
            // Tags 0–4 select the RGB, HSV, HSL, CMYK or hex text. Any other tag leaves the
            // package empty, and that empty package is still placed on the clipboard.
            var tag = Convert.ToInt32((sender as CopyButtonControl).Tag);
            switch (tag)
            {
                case 0:
                    dataPackage.SetText(RgbValue.Text);
                    break;
                case 1:
                    dataPackage.SetText(HsvValue.Text);
                    break;
                case 2:
                    dataPackage.SetText(HslValue.Text);
                    break;
                case 3:
                    dataPackage.SetText(CmykValue.Text);
                    break;
                case 4:
                    dataPackage.SetText(HexValue.Text);
                    break;
            }
            Clipboard.SetContent(dataPackage);
        }
        /// <summary>
        /// This is the full update for slider mode and includes the slider positions. The swatches
        /// are built from H, S and L alone, so they drop alpha. For example, pure red gives H 0, S
        /// 1, V 1 and L 0.5, so the swatches sit at L 0.4, 0.45, 0.55 and 0.6.
        /// </summary>
        private void ChangeColorForSliders(Color color)
        {
            HsvColor hsvColor = ColorHelper.ToHsv(color);
            HslColor hslColor = ColorHelper.ToHsl(color);
            ColorHueSlider.Value = hsvColor.H;
            ColorSaturationSlider.Value = hsvColor.S;
            ColorValueSlider.Value = hsvColor.V;
            ColorPreview.Color = color;
            DarkColor2Preview.Color = ColorHelper.FromHsl(hslColor.H, hslColor.S, Math.Max(0, hslColor.L - 0.1));
            DarkColor1Preview.Color = ColorHelper.FromHsl(hslColor.H, hslColor.S, Math.Max(0, hslColor.L - 0.05));
            LightColor1Preview.Color = ColorHelper.FromHsl(hslColor.H, hslColor.S, Math.Min(1, hslColor.L + 0.05));
            LightColor2Preview.Color = ColorHelper.FromHsl(hslColor.H, hslColor.S, Math.Min(1, hslColor.L + 0.1));
            // The saturation and value slider tracks show the hue at full saturation and
            // brightness.
            ValueSliderCurrentColor.Color = SaturationSliderCurrentColor.Color = ColorHelper.FromHsv(hsvColor.H, 1, 1);
            SetValuesForCurrentColor(color);
            SettingsHelper.SetValue("PickedColor", ColorHelper.ToHex(color));
        }
        /// <summary>
        /// The same update as ChangeColorForSliders, except the sliders are not set.
        /// </summary>
        private void ChangeColorFromHsvSliders(Color color)
        {
            HsvColor hsvColor = ColorHelper.ToHsv(color);
            HslColor hslColor = ColorHelper.ToHsl(color);
            ColorPreview.Color = color;
            DarkColor2Preview.Color = ColorHelper.FromHsl(hslColor.H, hslColor.S, Math.Max(0, hslColor.L - 0.1));
            DarkColor1Preview.Color = ColorHelper.FromHsl(hslColor.H, hslColor.S, Math.Max(0, hslColor.L - 0.05));
            LightColor1Preview.Color = ColorHelper.FromHsl(hslColor.H, hslColor.S, Math.Min(1, hslColor.L + 0.05));
            LightColor2Preview.Color = ColorHelper.FromHsl(hslColor.H, hslColor.S, Math.Min(1, hslColor.L + 0.1));
            ValueSliderCurrentColor.Color = SaturationSliderCurrentColor.Color = ColorHelper.FromHsv(hsvColor.H, 1, 1);
            SetValuesForCurrentColor(color);
            SettingsHelper.SetValue("PickedColor", ColorHelper.ToHex(color));
        }
        /// <summary>
        /// The color is split in two: hue and saturation go to the picker at V = 1, and V goes to
        /// ColorHueSlider2. For example, a color with V 0.5 shows at full brightness in the picker
        /// with the slider at 0.5, while ColorPreview2 keeps the original color.
        /// </summary>
        private void ChangeColorForPicker(Color color)
        {
            HsvColor hsvColor = ColorHelper.ToHsv(color);
            var hueColor = ColorHelper.FromHsv(hsvColor.H, hsvColor.S, 1);
            ColorPickerControl.Color = hueColor;
            ColorPreview2.Color = color;
            ColorHueSlider2.Value = hsvColor.V;
            HueSliderCurrentColor.Color = hueColor;
            SetValuesForCurrentColor(color);
            SettingsHelper.SetValue("PickedColor", ColorHelper.ToHex(color));
        }
        private void ChangeColorFromColorPicker(Color color)
        {
            var hsvColor = ColorHelper.ToHsv(color);
            // The picker's hue and saturation are recombined with the brightness slider's value,
            // so the picker's own V is ignored.
            ColorPreview2.Color = ColorHelper.FromHsv(hsvColor.H, hsvColor.S, ColorHueSlider2.Value);
            // The slider's track follows the picker's full-brightness color.
            HueSliderCurrentColor.Color = ColorPickerControl.Color;
            SetValuesForCurrentColor(ColorPreview2.Color);
            SettingsHelper.SetValue("PickedColor", ColorHelper.ToHex(ColorPreview2.Color));
        }
        /// <summary>
        /// The color was already built by ChangeLightness, so only the preview, texts and setting
        /// are updated.
        /// </summary>
        private void ChangeColorFromHueSlider(Color color)
        {
            ColorPreview2.Color = color;
            SetValuesForCurrentColor(color);
            SettingsHelper.SetValue("PickedColor", ColorHelper.ToHex(color));
        }
        private void SetValuesForCurrentColor(Color color)
        {
            HsvColor hsvColor = ColorHelper.ToHsv(color);
            HslColor hslColor = ColorHelper.ToHsl(color);
            CmykColor cmykColor = ColorHelper.ToCmyk(color);
            // S, V, L and the CMYK parts are scaled by 100, so they are treated as fractions in
            // [0, 1]. "F0" rounds to whole numbers; for example, HSV (210, 0.5, 0.8) shows as
            // "210°, 50%, 80%".
            RgbValue.Text = string.Format("{0}, {1}, {2}", color.R, color.G, color.B);
            HsvValue.Text = hsvColor.H.ToString("F0") + "°, " + (hsvColor.S * 100).ToString("F0") + "%, " + (hsvColor.V * 100).ToString("F0") + "%";
            HslValue.Text = hslColor.H.ToString("F0") + "°, " + (hslColor.S * 100).ToString("F0") + "%, " + (hslColor.L * 100).ToString("F0") + "%";
            CmykValue.Text = (cmykColor.C * 100).ToString("F0") + "%, " + (cmykColor.M * 100).ToString("F0") + "%, " + (cmykColor.Y * 100).ToString("F0") + "%, " + (cmykColor.K * 100).ToString("F0") + "%";
            // This drops the two characters after the first from ToHex's output, so the shown hex
            // is two characters shorter than the string stored in PickedColor.
            HexValue.Text = ColorHelper.ToHex(color).Remove(1, 2);
        }
    }
}
