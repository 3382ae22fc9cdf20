/*
 * Opens the Windows share sheet for one file from a desktop window. ShareFile resolves the path to
 * a StorageFile and creates a hidden helper window whose handle is given to DataTransferManager
 * through the interop helpers. It then shows the share UI. When the sheet asks for data,
 * OnDataRequested supplies the file under the application name. Any end-of-share event closes the
 * helper window again. Only one share is tracked at a time: _helperWindow and _storageFile are
 * replaced on each call.
 */
using InkWorkspace.Wpf.Extensions;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Providers;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows;
using System.Windows.Threading;
using Windows.ApplicationModel.DataTransfer;
using Windows.ApplicationModel.Resources;
using Windows.Storage;

namespace InkWorkspace.Wpf.Services
{
    public class ShareFileService : IShareFileService
    {
        private readonly IWindowFactory _windowFactory;
        private readonly ResourceLoader _resourceLoader;
        /// <summary>
        /// Exists only to provide a window handle for the share UI; closed when a share finishes or
        /// a new one starts.
        /// </summary>
        private Window _helperWindow;
        private StorageFile _storageFile;

        public ShareFileService(IWindowFactory windowFactory, IResourceLoaderProvider resourceLoaderProvider)
        {
            _windowFactory = windowFactory;
            _resourceLoader = resourceLoaderProvider.GetResourceLoader();
        }

        public async void ShareFile(string path)
        {
            // A new share first discards the window left by a previous one.
            if (_helperWindow != null)
            {
                _helperWindow.Close();
                _helperWindow = null;
            }
            _storageFile = null;
            StorageFile file = null;
            try
            {
                file = await StorageFile.GetFileFromPathAsync(path);
            }
            catch { }
            // A missing or inaccessible path ends the call quietly with no share UI shown.
            if (file == null)
            {
                return;
            }
            _storageFile = file;

            _helperWindow = _windowFactory.CreateHelperWindow();
            // The share interop works on window handles, so a native handle is taken from the
            // helper window.
            IntPtr hwnd = _helperWindow.GetHandle();

            DataTransferManager dataTransferManager = DataTransferManagerInterop.GetForWindow(hwnd);
            // Each share gets a new window, so this handler is attached to that window's own
            // manager.
            dataTransferManager.DataRequested += OnDataRequested;

            DataTransferManagerInterop.ShowShareUIForWindow(hwnd);
        }

        private void OnDataRequested(DataTransferManager sender, DataRequestedEventArgs args)
        {
            // The deferral tells the share sheet the data is ready only after the finally block
            // completes it.
            DataRequestDeferral dataRequestDeferral = args.Request.GetDeferral();

            // All four end signals close the window; CloseWindow's null check makes sure only the
            // first one closes it.
            args.Request.Data.Destroyed += (_, __) => CloseWindow();
            args.Request.Data.OperationCompleted += (_, __) => CloseWindow();
            args.Request.Data.ShareCanceled += (_, __) => CloseWindow();
            args.Request.Data.ShareCompleted += (_, __) => CloseWindow();

            try
            {
                if (_storageFile == null)
                {
                    dataRequestDeferral.Complete();
                    return;
                }
                DataRequest request = args.Request;
                request.Data.Properties.Title = _resourceLoader.GetString("ApplicationName");

                // The file is shared as a storage item, not as text or a link.
                List<IStorageItem> storageItems = new List<IStorageItem>() { _storageFile };

                request.Data.SetStorageItems(storageItems);
            }
            finally
            {
                dataRequestDeferral.Complete();
            }
        }

        /// <summary>
        /// Posted to the application dispatcher at ContextIdle, so the window is closed on the UI
        /// thread after pending work has run, even when the share events arrive on another thread.
        /// </summary>
        private void CloseWindow()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_helperWindow == null)
                {
                    return;
                }
                _helperWindow.Close();
                _helperWindow = null;
            }), DispatcherPriority.ContextIdle);
        }
    }
}
