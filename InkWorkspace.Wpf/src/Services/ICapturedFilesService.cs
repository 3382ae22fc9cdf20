/*
 * Contract for removing a given list of captured file entries.
 */
using InkWorkspace.Uwp.Models;
using System.Collections.Generic;

namespace InkWorkspace.Wpf.Services
{
    public interface ICapturedFilesService
    {
        void RemoveCapturedFiles(List<CapturedFileInfo> capturedFiles);
    }
}
