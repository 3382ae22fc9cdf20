/*
 * Contract offering both a synchronous and a Task-based way to rate the app.
 */
using System.Threading.Tasks;

namespace InkWorkspace.Wpf.Services
{
    public interface IMicrosoftStoreService
    {
        void RateApp();
        Task RateAppAsync();
    }
}
