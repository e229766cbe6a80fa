/*
 * Provides the base exception type with message, inner-exception and format-string constructors.
 * The format overloads run string.Format before passing the text on, and the protected constructor
 * supports serialization.
 */
using System;
using System.Runtime.Serialization;

namespace FendaVan.WebPluginFramework {
    /// <summary>
    /// WPF App Exception
    /// </summary>
    [Serializable]
    public class WpfException : Exception {
        public WpfException() {
        }

        public WpfException(string msg)
            : base(msg) {
        }

        public WpfException(string msg, Exception e)
            : base(msg, e) {
        }

        protected WpfException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }

        public WpfException(Exception e, string format, params object[] args)
            : base(string.Format(format, args), e) {
        }

        /// <summary>
        /// Chains to the message constructor, so no inner exception is set.
        /// </summary>
        public WpfException(string format, params object[] args)
            : this(string.Format(format, args)) {
        }
    }
}
