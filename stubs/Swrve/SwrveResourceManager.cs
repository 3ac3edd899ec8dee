// Stands in for the Swrve SDK's user resources (the A/B data): resources keyed by name, each a set of
// string attributes read back as the type asked for.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Swrve.ResourceManager
{
	public class SwrveResourceManager
	{
		// Null until resources have loaded.
		public Dictionary<string, SwrveResource> UserResources;

		public void SetResources(Dictionary<string, SwrveResource> resources)
		{
			UserResources = resources;
		}
	}

	public class SwrveResource
	{
		public Dictionary<string, string> Attributes;

		public SwrveResource(Dictionary<string, string> attributes)
		{
			Attributes = attributes;
		}

		public T GetAttribute<T>(string attributeName, T defaultValue)
		{
			string value;
			if (Attributes.TryGetValue(attributeName, out value) && value != null)
			{
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}
			return defaultValue;
		}
	}

	public class SwrveResourceMetadata
	{
	}
}
