/*
 * Records microphone audio to an MP3 file through Windows media capture and reports the file with
 * its start time. Initialize must succeed first: it creates the target file, takes the first audio
 * capture device, and prepares the capture object and MP3 profile. While the processor is
 * uninitialized, Start does nothing and Stop returns null. Stop ends recording, releases the
 * capture object and hands back the same CapturedMediaInfo that Initialize and Start filled in.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using InkWorkspace.Wpf.Enums;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Models;

namespace InkWorkspace.Wpf.Processors
{
    public class AudioCaptureProcessor
    {
        /// <summary>
        /// Created once in the constructor and tagged as microphone audio; Initialize adds the file
        /// and Start adds the start time, and it is the object Stop returns.
        /// </summary>
        private readonly CapturedMediaInfo _capturedMediaInfo;
        private MediaCapture _mediaCapture;
        private MediaCaptureInitializationSettings _mediaCaptureInitializationSettings;
        private MediaEncodingProfile _mediaEncodingProfile;
        private bool _isInitialized;

        public AudioCaptureProcessor()
        {
            _capturedMediaInfo = new CapturedMediaInfo
            {
                CapturedMediaType = CapturedMediaType.MicrophoneAudio
            };
        }

        public async Task<bool> Initialize()
        {
            try
            {
                _capturedMediaInfo.StorageFile = await MediaFileFactory.Create(_capturedMediaInfo.CapturedMediaType);
                var deviceInformationCollection = await DeviceInformation.FindAllAsync(DeviceClass.AudioCapture);
                // Only the first audio capture device is used; with none, this is null and reading
                // its Id below throws, so Initialize returns false.
                var deviceInformation = deviceInformationCollection.FirstOrDefault();
                _mediaCaptureInitializationSettings = new MediaCaptureInitializationSettings
                {
                    AudioDeviceId = deviceInformation.Id,
                    AudioProcessing = AudioProcessing.Default,
                    MediaCategory = MediaCategory.Other,
                    MemoryPreference = MediaCaptureMemoryPreference.Auto,
                    StreamingCaptureMode = StreamingCaptureMode.Audio
                };
                _mediaCapture = new MediaCapture();
                await _mediaCapture.InitializeAsync(_mediaCaptureInitializationSettings);
                _mediaEncodingProfile = MediaEncodingProfile.CreateMp3(AudioEncodingQuality.Medium);
            }
            catch
            {
                // Any failure, from file creation through device setup, leaves the processor
                // uninitialized, and a capture object already made is released.
                _mediaCapture?.Dispose();
                return false;
            }
            // Set only after every step has succeeded, so Start and Stop act only on a fully
            // prepared capture object.
            _isInitialized = true;
            return true;
        }

        public async void Start()
        {
            if (!_isInitialized)
            {
                return;
            }
            await _mediaCapture.StartRecordToStorageFileAsync(_mediaEncodingProfile, _capturedMediaInfo.StorageFile);
            // The start time is taken after recording has begun, not before the start call.
            _capturedMediaInfo.StartDateTime = DateTimeOffset.Now;
        }

        public async Task<CapturedMediaInfo> Stop()
        {
            if (!_isInitialized)
            {
                return null;
            }
            await _mediaCapture.StopRecordAsync();
            _mediaCapture.Dispose();
            return _capturedMediaInfo;
        }
    }
}
