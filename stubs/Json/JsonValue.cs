// Replacement for the Windows.Data.Json API (not served by any registry); hands the work to System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Windows.Data.Json
{
	public sealed class JsonValue : IJsonValue
	{
		static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly JsonValueType type;
		readonly object value;

		JsonValue(JsonValueType type, object value)
		{
			this.type = type;
			this.value = value;
		}

		public JsonValueType ValueType
		{
			get { return type; }
		}

		public static JsonValue Parse(string input)
		{
			using (JsonDocument doc = JsonDocument.Parse(input))
			{
				IJsonValue root = Read(doc.RootElement);
				if (root is JsonObject)
					return new JsonValue(JsonValueType.Object, root);
				if (root is JsonArray)
					return new JsonValue(JsonValueType.Array, root);
				return (JsonValue)root;
			}
		}

		public static bool TryParse(string input, out JsonValue result)
		{
			try
			{
				result = Parse(input);
				return true;
			}
			catch (JsonException)
			{
				result = null;
				return false;
			}
		}

		public static JsonValue CreateStringValue(string input)
		{
			return input == null ? CreateNullValue() : new JsonValue(JsonValueType.String, input);
		}

		public static JsonValue CreateNumberValue(double input)
		{
			return new JsonValue(JsonValueType.Number, input);
		}

		public static JsonValue CreateBooleanValue(bool input)
		{
			return new JsonValue(JsonValueType.Boolean, input);
		}

		public static JsonValue CreateNullValue()
		{
			return new JsonValue(JsonValueType.Null, null);
		}

		public string GetString()
		{
			return (string)Expect(JsonValueType.String);
		}

		public double GetNumber()
		{
			return (double)Expect(JsonValueType.Number);
		}

		public bool GetBoolean()
		{
			return (bool)Expect(JsonValueType.Boolean);
		}

		public JsonObject GetObject()
		{
			return (JsonObject)Expect(JsonValueType.Object);
		}

		public JsonArray GetArray()
		{
			return (JsonArray)Expect(JsonValueType.Array);
		}

		public string Stringify()
		{
			return Write(this);
		}

		public override string ToString()
		{
			return Stringify();
		}

		object Expect(JsonValueType wanted)
		{
			if (type != wanted)
				throw new InvalidOperationException("The JSON value is " + type + ", not " + wanted + ".");
			return value;
		}

		static IJsonValue Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JsonObject obj = new JsonObject();
					foreach (JsonProperty p in e.EnumerateObject())
						obj[p.Name] = Read(p.Value);
					return obj;
				case JsonValueKind.Array:
					JsonArray arr = new JsonArray();
					foreach (JsonElement item in e.EnumerateArray())
						arr.Add(Read(item));
					return arr;
				case JsonValueKind.String:
					return CreateStringValue(e.GetString());
				case JsonValueKind.Number:
					return CreateNumberValue(e.GetDouble());
				case JsonValueKind.True:
					return CreateBooleanValue(true);
				case JsonValueKind.False:
					return CreateBooleanValue(false);
				default:
					return CreateNullValue();
			}
		}

		internal static string Write(IJsonValue root)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(ms, WriterOptions))
				{
					Write(writer, root);
				}
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter writer, IJsonValue v)
		{
			switch (v.ValueType)
			{
				case JsonValueType.Object:
					writer.WriteStartObject();
					foreach (KeyValuePair<string, IJsonValue> kv in v.GetObject())
					{
						writer.WritePropertyName(kv.Key);
						Write(writer, kv.Value);
					}
					writer.WriteEndObject();
					break;
				case JsonValueType.Array:
					writer.WriteStartArray();
					foreach (IJsonValue item in v.GetArray())
						Write(writer, item);
					writer.WriteEndArray();
					break;
				case JsonValueType.String:
					writer.WriteStringValue(v.GetString());
					break;
				case JsonValueType.Number:
					writer.WriteNumberValue(v.GetNumber());
					break;
				case JsonValueType.Boolean:
					writer.WriteBooleanValue(v.GetBoolean());
					break;
				default:
					writer.WriteNullValue();
					break;
			}
		}
	}
}
