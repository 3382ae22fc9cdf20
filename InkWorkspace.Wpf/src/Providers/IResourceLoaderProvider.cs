/*
 * Contract supplying a WinRT ResourceLoader for looking up resource strings.
 */
using Windows.ApplicationModel.Resources;

namespace InkWorkspace.Wpf.Providers
{
    public interface IResourceLoaderProvider
    {
        ResourceLoader GetResourceLoader();
    }
}
