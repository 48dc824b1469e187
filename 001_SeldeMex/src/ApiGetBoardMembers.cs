/*
 * Describes the server call for a board's member list: the constructor sets the API name and
 * GetJsonInput sends boardId as the single request field, with no response handling overridden
 * here.
 */
using Android.Graphics;
using GalaSoft.MvvmLight.Helpers;
using System.Runtime.CompilerServices;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiGetBoardMembers : ApiBase
    {
        public string boardId;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetBoardMembers(Instance inst) : base(inst)
        {
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0xCDD]; //"GetBoardMembers
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            JsonObject jsonInput = new JsonObject();
            // boardId must be assigned before this is called.
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x3DF], JsonValue.CreateStringValue(boardId));
            return jsonInput;
        }
    }
}
