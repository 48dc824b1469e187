// Replacement for the Windows.Data.Json API (not served by any registry); hands the work to System.Text.Json.
using System;
using System.Collections.Generic;

namespace Windows.Data.Json
{
	/// <summary>
	/// The dictionary base gives Add (throws on a duplicate key), the indexer, Count, ContainsKey,
	/// Remove and enumeration.
	/// </summary>
	public sealed class JsonObject : Dictionary<string, IJsonValue>, IJsonValue
	{
		public JsonValueType ValueType
		{
			get { return JsonValueType.Object; }
		}

		public string GetString()
		{
			throw new InvalidOperationException("The JSON value is Object, not String.");
		}

		public double GetNumber()
		{
			throw new InvalidOperationException("The JSON value is Object, not Number.");
		}

		public bool GetBoolean()
		{
			throw new InvalidOperationException("The JSON value is Object, not Boolean.");
		}

		public JsonObject GetObject()
		{
			return this;
		}

		public JsonArray GetArray()
		{
			throw new InvalidOperationException("The JSON value is Object, not Array.");
		}

		public string Stringify()
		{
			return JsonValue.Write(this);
		}

		public override string ToString()
		{
			return Stringify();
		}
	}
}
