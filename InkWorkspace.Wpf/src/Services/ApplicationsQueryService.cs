/*
 * Builds the full application list for the workspace by merging packaged apps installed for the
 * user with Start menu shortcuts that launch WsaClient.exe, then sorting the result by display
 * name. The Windows side lists packages through PackageManager and reads each package's app-list
 * entries in turn, turning every entry into an ApplicationInfo through the factory. Every source
 * catches its own exceptions and returns an empty or partial list instead, so a failure in one
 * source still lets the other contribute.
 */
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Management.Deployment;

namespace InkWorkspace.Wpf.Services
{
    public class ApplicationsQueryService : IApplicationsQueryService
    {
        private readonly PackageManager _packageManager;

        public ApplicationsQueryService()
        {
            _packageManager = new PackageManager();
        }

        public async Task<ObservableCollection<ApplicationInfo>> GetApplications()
        {
            var windowsApplications = await GetWindowsApplications();
            var androidApplications = await GetAndroidApplications();

            // No duplicates are removed when the two lists are joined.
            var allApplications = windowsApplications.Concat(androidApplications);

            // OrderBy is a stable sort, so entries with equal display names keep their
            // Windows-before-Android order.
            return new ObservableCollection<ApplicationInfo>(allApplications.OrderBy(x => x.DisplayName));
        }

        private async Task<List<ApplicationInfo>> GetWindowsApplications()
        {
            try
            {
                var applications = new List<ApplicationInfo>();

                var packages = _packageManager.FindPackagesForUser(string.Empty);
                // No packages returns an empty list, not null, so the Concat in GetApplications
                // never sees null.
                if (packages == null || !packages.Any())
                {
                    return new List<ApplicationInfo>();
                }

                // Packages are read one after another, each awaiting its own entries before the
                // next starts.
                foreach (var package in packages)
                {
                    var entries = await GetEntries(package);
                    if (entries.Any())
                    {
                        foreach (var entry in entries)
                        {
                            applications.Add(entry);
                        }
                    }
                }

                return applications;
            }
            catch
            {
                // An exception here discards every entry already gathered, so all Windows
                // applications are lost at once.
                return new List<ApplicationInfo>();
            }
        }

        private async Task<ObservableCollection<ApplicationInfo>> GetEntries(Windows.ApplicationModel.Package package)
        {
            try
            {
                var applications = new ObservableCollection<ApplicationInfo>();

                var entries = await package.GetAppListEntriesAsync();
                if (entries != null && entries.Count > 0)
                {
                    foreach (var entry in entries)
                    {
                        // Entries the factory cannot turn into an ApplicationInfo come back as
                        // null and are skipped.
                        var applicationInfo = await ApplicationInfoFactory.Create(package, entry);
                        if (applicationInfo == null)
                        {
                            continue;
                        }

                        applications.Add(applicationInfo);
                    }
                }

                return applications;
            }
            catch
            {
                // A failing package contributes nothing, and the other packages are still read.
                return new ObservableCollection<ApplicationInfo>();
            }
        }

        private async Task<List<ApplicationInfo>> GetAndroidApplications()
        {
            var startMenuProgramsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs");
            var applications = new List<ApplicationInfo>();

            try
            {
                var directoryInfo = new DirectoryInfo(startMenuProgramsFolder);
                // Same rules as AndroidApplicationsService: top-level folder only, exact ".lnk"
                // extension, and the target must end with WsaClient.exe.
                var files = directoryInfo.GetFiles().Where(x => x.Exists && x.Extension == ".lnk");

                foreach (var file in files)
                {
                    var shortcutInfo = ShellLinkHelper.GetShortcutInfo(file.FullName);

                    if (string.IsNullOrEmpty(shortcutInfo.TargetPath) ||
                        string.IsNullOrEmpty(shortcutInfo.Arguments) ||
                        string.IsNullOrEmpty(shortcutInfo.IconPath) ||
                        !shortcutInfo.TargetPath.EndsWith(@"WsaClient.exe"))
                    {
                        continue;
                    }

                    var applicationInfo = await ApplicationInfoFactory.Create(file, shortcutInfo);
                    // Unlike the Windows path, the factory's result is added without a null check.
                    applications.Add(applicationInfo);
                }
            }
            catch { }

            // The return comes after the catch, so shortcuts gathered before an exception are
            // kept.
            return applications;
        }
    }
}
