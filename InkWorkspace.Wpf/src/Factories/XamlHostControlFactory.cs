using Microsoft.Toolkit.Wpf.UI.XamlHost;
using Windows.UI.Xaml;

namespace InkWorkspace.Wpf.Factories
{
    public class XamlHostControlFactory
    {
        /// <summary>
        /// Returns a new WindowsXamlHost that shows the given UWP control.
        /// </summary>
        public static WindowsXamlHost Create(UIElement control)
        {
            return new WindowsXamlHost
            {
                Child = control
            };
        }
    }
}
