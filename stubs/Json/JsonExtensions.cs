// Replacement for the JsonExtensions of Microsoft.WindowsAzure.MobileServices (not served by any registry); works on the Windows.Data.Json replacement.
using Windows.Data.Json;

namespace Microsoft.WindowsAzure.MobileServices
{
	/// <summary>
	/// Null-propagating readers: a null receiver or a value of another type gives null.
	/// </summary>
	public static class JsonExtensions
	{
		public static IJsonValue Get(this IJsonValue value, string name)
		{
			IJsonValue result = null;
			if (value != null && value.ValueType == JsonValueType.Object)
				value.GetObject().TryGetValue(name, out result);
			return result;
		}

		public static string AsString(this IJsonValue value)
		{
			return Is(value, JsonValueType.String) ? value.GetString() : null;
		}

		public static int? AsInteger(this IJsonValue value)
		{
			return Is(value, JsonValueType.Number) ? (int)value.GetNumber() : (int?)null;
		}

		public static double? AsNumber(this IJsonValue value)
		{
			return Is(value, JsonValueType.Number) ? value.GetNumber() : (double?)null;
		}

		public static bool? AsBool(this IJsonValue value)
		{
			return Is(value, JsonValueType.Boolean) ? value.GetBoolean() : (bool?)null;
		}

		public static JsonArray AsArray(this IJsonValue value)
		{
			return Is(value, JsonValueType.Array) ? value.GetArray() : null;
		}

		public static JsonObject AsObject(this IJsonValue value)
		{
			return Is(value, JsonValueType.Object) ? value.GetObject() : null;
		}

		public static JsonObject Set(this JsonObject obj, string name, string value)
		{
			obj[name] = JsonValue.CreateStringValue(value);
			return obj;
		}

		static bool Is(IJsonValue value, JsonValueType type)
		{
			return value != null && value.ValueType == type;
		}
	}
}
