using System;
using System.Runtime.InteropServices;
using Windows.Graphics.DirectX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using WinRT;

namespace InkWorkspace.Wpf.Factories
{
    public class DeviceFactory
    {
        /// <summary>
        /// A hardware Direct3D 11 device with BGRA support, as screen capture needs, wrapped for
        /// WinRT. The WinRT device holds its own reference, so the SharpDX wrappers are released.
        /// </summary>
        public static IDirect3DDevice CreateDevice()
        {
            using (var d3dDevice = new Device(DriverType.Hardware, DeviceCreationFlags.BgraSupport))
            using (var dxgiDevice = d3dDevice.QueryInterface<SharpDX.DXGI.Device>())
            {
                Marshal.ThrowExceptionForHR(CreateDirect3D11DeviceFromDXGIDevice(dxgiDevice.NativePointer, out var pointer));
                var device = MarshalInterface<IDirect3DDevice>.FromAbi(pointer);
                Marshal.Release(pointer);
                return device;
            }
        }

        [DllImport("d3d11.dll")]
        private static extern int CreateDirect3D11DeviceFromDXGIDevice(IntPtr dxgiDevice, out IntPtr graphicsDevice);
    }
}
