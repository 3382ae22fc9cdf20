/*
 * Contract that registers a file name in connection with opening the workspace.
 */
namespace InkWorkspace.Wpf.Services
{
    public interface ILocalStorageWatcherService
    {
        void RegisterForOpenWorkspace(string fileName);
    }
}
