/*
 * Decides whether a type is a business object by reading its BOClassAttribute, then scans an
 * assembly's exported types, yielding marked classes plus every type that tagged provider classes
 * return.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Forks.Utils;

namespace FendaVan.WebPluginFramework
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BOClassAttribute : Attribute
    {
        private bool mExclude;

        public bool Exclude
        {
            get
            {
                return this.mExclude;
            }
            set
            {
                this.mExclude = value;
            }
        }

        /// <summary>
        /// Returns true only when the attribute is present and Exclude is false, so unmarked and
        /// excluded types both give false.
        /// </summary>
        public static bool IsBo(Type t)
        {
            BOClassAttribute attribute = ReflectionUtil.GetAttribute<BOClassAttribute>(t);
            if (attribute == null)
            {
                return false;
            }
            return !attribute.Exclude;
        }
        
        public static IEnumerable<Type> GetBOClasses(Assembly asm)
        {
            foreach (Type type in asm.GetExportedTypes())
            {
                // Abstract types are skipped both as business objects and as providers.
                if (type.IsAbstract)
                {
                    continue;
                }

                if (type.IsClass && IsBo(type))
                {
                    yield return type;
                }

                if (BOClassProviderAttribute.IsDefined(type))
                {
                    // Activator.CreateInstance needs a parameterless constructor and the cast
                    // needs IBOClassProvider; either failing throws during enumeration, and
                    // provider results skip the IsBo check.
                    IBOClassProvider provider = (IBOClassProvider)Activator.CreateInstance(type);
                    foreach (Type providedType in provider.GetBOClasses())
                    {
                        yield return providedType;
                    }
                }
            }
        }
    }
}
