/*
 * Holds one converter's output settings and builds an EncodeParam from them. The video, audio and
 * metadata sub-objects are created once in the constructor and the same instances are returned
 * every time, so callers edit them in place. ToEncodeParam and RemoteMediaConverter.Start
 * therefore always read the latest values.
 */
using System;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;


namespace Syromex.Multimedia.Converter
{
	public class MediaEncodeParams : IMediaEncodeParams
	{
		/// <summary>
		/// The owning converter; EstimateDiskSpace checks it for null.
		/// </summary>
		RemoteMediaConverter		converter;
		uint						fileFourCC;
		bool						useTwoPass;
		bool						disableVideo;
		bool						disableAudio;
		VideoEncodeParams			videoEncodeParams;
		AudioEncodeParams			audioEncodeParams;
		MediaMetaInfo				metaInfo;

		public MediaEncodeParams( RemoteMediaConverter converter )
		{
			this.converter		= converter;
			videoEncodeParams	= new VideoEncodeParams();
			audioEncodeParams	= new AudioEncodeParams();
			metaInfo			= new MediaMetaInfo();
		}

		public uint FileFourCC			{ get { return fileFourCC; } set { fileFourCC = value; } }

		public bool UseTwoPass			{ get { return useTwoPass; } set { useTwoPass = value; } }

		public long EstimateDiskSpace	{ get { long s=0; if( converter != null ) { } return s; } }

		public bool DisableVideo		{ get { return disableVideo; } set { disableVideo = value; } }

		public bool DisableAudio		{ get { return disableAudio; } set { disableAudio = value; } }

		public IVideoEncodeParams		VideoEncodeParams	{ get { return videoEncodeParams; } }

		public IAudioEncodeParams		AudioEncodeParams	{ get { return audioEncodeParams; } }

		public IMediaMetaInfo			MetaInfo			{ get { return metaInfo; } }

		/// <summary>
		/// Copies the file FourCC and the disable flags, then lets each sub-object fill its nested
		/// part of param through ref; UseTwoPass does not appear in the result.
		/// </summary>
		public EncodeParam ToEncodeParam()
		{
			EncodeParam param	= new EncodeParam();
			param.FourCC		= fileFourCC;
			param.VideoDisable	= disableVideo;
			param.AudioDisable	= disableAudio;
			videoEncodeParams.AssignTo( ref param.Video );
			audioEncodeParams.AssignTo( ref param.Audio );
			metaInfo.AssignTo( ref param.metaDataInfo );
			return param;
		}

	}
}
