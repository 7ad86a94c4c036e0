using System;
using Unity.Lifetime;

namespace VallaLio.Seed.Dependency.Unity
{
    // Lifetime manager for instances in WCF per instance extension
    class WcfInstanceLifeTimeManager : LifetimeManager, ITypeLifetimeManager
    {
        // Instance key
        private readonly Guid key;

        // Default constructor
        public WcfInstanceLifeTimeManager()
        {
            // Generate unique key
            this.key = Guid.NewGuid();
        }

        // Return value
        public override object GetValue(ILifetimeContainer container = null)
        {
            // The extension and its items are created on first use, so a new instance yields
            // Unity's NoValue in place of the null that Find returns for an absent key.
            return WcfInstanceExtension.Current.Items.Find(this.key) ?? NoValue;
        }

        // Set value
        public override void SetValue(object newValue, ILifetimeContainer container = null)
        {
            // Each manager keys its value by its own Guid, so registrations sharing one instance
            // never overwrite each other.
            WcfInstanceExtension.Current.Items.Set(this.key, newValue);
        }

        // Remove value
        public override void RemoveValue(ILifetimeContainer container = null)
        {
            // This fails outside an operation context, because Current is null there.
            WcfInstanceExtension.Current.Items.Remove(this.key);
        }
    
        // Each registration gets its own manager, and so its own key
        protected override LifetimeManager OnCreateLifetimeManager()
        {
            return new WcfInstanceLifeTimeManager();
        }
    }
}
