/*
 * Contract supplying a Windows StoreContext for Microsoft Store operations.
 */
using Windows.Services.Store;

namespace InkWorkspace.Wpf.Providers
{
    public interface IStoreContextProvider
    {
        StoreContext GetStoreContext();
    }
}
