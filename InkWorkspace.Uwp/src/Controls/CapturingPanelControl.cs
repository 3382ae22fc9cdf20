/*
 * Shows a capturing panel in a popup placed against the screen's working area and taskbar, and
 * keeps the panel's theme up to date. The constructor sets Content to a new CapturingPanel and
 * records itself in Current. OnApplyTemplate then lifts the child out of the template's
 * LayoutBorder so that InitializePopup can host it in a Popup. Show, Refresh and Hide create the
 * popup on demand, and SetPosition turns a ScreenInfo into popup offsets. ActivateWindowRequested
 * is raised before the popup opens and on ActivateWindow, so window activation is left to whoever
 * subscribes.
 */
using System;
using System.Drawing;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media.Animation;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Uwp.Views;

namespace InkWorkspace.Uwp.Controls;

public class CapturingPanelControl : ContentControl
{
    /// <summary>
    /// Holds the most recently constructed instance; each constructor call overwrites it.
    /// </summary>
    public static CapturingPanelControl Current;

    public ScreenInfo ScreenInfo;

    public ThemeInfo ThemeInfo;

    /// <summary>
    /// Hide closes the popup only while this is true, and it clears the flag again after closing.
    /// </summary>
    public bool IsDismissEnabled;

    private Border _container;

    private Popup _popup;

    private UIElement _child;

    private ContentPresenter _contentPresenter;

    public CapturingPanelControl()
    {
        Current = this;

        InitializeControl();
    }

    public event Action ActivateWindowRequested;

    public bool IsPopupOpen
    {
        get
        {
            if (_popup is null)
            {
                return false;
            }

            return _popup.IsOpen;
        }
    }

    private void InitializeControl()
    {
        Content = new CapturingPanel();

        DefaultStyleKey = typeof(CapturingPanelControl);
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _container = GetTemplateChild("LayoutBorder") as Border;

        if (_container is not null)
        {
            // The template's child is detached so it can become the popup's child, because a XAML
            // element cannot have two parents at once.
            _child = _container.Child;
            _container.Child = null;
        }

        _contentPresenter = GetTemplateChild("ContentPresenter") as ContentPresenter;

        InitializePopup();
    }

    private void InitializePopup()
    {
        // Without a XamlRoot no popup is created and _popup stays null; the public methods call
        // this again whenever they find it null.
        if (XamlRoot is null)
        {
            return;
        }

        // ShouldConstrainToRootBounds set to false lets the popup draw outside the host window's
        // bounds.
        _popup = new Popup
        {
            ShouldConstrainToRootBounds = false,
            XamlRoot = XamlRoot
        };

        _popup.Child = _child;

        SetShadow();

        SetCornerRadius();
    }

    public void Show(ScreenInfo screenInfo)
    {
        if (_popup is null)
        {
            InitializePopup();
        }

        ScreenInfo = screenInfo;

        // Puts the detached child back into the popup if the popup has no child yet.
        if (_popup.Child is null)
        {
            _popup.Child = _child;
        }

        SetPosition(screenInfo);
        RefreshTheme();

        ActivateWindowRequested?.Invoke();

        _popup.IsOpen = true;

        // Relies on the child being a Border whose child is a ContentPresenter that shows the
        // CapturingPanel set as Content in InitializeControl.
        var capturingPanel = ((_child as Border).Child as ContentPresenter).Content as CapturingPanel;
        capturingPanel.StartCounting();
    }

    public void Refresh(ScreenInfo screenInfo, ThemeInfo themeInfo)
    {
        if (_popup is null)
        {
            InitializePopup();
        }

        ScreenInfo = screenInfo;

        ThemeInfo = themeInfo;

        SetPosition(screenInfo);
        SetTheme(themeInfo);
    }

    public void Hide()
    {
        if (_popup is null)
        {
            InitializePopup();
        }

        if (!_popup.IsOpen || !IsDismissEnabled)
        {
            return;
        }

        _popup.IsOpen = false;
        // Dismissal has to be turned on again before the next Hide can close the popup.
        IsDismissEnabled = false;
    }

    public void ActivateWindow()
    {
        ActivateWindowRequested?.Invoke();
    }

    public void SetShadow()
    {
        if (_contentPresenter is null)
        {
            return;
        }

        _contentPresenter.Translation = (Windows.UI.Xaml.Application.Current as App).CommonViewModel.PopupThemeShadowVector;
    }

    public void SetCornerRadius()
    {
        if (_contentPresenter is null)
        {
            return;
        }

        _contentPresenter.CornerRadius = (Windows.UI.Xaml.Application.Current as App).CommonViewModel.PopupRoundedCornersRadius;
    }

    private void SetPosition(ScreenInfo screenInfo)
    {
        if (_popup is null)
        {
            return;
        }

        var screenArea = screenInfo.WorkingArea;

        var capturingPanelAbsoluteWidthWithMargins = Consts.CapturingPanel.AbsoluteWidthWithMarginsWin10;
        var capturingPanelAbsoluteWidth = Consts.CapturingPanel.AbsoluteWidthWin10;
        var capturingPanelAbsoluteHeight = Consts.CapturingPanel.AbsoluteHeightWin10;
        if ((bool)SettingsHelper.GetValue("Windows11Style"))
        {
            capturingPanelAbsoluteWidthWithMargins = Consts.CapturingPanel.AbsoluteWidthWithMarginsWin11;
            capturingPanelAbsoluteWidth = Consts.CapturingPanel.AbsoluteWidthWin11;
            capturingPanelAbsoluteHeight = Consts.CapturingPanel.AbsoluteHeightWin11;
        }

        // With a top or bottom taskbar and a known pointer, the working area is narrowed so its
        // right edge sits at the pointer's X plus half the panel's margined width in physical
        // pixels. The panel is right-aligned to that edge, which keeps it beside the pointer.
        // Example: with width 1920, pointer X 500, margined width 400 and Dpi 1.5, maxXPos is 500
        // + 300 = 800, so the width becomes 800.
        if (screenInfo.TaskbarPlacement == Enums.TaskbarPlacement.Top || screenInfo.TaskbarPlacement == Enums.TaskbarPlacement.Bottom)
        {
            if (screenInfo.PointerPosition.HasValue)
            {
                var xPos = NormalizePointerPosition(screenArea.Width, screenInfo.PointerPosition?.X ?? 0);
                double maxXPos;
                // A negative normalized X is added to the full width, so it is counted back from
                // the area's right edge.
                if (screenInfo.PointerPosition?.X < 0)
                {
                    maxXPos = screenArea.Width + xPos + capturingPanelAbsoluteWidthWithMargins * screenInfo.Dpi / 2;
                }
                else
                {
                    maxXPos = screenArea.Width - (screenArea.Width - xPos) + capturingPanelAbsoluteWidthWithMargins * screenInfo.Dpi / 2;
                }

                if (screenArea.Width > maxXPos)
                {
                    screenArea = new Rectangle(screenArea.X, screenArea.Y, (int)maxXPos, screenArea.Height);
                }
            }
        }

        // Offsets are logical units: working-area pixels divided by Dpi, minus the panel size and
        // FlyoutMargin, which anchors the panel to the bottom or right edge. A left taskbar keeps
        // the panel at the left edge and a top taskbar keeps it at the top. In the example above,
        // 800 / 1.5 = 533.3, and subtracting the panel width and margin gives the horizontal
        // offset.
        switch (screenInfo.TaskbarPlacement)
        {
            case Enums.TaskbarPlacement.Left:
                _popup.VerticalOffset = screenArea.Height / screenInfo.Dpi - capturingPanelAbsoluteHeight - Consts.CapturingPanel.FlyoutMargin;
                _popup.HorizontalOffset = 0;
                break;
            case Enums.TaskbarPlacement.Top:
                _popup.VerticalOffset = 0;
                _popup.HorizontalOffset = screenArea.Width / screenInfo.Dpi - capturingPanelAbsoluteWidth - Consts.CapturingPanel.FlyoutMargin;
                break;
            case Enums.TaskbarPlacement.Right:
                _popup.VerticalOffset = screenArea.Height / screenInfo.Dpi - capturingPanelAbsoluteHeight - Consts.CapturingPanel.FlyoutMargin;
                _popup.HorizontalOffset = screenArea.Width / screenInfo.Dpi - capturingPanelAbsoluteWidth - Consts.CapturingPanel.FlyoutMargin;
                break;
            case Enums.TaskbarPlacement.Bottom:
                _popup.VerticalOffset = screenArea.Height / screenInfo.Dpi - capturingPanelAbsoluteHeight - Consts.CapturingPanel.FlyoutMargin;
                _popup.HorizontalOffset = screenArea.Width / screenInfo.Dpi - capturingPanelAbsoluteWidth - Consts.CapturingPanel.FlyoutMargin;
                break;
        }

        SetPopupTransition();
    }

    /// <summary>
    /// Sets the starting point of the popup's entrance animation from the app's animation vector;
    /// nothing is set if the template has no PopupThemeTransition named PopupTransition.
    /// </summary>
    private void SetPopupTransition()
    {
        if (GetTemplateChild("PopupTransition") is not PopupThemeTransition popupTheme)
        {
            return;
        }

        popupTheme.FromHorizontalOffset = (Windows.UI.Xaml.Application.Current as App).CommonViewModel.AnimationVector.X;
        popupTheme.FromVerticalOffset = (Windows.UI.Xaml.Application.Current as App).CommonViewModel.AnimationVector.Y;
    }

    /// <summary>
    /// Steps the position toward zero by whole lengths, keeping its sign, until its absolute value
    /// is at most length. Example: length 1920 and position 4000 give 2080 and then 160; position
    /// -2500 gives -580.
    /// </summary>
    private double NormalizePointerPosition(double length, double position)
    {
        double result = position;
        while (Math.Abs(result) > length)
        {
            if (position < 0)
            {
                result += length;
            }
            else
            {
                result -= length;
            }
        }

        return result;
    }

    private void SetTheme(ThemeInfo themeInfo)
    {
        if (_child is null)
        {
            return;
        }

        var capturingPanel = ((_child as Border).Child as ContentPresenter).Content as CapturingPanel;
        capturingPanel.SetTheme(ThemeInfo);
    }

    /// <summary>
    /// Reapplies the stored ThemeInfo without replacing it; Refresh instead stores a new ThemeInfo
    /// first.
    /// </summary>
    public void RefreshTheme()
    {
        if (_child is null)
        {
            return;
        }

        var capturingPanel = ((_child as Border).Child as ContentPresenter).Content as CapturingPanel;
        capturingPanel.SetTheme(ThemeInfo);
    }
}
