/*
 * Hosts a file picker fragment in a portrait screen with a path label and hands the chosen file
 * back to the calling activity. The back key first asks the fragment to move up a folder and only
 * closes the screen when that fails. A chosen path is returned as the "filePath" extra with an OK
 * result. Each resume rechecks the session.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using System.IO;
using Android.Content.PM;
using Android.Views;

namespace net.syronix.globalboard
{
    [Activity(Label = "Select file", Theme = "@style/Theme.AppTheme", Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FileSelector : AppCompatActivity
    {
        // Path TextView
        private TextView pathView;

        /// <summary>
        /// Looked up from the layout in OnCreate, so the layout must contain picker_fragment or
        /// back presses will fail.
        /// </summary>
        private FilePickerFragment fragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set our view from the "activity_file_selector" layout resource
            SetContentView(Resource.Layout.activity_file_selector);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Get our views
            this.pathView = FindViewById<TextView>(Resource.Id.path);

            // Get the FilePickerFragment
            this.fragment = (FilePickerFragment)this.SupportFragmentManager.FindFragmentById(Resource.Id.picker_fragment);
        }

        public override void OnBackPressed()
        {
            // try to go back to parent if we're NOT already in root folder, else simply close
            if (!this.fragment.GoBack())
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// The caller reads the path under the "filePath" key, so both sides must use the same key.
        /// </summary>
        public void OnFileSelected(String selectedFile)
        {
            Intent returnIntent = new Intent(this, typeof(BoardPosts));
            returnIntent.PutExtra("filePath",selectedFile);
            SetResult(Result.Ok, returnIntent);
            Finish();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // Up closes without setting a result, so the caller gets no file.
            if (id == Android.Resource.Id.Home)
            {
                this.Finish();
            }
            // Returns true for every item, so unhandled items are still treated as consumed.
            return true;
        }


        protected override void OnResume()
        {
            base.OnResume();
            Global.LogoutIfSessionIsExpired(this);
        }

        // Method to set path to TextView
        public void SetPath(String path)
        {
            this.pathView.Text = path;
        }
    }

}
