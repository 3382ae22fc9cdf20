using System;
using Windows.UI.Xaml.Media;
using InkWorkspace.Uwp.Helpers;
using Newtonsoft.Json;

namespace InkWorkspace.Uwp.Models
{
    /// <summary>
    /// One ink colour in the recent-colours list; RecentColors treats two entries with the same Color
    /// as duplicates. Only the colour string and creation date are serialized; the brush is rebuilt
    /// on every read.
    /// </summary>
    public class ColorInfo
    {
        public string Color { get; set; }
        public DateTime CreationDate { get; set; }

        [JsonIgnore]
        public SolidColorBrush ColorBrush
        {
            get
            {
                // Creates a new brush on each get, using the ToColor extension on the stored
                // string.
                return new SolidColorBrush(Color.ToColor());
            }
        }
    }
}
