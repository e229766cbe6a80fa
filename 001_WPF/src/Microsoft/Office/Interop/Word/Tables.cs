/*
 * Declares Word's table collection as an enumerable COM interface. The indexer at dispatch id 0
 * returns a Table by Index, and Add at dispatch id 200 creates a table of NumRows by NumColumns at
 * a given Range, with two optional behaviour arguments.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    [ComImport]
    [Guid("0002094D-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface Tables : IEnumerable
    {
        [DispId(0)]
        Table this[[In] int Index]
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(200)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Table Add([In] [MarshalAs(UnmanagedType.Interface)] Range Range, [In] int NumRows, [In] int NumColumns, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] ref object DefaultTableBehavior, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] ref object AutoFitBehavior);
    }
}
