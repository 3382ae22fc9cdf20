using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Wpf.Extensions;
using InkWorkspace.Wpf.Platform;
using InkWorkspace.Wpf.Providers;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace InkWorkspace.Wpf.Services
{
    /// <summary>
    /// Registers the global shortcuts on the main window: Win+Shift+W opens the workspace and
    /// Win+Shift+X stops a recording. Each is registered only while its setting is on, and the stop
    /// shortcut only while a recording is running.
    /// </summary>
    public class KeyboardService : IKeyboardService
    {
        private const int OpenWorkspaceHotKeyId = 1;
        private const int StopCapturingHotKeyId = 2;

        private readonly Window _window;
        private readonly WorkspaceControl _workspaceControl;

        private Action _openWorkspaceAction;
        private Action _stopCapturingAction;

        public KeyboardService(Window window, IHostProvider hostProvider)
        {
            _window = window;
            _workspaceControl = hostProvider.GetWorkspaceHost().Control as WorkspaceControl;
            HwndSource.FromHwnd(_window.GetHandle()).AddHook(OnWindowMessage);
        }

        #region Public members

        public void RegisterOpenWorkspaceAction(Action action)
        {
            _openWorkspaceAction = action;
            ChangeKeyboardRegistration(KeyboardShortcut.OpenDashboard);
        }

        public void RegisterStopCapturingAction(Action action)
        {
            _stopCapturingAction = action;
            ChangeKeyboardRegistration(KeyboardShortcut.StopCapturing);
        }

        /// <summary>
        /// Reads the shortcut's setting (and for the stop shortcut the capturing state) again, and
        /// registers or unregisters it to match.
        /// </summary>
        public void ChangeKeyboardRegistration(KeyboardShortcut keyboardShortcut)
        {
            var handle = _window.GetHandle();

            switch (keyboardShortcut)
            {
                case KeyboardShortcut.OpenDashboard:
                    NativeMethods.UnregisterHotKey(handle, OpenWorkspaceHotKeyId);
                    if ((bool)SettingsHelper.GetValue("OpenWorkspaceKeyboardShortcut"))
                    {
                        RegisterHotKey(handle, OpenWorkspaceHotKeyId, Key.W);
                    }
                    break;
                case KeyboardShortcut.StopCapturing:
                    NativeMethods.UnregisterHotKey(handle, StopCapturingHotKeyId);
                    if ((bool)SettingsHelper.GetValue("StopCapturingKeyboardShortcut") &&
                        _workspaceControl.CapturingState == CapturingState.Capturing)
                    {
                        RegisterHotKey(handle, StopCapturingHotKeyId, Key.X);
                    }
                    break;
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// A combination another program holds already is not registered, and the shortcut then
        /// does nothing.
        /// </summary>
        private void RegisterHotKey(IntPtr handle, int id, Key key)
        {
            NativeMethods.RegisterHotKey(
                handle,
                id,
                NativeMethods.MOD_WIN | NativeMethods.MOD_SHIFT | NativeMethods.MOD_NOREPEAT,
                (uint)KeyInterop.VirtualKeyFromKey(key));
        }

        private IntPtr OnWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != NativeMethods.WM_HOTKEY)
            {
                return IntPtr.Zero;
            }

            switch (wParam.ToInt32())
            {
                case OpenWorkspaceHotKeyId:
                    _openWorkspaceAction?.Invoke();
                    handled = true;
                    break;
                case StopCapturingHotKeyId:
                    _stopCapturingAction?.Invoke();
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        #endregion
    }
}
