/*
 * Describes one conversion input: its file, decode model, start time and length, stream
 * selections, and read-only media, video and audio info, which ConvertSource resolves on first
 * read.
 */
using System;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;


namespace Syromex.Multimedia.Converter
{
	public interface IConvertSource
	{
		string						FileName					{ get; }
		DEC_MODEL					DecodeModel					{ get; set; }
		IVideoDecodeParams			VideoDecodeParams			{ get; }
		IAudioDecodeParams			AudioDecodeParams			{ get; }
		double						TimeStart					{ get; set; }
		double						TimeLength					{ get; set; }
		IMediaVideoInfo				VideoInfo					{ get; }
		IMediaAudioInfo				AudioInfo					{ get; }
		IMediaFileInfo				MediaInfo					{ get; }
	}
}
