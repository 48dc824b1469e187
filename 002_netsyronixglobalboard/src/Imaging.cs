using System.IO;
using Android.Content;
using Android.Graphics;
using Java.IO;
using SeldeMex;

namespace net.syronix.globalboard
{
    /// <summary>
    /// Copies a cached post image into the gallery folder and asks the media scanner to index it.
    /// </summary>
    public static class Imaging
    {
        public static bool SaveImageToGallery(string boardId, string localFileNam)
        {
            try
            {
				// The board id prefix keeps same-named images from different boards from
				// overwriting each other in the gallery folder.
				string gallerSaveFolder = System.IO.Path.Combine(MainApp.INST.SPGalleryImagesPath, boardId + "_" + localFileNam);
				FileSystem.CopyFile(System.IO.Path.Combine(MainApp.INST.SPBoardPostImagesPath, boardId, localFileNam),
									gallerSaveFolder, true, false, false);

                Java.IO.File f = new Java.IO.File(gallerSaveFolder);

                // The authority must equal the package name plus ".provider", matching the
                // provider declared for this app.
                Android.Net.Uri contentUri = Android.Support.V4.Content.FileProvider.GetUriForFile(Android.App.Application.Context,
                                                Android.App.Application.Context.PackageName + ".provider", f);
                Android.Content.Intent mediaScanIntent = new Android.Content.Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
                mediaScanIntent.SetData(contentUri);
                Android.App.Application.Context.SendBroadcast(mediaScanIntent);
                f.Dispose();

                return true;
            }
            catch (System.Exception) { }

            return false;
        }
    }
}
