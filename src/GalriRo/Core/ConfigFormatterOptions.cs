/*
 * Returns a new JSON formatter on each call, plus the ".txt" extension paired with it.
 */
using System.Runtime.Serialization;
namespace GalriRo.Core
{
	public static class ConfigFormatterOptions
	{

		/************************
		 * FORMATTERS
        ************************/

		public static IFormatter GetFormatter()
		{
			return new JsonFx.JSONFormatter();
		}

		public static string GetFormatterExtension()
		{
			return ".txt";
		}
	}
}
