/*
 * Declares a COM interface based on IUnknown that returns a raw native interface pointer for the
 * interface id passed by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace InkWorkspace.Wpf.Factories
{
    [ComImport]
    [Guid("A9B3D012-3DF2-4EE3-B8D1-8695F457D3C1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    interface IDirect3DDxgiInterfaceAccess
    {
        #region IDirect3DDxgiInterfaceAccess Members
        IntPtr GetInterface([In] ref Guid iid);
        #endregion
    }
}
