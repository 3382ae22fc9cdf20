/*
 * Contract for sharing the file found at a given path.
 */
namespace InkWorkspace.Wpf.Services
{
    public interface IShareFileService
    {
        void ShareFile(string path);
    }
}
