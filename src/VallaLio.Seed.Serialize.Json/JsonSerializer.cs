/*
 * Adapts Newtonsoft.Json to ISerializer. Serializing writes compact JSON, leaves out null members
 * and tags objects with $id/$ref so a repeated instance is written once. Deserializing passes no
 * settings.
 */
using System;
using Newtonsoft.Json;


namespace VallaLio.Seed.Serialize.Json
{
	public class JsonSerializer : ISerializer
	{		
		public string SerializeObject(object obj)
		{
			var settings = new JsonSerializerSettings
			{ 
				ReferenceLoopHandling = ReferenceLoopHandling.Serialize, 
				PreserveReferencesHandling = PreserveReferencesHandling.Objects,
				NullValueHandling = NullValueHandling.Ignore
			};
			return JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None, settings);
		}

		public object DeserializeObject(string serObj)
		{
			// With no target type, Json.NET returns its own token objects, such as a JObject,
			// rather than an instance of a user type.
			return JsonConvert.DeserializeObject(serObj);
		}

		public TType DeserializeObject<TType>(string serObj) where TType : class
		{
			return JsonConvert.DeserializeObject<TType>(serObj);
		}

		public object DeserializeObject(string serObj, Type type)
		{
			return JsonConvert.DeserializeObject(serObj, type);
		}
	}
}
