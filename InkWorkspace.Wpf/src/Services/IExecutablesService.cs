/*
 * Contract for opening an ApplicationInfo entry or opening a file path.
 */
using InkWorkspace.Uwp.Models;

namespace InkWorkspace.Wpf.Services
{
    public interface IExecutablesService
    {
        void Open(ApplicationInfo applicationInfo);
        void OpenWith(string filePath);
    }
}
