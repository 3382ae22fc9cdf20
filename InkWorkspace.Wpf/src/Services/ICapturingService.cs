/*
 * Contract that lets callers register callbacks for opening the workspace or the capturing panel.
 */
using System;

namespace InkWorkspace.Wpf.Services
{
    public interface ICapturingService
    {
        void RegisterOpenWorkspaceAction(Action action);
        void RegisterOpenCapturingPanelAction(Action action);
    }
}
