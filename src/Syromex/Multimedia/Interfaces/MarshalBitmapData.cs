/*
 * Copies a bitmap's pixels into a managed byte array as 24-bit RGB, keeping the bitmap locked only
 * while the bytes are copied.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Interfaces
{
	public class MarshalBitmapData : IMarshalBitmapData
	{
		public int Width		{ get; private set; }
		public int Height		{ get; private set; }
		public int Stride		{ get; private set; }
		public byte[] Bits		{ get; private set; }

		public static MarshalBitmapData FromBitmap( Bitmap bitmap )
		{
			// Asking for Format24bppRgb converts other pixel formats on the fly; Stride includes
			// row padding, so Bits holds Stride times Height bytes, not Width times 3.
			BitmapData bd	= bitmap.LockBits( new Rectangle( 0, 0, bitmap.Width, bitmap.Height ), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb );
			try
			{
				MarshalBitmapData data	= new MarshalBitmapData { Width = bd.Width, Height = bd.Height, Stride = bd.Stride };
				data.Bits	= new byte[ bd.Stride * bd.Height ];
				Marshal.Copy( bd.Scan0, data.Bits, 0, data.Bits.Length );
				return data;
			}
			finally
			{
				// Runs even when the copy throws, so the bitmap is never left locked.
				bitmap.UnlockBits( bd );
			}
		}
	}
}
