/*
 * Declares read-only details of one device file or folder, including length, attributes, times, a
 * shortcut path and a child folder flag.
 */
using System;

namespace ZALRELIN.Device
{
	public interface IDeviceFileInfo
	{
		string Name { get; }

		string Path { get; }
		
		long Length { get; }
		
		FileAttribute FileAttributes { get; }
		
		bool IsFolder { get; }

		DateTime CreationTime { get; }

		DateTime LastWriteTime { get; }
		
		string ShortCutPath { get; }

		bool HasChildFolder { get; }
	}
}
