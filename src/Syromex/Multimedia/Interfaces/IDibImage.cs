using System;

namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// A decoded frame: 24-bit RGB rows, top row first, Stride bytes apart.
	/// </summary>
	public interface IDibImage
	{
		int		Width	{ get; }
		int		Height	{ get; }
		int		Stride	{ get; }
		IntPtr	Bits	{ get; }
	}
}
