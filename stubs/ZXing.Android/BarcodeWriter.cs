// Replacement of ZXing's Android BarcodeWriter: ZXing.Net encodes, the modules are drawn into an Android.Graphics.Bitmap.
using Android.Graphics;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
	/// <summary>Format, Options and Write(string) come from ZXing.Net's writer; only the rendering is here.</summary>
	public class BarcodeWriter : BarcodeWriter<Bitmap>
	{
		public BarcodeWriter()
		{
			Renderer = new BitmapRenderer();
		}
	}

	internal sealed class BitmapRenderer : IBarcodeRenderer<Bitmap>
	{
		const int Black = unchecked((int)0xFF000000);
		const int White = unchecked((int)0xFFFFFFFF);

		public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content)
		{
			return Render(matrix, format, content, null);
		}

		/// <summary>One pixel per matrix cell (ZXing.Net already scaled the matrix to the requested size).</summary>
		public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
		{
			int width = matrix.Width;
			int height = matrix.Height;
			var pixels = new int[width * height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					pixels[y * width + x] = matrix[x, y] ? Black : White;
				}
			}
			Bitmap bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
			bitmap.SetPixels(pixels, 0, width, 0, 0, width, height);
			return bitmap;
		}
	}
}

namespace ZXing.Mobile
{
	// Keeps the namespace in the assembly for the code's using directives (an empty one is not emitted).
	internal static class NamespaceMarker
	{
	}
}
