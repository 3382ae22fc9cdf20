/*
 * Joins the WPF window to three hosted XAML controls (workspace, context menu and capturing panel)
 * and to the app's services. The constructor stores its dependencies, then runs InitializeWindow
 * and InitializeApplication. InitializeApplication adds the hosts to the window's Grid and routes
 * control events to service calls. It loads all applications before starting the two application
 * watchers, then registers callbacks that let services open the workspace or the capturing panel.
 * _isInitialized gates RefreshFlyouts and HideFlyouts, so window events raised before wiring is
 * done do nothing. Several handlers fetch services from the app's container when the event fires
 * instead of taking them through the constructor.
 */
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Enums;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Extensions;
using InkWorkspace.Wpf.Hosts;
using InkWorkspace.Wpf.Platform;
using InkWorkspace.Wpf.Providers;
using InkWorkspace.Wpf.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace InkWorkspace.Wpf
{
    public class XamlHostApplication
    {
        private Window _window;

        private WorkspaceHost _workspaceHost;
        private ContextMenuHost _contextMenuHost;
        private CapturingPanelHost _capturingPanelHost;
        
        private readonly ITrayIconService _trayIconService;
        private readonly IWindowService _windowService;
        private readonly IThemeService _themeService;
        private readonly IWindowsApplicationsService _windowsApplicationsService;
        private readonly IAndroidApplicationsService _androidApplicationsService;
        private readonly ICapturingService _capturingService;
        private readonly ICapturedFilesService _capturedFilesService;
        private readonly IPinnedItemsService _pinnedItemsService;
        private readonly IRecentFilesService _recentFilesService;
        private readonly IKeyboardService _keyboardService;
        private readonly ITimerService _timerService;
        private readonly ILocalStorageWatcherService _localStorageWatcherService;
        private readonly IRateAndReviewService _rateAndReviewService;

        /// <summary>
        /// Set partway through InitializeApplication, before its first await, so flyout refreshes
        /// and hides work while applications are still loading.
        /// </summary>
        private bool _isInitialized = false;

        public XamlHostApplication(
            Window window,
            IHostProvider hostProvider,
            ITrayIconService trayIconService,
            IWindowService windowService,
            IThemeService themeService,
            IWindowsApplicationsService windowsApplicationsService,
            IAndroidApplicationsService androidApplicationsService,
            ICapturingService capturingService,
            ICapturedFilesService capturedFilesService,
            IPinnedItemsService pinnedItemsService,
            IRecentFilesService recentFilesService,
            IKeyboardService keyboardService,
            ITimerService timerService,
            ILocalStorageWatcherService localStorageWatcherService,
            IRateAndReviewService rateAndReviewService)
        {
            _window = window;    

            _workspaceHost = hostProvider.GetWorkspaceHost();
            _contextMenuHost = hostProvider.GetContextMenuHost();
            _capturingPanelHost = hostProvider.GetCapturingPanelHost();

            _trayIconService = trayIconService;
            _windowService = windowService;
            _themeService = themeService;
            _windowsApplicationsService = windowsApplicationsService;
            _androidApplicationsService = androidApplicationsService;
            _capturingService = capturingService;
            _capturedFilesService = capturedFilesService;
            _pinnedItemsService = pinnedItemsService;
            _recentFilesService = recentFilesService;
            _keyboardService = keyboardService;
            _timerService = timerService;
            _localStorageWatcherService = localStorageWatcherService;
            _rateAndReviewService = rateAndReviewService;

            // Window events are subscribed first, and their handlers return early until
            // _isInitialized is set.
            InitializeWindow();
            // InitializeApplication is async void, so the constructor returns once the first await
            // is reached, before the application list is loaded.
            InitializeApplication();
        }

        private void InitializeWindow()
        {
            // Moving the window recomputes screen and theme info for every flyout.
            _window.LocationChanged += (_, __) =>
            {
                RefreshFlyouts();
            };

            // Losing focus hides all three flyouts.
            _window.Deactivated += HideFlyouts;
            _window.Closing += (_, __) =>
            {
                _trayIconService.HideIcon();
            };
        }

        private async void InitializeApplication()
        {
            // The window's Content must be a Grid, otherwise this cast yields null and the Add
            // calls throw; children added later draw above earlier ones.
            var windowControl = _window.Content as Grid;
            windowControl.Children.Add(_workspaceHost.Host);
            windowControl.Children.Add(_contextMenuHost.Host);
            windowControl.Children.Add(_capturingPanelHost.Host);

            (_workspaceHost.Control as WorkspaceControl).WindowHandle = _window.GetHandle();
            (_workspaceHost.Control as WorkspaceControl).ActivateWindowRequested += () => _window.Activate();
            (_contextMenuHost.Control as ContextMenuControl).ActivateWindowRequested += () => _window.Activate();
            (_contextMenuHost.Control as ContextMenuControl).AppClosing += () =>
            {
                // Closing the window hides the tray icon; Shutdown then ends the program even if
                // another window is still open.
                _window.Close();
                Application.Current.Shutdown();
            };
            (_capturingPanelHost.Control as CapturingPanelControl).ActivateWindowRequested += () => _window.Activate();
            (_workspaceHost.Control as WorkspaceControl).ChangeKeyboardRegistrationRequested += _keyboardService.ChangeKeyboardRegistration;

            // Set here so the theme callback registered next, and any window move, can refresh
            // flyouts straight away.
            _isInitialized = true;

            _themeService.RegisterUpdateThemeAction(RefreshFlyouts);

            // Invoke with an async lambda returns that lambda's Task, and awaiting it holds the
            // rest of the setup until applications are loaded and both watchers have started.
            await _window.Dispatcher.Invoke(async () =>
            {
                // Resolved here rather than injected, so the query service is created only when
                // the initial load runs.
                var applicationsQueryService = (Application.Current as App).Host.Services.GetRequiredService<IApplicationsQueryService>();
                var viewModel = (_workspaceHost.Control as WorkspaceControl).WorkspaceViewModel;
                var applications = await applicationsQueryService.GetApplications();
                viewModel.InitializeAllApplications(applications);

                _windowsApplicationsService.Initialize();
                // Watchers start only after the initial list is in the view model, so their
                // refreshes cannot come before it.
                _androidApplicationsService.Initialize();
            });

            (_workspaceHost.Control as WorkspaceControl).StartApplicationRequested += (ApplicationInfo applicationInfo) =>
            {
                (Application.Current as App).Host.Services.GetRequiredService<IExecutablesService>().Open(applicationInfo);
            };

            (_workspaceHost.Control as WorkspaceControl).HomeActionRequested += (HomeAction homeAction) =>
            {
                (Application.Current as App).Host.Services.GetRequiredService<IHomeActionService>().InvokeHomeAction(homeAction);
            };

            (_workspaceHost.Control as WorkspaceControl).OpenWithRequested += (string filePath) =>
            {
                (Application.Current as App).Host.Services.GetRequiredService<IExecutablesService>().OpenWith(filePath);
            };

            (_workspaceHost.Control as WorkspaceControl).ShareFileRequested += (string filePath) =>
            {
                (Application.Current as App).Host.Services.GetRequiredService<IShareFileService>().ShareFile(filePath);
            };

            (_workspaceHost.Control as WorkspaceControl).RestartDeviceRequested += () =>
            {
                // Restarts Windows at once with shutdown's /r, forces running apps to close with
                // /f, and sets no delay with /t 0.
                Process.Start("shutdown", "/r /f /t 0");
            };

            (_workspaceHost.Control as WorkspaceControl).PickColorRequested += () =>
            {
                var colorPickerService = (Application.Current as App).Host.Services.GetRequiredService<IColorPickerService>();
                // Registered on each request, so the picker has a way to reopen the workspace
                // before PickColor runs.
                colorPickerService.RegisterOpenWorkspaceAction(() => OpenWorkspace());
                colorPickerService.PickColor();
            };

            (_workspaceHost.Control as WorkspaceControl).RemoveRecentItemsRequested += (System.Collections.Generic.List<RecentFileInfo> fileList) =>
            {
                _recentFilesService.RemoveRecentFiles(fileList);
            };

            // In the non-Pro build these two events get no handler, so the requests do nothing.
            if (Product.IsProVersion)
            {
                (_workspaceHost.Control as WorkspaceControl).RemoveCapturedFilesRequested += (System.Collections.Generic.List<CapturedFileInfo> capturedFiles) =>
                {
                    _capturedFilesService.RemoveCapturedFiles(capturedFiles);
                };

                (_workspaceHost.Control as WorkspaceControl).UpdateTimerStateRequested += _timerService.UpdateTimerState;
            }

            (_workspaceHost.Control as WorkspaceControl).CleanUpMemoryRequested += CleanUpMemory;

            // Services get callbacks instead of host references, and each callback hops to the UI
            // dispatcher itself.
            _capturingService.RegisterOpenWorkspaceAction(OpenWorkspace);
            _capturingService.RegisterOpenCapturingPanelAction(OpenCapturingPanel);
            _localStorageWatcherService.RegisterForOpenWorkspace("OpenWorkspace.json");
            _keyboardService.RegisterOpenWorkspaceAction(() => OpenWorkspace());
            _keyboardService.RegisterStopCapturingAction(() => StopCapturing());

            // The tray click handler is attached only after the rest of the wiring is done.
            _trayIconService.IsApplicationLoaded = true;
            _trayIconService.IconClicked += OpenFlyout;

            InvokeFirstRunExperience();

            _rateAndReviewService.Initialize();

            (_workspaceHost.Control as WorkspaceControl).RateAppRequested += () =>
            {
                (Application.Current as App).Host.Services.GetRequiredService<IMicrosoftStoreService>().RateApp();
            };
        }

        private void InvokeFirstRunExperience()
        {
            // The stored setting must unbox to bool, or this cast throws.
            if ((bool)SettingsHelper.GetValue("ShowFirstRunExperience"))
            {
                (Application.Current as App)
                .Host
                .Services
                .GetRequiredService<INotificationService>()
                .ShowNotification(NotificationType.FirstRunExperience, null);

                // Clearing the flag means the first-run notification appears only once.
                SettingsHelper.SetValue("ShowFirstRunExperience", false);
            }
        }

        /// <summary>
        /// Tray clicks are run on the UI dispatcher because they can arrive from outside the WPF
        /// event flow.
        /// </summary>
        private void OpenFlyout(object sender, MouseEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // While the capturing panel popup is open, tray clicks are ignored.
                if (_capturingPanelHost.IsPopupOpen)
                {
                    return;
                }

                // When dismissal is disabled, the window is just brought forward and no flyout is
                // moved or shown.
                if (!(_workspaceHost.Control as WorkspaceControl).IsDismissEnabled)
                {
                    _window.Activate();
                    return;
                }

                _windowService.SetWindowPosition(checkCursorPosition: true);

                // A left click opens the workspace and a right click opens the context menu; any
                // other button maps to null and does nothing.
                var host = e.Button switch
                {
                    MouseButtons.Left => _workspaceHost,
                    MouseButtons.Right => _contextMenuHost as IXamlHost,
                    _ => null
                };

                if (host == null)
                {
                    return;
                }

                host.ShowFlyout(_windowService.GetScreenInfo());
            });
        }

        /// <summary>
        /// Toggles the workspace: it shows it at a position chosen without the cursor check, or
        /// hides it if it is already open.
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
                    return;
                }

                _workspaceHost.HideFlyout();
            });
        }

        /// <summary>
        /// Unlike the other open paths, this one has no popup or dismiss checks, so it always
        /// positions and shows the panel.
        /// </summary>
        private void OpenCapturingPanel()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _windowService.SetWindowPosition(checkCursorPosition: false);
                _capturingPanelHost.ShowFlyout(_windowService.GetScreenInfo());
            });
        }

        /// <summary>
        /// Screen and theme info are read once and applied to all three hosts.
        /// </summary>
        private void RefreshFlyouts()
        {
            if (!_isInitialized)
            {
                return;
            }

            var screenInfo = _windowService.GetScreenInfo();
            var themeInfo = _themeService.GetThemeInfo();

            _workspaceHost.RefreshFlyout(screenInfo, themeInfo);
            _contextMenuHost.RefreshFlyout(screenInfo, themeInfo);
            _capturingPanelHost.RefreshFlyout(screenInfo, themeInfo);
        }

        /// <summary>
        /// Subscribed to Deactivated, so clicking outside the window hides every flyout.
        /// </summary>
        private void HideFlyouts(object sender, EventArgs e)
        {
            if (!_isInitialized)
            {
                return;
            }

            _workspaceHost.HideFlyout();
            _contextMenuHost.HideFlyout();
            _capturingPanelHost.HideFlyout();
        }

        /// <summary>
        /// Only the workspace control's state is set; any capture work reacts to that state
        /// elsewhere.
        /// </summary>
        private void StopCapturing()
        {
            (_workspaceHost.Control as WorkspaceControl).SetCapturingState(CapturingState.Stoping);
        }

        /// <summary>
        /// After a 500 ms delay on a pool thread, SetProcessWorkingSetSize with -1 for both limits
        /// asks Windows to trim this process's working set; failures are swallowed.
        /// </summary>
        private async void CleanUpMemory()
        {
            try
            {
                await Task.Run(async () =>
                {
                    await Task.Delay(500);
                    NativeMethods.SetProcessWorkingSetSize(NativeMethods.GetCurrentProcess(), -1, -1);
                });
            }
            catch { }
        }
    }
}
