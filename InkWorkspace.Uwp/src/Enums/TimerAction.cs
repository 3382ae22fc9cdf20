/*
 * Timer actions stored by UpdateTimerState; None is the starting value.
 */
namespace InkWorkspace.Uwp.Enums
{
    public enum TimerAction
    {
        None,
        Alarm,
        Hibernate,
        LockDevice,
        Restart,
        SignOut,
        Shutdown,
    }
}
