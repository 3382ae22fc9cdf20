/*
 * Contract for removing a given list of recent file entries.
 */
using InkWorkspace.Uwp.Models;
using System.Collections.Generic;

namespace InkWorkspace.Wpf.Services
{
    public interface IRecentFilesService
    {
        void RemoveRecentFiles(List<RecentFileInfo> recentFiles);
    }
}
