/*
 * Holds a page of suggestion links. Each click handler first hides the shared
 * WorkspaceControl.Current and then hands a URI to the Windows launcher, which opens a Store
 * collection, a Settings page, the Tips app or a web page. The handlers discard the launcher's
 * success flag. On navigation, one extra suggestion is shown in the pro version.
 */
using System;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using InkWorkspace.Uwp.Controls;
using Windows.ApplicationModel;
using InkWorkspace.Uwp.Helpers;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class Suggested : Page
    {
        public Suggested()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Only ever sets Suggestion7 to visible when IsProVersion is true; otherwise its
        /// visibility is left unchanged.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (Consts.Product.IsProVersion)
                Suggestion7.Visibility = Visibility.Visible;
        }

        private async void OpenPenAppsInStore(object sender, RoutedEventArgs e)
        {
            // The workspace is hidden before the launch is awaited, so it stays hidden even if the
            // launch reports failure.
            WorkspaceControl.Current.Hide();
            _ = await Launcher.LaunchUriAsync(new Uri("ms-windows-store://collection/?collectionid=windowsinkcollection"));
        }

        private async void OpenPenAndInkSettings(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            _ = await Launcher.LaunchUriAsync(new Uri("ms-settings:pen"));
        }

        private async void OpenPersonalDictionarySettings(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            _ = await Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-speechtyping"));
        }

        private async void OpenPenTopicsInTipsApp(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();

            // On Windows 11 the tip-set URI is used. Otherwise the collection URI is used. If the
            // version check or the first launch throws, the catch launches that same collection
            // URI.
            try
            {
                if (OsVersionHelper.IsWindows11())
                {
                    _ = await Launcher.LaunchUriAsync(new Uri("ms-get-started://tipset/?id=pen"));
                }
                else
                {
                    _ = await Launcher.LaunchUriAsync(new Uri("ms-get-started://collection/?id=windows-collection&tipsetid=use-your-pen"));
                }
            }
            catch
            {
                _ = await Launcher.LaunchUriAsync(new Uri("ms-get-started://collection/?id=windows-collection&tipsetid=use-your-pen"));
            }
        }

        /// <summary>
        /// The web page opens in the default browser through the same launcher call.
        /// </summary>
        private async void OpenOfficialWebpage(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            _ = await Launcher.LaunchUriAsync(new Uri("https://www.microsoft.com/en-us/windows/digital-smart-pen"));
        }

        private async void OpenNotificationsSettings(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            _ = await Launcher.LaunchUriAsync(new Uri("ms-settings:notifications"));
        }

        /// <summary>
        /// Opens the microphone privacy page; the other settings handlers use the same pattern.
        /// </summary>
        private async void OpenMicrophoneSettings(object sender, RoutedEventArgs e)
        {
            WorkspaceControl.Current.Hide();
            _ = await Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-microphone"));
        }
    }
}
