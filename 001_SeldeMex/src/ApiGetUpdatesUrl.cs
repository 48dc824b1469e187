/*
 * Asks the server for a URL value and keeps it in the local database. On200Ok runs one statement
 * with the reply's value and Global.SyncUpdates as its two parameters, and no request body is
 * defined here.
 */
using Android.Content;
using Android.Content.PM;
using Android.Gms.Analytics;
using GalaSoft.MvvmLight.Views;
using System.Runtime.CompilerServices;
using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;

namespace SeldeMex
{
    public class ApiGetUpdatesUrl : ApiBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiGetUpdatesUrl(Instance inst) : base(inst)
        {
            this.ApiName = GbObfuscated.IOC.D0B.D0A[0xB22]; //GetUpdatesUrl";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int On200Ok(DAL dal)
        {
            //Just fetch the sas uri and store it locally for us to refer later
            dal.Execute(
                GbObfuscated.IOC.D0B.D0A[0xB40],
                this.Result.Get(GbObfuscated.IOC.D0B.D0A[0xB62]).AsString(), Global.SyncUpdates); //"SasUrl"
            return 200;
        }
    }
}
