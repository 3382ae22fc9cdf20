/*
 * Contract for registering callbacks that open the workspace or stop capturing, and for changing
 * which KeyboardShortcut is registered.
 */
using InkWorkspace.Uwp.Enums;
using System;

namespace InkWorkspace.Wpf.Services
{
    public interface IKeyboardService
    {
        void RegisterOpenWorkspaceAction(Action action);
        void RegisterStopCapturingAction(Action action);
        void ChangeKeyboardRegistration(KeyboardShortcut keyboardShortcut);
    }
}
