using System;

namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Dispose pattern base: subclasses override Dispose(bool) and call the base.
	/// </summary>
	public abstract class DisposableObject : IDisposable
	{
		~DisposableObject()
		{
			Dispose( false );
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
		}
	}
}
