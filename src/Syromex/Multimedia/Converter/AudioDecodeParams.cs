/*
 * Holds the program, stream and direct-copy choices for audio decoding, and turns them into a
 * DecParam only when at least one of them differs from its default.
 */
using System;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public class AudioDecodeParams : IAudioDecodeParams
	{
		public AudioDecodeParams()
		{
		}

		public int ProgramID		{ get; set; }
		public int StreamID			{ get; set; }
		public bool DirectCopy		{ get; set; }

		public DecParam GetDecParam()
		{
			// All defaults (0, 0, false) mean no selection, so null is returned; for example
			// StreamID 3 on its own gives a DecParam with ProgramID 0 and Track 3.
			if( ProgramID != 0 || StreamID != 0 || DirectCopy )
			{
				DecParam dp	= new DecParam();
				dp.ProgramID	= ProgramID;
				dp.Track		= StreamID;
				dp.DirectCopy	= DirectCopy;
				return dp;
			}
			return null;
		}
	}
}
