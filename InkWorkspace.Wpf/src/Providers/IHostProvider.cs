/*
 * Contract that hands out the workspace, capturing panel and context menu hosts.
 */
using InkWorkspace.Wpf.Hosts;

namespace InkWorkspace.Wpf.Providers
{
    public interface IHostProvider
    {
        WorkspaceHost GetWorkspaceHost();
        CapturingPanelHost GetCapturingPanelHost();
        ContextMenuHost GetContextMenuHost();
    }
}
