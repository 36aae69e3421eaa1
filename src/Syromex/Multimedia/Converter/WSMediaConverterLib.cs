using System;
using System.Runtime.InteropServices;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.Converter
{
	/// <summary>
	/// The native converter engine. addConvertFile queues a file and returns at once; the engine
	/// converts its queue in order and reports through the callback (lparam: 1..6 a step, 7 done,
	/// 0 encoding progress). On Linux the library is mapped by Program.exe.config.
	/// </summary>
	internal static class WSMediaConverterLib
	{
		const string Engine	= "libWSMediaConverter.dylib";

		[DllImport( Engine, CallingConvention = CallingConvention.Cdecl )]
		public static extern int addConvertFile( ConvertNotificationCallback callback, string inputFile, StructMediaEncodeParam param, string outputFile );

		[DllImport( Engine, EntryPoint = "pauseConvert", CallingConvention = CallingConvention.Cdecl )]
		public static extern int pause();

		[DllImport( Engine, EntryPoint = "resumeConvert", CallingConvention = CallingConvention.Cdecl )]
		public static extern int resume();

		[DllImport( Engine, EntryPoint = "stopConvert", CallingConvention = CallingConvention.Cdecl )]
		public static extern int stop();
	}
}
