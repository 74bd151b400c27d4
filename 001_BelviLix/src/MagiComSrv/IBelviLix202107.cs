/*
 * Declares the COM interface, identified by its GUID, whose single call returns the product data
 * stream as a Base64 string.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MagiComSrv
{
    [Guid("C5E58016-6122-43C0-BBDA-5864C8C1B9BB")]
    [ComImport]
    [TypeIdentifier]
    public interface IBelviLix202107
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x17)]
        int getProductQpdStreamAsBase64([Out, MarshalAs(UnmanagedType.BStr)] out string productQpdStreamAsBase64);
    }
}
