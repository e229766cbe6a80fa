/*
 * Holds application settings read once from wpf.xml in a configuration folder: application name,
 * database provider and DBMS, view-state folder and connection strings. Parse is the only way to
 * build an instance, because the constructor is private. The application name can be overridden on
 * each read through a delegate. The role schema collection is created lazily with a built-in
 * default set, and it can be reset so the next access rebuilds it.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using Forks.EnterpriseServices.Pooling;
using Forks.Utils;
using Forks.Utils.IO;
using Forks.Utils.Data;

namespace FendaVan.WebPluginFramework {
    public class WpfSettings : IMultiDbEnabled {
        /// <summary>
        /// Unlike the other fields, this one is internal and writable, so code in this assembly can
        /// replace the connection string after Parse.
        /// </summary>
        internal string mConnectionString;
        private readonly DbmsType mDbms;
        private readonly DbProviderType mDbProvider;
        /// <summary>
        /// ViewState的保存文件夹.
        /// </summary>
        private readonly string mViewStateFolder;
        /// <summary>
        /// 根据情况动态决定应用程序的名称。
        /// </summary>
        public Func<string> CustomApplicationName;

        private readonly string mApplicationName;
        private readonly string mConfigFolder;
        private RoleSchemaSettings mRoleSchemas;
        private readonly string mReportDbConnectionString;

        private WpfSettings(
            string configFolder,
            string viewStateFolder,
            string appName,
            DbProviderType dbProvider,
            DbmsType dbms,
            string connectionString,
            string reportDBConnectionString
        ) {
            mConfigFolder = configFolder;
            mViewStateFolder = viewStateFolder;
            mApplicationName = appName;
            mDbProvider = dbProvider;
            mDbms = dbms;
            mConnectionString = connectionString;
            mReportDbConnectionString = reportDBConnectionString;
        }

        public string ConnectionString {
            get {
                return mConnectionString;
            }
        }

        public string ReportDbConnectionString {
            get { return string.Empty; }
        }

        public bool ReportDbEnabled {
            get {
                return !string.IsNullOrWhiteSpace(ReportDbConnectionString);
            }
        }

        public DbmsType DBMS {
            get { return mDbms; }
        }

        public DbProviderType DbProvider {
            get { return mDbProvider; }
        }

        #region 网页相关的矛盾方面
        public string ViewStateFolder {
            get {
                return mViewStateFolder;
            }
        }
        #endregion

        public string ApplicationName {
            get {
                // The delegate runs on every read, and a null or empty result falls back to the
                // configured name.
                if (null != CustomApplicationName) {
                    string name = CustomApplicationName();
                    if (!string.IsNullOrEmpty(name))
                        return name;
                }

                return mApplicationName;
            }
        }

        public string ConfigFolder {
            get {
                return mConfigFolder;
            }
        }

        public RoleSchemaSettings RoleSchemas {
            get {
                // EnsureInitialized publishes a single instance even if threads race, though the
                // factory may run more than once.
                return LazyInitializer.EnsureInitialized(ref mRoleSchemas, CreateDefaultRoleSchemaSettings);
            }
        }

        private static RoleSchemaSettings CreateDefaultRoleSchemaSettings() {
            // Only the default schema starts Full; the other seven start Empty, so they get only
            // the functions explicitly listed for them.
            return new RoleSchemaSettings {
                    new RoleSchema("default", "总部", RoleSchema.DefaultFunctions.Full),
                    new RoleSchema("by", "购货客户", RoleSchema.DefaultFunctions.Empty),
                    new RoleSchema("ho", "往来客户", RoleSchema.DefaultFunctions.Empty),
                    new RoleSchema("oon", "网上报货", RoleSchema.DefaultFunctions.Empty),
                    new RoleSchema("device", "外部设备", RoleSchema.DefaultFunctions.Empty),
                    new RoleSchema("pd", "供应商", RoleSchema.DefaultFunctions.Empty),
                    new RoleSchema("farmers", "养殖户", RoleSchema.DefaultFunctions.Empty),
                    new RoleSchema("employee", "员工", RoleSchema.DefaultFunctions.Empty)
                };
        }

        internal void ResetRoleSchema() {
            // Clearing the field makes the next RoleSchemas read create a fresh default
            // collection, dropping any functions added to the old one.
            mRoleSchemas = null;
        }

        public static WpfSettings Parse(string configFolder) {
            using (
                var reader = new ForksXmlReader(
                    XmlReader.Create(
                        FS.OpenRead(Path.Combine(configFolder, "wpf.xml")),
                        XmlUtil.GetDefaultReaderSettings()))) {
                string appName = reader.AsString("applicationName");
                DbProviderType dbProvider = reader.AsEnum<DbProviderType>("dbProvider");
                DbmsType dbms = reader.AsEnum<DbmsType>("dbms");
                string viewStateFolder = reader.AsString("viewStateFolder");
                // Read through the indexer rather than AsString, so a missing connectionString can
                // come through as null, while a missing report string becomes empty.
                string connectionString = reader["connectionString"];
                string reportDBConnectionString = reader["reportDBConnectionString"] ?? string.Empty;
                return new WpfSettings(configFolder,
                    viewStateFolder,
                    appName,
                    dbProvider,
                    dbms,
                    connectionString,
                    reportDBConnectionString
                );
            }
        }
    }
}
