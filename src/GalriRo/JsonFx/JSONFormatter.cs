using JsonFx.Json;
using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization;
using GalriRo.Core;


namespace GalriRo.JsonFx
{
	/// <summary>
	/// Implements IFormatter over JsonFx, so saves are readable JSON text with "__type" hints
	/// rather than a binary format.
	/// </summary>
	public class JSONFormatter : IFormatter
	{
		#region Private Fields
		private SerializationBinder binder;
		private StreamingContext context;
		private ISurrogateSelector surrogateSelector;
		#endregion Private Fields
		#region Constructors

		public JSONFormatter()
		{
			// StreamingContextStates.All marks the context as valid for every kind of source and
			// destination.
			this.context = new StreamingContext(StreamingContextStates.All);
		}

		#endregion Constructors
		#region Properties

		/// <summary>
		/// Gets and sets the surrogate selector for the formatter
		/// </summary>
		public ISurrogateSelector SurrogateSelector
		{
			get
			{
				return this.surrogateSelector;
			}
			set
			{
				this.surrogateSelector = value;
			}
		}

		/// <summary>
		/// Gets and sets the serialization binder for the formatter
		/// </summary>
		public SerializationBinder Binder
		{
			get
			{
				return this.binder;
			}
			set
			{
				this.binder = value;
			}
		}

		/// <summary>
		/// Gets and sets the streaming context for the formatter
		/// </summary>
		public StreamingContext Context
		{
			get
			{
				return this.context;
			}
			set
			{
				this.context = value;
			}
		}

		#endregion Properties
		#region Serialization Methods

		/// <summary>
		/// Deserialize an object from the specified stream.
		/// </summary>
		/// <param name="serializationStream">Stream to deserialize from</param>
		public object Deserialize(Stream serializationStream)
		{
			JsonReaderSettings readerSettings = new JsonReaderSettings();

			// Must match the hint name written in Serialize, or typed objects read back as plain
			// dictionaries.
			readerSettings.TypeHintName = "__type";

			JsonReader reader = new JsonReader(serializationStream, readerSettings);
			// Reads a single JSON value from the stream; the result carries concrete types only
			// where a "__type" hint was written.
			return reader.Deserialize();
		}

		/// <summary>
		/// Serialize an object to the specified stream.
		/// </summary>
		/// <param name="serializationStream">Stream to serialize to</param>
		/// <param name="graph">Object to serialize</param>
		public void Serialize(Stream serializationStream, Object graph)
		{
			// The whole graph is built in memory first, so the stream is written in one pass.
			StringBuilder result = new StringBuilder();
			JsonWriterSettings writerSettings = new JsonWriterSettings();
			writerSettings.TypeHintName = "__type";
			writerSettings.PrettyPrint = true;

			JsonWriter writer = new JsonWriter(result, writerSettings);
			writer.Write(graph);

			string output = result.ToString();

			// Disposing the StreamWriter also closes serializationStream, so the caller cannot use
			// the stream afterwards.
			using (StreamWriter sw = new StreamWriter(serializationStream))
			{
				sw.Write(output);
			}
		}

		#endregion Serialization Methods
	}
}
