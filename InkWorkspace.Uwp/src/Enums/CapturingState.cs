/*
 * Capture lifecycle states: SetCapturingState stores them and broadcasts them, and None is the
 * starting value.
 */
namespace InkWorkspace.Uwp.Enums
{
    public enum CapturingState
    {
        None,
        Initializing,
        Capturing,
        Stoping,
    }
}
