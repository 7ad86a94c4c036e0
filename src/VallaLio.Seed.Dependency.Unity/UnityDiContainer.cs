using VallaLio.Seed.ExceptionHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Unity.Lifetime;

namespace VallaLio.Seed.Dependency.Unity
{
    /// <summary>
    /// Dependency injection container based on Unity
    /// </summary>
    public class UnityDiContainer : IDiContainer, IDisposable
    {
        private readonly IUnityContainer unityContainer;

        public UnityDiContainer(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer;
        }

        /// <summary>
        /// Integral method to resolve service implementation for a given service
        /// </summary>
        /// <typeparam name="TSearchedType">Generic type</typeparam>
        /// <returns>Reference to instance implementation</returns>
        public TSearchedType Resolve<TSearchedType>()
        {
            // Checking first turns an unregistered type into an AppException with code
            // "ConfigurationNotExists" instead of letting Unity try to build the type itself.
            if (!unityContainer.IsRegistered<TSearchedType>())
                throw new AppException($"El tipo [{typeof(TSearchedType).Name}] no esta configurado en el repositorio de dependencias.", "ConfigurationNotExists");

            return unityContainer.Resolve<TSearchedType>();
        }

        /// <summary>
        /// Method to explicit resolve service implementation for a given service
        /// </summary>
        /// <param name="typeService">Type to resolve</param>
        /// <returns>Object type implementation</returns>
        public object Resolve(Type typeService)
        {
            // Goes through this class's IsRegistered, which checks the container and its parents,
            // so a type registered only in a parent scope still resolves here.
            if (!IsRegistered(typeService))
                throw new AppException($"El tipo [{typeService.Name}] no esta configurado en el repositorio de dependencias.", "ConfigurationNotExists");

            return unityContainer.Resolve(typeService);
        }

        /// <summary>
        /// Method to explicit resolve service implementation for a given service
        /// </summary>
        /// <param name="typeService">Type to resolve</param>
        /// <returns>Reference to instance implementation</returns>
        public object Resolve(Type typeService, string configName)
        {
            // A registration under a different name does not count; the type must be registered
            // under exactly this configName.
            if (!IsRegistered(typeService, configName))
                throw new AppException($"El tipo [{typeService.Name}] no esta configurado en el repositorio de dependencias.", "ConfigurationNotExists");

            return unityContainer.Resolve(typeService, configName);
        }

        /// <summary>
        /// Method to resolve named service implementation for a given service
        /// </summary>
        /// <typeparam name="TSearchedType">Generic type</typeparam>
        /// <param name="configName">Register configured name</param>
        /// <returns>Reference to instance implementation</returns>
        public TSearchedType Resolve<TSearchedType>(string configName)
        {
            if (!unityContainer.IsRegistered<TSearchedType>(configName))
                throw new AppException($"El tipo [{typeof(TSearchedType).Name}], configuración [{configName}] no esta configurado en el repositorio de dependencias.", "ConfigurationNotExists");

            return unityContainer.Resolve<TSearchedType>(configName);
        }

        /// <summary>
        /// Check if exists an implementation for a given service searching into all inherited registered contexts
        /// </summary>
        /// <typeparam name="TSearchedType">Search service</typeparam>
        public bool IsRegistered<TSearchedType>()
        {
            return unityContainer.IsRegistered<TSearchedType>();
        }

        /// <summary>
        /// Check if exists an implementation for a given service searching into all inherited registered contexts
        /// </summary>
        public bool IsRegistered(Type typeService)
        {
            return unityContainer.IsRegistered(typeService);
        }

        /// <summary>
        /// Check if exists an implementation for a given service searching into all inherited registered contexts
        /// </summary>
        public bool IsRegistered(Type typeService, string configName)
        {
            return unityContainer.IsRegistered(typeService, configName);
        }

        /// <summary>
        /// Check if exists an implementation for a given service searching into all inherited registered contexts
        /// </summary>
        /// <typeparam name="TSearchedType">Search service</typeparam>
        /// <param name="configName">Register configured name</param>
        public bool IsRegistered<TSearchedType>(string configName)
        {
            return unityContainer.IsRegistered<TSearchedType>(configName);
        }

        /// <summary>
        /// Begins a new scope, allowing to register subsequent objects
        /// Resolving any isolated service under the current scope searches in parent scopes until root scope get reached
        /// </summary>
        public IDiContainer BeginScope()
        {
            // The child sees all parent registrations, but registrations made on it stay local, so
            // the scope can override parent entries without changing them.
            var child = this.unityContainer.CreateChildContainer();
            // The returned scope owns the child container; disposing it disposes only the child,
            // not this container.
            return new UnityDiContainer(child);
        }

        /// <summary>
        /// Generic object creation
        /// </summary>
        /// <param name="t">Generic type</param>
        /// <param name="instance">Instance value</param>
        public IDiContainer RegisterInstance(Type t, object instance)
        {
            unityContainer.RegisterInstance(t, instance);
            // Returning this lets registrations be chained on the same container.
            return this;
        }

        /// <summary>
        /// Generic Register
        /// </summary>
        /// <param name="instance">Instance value</param>
        public IDiContainer RegisterInstance<TInterface>(TInterface instance)
        {
            // The registration key is the static type TInterface, not the runtime type of the
            // instance.
            unityContainer.RegisterInstance(instance);
            return this;
        }

        public IDiContainer RegisterType(Type t)
        {
            unityContainer.RegisterType(t);
            return this;
        }

        public IEnumerable<object> ResolveAll(Type serviceType)
        {
            // An unregistered type yields an empty list rather than an exception, unlike Resolve.
            if (!unityContainer.Registrations.Any(r => r.RegisteredType == serviceType))
                return new List<object>();

            return unityContainer.ResolveAll(serviceType);
        }

        public IEnumerable<T> ResolveAll<T>()
        {
            // ResolveAll returns only named registrations, so a type registered only without a
            // name passes this check but can still return an empty sequence.
            if (!unityContainer.Registrations.Any(r => r.RegisteredType == typeof(T)))
                return new List<T>();

            return unityContainer.ResolveAll<T>();
        }

        #region IDisposable Support

        public void Dispose()
        {
            // Disposing also disposes the instances whose lifetime this container manages, so call
            // it only once nothing else still uses them.
            unityContainer.Dispose();
        }

        #endregion
    }
}
