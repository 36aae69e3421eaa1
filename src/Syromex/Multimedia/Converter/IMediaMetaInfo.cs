/*
 * Text metadata tags for the output; MediaMetaInfo copies all seven into a MetaDataInfo when
 * encode parameters are built.
 */
using System;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;



namespace Syromex.Multimedia.Converter
{
	public interface IMediaMetaInfo
	{
		string Artist		{ get; set; }
		string Title		{ get; set; }
		string TrackNumber	{ get; set; }
		string Album		{ get; set; }
		string Year			{ get; set; }
		string Genre		{ get; set; }
		string Publisher	{ get; set; }
	}

}
