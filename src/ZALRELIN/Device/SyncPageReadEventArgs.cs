/*
 * Reports one page of a paged load: its index among PageCount pages, the page size, the overall
 * total and that page's items, passed as an untyped object the receiver must cast.
 */
using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// One page of a paged load.
	/// </summary>
	public class SyncPageReadEventArgs : EventArgs
	{
		public SyncPageReadEventArgs(int pageIndex, int pageCount, int pageSize, int total, object items)
		{
			PageIndex = pageIndex;
			PageCount = pageCount;
			PageSize = pageSize;
			Total = total;
			Items = items;
		}

		public int PageIndex { get; private set; }

		public int PageCount { get; private set; }

		public int PageSize { get; private set; }

		public int Total { get; private set; }

		public object Items { get; private set; }
	}
}
