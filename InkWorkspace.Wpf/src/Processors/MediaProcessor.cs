/*
 * Combines separately captured video and audio files into one MP4 saved under the user's Videos
 * folder. SaveVideoFile adds the first video entry as the only clip. It adds the first
 * system-audio and microphone-audio entries, if present, as background tracks aligned to the
 * video's start, and SaveTargetFile then renders the shared composition. The composition is set to
 * null after the first save, so each instance saves once, and later calls fail inside the try and
 * return null.
 */
using InkWorkspace.Wpf.Enums;
using InkWorkspace.Wpf.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Media.Editing;
using Windows.Storage;

namespace InkWorkspace.Wpf.Processors
{
    public class MediaProcessor
    {
        private readonly ResourceLoader _resourceLoader;

        private MediaComposition _mediaComposition;

        public MediaProcessor(ResourceLoader resourceLoader)
        {
            _resourceLoader = resourceLoader;
            _mediaComposition = new MediaComposition();
        }

        public async Task<StorageFile> SaveVideoFile(List<CapturedMediaInfo> capturedMediaInfoList)
        {
            try
            {
                // First throws when there is no video entry. That case, a null list and any other
                // failure are all caught below and give null.
                var videoCapturedMediaInfo = capturedMediaInfoList.First(x => x.CapturedMediaType == CapturedMediaType.Video);
                var clip = await MediaClip.CreateFromFileAsync(videoCapturedMediaInfo.StorageFile);
                _mediaComposition.Clips.Add(clip);

                var systemAudioCapturedMediaInfo = capturedMediaInfoList.FirstOrDefault(x => x.CapturedMediaType == CapturedMediaType.SystemAudio);
                if (systemAudioCapturedMediaInfo != null)
                {
                    var systemAudioBackgroundAudioTrack =
                        await BackgroundAudioTrack.CreateFromFileAsync(systemAudioCapturedMediaInfo.StorageFile);
                    // Example: if the video started 2 seconds after the system audio, this is 2
                    // seconds and the audio's first 2 seconds are cut so both line up. Audio that
                    // started later gives a negative span and is not trimmed.
                    var systemAudioStartTimeSpan = videoCapturedMediaInfo.StartDateTime - systemAudioCapturedMediaInfo.StartDateTime;
                    systemAudioBackgroundAudioTrack.TrimTimeFromStart = systemAudioStartTimeSpan > TimeSpan.Zero
                        ? systemAudioStartTimeSpan
                        : TimeSpan.Zero;
                    _mediaComposition.BackgroundAudioTracks.Add(systemAudioBackgroundAudioTrack);
                }
                var microphoneAudioCapturedMediaInfo = capturedMediaInfoList.FirstOrDefault(x => x.CapturedMediaType == CapturedMediaType.MicrophoneAudio);
                if (microphoneAudioCapturedMediaInfo != null)
                {
                    var microphoneAudioBackgroundAudioTrack =
                        await BackgroundAudioTrack.CreateFromFileAsync(microphoneAudioCapturedMediaInfo.StorageFile);
                    var microphoneAudioStartTimeSpan = videoCapturedMediaInfo.StartDateTime -
                                                        microphoneAudioCapturedMediaInfo.StartDateTime;
                    microphoneAudioBackgroundAudioTrack.TrimTimeFromStart = microphoneAudioStartTimeSpan > TimeSpan.Zero
                        ? microphoneAudioStartTimeSpan
                        : TimeSpan.Zero;
                    _mediaComposition.BackgroundAudioTracks.Add(microphoneAudioBackgroundAudioTrack);
                }

                // The render is awaited inside the try, so the finally below clears the
                // composition only after the file has been written or has failed.
                return await SaveTargetFile();
            }
            catch
            {
            }
            finally
            {
                _mediaComposition = null;
            }
            return null;
        }

        private async Task<StorageFile> SaveTargetFile()
        {
            // Declared outside the try so the catch can delete a file that was created before
            // rendering failed.
            StorageFile file = null;
            try
            {
                var videoLibrary =
                    await StorageFolder.GetFolderFromPathAsync(
                        Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                var folder = await videoLibrary.CreateFolderAsync("Ink Workspace Pro", CreationCollisionOption.OpenIfExists);
                var prefix = _resourceLoader.GetString("Captured_FileName_Prefix");
                // Two saves within the same second produce the same name, so the second one gets a
                // unique name.
                file = await folder.CreateFileAsync($"{prefix}{DateTime.Now:yyyyMMddHHmmss}.mp4", CreationCollisionOption.GenerateUniqueName);
                // Precise trimming applies the audio trims exactly, at the cost of a slower
                // render.
                await _mediaComposition.RenderToFileAsync(file, MediaTrimmingPreference.Precise);

                return file;
            }
            catch
            {
                // A file that could not be rendered is removed, so no empty video is left behind.
                if (file != null) await file.DeleteAsync();
            }
            return null;
        }
    }
}
