/*
 * Hosts the workspace view inside a free-floating Popup placed against the taskbar edge, and turns
 * user actions from the view into events for the host process to handle. OnApplyTemplate lifts the
 * child out of the templated LayoutBorder so InitializePopup can move it into the popup. Show
 * themes, positions and opens the popup, and Hide closes it. ScreenInfo and ThemeInfo are cached
 * so RefreshTheme can apply them again later. Shared look values (corner radius, shadow
 * translation, slide-in vector) live on the app's CommonViewModel: SetPosition writes the slide-in
 * vector and SetPopupTransition reads it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;

namespace InkWorkspace.Uwp.Controls
{
    public class WorkspaceControl : ContentControl
    {
        /// <summary>
        /// Points at the most recently constructed instance, assigned in the constructor.
        /// </summary>
        public static WorkspaceControl Current;

        public IntPtr WindowHandle;
        public ScreenInfo ScreenInfo;
        public ThemeInfo ThemeInfo;
        public CapturingState CapturingState;
        public TimerAction TimerAction;
        public DateTime TimerDateTime;
        public WorkspaceViewModel WorkspaceViewModel;

        /// <summary>
        /// _child is the content lifted out of the template's LayoutBorder; it is reused as the
        /// popup's child on every open.
        /// </summary>
        private Border _container;
        private Popup _popup;
        private UIElement _child;
        private ContentPresenter _contentPresenter;

        /// <summary>
        /// The control only raises these events for the host to carry out; a call with no
        /// subscriber does nothing.
        /// </summary>
        public event Action ActivateWindowRequested;
        public event Action<ApplicationInfo> StartApplicationRequested;
        public event Action<HomeAction> HomeActionRequested;
        public event Action<string> OpenWithRequested;
        public event Action<string> ShareFileRequested;
        public event Action RestartDeviceRequested;
        public event Action PickColorRequested;
        public event Action<List<RecentFileInfo>> RemoveRecentItemsRequested;
        public event Action<List<CapturedFileInfo>> RemoveCapturedFilesRequested;
        public event Action RateAppRequested;
        public event Action<KeyboardShortcut> ChangeKeyboardRegistrationRequested;
        public event Action<CapturingState> CapturingStateChanged;
        public event Action<TimerAction, DateTime> UpdateTimerStateRequested;
        public event Action CleanUpMemoryRequested;
        public event Action PopupOpening;
        public event Action PopupClosing;

        /// <summary>
        /// While this is false, Hide leaves the popup open; every Show sets it back to true.
        /// </summary>
        public bool IsDismissEnabled = true;

        /// <summary>
        /// Returns false until a popup exists, because creating the popup waits for a XamlRoot.
        /// </summary>
        public bool IsPopupOpen
        {
            get { return _popup == null ? false : _popup.IsOpen; }
        }

        public WorkspaceControl()
        {
            Current = this;
            InitializeControl();
        }

        private void InitializeControl()
        {
            WorkspaceViewModel = new WorkspaceViewModel();

            Content = new Views.Workspace();

            base.DefaultStyleKey = typeof(WorkspaceControl);

            CapturingState = CapturingState.None;
            TimerAction = TimerAction.None;
            TimerDateTime = DateTime.Now;

            // Ties cleanup to every real close: Hide raises PopupClosing just before closing, and
            // this handler then raises CleanUpMemoryRequested.
            PopupClosing += () => CleanUpMemory();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A XAML element can have only one parent, so the border's child is detached here to
            // free it for the popup. If the template has no LayoutBorder, _child stays null and
            // the popup gets no content.
            _container = GetTemplateChild("LayoutBorder") as Border;
            if (_container != null)
            {
                _child = _container.Child;
                _container.Child = null;
            }

            _contentPresenter = GetTemplateChild("ContentPresenter") as ContentPresenter;

            InitializePopup();
        }

        private void InitializePopup()
        {
            // Without a XamlRoot nothing is built, and _popup stays null.
            if (XamlRoot == null)
                return;

            // With ShouldConstrainToRootBounds set to false, the offsets from SetPosition are not
            // kept inside the hosting window's bounds.
            _popup = new Popup()
            {
                ShouldConstrainToRootBounds = false,
                XamlRoot = XamlRoot,
            };

            _popup.Child = _child;

            // Shadow and corners are applied once at creation; RefreshTheme applies the corner
            // radius again later.
            SetShadow();
            SetCornerRadius();
        }

        public void Show(ScreenInfo screenInfo)
        {
            if (_popup == null)
                InitializePopup();

            ScreenInfo = screenInfo;

            // Without a XamlRoot there is still no popup; a later Show tries again.
            if (_popup == null)
                return;

            // A second call while the popup is open is ignored, so the open popup keeps its
            // current position and theme.
            if (_popup.IsOpen)
                return;

            // Puts the content back if the popup's child was cleared.
            if (_popup.Child == null)
                _popup.Child = _child;

            // RefreshTheme uses the cached ThemeInfo and also positions with ScreenInfo, which was
            // just assigned; the explicit SetPosition then runs with the same screen.
            RefreshTheme();
            SetPosition(screenInfo);

            // Popup is opening event
            PopupOpening?.Invoke();

            // Set foreground window
            ActivateWindowRequested?.Invoke();

            // Each open turns dismissal back on, undoing any earlier IsDismissEnabled = false.
            IsDismissEnabled = true;
            _popup.IsOpen = true;
        }

        /// <summary>
        /// Depends on the template having been applied, because _child must be the border whose
        /// presenter holds the Workspace view.
        /// </summary>
        public void NavigateToView(int index)
        {
            (((_child as Border).Child as ContentPresenter).Content as Views.Workspace).NavigateToView(index);
        }

        /// <summary>
        /// Caches both values so later RefreshTheme and Show calls reuse them, then applies theme
        /// and position at once, even while the popup is closed.
        /// </summary>
        public void Refresh(ScreenInfo screenInfo, ThemeInfo themeInfo)
        {
            ScreenInfo = screenInfo;
            ThemeInfo = themeInfo;

            SetTheme(themeInfo);
            SetPosition(screenInfo);
        }

        public void Hide()
        {
            try
            {
                // Any exception raised while closing is swallowed by the empty catch.
                if (_popup == null)
                    return;

                // Skips closing when the popup is already closed or when dismissal is turned off.
                if (!_popup.IsOpen || !IsDismissEnabled)
                    return;

                // Popup is closing event
                PopupClosing?.Invoke();

                // PopupClosing is raised before this line, so its handlers, including the cleanup
                // hook, run while the popup is still open.
                _popup.IsOpen = false;
            }
            catch { }
        }

        public void ActivateWindow()
        {
            ActivateWindowRequested?.Invoke();
        }

        public void StartApplication(ApplicationInfo appInfo)
        {
            StartApplicationRequested?.Invoke(appInfo);
        }

        public void RequestHomeAction(HomeAction homeAction)
        {
            HomeActionRequested?.Invoke(homeAction);
        }

        public void OpenWith(string filePath)
        {
            OpenWithRequested?.Invoke(filePath);
        }

        public void ShareFile(string filePath)
        {
            ShareFileRequested?.Invoke(filePath);
        }

        public void RestartDevice()
        {
            RestartDeviceRequested?.Invoke();
        }

        public void PickColor()
        {
            PickColorRequested?.Invoke();
        }

        public void RemoveRecentFiles(List<RecentFileInfo> recentFiles)
        {
            RemoveRecentItemsRequested?.Invoke(recentFiles);
        }

        public void RemoveCapturedFiles(List<CapturedFileInfo> capturedFiles)
        {
            RemoveCapturedFilesRequested?.Invoke(capturedFiles);
        }

        public void RateApp()
        {
            RateAppRequested?.Invoke();
        }

        public void ChangeKeyboardRegistration(KeyboardShortcut shortcut)
        {
            ChangeKeyboardRegistrationRequested?.Invoke(shortcut);
        }

        /// <summary>
        /// Pushes the new state to the Home view before raising any event. It then requests a
        /// StopCapturing registration change on every call, whatever the new state is.
        /// </summary>
        public void SetCapturingState(CapturingState capturingState)
        {
            CapturingState = capturingState;
            Views.Home.Current.SetCapturingState(capturingState);

            // Set capturing state
            CapturingStateChanged?.Invoke(capturingState);

            // Disable the keyboard shortcut
            ChangeKeyboardRegistrationRequested?.Invoke(KeyboardShortcut.StopCapturing);
        }

        /// <summary>
        /// Stores the action and time first, so the fields hold the latest values when the host
        /// handles the event.
        /// </summary>
        public void UpdateTimerState(TimerAction timerAction, DateTime dateTime)
        {
            TimerAction = timerAction;
            TimerDateTime = dateTime;
            UpdateTimerStateRequested?.Invoke(timerAction, dateTime);
        }

        /// <summary>
        /// Applies the cached ThemeInfo and ScreenInfo again; does nothing until the content
        /// exists.
        /// </summary>
        public void RefreshTheme()
        {
            if (_child == null)
                return;

            (((_child as Border).Child as ContentPresenter).Content as Views.Workspace).SetTheme(ThemeInfo);

            SetPosition(ScreenInfo);
            SetCornerRadius();
        }

        /// <summary>
        /// Takes the translation from CommonViewModel; nothing is applied if the template had no
        /// ContentPresenter.
        /// </summary>
        public void SetShadow()
        {
            if (_contentPresenter == null)
                return;

            _contentPresenter.Translation = (Application.Current as App).CommonViewModel.PopupThemeShadowVector;
        }

        /// <summary>
        /// The radius is recomputed on the view model before it is copied, so a changed setting
        /// takes effect on the next call.
        /// </summary>
        public void SetCornerRadius()
        {
            if (_contentPresenter == null)
                return;

            (Application.Current as App).CommonViewModel.UpdateCornerRadius();
            _contentPresenter.CornerRadius = (Application.Current as App).CommonViewModel.PopupRoundedCornersRadius;
        }

        /// <summary>
        /// Starts from the Win10 sizes: 444 wide with margins, and 412 by 652 without.
        /// </summary>
        private void SetPosition(ScreenInfo screenInfo)
        {
            if (_popup == null)
                return;

            // Visible range
            var visibleRange = screenInfo.WorkingArea;

            // Available width
            var availableWidth = Workspace.AbsoluteWidthWithMarginsWin10;

            // Available width in epx
            var availableWidthInEpx = Workspace.AbsoluteWidthWin10;

            // Available height in epx
            var availableHeightInEpx = Workspace.AbsoluteHeightWin10;

            // Windows11Style switches to the Win11 sizes: 446 with margins, and 414 by 654
            // without.
            var windows11Style = (bool)SettingsHelper.GetValue(Settings.Windows11Style);
            if (windows11Style)
            {
                // Available width
                availableWidth = Workspace.AbsoluteWidthWithMarginsWin11;

                // Available width in epx
                availableWidthInEpx = Workspace.AbsoluteWidthWin11;

                // Available height in epx
                availableHeightInEpx = Workspace.AbsoluteHeightWin11;
            }

            // For a horizontal taskbar with a known pointer, narrows the visible width so the
            // popup sits roughly centered on the pointer. Dpi acts as a scale factor: it
            // multiplies effective pixels here and divides device pixels below. Example with width
            // 1920, Dpi 1, pointer X 500 and Win10 sizes: normalizedX is 500, absolutePosition is
            // 500 + 444 / 2 = 722, and a bottom taskbar then gives HorizontalOffset 722 - 412 - 24
            // = 286.
            switch (screenInfo.TaskbarPlacement)
            {
                case TaskbarPlacement.Top:
                case TaskbarPlacement.Bottom:
                    {

                        // If pointer position is specified
                        if (screenInfo.PointerPosition is Point pointerPosition)
                        {
                            // Pointer X within one screen width
                            var normalizedX = NormalizePointerPosition(visibleRange.Width, pointerPosition.X);

                            // Absolute position
                            double absolutePosition;

                            // For a negative X, pointer -500 with width 1920 gives 1920 - 500 +
                            // 222 = 1642. The else branch reduces to normalizedX plus half the
                            // scaled width.
                            if (screenInfo.PointerPosition.Value.X < 0)
                                absolutePosition = visibleRange.Width + normalizedX + (availableWidth * screenInfo.Dpi) / 2d;
                            else
                                absolutePosition = visibleRange.Width - (visibleRange.Width - normalizedX) + (availableWidth * screenInfo.Dpi) / 2d;

                            // If the absolute position is less than visible width
                            if (visibleRange.Width > absolutePosition)
                            {
                                // Adjust width
                                visibleRange = new Rectangle(visibleRange.X, visibleRange.Y, (int)absolutePosition, visibleRange.Height);
                            }
                        }

                        break;
                    }
            }

            // Offsets are in effective pixels and keep FlyoutMargin away from the far edges. For
            // example, height 1040 at Dpi 1 gives VerticalOffset 1040 - 652 - 24 = 364.
            // AnimationVector points 140 toward the taskbar side, so the popup slides in from that
            // side.
            switch (screenInfo.TaskbarPlacement)
            {
                // With a left taskbar the popup is pinned to the left edge and aligned to the
                // bottom.
                case TaskbarPlacement.Left:
                    _popup.VerticalOffset = visibleRange.Height / screenInfo.Dpi - availableHeightInEpx - Workspace.FlyoutMargin;
                    _popup.HorizontalOffset = 0;
                    (Application.Current as App).CommonViewModel.AnimationVector = new Vector2(-140f, 0f);
                    break;
                // With a top taskbar the popup is pinned to the top edge and aligned to the right.
                case TaskbarPlacement.Top:
                    _popup.VerticalOffset = 0;
                    _popup.HorizontalOffset = visibleRange.Width / screenInfo.Dpi - availableWidthInEpx - Workspace.FlyoutMargin;
                    (Application.Current as App).CommonViewModel.AnimationVector = new Vector2(0f, -140f);
                    break;
                case TaskbarPlacement.Right:
                    _popup.VerticalOffset = visibleRange.Height / screenInfo.Dpi - availableHeightInEpx - Workspace.FlyoutMargin;
                    _popup.HorizontalOffset = visibleRange.Width / screenInfo.Dpi - availableWidthInEpx - Workspace.FlyoutMargin;
                    (Application.Current as App).CommonViewModel.AnimationVector = new Vector2(140f, 0f);
                    break;
                case TaskbarPlacement.Bottom:
                    _popup.VerticalOffset = visibleRange.Height / screenInfo.Dpi - availableHeightInEpx - Workspace.FlyoutMargin;
                    _popup.HorizontalOffset = visibleRange.Width / screenInfo.Dpi - availableWidthInEpx - Workspace.FlyoutMargin;
                    (Application.Current as App).CommonViewModel.AnimationVector = new Vector2(0f, 140f);
                    break;
                // Any other value keeps the previous offsets; the transition is still updated
                // afterwards.
                default:
                    break;
            }

            SetPopupTransition();
        }

        private void SetPopupTransition()
        {
            // Returns when the template has no PopupThemeTransition named PopupTransition.
            if (GetTemplateChild("PopupTransition") is not PopupThemeTransition popupTransition)
                return;

            popupTransition.FromHorizontalOffset = (Application.Current as App).CommonViewModel.AnimationVector.X;
            popupTransition.FromVerticalOffset = (Application.Current as App).CommonViewModel.AnimationVector.Y;
        }

        /// <summary>
        /// Wraps a coordinate into one screen length by repeated steps and keeps its sign. With
        /// length 1920, 4000 becomes 2080 and then 160, and -2500 becomes -580. A value whose size
        /// equals length exactly is kept as it is.
        /// </summary>
        private double NormalizePointerPosition(double length, double position)
        {
            var result = position;

            while (Math.Abs(result) > length)
            {
                if (position < 0)
                    result += length;
                else
                    result -= length;
            }

            return result;
        }

        /// <summary>
        /// Background colors and accent brushes are set before the _child check, so they change
        /// even when there is no content yet.
        /// </summary>
        private void SetTheme(ThemeInfo themeInfo)
        {
            (Application.Current as App).CommonViewModel.BackgroundColor = themeInfo.SystemAccentColorDark1;
            (Application.Current as App).CommonViewModel.DarkBackgroundColor = themeInfo.SystemAccentColorDark2;

            UpdateAccentColors(themeInfo);

            if (_child == null)
                return;

            (((_child as Border).Child as ContentPresenter).Content as Views.Workspace).SetTheme(themeInfo);
        }

        private void UpdateAccentColors(ThemeInfo themeInfo)
        {
            // Changes the brushes in place in both named theme dictionaries of the first merged
            // dictionary, so every element using them shows the new color. A light system theme
            // gets SystemAccentColorDark1; otherwise the brushes get SystemAccentColorLight2.
            foreach (var dictionary in Brushes.Dictionaries)
            {
                // Get theme dictionaries
                var themeDictionary = Application.Current.Resources.MergedDictionaries.FirstOrDefault()?.ThemeDictionaries[dictionary] as ResourceDictionary;

                (themeDictionary["AccentFillColorDefaultBrush"] as SolidColorBrush).Color = themeInfo.IsSystemLightThemeEnabled ? themeInfo.SystemAccentColorDark1 : themeInfo.SystemAccentColorLight2;
                (themeDictionary["AccentFillColorSecondaryBrush"] as SolidColorBrush).Color = themeInfo.IsSystemLightThemeEnabled ? themeInfo.SystemAccentColorDark1 : themeInfo.SystemAccentColorLight2;
                (themeDictionary["AccentFillColorTertiaryBrush"] as SolidColorBrush).Color = themeInfo.IsSystemLightThemeEnabled ? themeInfo.SystemAccentColorDark1 : themeInfo.SystemAccentColorLight2;
            }
        }

        /// <summary>
        /// Reached through the PopupClosing handler attached in InitializeControl.
        /// </summary>
        private void CleanUpMemory()
        {
            CleanUpMemoryRequested?.Invoke();
        }

    }
}
