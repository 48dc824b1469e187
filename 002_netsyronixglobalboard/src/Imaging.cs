/*
 * Copies an image that belongs to a board's posts into the gallery folder, then broadcasts a media
 * scan for the copy so gallery apps can list it. Returns true when every step completes; any
 * exception is swallowed and gives false.
 */
using System.IO;
using Android.Content;
using Android.Graphics;
using Java.IO;
using SeldeMex;

namespace net.syronix.globalboard
{
    public static class Imaging
    {
        public static bool SaveImageToGallery(string boardId, string localFileNam)
        {
            try
            {
				// The board id is prefixed to the file name, so "b7" and "a.jpg" become
				// "b7_a.jpg".
				string gallerSaveFolder = System.IO.Path.Combine(MainApp.INST.SPGalleryImagesPath, boardId + "_" + localFileNam);
				// The source is under the post images folder, in a subfolder named after the board
				// id.
				FileSystem.CopyFile(System.IO.Path.Combine(MainApp.INST.SPBoardPostImagesPath, boardId, localFileNam),
									gallerSaveFolder, true, false, false);

                Java.IO.File f = new Java.IO.File(gallerSaveFolder);

                // The media scanner takes only a file path, not a provider's content URI.
                Android.Net.Uri fileUri = Android.Net.Uri.FromFile(f);
                // The scan request names a single file through the data URI set below.
                Android.Content.Intent mediaScanIntent = new Android.Content.Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
                mediaScanIntent.SetData(fileUri);
                Android.App.Application.Context.SendBroadcast(mediaScanIntent);
                f.Dispose();

                return true;
            }
            catch (System.Exception) { }

            return false;
        }
    }
}
