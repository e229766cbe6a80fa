/*
 * Provides a serializable WpfException subtype that carries only a message.
 */
using System;

namespace FendaVan.WebPluginFramework {
    [Serializable]
    public class RoleNameNotDefinedException : WpfException {
        public RoleNameNotDefinedException(string msg)
            : base(msg) {
        }
    }
}
