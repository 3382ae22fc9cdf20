/*
 * Creates one workspace host, one context menu host and one capturing panel host when constructed,
 * then returns those same instances on every call, so all callers of one provider share the same
 * three hosts.
 */
using InkWorkspace.Wpf.Hosts;

namespace InkWorkspace.Wpf.Providers
{
    public class HostProvider : IHostProvider
    {
        private readonly WorkspaceHost _workspaceHost;
        private readonly ContextMenuHost _contextMenuHost;
        private readonly CapturingPanelHost _capturingPanelHost;

        public HostProvider()
        {
            _workspaceHost = new WorkspaceHost();
            _contextMenuHost = new ContextMenuHost();
            _capturingPanelHost = new CapturingPanelHost();
        }

        public CapturingPanelHost GetCapturingPanelHost()
        {
            return _capturingPanelHost;
        }

        public ContextMenuHost GetContextMenuHost()
        {
            return _contextMenuHost;
        }

        public WorkspaceHost GetWorkspaceHost()
        {
            return _workspaceHost;
        }
    }
}
