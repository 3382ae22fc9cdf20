/*
 * Contract that updates timer state from a TimerAction and a DateTime.
 */
using InkWorkspace.Uwp.Enums;
using System;

namespace InkWorkspace.Wpf.Services
{
    public interface ITimerService
    {
        void UpdateTimerState(TimerAction timerAction, DateTime dateTime);
    }
}
