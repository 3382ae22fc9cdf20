using System;
using System.Runtime.InteropServices;
using System.Threading;
using Windows.Graphics.Capture;
using Windows.Graphics.DirectX;
using Windows.Graphics.DirectX.Direct3D11;
using SharpDX.Direct3D11;
using InkWorkspace.Wpf.Factories;
using WinRT;

namespace InkWorkspace.Wpf.Generators
{
    /// <summary>
    /// Captures one item from the moment it is created and keeps the newest frame, copied into a
    /// texture of its own because the frame pool recycles its surfaces. Dispose stops the capture
    /// and wakes a waiting caller with null.
    /// </summary>
    public sealed class CaptureFrameGenerator : IDisposable
    {
        private readonly Device _d3dDevice;
        private readonly Direct3D11CaptureFramePool _framePool;
        private readonly GraphicsCaptureSession _session;
        private readonly ManualResetEvent _frameEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent _closedEvent = new ManualResetEvent(false);
        private readonly object _lock = new object();
        private SurfaceWithInfo _currentFrame;
        private bool _isClosed;

        public CaptureFrameGenerator(IDirect3DDevice device, GraphicsCaptureItem item)
        {
            var deviceGuid = typeof(Device).GUID;
            _d3dDevice = new Device(device.As<IDirect3DDxgiInterfaceAccess>().GetInterface(ref deviceGuid));
            // Free-threaded, so frames arrive on worker threads without a dispatcher.
            _framePool = Direct3D11CaptureFramePool.CreateFreeThreaded(device, DirectXPixelFormat.B8G8R8A8UIntNormalized, 2, item.Size);
            _session = _framePool.CreateCaptureSession(item);
            _framePool.FrameArrived += OnFrameArrived;
            _session.StartCapture();
        }

        /// <summary>
        /// Blocks until a frame newer than the last one taken is there, or gives null once the
        /// generator is disposed. The caller disposes the frame.
        /// </summary>
        public SurfaceWithInfo WaitForNewFrame()
        {
            WaitHandle.WaitAny(new WaitHandle[] { _frameEvent, _closedEvent });
            lock (_lock)
            {
                if (_isClosed)
                {
                    return null;
                }
                var frame = _currentFrame;
                _currentFrame = null;
                _frameEvent.Reset();
                return frame;
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _isClosed = true;
                _closedEvent.Set();
                _currentFrame?.Dispose();
                _currentFrame = null;
            }
            // Outside the lock: a frame handler waiting for it then returns without touching these.
            _framePool.FrameArrived -= OnFrameArrived;
            _session.Dispose();
            _framePool.Dispose();
            _d3dDevice.Dispose();
        }

        private void OnFrameArrived(Direct3D11CaptureFramePool sender, object args)
        {
            lock (_lock)
            {
                if (_isClosed)
                {
                    return;
                }
                using (var frame = sender.TryGetNextFrame())
                {
                    if (frame == null)
                    {
                        return;
                    }
                    var textureGuid = typeof(Texture2D).GUID;
                    using (var frameTexture = new Texture2D(frame.Surface.As<IDirect3DDxgiInterfaceAccess>().GetInterface(ref textureGuid)))
                    {
                        var description = frameTexture.Description;
                        description.Usage = ResourceUsage.Default;
                        description.BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget;
                        description.CpuAccessFlags = CpuAccessFlags.None;
                        description.OptionFlags = ResourceOptionFlags.None;
                        using (var texture = new Texture2D(_d3dDevice, description))
                        {
                            _d3dDevice.ImmediateContext.CopyResource(frameTexture, texture);
                            // A frame the encoder has not taken yet is replaced by the newer one.
                            _currentFrame?.Dispose();
                            _currentFrame = new SurfaceWithInfo
                            {
                                Surface = CreateSurface(texture),
                                SystemRelativeTime = frame.SystemRelativeTime
                            };
                        }
                    }
                }
                _frameEvent.Set();
            }
        }

        /// <summary>
        /// The WinRT surface holds its own reference to the texture.
        /// </summary>
        private static IDirect3DSurface CreateSurface(Texture2D texture)
        {
            using (var dxgiSurface = texture.QueryInterface<SharpDX.DXGI.Surface>())
            {
                Marshal.ThrowExceptionForHR(CreateDirect3D11SurfaceFromDXGISurface(dxgiSurface.NativePointer, out var pointer));
                var surface = MarshalInterface<IDirect3DSurface>.FromAbi(pointer);
                Marshal.Release(pointer);
                return surface;
            }
        }

        [DllImport("d3d11.dll")]
        private static extern int CreateDirect3D11SurfaceFromDXGISurface(IntPtr dxgiSurface, out IntPtr graphicsSurface);
    }
}
