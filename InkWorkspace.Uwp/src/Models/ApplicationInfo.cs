/*
 * Describes a launchable application entry that is stored as JSON with only its identity and
 * launch fields: id, display name, executable path, full name, arguments and custom icon path. Pin
 * state, logo and layout values are marked JsonIgnore and are rebuilt at runtime. Bound views read
 * derived values: PinGlyph follows IsPinned, while TileMargins and IsRemovable follow ExePath,
 * IsCropped and Arguments. The LoadLogo extension fills Logo from the file's shell thumbnail,
 * using IconCustomPath over ExePath when one is set, and reports success as a bool instead of
 * throwing.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;

namespace InkWorkspace.Uwp.Models
{
    public class ApplicationInfo : INotifyPropertyChanged
    {
        [JsonIgnore]
        private bool _isPinned;
        [JsonIgnore]
        private BitmapImage _logo;

        public string ApplicationId { get; set; }

        public string DisplayName { get; set; }
        public string ExePath { get; set; }
        public string FullName { get; set; }
        public string Arguments { get; set; }
        public string IconCustomPath { get; set; }

        [JsonIgnore]
        public bool IsPinned
        {
            get
            {
                return _isPinned;
            }
            set
            {
                _isPinned = value;
                // Raises a notification only for PinGlyph, the value derived from this flag.
                OnPropertyChanged("PinGlyph");
            }
        }
        [JsonIgnore]
        public string PinGlyph
        {
            get
            {
                if (IsPinned)
                    return "\uE196";
                else
                    return "\uE141";
            }
        }
        [JsonIgnore]
        public BitmapImage Logo
        {
            get
            {
                return _logo;
            }
            set
            {
                _logo = value;
                OnPropertyChanged();
            }
        }
        [JsonIgnore]
        public bool IsCropped { get; set; }
        [JsonIgnore]
        public Thickness TileMargins
        {
            get
            {
                // Entries with an executable path or a cropped image get a 36-unit margin on every
                // side. For example, an empty ExePath with IsCropped false gives Thickness(0), so
                // the image fills the tile.
                if (!string.IsNullOrEmpty(ExePath))
                    return new Thickness(36);
                else if (IsCropped)
                    return new Thickness(36);
                else
                    return new Thickness(0);
            }
        }
        [JsonIgnore]
        public Visibility IsRemovable
        {
            get
            {
                // Visible only with an executable path and no arguments. ExePath "x.exe" with
                // Arguments "/a" stays Collapsed.
                if (!string.IsNullOrEmpty(ExePath) && string.IsNullOrEmpty(Arguments))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public static class ApplicationInfoExtensions
    {
        public static async Task<bool> LoadLogo(this ApplicationInfo applicationInfo)
        {
            try
            {
                string path = applicationInfo.ExePath;

                if (!string.IsNullOrEmpty(applicationInfo.IconCustomPath))
                    path = applicationInfo.IconCustomPath;

                // A path that can't be resolved throws here and is caught below, so the method
                // returns false and Logo is left as it was.
                StorageFile item = await StorageFile.GetFileFromPathAsync(path);
                if (item != null)
                {
                    using StorageItemThumbnail fileThumbnail = await item.GetThumbnailAsync(ThumbnailMode.ListView, 64, ThumbnailOptions.ResizeThumbnail);
                    // The 64-pixel ListView thumbnail stream is disposed by the using declaration
                    // when the method exits.
                    BitmapImage logo = new BitmapImage();
                    await logo.SetSourceAsync(fileThumbnail);

                    // Goes through the Logo setter, which raises PropertyChanged so a bound image
                    // updates.
                    applicationInfo.Logo = logo;
                    return true;
                }
            }
            catch
            {

            }

            return false;
        }
    }
}
