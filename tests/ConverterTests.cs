/*
 * Converts audio through RemoteMediaConverter and checks the result with the ffmpeg and ffprobe
 * command-line tools. Each test gets its own temporary folder, which Dispose deletes. The test
 * class is also the converter's progress sink: OnProgress records every percent and sets done at
 * 100, and the tests wait on done. Converter makes a sine tone WAV with ffmpeg, then sets the
 * encode parameters for AAC inside an M4A file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Syromex.Multimedia.Converter;
using Syromex.Multimedia.Interfaces;
using Xunit;

namespace Tests
{
	// 003's RemoteMediaConverter on the engine stand-in (stubs/converter, which runs ffmpeg).
	public class ConverterTests : IDisposable, IMediaConvertProgress
	{
		readonly string dir = Directory.CreateDirectory (Path.Combine (Path.GetTempPath (), "conv-" + Guid.NewGuid ())).FullName;
		/// <summary>
		/// Locked on both sides, since the test thread reads this list while the converter reports.
		/// </summary>
		readonly List<int> percents = new List<int> ();
		readonly ManualResetEvent done = new ManualResetEvent (false);

		public void Dispose () => Directory.Delete (dir, true);

		int IMediaConvertProgress.OnProgress (MediaEncodingStep step, int progress, int progressMax)
		{
			lock (percents) percents.Add (progress);
			if (progress == 100) done.Set ();
			return 0;
		}

		static string Run (string exe, string args)
		{
			// Standard output is read to its end before WaitForExit, so a full pipe cannot stall
			// the child.
			var p = Process.Start (new ProcessStartInfo (exe, args) { UseShellExecute = false, RedirectStandardOutput = true });
			string output = p.StandardOutput.ReadToEnd ();
			p.WaitForExit ();
			return output.Trim ();
		}

		/// <summary>
		/// Packs four characters with the first in the low byte: "M4A " gives 0x2041344D.
		/// </summary>
		static uint FourCC (string s) => (uint) (s [0] | s [1] << 8 | s [2] << 16 | s [3] << 24);

		// Queues a sine tone of the given length for AAC in an .m4a file, as 012 sets the parameters.
		RemoteMediaConverter Converter (int seconds, string output)
		{
			string input = Path.Combine (dir, "in.wav");
			// -ac 1 makes a mono input, so the two channels checked later come from the encode
			// parameters.
			Run ("ffmpeg", $"-v error -y -f lavfi -i sine=duration={seconds} -ac 1 \"{input}\"");
			var conv = new RemoteMediaConverter { OutputFile = output, Progress = this };
			conv.Sources.Add (input, DEC_MODEL.DECM_FILT, 0);
			IMediaEncodeParams p = conv.EncodeParams;
			p.FileFourCC = FourCC ("M4A ");
			p.DisableVideo = true;
			p.AudioEncodeParams.FourCC = FourCC ("AAC ");
			p.AudioEncodeParams.SampleRate = 44100;
			p.AudioEncodeParams.Channels = 2;
			p.AudioEncodeParams.Bitrate = 128000;
			p.AudioEncodeParams.BitsPerSample = 16;
			return conv;
		}

		[Fact]
		public void ConvertsToTheEncodeParamsFormatWithProgressTo100 ()
		{
			string output = Path.Combine (dir, "out.m4a");
			var conv = Converter (2, output);

			Assert.Equal (0, conv.Start ());

			Assert.True (done.WaitOne (30000), "no progress of 100");
			// Equal to its own sorted copy only if progress never went down.
			lock (percents) Assert.Equal (percents.OrderBy (x => x), percents);
			Assert.Equal ("aac,44100,2", Run ("ffprobe", $"-v error -show_entries stream=codec_name,sample_rate,channels -of csv=p=0 \"{output}\""));
		}

		[Fact]
		public void StopStopsTheConversion ()
		{
			string output = Path.Combine (dir, "out.m4a");
			// A 60-second tone leaves time for Stop to land mid-conversion.
			var conv = Converter (60, output);

			conv.Start ();
			conv.Stop ();

			Assert.False (done.WaitOne (5000), "the conversion ran to its end");
			// The output file may be absent, or present with no stream ffprobe can read.
			Assert.Equal ("", File.Exists (output) ? Run ("ffprobe", $"-v quiet -show_entries stream=codec_name -of csv=p=0 \"{output}\"") : "");
		}
	}
}
