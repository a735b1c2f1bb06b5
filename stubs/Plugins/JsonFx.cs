// Stand-in for JsonFx.Json (JsonReader, JsonWriter, their settings and attributes), handing the work to Newtonsoft.Json.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
	/// <summary>Marks the constructor that rebuilds a [JsonValue] type from its bare value.</summary>
	[AttributeUsage(AttributeTargets.Constructor)]
	public sealed class JsonConstructorAttribute : Attribute { }

	/// <summary>Marks the member a type is written as.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class JsonValueAttribute : Attribute { }

	public class JsonReaderSettings
	{
		public string TypeHintName { get; set; }
	}

	public class JsonWriterSettings
	{
		public string TypeHintName { get; set; }
		public bool PrettyPrint { get; set; }
		/// <summary>
		/// This stub stores this flag but never reads it, whereas JsonFx uses it to make the writer
		/// honour XML serialization attributes such as XmlIgnore.
		/// </summary>
		public bool UseXmlSerializationAttributes { get; set; }
	}

	/// <summary>
	/// Reads one JSON value. Objects carrying the type hint become that type; without a hint and without a
	/// target type, objects read as Dictionary&lt;string, object&gt; and arrays as object[].
	/// </summary>
	public class JsonReader
	{
		readonly string m_Input;
		readonly JsonReaderSettings m_Settings;

		public JsonReader(string input, JsonReaderSettings settings)
		{
			m_Input = input;
			m_Settings = settings;
		}

		public JsonReader(Stream input, JsonReaderSettings settings)
		{
			using (StreamReader reader = new StreamReader(input)) m_Input = reader.ReadToEnd();
			m_Settings = settings;
		}

		public object Deserialize() { return Read(typeof(object)); }

		public T Deserialize<T>() { return (T)Read(typeof(T)); }

		object Read(Type type)
		{
			string hint = m_Settings.TypeHintName;
			JToken token = JToken.Parse(m_Input);
			if (hint != null) Contract.Rename(token, hint, "$type");
			if (type == typeof(object) && !(token is JObject root && root["$type"] != null)) return Plain(token);
			return token.ToObject(type, Contract.Serializer(hint != null));
		}

		static object Plain(JToken token)
		{
			if (token is JObject o) return o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
			if (token is JArray a) return a.Select(Plain).ToArray();
			return ((JValue)token).Value;
		}
	}

	/// <summary>
	/// Writes objects by their instance fields, public or not, under their [JsonProperty] names; the type
	/// hint goes on the root object and wherever a value's type differs from the declared one.
	/// </summary>
	public class JsonWriter : IDisposable
	{
		readonly StringBuilder m_Output;
		readonly JsonWriterSettings m_Settings;

		public JsonWriter(StringBuilder output, JsonWriterSettings settings)
		{
			m_Output = output;
			m_Settings = settings;
		}

		public void Write(object value)
		{
			string hint = m_Settings.TypeHintName;
			NJ.JsonSerializer serializer = Contract.Serializer(hint != null);
			JToken token = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
			if (hint != null) {
				if (token is JObject root && root["$type"] == null && serializer.ContractResolver.ResolveContract(value.GetType()) is JsonObjectContract) {
					root.AddFirst(new JProperty("$type", value.GetType().FullName + ", " + value.GetType().Assembly.GetName().Name));
				}
				Contract.Rename(token, "$type", hint);
			}
			m_Output.Append(token.ToString(m_Settings.PrettyPrint ? NJ.Formatting.Indented : NJ.Formatting.None));
		}

		public void Dispose() { }
	}

	static class Contract
	{
		static readonly FieldResolver s_Resolver = new FieldResolver();

		internal static NJ.JsonSerializer Serializer(bool typed)
		{
			NJ.JsonSerializer serializer = NJ.JsonSerializer.Create(new NJ.JsonSerializerSettings {
				ContractResolver = s_Resolver,
				TypeNameHandling = typed ? NJ.TypeNameHandling.Auto : NJ.TypeNameHandling.None,
				TypeNameAssemblyFormatHandling = NJ.TypeNameAssemblyFormatHandling.Simple,
				MetadataPropertyHandling = NJ.MetadataPropertyHandling.ReadAhead,
				ConstructorHandling = NJ.ConstructorHandling.AllowNonPublicDefaultConstructor,
				ObjectCreationHandling = NJ.ObjectCreationHandling.Replace,
			});
			serializer.Converters.Add(new ValueConverter());
			return serializer;
		}

		internal static void Rename(JToken token, string from, string to)
		{
			if (token is JObject o) {
				JProperty p = o.Property(from);
				if (p != null) p.Replace(new JProperty(to, p.Value));
			}
			foreach (JToken child in token.Children()) Rename(child is JProperty jp ? jp.Value : child, from, to);
		}
	}

	/// <summary>All instance fields up the class chain, as an IFormatter stores an object.</summary>
	class FieldResolver : DefaultContractResolver
	{
		/// <summary>
		/// This stub lists every instance field, private ones included, and no properties, whereas
		/// JsonFx writes an object's public fields and properties.
		/// </summary>
		protected override IList<JsonProperty> CreateProperties(Type type, NJ.MemberSerialization memberSerialization)
		{
			List<JsonProperty> properties = new List<JsonProperty>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					JsonProperty p = CreateProperty(f, NJ.MemberSerialization.Fields);
					if (!properties.Any(q => q.PropertyName == p.PropertyName)) properties.Add(p);
				}
			}
			return properties;
		}

		protected override JsonObjectContract CreateObjectContract(Type objectType)
		{
			JsonObjectContract contract = base.CreateObjectContract(objectType);
			if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface) {
				contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
				contract.DefaultCreatorNonPublic = false;
			}
			return contract;
		}
	}

	/// <summary>A type with a [JsonValue] member is written as that bare value and read back through its [JsonConstructor].</summary>
	class ValueConverter : NJ.JsonConverter
	{
		static readonly ConcurrentDictionary<Type, MemberInfo> s_Members = new ConcurrentDictionary<Type, MemberInfo>();

		static MemberInfo ValueMember(Type type)
		{
			return s_Members.GetOrAdd(type, t => t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.IsDefined(typeof(JsonValueAttribute), true)));
		}

		public override bool CanConvert(Type objectType) { return ValueMember(objectType) != null; }

		public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
		{
			MemberInfo m = ValueMember(value.GetType());
			serializer.Serialize(writer, m is PropertyInfo p ? p.GetValue(value) : ((FieldInfo)m).GetValue(value));
		}

		public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
		{
			if (reader.TokenType == NJ.JsonToken.Null) return null;
			ConstructorInfo ctor = objectType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.First(c => c.IsDefined(typeof(JsonConstructorAttribute), true));
			Type parameter = ctor.GetParameters()[0].ParameterType;
			return ctor.Invoke(new[] { JToken.Load(reader).ToObject(parameter, serializer) });
		}
	}
}
