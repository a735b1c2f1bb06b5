namespace JsonFx.Json
{
	/// <summary>
	/// Interface for defining serialization/deserialization of types manually.
	/// </summary>
	public interface IJsonSerializable
	{
		/// <summary>
		/// Writes the JSON serialized form of the object to the supplied writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <remarks>
		/// Implementations must write a proper JSON value (including hints if using interfaces/abstract base classes).
		/// </remarks>
		void WriteJson(JsonWriter writer);
	}
}
