/*
 * Lists app identities in the form package family name, "!", app id. InkWorkspaceFamilyName is
 * this app's package family, and it is a plain static field, so it can be reassigned. UnwantedApps
 * holds the two entries for this app, and FeaturedApps lists built-in Windows pen and note apps.
 */
using System.Collections.Generic;

namespace InkWorkspace.Uwp.Consts
{
    public class Apps
    {
        public static string InkWorkspaceFamilyName = "41190Torvoza.InkWorkspace_xrzatjdgvnbtg";

        public readonly static List<string> UnwantedApps = new()
        {
            "41190Torvoza.InkWorkspace_xrzatjdgvnbtg!App",     // InkWorkspace
            "41190Torvoza.InkWorkspacePro_xrzatjdgvnbtg!App",  // InkWorkspace (PRO)
        };

        public readonly static List<string> FeaturedApps = new()
        {
            "Microsoft.Whiteboard_8wekyb3d8bbwe!Whiteboard",           // Whiteboard
            "Microsoft.MicrosoftStickyNotes_8wekyb3d8bbwe!App",        // Sticky Notes
            "Microsoft.ScreenSketch_8wekyb3d8bbwe!App",                // Snip & Sketch
            "Microsoft.Office.OneNote_8wekyb3d8bbwe!microsoft.onenoteim",  // OneNote
            "Microsoft.MSPaint_8wekyb3d8bbwe!Microsoft.MSPaint",       // Paint 3D
            "Microsoft.MicrosoftJournal_8wekyb3d8bbwe!App",            // Journal
        };
    }
}
