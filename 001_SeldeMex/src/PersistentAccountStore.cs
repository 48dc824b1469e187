/*
 * Keeps a session user id and token, plus a relogin user id and password, in memory, backed by one
 * private SharedPreferences file named by the constructor argument. A getter reloads all four
 * values while its field is empty, so a value stored as empty is read from storage on every
 * access. Setters and RemoveAccount write all four keys in one committed edit.
 */
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Media;
using Android.App;

namespace SeldeMex
{
	public class PersistentAccountStore
	{
		private string PreferenceName;
		private string sessionUserId;
		private string sessionToken;
		private string reloginUserId;
		private string reloginPassword;

		/// <summary>
		/// Fields start empty, so the first get of any property loads from storage.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PersistentAccountStore(string preferenceName)
		{
			PreferenceName = preferenceName;
			sessionUserId = "";
			sessionToken = "";
			reloginUserId = "";
			reloginPassword = "";
		}
		public string SessionUserId{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get{
				if(sessionUserId == ""){GetRecord();}return sessionUserId;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set{
				// Each setter saves all four fields, so the stored ones are loaded first and are
				// not overwritten with empty ones.
				GetRecord();sessionUserId = value;SaveRecord();
			}
		}
		public string SessionToken{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get{
				if(sessionToken == ""){GetRecord();}return sessionToken;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set{
				GetRecord();sessionToken = value;SaveRecord();
			}
		}
		public string ReloginUserId{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get{
				if(reloginUserId == ""){GetRecord();}return reloginUserId;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set{
				GetRecord();reloginUserId = value;SaveRecord();
			}
		}
		public string ReloginPassword{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get{
				if(reloginPassword == ""){GetRecord();}return reloginPassword;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set{
				GetRecord();reloginPassword = value;SaveRecord();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetRecord(){
			ISharedPreferences preferences = Android.App.Application.Context.GetSharedPreferences (PreferenceName, FileCreationMode.Private);
			sessionUserId = preferences.GetString("sessionUserId", "");
			sessionToken = preferences.GetString("sessionToken", "");
			reloginUserId = preferences.GetString("reloginUserId", "");
			reloginPassword = preferences.GetString("reloginPassword", "");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveRecord(){
			ISharedPreferences preferences = Android.App.Application.Context.GetSharedPreferences (PreferenceName, FileCreationMode.Private);
			ISharedPreferencesEditor editor = preferences.Edit ();
			editor.PutString ("sessionUserId", sessionUserId);
			editor.PutString ("sessionToken", sessionToken);
			editor.PutString ("reloginUserId", reloginUserId);
			editor.PutString ("reloginPassword", reloginPassword);
			editor.Commit ();
		}

		/// <summary>
		/// Blanks all four fields and saves them without reading first, so the stored keys end up
		/// as empty strings rather than being removed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveAccount(){
			sessionUserId = "";
			sessionToken = "";
			reloginUserId = "";
			reloginPassword = "";
			SaveRecord();
		}
	}
}
