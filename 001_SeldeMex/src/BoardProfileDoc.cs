/*
 * Converts a board profile between its fields and a JSON string. GetJsonString writes each
 * non-empty field under a key constant from SSK2Def, storing every field except v as Base64 of its
 * UTF-8 bytes. LoadFromJsonString reverses this, putting each non-empty value back into its field.
 * A caller can fill the fields and call GetJsonString, or call LoadFromJsonString on a new or
 * reused instance and then read the fields.
 */
using System;

using SQLite;
using Android.Runtime;

using Windows.Data.Json;
using Microsoft.WindowsAzure.MobileServices;

namespace SeldeMex
{
    /// <summary>
    /// Preserve(AllMembers = true) keeps the Android linker from removing these fields and methods.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    public class BoardProfileDoc
    {
        /// <summary>
        /// Defaults to "1.0", so a new document writes the version key unless v is cleared; it is
        /// written as plain text, not Base64.
        /// </summary>
        public string v = "1.0";
        public string dn;
        public string d;
        public string mb;
        public string on;
        public string cns;
        public string adr;
        public string w;
        public string e;
        public string t;

        /// <summary>
        /// Builds the JSON object one field at a time, skipping null and empty fields entirely
        /// rather than writing empty values, then returns it serialized with Stringify.
        /// </summary>
        public string GetJsonString()
        {
            JsonObject file = new JsonObject();

            if (!String.IsNullOrEmpty(v))
            {
                file.Add(SSK2Def.KEY_PROFILE_VERSION, JsonValue.CreateStringValue(v));
            }
            if (!String.IsNullOrEmpty(dn))
            {
                // Example: if dn holds "Café", its UTF-8 bytes are 43 61 66 C3 A9 and the stored
                // value is "Q2Fmw6k=". This keeps any non-ASCII text as plain ASCII inside the
                // JSON.
                file.Add(SSK2Def.KEY_BOARD_NAME, JsonValue.CreateStringValue(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(dn))));
            }
            if (!String.IsNullOrEmpty(d))
            {
                file.Add(SSK2Def.KEY_DESCRIPTION, JsonValue.CreateStringValue(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(d))));
            }
            if (!String.IsNullOrEmpty(mb))
            {
                file.Add(SSK2Def.KEY_BOARD_MARKET_BUDGET, JsonValue.CreateStringValue(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(mb))));
            }
            if (!String.IsNullOrEmpty(on))
            {
                file.Add(SSK2Def.KEY_BOARD_ORGANIZER_NAME, JsonValue.CreateStringValue(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(on))));
            }
            if (!String.IsNullOrEmpty(cns))
            {
                file.Add(SSK2Def.KEY_BOARD_CONNECT_URL, JsonValue.CreateStringValue(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(cns))));
            }
            if (!String.IsNullOrEmpty(adr))
            {
                file.Add(SSK2Def.KEY_BOARD_ORGANIZER_ADDRESS, JsonValue.CreateStringValue(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(adr))));
            }
            if (!String.IsNullOrEmpty(w))
            {
                file.Add(SSK2Def.KEY_BOARD_ORGANIZER_WEBSITE, JsonValue.CreateStringValue(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(w))));
            }
            if (!String.IsNullOrEmpty(e))
            {
                file.Add(SSK2Def.KEY_BOARD_ORGANIZER_EMAIL, JsonValue.CreateStringValue(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(e))));
            }
            if (!String.IsNullOrEmpty(t))
            {
                file.Add(SSK2Def.KEY_BOARD_ORGANIZER_PHONE, JsonValue.CreateStringValue(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(t))));
            }
            return file.Stringify();
        }


        /// <summary>
        /// Parses the string and fills each field from its key, decoding Base64 and then UTF-8 for
        /// every field except v. It returns true only when every step completes. Any exception,
        /// such as invalid JSON, a failed lookup or bad Base64, is caught and makes it return
        /// false.
        /// </summary>
        public bool LoadFromJsonString(string jsonString)
        {
            try
            {
                JsonValue file = JsonValue.Parse(jsonString);
                // The version is copied as plain text, in the same form GetJsonString writes it.
                v = file.Get(SSK2Def.KEY_PROFILE_VERSION).AsString();
                string ct64 = file.Get(SSK2Def.KEY_BOARD_NAME).AsString();
                // An empty value leaves the field as it was instead of clearing it, so loading
                // into a reused instance can keep an older value.
                if (!String.IsNullOrEmpty(ct64))
                {
                    dn = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(ct64));
                }
                ct64 = file.Get(SSK2Def.KEY_DESCRIPTION).AsString();
                if (!String.IsNullOrEmpty(ct64))
                {
                    d = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(ct64));
                }
                ct64 = file.Get(SSK2Def.KEY_BOARD_MARKET_BUDGET).AsString();
                if (!String.IsNullOrEmpty(ct64))
                {
                    mb = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(ct64));
                }
                ct64 = file.Get(SSK2Def.KEY_BOARD_ORGANIZER_NAME).AsString();
                if (!String.IsNullOrEmpty(ct64))
                {
                    on = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(ct64));
                }
                ct64 = file.Get(SSK2Def.KEY_BOARD_CONNECT_URL).AsString();
                if (!String.IsNullOrEmpty(ct64))
                {
                    cns = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(ct64));
                }
                ct64 = file.Get(SSK2Def.KEY_BOARD_ORGANIZER_ADDRESS).AsString();
                if (!String.IsNullOrEmpty(ct64))
                {
                    adr = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(ct64));
                }
                ct64 = file.Get(SSK2Def.KEY_BOARD_ORGANIZER_WEBSITE).AsString();
                if (!String.IsNullOrEmpty(ct64))
                {
                    w = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(ct64));
                }
                ct64 = file.Get(SSK2Def.KEY_BOARD_ORGANIZER_EMAIL).AsString();
                if (!String.IsNullOrEmpty(ct64))
                {
                    e = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(ct64));
                }
                ct64 = file.Get(SSK2Def.KEY_BOARD_ORGANIZER_PHONE).AsString();
                if (!String.IsNullOrEmpty(ct64))
                {
                    t = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(ct64));
                }
                // Fields are assigned one after another, so on a failure partway through, the
                // fields set before the failing step keep their new values.
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }
    }
}
