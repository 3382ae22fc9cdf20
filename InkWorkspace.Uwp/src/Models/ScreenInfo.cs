/*
 * A snapshot of screen geometry: working areas, an optional pointer position, taskbar placement
 * and DPI, kept as plain settable values with no logic.
 */
using System.Drawing;
using InkWorkspace.Uwp.Enums;

namespace InkWorkspace.Uwp.Models
{
    public class ScreenInfo
    {
        public Rectangle WorkingArea { get; set; }
        public Rectangle WorkingAreaWithCursor { get; set; }
        public Point? PointerPosition { get; set; }
        public TaskbarPlacement TaskbarPlacement { get; set; }
        public double Dpi { get; set; }
    }
}
