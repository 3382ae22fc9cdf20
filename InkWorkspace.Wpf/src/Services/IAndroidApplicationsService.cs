/*
 * Contract for a service whose setup runs through its Initialize method.
 */
namespace InkWorkspace.Wpf.Services
{
    public interface IAndroidApplicationsService
    {
        void Initialize();
    }
}
