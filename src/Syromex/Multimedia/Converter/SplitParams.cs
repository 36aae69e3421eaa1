/*
 * Stores a split style and a limit for the converter that created it; both are plain values that
 * are read back unchanged.
 */
using System;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;


namespace Syromex.Multimedia.Converter
{
	public class SplitParams : ISplitParams
	{
		RemoteMediaConverter	converter;
		SplitStyle				splitStyle;
		uint					limit;

		public SplitParams( RemoteMediaConverter converter )
		{
			this.converter	= converter;
		}

		public SplitStyle Style { get { return splitStyle; } set { splitStyle = value; } }

		public uint Limit		{ get { return limit; } set { limit = value; } }

		public int TargetCount	{ get { return 0; } }

		public string this[ int index ]	{ get { return string.Empty; } }
	}
}
