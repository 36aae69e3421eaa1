/*
 * Holds video program, stream and sub-stream choices plus a direct-copy flag, and turns them into
 * a DecParam only when at least one of them is set.
 */
using System;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public class VideoDecodeParams : IVideoDecodeParams
	{
		public VideoDecodeParams()
		{
		}

		public int ProgramID	{ get; set; }
		public int StreamID		{ get; set; }
		public bool DirectCopy	{ get; set; }
		public int SubStreamID	{ get; set; }

		public DecParam GetDecParam()
		{
			// All four at their defaults means no selection and null; for example, SubStreamID 2
			// on its own gives a DecParam with SubTrack 2, Track 0 and ProgramID 0.
			if( ProgramID != 0 || StreamID != 0 || DirectCopy || SubStreamID != 0 )
			{
				DecParam dp	= new DecParam();
				dp.ProgramID	= ProgramID;
				dp.Track		= StreamID;
				dp.DirectCopy	= DirectCopy;
				dp.SubTrack		= SubStreamID;
				return dp;
			}
			return null;
		}
	}
}
