/*
 * Gets the resource loader for the current view once at construction and returns that same loader
 * on every later call.
 */
using Windows.ApplicationModel.Resources;

namespace InkWorkspace.Wpf.Providers
{
    public class ResourceLoaderProvider : IResourceLoaderProvider
    {
        private readonly ResourceLoader _resourceLoader;

        public ResourceLoaderProvider()
        {
            _resourceLoader = ResourceLoader.GetForCurrentView();
        }

        public ResourceLoader GetResourceLoader()
        {
            return _resourceLoader;
        }
    }
}
