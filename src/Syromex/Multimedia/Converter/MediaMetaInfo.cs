/*
 * A plain store for seven text tags. AssignTo copies each tag, null included, into the matching
 * field of a MetaDataInfo passed by ref, as MediaEncodeParams.ToEncodeParam does.
 */
using System;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public class MediaMetaInfo : IMediaMetaInfo
	{
		public MediaMetaInfo()
		{
		}

		public string Artist						{ get; set; }
		public string Title							{ get; set; }
		public string TrackNumber					{ get; set; }
		public string Album							{ get; set; }
		public string Year							{ get; set; }
		public string Genre							{ get; set; }
		public string Publisher						{ get; set; }

		/// <summary>
		/// The ref parameter lets it write straight into the nested metaDataInfo field of the
		/// caller's EncodeParam.
		/// </summary>
		public void AssignTo( ref MetaDataInfo metaInfo )
		{
			metaInfo.Album	= Album;
			metaInfo.Artist	= Artist;
			metaInfo.Year	= Year;
			metaInfo.Genre	= Genre;
			metaInfo.Publisher	= Publisher;
			metaInfo.Title	= Title;
			metaInfo.TrackNumber	= TrackNumber;
		}

	}
}
