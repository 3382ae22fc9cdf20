using InkWorkspace.Uwp.Enums;
using InkWorkspace.Wpf.Platform;
using System;
using System.Diagnostics;
using System.IO;
using WindowsInput;
using WindowsInput.Native;

namespace InkWorkspace.Wpf.Services
{
    /// <summary>
    /// Runs the home view's system actions: through Windows' own key combination where there is
    /// one, otherwise through the system program or call. Failures are ignored.
    /// </summary>
    public class HomeActionService : IHomeActionService
    {
        private readonly IInputSimulator _inputSimulator;

        public HomeActionService(IInputSimulator inputSimulator)
        {
            _inputSimulator = inputSimulator;
        }

        public void InvokeHomeAction(HomeAction homeAction)
        {
            try
            {
                switch (homeAction)
                {
                    case HomeAction.TakeScreenshot:
                        _inputSimulator.Keyboard.ModifiedKeyStroke(new[] { VirtualKeyCode.LWIN, VirtualKeyCode.SHIFT }, VirtualKeyCode.VK_S);
                        break;
                    case HomeAction.EmojiPicker:
                        _inputSimulator.Keyboard.ModifiedKeyStroke(VirtualKeyCode.LWIN, VirtualKeyCode.OEM_PERIOD);
                        break;
                    case HomeAction.Clipboard:
                        _inputSimulator.Keyboard.ModifiedKeyStroke(VirtualKeyCode.LWIN, VirtualKeyCode.VK_V);
                        break;
                    case HomeAction.Magnifier:
                        _inputSimulator.Keyboard.ModifiedKeyStroke(VirtualKeyCode.LWIN, VirtualKeyCode.OEM_PLUS);
                        break;
                    case HomeAction.Narrator:
                        _inputSimulator.Keyboard.ModifiedKeyStroke(new[] { VirtualKeyCode.LWIN, VirtualKeyCode.CONTROL }, VirtualKeyCode.RETURN);
                        break;
                    case HomeAction.MathInputPanel:
                        // Windows 11 has no Math Input Panel; the home view hides it there.
                        var mathInputPanelPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"microsoft shared\ink\mip.exe");
                        Process.Start(new ProcessStartInfo(mathInputPanelPath) { UseShellExecute = true });
                        break;
                    case HomeAction.GameBar:
                        _inputSimulator.Keyboard.ModifiedKeyStroke(VirtualKeyCode.LWIN, VirtualKeyCode.VK_G);
                        break;
                    case HomeAction.Run:
                        _inputSimulator.Keyboard.ModifiedKeyStroke(VirtualKeyCode.LWIN, VirtualKeyCode.VK_R);
                        break;
                    case HomeAction.Lock:
                        // Win+L is taken by Windows itself and never comes from simulated input.
                        NativeMethods.LockWorkStation();
                        break;
                    case HomeAction.Shutdown:
                        Process.Start("shutdown", "/s /t 0");
                        break;
                }
            }
            catch
            { }
        }
    }
}
