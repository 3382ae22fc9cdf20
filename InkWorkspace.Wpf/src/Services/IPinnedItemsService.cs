namespace InkWorkspace.Wpf.Services
{
    /// <summary>
    /// Adds the items listed in local storage to the workspace's pinned items and applications;
    /// the work starts when the service is created.
    /// </summary>
    public interface IPinnedItemsService
    {
    }
}
