/*
 * Keeps an ordered list of ConvertSource objects that all share one converter. Add creates each
 * source, and RemoteMediaConverter enumerates the list both to queue files and to dispose sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	public class ConvertSourceList : IConvertSourceList, IEnumerable
	{
		RemoteMediaConverter converter;
		List<ConvertSource> sourceList = new List<ConvertSource>();

		public ConvertSourceList( RemoteMediaConverter converter )
		{
			this.converter	= converter;
		}

		/// <summary>
		/// The explicit interface indexer returns the same element typed as IConvertSource; an
		/// index out of range throws ArgumentOutOfRangeException from the list.
		/// </summary>
		IConvertSource IConvertSourceList.this[ int index ] { get { return sourceList[index]; } }

		public int Count				{ get { return sourceList.Count; } }
		public ConvertSource this[ int index ] { get { return sourceList[index]; } }

		public IConvertSource Add( string fileName, DEC_MODEL decodeModel, double timeStart )
		{
			ConvertSource cs	= new ConvertSource( converter, fileName, decodeModel, timeStart );
			sourceList.Add( cs );
			return cs;
		}

		public void RemoveAt( int index )
		{
			// Removed sources are not disposed here; the converter's Dispose reaches only the
			// sources still in the list.
			sourceList.RemoveAt( index );
		}

		public void Clear()
		{
			sourceList.Clear();
		}

		/// <summary>
		/// Non-generic enumerator; changing the list during a foreach makes the List enumerator
		/// throw InvalidOperationException.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return sourceList.GetEnumerator();
		}

	}
}
