using System.ServiceModel;

// WCF Instance Extension
namespace VallaLio.Seed.Dependency.Unity
{
    // Extension to store items in WCF per instance 
    class WcfInstanceExtension : IExtension<InstanceContext>
    {
        // Items stored for the instance
        readonly InstanceItems items = new InstanceItems();

        // Instance extension of the current operation context
        public static WcfInstanceExtension Current
        {
            // Returns null outside a WCF operation, so callers that dereference the result will
            // fail there.
            get
            {
                // Verify context is not null
                if (OperationContext.Current == null)
                    return null;

                // Return current instance extension
                return GetExtensionFrom(OperationContext.Current.InstanceContext);
            }
        }

        // Instance items
        public InstanceItems Items
        {
            get
            {
                return items;
            }
        }

        // Get instance extension
        public static WcfInstanceExtension GetExtensionFrom(InstanceContext instanceContext)
        {
            // Locking on the instance context keeps two concurrent calls from each adding an
            // extension, so one context holds exactly one item store.
            lock (instanceContext)
            {
                // Get instance extension
                var extension = instanceContext.Extensions.Find<WcfInstanceExtension>();

                // Create instance if not exist
                if (extension == null)
                {
                    extension = new WcfInstanceExtension();
                    // The items are hooked to the context before the extension is added, so no
                    // other caller can find an extension whose items are not yet hooked.
                    extension.Items.Hook(instanceContext);
                    instanceContext.Extensions.Add(extension);
                }

                return extension;
            }
        }

        /// <summary>
        /// Attach and detach need no work; the store lives as long as the context holds it.
        /// </summary>
        public void Attach(InstanceContext owner) { }
        public void Detach(InstanceContext owner) { }
    }
}
