/*
 * Describes a server call scoped to one board: the constructor takes its API name from the string
 * table and GetJsonInput sends boardId as the only field. No On200Ok override exists here, so this
 * class copies nothing from the reply into its fields.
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
using Android.Support.V4.View;
using System.Runtime.CompilerServices;
using static Android.Database.ContentObserver;
using Android.Content.PM;
using Android.Support.Design.Widget;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiGetProfileImageUrl : ApiBase
    {
        /// <summary>
        /// Board key for the request; set it before GetJsonInput is called.
        /// </summary>
        public string boardId;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetProfileImageUrl(Instance inst) : base(inst)
        {
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0xAFA]; //GetPostImageUploadUrl";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            JsonObject jsonInput = new JsonObject();
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x3DF], JsonValue.CreateStringValue(this.boardId));
            return jsonInput;
        }
    }
}
