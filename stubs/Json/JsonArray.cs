// Replacement for the Windows.Data.Json API (not served by any registry); hands the work to System.Text.Json.
using System;
using System.Collections.Generic;

namespace Windows.Data.Json
{
	/// <summary>
	/// The list base gives Add, Count, the [int] indexer and enumeration.
	/// </summary>
	public sealed class JsonArray : List<IJsonValue>, IJsonValue
	{
		public JsonValueType ValueType
		{
			get { return JsonValueType.Array; }
		}

		public string GetString()
		{
			throw new InvalidOperationException("The JSON value is Array, not String.");
		}

		public double GetNumber()
		{
			throw new InvalidOperationException("The JSON value is Array, not Number.");
		}

		public bool GetBoolean()
		{
			throw new InvalidOperationException("The JSON value is Array, not Boolean.");
		}

		public JsonObject GetObject()
		{
			throw new InvalidOperationException("The JSON value is Array, not Object.");
		}

		public JsonArray GetArray()
		{
			return this;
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
