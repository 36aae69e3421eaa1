/*
 * Offers preview-image helpers with a safe flag that callers set and clear around image work.
 * ResizeTo draws a DIB into a 24-bit bitmap of the requested size and wraps the result as
 * marshalled bitmap data.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public class ConverterPreview : DisposableObject
	{
		volatile bool	safe;
		bool			getingImage;

		public ConverterPreview()
		{
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		public void EnterSafe()
		{
			safe	= true;
		}

		public void LeaveSafe()
		{
			while( getingImage ) Thread.Sleep( 1 );
			safe	= false;
		}

		public void PrepareFirstImage()
		{
		}

		public IMarshalBitmapData GetImage( int width, int height )
		{
			IMarshalBitmapData data = null;

			return data;
		}

		IMarshalBitmapData ResizeTo( IDibImage dibImage, int width, int height )
		{
			MarshalBitmapData data = null;

			using( Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb) )
			{
				Graphics g = null;
				try
				{
					g = Graphics.FromImage( bitmap );

					// The DIB is drawn through a GDI device context taken from the bitmap's
					// Graphics. Drawing errors are swallowed, so the bitmap is still converted
					// even if nothing was drawn.
					IntPtr memDC		= g.GetHdc();
					RECT rect			= new RECT( 0, 0, width, height );
					DibImage.Draw( memDC, dibImage, rect );
				}
				catch { }

				// The HDC is handed back before the Graphics is disposed and before the bitmap is
				// copied, so the pixels are read only after GDI has finished with them.
				g.ReleaseHdc();
				g.Dispose();

				data = MarshalBitmapData.FromBitmap( bitmap );
			}

			return data;
		}
	}
}
