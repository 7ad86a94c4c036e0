// Stand-in for the Unity.Configuration package's UnityConfigurationSection, written for this project; covers only what the project's App.config uses.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace Microsoft.Practices.Unity.Configuration
{
    /// <summary>
    /// The &lt;unity&gt; configuration section: named containers holding type registrations.
    /// </summary>
    /// <remarks>
    /// Supported markup: &lt;container name="optional"&gt; elements, each with
    /// &lt;register type="..." mapTo="optional" name="optional"&gt; elements, each with an optional
    /// &lt;lifetime type="..."/&gt; and zero or more &lt;property name="..." dependencyName="optional"/&gt;.
    /// Type names are resolved when a container is configured, not when the section is read.
    /// </remarks>
    public class UnityConfigurationSection : ConfigurationSection
    {
        private readonly Dictionary<string, XElement> containers = new Dictionary<string, XElement>();

        /// <summary>
        /// Applies the registrations of the unnamed container element to <paramref name="container"/>.
        /// </summary>
        public void Configure(IUnityContainer container)
        {
            Configure(container, string.Empty);
        }

        /// <summary>
        /// Applies the registrations of the container element named <paramref name="configuredContainerName"/>
        /// to <paramref name="container"/>.
        /// </summary>
        /// <exception cref="ArgumentException">No container element has that name.</exception>
        public void Configure(IUnityContainer container, string configuredContainerName)
        {
            if (container == null) throw new ArgumentNullException(nameof(container));

            string key = configuredContainerName ?? string.Empty;
            if (!containers.TryGetValue(key, out XElement containerElement))
                throw new ArgumentException(
                    $"The container named \"{key}\" is not defined in this configuration section.",
                    nameof(configuredContainerName));

            foreach (XElement register in containerElement.Elements("register"))
                Register(container, register);
        }

        /// <summary>
        /// Reads the section's XML, checking its shape; types are not loaded here.
        /// </summary>
        protected override void DeserializeSection(XmlReader reader)
        {
            XElement root = XElement.Load(reader);
            containers.Clear();

            foreach (XElement element in root.Elements())
            {
                // Any root child other than a container element throws here, unlike Unity, whose
                // section also accepts alias, namespace, assembly and extension elements.
                Check(element, "container");
                string name = (string)element.Attribute("name") ?? string.Empty;
                if (containers.ContainsKey(name))
                    throw Error($"The container named \"{name}\" is defined more than once.");

                foreach (XElement register in element.Elements())
                {
                    Check(register, "register");
                    Required(register, "type");
                    foreach (XElement child in register.Elements())
                    {
                        // Any child other than lifetime must be a property element, so constructor
                        // and method elements throw here, although Unity accepts them.
                        if (child.Name.LocalName == "lifetime") Required(child, "type");
                        else Required(Check(child, "property"), "name");
                    }
                }

                containers.Add(name, element);
            }
        }

        private static void Register(IUnityContainer container, XElement register)
        {
            Type from = LoadType(register, (string)register.Attribute("type"));
            string mapTo = (string)register.Attribute("mapTo");
            Type to = string.IsNullOrEmpty(mapTo) ? from : LoadType(register, mapTo);
            string name = (string)register.Attribute("name");
            if (name == string.Empty) name = null;

            ITypeLifetimeManager lifetime = null;
            XElement lifetimeElement = register.Element("lifetime");
            if (lifetimeElement != null)
                lifetime = CreateLifetime(lifetimeElement);

            var members = new List<InjectionMember>();
            foreach (XElement property in register.Elements("property"))
            {
                string propertyName = (string)property.Attribute("name");
                PropertyInfo info = to.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (info == null || !info.CanWrite)
                    throw Error($"The type {to.FullName} has no public settable property \"{propertyName}\".");

                string dependencyName = (string)property.Attribute("dependencyName");
                if (dependencyName == string.Empty) dependencyName = null;
                // A property's value and dependencyType attributes and any nested elements are
                // ignored here, unlike Unity, which uses them to choose the injected value.
                members.Add(new InjectionProperty(propertyName, new ResolvedParameter(info.PropertyType, dependencyName)));
            }

            container.RegisterType(from, to, name, lifetime, members.ToArray());
        }

        private static ITypeLifetimeManager CreateLifetime(XElement element)
        {
            string typeName = (string)element.Attribute("type");
            // Only these four aliases are known. Unity also knows "external" and "perresolve",
            // which here go to Type.GetType and fail to load.
            switch (typeName)
            {
                case "singleton": return new ContainerControlledLifetimeManager();
                case "transient": return new TransientLifetimeManager();
                case "hierarchical": return new HierarchicalLifetimeManager();
                case "perthread": return new PerThreadLifetimeManager();
            }

            Type type = LoadType(element, typeName);
            if (!(Activator.CreateInstance(type, nonPublic: true) is ITypeLifetimeManager lifetime))
                throw Error($"The lifetime type {type.FullName} does not implement {typeof(ITypeLifetimeManager).FullName}.");
            return lifetime;
        }

        private static Type LoadType(XElement element, string typeName)
        {
            try
            {
                // Names are resolved only through Type.GetType, so a type outside mscorlib and
                // this assembly needs its assembly-qualified name, while Unity also resolves
                // aliases and declared namespaces.
                return Type.GetType(typeName, throwOnError: true);
            }
            catch (Exception e) when (e is TypeLoadException || e is System.IO.IOException || e is BadImageFormatException)
            {
                throw Error($"The type \"{typeName}\" could not be loaded: {e.Message}", e);
            }
        }

        private static XElement Check(XElement element, string expectedName)
        {
            if (element.Name.LocalName != expectedName)
                throw Error($"Unrecognized element <{element.Name.LocalName}>; expected <{expectedName}>.");
            return element;
        }

        private static void Required(XElement element, string attribute)
        {
            if (string.IsNullOrEmpty((string)element.Attribute(attribute)))
                throw Error($"The element <{element.Name.LocalName}> requires the attribute \"{attribute}\".");
        }

        private static ConfigurationErrorsException Error(string message, Exception inner = null)
        {
            return new ConfigurationErrorsException("unity section: " + message, inner);
        }
    }
}
