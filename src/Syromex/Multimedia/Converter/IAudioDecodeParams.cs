/*
 * Lets callers choose which program and stream supply audio, and set a direct-copy flag.
 */
using System;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public interface IAudioDecodeParams
	{
		int ProgramID		{ get; set; }
		int StreamID		{ get; set; }
		bool DirectCopy		{ get; set; }
	}
}
