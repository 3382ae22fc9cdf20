/*
 * Describes a pinned file or folder that is stored as JSON with only its name, path and folder
 * flag. Logo and Location are ignored by the serializer. The LoadLogo extension resolves the path
 * as a folder or as a file according to IsFolder, loads a 64-pixel shell thumbnail into Logo and
 * returns false if anything throws.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml.Media.Imaging;

namespace InkWorkspace.Uwp.Models
{
    public class PinnedSystemItemInfo : INotifyPropertyChanged
    {
        [JsonIgnore]
        private BitmapImage _logo;

        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsFolder { get; set; }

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
        public string Location
        {
            get
            {
                try
                {
                    // Returns the second-to-last backslash segment, the parent folder name:
                    // "C:\Users\Docs\a.txt" gives "Docs". A path with no backslash makes the index
                    // -1 and throws, and the catch returns the whole path instead.
                    var segments = Path.Split('\\');
                    return segments[segments.Length - 2];
                }
                catch
                {
                    return Path;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public static class PinnedSystemItemInfoExtensions
    {
        public static async Task<bool> LoadLogo(this PinnedSystemItemInfo pinnedSystemItemInfo)
        {
            try
            {
                IStorageItemPropertiesWithProvider item;

                // IsFolder must match what is on disk. If a folder path is resolved as a file, or
                // a file path as a folder, the call throws and the method returns false.
                if (pinnedSystemItemInfo.IsFolder)
                    item = await StorageFolder.GetFolderFromPathAsync(pinnedSystemItemInfo.Path);
                else
                    item = await StorageFile.GetFileFromPathAsync(pinnedSystemItemInfo.Path);

                if (item != null)
                {
                    // Folders use ListView mode and files use SingleItem mode, both requested at
                    // 64 pixels.
                    ThumbnailMode thumbnailMode = pinnedSystemItemInfo.IsFolder ? ThumbnailMode.ListView : ThumbnailMode.SingleItem;
                    using StorageItemThumbnail fileThumbnail = await item.GetThumbnailAsync(thumbnailMode, 64, ThumbnailOptions.ResizeThumbnail);
                    BitmapImage logo = new BitmapImage();
                    await logo.SetSourceAsync(fileThumbnail);

                    pinnedSystemItemInfo.Logo = logo;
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
