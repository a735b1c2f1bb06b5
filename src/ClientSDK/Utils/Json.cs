/*
 * Converts JSON text to typed objects and objects to JSON with JsonFx. Both directions name the
 * type-hint property "__type", so the reader recognizes hints the writer emits.
 */
using System.Text;
using JsonFx;
using JsonFx.Json;

namespace ClientSDK.Utils
{
	public static class Json
	{
		public static T GetObjectFromJson<T>(string json)
		{
			var readerSettings = new JsonReaderSettings();
			readerSettings.TypeHintName = "__type";
			
			var reader = new JsonReader(json, readerSettings);
	        var obj = reader.Deserialize<T>();
			return obj;
		}
		
	    public static string GetJsonString(object o, bool prettyPrint=false, bool useTypeHint=true)
	    {
	        var sb = new StringBuilder();
	        var ws = new JsonWriterSettings();
			// With useTypeHint false, no hint name is set, so the output carries no "__type"
			// entries for GetObjectFromJson to read.
			if (useTypeHint)
			{
		        ws.TypeHintName = "__type";
			}
			ws.UseXmlSerializationAttributes = true;
			ws.PrettyPrint = prettyPrint;

	        using (var writer = new JsonWriter(sb, ws))
	        {
	            writer.Write(o);
	        }
	        var result = sb.ToString();
	        return result;
	    }
	}
}
