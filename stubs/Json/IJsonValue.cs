// Replacement for the Windows.Data.Json API (not served by any registry); hands the work to System.Text.Json.
namespace Windows.Data.Json
{
	public enum JsonValueType
	{
		Null,
		Boolean,
		Number,
		String,
		Array,
		Object
	}

	public interface IJsonValue
	{
		JsonValueType ValueType { get; }
		string GetString();
		double GetNumber();
		bool GetBoolean();
		JsonObject GetObject();
		JsonArray GetArray();
		string Stringify();
	}
}
