/*
 * Describes the server call listing the users who hold posting rights on a board; it sets the API
 * name, sends boardId as the one request field and overrides no response handling.
 */
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using SeldeMex;
using System.Runtime.CompilerServices;
using Windows.Data.Json;
using static Android.Views.View;

namespace SeldeMex
{
    public class ApiGetPostRightUsers : ApiBase
    {
        public string boardId;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetPostRightUsers(Instance inst) : base(inst)
        {
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0xD12]; //GetPostRightUsers";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            JsonObject jsonInput = new JsonObject();
            // boardId is sent as given, so set it before the body is built.
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x3DF], JsonValue.CreateStringValue(this.boardId));
            return jsonInput;
        }
    }
}
