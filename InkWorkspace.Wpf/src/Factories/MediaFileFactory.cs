using System;
using System.Threading.Tasks;
using Windows.Storage;
using InkWorkspace.Wpf.Enums;

namespace InkWorkspace.Wpf.Factories
{
    public class MediaFileFactory
    {
        /// <summary>
        /// A new file in the app's temporary folder, with the extension of what the track's
        /// processor writes: MP4 video, WAV loopback audio, MP3 microphone audio.
        /// </summary>
        public static async Task<StorageFile> Create(CapturedMediaType capturedMediaType)
        {
            var extension = capturedMediaType switch
            {
                CapturedMediaType.Video => ".mp4",
                CapturedMediaType.SystemAudio => ".wav",
                CapturedMediaType.MicrophoneAudio => ".mp3",
                _ => throw new ArgumentOutOfRangeException(nameof(capturedMediaType))
            };
            return await ApplicationData.Current.TemporaryFolder.CreateFileAsync(capturedMediaType + extension, CreationCollisionOption.GenerateUniqueName);
        }
    }
}
