/*
 * Each Create call returns a new JsonSerializer, which holds no state.
 */
namespace VallaLio.Seed.Serialize.Json
{
	public class JsonSerializerProvider : ISerializerProvider
	{
		public ISerializer Create()
		{
			return new JsonSerializer();
		}
	}
}
