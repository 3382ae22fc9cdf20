/*
 * Builds a generic host whose service container holds the WPF side's services, starts it when the
 * application starts, and stops and disposes it on exit. The resource loader provider and the host
 * window are created while services are being configured, before the host is built, and are
 * registered as singletons so every consumer shares them. Every other service registered here is
 * transient, so each resolve gives a new instance. On startup the host starts first, then App
 * Center, and only then are two singletons resolved.
 */
using System;
using System.Windows;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using InkWorkspace.Wpf.Factories;
using Microsoft.Toolkit.Win32.UI.XamlHost;
using InkWorkspace.Wpf.Providers;
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Wpf.Services;
using WindowsInput;

namespace InkWorkspace.Wpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private const string PaidAppCenterSecret = "<app-center-secret-paid>";
        private const string AppCenterSecret = "<app-center-secret>";

        public readonly IHost Host;

        public App()
        {
            Host = Microsoft.Extensions.Hosting.Host
                .CreateDefaultBuilder()
                .ConfigureServices(ConfigureServices)
                .Build();
        }

        private void ConfigureServices(HostBuilderContext context, IServiceCollection services)
        {
            var resourceProvider = new ResourceLoaderProvider();
            // The lambda hands back the instance the window factory below is built with, so the
            // container and that window share one provider.
            services.AddSingleton<IResourceLoaderProvider, ResourceLoaderProvider>(sp => resourceProvider);
            // Created during configuration rather than on first resolve; CreateWindow also shows
            // the window, so it has a handle before any service asks for it.
            var window = new WindowFactory(resourceProvider).CreateWindow();
            // Registered as an instance, so every service that takes a Window gets this same host
            // window.
            services.AddSingleton<Window>(window);
            services.AddSingleton<XamlHostApplication>();
            services.AddSingleton<IHostProvider, HostProvider>();
            services.AddSingleton<IStoreContextProvider, StoreContextProvider>();
            services.AddSingleton<IInputSimulator, InputSimulator>();

            // Transient, so each consumer gets its own factory, built by the container with the
            // shared resource loader provider.
            services.AddTransient<IWindowFactory, WindowFactory>();

            services.AddTransient<ITrayIconService, TrayIconService>();
            services.AddTransient<IWindowService, WindowService>();
            services.AddTransient<IThemeService, ThemeService>();
            services.AddTransient<IApplicationsQueryService, ApplicationsQueryService>();
            services.AddTransient<IWindowsApplicationsService, WindowsApplicationsService>();
            services.AddTransient<IAndroidApplicationsService, AndroidApplicationsService>();
            services.AddTransient<IKeyboardService, KeyboardService>();
            services.AddTransient<ICapturingService, CapturingService>();
            services.AddTransient<INotificationService, NotificationService>();
            services.AddTransient<IExecutablesService, ExecutablesService>();
            services.AddTransient<IHomeActionService, HomeActionService>();
            services.AddTransient<ILocalStorageWatcherService, LocalStorageWatcherService>();
            services.AddTransient<IShareFileService, ShareFileService>();
            services.AddTransient<IColorPickerService, ColorPickerService>();
            services.AddTransient<IRecentFilesService, RecentFilesService>();
            services.AddTransient<ICapturedFilesService, CapturedFilesService>();
            services.AddTransient<IPinnedItemsService, PinnedItemsService>();
            services.AddTransient<ITimerService, TimerService>();
            services.AddTransient<IMicrosoftStoreService, MicrosoftStoreService>();
            services.AddTransient<IRateAndReviewService, RateAndReviewService>();
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            await Host.StartAsync();

            InitializeAppCenter();

            // The result is not kept; resolving only makes the container construct the singleton
            // now rather than on first use.
            Host.Services.GetRequiredService<XamlHostApplication>();
            // Created now, so the store context is looked up before the first "Rate and review".
            Host.Services.GetRequiredService<IStoreContextProvider>();
        }

        protected override async void OnExit(ExitEventArgs e)
        {
            // The using block disposes the host once StopAsync has finished.
            using (Host)
            {
                await Host.StopAsync();
            }
        }

        private void InitializeAppCenter()
        {
            // The Pro version reports under the paid key and every other build under the other
            // one, so their analytics and crashes stay apart.
            AppCenter.Start(Product.IsProVersion ? PaidAppCenterSecret : AppCenterSecret, typeof(Analytics), typeof(Crashes));
        }
    }
}
