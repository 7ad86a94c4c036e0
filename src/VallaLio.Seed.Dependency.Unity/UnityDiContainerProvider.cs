using Unity;
using Microsoft.Practices.Unity.Configuration;
using System.Configuration;

namespace VallaLio.Seed.Dependency.Unity
{
    /// <summary>
    /// Generate instances of dependency injection container thread safe
    /// </summary>
    public class UnityDiContainerProvider : IDiContainerProvider
    {
        /// <summary>
        /// Generate instances of container
        /// </summary>
        /// <param name="configureName">Configured name into application configuration file</param>
        public IDiContainer Create(string configureName = null)
        {
            // Every call builds a fresh container, so nothing is shared between callers and
            // concurrent calls do not interfere.
            IUnityContainer container = new UnityContainer();

            UnityConfigurationSection section = ConfigurationManager.GetSection("unity") as UnityConfigurationSection;
            // Without a "unity" section the container is returned empty, and every Resolve on it
            // fails with "ConfigurationNotExists".
            if (section != null)
            {
                // Null, empty or whitespace names all load the unnamed default container element;
                // any other name must match a container element in the section.
                if (string.IsNullOrWhiteSpace(configureName))
                {
                    section.Configure(container);
                }
                else
                {
                    section.Configure(container, configureName);
                }
            }

            return new UnityDiContainer(container);
        }
    }
}
