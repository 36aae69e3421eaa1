/*
 * Start, pause, resume and stop controls that return int status codes.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Converter
{
	public interface IMediaConvertControl
	{
		/// <summary>
		/// PreserveSig keeps the int return as the result when the method is called through COM
		/// interop, instead of turning failure codes into exceptions.
		/// </summary>
		[PreserveSig]int Start();
		[PreserveSig]int Pause();
		[PreserveSig]int Resume();
		[PreserveSig]int Stop();
	}
}
