/*
 * Declares the COM automation interface that managed code uses to call the BelviLix server. Every
 * member has a fixed dispatch ID, numbered 0x01 to 0x14 in declaration order. Strings cross the
 * boundary as BSTRs. Apart from getLastError, each member reports an int result and returns any
 * data through out parameters. Part attributes are read and written by part handle and attribute
 * name, in string, point and double forms. Parts are created, selected, erased and moved from XML
 * parameter strings.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MagiComSrv
{
    /// <summary>
    /// Base automation interface of the BelviLix server; MagiCOM casts the running server to it.
    /// </summary>
    [Guid("044C0DC0-858C-4CCE-A763-48F268B2CDCC")]
    [ComImport]
    [TypeIdentifier]
    public interface IBelviLix201104
    {
        /// <summary>
        /// This is the one member that returns a BSTR instead of an int, so it gives text to read
        /// after another call reports a non-success int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x01)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getLastError();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x02)]
        int getVersion();

        /// <summary>
        /// The attribute value comes back only through the out BSTR; the int return is separate
        /// from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x03)]
        int getPartAtt([In, MarshalAs(UnmanagedType.BStr)] string partHandle, [In, MarshalAs(UnmanagedType.BStr)] string attName, [Out, MarshalAs(UnmanagedType.BStr)] out string attValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x04)]
        int setPartAtt([In, MarshalAs(UnmanagedType.BStr)] string partHandle, [In, MarshalAs(UnmanagedType.BStr)] string attName, [In, MarshalAs(UnmanagedType.BStr)] string attValue);

        /// <summary>
        /// A point crosses the boundary as three separate doubles, not as one structure.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x05)]
        int getPartAttPoint([In, MarshalAs(UnmanagedType.BStr)] string partHandle, [In, MarshalAs(UnmanagedType.BStr)] string attName, out double x, out double y, out double z);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x06)]
        int setPartAttPoint([In, MarshalAs(UnmanagedType.BStr)] string partHandle, [In, MarshalAs(UnmanagedType.BStr)] string attName, double x, double y, double z);

        /// <summary>
        /// Unlike getPartAtt, this form returns the value as a double, so the caller does no string
        /// parsing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x07)]
        int getPartAttDouble([In, MarshalAs(UnmanagedType.BStr)] string partHandle, [In, MarshalAs(UnmanagedType.BStr)] string attName, out double attValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x08)]
        int setPartAttDouble([In, MarshalAs(UnmanagedType.BStr)] string partHandle, [In, MarshalAs(UnmanagedType.BStr)] string attName, double attValue);

        /// <summary>
        /// The new part's handle comes back through the out BSTR, and all creation settings travel
        /// in the one XML string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x09)]
        int createPart([In, MarshalAs(UnmanagedType.BStr)] string xmlParams, [Out, MarshalAs(UnmanagedType.BStr)] out string partHandle);

        /// <summary>
        /// Every matched handle comes back in the single handleList string, not as an array.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x0A)]
        int selectPart([In, MarshalAs(UnmanagedType.BStr)] string xmlParams, [Out, MarshalAs(UnmanagedType.BStr)] out string handleList);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x0B)]
        int createConnectionStub([In, MarshalAs(UnmanagedType.BStr)] string xmlParams, [Out, MarshalAs(UnmanagedType.BStr)] out string partHandle);

        /// <summary>
        /// setBinVariableSize, setBinVariableData and freeBinVariable all address one binary
        /// variable by the same iVar index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x0C)]
        int setBinVariableSize(int iVar, int sizeInBytes);

        /// <summary>
        /// The data arrives as a hex string and is written at a byte offset inside the variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x0D)]
        int setBinVariableData(int iVar, int offsetInBytes, [In, MarshalAs(UnmanagedType.BStr)] string hexData);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x0E)]
        int freeBinVariable(int iVar);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x0F)]
        int manageProductData([In, MarshalAs(UnmanagedType.BStr)] string xmlParams);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x10)]
        int erasePart([In, MarshalAs(UnmanagedType.BStr)] string xmlParams);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x11)]
        int movePart([In, MarshalAs(UnmanagedType.BStr)] string xmlParams);

        /// <summary>
        /// This is the only member besides the selection and creation calls that returns XML,
        /// through xmlResults.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x12)]
        int manageCalculationDatabase([In, MarshalAs(UnmanagedType.BStr)] string xmlParams, [Out, MarshalAs(UnmanagedType.BStr)] out string xmlResults);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x13)]
        int selectProduct([In, MarshalAs(UnmanagedType.BStr)] string xmlParams);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x14)]
        int calculate([In, MarshalAs(UnmanagedType.BStr)] string xmlParams);
    }
}
