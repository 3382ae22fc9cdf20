/*
 * Holds a captured file's name, path, icon and access time for display. None of its
 * auto-properties raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Windows.UI.Xaml.Media.Imaging;

namespace InkWorkspace.Uwp.Models
{
    public class CapturedFileInfo : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public BitmapImage Icon { get; set; }
        public DateTime AccessDateTime { get; set; }

        public string ModifiedDateTime
        {
            get
            {
                // "g" formats the date and time with the current culture's short patterns, so the
                // text differs between locales.
                return AccessDateTime.ToString("g");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
