using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Models;
using System;
using System.Diagnostics;
using System.Linq;
using Windows.Management.Deployment;

namespace InkWorkspace.Wpf.Services
{
    /// <summary>
    /// Starts Store apps through their app list entry and desktop or Android entries through their
    /// executable; a start that fails is reported with the app's name.
    /// </summary>
    public class ExecutablesService : IExecutablesService
    {
        private readonly INotificationService _notificationService;

        public ExecutablesService(INotificationService notificationService)
        {
            _notificationService = notificationService;
        }

        public async void Open(ApplicationInfo applicationInfo)
        {
            var isStarted = false;

            try
            {
                if (!string.IsNullOrEmpty(applicationInfo.ApplicationId))
                {
                    // An empty user SID means the current user, as in ApplicationsQueryService.
                    var package = new PackageManager().FindPackageForUser(string.Empty, applicationInfo.FullName);
                    var entries = await package.GetAppListEntriesAsync();
                    var entry = entries.First(x => x.AppUserModelId == applicationInfo.ApplicationId);
                    isStarted = await entry.LaunchAsync();
                }
                else
                {
                    Process.Start(new ProcessStartInfo(applicationInfo.ExePath, applicationInfo.Arguments) { UseShellExecute = true });
                    isStarted = true;
                }
            }
            catch { }

            if (!isStarted)
            {
                _notificationService.ShowNotification(NotificationType.ApplicationCantRun, applicationInfo.DisplayName);
            }
        }

        /// <summary>
        /// Shows Windows' "Open with" dialog for the file; rundll32 takes the rest of its command
        /// line as the path, so a path with spaces needs no quotes.
        /// </summary>
        public void OpenWith(string filePath)
        {
            Process.Start("rundll32.exe", $"shell32.dll,OpenAs_RunDLL {filePath}");
        }
    }
}
