/*
 * Prepares image files on disk for the app. It shrinks and re-encodes photos in place, turns them
 * upright from their EXIF orientation tag, makes screen-sized thumbnails, rotates a post's image
 * and renders a board's QR code to PNG. CompressImageEx and RotateImageIfRequired rewrite the
 * source file at its own path. RotatePostImage writes a PNG, builds its thumbnail through
 * DecodeBitmap and CompressBitmapToFileEx, then updates the post record before deleting the old
 * files. The methods share no state, and most report failure by returning false or null instead of
 * throwing.
 */
using System;
using System.IO;
using System.Timers;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using SeldeMex.ip;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Util;
using Android.Graphics;
using Android.Net;
using Android.Media;

using Microsoft.WindowsAzure.MobileServices;
using SQLite;
using ZXing;
using ZXing.Common;

using Path = System.IO.Path;

namespace SeldeMex
{
	public static class Imaging
	{
		/// <summary>
		/// Bounds a file over 100 KB to about 1000 pixels wide (landscape) or 750 high (otherwise),
		/// first with power-of-two sampling and then with an exact scale. It applies the EXIF
		/// rotation, picks a JPEG quality from the decoded byte size, and overwrites the file only
		/// when one of these changed it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CompressImageEx(string imgPath)
		{
			try
			{
				bool isLargeFile = false;
				// The threshold is 102,400 bytes; files at or under it are never scaled, only
				// rotated or re-encoded.
				if (new FileInfo(imgPath).Length > (1024 * 100))
				{
					isLargeFile = true;
				}

				BitmapFactory.Options options = new BitmapFactory.Options();
				// The bounds-only pass fills OutWidth and OutHeight without allocating pixels, so
				// the sample size is known before the real decode.
				options.InJustDecodeBounds = true;
				BitmapFactory.DecodeFile(imgPath, options);
				int height = options.OutHeight;
				int width = options.OutWidth;
				int inSampleSize = 1;
				float scale = 0;
				if (isLargeFile)
				{
					// Example: 4000x3000 halves once to 2000 (sample 2) and stops, since 1000 is
					// not above 1000. Scale = 1000/2000 = 0.5, so the 2000x1500 decode ends near
					// 1000x750. A square image takes the 750 branch.
					if (width > height)
					{
						int max = width;
						while (max / 2 > 1000)
						{
							max /= 2;
							inSampleSize *= 2;
						}
						scale = 1000f / max;
					}
					else{
						// Example: 3000x4000 halves to 2000, then 1000 (sample 4), giving a
						// 750x1000 decode, and scale = 750/1000 = 0.75 yields about 563x750.
						int max = height;
						while (max / 2 > 750)
						{
							max /= 2;
							inSampleSize *= 2;
						}
						scale = 750f / max;
					}
				}
				// Argb8888 makes every pixel four bytes, which the size tiers below rely on, and
				// InScaled false stops density scaling from changing the decoded size.
				options.InSampleSize = inSampleSize;
				options.InJustDecodeBounds = false;
				options.InPreferredConfig = Bitmap.Config.Argb8888;
				options.InScaled = false;
				options.InDither = false;
				Bitmap out_image = BitmapFactory.DecodeFile(imgPath, options);
				if (out_image == null)
				{
					return false;
				}
				bool isRotated = false;

				// An IOException here, for example from reading EXIF, skips the transform and
				// leaves isRotated false; a large file is still rewritten below at its sampled
				// size.
				try{
					Matrix matrix = new Matrix();
					if (isLargeFile){
						matrix.PostScale(scale, scale);
					}
					ExifInterface exif = new ExifInterface(imgPath);
					// A missing Orientation tag reads as 0. Any nonzero value sets isRotated, even
					// one the switch ignores, and that forces the re-encode below.
					int rotation = exif.GetAttributeInt("Orientation", 0);
					switch(rotation){
					// Tags 6, 3 and 8 post 90, 180 and 270 degrees after the scale, so a single
					// CreateBitmap call applies both.
					case 6:
						matrix.PostRotate(90);
						break;
					case 3:
						matrix.PostRotate(180);
						break;
					case 8:
						matrix.PostRotate(270);
						break;
					case 0:
						break;
					}
					if (rotation != 0){
						isRotated = true;
					}
					if (isLargeFile || isRotated){
						// The decoded original is released once the transformed copy replaces it.
						Bitmap original = out_image;
						out_image = Bitmap.CreateBitmap(out_image, 0, 0, out_image.Width, out_image.Height, matrix, true);
						if (out_image != original) original.Dispose();
					}
				}
				catch (IOException) {
				}

				string sExt = Path.GetExtension(imgPath);
				sExt = string.IsNullOrEmpty(sExt) ? string.Empty : sExt.ToLower();
				int quality = 100;
				int size = 0;
				// ByteCount exists from API 12 and AllocationByteCount from API 19, so older
				// levels multiply RowBytes by Height.
				if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.HoneycombMr1)		//12
				{
					size = out_image.RowBytes * out_image.Height;
				}
				else if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.Kitkat)			//19
				{
					size = out_image.ByteCount;
				}
				else
				{
					size = out_image.AllocationByteCount;
				}
				// Only non-PNG files get a lower quality. At four bytes per pixel a 1000x750
				// bitmap is 3,000,000 bytes, above 512,000, so it is saved at 80; anything above
				// 204,800 bytes (51,200 pixels) drops below 100.
				if (sExt != ".png")
				{
					if (size > (1024 * 500))
					{						
						quality = 80;
					}
					else if (size > (1024 * 400))
					{
						quality = 85;
					}
					else if (size > (1024 * 300))
					{
						quality = 90;
					}
					else if (size > (1024 * 200))
					{
						quality = 95;
					}
				}
				// FileMode.Create truncates the source file, so a small, upright image with
				// quality 100 keeps its original bytes.
				if (isLargeFile || isRotated || quality < 100){
					FileStream fileStream = new FileStream(imgPath, FileMode.Create);
					if (sExt == ".png")
					{
						out_image.Compress(Bitmap.CompressFormat.Png, quality, fileStream);
					}
					else{
						out_image.Compress(Bitmap.CompressFormat.Jpeg, quality, fileStream);
					}
					fileStream.Flush();
					fileStream.Dispose();
				}
				if (out_image != null) out_image.Dispose();
			}
			catch (Exception ee)
			{
				return false;
			}
			// It returns false when the full decode yields null or a step throws.
			return true;
		}
		/// <summary>
		/// Returns a downsampling factor, not limited to powers of two. It starts from the smaller
		/// rounded height or width ratio, then rises by one until the sampled pixel count is at
		/// most twice the requested area. Example: 3000x1000 for 500x500 gives ratios 2 and 6, so
		/// 2; 3,000,000/4 = 750,000 exceeds 500,000, so 3 gives 333,333 and is returned. A ratio
		/// that rounds to 0 divides by zero as Infinity, so the loop raises it to 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			int height = options.OutHeight;
			int width = options.OutWidth;
			int inSampleSize = 1;
			if (height > reqHeight || width > reqWidth)
			{
				int heightRatio = (int)Math.Round((float)height / (float)reqHeight);
				int widthRatio = (int)Math.Round((float)width / (float)reqWidth);
				inSampleSize = heightRatio < widthRatio ? heightRatio : widthRatio;
			}

			float totalPixels = width * height;
			float totalReqPixelsCap = reqWidth * reqHeight * 2;
			while (totalPixels / (inSampleSize * inSampleSize) > totalReqPixelsCap)
			{
				inSampleSize++;
			}
			return inSampleSize;
		}

		/// <summary>
		/// Runs DecodeBitmap in a task from Task.Factory.StartNew; the task's result is null
		/// whenever DecodeBitmap returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Task<Bitmap> DecodeBitmapAsync(string path)
		{
			return Task.Factory.StartNew<Bitmap>(() => Imaging.DecodeBitmap(path));
		}
		/// <summary>
		/// Decodes the full image, then scales it so its longer side equals half the screen's
		/// shorter side, enlarging small images too. On a 1080x1920 screen reqSize is 540, so a
		/// 4000x3000 image gives a ratio of about 7.41 and a 540x405 result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Bitmap DecodeBitmap(string path)
		{
			try{
				Bitmap bitmap = BitmapFactory.DecodeFile(path);
				if (bitmap != null)
				{
					DisplayMetrics dm = global::Android.App.Application.Context.Resources.DisplayMetrics;
					// The halving is integer division before conversion, so an odd side drops its
					// half pixel.
					float reqSize = dm.WidthPixels < dm.HeightPixels ? dm.WidthPixels / 2 : dm.HeightPixels / 2;
					float ratio = bitmap.Width < bitmap.Height ? bitmap.Height / reqSize : bitmap.Width / reqSize;
					int newW = (int)(bitmap.Width / ratio);
					int newH = (int)(bitmap.Height / ratio);
					Bitmap bitmap2 = null;
					// A side that truncates to 0, as in a very thin image, skips scaling and leads
					// to null; the full-size decode is recycled either way.
					if (newW > 0 && newH > 0)
					{
						bitmap2 = Bitmap.CreateScaledBitmap(bitmap, newW, newH, true);
					}
					bitmap.Recycle();
					bitmap.Dispose();
					if (bitmap2 != null){
						return bitmap2;
					}
				}
			}
			catch(Exception ee){
			}
			return null;
		}
		/// <summary>
		/// Rewrites the file upright when its EXIF tag is 6, 3 or 8, saving at quality 100 as PNG
		/// for .png and JPEG otherwise. A missing tag reads as 1 and, like every other value,
		/// leaves the file untouched. False comes only from an exception, including one from a
		/// failed decode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool RotateImageIfRequired(string imgFilePath)
		{
			try
			{
				ExifInterface exif = new ExifInterface(imgFilePath);
				int rotation = exif.GetAttributeInt("Orientation", 1);
				if (rotation != 1)
				{
					int angle = 0;
					switch (rotation)
					{
						case 6:
							angle = 90;
							break;
						case 3:
							angle = 180;
							break;
						case 8:
							angle = 270;
							break;
					}
					if (angle != 0)
					{
						Matrix matrix = new Matrix();
						matrix.PostRotate(angle);
						Bitmap bmpOriginal = BitmapFactory.DecodeFile(imgFilePath);
						Bitmap bmpResult = Bitmap.CreateBitmap(bmpOriginal, 0, 0, bmpOriginal.Width, bmpOriginal.Height, matrix, true);
						// The stream opens only after the rotated bitmap exists, so the file is
						// truncated just before the new bytes are written.
						FileStream stream = new FileStream(imgFilePath, FileMode.Create);
						string sExt = Path.GetExtension(imgFilePath);
						if (string.IsNullOrEmpty(sExt)){
							sExt = string.Empty;
						}
						else{
							sExt = sExt.ToLower();
						}
						if (sExt == ".png"){
							bmpResult.Compress(Bitmap.CompressFormat.Png, 100, stream);
						}
						else{
							bmpResult.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
						}
						stream.Flush();
						stream.Close();
						bmpOriginal.Dispose(); bmpOriginal = null;
						bmpResult.Dispose(); bmpResult = null;
					}
				}
			}
			catch (Exception ee)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Rotates a post's stored image by angle degrees and saves it as PNG at 100. A .png file
		/// is overwritten in place. Any other name gets its last extension replaced by .png, so
		/// photo.jpg becomes photo.png and a name with no dot just gains .png.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool RotatePostImage(string boardId, string localFileName, int postId, int angle, ref string changedFileName, string imagesPath, string tnImagesPath, string loggedInUser, object dbLock)
		{
			try
			{
				string resultFilePath = Path.Combine(imagesPath, boardId, localFileName);
				string tnFilePath = string.Empty;
				Matrix matrix = new Matrix();
				matrix.SetRotate(angle);
				Bitmap bmp = BitmapFactory.DecodeFile(resultFilePath);
				if(bmp != null){
					Bitmap bmp1 = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matrix, false);
					if (bmp1 != null){
						string changedPath = resultFilePath;
						bool isRotatedPng = false;

						string ext = Path.GetExtension(resultFilePath);
						ext = string.IsNullOrEmpty(ext) ? string.Empty : ext.ToLower();
						// tnFilePath records the old thumbnail only for renamed files; a .png
						// keeps its name, so its thumbnail is overwritten instead.
						if (ext.ToLower() != ".png"){
							tnFilePath = Path.Combine(tnImagesPath, boardId, localFileName);
							isRotatedPng = true;

							int nLastDotIndex = localFileName.LastIndexOf(".", StringComparison.OrdinalIgnoreCase);
							if (nLastDotIndex != -1)
							{
								localFileName = localFileName.Substring(0, nLastDotIndex);
							}
							localFileName += ".png";
							changedPath = Path.Combine(imagesPath, boardId, localFileName);
						}
						Stream stream = new FileStream(changedPath, FileMode.Create);
						bmp1.Compress(Bitmap.CompressFormat.Png, 100, stream);
						stream.Flush();
						stream.Close();

						// The thumbnail comes from the file just written, sized by DecodeBitmap
						// and encoded as JPEG at 80 whatever the name's extension. If that decode
						// fails no thumbnail is written, but the method still returns true.
						Bitmap bmp2 = DecodeBitmap(changedPath);
						if (bmp2 != null){
							CompressBitmapToFileEx(bmp2, Path.Combine(tnImagesPath, boardId, localFileName), Bitmap.CompressFormat.Jpeg, 80);
							bmp2.Dispose();
						}
						bmp.Dispose();
						bmp1.Dispose();

						// For a renamed file, the post is loaded by postId and saved with the new
						// name and size text. FileExtension changes only if it was already set.
						// The old image and thumbnail are deleted afterwards, and the caller gets
						// the new name through changedFileName; a .png input leaves it as passed.
						if (isRotatedPng){
							DAL dbManager = new DAL(loggedInUser, dbLock);
							Post post = dbManager.GetItem<Post>(postId);
							post.LocalImageFileName = localFileName;
							if (!string.IsNullOrEmpty(post.FileExtension)){
								post.FileExtension = ".png";
							}
							post.FileSizeText = Global.GetFileSizeText(changedPath);
							dbManager.SaveItem<Post>(post);
							if(File.Exists(resultFilePath)){
								File.Delete(resultFilePath);
							}
							if(File.Exists(tnFilePath)){
								File.Delete(tnFilePath);
							}
							changedFileName = localFileName;
						}
						return true;
					}
				}
			}catch(Exception ee){
			}
			// Files written before a failure stay on disk.
			return false;
		}

		/// <summary>
		/// Writes bmp to filePath, creating the directory if needed and passing any newly created
		/// one to FileSystem.PreventFolderFromAppearingInGallery. The format is PNG for .png and
		/// JPEG otherwise, an existing file is replaced, bmp stays the caller's to dispose, and any
		/// exception yields false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CompressBitmapToFile(Bitmap bmp, string filePath, int quality = 80)
		{
			try
			{
				string directory = Path.GetDirectoryName(filePath);
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
					FileSystem.PreventFolderFromAppearingInGallery(directory);
				}
				string ext = Path.GetExtension(filePath);
				ext = string.IsNullOrEmpty(ext) ? string.Empty : ext.ToLower();
				using (FileStream s = new FileStream(filePath, FileMode.Create))
				{
					if (ext == ".png"){
						bmp.Compress(Bitmap.CompressFormat.Png, quality, s);
					}
					else{
						bmp.Compress(Bitmap.CompressFormat.Jpeg, quality, s);
					}
					s.Flush();
					s.Close();
				}
				return true;
			}
			catch (Exception ee)
			{
				return false;
			}
		}
		/// <summary>
		/// Same as CompressBitmapToFile, except the caller chooses the format, so the bytes need
		/// not match the extension.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CompressBitmapToFileEx(Bitmap bmp, string filePath, Bitmap.CompressFormat format, int quality = 80)
		{
			try
			{
				string directory = Path.GetDirectoryName(filePath);
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
					FileSystem.PreventFolderFromAppearingInGallery(directory);
				}
				
				using (FileStream s = new FileStream(filePath, FileMode.Create))
				{
					bmp.Compress(format, quality, s);
					s.Flush();
					s.Close();
				}
				return true;
			}
			catch (Exception ee)
			{
				return false;
			}
		}
		/// <summary>
		/// Renders an 800x800 QR code with margin 1 and no text, encoding BoardQRCode(boardId,
		/// dn).GetQRJsonString(), and saves it as PNG at 100 under profileImagesPath, named after
		/// boardId. There is no existence check, so each call re-renders and replaces the file.
		/// False means an exception occurred or the write failed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CreateBoardQRCodeIfNotExist(string boardId, string dn, string profileImagesPath)
		{
			string imagePath = Path.Combine(profileImagesPath, boardId + DB.QR_CODE_IMAGE_EXT);
			try{
				ZXing.BarcodeWriter writer = new BarcodeWriter();
				writer.Format = BarcodeFormat.QR_CODE;
				writer.Options.Height = 800;
				writer.Options.Width = 800;
				writer.Options.Margin = 1;
				writer.Options.PureBarcode = true;
				BoardQRCode qrJson = new BoardQRCode(boardId, dn);
				using(Bitmap qrCodeBmp = writer.Write(qrJson.GetQRJsonString())){
					return Imaging.CompressBitmapToFileEx(qrCodeBmp, imagePath, Bitmap.CompressFormat.Png, 100);
				}
			}catch(Exception ee){
			}
			return false;
		}
	}

}
