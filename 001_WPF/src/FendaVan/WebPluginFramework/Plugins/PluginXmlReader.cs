/*
 * Reads plugin XML through a reader validated against an embedded schema. It adds helpers that
 * pass attribute values through resource-string processing unless a global switch turns that off.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Schema;
using Forks.EnterpriseServices.DataForm;
using Forks.Utils;
using Forks.Utils.IO;

namespace FendaVan.WebPluginFramework.Plugins {
    internal sealed class PluginXmlReader : ForksXmlReader {
        private static XmlSchema Schema {
            get {
                // The schema is re-read from the embedded resource on every access, and the stream
                // is disposed once XmlSchema.Read has parsed it.
                using (var stream = ResourcesUtil.GetResourceStream("FendaVan.WebPluginFramework.Plugin.xsd")) {
                    return XmlSchema.Read(stream, null);
                }
            }
        }
        public PluginXmlReader(TextReader reader)
            : base(XmlUtil.CreateReaderWithSchema(reader, Schema))
        { }
        public PluginXmlReader(Stream xmlStream)
            : base(XmlUtil.CreateReaderWithSchema(xmlStream, Schema))
        { }
        public PluginXmlReader(string file)
            : this(FS.OpenRead(file))
        { }
        public string AsDFResString(string attr, string defaultValue) {
            var v = this[attr] ?? defaultValue;
            // When neither the attribute nor a default is present, null is returned without
            // processing.
            if (v == null) return null;
            if (DisableDFRes) return v;
            return DataFormUtil.ProcessResString(v);
        }

        private static bool DisableDFRes {
            // Only the key's presence matters, so any value stored under disableDFRes turns
            // processing off.
            get { return ((IDictionary<string, object>)Config.GlobalVars).ContainsKey("disableDFRes"); }
        }

        public string AsDFResString(string attr) {
            var v = this[attr];
            if (DisableDFRes) return v;
            return DataFormUtil.ProcessResString(v);
        }
    }

}
