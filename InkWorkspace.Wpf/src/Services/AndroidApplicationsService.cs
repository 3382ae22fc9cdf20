/*
 * Watches a package's LocalState folder and, when a file or folder there is created, deleted or
 * renamed, rescans the Start menu Programs folder for shortcuts that launch WsaClient.exe and
 * hands the list to the workspace view model. The constructor builds the watcher only when that
 * folder exists. Initialize must be called afterwards to start raising events, and does nothing
 * when no watcher was built. Each change waits two seconds, then skips the scan if one is already
 * running, so events that land during a scan are dropped rather than queued.
 */
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Helpers;
using InkWorkspace.Wpf.Providers;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace InkWorkspace.Wpf.Services
{
    public class AndroidApplicationsService : IAndroidApplicationsService
    {
        private readonly Window _window;
        private readonly WorkspaceControl _workspaceControl;

        /// <summary>
        /// Stays null when the watched folder is missing; Initialize checks for this before
        /// enabling events.
        /// </summary>
        private readonly FileSystemWatcher _fileSystemWatcher;
        private readonly Random _random;

        /// <summary>
        /// True while a scan runs; it is reset after both successful and failed scans.
        /// </summary>
        private bool _isUpdating = false;

        public AndroidApplicationsService(
            Window window,
            IHostProvider hostProvider)
        {
            _window = window;
            _workspaceControl = hostProvider.GetWorkspaceHost().Control as WorkspaceControl;

            var location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Packages\MicrosoftCorporationII.WindowsSubsystemForAndroid_8wekyb3d8bbwe\LocalState");
            if (!Directory.Exists(location))
            {
                return;
            }

            // Only Created, Deleted and Renamed are subscribed below, so a size or write change on
            // its own raises no handled event.
            _fileSystemWatcher = new FileSystemWatcher
            {
                Path = location,
                NotifyFilter = NotifyFilters.FileName |
                               NotifyFilters.DirectoryName |
                               NotifyFilters.Size |
                               NotifyFilters.LastWrite |
                               NotifyFilters.LastAccess
            };

            _fileSystemWatcher.Created += OnChanged;
            _fileSystemWatcher.Deleted += OnChanged;
            _fileSystemWatcher.Renamed += OnChanged;

            _random = new Random();
        }

        public void Initialize()
        {
            if (_fileSystemWatcher == null)
            {
                return;
            }

            _fileSystemWatcher.EnableRaisingEvents = true;
        }

        private async void OnChanged(object sender, FileSystemEventArgs e)
        {
            lock (_random)
            {
                _ = _random.Next();
            }

            // The wait lets the several file events from a single change arrive before any scan
            // starts.
            await Task.Delay(2000);

            if (_isUpdating)
            {
                return;
            }

            _isUpdating = true;

            var startMenuProgramsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs");
            var applications = new System.Collections.Generic.List<ApplicationInfo>();

            try
            {
                var directoryInfo = new DirectoryInfo(startMenuProgramsFolder);
                // Only the top level of Programs is read, and the extension must match ".lnk"
                // exactly, so shortcuts in subfolders are not found.
                var files = directoryInfo.GetFiles().Where(x => x.Exists && x.Extension == ".lnk");

                foreach (var file in files)
                {
                    var shortcutInfo = ShellLinkHelper.GetShortcutInfo(file.FullName);

                    // A shortcut counts only if it has a target, arguments and an icon, and its
                    // target ends with WsaClient.exe.
                    if (string.IsNullOrEmpty(shortcutInfo.TargetPath) ||
                        string.IsNullOrEmpty(shortcutInfo.Arguments) ||
                        string.IsNullOrEmpty(shortcutInfo.IconPath) ||
                        !shortcutInfo.TargetPath.EndsWith(@"WsaClient.exe"))
                    {
                        continue;
                    }

                    var applicationInfo = await ApplicationInfoFactory.Create(file, shortcutInfo);
                    applications.Add(applicationInfo);
                }

                // The view model is updated on the window's UI thread, and the scan waits until
                // RefreshAndroidApplications finishes before clearing the flag.
                await _window.Dispatcher.InvokeAsync(async () =>
                {
                    await _workspaceControl.WorkspaceViewModel.RefreshAndroidApplications(new ObservableCollection<ApplicationInfo>(applications));
                });
            }
            catch { }

            // The empty catch swallows errors, so the flag is cleared and the view model simply
            // keeps its previous list.
            _isUpdating = false;
        }
    }
}
