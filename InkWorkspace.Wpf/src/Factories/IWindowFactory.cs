/*
 * Contract for creating the three kinds of WPF Window the app shows.
 */
using System.Windows;

namespace InkWorkspace.Wpf.Factories
{
    public interface IWindowFactory
    {
        Window CreateWindow();
        Window CreateHelperWindow();
        Window CreateColorPickerWindow();
    }
}
