using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Extensions;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Helpers;
using InkWorkspace.Wpf.Hosts;
using InkWorkspace.Wpf.Platform;
using InkWorkspace.Wpf.Providers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Drawing.Point;

namespace InkWorkspace.Wpf.Services
{
    /// <summary>
    /// Picks a colour from the screen: a window over all displays follows the pointer with a
    /// preview of the pixel under it. A click keeps that colour for the colour picker view and
    /// returns to it; Escape closes the window and keeps nothing.
    /// </summary>
    public class ColorPickerService : IColorPickerService
    {
        /// <summary>
        /// ColorPickerControl offsets its preview from the host's origin by the distance it should
        /// have from the pointer less 128 epx, so the host's origin is kept 128 right of and below
        /// the pointer.
        /// </summary>
        private const int PreviewOffset = 128;

        /// <summary>
        /// Place of the colour picker in the Pro edition's menu (Home, Apps, Pinned, Color picker).
        /// </summary>
        private const int ColorPickerViewIndex = 3;

        private readonly IWindowFactory _windowFactory;
        private readonly WorkspaceControl _workspaceControl;

        private Action _openWorkspaceAction;
        private Window _window;
        private ColorPickerHost _colorPickerHost;
        private Windows.UI.Color _color;

        public ColorPickerService(IWindowFactory windowFactory, IHostProvider hostProvider)
        {
            _windowFactory = windowFactory;
            _workspaceControl = hostProvider.GetWorkspaceHost().Control as WorkspaceControl;
        }

        #region Public members

        public void RegisterOpenWorkspaceAction(Action action)
        {
            _openWorkspaceAction = action;
        }

        public void PickColor()
        {
            _window = _windowFactory.CreateColorPickerWindow();
            _colorPickerHost = new ColorPickerHost();
            _colorPickerHost.Host.HorizontalAlignment = HorizontalAlignment.Left;
            _colorPickerHost.Host.VerticalAlignment = VerticalAlignment.Top;
            (_window.Content as Grid).Children.Add(_colorPickerHost.Host);

            _window.MouseMove += (_, __) => RefreshColor();
            _window.MouseLeftButtonDown += (_, __) => KeepColor();
            _window.KeyDown += (_, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    _window.Close();
                }
            };

            _window.Show();
            _window.Activate();
            // With the mouse captured the window hears every move and click, also over the preview.
            _window.CaptureMouse();
            RefreshColor();
        }

        #endregion

        #region Private members

        /// <summary>
        /// Reads the pixel under the pointer and hands it to the preview as the theme's accent
        /// colour, which is where ColorPickerControl.Refresh takes the shown colour from.
        /// </summary>
        private void RefreshColor()
        {
            var cursorPosition = new NativeMethods.Win32Point();
            NativeMethods.GetCursorPos(ref cursorPosition);
            var pointerPosition = new Point(cursorPosition.X, cursorPosition.Y);

            _color = GetPixelColor(pointerPosition);

            var hostPosition = _window.PointFromScreen(new System.Windows.Point(pointerPosition.X, pointerPosition.Y));
            _colorPickerHost.Host.Margin = new Thickness(hostPosition.X + PreviewOffset, hostPosition.Y + PreviewOffset, 0, 0);

            var screenInfo = new ScreenInfo
            {
                WorkingArea = DesktopHelper.GetCurrentWorkingArea(),
                PointerPosition = pointerPosition,
                Dpi = _window.Dpi()
            };
            _colorPickerHost.RefreshFlyout(screenInfo, new ThemeInfo { SystemAccentColor = _color });
        }

        /// <summary>
        /// Stores the colour as the PickedColor setting, in the hex form the colour picker view
        /// reads, and opens the workspace on that view.
        /// </summary>
        private void KeepColor()
        {
            SettingsHelper.SetValue("PickedColor", ColorHelper.ToHex(_color));
            _window.Close();

            _openWorkspaceAction?.Invoke();
            _workspaceControl.NavigateToView(ColorPickerViewIndex);
        }

        private static Windows.UI.Color GetPixelColor(Point position)
        {
            var screenDc = NativeMethods.GetDC(IntPtr.Zero);
            var pixel = NativeMethods.GetPixel(screenDc, position.X, position.Y);
            NativeMethods.ReleaseDC(IntPtr.Zero, screenDc);

            // COLORREF holds red in its lowest byte: 0x00BBGGRR.
            return Windows.UI.Color.FromArgb(255, (byte)pixel, (byte)(pixel >> 8), (byte)(pixel >> 16));
        }

        #endregion
    }
}
