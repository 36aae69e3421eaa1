using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Syromex.Multimedia.Interfaces
{
	public static class DibImage
	{
		/// <summary>
		/// Draws the frame stretched into rect of the device context.
		/// </summary>
		public static void Draw( IntPtr hdc, IDibImage dib, RECT rect )
		{
			using( Bitmap frame = new Bitmap( dib.Width, dib.Height, dib.Stride, PixelFormat.Format24bppRgb, dib.Bits ) )
			using( Graphics g = Graphics.FromHdc( hdc ) )
				g.DrawImage( frame, rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top );
		}
	}
}
