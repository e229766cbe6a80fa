/*
 * Declares Word's table-cell COM interface for use from C#, exposing only its default Range
 * property at dispatch id 0, through which a cell's text is reached.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    [ComImport]
    [Guid("0002094E-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [DefaultMember("Range")]
    public interface Cell
    {
        [DispId(0)]
        Range Range
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
