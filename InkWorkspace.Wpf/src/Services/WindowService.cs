/*
 * Keeps the window at the top-left of the current working area and records screen details for
 * other callers. SetWindowPosition reads the cursor, working area, taskbar placement and DPI,
 * moves the window and builds a ScreenInfo. The pointer position in that ScreenInfo is refreshed
 * only when the caller asks; otherwise the last remembered one is reused. Preference changes
 * forget that pointer and reposition, and DPI changes reapply the root DPI before repositioning.
 */
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Extensions;
using InkWorkspace.Wpf.Helpers;
using InkWorkspace.Wpf.Platform;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Windows;
using Point = System.Drawing.Point;

namespace InkWorkspace.Wpf.Services
{
    public class WindowService : IWindowService
    {
        private readonly Window _window;

        private ScreenInfo _screenInfo;
        private Point? _lastPointerPosition;

        private bool _isDpiChanging;

        private System.Windows.Threading.Dispatcher Dispatcher => Application.Current.Dispatcher;

        public WindowService(Window window)
        {
            _window = window;
            _window.DpiChanged += OnDpiChanged;
            SystemEvents.UserPreferenceChanged += (_, __) =>
            {
                // With the pointer forgotten, each ScreenInfo carries none until a call checks the
                // cursor.
                _lastPointerPosition = null;
                SetWindowPosition();
            };
            SetWindowPosition();
        }

        #region Public members

        public ScreenInfo GetScreenInfo()
        {
            if (_screenInfo == null)
            {
                SetWindowPosition();
            }
            return _screenInfo;
        }

        public void SetWindowPosition(bool checkCursorPosition = false)
        {
            var pointerPosition = GetPointerPosition();
            var workingArea = DesktopHelper.GetCurrentWorkingArea();
            var taskbarPlacement = DesktopHelper.GetTaskbarPlacement();
            var dpi = _window.Dpi();

            // The working area is in pixels while WPF positions use device-independent units, so
            // each edge is divided by the DPI factor: a Left of 1920 at 1.5 becomes 1280.
            _window.Top = workingArea.Top / dpi;
            _window.Left = workingArea.Left / dpi;
            _screenInfo = new ScreenInfo
            {
                WorkingArea = workingArea,
                PointerPosition = checkCursorPosition ? pointerPosition : _lastPointerPosition,
                TaskbarPlacement = taskbarPlacement,
                Dpi = dpi
            };

            // Only a cursor-checked call updates the remembered pointer, which later unchecked
            // calls reuse.
            if (checkCursorPosition)
            {
                _lastPointerPosition = pointerPosition;
            }
        }

        #endregion

        #region Private members

        private Point GetPointerPosition()
        {
            var cursorPosition = new NativeMethods.Win32Point();
            NativeMethods.GetCursorPos(ref cursorPosition);
            return new Point(cursorPosition.X, cursorPosition.Y);
        }

        private async void OnDpiChanged(object sender, DpiChangedEventArgs args)
        {
            // DPI changes raised while an earlier one is still being handled are ignored.
            if (_isDpiChanging)
            {
                return;
            }
            _isDpiChanging = true;

            await Application.Current.Dispatcher.Invoke(
                async () =>
                {
                    // The old DPI is applied and then the new one, each queued at ContextIdle so
                    // that it runs after pending layout and render work. The handler awaits both
                    // before repositioning.
                    await Dispatcher.BeginInvoke(
                        new Action(() => System.Windows.Media.VisualTreeHelper
                              .SetRootDpi(_window, args.OldDpi)),
                        System.Windows.Threading.DispatcherPriority.ContextIdle);

                    await Dispatcher.BeginInvoke(
                        new Action(() => System.Windows.Media.VisualTreeHelper
                              .SetRootDpi(_window, args.NewDpi)),
                        System.Windows.Threading.DispatcherPriority.ContextIdle);
                });

            SetWindowPosition();
            _isDpiChanging = false;
        }

        #endregion
    }
}
