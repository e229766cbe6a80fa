/*
 * Declares Word's document collection as an enumerable COM interface whose default member is Item,
 * with only the Add method at dispatch id 14. Its four arguments are optional ref objects, which
 * C# lets callers of a COM interface leave out.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    [ComImport]
    [Guid("0002096C-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    public interface Documents : IEnumerable
    {
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Document Add([In] [MarshalAs(UnmanagedType.Struct)] [Optional] ref object Template, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] ref object NewTemplate, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] ref object DocumentType, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] ref object Visible);
    }
}
