/*
 * Collects role schemas keyed by name, either added directly or loaded from a role schema XML file
 * validated against an embedded XSD. Loading first reads every Schema element under Schemas. It
 * then reads each Function under FunctionDefs and appends the function's processed name to each
 * schema it lists. Schemas must come first because function definitions look schemas up by name. A
 * missing file yields a single default schema with a full function set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Forks.EnterpriseServices.DataForm;
using Forks.Utils;
using Forks.Utils.IO;


namespace FendaVan.WebPluginFramework {
    public class RoleSchemaSettings : System.Collections.ObjectModel.KeyedCollection<string, RoleSchema> {
        internal RoleSchemaSettings() {
        }

        internal RoleSchemaSettings(string file) {
            if (!FS.FileExists(file)) {
                Add(new RoleSchema(RoleSchema.DefaultSchema, RoleSchema.DefaultSchema, RoleSchema.DefaultFunctions.Full));
                return;
            }
            var xmlReaderSettings = XmlUtil.GetDefaultReaderSettings();
            xmlReaderSettings.Schemas.Add(XmlSchema.Read(ResourcesUtil.GetResourceStream("FendaVan.WebPluginFramework.RoleSchemas.RoleSchemas.xsd"), null));
            xmlReaderSettings.ValidationType = ValidationType.Schema;
            using (XmlReader reader = XmlReader.Create(FS.OpenRead(file), xmlReaderSettings)) {
                ReadToFollowing(reader, "Schemas");
                reader.Read();
                // Read has moved onto the first child, and each parse ends with Skip, which lands
                // on the next sibling, so the loop stops at the closing tag.
                while (reader.NodeType == XmlNodeType.Element)
                    Add(ParseSchema(reader));
                ReadToFollowing(reader, "FunctionDefs");
                reader.Read();
                while (reader.NodeType == XmlNodeType.Element)
                    ParseFunctionDef(reader);
            }
        }

        protected override string GetKeyForItem(RoleSchema schema) {
            // Keys by Name, so adding two schemas with the same name throws.
            return schema.Name;
        }

        private void ParseFunctionDef(XmlReader reader) {
            PCheck.Assert("Function" == reader.Name, reader.Name);
            string name = DataFormUtil.ProcessResString(reader["name"]);
            // Schema names are comma-separated, with empty entries dropped and each name trimmed,
            // so "default, by," names default and by.
            foreach (var schema in reader["schemas"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                try {
                    this[schema.Trim()].Functions.Add(name);
                } catch (KeyNotFoundException e) {
                    // An unknown schema name surfaces as an ApplicationException that names the
                    // config file and the schema.
                    throw new ApplicationException("~/config/RoleSchema.xml: '" + schema.Trim() + "'没有定义", e);
                }
            reader.Skip();
        }

        static void ReadToFollowing(XmlReader reader, string nodeName) {
            if (!reader.ReadToFollowing(nodeName))
                throw new ApplicationException("Bad RoleSchema.xml format");
        }

        private static RoleSchema ParseSchema(XmlReader reader) {
            PCheck.Assert("Schema" == reader.Name);
            RoleSchema result = new RoleSchema(
                reader["name"],
                reader["displayName"],
                ParseDefaultFunctions(reader["defaultFunctions"]));
            reader.Skip();
            return result;
        }

        private static RoleSchema.DefaultFunctions ParseDefaultFunctions(string defaultFunctions) {
            switch (defaultFunctions) {
            case "full":
                return RoleSchema.DefaultFunctions.Full;
            case "empty":
                return RoleSchema.DefaultFunctions.Empty;
            default:
                // Only the exact lowercase values full and empty are accepted; anything else,
                // including null, fails.
                PCheck.Fail("不认识的defaultFunctions: " + defaultFunctions);
                throw new ApplicationException("Internal error: 718101ef-a331-4ad3-a44a-45dfb5e2b13a");
            }
        }
    }
}
