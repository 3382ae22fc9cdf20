/*
 * Contract for a service whose setup runs through a single Initialize method.
 */
namespace InkWorkspace.Wpf.Services
{
    public interface IRateAndReviewService
    {
        void Initialize();
    }
}
