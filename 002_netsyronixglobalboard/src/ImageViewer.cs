using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace net.syronix.globalboard
{
    /// <summary>
    /// Shows one image file ("imgPath") under a title ("title"), such as a board's QR code.
    /// </summary>
    [Activity(Label = "Image", Theme = "@style/Theme.AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ImageViewer : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.image_viewer);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = Intent.GetStringExtra("title");

            Bitmap bitmap = BitmapFactory.DecodeFile(Intent.GetStringExtra("imgPath"));
            if (bitmap != null)
                FindViewById<ImageView>(Resource.Id.ivImage).SetImageBitmap(bitmap);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();
            return true;
        }
    }
}
