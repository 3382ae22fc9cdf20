/*
 * Keeps the workspace's list of captured recordings in sync with a fixed subfolder of the Videos
 * library. The subfolder is created if absent. The constructor starts this only for the pro
 * version. Initialize resolves the folder, runs one scan, then lets a FileSystemWatcher trigger a
 * rescan on each create, change or delete. Each scan rebuilds the whole list of .mp4 files with
 * thumbnails and hands it to the view model on the window's dispatcher.
 */
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Providers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace InkWorkspace.Wpf.Services
{
    public class CapturedFilesService : ICapturedFilesService
    {
        private readonly Window _window;
        private readonly Uwp.Controls.WorkspaceControl _workspaceControl;
        /// <summary>
        /// Stays null unless Initialize resolves a folder path.
        /// </summary>
        private FileSystemWatcher _fileSystemWatcher;
        /// <summary>
        /// Set for the length of one scan so that overlapping watcher events do not start
        /// concurrent rescans.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// OnFileChanged does nothing while this is empty, so no scan runs before the folder is
        /// known.
        /// </summary>
        private string _capturedFolderPath = string.Empty;

        public CapturedFilesService(Window window, IHostProvider hostProvider)
        {
            _window = window;
            _workspaceControl = hostProvider.GetWorkspaceHost().Control as Uwp.Controls.WorkspaceControl;
            // Outside the pro version nothing is watched, so this service never fills the captured
            // list.
            if (!Product.IsProVersion)
            {
                return;
            }
            Initialize();
        }

        /// <summary>
        /// Each delete failure is swallowed, so the remaining files are still tried. The watcher's
        /// Deleted event then refreshes the list.
        /// </summary>
        public void RemoveCapturedFiles(List<CapturedFileInfo> capturedFiles)
        {
            foreach (var capturedFile in capturedFiles)
            {
                try
                {
                    File.Delete(capturedFile.Path);
                }
                catch { }
            }
        }

        /// <summary>
        /// The constructor returns before this finishes, because the folder lookup is awaited. Any
        /// failure leaves the service inactive.
        /// </summary>
        private async void Initialize()
        {
            try
            {
                _capturedFolderPath = await GetCapturedFolderPath();
                if (string.IsNullOrEmpty(_capturedFolderPath))
                {
                    return;
                }
                _fileSystemWatcher = new FileSystemWatcher
                {
                    Path = _capturedFolderPath,
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess
                };
                _fileSystemWatcher.Created += OnFileChanged;
                _fileSystemWatcher.Changed += OnFileChanged;
                _fileSystemWatcher.Deleted += OnFileChanged;
                // Scans once before events are enabled, so the list is filled even if the folder
                // never changes.
                OnFileChanged();
                _fileSystemWatcher.EnableRaisingEvents = true;
            }
            catch { }
        }

        /// <summary>
        /// The defaulted parameters let the same method serve as the first scan and as the watcher
        /// handler.
        /// </summary>
        private async void OnFileChanged(object sender = null, FileSystemEventArgs e = null)
        {
            // Events arriving mid-scan are dropped, not queued. A change made during a scan shows
            // only after a later event.
            if (_isUpdating || string.IsNullOrEmpty(_capturedFolderPath))
            {
                return;
            }
            _isUpdating = true;
            var newCapturedFiles = new ObservableCollection<CapturedFileInfo>();
            IEnumerable<string> filePaths = new List<string>();
            // If enumeration fails, the empty list still replaces the displayed one.
            try { filePaths = Directory.EnumerateFiles(_capturedFolderPath).Where(x => !string.IsNullOrEmpty(x)); }
            catch { filePaths = new List<string>(); }
            foreach (var filePath in filePaths)
            {
                try
                {
                    if (filePath == null || !File.Exists(filePath))
                    {
                        continue;
                    }
                    var file = await StorageFile.GetFileFromPathAsync(filePath);
                    // The extension comparison is exact, so other video types are skipped.
                    if (file.FileType == ".mp4")
                    {
                        var capturedFile = new CapturedFileInfo
                        {
                            Name = file.DisplayName,
                            Path = file.Path,
                            AccessDateTime = File.GetLastAccessTime(filePath)
                        };

                        async Task AddCapturedFileIconAsync()
                        {
                            using StorageItemThumbnail storageItemThumbnail = await file.GetThumbnailAsync(ThumbnailMode.SingleItem, 64, ThumbnailOptions.ResizeThumbnail);
                            var image = new BitmapImage();
                            await image.SetSourceAsync(storageItemThumbnail);
                            capturedFile.Icon = image;
                        }
                        // Awaited so the icon is set before the file joins the list.
                        await _window.Dispatcher.Invoke(async () => await AddCapturedFileIconAsync());
                        newCapturedFiles.Add(capturedFile);
                    }
                }
                catch { }
            }
            // Newest access first: files last accessed at 09:00 and 11:00 appear as 11:00, then
            // 09:00.
            _window.Dispatcher.Invoke(() => _workspaceControl.WorkspaceViewModel.UpdateCapturedFiles(
                new ObservableCollection<CapturedFileInfo>(newCapturedFiles.OrderByDescending(x => x.AccessDateTime))));
            _isUpdating = false;
        }

        private async Task<string> GetCapturedFolderPath()
        {
            try
            {
                StorageFolder videosLibrary = KnownFolders.VideosLibrary;
                StorageFolder appFolder = await videosLibrary.CreateFolderAsync("Ink Workspace Pro", CreationCollisionOption.OpenIfExists);
                return appFolder.Path;
            }
            catch
            {
                // A null result makes Initialize stop without creating a watcher.
                return null;
            }
        }
    }
}
