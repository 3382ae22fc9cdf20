using InkWorkspace.Uwp.Controls;
using InkWorkspace.Wpf.Hosts;
using InkWorkspace.Wpf.Providers;
using System.IO;
using System.Windows;
using Windows.Storage;

namespace InkWorkspace.Wpf.Services
{
    /// <summary>
    /// Opens the workspace whenever the watched file in the app's local folder is written, which a
    /// second start of the program does.
    /// </summary>
    public class LocalStorageWatcherService : ILocalStorageWatcherService
    {
        private readonly Window _window;
        private readonly IWindowService _windowService;
        private readonly WorkspaceHost _workspaceHost;
        private readonly CapturingPanelHost _capturingPanelHost;

        private FileSystemWatcher _fileSystemWatcher;

        public LocalStorageWatcherService(Window window, IWindowService windowService, IHostProvider hostProvider)
        {
            _window = window;
            _windowService = windowService;
            _workspaceHost = hostProvider.GetWorkspaceHost();
            _capturingPanelHost = hostProvider.GetCapturingPanelHost();
        }

        public void RegisterForOpenWorkspace(string fileName)
        {
            _fileSystemWatcher = new FileSystemWatcher(ApplicationData.Current.LocalFolder.Path, fileName)
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite
            };

            // One write raises several events (a safe save ends in a rename); opening an open
            // workspace changes nothing, so each of them may open it.
            _fileSystemWatcher.Created += (_, __) => OpenWorkspace();
            _fileSystemWatcher.Changed += (_, __) => OpenWorkspace();
            _fileSystemWatcher.Renamed += (_, __) => OpenWorkspace();
            _fileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// The same guards and placement as XamlHostApplication.OpenWorkspace, but it only opens.
        /// </summary>
        private void OpenWorkspace()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (_capturingPanelHost.IsPopupOpen)
                {
                    return;
                }

                if (!(_workspaceHost.Control as WorkspaceControl).IsDismissEnabled)
                {
                    _window.Activate();
                    return;
                }

                if (!_workspaceHost.IsPopupOpen)
                {
                    _windowService.SetWindowPosition(checkCursorPosition: false);
                    _workspaceHost.ShowFlyout(_windowService.GetScreenInfo());
                }
            });
        }
    }
}
