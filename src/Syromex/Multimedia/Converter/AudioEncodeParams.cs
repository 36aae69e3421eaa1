/*
 * Stores audio encoding settings set by callers and copies them into an AudioParam through
 * AssignTo, which MediaEncodeParams.ToEncodeParam calls when it builds an EncodeParam.
 */
using System;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public class AudioEncodeParams : IAudioEncodeParams
	{
		public AudioEncodeParams()
		{
		}

		public uint FourCC				{ get; set; }
		public int SampleRate			{ get; set; }
		public int Channels				{ get; set; }
		public int Bitrate				{ get; set; }
		public bool UseVBR				{ get; set; }
		public int MaxBitrate			{ get; set; }
		public int BitsPerSample		{ get; set; }

		/// <summary>
		/// Writes through ref into the caller's AudioParam; UseVBR goes into IsVBR, and every other
		/// field keeps its name.
		/// </summary>
		public void AssignTo( ref AudioParam param )
		{
			param.FourCC		= FourCC;
			param.SampleRate	= SampleRate;
			param.Channels		= Channels;
			param.Bitrate		= Bitrate;
			param.IsVBR			= UseVBR;
			param.MaxBitrate	= MaxBitrate;
			param.BitsPerSample	= BitsPerSample;
		}

	}
}
