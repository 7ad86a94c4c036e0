/*
 * Puts a dependency-injection container behind IDiContainer and lets the process choose the
 * implementation through a provider set on DiContainerFactory. The registration methods return a
 * container, so calls can be chained.
 */
using System;
using System.Collections.Generic;

namespace VallaLio.Seed.Dependency
{
    public interface IDiContainer
    {
        TSearchedType Resolve<TSearchedType>();

        object Resolve(Type typeService);

        object Resolve(Type typeService, string configName);

        TSearchedType Resolve<TSearchedType>(string configName);

        bool IsRegistered<TSearchedType>();

        bool IsRegistered(Type typeService);

        bool IsRegistered(Type typeService, string configName);

        bool IsRegistered<TSearchedType>(string configName);

        IDiContainer BeginScope();

        IDiContainer RegisterInstance(Type t, object instance);

        IDiContainer RegisterInstance<TInterface>(TInterface instance);

        IDiContainer RegisterType(Type t);

        IEnumerable<object> ResolveAll(Type serviceType);

        IEnumerable<T> ResolveAll<T>();
    }

    public interface IDiContainerProvider
    {
        IDiContainer Create(string configureName = null);
    }

    /// <summary>
    /// Hands out the containers its provider creates; RootContainer is the one kept for the process.
    /// </summary>
    public static class DiContainerFactory
    {
        static IDiContainerProvider provider;
        static IDiContainer rootContainer;
        static readonly object ThisLock = new object();

        /// <summary>
        /// Setting a new provider drops the cached root container, so the next RootContainer read
        /// builds one from the new provider.
        /// </summary>
        public static void SetProvider(IDiContainerProvider containerProvider)
        {
            lock (ThisLock)
            {
                provider = containerProvider;
                rootContainer = null;
            }
        }

        public static IDiContainer RootContainer
        {
            get
            {
                // The lock makes the lazy creation happen once even when several threads read it
                // at the same time; SetProvider must run first, or provider is null.
                lock (ThisLock)
                    return rootContainer ?? (rootContainer = provider.Create());
            }
        }

        public static IDiContainer DiContainer(string configureName = null)
        {
            // Unlike RootContainer, each call creates a new container and nothing is cached.
            return provider.Create(configureName);
        }
    }
}
