/*
 * Holds objects under arbitrary keys and disposes each IDisposable value once the hooked WCF
 * InstanceContext closes or faults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace VallaLio.Seed.Dependency.Unity
{
	internal class InstanceItems
	{
		readonly Dictionary<object, object> items = new Dictionary<object, object>();

		public object Find(object key)
		{
			// Returns null for a missing key, just as for a key stored with a null value.
			return items.ContainsKey(key) ? items[key] : null;
        }

		public void Set(object key, object value)
		{
			items[key] = value;
		}

		public void Remove(object key)
		{
			items.Remove(key);
		}

		public void CleanUp(object sender, EventArgs e)
		{
			foreach (object item in items.Select(entry => entry.Value))
			{
				var disposable = item as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		internal void Hook(InstanceContext instanceContext)
		{
			instanceContext.Closed += CleanUp;
			// Both end states run CleanUp.
			instanceContext.Faulted += CleanUp;
		}
	}
}
