/*
 * A display record for a recently used file or folder: name, path, icon, access time and a source
 * label. Its setters never raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Windows.UI.Xaml.Media.Imaging;

namespace InkWorkspace.Uwp.Models
{
    public class RecentFileInfo : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsFolder { get; set; }
        public BitmapImage Icon { get; set; }
        public string Location
        {
            get
            {
                try
                {
                    // Takes the parent segment, so "D:\Work\notes.txt" yields "Work". With no
                    // backslash the index is -1, and the catch falls back to the full path.
                    var segments = Path.Split('\\');
                    return segments[segments.Length - 2];
                }
                catch
                {
                    return Path;
                }
            }
        }
        public DateTime AccessDateTime { get; set; }
        public string OriginalSource { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
