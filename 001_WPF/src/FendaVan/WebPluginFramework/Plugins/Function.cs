/*
 * Holds the objects built from a plugin's XML descriptor: assemblies, content files, function
 * groups and their functions, feature and menu resources, tiles, profiles and requirements. Each
 * parser reads the attributes of the element the reader currently sits on and usually ends with
 * Skip, leaving the reader past that element. Most parsers cast the ForksXmlReader to
 * PluginXmlReader to call AsDFResString, so they need a reader of that subtype. Comma-separated
 * attributes are split with empty entries dropped and each item trimmed. A Function's index
 * selects one bit of a 64-bit mask, so a set of functions can be stored as a single long.
 */
using System;
using System.Collections.Generic;
using Forks.Utils;
using Forks.Utils.Collections;
using Forks.Utils.IO;

namespace FendaVan.WebPluginFramework.Plugins
{
    /// <summary>
    /// The attribute names Groups as the content property of this class.
    /// </summary>
    [ContentProperty("Groups")]
    public class FunctionGroups
    {
        /// <summary>
        /// Created once and never replaced; callers fill the list through the Groups getter.
        /// </summary>
        readonly IList<FunctionGroup> mGroups = new List<FunctionGroup>();

        public IList<FunctionGroup> Groups { get { return mGroups; } }
    }

    public struct PluginAssembly
    {
        /// <summary>
        /// Only this assembly can build a filled-in value; default(PluginAssembly) has a null
        /// FileName.
        /// </summary>
        internal PluginAssembly(string filename, AssemblyFileTypes types)
        {
            FileName = filename;
            mTypes = types;
        }

        public readonly string FileName;

        //程序集类型
        private readonly AssemblyFileTypes mTypes;

        //获取程序集类型
        public AssemblyFileTypes Types
        {
            get { return mTypes; }
        }

        //ToString方法用于对调试或诊断使用。不应使用它来分析字符串值或用户界面内的字符串外观
        public override string ToString()
        {
            return FileName + " " + Types;
        }
    }

    internal sealed class PluginAssemblyParser
    {
        /// <summary>
        /// Reads the name and type attributes before Skip, because Skip moves the reader off this
        /// element.
        /// </summary>
        public static PluginAssembly Parse(ForksXmlReader reader)
        {
            var result = new PluginAssembly(reader["name"], ParseAssemblyTypes(reader["type"]));
            reader.Skip();
            return result;
        }

        //将<Assembly></Assembly>中的type转化为AssemblyFileTypes类型
        //type有五种类型：“Bo” “Bl” “Web” “Stub” “Native”
        private static AssemblyFileTypes ParseAssemblyTypes(string s)
        {
            var result = AssemblyFileTypes.None;
            if (s != null)
            {
                foreach (var item in s.Split(' '))
                {
                    result |= ParseAssemblyType(item);
                }
            }
            return result;
        }

        private static AssemblyFileTypes ParseAssemblyType(string s)
        {
            // Matching is exact and case-sensitive, so only these lowercase spellings are
            // accepted.
            switch (s)
            {
                case "bo":
                    return AssemblyFileTypes.Bo;
                case "bl":
                    return AssemblyFileTypes.Bl;
                case "web":
                    return AssemblyFileTypes.Web;
                case "stub":
                    return AssemblyFileTypes.Stub;
                case "native":
                    return AssemblyFileTypes.Native;

                case "":
                    return AssemblyFileTypes.None;
            }

            // Any other token, including a differently cased one, ends up here with the token
            // appended to the message.
            throw new WpfException("Internal error: 25101C70-9794-46b1-AB01-1A7F25F341AE " + s);
        }
    }

    public struct PluginContentFile
    {
        //path:文件相对于basePath的路径(因为插件有子路径，所以path中可以包含相对路径信息.)
        private readonly string mPath;
        private readonly bool mOverwrite;

        //文件源路径
        private readonly string mSrcPath;

        /// <summary>
        /// Leaves SrcPath null.
        /// </summary>
        public PluginContentFile(string path, bool overwrite) :
            this(path, overwrite, null)
        {
        }

        public PluginContentFile(string path, bool overwrite, string srcPath)
        {
            mPath = path;
            mSrcPath = srcPath;
            mOverwrite = overwrite;
        }

        public string Path
        {
            get { return mPath; }
        }

        public bool Overwrite
        {
            get { return mOverwrite; }
        }

        public string SrcPath
        {
            get { return mSrcPath; }
        }
    }

    // 描述PluginContent节点中子节点
    internal static class PluginContentFileParser
    {
        //reader执行该方法时，pos均停留在File/Folder节点
        public static PluginContentFile Parse(ForksXmlReader reader)
        {
            string path;
            // The reader must be on a File or Folder element when this is called.
            switch (reader.LocalName)
            {
                //如果节点名称是File
                case "File":
                    path = reader["name"];
                    break;
                //如果节点名称是Folder
                case "Folder":
                    path = reader["name"];
                    //如果Path的最后一个字符不是/或\，则为Path加上/
                    char dirChar = path[path.Length - 1];
                    // Folder paths always end in a separator, so "img" becomes "img/" while "img/"
                    // and "img\" are kept as they are; this lets a folder be told apart from a
                    // file by its last character.
                    if (!(dirChar == System.IO.Path.AltDirectorySeparatorChar
                        || dirChar == System.IO.Path.DirectorySeparatorChar))
                        path += "/";
                    break;
                default:
                    PCheck.Fail("不能处理'" + reader.LocalName + "'节点");
                    // The throw ends this branch even if PCheck.Fail returns, which also lets the
                    // compiler treat path as assigned below the switch.
                    throw new WpfException("Internal error: 7ece1a85-adf7-499f-9c4c-d7be79b96667");
            }
            var overwrite = reader.AsBoolean("overwrite", true);
            // srcPath is optional; when it is absent the file keeps whatever the reader's indexer
            // returns for a missing attribute.
            var result = new PluginContentFile(path, overwrite, reader["srcPath"]);
            reader.Skip();
            return result;
        }
    }

    // Function对应于PluginXml.Functions.FunctionGroup.Function
    public class Function
    {
        //存储权限名称

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability",
                                                         "CA1819:PropertiesShouldNotReturnArrays")]
        public IList<string> RoleSchemas = new List<string>(0);

        //构造方法,给权限赋初值
        public Function()
        {
            // Goes through the Index setter, so BitMask becomes 1L << 0 = 1.
            Index = 0;
        }

        // 给功能的名称和索引赋值
        internal Function(string aName, byte anIndex)
        {
            // Name is set first so that the range error thrown by the Index setter can name the
            // function.
            Name = aName;
            Index = anIndex;
        }

        //权限名
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        //权限对应的索引
        public byte Index
        {
            get { return mIndex; }
            set
            {
                // C# masks a long shift count to its low six bits, so 1L << 64 would give 1 again
                // and clash with index 0; stopping at 64 keeps every index on its own bit.
                if (value >= 64)
                {
                    throw new WpfException(
                        "权限'{0}'的Index '{1}'超出范围[0..64]",
                        Name, value);
                }

                mIndex = value;
                //BitMask
                mBitMask = (long)(1L << value);
            }
        }

        public long BitMask
        {
            get { return mBitMask; }
        }

        /// <summary>
        /// Stays null unless it is set, as the parser does.
        /// </summary>
        public IList<string> Features { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The initializer first runs the default constructor (Index 0, mask 1) and then overwrites
        /// the mask with 0, so Empty has Index 0 yet grants no bit.
        /// </summary>
        public static readonly Function Empty = new Function
        {
            mBitMask = 0,
        };

        string mName;
        byte mIndex;

        //bitmask
        long mBitMask;
    }

    // 对应于PluginXml.Functions.FunctionGroup,也可以说是FunctionGroups中的一项
    [ContentProperty("Functions")]
    public class FunctionGroup
    {
        /// <summary>
        /// The parser replaces this list with the array read from the roleSchemas attribute.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability",
                                                         "CA1819:PropertiesShouldNotReturnArrays")]
        public IList<string> RoleSchemas = new List<string>(0);

        readonly IList<Function> mFunctions = new List<Function>();

        /// <summary>
        /// A group built from markup starts with an empty name.
        /// </summary>
        public FunctionGroup() :
            this("")
        {
        }

        internal FunctionGroup(string name)
        {
            mName = name;
        }

        //功能群的名称
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        //Features
        public IList<string> Features { get; set; }

        //这个属性通过内部的add方法对 <function/>进行了赋值
        public IList<Function> Functions { get { return mFunctions; } }

        string mName;
    }

    /// <summary>
    /// Identity has no setter call in the parser below, so it stays null after parsing unless set
    /// elsewhere.
    /// </summary>
    public class PluginFeatureResource
    {
        //获取或设置功能Feature的Identity
        public string Identity { get; set; }

        //获取或设置功能Feature的ID
        public string ID { get; set; }

        //获取或设置功能Feature的name
        public string Name { get; set; }

        //获取或设置功能Feature的Requires
        public IList<string> Requires { get; set; }

        //判断操作资源名称是否符合要求
        public static bool MatchName(string resourceName)
        {
            // Reuses the menu resource pattern, so feature and menu resource names follow the same
            // format.
            return PluginMenuResource.MatchName(resourceName);
        }

        public PluginFeatureResource()
        {
            // Starts from CollectionUtil.GetNullList rather than null; Parse replaces it with the
            // parsed names.
            Requires = CollectionUtil.GetNullList<string>();
        }
    }

    // <BizFeature id="0802" name="$appName_plugins_规划建模_模型参数_locale.$appName_plugins_规划建模_模型参数_0802">
    // <Requires>BizFeature0801</Requires>
    // </BizFeature>

    //静态类
    internal static class PluginFeatureResourceParser
    {
        /// <summary>
        /// Reads every attribute first and only then calls Skip, which moves the reader past this
        /// element.
        /// </summary>
        public static PluginFeatureResource Parse(ForksXmlReader reader)
        {
            var result = new PluginFeatureResource();
            //获取<BizFeature id="0802" name="$appName_plugins_规划建模_模型参数_0802">中id的值
            result.ID = reader["id"] ?? "";//若reader["id"]为null,使用result.ID = "";
            //获取<BizFeature id="0802" name="$appName_plugins_规划建模_模型参数_0802">中name的值
            result.Name = ((PluginXmlReader)reader).AsDFResString("name");
            //获取<BizFeature id="0802" name="$appName_plugins_规划建模_模型参数_0802">中的requires(只解析一级资源)
            result.Requires = PluginMenuResourceParser.ParseNames(reader, "requires");
            reader.Skip();
            return result;
        }
    }

    internal static class PluginFunctionGroupParser
    {
        /// <summary>
        /// The reader must be on a FunctionGroup element; its attributes are read before
        /// ParseItems, because ParseItems moves the reader into the child elements, after which
        /// these attributes are no longer the current ones.
        /// </summary>
        public static FunctionGroup Parse(ForksXmlReader reader)
        {
            //在一开始时,reader.LocalName == “FunctionGroup”

            //将<FunctionGroup></FunctionGroup>里的name转化为FunctionGroup的功能群组名称.
            var name = ((PluginXmlReader)reader).AsDFResString("name");
            var features = ParseStringArray(reader, "features");
            var roleSchemas = ParseStringArray(reader, "roleSchemas");
            var result = new FunctionGroup(name) { Features = features, RoleSchemas = roleSchemas };
            //ParseItems:用于解析多个重复的节点，将reader的结果放入<FunctionGroup>Functions</FunctionGroup>.

            //PluginFunctionParser.Parse方法：
            //用于描述<FunctionGroup>里面的<Function></Function>
            foreach (var item in reader.ParseItems(PluginFunctionParser.Parse))
                result.Functions.Add(item);
            return result;
        }

        //解析features和roleSchemas
        private static string[] ParseStringArray(ForksXmlReader reader, string attrName)
        {
            // A missing attribute gives the shared empty array; otherwise "a, b,,c" splits into
            // "a", " b", "c" and trimming gives "a", "b", "c".
            var s = ((PluginXmlReader)reader).AsDFResString(attrName, null);
            if (s == null)
                return Array<string>.Empty;
            //返回用,分割的字符串数组
            var aa = s.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            //去掉数组字符串前后空格
            for (var i = 0; i < aa.Length; ++i)
                aa[i] = aa[i].Trim();
            return aa;
        }
    }

    internal static class PluginFunctionParser
    {
        /// <summary>
        /// The reader must be on a Function element; it has no children, so Skip alone moves past
        /// it.
        /// </summary>
        public static Function Parse(ForksXmlReader reader)
        {
            //reader.LocalName == "Function"
            //将<Function></Function>中的name转化为权限名.
            var name = ((PluginXmlReader)reader).AsDFResString("name");
            //将<Function></Function>中的index转化为索引.
            var index = reader.AsByte("index");
            var features = ParseStringArray(reader, "features");
            var roleSchemas = ParseStringArray(reader, "roleSchemas");
            reader.Skip();
            // The constructor sets Index through its setter, so an out-of-range index throws here,
            // after the reader has already skipped the element.
            return new Function(name, index)
            {
                Features = features,
                RoleSchemas = roleSchemas,
            };
        }

        //解析features和roleSchemas
        private static string[] ParseStringArray(ForksXmlReader reader, string attrName)
        {
            var s = ((PluginXmlReader)reader).AsDFResString(attrName, null);
            if (s == null)
                return Array<string>.Empty;
            //返回用,分割的字符串数组
            var aa = s.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            //去掉数组字符串前后空格
            for (var i = 0; i < aa.Length; ++i)
                aa[i] = aa[i].Trim();
            return aa;
        }
    }

    // 本类解析PluginXml.Hippo.Tile，对应于Tile节点;
    public class PluginHippoTileParser
    {
        /// <summary>
        /// Most attributes are copied as raw strings; only roles and features are split into lists.
        /// </summary>
        public static PluginHippoTile Parse(ForksXmlReader reader)
        {
            var menu = new PluginHippoTile();
            menu.ID = reader["id"];
            menu.Title = reader["title"];
            menu.Path = reader["path"];
            menu.Type = reader["type"];
            menu.Icon = reader["icon"];
            menu.Roles = PluginMenuResourceParser.ParseNames(reader, "roles");
            menu.Features = PluginMenuResourceParser.ParseNames(reader, "features");
            menu.TargetSystem = reader["targetSystem"];
            reader.Skip();
            return menu;
        }
    }

    [Serializable]
    public class PluginMenuResource
    {
        /// <summary>
        /// Expects letters, digits or underscores, then a dot, then exactly four digits:
        /// "model_params.0802" matches, while "model.802" and "0802" do not.
        /// </summary>
        public static bool MatchName(string resourceName)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(
                resourceName, @"^[a-zA-Z_0-9]+\.\d{4}$");
        }

        public PluginMenuResource()
        {
            // Roles and Features start out non-null, but RoleSchemas has no initial value; Parse
            // assigns it.
            Roles = CollectionUtil.GetNullList<string>();
            Features = CollectionUtil.GetNullList<string>();
        }

        public string ID {get; set;}

        public string Identity {get; set;}

        public string Name {get; set;}

        public string Url {get; set;}

        public IList<string> Roles {get; set;}

        public IList<string> Features { get; set; }

        public IList<string> RoleSchemas {get; set;}

        /// <summary>
        /// An empty RoleSchemas list enables every schema; otherwise only exact, case-sensitive
        /// entries count, so ["Admin"] enables "Admin" but not "admin".
        /// </summary>
        public bool RoleSchemaEnabled(string roleSchema)
        {
            //编写插件的用户并没有设置权限，则此权限可用
            //设置了权限，则只有列出的权限可用
            return RoleSchemas.Count == 0
                   || RoleSchemas.IndexOf(roleSchema) >= 0;
        }

        public string Client { get; set; }

        /// <summary>
        /// 获取或设置该菜单项的小图标路径
        /// </summary>
        public string IconUrl { get; set; }

        public string IconName { get; set; }

        public string DynamicProvider { get; set; }

        public string ProviderArgument { get; set; }

        public string Overlay { get; set; }

        /// <summary>
        /// 是否属于移动端菜单
        /// </summary>
        public bool IsMobileMenu
        {
            get
            {
                return this.Client == "Mobile";
            }
        }

        /// <summary>
        /// 是否属于PC端菜单
        /// </summary>
        public bool IsPCMenu
        {
            get
            {
                // A null or empty Client counts as PC, which matches the default that Parse
                // applies.
                return this.Client == "PC" || string.IsNullOrEmpty(this.Client);
            }
        }

        /// <summary>
        /// 是否属于工具Pad端菜单
        /// </summary>
        public bool IsPadMenu
        {
            get
            {
                return this.Client == "Pad";
            }
        }

        /// <summary>
        ///  检查是否与指定的相对路径一致
        /// </summary>
        /// <param name="relativePath">有效格式：/hippora/pluginrsc.aspx?resid=xxx&xxx=xxx </param>
        /// <returns>相等返回true</returns>
        internal bool MatchRelativePath(string relativePath)
        {
            // A missing Url never matches.
            if (string.IsNullOrEmpty(this.Url))
                return false;

            // True when relativePath occurs anywhere in Url, not only when the two are equal.
            return this.Url.IndexOf(relativePath) >= 0;
        }
    }

    //静态类
    internal static class PluginMenuResourceParser
    {
        public static PluginMenuResource Parse(
            ForksXmlReader reader)
        {
            var result = new PluginMenuResource();
            // Only id is read through AsString; the other plain attributes use the indexer.
            result.ID = reader.AsString("id");
            result.Name = ((PluginXmlReader)reader).AsDFResString("name");
            result.Overlay = reader["overlay"];
            result.ProviderArgument = reader["providerArgument"];
            result.DynamicProvider = reader["dynamicProvider"];
            result.Url = reader["url"];
            result.Features = ParseNames(reader, "features");
            result.Roles = ParseNames(reader, "roles");
            result.RoleSchemas = ParseNames(reader, "roleSchemas");
            result.Client = reader["client"];
            // An absent or empty client attribute is stored as "PC", so parsed menus always have a
            // Client.
            if (string.IsNullOrEmpty(result.Client))
            {
                result.Client = "PC";
            }
            result.IconUrl = reader["iconUrl"];
            result.IconName = reader["iconName"];
            reader.Skip();
            return result;
        }

        /// <summary>
        /// Builds the provider named by typeName: with no argument it needs a parameterless
        /// constructor, with an argument it needs a constructor that takes one string.
        /// </summary>
        internal static IDynamicMenu AsDynamic(string typeName, string argument)
        {
            try
            {
                //全局变量中设置了disableDynamicMenu，则构造空菜单
                if(Config.GlobalVars.ContainsKey("disableDynamicMenu"))
                {
                    return new EmptyDynamicMenu();
                }
                //如果没有指定动态参数
                if (argument == null)
                {
                    // Type.GetType with true throws TypeLoadException for an unknown name instead
                    // of returning null.
                    return (IDynamicMenu)Activator.CreateInstance(Type.GetType(typeName, true));
                }
                //指定了参数
                else
                {
                    return (IDynamicMenu)Activator.CreateInstance(Type.GetType(typeName, true), argument);
                }
            }
            catch (TypeLoadException e)
            {
                throw new WpfException(e, "找不到动态菜单类'{0}'", typeName);
            }
            catch (InvalidCastException e)
            {
                throw new WpfException(e, "'{0}'被注册为动态菜单类，但没有实现IDynamicMenu", typeName);
            }
            catch (MissingMethodException e)
            {
                if (argument == null)
                {
                    throw new WpfException(e, "动态菜单类'{0}'需要默认构造函数", typeName);
                }
                else
                {
                    throw new WpfException(e, "动态菜单类'{0}'需要.ctor(string argument)样式的构造函数", typeName);
                }
            }
        }

        /// <summary>
        /// Unlike ParseStringArray, an empty string also gives the shared empty array; otherwise
        /// items are split on commas and trimmed.
        /// </summary>
        internal static string[] ParseNames(ForksXmlReader reader, string nodeName)
        {
            var s = ((PluginXmlReader)reader).AsDFResString(nodeName, null);
            if (string.IsNullOrEmpty(s))
                return Array<string>.Empty;

            var aa = s.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (var i = 0; i < aa.Length; ++i)
                aa[i] = aa[i].Trim();
            return aa;
        }
    }

    // Profile 
    public class PluginProfile
    {
        public PluginProfile(string type)
        {
            mProfileTypeName = type;
        }

        public string ProfileTypeName
        {
            get { return mProfileTypeName; }
        }

        /// <summary>
        /// The name is resolved on every access, with no cache; an unknown name makes GetType
        /// return null, and PCheck.IsNotNull reports it.
        /// </summary>
        public System.Type Type
        {
            get
            {
                Type t = System.Type.GetType(ProfileTypeName, false);
                PCheck.IsNotNull(t, "无法找到插件中定义的Profile类型: '{0}'", ProfileTypeName);
                return t;
            }
        }

        internal static PluginProfile Parse(PluginXmlReader reader)
        {
            var result = new PluginProfile(reader["type"]);
            reader.Skip();
            return result;
        }

        readonly string mProfileTypeName;
    }

    // 对应于PluginXml.Profiles
    public class PluginProfiles
    {
        public readonly PluginProfile User;
        public readonly PluginProfile Unit;

        internal PluginProfiles(PluginProfile user, PluginProfile unit)
        {
            User = user;
            Unit = unit;
        }

        /// <summary>
        /// An empty Profiles element or a missing child leaves that profile null; if a child
        /// appears twice, the later one wins.
        /// </summary>
        internal static PluginProfiles Parse(PluginXmlReader reader)
        {
            PluginProfile userProfile = null;
            PluginProfile unitProfile = null;
            if (!reader.IsEmptyElement)
            {
                // Read moves to the first child; each PluginProfile.Parse skips its element, so
                // the loop goes on until the first node that is not an element.
                reader.Read();
                while (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "UserProfile":
                            userProfile = PluginProfile.Parse(reader);
                            continue;
                        case "UnitProfile":
                            unitProfile = PluginProfile.Parse(reader);
                            continue;
                    }
                    // Any other child element is rejected.
                    PCheck.Fail("不能解析'" + reader.LocalName + "'节点");
                    throw new WpfException("Internal error: 817ee779-03c5-4a80-84b9-a8de19d9d040");
                }
            }
            // Moves past the closing tag, or past the empty element, so the reader ends after
            // Profiles.
            reader.Skip();
            return new PluginProfiles(userProfile, unitProfile);
        }
    }

    //解析依赖关系
    public struct PluginRequire
    {
        //插件名称
        public readonly string Name; // may be plugin or feature

        //版本等级.
        //当注册一个插件时，本插件的版本必须大于等于依赖的插件
        public readonly string Version; // PluginName.Version > RequirePluginVersion ?

        public PluginRequire(string name, string version)
        {
            Name = name;
            Version = version;
        }
    }

    internal sealed class PluginRequireParser
    {
        public static PluginRequire Parse(ForksXmlReader reader)
        {
            // name goes through the indexer, while version is read with AsString.
            var result = new PluginRequire(reader["name"], reader.AsString("version"));
            reader.Skip();
            return result;
        }
    }
}
