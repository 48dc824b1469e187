/*
 * Describes the server call that asks for the caller's membership type on a board. The constructor
 * fixes the API name, and GetJsonInput wraps boardId in a one-field JSON object. No response
 * handling is overridden, so this class copies no reply fields out.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Media;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Android.Hardware;
using Android.Net;
using Android.Database;
using SQLite;
using Android.Provider;
using Android.Webkit;
using static Android.Views.View;
using Android.Support.V7.App;
using android = Android;
using Android.Support.V7.Widget;
using static Android.Support.V7.Widget.RecyclerView;
using Android.Graphics.Drawables;
using ZXing;
using ZXing.Mobile;
using Android.Util;
using Microsoft.WindowsAzure.MobileServices;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V4.App;
using Android.Runtime;
using System.Runtime.CompilerServices;
using Android.Content.PM;
using Android.Support.Design.Widget;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiGetMembershipType : ApiBase
    {
        /// <summary>
        /// Board key for the request; assign it before GetJsonInput is called.
        /// </summary>
        public string boardId;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetMembershipType(Instance inst) : base(inst)
        {
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0xCA4]; //GetMembershipType
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            JsonObject jsonInput = new JsonObject();
            // Same single-field body shape as the other board-scoped calls in this group.
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x3DF], JsonValue.CreateStringValue(this.boardId));
            return jsonInput;
        }
    }
}
