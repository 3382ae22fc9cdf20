using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Windows.Graphics.Capture;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.Media.Core;
using Windows.Media.MediaProperties;
using Windows.Media.Transcoding;
using Windows.Storage.Streams;
using InkWorkspace.Wpf.Generators;

namespace InkWorkspace.Wpf.Encoders
{
    /// <summary>
    /// Encodes the frames of one capture item into an H.264 MP4 stream. Capture starts with
    /// EncodeAsync and stops with Dispose, which lets the encoding run to its end.
    /// </summary>
    public sealed class FrameEncoder : IDisposable
    {
        private readonly IDirect3DDevice _direct3DDevice;
        private readonly GraphicsCaptureItem _graphicsCaptureItem;
        private CaptureFrameGenerator _frameGenerator;
        private SurfaceWithInfo _firstFrame;

        public FrameEncoder(IDirect3DDevice direct3DDevice, GraphicsCaptureItem graphicsCaptureItem)
        {
            _direct3DDevice = direct3DDevice;
            _graphicsCaptureItem = graphicsCaptureItem;
        }

        /// <summary>
        /// When the first frame, which opens the video, was captured.
        /// </summary>
        public DateTimeOffset StartDateTime { get; private set; }

        /// <summary>
        /// Completes once Dispose has stopped the capture and the encoding has run to its end
        /// (true), or when the encoding could not run (false).
        /// </summary>
        public async Task<bool> EncodeAsync(IRandomAccessStream stream, uint width, uint height, uint bitRate, uint frameRate)
        {
            try
            {
                // The source takes the captured surfaces at their own size; the transcoder scales
                // them to the even size of the profile.
                var size = _graphicsCaptureItem.Size;
                var videoProperties = VideoEncodingProperties.CreateUncompressed(MediaEncodingSubtypes.Bgra8, (uint) size.Width, (uint) size.Height);
                var mediaStreamSource = new MediaStreamSource(new VideoStreamDescriptor(videoProperties))
                {
                    BufferTime = TimeSpan.Zero
                };
                mediaStreamSource.Starting += OnStarting;
                mediaStreamSource.SampleRequested += OnSampleRequested;

                var encodingProfile = new MediaEncodingProfile();
                encodingProfile.Container.Subtype = MediaEncodingSubtypes.Mpeg4;
                encodingProfile.Video.Subtype = MediaEncodingSubtypes.H264;
                encodingProfile.Video.Width = width;
                encodingProfile.Video.Height = height;
                encodingProfile.Video.Bitrate = bitRate;
                encodingProfile.Video.FrameRate.Numerator = frameRate;
                encodingProfile.Video.FrameRate.Denominator = 1;
                encodingProfile.Video.PixelAspectRatio.Numerator = 1;
                encodingProfile.Video.PixelAspectRatio.Denominator = 1;

                _frameGenerator = new CaptureFrameGenerator(_direct3DDevice, _graphicsCaptureItem);

                var transcoder = new MediaTranscoder
                {
                    HardwareAccelerationEnabled = true
                };
                var transcode = await transcoder.PrepareMediaStreamSourceTranscodeAsync(mediaStreamSource, stream, encodingProfile);
                if (!transcode.CanTranscode)
                {
                    return false;
                }
                await transcode.TranscodeAsync();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void Dispose()
        {
            _frameGenerator?.Dispose();
        }

        private void OnStarting(MediaStreamSource sender, MediaStreamSourceStartingEventArgs args)
        {
            // Kept for the first sample, so the video opens with the frame it starts at.
            _firstFrame = _frameGenerator.WaitForNewFrame();
            if (_firstFrame == null)
            {
                return;
            }
            args.Request.SetActualStartPosition(_firstFrame.SystemRelativeTime);
            // SystemRelativeTime runs on the performance counter; its distance from the counter's
            // present value dates the frame.
            StartDateTime = DateTimeOffset.Now - (Stopwatch.GetElapsedTime(0) - _firstFrame.SystemRelativeTime);
        }

        private void OnSampleRequested(MediaStreamSource sender, MediaStreamSourceSampleRequestedEventArgs args)
        {
            // The sample holds the texture itself, so the frame can go. A null frame (capture
            // stopped) gives a null sample, which ends the stream and so the encoding.
            using (var frame = _firstFrame ?? _frameGenerator.WaitForNewFrame())
            {
                _firstFrame = null;
                args.Request.Sample = frame == null
                    ? null
                    : MediaStreamSample.CreateFromDirect3D11Surface(frame.Surface, frame.SystemRelativeTime);
            }
        }
    }
}
