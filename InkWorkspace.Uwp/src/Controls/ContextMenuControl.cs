/*
 * Hosts the ContextMenu view in a popup pinned to the corner of the working area beside the
 * taskbar. Show creates the popup on first use, positions it, raises ActivateWindowRequested and
 * then opens it. Refresh repositions the popup and switches the menu between light and dark theme.
 * When a pointer position is known, SetPosition first shrinks the working area toward the
 * pointer's position on its monitor, so the menu lands on the monitor where the pointer is.
 */
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Uwp.Views;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace InkWorkspace.Uwp.Controls
{
    public class ContextMenuControl : ContentControl
    {
        /// <summary>
        /// Each constructor call overwrites this, so it refers to the most recently created
        /// instance.
        /// </summary>
        public static ContextMenuControl Current;
        public event Action ActivateWindowRequested;
        public event Action AppClosing;
        public event Action PopupOpened;

        private Popup _popup;
        /// <summary>
        /// Created once in the constructor; it becomes the popup's child and is the element
        /// SetTheme restyles.
        /// </summary>
        private UIElement _child;

        public ContextMenuControl()
        {
            Current = this;
            this.InitializeControl();
        }

        public bool IsPopupOpen
        {
            get
            {
                if (this._popup == null)
                {
                    return false;
                }
                return this._popup.IsOpen;
            }
        }

        private void InitializeControl()
        {
            this._child = new Views.ContextMenu();
        }

        private void InitializePopup()
        {
            // The first Show creates this popup, and later Show and Hide calls reuse it.
            this._popup = new Popup
            {
                HorizontalOffset = 0,
                ShouldConstrainToRootBounds = false,
                VerticalOffset = 0,
                // https://github.com/microsoft/microsoft-ui-xaml/issues/6208
                // Without XamlRoot popup fails to initialize on secondary display in released version,
                // however it somehow works when debugging 
                XamlRoot = this.XamlRoot
            };
            this._popup.Child = this._child;
            this._popup.Opened += (_, __) => this.PopupOpened?.Invoke();
        }

        public void Show(ScreenInfo screenInfo)
        {
            if (this._popup == null)
            {
                this.InitializePopup();
            }

            this.SetPosition(screenInfo);
            // Raised before IsOpen is set, so handlers can bring the window forward before the
            // menu appears.
            ActivateWindowRequested?.Invoke();
            this._popup.IsOpen = true;
        }

        public void Refresh(ScreenInfo screenInfo, ThemeInfo themeInfo)
        {
            // Refresh never creates or opens the popup; before the first Show, SetPosition returns
            // early but SetTheme still updates the menu view.
            this.SetPosition(screenInfo);
            this.SetTheme(themeInfo);
        }

        public void Hide()
        {
            if (this._popup == null)
            {
                return;
            }
            this._popup.IsOpen = false;
        }

        /// <summary>
        /// Only raises AppClosing; the control does nothing else on close.
        /// </summary>
        internal void CloseApp()
        {
            this.AppClosing?.Invoke();
        }

        private void SetPosition(ScreenInfo screenInfo)
        {
            if (this._popup == null)
            {
                return;
            }
            var baseHeight = Consts.ContextMenu.AbsoluteHeightWithMarginsWin10;
            var baseWidth = Consts.ContextMenu.AbsoluteWidthWithMarginsWin10;

            // Windows 11 menu dimensions replace the Windows 10 defaults set just above.
            if (OsVersionHelper.IsWindows11())
            {
                baseHeight = Consts.ContextMenu.AbsoluteHeightWithMarginsWin11;
                baseWidth = Consts.ContextMenu.AbsoluteWidthWithMarginsWin11;
            }

            var workingArea = screenInfo.WorkingArea;
            var pointerPosition = screenInfo.PointerPosition;
            //https://github.com/microsoft/microsoft-ui-xaml/issues/6385
            if (pointerPosition != null)
            {
                // With a horizontal taskbar only the width is narrowed. For X 4000 on a 1920 wide
                // working area, normalizedX is 160. That gives monitorWidth = 160 + baseWidth *
                // Dpi / 2, so the menu's right edge follows the pointer's offset within its
                // monitor.
                if (screenInfo.TaskbarPlacement == TaskbarPlacement.Top ||
                    screenInfo.TaskbarPlacement == TaskbarPlacement.Bottom)
                {
                    var normalizedX = NormalizePointerPosition(workingArea.Width, screenInfo.PointerPosition?.X ?? 0);
                    double monitorWidth;

                    // A negative X is measured back from the working area's full width, e.g. X
                    // -500 with width 1920 gives 1420 plus half the scaled menu width.
                    if (screenInfo.PointerPosition?.X < 0) //secondary monitor on left
                    {
                        monitorWidth = workingArea.Width + normalizedX + (baseWidth * screenInfo.Dpi / 2);

                    }
                    else
                    {
                        // Reduces algebraically to normalizedX plus half the scaled menu width.
                        monitorWidth = workingArea.Width - (workingArea.Width - normalizedX) + (baseWidth * screenInfo.Dpi / 2);
                    }

                    // The working area is only ever narrowed here, never widened.
                    if (workingArea.Width > monitorWidth)
                    {
                        workingArea = new System.Drawing.Rectangle(workingArea.X, workingArea.Y, (int)monitorWidth, workingArea.Height);
                    }
                }

                // Same adjustment on the vertical axis for a side taskbar, using heights and Y.
                if (screenInfo.TaskbarPlacement is TaskbarPlacement.Left or TaskbarPlacement.Right)
                {
                    var normalizedY = NormalizePointerPosition(workingArea.Height, screenInfo.PointerPosition?.Y ?? 0);
                    double monitorHeight;

                    if (screenInfo.PointerPosition?.Y < 0) //secondary monitor on top
                    {
                        monitorHeight = workingArea.Height + normalizedY + (baseHeight * screenInfo.Dpi / 2);

                    }
                    else
                    {
                        monitorHeight = workingArea.Height - (workingArea.Height - normalizedY) + (baseHeight * screenInfo.Dpi / 2);
                    }

                    if (workingArea.Height > monitorHeight)
                    {
                        workingArea = new System.Drawing.Rectangle(workingArea.X, workingArea.Y, workingArea.Width, (int)monitorHeight);
                    }
                }
            }

            // Working-area sizes are divided by Dpi to get popup units, and the menu size is
            // subtracted to place its far edge at the edge of that area. Example: height 1040 at
            // Dpi 1.25 gives 832 - baseHeight. Left pins the menu to x 0 and Top pins it to y 0.
            switch (screenInfo.TaskbarPlacement)
            {
                case TaskbarPlacement.Left:
                    this._popup.VerticalOffset = workingArea.Height / screenInfo.Dpi - baseHeight;
                    this._popup.HorizontalOffset = 0;
                    break;
                case TaskbarPlacement.Top:
                    this._popup.VerticalOffset = 0;
                    this._popup.HorizontalOffset = workingArea.Width / screenInfo.Dpi - baseWidth;
                    break;
                case TaskbarPlacement.Right:
                    this._popup.VerticalOffset = workingArea.Height / screenInfo.Dpi - baseHeight;
                    this._popup.HorizontalOffset = workingArea.Width / screenInfo.Dpi - baseWidth;
                    break;
                case TaskbarPlacement.Bottom:
                    this._popup.VerticalOffset = workingArea.Height / screenInfo.Dpi - baseHeight;
                    this._popup.HorizontalOffset = workingArea.Width / screenInfo.Dpi - baseWidth;
                    break;
                default:
                    // Any other placement leaves the previous offsets unchanged.
                    break;
            }
        }

        /// <summary>
        /// Repeatedly shifts position by length until its magnitude is at most length. Example:
        /// length 1920, position 4000 gives 2080 and then 160; position -4000 gives -2080 and then
        /// -160.
        /// </summary>
        private double NormalizePointerPosition(double length, double position)
        {
            double normalizedPosition = position;
            while (Math.Abs(normalizedPosition) > length)
            {
                // The direction comes from the original position's sign, so every step moves the
                // value toward zero.
                if (position < 0)
                {
                    normalizedPosition += length;
                }
                else
                {
                    normalizedPosition -= length;
                }
            }

            return normalizedPosition;
        }

        private void SetTheme(ThemeInfo themeInfo)
        {
            if (this._child == null)
            {
                return;
            }
            (this._child as Views.ContextMenu).RequestedTheme = themeInfo.IsSystemLightThemeEnabled
                ? ElementTheme.Light
                : ElementTheme.Dark;
        }

        private void OnPopupOpened(object e, object __)
        {
            PopupOpened?.Invoke();
        }
    }
}
