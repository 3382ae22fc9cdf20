/*
 * Contract for starting a color pick and registering a callback that opens the workspace.
 */
using System;

namespace InkWorkspace.Wpf.Services
{
    public interface IColorPickerService
    {
        void RegisterOpenWorkspaceAction(Action action);
        void PickColor();
    }
}
