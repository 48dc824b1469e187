// Stand-in for the Android platform: Android.Graphics, with decoding, drawing and encoding done by SkiaSharp.
using System;
using System.IO;
using System.Linq;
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

		internal SKBitmap Sk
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

		/// <summary>Colors are ARGB ints, row by row with the given stride.</summary>
		public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			// Bounds are not checked here. A column past the right edge lands in the next row,
			// where Android throws IllegalArgumentException. There is also no
			// IllegalStateException for an immutable bitmap, as Android has.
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
			// Android returns the source itself for an immutable source, the whole area and no
			// transform, but this stub always makes a new bitmap.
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

		public static System.Threading.Tasks.Task<Bitmap> DecodeFileAsync(string pathName)
		{
			return System.Threading.Tasks.Task.Run(() => DecodeFile(pathName, null));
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

	/// <summary>An ARGB color.</summary>
	public struct Color
	{
		readonly uint argb;

		public Color(int argb)
		{
			this.argb = (uint)argb;
		}

		public Color(byte r, byte g, byte b) : this(r, g, b, 255)
		{
		}

		public Color(byte r, byte g, byte b, byte a)
		{
			argb = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
		}

		public int ToArgb()
		{
			return (int)argb;
		}

		public static Color Rgb(int red, int green, int blue)
		{
			return new Color((byte)red, (byte)green, (byte)blue);
		}

		/// <summary>#RGB, #ARGB, #RRGGBB or #AARRGGBB (also as resource colors are written).</summary>
		public static Color ParseColor(string colorString)
		{
			// Unlike Android's parseColor, the # may be left out and #RGB and #ARGB are accepted,
			// but color names such as "red" are not.
			string hex = colorString.Trim().TrimStart('#');
			if (hex.Length == 3 || hex.Length == 4)
			{
				hex = string.Concat(hex.Select(c => new string(c, 2)));
			}
			uint value = Convert.ToUInt32(hex, 16);
			if (hex.Length == 6)
			{
				value |= 0xff000000;
			}
			else if (hex.Length != 8)
			{
				throw new ArgumentException("Unknown color");
			}
			return new Color((int)value);
		}

		public static Color Black
		{
			get { return new Color(unchecked((int)0xff000000)); }
		}

		public static Color White
		{
			get { return new Color(unchecked((int)0xffffffff)); }
		}

		public override string ToString()
		{
			return "#" + argb.ToString("x8");
		}
	}

	public class RectF : Java.Lang.Object
	{
		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }

		public float Width()
		{
			return Right - Left;
		}

		public float Height()
		{
			return Bottom - Top;
		}
	}

	public class Path : Java.Lang.Object
	{
		internal readonly SKPath Sk = new SKPath();

		public void Reset()
		{
			Sk.Reset();
		}

		public void MoveTo(float x, float y)
		{
			Sk.MoveTo(x, y);
		}

		public void LineTo(float x, float y)
		{
			Sk.LineTo(x, y);
		}

		public void QuadTo(float x1, float y1, float x2, float y2)
		{
			Sk.QuadTo(x1, y1, x2, y2);
		}
	}

	public class Paint : Java.Lang.Object
	{
		public enum Style
		{
			Fill = 0,
			Stroke = 1,
		}

		public enum Join
		{
			Round = 1,
			Bevel = 2,
		}

		public Paint()
		{
		}

		public bool AntiAlias { get; set; }
		public Color Color { get; set; } = Color.Black;
		public float StrokeWidth { get; set; }
		public Join StrokeJoin { get; set; }
		public Style PaintStyle { get; private set; }

		public void SetStyle(Style style)
		{
			PaintStyle = style;
		}

		internal SKPaint ToSk()
		{
			return new SKPaint
			{
				IsAntialias = AntiAlias,
				Color = new SKColor((uint)Color.ToArgb()),
				StrokeWidth = StrokeWidth,
				Style = PaintStyle == Style.Fill ? SKPaintStyle.Fill : PaintStyle == Style.Stroke ? SKPaintStyle.Stroke : SKPaintStyle.StrokeAndFill,
				StrokeJoin = StrokeJoin == Join.Bevel ? SKStrokeJoin.Bevel : StrokeJoin == Join.Round ? SKStrokeJoin.Round : SKStrokeJoin.Miter,
			};
		}
	}

	/// <summary>Draws into a bitmap through SkiaSharp.</summary>
	public class Canvas : Java.Lang.Object
	{
		readonly SKCanvas sk;

		public Canvas(Bitmap bitmap)
		{
			sk = new SKCanvas(bitmap.Sk);
		}

		public void DrawPath(Path path, Paint paint)
		{
			using (SKPaint skPaint = paint.ToSk())
			{
				sk.DrawPath(path.Sk, skPaint);
			}
		}

		protected override void Dispose(bool disposing)
		{
			sk.Dispose();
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
	public abstract class Drawable : Java.Lang.Object
	{
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color)
		{
		}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }

		public int IntrinsicWidth
		{
			// Android scales this to the resources' density, but here the resources are ignored
			// and the bitmap's own width is given.
			get { return Bitmap?.Width ?? -1; }
		}

		public int IntrinsicHeight
		{
			get { return Bitmap?.Height ?? -1; }
		}
	}
}
