/*
 * Contract returning ScreenInfo and positioning the window, with an option to check the cursor
 * position.
 */
using InkWorkspace.Uwp.Models;

namespace InkWorkspace.Wpf.Services
{
    public interface IWindowService
    {
        ScreenInfo GetScreenInfo();
        void SetWindowPosition(bool checkCursorPosition = false);
    }
}
