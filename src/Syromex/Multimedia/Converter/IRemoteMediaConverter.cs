/*
 * The top-level converter contract: output file, encode, clip and split settings, the list of
 * sources and a progress sink, plus the start, pause, resume and stop controls it inherits.
 */
using System;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public interface IRemoteMediaConverter : IMediaConvertControl
	{
		string							OutputFile					{ get; set; }
		IMediaEncodeParams				EncodeParams				{ get; }
        EncodeClipTime                  ClipTime                    { get; set; }
        ISplitParams					SplitParams					{ get; }
		IConvertSourceList				Sources						{ get; }

		IMediaConvertProgress			Progress					{ get; set; }
	}
}
