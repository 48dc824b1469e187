/*
 * Reads and writes single string and boolean values in the app's private SharedPreferences file
 * named by Config.PACKAGENAME. Each call fetches the preferences again, performs one lookup or one
 * edit and disposes what it took, so instances cache nothing.
 */
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Media;
using Android.App;

namespace SeldeMex
{
	public class LocalPreference
	{
		string sharedPrefName = Config.PACKAGENAME;
		private ISharedPreferences GetSharedPreferences(){
			return global::Android.App.Application.Context.GetSharedPreferences(sharedPrefName, FileCreationMode.Private);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetStringPreference (string name, string defValue)
		{
			ISharedPreferences preferences = GetSharedPreferences();
			string ret = preferences.GetString (name, defValue);
			preferences.Dispose();
			return ret;
		}
		/// <summary>
		/// Commit stores the change synchronously, not in the background, so the value is written
		/// when the method returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetStringPreference (string name, string value)
		{
			ISharedPreferences preferences = GetSharedPreferences();
			ISharedPreferencesEditor editor = preferences.Edit ();
			editor.PutString (name, value);
			editor.Commit ();
			editor.Dispose();
			preferences.Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetBoolPreference(string name, bool defValue){
			ISharedPreferences preferences = GetSharedPreferences();
			bool ret = preferences.GetBoolean (name, defValue);
			preferences.Dispose();
			return ret;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetBoolPreference(string name, bool value){
			ISharedPreferences preferences = GetSharedPreferences();
			ISharedPreferencesEditor editor = preferences.Edit ();
			editor.PutBoolean (name, value);
			editor.Commit ();
			editor.Dispose();
			preferences.Dispose();
		}
	}
}
