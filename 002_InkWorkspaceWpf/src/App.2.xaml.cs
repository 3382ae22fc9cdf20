using System;
using System.Windows;
using InkWorkspace.Wpf.Controllers;
using InkWorkspace.Wpf.Event;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Hosting;
using InkWorkspace.Wpf.Processes;
using InkWorkspace.Wpf.Services;
using InkWorkspace.Wpf.Services.Settings;
using InkWorkspace.Wpf.Tools;
using InkWorkspace.Wpf.Tools.EraserTools;
using InkWorkspace.Wpf.Tools.ShapeTools;
using Microsoft.Extensions.DependencyInjection;

namespace InkWorkspace.Wpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Assigned only in App_OnStartup; reading ServiceProvider before startup throws because
        /// the host is still null.
        /// </summary>
        private static AppHost _appHost;
        public static IServiceProvider ServiceProvider => _appHost.ServiceProvider;

        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            // The host must exist before any service is resolved, so it is set first on startup.
            _appHost = AppHost.Instance;

            _appHost.ServiceProvider.GetRequiredService<IMainController>().SetupView(e);
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            // Disposing the host on exit releases the services it created.
            _appHost.Dispose();
        }
    }
}
