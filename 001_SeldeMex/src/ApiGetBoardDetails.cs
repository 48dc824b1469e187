/*
 * Requests one board's details from the server and keeps the reply on public fields for the caller
 * to read. The constructor picks the API name and creates an empty ProfileDoc. The caller sets
 * boardId before GetJsonInput builds the request. On200Ok then copies each string field out of
 * Result and loads the profile string into ProfileDoc.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Util;
using Microsoft.WindowsAzure.MobileServices;
using Android.Media;
using Android.Support.V4.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using SQLite;
using Android.Content.PM;
using Android.Webkit;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using System.Runtime.CompilerServices;
using Android.Provider;
using Android.Database;
using Android.Net;
using Android.Support.V7.App;
using android = Android;
using static Android.Views.View;
using Android.Graphics.Drawables;
using static Android.Support.V7.Widget.RecyclerView;
using ZXing.Mobile;
using ZXing;
using Android.Hardware;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiGetBoardDetails : ApiBase
    {
        /// <summary>
        /// Board key sent as the only request field; it must be set before GetJsonInput runs.
        /// </summary>
        public string boardId;
        public BoardProfileDoc ProfileDoc;
        public string CreationTime;
        /// <summary>
        /// Creation time converted to UTC; it keeps its previous value when parsing fails.
        /// </summary>
        public DateTime CreationgTimeDt;
        public string SubscriberCountText;
        public string ProfileUpdatedAt;
        public string ProfilePictureUpdateToken;
        public string ProfileAsString;
        public string AccessType;
        public string Subscription;
        public string PictureNameSuffix;
        public string StorageNameSuffix;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetBoardDetails(Instance inst) : base(inst)
        {
            // ApiName identifies which server call this object makes and is resolved from the
            // shared string table.
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0x7D4]; //GetBoardDetails20";
            // Created up front so On200Ok always has an object to load the profile into.
            ProfileDoc = new BoardProfileDoc();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override JsonObject GetJsonInput()
        {
            JsonObject jsonInput = new JsonObject();
            jsonInput.Add(GbObfuscated.IOC.D0B.D0A[0x3DF], JsonValue.CreateStringValue(this.boardId));
            return jsonInput;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            // Reset first so a missing or unparsable creation time leaves an empty string rather
            // than text from an earlier call.
            this.CreationTime = "";
            // The try covers both the parse and the formatting, and any exception is swallowed.
            // CreationTime then stays empty while the remaining fields are still read.
            try
            {
                this.CreationgTimeDt = DateTime.Parse(this.Result.Get(GbObfuscated.IOC.D0B.D0A[0x39A]).AsString()).ToUniversalTime();
                this.CreationTime = this.CreationgTimeDt.ToString(GbObfuscated.IOC.D0B.D0A[0x7D9]); //"d MMM yyyy hh:mm tt"
            }
            catch (Exception) { }
            this.SubscriberCountText = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0x47E]).AsString();  //SubscriberCountText
            this.ProfileUpdatedAt = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0x474]).AsString();  //ProfileUpdatedAt
            this.ProfilePictureUpdateToken = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0x69C]).AsString();  //ProfilePictureUpdateToken
            this.AccessType = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0x351]).AsString();  //TagName
            this.Subscription = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0x68E]).AsString();  //Subscription
            this.PictureNameSuffix = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0x2DE]).AsString();  //PictureNameSuffix
            this.StorageNameSuffix = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0x30A]).AsString();  //StorageNameSuffix
            this.ProfileAsString = this.Result.Get(GbObfuscated.IOC.D0B.D0A[0x2B8]).AsString(); //"ProfileAsString
            // ProfileDoc is built from the same raw string that is kept in ProfileAsString.
            this.ProfileDoc.LoadFromJsonString(this.ProfileAsString);
            // Status code reported for a handled success.
            return 200;
        }
    }
}
