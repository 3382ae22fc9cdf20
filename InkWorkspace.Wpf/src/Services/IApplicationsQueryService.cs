/*
 * Asynchronously returns ApplicationInfo entries in an ObservableCollection, so bound views can
 * follow later changes.
 */
using InkWorkspace.Uwp.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace InkWorkspace.Wpf.Services
{
    public interface IApplicationsQueryService
    {
        Task<ObservableCollection<ApplicationInfo>> GetApplications();
    }
}
