/*
 * An indexed list of conversion inputs; Add builds a source from a file name, a decode model and a
 * start time, and returns it.
 */
using System;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public interface IConvertSourceList
	{
		int								Count						{ get; }
		IConvertSource					this[int index]				{ get; }
		IConvertSource					Add( string fileName, DEC_MODEL decodeModel, double timeStart );
		void							RemoveAt( int index );
		void							Clear();
	}
}
