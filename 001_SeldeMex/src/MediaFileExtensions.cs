/*
 * Builds a MediaFile from a pick-result Intent. The MediaStore Data extra is required as the path;
 * the URI, remove-URI flag and original URI come from MediaPickActivity's extra keys. All of them
 * go to TryGetMediaFileAsync, ConvertMediaFile runs as a continuation, and Unwrap flattens the
 * nested task.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SeldeMex
{
	public static class MediaFileExtensions
	{
		public static Task<MediaFile> GetMediaFileExtraAsync(this Intent self, Context context, string directory, string cameraImageName)
		{
			if (self == null)
				throw new ArgumentNullException ("self");
			if (context == null)
				throw new ArgumentNullException ("context");

			string path = self.GetStringExtra (MediaStore.Images.ImageColumns.Data);
			if (path == null)
				throw new ArgumentException ("The Intent does not contain the extra key MediaStore.Images.ImageColumns.Data", "self");

			Android.Net.Uri data = (Android.Net.Uri)self.GetParcelableExtra (MediaPickActivity.ExtraUri);
			bool deleteData = self.GetBooleanExtra (MediaPickActivity.ExtraRemoveUri, false);
			Android.Net.Uri originalUri = (Android.Net.Uri)self.GetParcelableExtra (MediaPickActivity.ExtraOriginalUri);
			// Argument errors throw at once; a fault in the first task rethrows through t.Result,
			// so the returned task faults too.
			return MediaPickActivity.TryGetMediaFileAsync (context, 0, path, deleteData, ref originalUri, data, directory, cameraImageName)
				.ContinueWith (t => t.Result.ConvertMediaFile ()).Unwrap ();
		}
	}
}
