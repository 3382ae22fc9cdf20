/*
 * Contract exposing the current ThemeInfo and registering a callback for theme updates.
 */
using InkWorkspace.Uwp.Models;
using System;

namespace InkWorkspace.Wpf.Services
{
    public interface IThemeService
    {
        void RegisterUpdateThemeAction(Action action);
        ThemeInfo GetThemeInfo();
    }
}
