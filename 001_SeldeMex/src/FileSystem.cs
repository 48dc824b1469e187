using System;
using System.Collections.Generic;
using System.Text;

using Android.Content;
using Android.OS;
using Android.Provider;
using System.IO;
using Android.Media;
using Java.Nio.Channels;
using File = System.IO.File;
using Uri = Android.Net.Uri;
using Android.Print;
using Android.Database;
using Java.Net;


namespace SeldeMex
{
    public static class FileSystem
    {
        public static string GetAppDataDirectoryPath()
        {
            // On Xamarin.Android this is the app's private files directory.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// Only IOException becomes false, and other failures such as denied access propagate. If
        /// the delete fails after the copy succeeds, false is returned even though the copy exists.
        /// </summary>
        public static bool CopyFile(string srcFilePath, string dstFilePath, bool overwrite = true, bool deleteSourceAfterCopy = false, bool preventGalleryAppearence = true)
        {
            try {
                string destinationFolderPath = Path.GetDirectoryName(dstFilePath);
                if (!Directory.Exists(destinationFolderPath))
                {
                    Directory.CreateDirectory(destinationFolderPath);
                    // .nomedia goes only into a folder created here, and only into the innermost
                    // one.
                    if (preventGalleryAppearence)
                    {
                        PreventFolderFromAppearingInGallery(destinationFolderPath);
                    }
                }
                File.Copy(srcFilePath, dstFilePath, overwrite);
                if (deleteSourceAfterCopy)
                {
                    File.Delete(srcFilePath);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// File.Move throws IOException when the destination exists, so an existing target gives
        /// false and is left in place.
        /// </summary>
        public static bool MoveFile(string srcFilePath, string dstFilePath)
        {
            try
            {
                string destinationFolderPath = Path.GetDirectoryName(dstFilePath);
                if (!Directory.Exists(destinationFolderPath))
                {
                    Directory.CreateDirectory(destinationFolderPath);
                    PreventFolderFromAppearingInGallery(destinationFolderPath);
                }
                File.Move(srcFilePath, dstFilePath);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Example: if report.pdf exists, it tries report_1.pdf, report_2.pdf and so on. The base
        /// name is read once, so suffixes never stack. It gives up when the counter reaches 50 and
        /// leaves filePath at the last candidate.
        /// </summary>
        public static bool GetUniqueFilePath(ref string filePath)
        {
            int cnt = 1;
            string dirPath = Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);
            while (File.Exists(filePath))
            {
                if (cnt == 50)
                {
                    break;
                }
                filePath = Path.Combine(dirPath, fileName + "_" + cnt + extension);
                cnt++;
            }
            return !File.Exists(filePath);
        }

        /// <summary>
        /// Returns an empty string for URIs it cannot map, such as non-primary volumes or other
        /// schemes.
        /// </summary>
        public static string GetAbsoluteFilePathFromUri(Uri uri, Android.App.Activity activity, string storagePath)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat
                && DocumentsContract.IsDocumentUri(activity, uri))
            {
                if (IsExternalStorageDocument(uri))
                {
                    // The document id has the form "type:path". Example: "primary:Download/a.pdf"
                    // becomes the external storage root plus "/Download/a.pdf".
                    String[] docId = DocumentsContract.GetDocumentId(uri).Split(':');
                    String type = docId[0];
                    if ("primary".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + docId[1];
                    }
                }
                else if (IsDownloadsDocument(uri))
                {
                    String documentId = DocumentsContract.GetDocumentId(uri);
                    // A non-numeric id is read from the document itself.
                    long id;
                    if (!long.TryParse(documentId, out id))
                    {
                        return GetDataColumn(activity, uri, null, null, storagePath);
                    }
                    Uri contentUri = ContentUris.WithAppendedId(
                            Uri.Parse("content://downloads/public_downloads"), id);
                    return GetDataColumn(activity, contentUri, null, null, storagePath);
                }
                else if (IsMediaDocument(uri))
                {
                    // An id such as "image:42" selects row _id 42 from the matching MediaStore
                    // table. Other types leave contentUrl null.
                    String[] docId = DocumentsContract.GetDocumentId(uri).Split(':');
                    String type = docId[0];
                    Uri contentUrl = null;
                    if ("image".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        contentUrl = MediaStore.Images.Media.ExternalContentUri;
                    }
                    else
                    if ("video".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        contentUrl = MediaStore.Video.Media.ExternalContentUri;
                    }
                    else
                    if ("audio".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        contentUrl = MediaStore.Audio.Media.ExternalContentUri;
                    }
                    string selection = "_id=?";
                    String[] selectionArgs = new String[] {
                                    docId[1]
                            };
                    return GetDataColumn(activity, contentUrl, selection, selectionArgs, storagePath);
                }
            }
            else {
                if ("content".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    return GetDataColumn(activity, uri, null, null, storagePath);
                }
                else
                if ("file".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    return uri.Path;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the _data column. Any exception makes it copy the content into storagePath/Local
        /// and return that copy's path, or an empty string when no copy was made. A null cursor
        /// returns an empty string with no copy.
        /// </summary>
        public static string GetDataColumn(Android.App.Activity activity, Uri uri, string selection, string[] selectionArgs, string storagePath)
        {
            string resultPath = string.Empty;
            try
            {
                string[] projection = { MediaStore.MediaColumns.Data };

                using (ICursor cursor = activity.ManagedQuery(uri, projection, selection, selectionArgs, null))
                {
                    if (cursor != null)
                    {
                        int columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.MediaColumns.Data);
                        // The result of MoveToFirst is not checked. On an empty cursor GetString
                        // throws, and the copy path runs.
                        cursor.MoveToFirst();
                        resultPath = cursor.GetString(columnIndex);
                    }
                };
            }
            catch (Exception)
            {
                try {
                    string tempFolderPath = Path.Combine(storagePath, "Local");
                    if (!Directory.Exists(tempFolderPath)) {
                        Directory.CreateDirectory(tempFolderPath);
                    }
                    // A second-resolution UTC timestamp with no extension. Two copies made in the
                    // same second share a name, and FileMode.Create overwrites the first.
                    string fileName = DateTime.UtcNow.ToString("yyMMdd_HHmmss");
                    string tempFilePath = Path.Combine(tempFolderPath, fileName);
                    using System.IO.Stream source = activity.ContentResolver.OpenInputStream(uri);
                    if (source != null)
                    {
                        using FileStream dest = new FileStream(tempFilePath, FileMode.Create);

                        source.CopyTo(dest);
                        dest.Flush();
                        dest.Close();
                        source.Close();
                        // Only a finished copy is returned.
                        resultPath = tempFilePath;
                    }
                }
                catch (Exception) { }    
            }
            return resultPath;

        }

        /**
         * @param uri The Uri to check.
         * @return Whether the Uri authority is ExternalStorageProvider.
         */
        public static bool IsExternalStorageDocument(Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        /**
         * @param uri The Uri to check.
         * @return Whether the Uri authority is DownloadsProvider.
         */
        public static bool IsDownloadsDocument(Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        /**
         * @param uri The Uri to check.
         * @return Whether the Uri authority is MediaProvider.
         */
        public static bool IsMediaDocument(Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// An empty .nomedia file makes the Android media scanner skip the folder. The using block
        /// closes the handle at once.
        /// </summary>
        public static void PreventFolderFromAppearingInGallery(string folderPath)
        {
            using (File.Create(Path.Combine(folderPath, ".nomedia")))
            {
            }
        }

        /// <summary>
        /// Returns the extension without the dot, upper-cased and cut to 4 characters. Examples:
        /// "a.jpeg" gives "JPEG", "a.html5" gives "HTML", and no extension gives "". A null path
        /// throws.
        /// </summary>
        public static string GetFileExtension(string filePath)
        {
            string extension = Path.GetExtension(filePath);
            if (!string.IsNullOrEmpty(extension)) { 
                extension = extension.Substring(1).ToUpper();
            }
            if (extension.Length > 4)
            {
                extension = extension.Substring(0, 4).ToUpper();
            }
            return extension;
        }

    }
}
