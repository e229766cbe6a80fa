/*
 * Attribute that can only be applied to classes, carrying one boolean Exclude flag, false unless
 * set.
 */
using System;

namespace FendaVan.WebPluginFramework
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BOExportAttribute : Attribute
    {
        private bool mExclude;

        public bool Exclude
        {
            get { return this.mExclude; }
            set { this.mExclude = value; }
        }
    }
}
