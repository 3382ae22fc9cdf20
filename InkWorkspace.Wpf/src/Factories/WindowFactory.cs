using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Wpf.Extensions;
using InkWorkspace.Wpf.Helpers;
using InkWorkspace.Wpf.Providers;
using Windows.ApplicationModel.Resources;

namespace InkWorkspace.Wpf.Factories
{
    /// <summary>
    /// Builds borderless, topmost windows kept out of the taskbar, titled with the application name.
    /// </summary>
    public class WindowFactory : IWindowFactory
    {
        private readonly ResourceLoader _resourceLoader;

        public WindowFactory(IResourceLoaderProvider resourceLoaderProvider)
        {
            _resourceLoader = resourceLoaderProvider.GetResourceLoader();
        }

        /// <summary>
        /// The 1 by 1 px host of the flyouts; its Grid takes the XAML hosts, and the flyouts show
        /// through their popups. It is shown here, so it has a handle before the services use it.
        /// </summary>
        public Window CreateWindow()
        {
            var window = CreateBaseWindow();
            window.Width = HostWindow.Size;
            window.Height = HostWindow.Size;
            window.Content = new Grid();
            window.Show();
            return window;
        }

        /// <summary>
        /// A 1 by 1 px window in the middle of the screen with the cursor, whose handle owns a
        /// picker, the share UI or the store dialog. It is shown so that the dialog comes to the
        /// front; the caller closes it afterwards.
        /// </summary>
        public Window CreateHelperWindow()
        {
            var window = CreateBaseWindow();
            window.Width = HostWindow.Size;
            window.Height = HostWindow.Size;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Show();
            return window;
        }

        /// <summary>
        /// A window over the working areas of all displays that catches the mouse and keyboard
        /// while a colour is picked from the screen. It is nearly transparent, since fully
        /// transparent pixels would let the clicks through; its Grid takes the colour picker host,
        /// and the caller shows it once that is in.
        /// </summary>
        public Window CreateColorPickerWindow()
        {
            var window = CreateBaseWindow();
            window.AllowsTransparency = true;
            window.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
            window.Content = new Grid();

            // The rectangle is in pixels, while WPF places windows in device-independent units.
            var rectangle = ScreenHelper.GetAllDisplaysRectangle();
            var dpi = window.Dpi();
            window.Left = rectangle.Left / dpi;
            window.Top = rectangle.Top / dpi;
            window.Width = rectangle.Width / dpi;
            window.Height = rectangle.Height / dpi;

            return window;
        }

        private Window CreateBaseWindow()
        {
            return new Window
            {
                Title = _resourceLoader.GetString("ApplicationName"),
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true
            };
        }
    }
}
