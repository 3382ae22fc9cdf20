/*
 * File names of the JSON documents that hold classic and pinned applications, recent colors and
 * pinned items.
 */
namespace InkWorkspace.Uwp.Consts
{
    public class Files
    {
        public const string ClassicApplications = "ClassicApplications.json";
        public const string PinnedApplications = "PinnedApplications.json";
        public const string RecentColors = "RecentColors.json";
        public const string PinnedItems = "PinnedItems.json";
    }
}
