/*
 * Code-behind for an about page that, on navigation, shows the application name from string
 * resources and a three-part package version; each of its four click handlers hides the current
 * workspace control, then opens mail, a web page, the store publisher listing or a rating prompt.
 */
using System;
using System.Threading.Tasks;
using InkWorkspace.Uwp.Controls;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Resources;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class About : Page
    {
        /// <summary>
        /// Set once in the constructor; read for both the displayed name and the mail subject.
        /// </summary>
        private readonly ResourceLoader _resourceLoader;

        public About()
        {
            InitializeComponent();
            _resourceLoader = ResourceLoader.GetForCurrentView();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            ApplicationName.Text = _resourceLoader.GetString("ApplicationName");
            var version = Package.Current.Id.Version;
            VersionText.Text = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
        }

        private async void GoToEmailSupport(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            await Launcher.LaunchUriAsync(new Uri("mailto:?to=support@inkapp.example&subject=" + _resourceLoader.GetString("ApplicationName")));
        }

        private async void GoToFeedback(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            await Launcher.LaunchUriAsync(new Uri("https://github.com/example-developer/ink-workspace"));
        }

        private async void GoToRateAndReview(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            // Unlike the other handlers, this waits 100 milliseconds after hiding before asking
            // for a rating.
            await Task.Delay(100);
            WorkspaceControl.Current.RateApp();
        }

        private async void GoToOtherApps(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            await Launcher.LaunchUriAsync(new Uri("ms-windows-store://publisher/?name=Example Publisher"));
        }
    }
}
