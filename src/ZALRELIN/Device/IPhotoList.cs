/*
 * Declares photos, added by destination file name (optionally with media type and creation and
 * modification times), found by object id, and removable.
 */
using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IPhotoList.
	/// </summary>
	public interface IPhotoList: System.Collections.ICollection
	{
		IPhoto Add(string destFileName);

		IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime);

		IPhoto Find(object id);

		void Clear();

		bool Remove(IPhoto value);

		void RemoveAt(int index);

		IPhoto this[int index] { get; }
	}
}
