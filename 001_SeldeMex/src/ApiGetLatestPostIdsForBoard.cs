/*
 * Describes the server call that returns the latest post ids for one board; it only names the API
 * and sends boardId, with no On200Ok override here.
 */
using Android.Graphics;
using System.Runtime.CompilerServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiGetLatestPostIdsForBoard : ApiBase
    {
        public string boardId;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetLatestPostIdsForBoard(Instance inst) : base(inst)
        {
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0xC3A]; //GetLatestPostIdsForBoard";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            JsonObject jsonInput = new JsonObject();
            // Requires boardId to be set first.
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x3DF], JsonValue.CreateStringValue(this.boardId));
            return jsonInput;
        }
    }
}
