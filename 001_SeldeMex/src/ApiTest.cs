/*
 * Sends a constant test request whose body is a single "test" field holding a fixed sentence. It
 * takes no caller input, and the key is written directly rather than looked up.
 */
namespace SeldeMex
{
    public class ApiTest : ApiBase
    {
        public ApiTest(Instance inst)
            : base(inst)
        {
            ApiName = WindowsCE.NLS.Get("apiTest"); //"test";
        }

        public override Windows.Data.Json.JsonObject GetJsonInput()
        {
            string s = "The quick brown fox jumps over the wall!";
            Windows.Data.Json.JsonObject v = new Windows.Data.Json.JsonObject();
            v.Add("test", Windows.Data.Json.JsonValue.CreateStringValue(s));
            return v;
        }
    }
}
