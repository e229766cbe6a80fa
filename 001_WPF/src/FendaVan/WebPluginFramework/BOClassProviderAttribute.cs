/*
 * Tags provider classes; BOClassAttribute.GetBOClasses checks this tag through IsDefined and adds
 * the classes each provider returns.
 */
using System;
using System.Reflection;

namespace FendaVan.WebPluginFramework
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BOClassProviderAttribute : Attribute
    {
        public static bool IsDefined(Type type)
        {
            return Attribute.IsDefined(type, typeof(BOClassProviderAttribute));
        }
    }
}
