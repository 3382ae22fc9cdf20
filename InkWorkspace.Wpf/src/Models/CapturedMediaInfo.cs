/*
 * Holds one captured stream's kind, the file it was written to, and when its capture began.
 */
using InkWorkspace.Wpf.Enums;
using System;
using Windows.Storage;

namespace InkWorkspace.Wpf.Models
{
    public class CapturedMediaInfo
    {
        public CapturedMediaType CapturedMediaType;
        public StorageFile StorageFile;
        public DateTimeOffset StartDateTime;

    }
}
