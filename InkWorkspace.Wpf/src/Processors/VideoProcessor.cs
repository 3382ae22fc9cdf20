/*
 * Records a screen capture item to a video file in three steps. Initialize creates the output
 * file, a Direct3D device and a FrameEncoder, and reads the size, bit rate and frame rate. Start
 * awaits the encode and stores its result. Stop reads the encoder's start time, disposes the
 * encoder and the device, waits for Start's result, then closes the file stream and returns the
 * capture record. The flags _isInitialized, _isStarted and _capturingResult carry this order
 * between the calls.
 */
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Wpf.Encoders;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Models;
using System;
using System.Threading.Tasks;
using Size = System.Drawing.Size;

namespace InkWorkspace.Wpf.Processors
{
    public class VideoProcessor
    {
        private readonly CapturedMediaInfo _capturedMediaInfo;

        private Windows.Graphics.DirectX.Direct3D11.IDirect3DDevice _direct3DDevice;
        private Windows.Storage.Streams.IRandomAccessStream _fileStream;
        private Windows.Graphics.Capture.GraphicsCaptureItem _graphicsCaptureItem;


        private FrameEncoder _frameEncoder;

        private uint _width;
        private uint _height;
        private uint _bitRate;
        private uint _frameRate;
        /// <summary>
        /// Indexed by the CapturingBitRate setting, so index 1 gives 18,000,000. An index outside 0
        /// to 3 throws in Initialize, which then returns false.
        /// </summary>
        private readonly uint[] _bitRates = {9000000, 18000000, 36000000, 72000000};
        private bool _isInitialized;
        private bool _isStarted;
        /// <summary>
        /// Stays null while the encode runs and becomes true or false once it ends.
        /// </summary>
        private bool? _capturingResult;

        public VideoProcessor()
        {
            _capturedMediaInfo = new CapturedMediaInfo
            {
                CapturedMediaType = Enums.CapturedMediaType.Video,
            };
        }

        public async Task<bool> Initialize(Windows.Graphics.Capture.GraphicsCaptureItem graphicsCaptureItem)
        {
            try
            {
                _graphicsCaptureItem = graphicsCaptureItem;
                _capturedMediaInfo.StorageFile = await MediaFileFactory.Create(_capturedMediaInfo.CapturedMediaType);
                _direct3DDevice = DeviceFactory.CreateDevice();

                // Odd sizes are raised by one, so a 1365 by 767 item is encoded at 1366 by 768.
                _width = RoundUpToEven((uint) graphicsCaptureItem.Size.Width);
                _height = RoundUpToEven((uint) graphicsCaptureItem.Size.Height);

                // The setting is unboxed as int, so a value that is not a boxed int throws and
                // Initialize returns false.
                var bitRateIndex = (int) SettingsHelper.GetValue("CapturingBitRate");
                _bitRate = _bitRates[bitRateIndex];
                var fpsRate = (int) SettingsHelper.GetValue("CapturingFpsRate");
                // The stored setting is used directly as frames per second.
                _frameRate = (uint) fpsRate;

                _fileStream = await _capturedMediaInfo.StorageFile.OpenAsync(Windows.Storage.FileAccessMode.ReadWrite);

                _frameEncoder = new FrameEncoder(_direct3DDevice, _graphicsCaptureItem);
            }
            catch
            {
                // Stop does nothing before Initialize succeeds, so what was opened is released here.
                _fileStream?.Dispose();
                _direct3DDevice?.Dispose();
                return false;
            }

            _isInitialized = true;
            return true;
        }

        public async Task<bool> Start()
        {
            if (!_isInitialized) return false;
            // Set before the await so that a Stop during encoding knows it must wait for the
            // result.
            _isStarted = true;
            try
            {
                _capturingResult = await _frameEncoder.EncodeAsync(
                    _fileStream,
                    _width,
                    _height,
                    _bitRate,
                    _frameRate);
                return _capturingResult.Value;
            }
            catch
            {
                // A failed encode has ended too, so Stop's wait loop can finish.
                _capturingResult = false;
                return false;
            }
            
        }

        public async Task<CapturedMediaInfo> Stop()
        {
            // Without a successful Initialize there is nothing to release, and null is returned.
            if (!_isInitialized) return default;
            // Read before the encoder is disposed. MediaProcessor uses this time to align the
            // audio tracks with the video.
            _capturedMediaInfo.StartDateTime = _frameEncoder.StartDateTime;
            _frameEncoder?.Dispose();
            _direct3DDevice?.Dispose();
            // Disposing the encoder ends the encode loop, and the file stream is closed only after
            // Start has recorded a result; without a Start there is no encode to wait for.
            while (_isStarted && _capturingResult == null)
            {
                await Task.Delay(50);
            }
            _fileStream.Dispose();

            return _capturedMediaInfo;
        }

        private uint RoundUpToEven(uint value)
        {
            return value % 2 == 0 ? value : value + 1;
        }
    }
}
