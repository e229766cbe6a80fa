/*
 * Holds one role schema: its name, its display name, its default function set and the function
 * names listed for it. Filter turns a plugin's grantable role bits into the allowed bits. It uses
 * a mask per plugin and role group, built lazily from the function list on first use. Functions
 * must be filled before the first Filter call, because building the masks replaces the list with a
 * read-only one.
 */
using System.Collections.Generic;
using Forks.Utils;
using Forks.Utils.Collections;
using FendaVan.WebPluginFramework.Plugins;

namespace FendaVan.WebPluginFramework {
    public class RoleSchema {
        public const string DefaultSchema = "default";
        public const string InternalUserRoleSchemaPrefix = "iu";

        private readonly string mName;
        private readonly string mDisplayName;
        private readonly DefaultFunctions mDefaultFunctionSet;
        private IList<string> mFunctions = new List<string>();
        private IDictionary<Key, long> mMasks;

        public RoleSchema(string name, string displayName, DefaultFunctions @default) {
            mName = name;
            mDisplayName = displayName ?? name;
            mDefaultFunctionSet = @default;
        }

        public string Name {
            get { return mName; }
        }

        public string DisplayName {
            get { return mDisplayName; }
        }

        /// <summary>
        /// Requires a non-null name. A schema counts as internal only when it starts with the
        /// prefix and has more after it, so "iu" is false and "iux" is true.
        /// </summary>
        public static bool IsInternalUser(string roleSchema) {
            return roleSchema.Length > InternalUserRoleSchemaPrefix.Length
                && roleSchema.StartsWith(InternalUserRoleSchemaPrefix);
        }

        public DefaultFunctions DefaultFunctionSet {
            get { return mDefaultFunctionSet; }
        }

        public IList<string> Functions {
            get {
                return mFunctions;
            }
        }

        /// <param name="roleGroup">
        ///   总部角色组: null，其他通常是角色模式的名字: 客户，供应商，员工 等等
        /// </param>
        /// <param name="roleBits">所有的可授予的角色的掩码</param>
        public long Filter(Plugin plugin, string roleGroup, long roleBits) {
            // This is the combined bits of every listed function for this plugin and role group. A
            // pair with no listed functions gets the dictionary default of 0.
            long mask = Masks[new Key(plugin.Name, roleGroup)];

            // Full subtracts the listed functions and Empty grants only them. With roleBits 0b1111
            // and mask 0b0101, Full gives 0b1010 and Empty gives 0b0101.
            switch (DefaultFunctionSet) {
            case DefaultFunctions.Full:
                return roleBits & ~mask;
            case DefaultFunctions.Empty:
                return roleBits & mask;
            default:
                PCheck.UnknownEnumValue(DefaultFunctionSet);
                return 0;
            }
        }

        private IDictionary<Key, long> Masks {
            get {
                if (mMasks == null) {
                    // Freezing the list here keeps it from changing after the masks are computed
                    // from it.
                    mFunctions = CollectionUtil.ReadOnly(mFunctions);
                    mMasks = new DefaultDictionary<Key, long>(0);
                    string roleName, role;
                    Plugin plugin;
                    Key key;
                    foreach (string function in Functions) {
                        Plugin.ParseRole(function, out plugin, out roleName, out role);
                        key = new Key(plugin.Name, roleName);
                        // ORs each function's resolved bit into its key's mask, relying on the
                        // default of 0 for the first function of a pair.
                        mMasks[key] = mMasks[key] | PluginManager.Current.ResolveRole(function).BitMask;
                    }
                }

                return mMasks;
            }
        }

        public enum DefaultFunctions {
            Empty,
            Full,
        }

        struct Key {
            public readonly string Plugin;
            public readonly string RoleGroup;

            public Key(string plugin, string roleGroup) {
                Plugin = plugin;
                RoleGroup = roleGroup;
            }

            public override int GetHashCode() {
                // Hashes only the role group, which equal keys share; Equals also compares the
                // plugin name.
                return RoleGroup == null ? 0 : RoleGroup.GetHashCode();
            }

            public override bool Equals(object from) {
                var rhs = (Key)from;
                return
                    Plugin == rhs.Plugin
                    && RoleGroup == rhs.RoleGroup
                    ;
            }
        }
    }
}
