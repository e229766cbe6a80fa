using System;

namespace FendaVan.WebPluginFramework.Plugins {
    [Flags]
    public enum AssemblyFileTypes {
        None = 0,
        /// <summary>
        /// Ends with ".Bo.dll", or <see cref="Native"/>.
        /// </summary>
        Bo = 0x1,
        /// <summary>
        /// Ends with ".Bl.dll".
        /// </summary>
        Bl = 0x2,
        /// <summary>
        /// Ends with ".Web.dll".
        /// </summary>
        Web = 0x4,
        /// <summary>
        /// Ends with ".Stub.dll".
        /// </summary>
        Stub = 0x8,
        Native = 0x10,
    }
}
