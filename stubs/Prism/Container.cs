// Stand-in for Prism's container abstractions: registrations and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Ioc
{
    /// <summary>
    /// Prism's IContainerProvider also resolves with parameters or by registration name; only these
    /// two are here.
    /// </summary>
    public interface IContainerProvider
    {
        T Resolve<T>();
        object Resolve(Type type);
    }

    /// <summary>
    /// Only two registrations are here. Prism's IContainerRegistry also has Register,
    /// RegisterSingleton and others.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance<T>(T instance);
        IContainerRegistry RegisterForNavigation<TView>();
    }

    /// <summary>
    /// Gives a registered instance, else builds the type through its widest public constructor,
    /// resolving each parameter the same way.
    /// </summary>
    public class Container : IContainerRegistry, IContainerProvider
    {
        readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        readonly Dictionary<string, Type> navigationTargets = new Dictionary<string, Type>();

        public IContainerRegistry RegisterInstance<T>(T instance)
        {
            instances[typeof(T)] = instance;
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView>()
        {
            navigationTargets[typeof(TView).Name] = typeof(TView);
            return this;
        }

        internal Type NavigationTarget(string name)
        {
            return navigationTargets.TryGetValue(name, out Type type) ? type : null;
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            if (instances.TryGetValue(type, out object instance))
                return instance;
            if (type.IsInterface || type.IsAbstract)
                throw new InvalidOperationException("Nothing is registered for " + type.FullName);
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
