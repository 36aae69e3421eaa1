/*
 * Settings for splitting the output by a style and a limit, with a count and a string for each
 * index.
 */
using System;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public interface ISplitParams
	{
		SplitStyle						Style						{ get; set; }
		uint							Limit						{ get; set; }
		int								TargetCount					{ get; }
		string							this[int index]				{ get; }
	}
}
