/*
 * Lets the user pick an .exe file and adds it to the workspace as a classic application.
 * AddClassicApplication runs Run on a new STA thread and blocks until that thread's delegate
 * returns. Run shows a FileOpenPicker tied to the workspace window and reads the file's
 * description and thumbnail. It then hands an ApplicationInfo to the workspace view model through
 * the UI dispatcher. Workspace dismissal is switched off while the picker is open and switched
 * back on however the pick ends.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Models;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.UI.Core;
using Windows.UI.Xaml.Media.Imaging;
using WinRT;

namespace InkWorkspace.Uwp.Helpers;

public static class PickersHelper
{
    /// <summary>
    /// COM interface used to give the picker the owner window handle that its dialog is shown over.
    /// </summary>
    [ComImport]
    [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IInitializeWithWindow
    {
        void Initialize(nint hwnd);
    }

    public static void AddClassicApplication()
    {
        RunInSTAThread(() => Run());
    }

    /// <summary>
    /// Run is async void, so the thread's delegate returns at Run's first await. Join in
    /// RunInSTAThread waits only that long, and exceptions thrown after that await do not reach its
    /// catch.
    /// </summary>
    static async void Run()
    {
        var fileOpenPicker = new FileOpenPicker
        {
            SuggestedStartLocation = PickerLocationId.Desktop,
            ViewMode = PickerViewMode.List
        };
        fileOpenPicker.FileTypeFilter.Add(".exe");

        fileOpenPicker.As<IInitializeWithWindow>().Initialize(WorkspaceControl.Current.WindowHandle);

        // Keeps the panel from being dismissed while the picker dialog has focus; the branches
        // below turn it back on.
        WorkspaceControl.Current.IsDismissEnabled = false;

        Windows.Storage.StorageFile file = await fileOpenPicker.PickSingleFileAsync();
        if (file != null)
        {
            try
            {
                // When the file has a description, it is used as the display name instead of the
                // file's own display name.
                IDictionary<string, object> properties = await file.Properties.RetrievePropertiesAsync(new List<string> { "System.FileDescription" });

                var displayName = file.DisplayName;
                if (properties.ContainsKey("System.FileDescription"))
                {
                    displayName = properties["System.FileDescription"].ToString();
                }

                using StorageItemThumbnail thumbnail = await file.GetThumbnailAsync(ThumbnailMode.SingleItem, 64, ThumbnailOptions.ResizeThumbnail);

                // The BitmapImage and the view model are touched on the workspace's dispatcher,
                // because XAML objects belong to the UI thread.
                await WorkspaceControl.Current.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    var bitmapImage = new BitmapImage();
                    bitmapImage.SetSource(thumbnail);

                    var applicationInfo = new ApplicationInfo
                    {
                        ApplicationId = null,
                        DisplayName = displayName,
                        ExePath = file.Path,
                        IsCropped = true,
                        Logo = bitmapImage
                    };

                    WorkspaceControl.Current.WorkspaceViewModel.AddClassicApplication(applicationInfo);
                    WorkspaceControl.Current.IsDismissEnabled = true;
                    WorkspaceControl.Current.ActivateWindow();
                });
            }
            catch
            {
                // A program whose properties or thumbnail cannot be read is not added, and the
                // branch below turns dismissal back on.
                file = null;
            }
        }
        if (file == null)
        {
            await WorkspaceControl.Current.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                WorkspaceControl.Current.IsDismissEnabled = true;
                WorkspaceControl.Current.ActivateWindow();
            });
        }
    }

    /// <summary>
    /// Runs the delegate on a new STA thread, waits for the thread to finish, and rethrows on the
    /// caller any exception the delegate raised.
    /// </summary>
    private static void RunInSTAThread(ThreadStart threadStart)
    {
        Exception threadException = null;

        var thread = new Thread(() =>
        {
            try
            {
                threadStart();
            }
            catch (Exception ex)
            {
                // Calling the runtime's non-public InternalPreserveStackTrace keeps the worker's
                // stack trace when the exception is rethrown on the calling thread.
                typeof(Exception).GetMethod
                (
                    "InternalPreserveStackTrace",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance
                )
                    .Invoke(ex, null);

                threadException = ex;
            }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (threadException != null)
        {
            throw threadException;
        }
    }
}
