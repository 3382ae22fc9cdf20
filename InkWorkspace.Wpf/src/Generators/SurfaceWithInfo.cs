/*
 * Pairs a captured Direct3D surface with its system-relative timestamp. Dispose releases the
 * surface and sets it to null, so calling Dispose again does nothing.
 */
using System;
using Windows.Graphics.Capture;
using Windows.Graphics.DirectX;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.UI.Input.Inking;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using InkWorkspace.Uwp.Models;

namespace InkWorkspace.Wpf.Generators
{
    public sealed class SurfaceWithInfo : IDisposable
    {
        public IDirect3DSurface Surface { get; internal set; }
        public TimeSpan SystemRelativeTime { get; internal set; }

        public void Dispose()
        {
            Surface?.Dispose();
            Surface = null;
        }
    }
}
