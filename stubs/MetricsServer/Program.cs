// Stand-in for the metrics backend: takes the batches ClientSDK.Utils.Metrics posts and prints each event.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// Listens on 127.0.0.1:PORT. A POST of {"appid": n, "events": {name: [properties, ...]}} is printed
/// event by event and answered {"success": true, "serverts": now, "payload": {"accepted": true}};
/// any other body gets success false.
/// </summary>
public static class MetricsServer
{
	public static void Main(string[] args)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
		listener.Start();
		Console.WriteLine("metrics server listening on 127.0.0.1:" + args[0]);
		while (true) {
			HttpListenerContext context = listener.GetContext();
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			bool accepted = Accept(body);
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			string answer = accepted
				? "{\"success\": true, \"serverts\": " + now + ", \"payload\": {\"accepted\": true}}"
				: "{\"success\": false, \"serverts\": " + now + ", \"payload\": {\"accepted\": false}}";
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	static bool Accept(string body)
	{
		JsonObject batch;
		try { batch = JsonNode.Parse(body) as JsonObject; }
		catch (JsonException) { batch = null; }
		if (batch == null || batch["appid"] is not JsonValue appId || appId.GetValueKind() != JsonValueKind.Number || batch["events"] is not JsonObject events) {
			Console.WriteLine("rejected: " + body);
			return false;
		}
		foreach (var e in events) {
			if (e.Value is not JsonArray list || list.Any(p => p is not JsonObject)) {
				Console.WriteLine("rejected: " + body);
				return false;
			}
		}
		foreach (var e in events) {
			foreach (JsonNode properties in (JsonArray)e.Value) Console.WriteLine("event " + e.Key + " " + properties.ToJsonString());
		}
		return true;
	}
}
