/*
 * Holds the data for one HIPPO application lane as a plain mutable record, where each property
 * reads and writes its own private field with no validation, defaults or logic.
 */
using System;
using System.Collections.Generic;

namespace FendaVan.WebPluginFramework
{
    /// <summary>
    /// HIPPO应用程序泳道
    /// </summary>
    public class PluginHippoTile
    {
        /// <summary>
        /// HIPPO应用程序泳道ID
        /// </summary>
        public string ID
        {
            get { return m_ID; }
            // Any value is stored as given, including null or empty, and nothing checks that IDs
            // are unique across tiles.
            set { m_ID = value; }
        }
        private string m_ID;

        /// <summary>
        /// 标题名称
        /// </summary>
        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }
        private string m_Title;

        /// <summary>
        /// 连接路径
        /// </summary>
        public string Path
        {
            get { return m_Path; }
            set { m_Path = value; }
        }
        private string m_Path;

        /// <summary>
        /// 图标名称
        /// </summary>
        public string Icon
        {
            get { return m_Icon; }
            set { m_Icon = value; }
        }
        private string m_Icon;

        /// <summary>
        /// 图标路径
        /// </summary>
        public string IocnETag
        {
            get { return m_IocnEtag; }
            set { m_IocnEtag = value; }
        }
        private string m_IocnEtag;

        /// <summary>
        /// 泳道类型
        /// </summary>
        public string Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
        private string m_Type;

        /// <summary>
        /// 角色
        /// </summary>
        public IList<string> Roles
        {
            // Stays null until a list is assigned, so callers must check before enumerating or
            // adding roles.
            get { return m_Roles; }
            // The assigned list reference is kept, so later changes made through the caller's list
            // show up here.
            set { m_Roles = value; }
        }
        private IList<string> m_Roles;
        
        /// <summary>
        /// 功能
        /// </summary>
        public IList<string> Features
        {
            get { return m_Features; }
            // Like Roles, this list is shared with whoever assigned it and is null if never set.
            set { m_Features = value; }
        }
        private IList<string> m_Features;

        /// <summary>
        /// 目标系统
        /// </summary>
        public string TargetSystem
        {
            get { return m_TargetSystem; }
            set { m_TargetSystem = value; }
        }
        private string m_TargetSystem;

    }
}
