/*
 * Keeps the workspace's list of Windows applications in step with package installs and removals
 * for the current user. Initialize must be called to subscribe to the package catalog, and no
 * changes are reported before that. Both handlers act only on completed events and pass their
 * results to the workspace view model on the UI dispatcher.
 */
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Providers;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Windows.ApplicationModel;

namespace InkWorkspace.Wpf.Services
{
    public class WindowsApplicationsService : IWindowsApplicationsService
    {
        private readonly WorkspaceControl _workspaceControl;

        private readonly PackageCatalog _packageCatalog;

        public WindowsApplicationsService(IHostProvider hostProvider)
        {
            _workspaceControl = hostProvider.GetWorkspaceHost().Control as WorkspaceControl;
            _packageCatalog = PackageCatalog.OpenForCurrentUser();
        }

        #region Public members

        public void Initialize()
        {
            _packageCatalog.PackageInstalling += AddApplication;
            _packageCatalog.PackageUninstalling += RemoveApplication;
        }

        #endregion

        #region Private members

        private async void AddApplication(PackageCatalog sender, PackageInstallingEventArgs args)
        {
            // IsComplete is false for progress reports, so each install is handled only once.
            if (!args.IsComplete)
            {
                return;
            }

            await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                var windowsApplications = new ObservableCollection<ApplicationInfo>();
                var entries = await args.Package.GetAppListEntriesAsync();
                // One package can list several app entries, and each becomes its own
                // ApplicationInfo; entries for which the factory returns null are skipped.
                foreach (var entry in entries)
                {
                    var application = await ApplicationInfoFactory.Create(args.Package, entry);
                    if (application != null)
                    {
                        windowsApplications.Add(application);
                    }
                }

                // Nothing is passed on when no entry produced an application, and failures inside
                // the view model are swallowed.
                if (windowsApplications.Count > 0)
                {
                    try
                    {
                        _workspaceControl.WorkspaceViewModel.AddWindowsApplications(windowsApplications);
                    }
                    catch 
                    { }
                }
            });
        }

        private void RemoveApplication(PackageCatalog sender, PackageUninstallingEventArgs args)
        {
            if (!args.IsComplete)
            {
                return;
            }

            // Runs synchronously on the UI dispatcher, so the catalog's event thread waits until
            // the view model update returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only the package full name is filled in, so removal rests on that name alone.
                var windowsApplications = new ObservableCollection<ApplicationInfo>
                {
                    new ApplicationInfo
                    {
                        FullName = args.Package.Id.FullName
                    }
                };

                try
                {
                    _workspaceControl.WorkspaceViewModel.RemoveWindowsApplications(windowsApplications);
                }
                catch 
                { }
            });
        }

        #endregion
    }
}
