/*
 * Tray icon contract with a Windows Forms mouse click event, a settable loaded flag, and hiding.
 */
using System;

namespace InkWorkspace.Wpf.Services
{
    public interface ITrayIconService
    {
        event EventHandler<System.Windows.Forms.MouseEventArgs> IconClicked;
        bool IsApplicationLoaded { get; set; }
        void HideIcon();
    }
}
