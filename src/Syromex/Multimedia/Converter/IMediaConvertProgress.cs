/*
 * A progress sink that is called with the current step and a progress value out of a maximum;
 * RemoteMediaConverter stops the conversion when it returns 1.
 */
using System;
using System.Runtime.InteropServices;
using Syromex.Multimedia.Interfaces;


namespace Syromex.Multimedia.Converter
{
	public interface IMediaConvertProgress
	{
		[PreserveSig]int OnProgress( MediaEncodingStep step, int progress, int progressMax );
	}
}
