/*
 * Watches the app's local data folder for a list file named ContextMenuItems.txt and turns each
 * path in it into a workspace entry. Existing .exe files become classic applications, and other
 * files or folders become pinned items. The file is read, then deleted, and the resulting entries
 * are passed to the workspace view model on the window's dispatcher thread. Watching and the first
 * scan happen only in the pro version. While a scan runs, the shared _isUpdating flag turns any
 * further change events into no-ops.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Providers;
using Environment = System.Environment;
using WpfWindow = System.Windows.Window;

namespace InkWorkspace.Wpf.Services
{
    public class PinnedItemsService : IPinnedItemsService
    {
        /// <summary>
        /// Stays null when the product is not the pro version or when watcher setup throws, and
        /// then no scan ever runs.
        /// </summary>
        private FileSystemWatcher _fileSystemWatcher = null;
        /// <summary>
        /// Stays true for the whole scan, across every await, so an event that arrives mid-scan is
        /// dropped rather than queued.
        /// </summary>
        private bool _isUpdating = false;
        private readonly WpfWindow _window;
        private readonly WorkspaceControl _workspaceControl;

        public PinnedItemsService(WpfWindow window, IHostProvider hostProvider)
        {
            _window = window;
            _workspaceControl = hostProvider.GetWorkspaceHost().Control as WorkspaceControl;

            if (Product.IsProVersion == false)
            {
                return;
            }

            Initialize();
        }

        private void Initialize()
        {
            try
            {
                _fileSystemWatcher = new FileSystemWatcher
                {
                    Path = Windows.Storage.ApplicationData.Current.LocalFolder.Path,
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess
                };
                // Both events share one handler, which ignores the event details and rescans the
                // whole folder.
                _fileSystemWatcher.Changed += OnChanged;
                _fileSystemWatcher.Deleted += OnChanged;
                // Scans once before events are enabled, so a list written while the app was not
                // running is still picked up. The handler's default parameters accept null sender
                // and args.
                OnChanged();
                _fileSystemWatcher.EnableRaisingEvents = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on a watcher thread, so every view-model call below goes through Dispatcher.Invoke.
        /// </summary>
        private async void OnChanged(object sender = null, FileSystemEventArgs e = null)
        {
            if (_isUpdating)
            {
                return;
            }

            _isUpdating = true;
            var newPinnedItems = new ObservableCollection<PinnedSystemItemInfo>();
            var newClassicApplications = new ObservableCollection<ApplicationInfo>();

            // Starts as an empty list, so a failed enumeration ends the scan at the check below
            // instead of leaving the value null.
            IEnumerable<string> filePaths = new List<string>();
            try
            {
                filePaths = Directory.EnumerateFiles(Windows.Storage.ApplicationData.Current.LocalFolder.Path).Where(x => !string.IsNullOrEmpty(x));
            }
            catch
            {
            }

            if (filePaths == null || filePaths.Count() == 0)
            {
                _isUpdating = false;
                return;
            }

            // Contains matches any path that includes the name, and the first match wins.
            var contextMenuItemsFilePath = filePaths.FirstOrDefault(x => x.Contains("ContextMenuItems.txt"));
            if (string.IsNullOrEmpty(contextMenuItemsFilePath))
            {
                _isUpdating = false;
                return;
            }

            var content = await GetContentFromFile(contextMenuItemsFilePath);
            // Splits on the platform newline and drops empty lines. For example,
            // "C:\Tools\app.exe" + NewLine + "C:\Docs" gives two entries. If the read failed,
            // content is empty and no entries are added.
            var items = content.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            // The list file is deleted after reading so each entry is pinned once; the delete
            // itself raises Deleted, which the busy flag or the missing file turns into a no-op.
            // A file the writer still holds stays, and the view model skips entries it already has.
            try
            {
                File.Delete(contextMenuItemsFilePath);
            }
            catch
            {
            }
            // Cleared whenever a list file is found, even if none of its entries produce an item.
            SettingsHelper.SetValue("ShowRestartInfoInPinnedView", false);

            foreach (var item in items)
            {
                // ToLower makes the extension test case-insensitive. An .exe path that does not
                // exist falls through to CreatePinnedSystemItem, which returns null for it.
                if (item.ToLower().EndsWith(".exe") && File.Exists(item))
                {
                    var application = await CreateClassicApplication(item);
                    if (application != null)
                    {
                        newClassicApplications.Add(application);
                    }
                }
                else
                {
                    var pinnedItem = await CreatePinnedSystemItem(item);
                    if (pinnedItem != null)
                    {
                        newPinnedItems.Add(pinnedItem);
                    }
                }
            }

            if (newPinnedItems.Count > 0)
            {
                // Invoke blocks until the UI thread has added the items, so _isUpdating stays true
                // until the view model has them.
                _window.Dispatcher.Invoke(() =>
                {
                    _workspaceControl.WorkspaceViewModel.AddPinnedItems(newPinnedItems);
                });
            }

            if (newClassicApplications.Count > 0)
            {
                _window.Dispatcher.Invoke(() =>
                {
                    foreach (var application in newClassicApplications)
                    {
                        _workspaceControl.WorkspaceViewModel.AddClassicApplication(application);
                    }
                });
            }

            _isUpdating = false;
        }

        /// <summary>
        /// An IOException while the file exists (e.g. the writer still holds it open) retries every
        /// 100 ms with no limit; any other failure, such as a deleted file, gives up and returns an
        /// empty string.
        /// </summary>
        private async Task<string> GetContentFromFile(string contextMenuItemsFilePath)
        {
            // Remains empty when reading fails for any reason other than a locked file that still
            // exists.
            var content = string.Empty;

            var finished = false;
            while (!finished)
            {
                try
                {
                    content = File.ReadAllText(contextMenuItemsFilePath);
                    finished = true;
                }
                catch (IOException) when (File.Exists(contextMenuItemsFilePath))
                {
                    await Task.Delay(100);
                }
                catch
                {
                    finished = true;
                }
            }

            return content;
        }

        /// <summary>
        /// Returns null when the path is neither an existing directory nor an existing file, or
        /// when the storage API throws. The name comes from the storage item's DisplayName.
        /// </summary>
        private async Task<PinnedSystemItemInfo> CreatePinnedSystemItem(string path)
        {
            try
            {
                var isItem = false;
                var isFolder = false;
                var name = string.Empty;

                if (Directory.Exists(path))
                {
                    isItem = true;
                    isFolder = true;

                    var folder = await Windows.Storage.StorageFolder.GetFolderFromPathAsync(path);
                    name = folder.DisplayName;
                }
                else if (File.Exists(path))
                {
                    isItem = true;

                    var file = await Windows.Storage.StorageFile.GetFileFromPathAsync(path);
                    name = file.DisplayName;
                }

                return isItem ? new PinnedSystemItemInfo { Path = path, IsFolder = isFolder, Name = name } : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null on any failure. The display name prefers the executable's
        /// System.FileDescription property and falls back to the file's DisplayName.
        /// </summary>
        private async Task<ApplicationInfo> CreateClassicApplication(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    BitmapImage bitmapImage = null;
                    
                    var file = await Windows.Storage.StorageFile.GetFileFromPathAsync(path);
                    var properties = await file.Properties.RetrievePropertiesAsync(new List<string> { "System.FileDescription" });
                    var name = file.DisplayName;
                    if (properties.ContainsKey("System.FileDescription"))
                    {
                        name = properties["System.FileDescription"].ToString();
                    }
                    
                    // The thumbnail is requested at size 64. Invoke completes before the method
                    // returns, so the using-disposed stream is still open when SetSource runs on
                    // the UI thread.
                    using var thumbnail = await file.GetThumbnailAsync(ThumbnailMode.SingleItem, 64, ThumbnailOptions.ResizeThumbnail);
                    _window.Dispatcher.Invoke(() =>
                    {
                        bitmapImage = new BitmapImage();
                        bitmapImage.SetSource(thumbnail);
                    });

                    return new ApplicationInfo
                    {
                        ApplicationId = null,
                        DisplayName = name,
                        ExePath = file.Path,
                        IsCropped = true,
                        Logo = bitmapImage
                    };
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
