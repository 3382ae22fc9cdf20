/*
 * Runs screen recording for the workspace, reacting to its capturing-state changes. When a
 * recording starts, the user picks a window or screen. The service then sets up video and, in the
 * Pro version, optional sound and microphone processors. When recording starts, the method waits
 * until the stop step has put the video entry in a shared list. After that it merges or saves the
 * result and deletes the temporary files. The workspace actions must be registered before the
 * first recording, and the shared list is replaced for each recording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Windows.ApplicationModel.Resources;
using Windows.Graphics.Capture;
using Windows.Storage;
using Windows.Storage.Pickers;
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Wpf.Enums;
using InkWorkspace.Wpf.Extensions;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Helpers;
using InkWorkspace.Wpf.Models;
using InkWorkspace.Wpf.Processors;
using InkWorkspace.Wpf.Providers;
using WinRT;

namespace InkWorkspace.Wpf.Services
{
    /// <summary>
    /// Drives one recording at a time from the workspace's capturing state: Initializing picks a
    /// target and prepares processors, Capturing records and saves, Stoping collects the captured
    /// files. Per-recording fields are replaced on each Initializing.
    /// </summary>
    public class CapturingService : ICapturingService
    {
        private readonly IWindowFactory _windowFactory;
        private readonly INotificationService _notificationService;
        private readonly WorkspaceControl _workspaceControl;
        private readonly ResourceLoader _resourceLoader;
        /// <summary>
        /// Holds the window or screen the picker returned for the current recording, or null if the
        /// user cancelled.
        /// </summary>
        private GraphicsCaptureItem _graphicsCaptureItem;
        private MediaProcessor _mediaProcessor;
        /// <summary>
        /// StopCapturing fills this list, StartCapturing polls it for the video entry, and
        /// DeleteFiles removes each of its files.
        /// </summary>
        private List<CapturedMediaInfo> _capturedMediaInfoList;
        /// <summary>
        /// A null audio processor is skipped by Start and Stop; each one is created only when its
        /// setting is on.
        /// </summary>
        private AudioRenderProcessor _audioRenderProcessor;
        private AudioCaptureProcessor _audioCaptureProcessor;
        private VideoProcessor _videoProcessor;
        /// <summary>
        /// InitializeCapturing invokes both actions without a null check, so they must be
        /// registered before the first Initializing state.
        /// </summary>
        private Action _openWorkspaceAction;
        private Action _openCapturingPanelAction;

        public CapturingService(IWindowFactory windowFactory, INotificationService notificationService, IHostProvider hostProvider, IResourceLoaderProvider resourceLoaderProvider)
        {
            _windowFactory = windowFactory;
            _notificationService = notificationService;
            // The host's control must be a WorkspaceControl, because the subscription on the next
            // line goes through this cast.
            _workspaceControl = hostProvider.GetWorkspaceHost().Control as WorkspaceControl;
            _workspaceControl.CapturingStateChanged += OnCapturingStateChanged;
            _resourceLoader = resourceLoaderProvider.GetResourceLoader();
        }

        public void RegisterOpenWorkspaceAction(Action action)
        {
            _openWorkspaceAction = action;
        }

        public void RegisterOpenCapturingPanelAction(Action action)
        {
            _openCapturingPanelAction = action;
        }

        /// <summary>
        /// Only Stoping is awaited. The Initializing and Capturing handlers are async void and
        /// return to this switch at their first await, and any other state is ignored.
        /// </summary>
        private async void OnCapturingStateChanged(CapturingState capturingState)
        {
            switch (capturingState)
            {
                case CapturingState.Initializing:
                    InitializeCapturing();
                    break;
                case CapturingState.Capturing:
                    StartCapturing();
                    break;
                case CapturingState.Stoping:
                    await StopCapturing();
                    break;
            }
        }

        private async void InitializeCapturing()
        {
            // The picker needs an owner window handle in a desktop process, so a helper window
            // supplies one and is closed once the pick returns.
            var window = _windowFactory.CreateHelperWindow();
            var graphicsCapturePicker = new GraphicsCapturePicker();
            graphicsCapturePicker.As<IInitializeWithWindow>().Initialize(window.GetHandle());
            _graphicsCaptureItem = await graphicsCapturePicker.PickSingleItemAsync();
            window.Close();

            // A cancelled pick resets the state to None and goes back to the workspace without
            // creating any processors.
            if (_graphicsCaptureItem == null)
            {
                _workspaceControl.SetCapturingState(CapturingState.None);
                _openWorkspaceAction.Invoke();
                return;
            }

            // The capturing panel opens before the processors finish initializing.
            _openCapturingPanelAction.Invoke();

            if (Product.IsProVersion)
            {
                // Audio
                _audioRenderProcessor = null;
                _audioCaptureProcessor = null;

                // The setting value is cast straight to bool, so it must be stored as a boolean.
                if ((bool)SettingsHelper.GetValue("CapturingEnableSounds"))
                {
                    _audioRenderProcessor = new AudioRenderProcessor();
                    await _audioRenderProcessor.Initialize();
                }

                if ((bool)SettingsHelper.GetValue("CapturingEnableMicrophone"))
                {
                    _audioCaptureProcessor = new AudioCaptureProcessor();
                    await _audioCaptureProcessor.Initialize();
                }
            }

            // Video
            _videoProcessor = new VideoProcessor();
            await _videoProcessor.Initialize(_graphicsCaptureItem);

            // The media processor and list are recreated for every recording, so entries from an
            // earlier recording never mix in.
            _mediaProcessor = new MediaProcessor(_resourceLoader);

            _capturedMediaInfoList = new List<CapturedMediaInfo>();
        }

        private async void StartCapturing()
        {
            try
            {
                _audioRenderProcessor?.Start();
                _audioCaptureProcessor?.Start();

                // Start reports failure as false instead of throwing. In that case the partial
                // recording is stopped, cleaned up and reported as an error.
                var isVideoStarted = await _videoProcessor.Start();

                if (!isVideoStarted)
                {
                    // Stopping fills the list, so the files are deleted only once it is done.
                    await StopCapturing();
                    DeleteFiles();

                    _notificationService.ShowNotification(NotificationType.CapturingError);
                    return;
                }

                // StartCapturing does not stop the recording itself; it waits here until
                // StopCapturing, run on a Stoping state change, adds the video entry. The loop has
                // no timeout.
                while (!_capturedMediaInfoList.Any(x => x.CapturedMediaType == CapturedMediaType.Video))
                {
                    await Task.Delay(50);
                }

                // First cannot fail here, because the loop above ends only once a video entry
                // exists.
                var videoFile = _capturedMediaInfoList.First(x => x.CapturedMediaType == CapturedMediaType.Video).StorageFile;

                if (Product.IsProVersion)
                {
                    // The Pro merge returns null when it produces no file. In that case the raw
                    // video is offered through the save picker instead, and no saved notification
                    // is shown.
                    var file = await _mediaProcessor.SaveVideoFile(_capturedMediaInfoList);

                    if (file == null)
                    {
                        await SaveVideoFile(videoFile);
                    }

                    if (file != null)
                    {
                        _notificationService.ShowNotification(NotificationType.CapturingSaved, file.DisplayName + file.FileType);
                    }
                }
                else
                {
                    await SaveVideoFile(videoFile);
                }

                // The temporary files are deleted after saving, since the chosen file is a copy.
                DeleteFiles();
            }
            catch
            {
                // A recording already stopped through the Stoping state has its video entry and is
                // not stopped again.
                if (!_capturedMediaInfoList.Any(x => x.CapturedMediaType == CapturedMediaType.Video))
                {
                    await StopCapturing();
                }
                DeleteFiles();
                _workspaceControl.SetCapturingState(CapturingState.None);
                _notificationService.ShowNotification(NotificationType.CapturingError);
            }
        }

        /// <summary>
        /// Video is stopped first but added to the list last. Because the polling loop waits for
        /// the video entry, any audio entries are already in the list when StartCapturing goes on
        /// to merge.
        /// </summary>
        private async Task StopCapturing()
        {
            var videoInfo = await _videoProcessor.Stop();

            if (Product.IsProVersion)
            {
                if (_audioRenderProcessor != null)
                {
                    // The sound processor stops synchronously, while the microphone processor's
                    // Stop is awaited.
                    var audioInfo = _audioRenderProcessor.Stop();
                    _capturedMediaInfoList.Add(audioInfo);
                }

                if (_audioCaptureProcessor != null)
                {
                    var audioInfo = await _audioCaptureProcessor.Stop();
                    _capturedMediaInfoList.Add(audioInfo);
                }
            }

            _capturedMediaInfoList.Add(videoInfo);

            // Resetting to None here leaves the workspace idle even while StartCapturing is still
            // saving.
            _workspaceControl.SetCapturingState(CapturingState.None);
        }

        /// <summary>
        /// This is async void, so callers continue before deletion finishes. Each file's deletion
        /// error is swallowed so the remaining files are still tried.
        /// </summary>
        private async void DeleteFiles()
        {
            foreach (var info in _capturedMediaInfoList)
            {
                try
                {
                    await info.StorageFile.DeleteAsync();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Copies the temporary recording over the file the user picks; cancelling the picker skips
        /// the copy.
        /// </summary>
        private async Task SaveVideoFile(StorageFile temporaryFile)
        {
            try
            {
                var fileSavePicker = new FileSavePicker
                {
                    SuggestedStartLocation = PickerLocationId.VideosLibrary
                };

                // The suggested name is the localized prefix followed by 14 digits of local year,
                // month, day, hour, minute and second.
                fileSavePicker.SuggestedFileName = _resourceLoader.GetString("Captured_FileName_Prefix") + DateTime.Now.ToString("yyyyMMddHHmmss");
                fileSavePicker.DefaultFileExtension = ".mp4";
                fileSavePicker.FileTypeChoices.Add("MP4", new List<string> { ".mp4" });

                var window = _windowFactory.CreateHelperWindow();
                fileSavePicker.As<IInitializeWithWindow>().Initialize(window.GetHandle());
                var storageFile = await fileSavePicker.PickSaveFileAsync();
                window.Close();

                if (storageFile != null)
                {
                    await temporaryFile.CopyAndReplaceAsync(storageFile);
                }

                // The state returns to None whether the user saved or cancelled.
                _workspaceControl.SetCapturingState(CapturingState.None);
            }
            catch
            {
                // Any failure while picking or copying also resets the state, then shows a
                // cannot-save notification.
                _workspaceControl.SetCapturingState(CapturingState.None);
                _notificationService.ShowNotification(NotificationType.CantSaveFile);
            }
        }

        // Interop
        [ComImport]
        [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IInitializeWithWindow
        {
            /// <summary>
            /// Takes the owner window handle for a WinRT picker created in a desktop process; As
            /// obtains this interface from the picker object.
            /// </summary>
            void Initialize(IntPtr handle);
        }
    }
}
