/*
 * Contract for a service that is set up by calling Initialize.
 */
namespace InkWorkspace.Wpf.Services
{
    public interface IWindowsApplicationsService
    {
        void Initialize();
    }
}
