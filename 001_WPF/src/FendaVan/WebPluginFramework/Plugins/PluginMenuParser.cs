/*
 * Builds a PluginMenu tree from an XML reader. Each element's attributes give id, name, url,
 * overlay, roles and features, and Parse calls itself through ParseItems for child elements. An
 * element with a dynamicProvider attribute instead yields a DynamicPluginMenu backed by an
 * IDynamicMenu created by reflection. The reader must actually be a PluginXmlReader, because the
 * code casts it to read name strings.
 */
using System;
using System.Linq;
using Forks.Utils.IO;

namespace FendaVan.WebPluginFramework.Plugins {
    static class PluginMenuParser {
        public static PluginMenu Parse(ForksXmlReader reader) {
            // A missing id defaults to -1, and both branches turn -1 into a null id, so an
            // explicit id of -1 also counts as absent.
            int id = reader.AsInt32("id", -1);
            string name = ((PluginXmlReader)reader).AsDFResString("name");
            string url = reader["url"] ?? "";
            bool overlay = reader.AsBoolean("overlay", false);
            string[] roles = ParseNames(reader, "roles");
            var features = ParseNames(reader, "features");

            // The dynamic branch never reads overlay, features or child elements into the menu it
            // returns.
            if (reader["dynamicProvider"] != null)
                return new DynamicPluginMenu(id == -1 ? default(int?) : id, name, url, roles, AsDynamic(reader));

            var children = reader.ParseItems<PluginMenu>(Parse);
            return new PluginMenu(id == -1 ? default(int?) : id, name, url, roles, overlay, children) {
                Features = features
            };
        }

        internal static IDynamicMenu AsDynamic(string typeName, string argument) {
            try {
                if (Forks.Utils.Config.GlobalVars["disableDynamicMenu"] != null)
                    return new EmptyDynamicMenu(); // 测试站点，不需要dynamic指令。节省启动时间。
                // A null providerArgument selects the parameterless constructor; otherwise a
                // single-string constructor is needed. Passing true makes Type.GetType throw
                // TypeLoadException instead of returning null.
                return argument == null ? 
                    (IDynamicMenu)Activator.CreateInstance(Type.GetType(typeName, true)) :
                    (IDynamicMenu)Activator.CreateInstance(Type.GetType(typeName, true), argument);
            } catch (TypeLoadException ex) {
                throw new WpfException(ex, "找不到动态菜单类'{0}'", typeName);
            } catch (InvalidCastException ex) {
                throw new WpfException(ex, "'{0}'被注册为动态菜单类，但没有实现IDynamicMenu", typeName);
            } catch (MissingMethodException ex) {
                if (argument == null)
                    throw new WpfException(ex, "动态菜单类'{0}'需要默认构造函数", typeName);
                else
                    throw new WpfException(ex, "动态菜单类'{0}'需要.ctor(string argument)样式的构造函数", typeName);
            }
        }

        private static IDynamicMenu AsDynamic(ForksXmlReader reader) {
            string typeName = reader["dynamicProvider"];
            string argument = reader["providerArgument"];
            var menu = AsDynamic(typeName, argument);
            // Skip is called only after both attributes have been read from the current element.
            reader.Skip();
            return menu;
        }

        internal static string[] ParseNames(ForksXmlReader reader, string nodeName) {
            string result = ((PluginXmlReader)reader).AsDFResString(nodeName, null);
            // Missing or empty values give a shared empty array, never null.
            if (string.IsNullOrEmpty(result))
                return Forks.Utils.Array<string>.Empty;

            // Trimming runs after RemoveEmptyEntries, so " a, ,b" gives "a", "" and "b", and the
            // whitespace-only entry survives as an empty string.
            string[] parts = result.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
                parts[i] = parts[i].Trim();
            return parts;
        }
    }
}
