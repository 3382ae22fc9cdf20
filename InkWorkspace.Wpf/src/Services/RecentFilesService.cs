/*
 * Keeps a list of recently used files, built from the shortcut files in the user's Recent folder,
 * and pushes it to the workspace view model. A FileSystemWatcher on that folder calls OnChanged,
 * which reads every .lnk shortcut, resolves its target through ShellLinkHelper, and loads a
 * 64-pixel thumbnail on the window's dispatcher. The new list is sorted newest first and sent to
 * the view model only when it differs from the cached one. RemoveRecentFiles removes entries from
 * the cached list and deletes their shortcuts.
 */
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Helpers;
using InkWorkspace.Wpf.Models;
using InkWorkspace.Wpf.Providers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml.Media.Imaging;

namespace InkWorkspace.Wpf.Services
{
    public class RecentFilesService : IRecentFilesService
    {
        /// <summary>
        /// Its Dispatcher runs thumbnail loading and view-model updates on the UI thread.
        /// </summary>
        private readonly Window _window;
        private readonly WorkspaceControl _workspaceControl;
        private readonly FileSystemWatcher _fileSystemWatcher;

        private ObservableCollection<RecentFileInfo> _recentFiles;
        private bool _isUpdating;

        public RecentFilesService(Window window, IHostProvider hostProvider)
        {
            _window = window;
            // The workspace host's control is cast with "as", so this is null if the control is a
            // different type.
            _workspaceControl = hostProvider.GetWorkspaceHost().Control as WorkspaceControl;

            // Watches the same Recent folder that OnChanged enumerates, so any shortcut change
            // there triggers a rescan.
            _fileSystemWatcher = new FileSystemWatcher()
            {
                Path = Environment.GetFolderPath(Environment.SpecialFolder.Recent),
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess
            };
            _fileSystemWatcher.Changed += OnChanged;

            // Runs the first scan before events are enabled; being async void, it returns at its
            // first await, and events that arrive while it is still running are dropped by the
            // _isUpdating guard.
            OnChanged();
            _fileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Deletes each entry's shortcut (OriginalSource), not the target file, so the document
        /// itself stays on disk; a failed delete is ignored after the entry has already left the
        /// list.
        /// </summary>
        public void RemoveRecentFiles(List<RecentFileInfo> recentFiles)
        {
            foreach (RecentFileInfo recentFile in recentFiles)
            {
                _recentFiles.Remove(recentFile);
                try
                {
                    File.Delete(recentFile.OriginalSource);
                }
                catch { }
            }
        }

        /// <summary>
        /// Both parameters default to null so the constructor can call this directly without a real
        /// event.
        /// </summary>
        private async void OnChanged(object sender = null, FileSystemEventArgs e = null)
        {
            // Overlapping scans are skipped rather than queued, so a change made during a scan is
            // picked up only by a later event.
            if (_isUpdating)
            {
                return;
            }

            _isUpdating = true;

            ObservableCollection<RecentFileInfo> recentFiles = new ObservableCollection<RecentFileInfo>();

            List<TemporaryRecentFileInfo> temporaryRecentFiles = new List<TemporaryRecentFileInfo>();

            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Recent));
                // Only .lnk shortcuts are kept; the shortcut's last write time stands in for when
                // the file was last used.
                foreach (FileInfo fileInfo in dirInfo.GetFiles().Where(x => x.Exists && x.Extension == ".lnk"))
                {
                    temporaryRecentFiles.Add(new TemporaryRecentFileInfo()
                    {
                        Path = fileInfo.FullName,
                        AccessDateTime = fileInfo.LastWriteTime
                    });
                }
            }
            catch { }

            foreach (TemporaryRecentFileInfo temporaryRecentFile in temporaryRecentFiles)
            {
                try
                {
                    ShortcutInfo shortcutInfo = GetShortcutInfo(temporaryRecentFile.Path);
                    // Shortcuts whose target is empty or no longer exists are skipped, as is any
                    // entry whose thumbnail or storage lookup throws.
                    if (!string.IsNullOrEmpty(shortcutInfo.TargetPath) && File.Exists(shortcutInfo.TargetPath))
                    {
                        StorageFile file = await StorageFile.GetFileFromPathAsync(shortcutInfo.TargetPath);

                        RecentFileInfo recentFile = new RecentFileInfo()
                        {
                            Name = file.DisplayName,
                            Path = file.Path,
                            AccessDateTime = temporaryRecentFile.AccessDateTime,
                            OriginalSource = temporaryRecentFile.Path,
                            IsFolder = false
                        };

                        // The async lambda makes Invoke return a Task, and awaiting it means the
                        // icon is set before the entry is added.
                        await _window.Dispatcher.Invoke(async () =>
                        {
                            using StorageItemThumbnail thumbnail = await file.GetThumbnailAsync(ThumbnailMode.SingleItem, 64, ThumbnailOptions.ResizeThumbnail);
                            BitmapImage bitmapImage = new BitmapImage();
                            await bitmapImage.SetSourceAsync(thumbnail);
                            recentFile.Icon = bitmapImage;
                        });

                        recentFiles.Add(recentFile);
                    }
                }
                catch { }
            }

            // On the first scan the cache is null, so the list is always published once, even when
            // it is empty.
            if (_recentFiles == null || !CheckRecentItemsEquality(recentFiles))
            {
                // Newest first: a shortcut written at 10:05 is listed before one written at 09:00.
                _recentFiles = new ObservableCollection<RecentFileInfo>(recentFiles.OrderByDescending(x => x.AccessDateTime));
                _window.Dispatcher.Invoke(() => _workspaceControl.WorkspaceViewModel.UpdateRecentFiles(_recentFiles));
            }
            _isUpdating = false;
        }

        private bool CheckRecentItemsEquality(ObservableCollection<RecentFileInfo> newRecentFiles)
        {
            if (newRecentFiles.Count != _recentFiles.Count)
            {
                return false;
            }
            for (int i = 0; i < newRecentFiles.Count; i++)
            {
                if (newRecentFiles[i] != _recentFiles[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null for non-.lnk paths or when the shell-link parsing throws.
        /// </summary>
        private ShortcutInfo GetShortcutInfo(string itemName)
        {
            try
            {
                if (Path.GetExtension(itemName).ToLower() != ".lnk")
                {
                    return null;
                }
                return ShellLinkHelper.GetShortcutInfo(itemName);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Holds shortcut paths and times collected before any async work starts, so the directory
        /// enumeration is complete before targets are resolved.
        /// </summary>
        private class TemporaryRecentFileInfo
        {
            public string Path { get; set; }

            public DateTime AccessDateTime { get; set; }
        }
    }
}
