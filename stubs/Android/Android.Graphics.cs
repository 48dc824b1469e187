// Stand-in for the Android platform: Android.Graphics, with decoding, drawing and encoding done by SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object
	{
		SKBitmap sk;

		internal Bitmap(SKBitmap sk)
		{
			this.sk = sk;
		}

		SKBitmap Sk
		{
			get { return sk ?? throw new InvalidOperationException("Can't use a recycled bitmap"); }
		}

		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config();

			Config()
			{
			}
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
			public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);

			internal readonly SKEncodedImageFormat Format;

			CompressFormat(SKEncodedImageFormat format)
			{
				Format = format;
			}
		}

		static SKImageInfo Info(int width, int height)
		{
			return new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
		}

		static SKSamplingOptions Sampling(bool filter)
		{
			return filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest, SKMipmapMode.None);
		}

		public int Width
		{
			get { return Sk.Width; }
		}

		public int Height
		{
			get { return Sk.Height; }
		}

		public int RowBytes
		{
			get { return Sk.RowBytes; }
		}

		public int ByteCount
		{
			get { return Sk.ByteCount; }
		}

		public int AllocationByteCount
		{
			get { return Sk.ByteCount; }
		}

		public void Recycle()
		{
			sk?.Dispose();
			sk = null;
		}

		protected override void Dispose(bool disposing)
		{
			Recycle();
		}

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			using (SKImage image = SKImage.FromBitmap(Sk))
			using (SKData data = image.Encode(format.Format, quality))
			{
				if (data == null)
				{
					return false;
				}
				data.SaveTo(stream);
				return true;
			}
		}

		public int GetPixel(int x, int y)
		{
			return (int)(uint)Sk.GetPixel(x, y);
		}

		/// <summary>Colors are ARGB ints, row by row with the given stride.</summary>
		public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			SKColor[] all = Sk.Pixels;
			for (int row = 0; row < height; row++)
			{
				for (int column = 0; column < width; column++)
				{
					all[(y + row) * Sk.Width + x + column] = new SKColor((uint)pixels[offset + row * stride + column]);
				}
			}
			Sk.Pixels = all;
		}

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			var bitmap = new SKBitmap(Info(width, height));
			bitmap.Erase(SKColors.Transparent);
			return new Bitmap(bitmap);
		}

		/// <summary>The source rectangle drawn through the matrix into a bitmap just large enough for the result.</summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			SKMatrix matrix = m == null ? SKMatrix.Identity : m.Sk;
			SKRect bounds = matrix.MapRect(SKRect.Create(width, height));
			var result = new SKBitmap(Info((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height)));
			using (var canvas = new SKCanvas(result))
			using (SKImage image = SKImage.FromBitmap(source.Sk))
			{
				canvas.Clear(SKColors.Transparent);
				canvas.Translate(-bounds.Left, -bounds.Top);
				canvas.Concat(matrix);
				canvas.DrawImage(image, SKRect.Create(x, y, width, height), SKRect.Create(width, height), Sampling(filter));
			}
			return new Bitmap(result);
		}

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			return new Bitmap(src.Sk.Resize(Info(dstWidth, dstHeight), Sampling(filter)));
		}
	}

	public static class BitmapFactory
	{
		public sealed class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public Bitmap.Config InPreferredConfig { get; set; }
			public bool InScaled { get; set; } = true;
			public bool InDither { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeFile(string pathName)
		{
			return DecodeFile(pathName, null);
		}

		/// <summary>Null when the file is missing or not an image.</summary>
		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (!File.Exists(pathName))
			{
				return null;
			}
			using (FileStream stream = File.OpenRead(pathName))
			{
				return Decode(stream, opts);
			}
		}

		public static Bitmap DecodeStream(Stream stream)
		{
			return Decode(stream, null);
		}

		static Bitmap Decode(Stream stream, Options opts)
		{
			using (SKCodec codec = SKCodec.Create(stream))
			{
				if (opts != null)
				{
					opts.OutWidth = codec == null ? -1 : codec.Info.Width;
					opts.OutHeight = codec == null ? -1 : codec.Info.Height;
				}
				if (codec == null || (opts != null && opts.InJustDecodeBounds))
				{
					return null;
				}
				SKBitmap decoded = SKBitmap.Decode(codec, new SKImageInfo(codec.Info.Width, codec.Info.Height, SKImageInfo.PlatformColorType, SKAlphaType.Premul));
				if (decoded == null)
				{
					return null;
				}
				int sample = 1;
				while (opts != null && sample * 2 <= opts.InSampleSize)
				{
					sample *= 2;
				}
				if (sample > 1)
				{
					var info = new SKImageInfo(Math.Max(1, decoded.Width / sample), Math.Max(1, decoded.Height / sample), decoded.ColorType, decoded.AlphaType);
					SKBitmap sampled = decoded.Resize(info, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None));
					decoded.Dispose();
					decoded = sampled;
				}
				if (opts != null)
				{
					opts.OutWidth = decoded.Width;
					opts.OutHeight = decoded.Height;
				}
				return new Bitmap(decoded);
			}
		}
	}

	/// <summary>A 3x3 transform; Post* operations apply after the current one.</summary>
	public class Matrix : Java.Lang.Object
	{
		internal SKMatrix Sk = SKMatrix.Identity;

		public bool PostScale(float sx, float sy)
		{
			Sk = Sk.PostConcat(SKMatrix.CreateScale(sx, sy));
			return true;
		}

		public bool PostRotate(float degrees)
		{
			Sk = Sk.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
			return true;
		}

		public void SetRotate(float degrees)
		{
			Sk = SKMatrix.CreateRotationDegrees(degrees);
		}
	}
}

namespace Android.Graphics.Drawables
{
	// Keeps the namespace in the assembly for the code's using directives (an empty one is not emitted).
	internal static class NamespaceMarker
	{
	}
}
