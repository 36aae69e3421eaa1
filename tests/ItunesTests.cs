using System.IO;
using System.Text;
using Syromex.iTunes;
using Xunit;

namespace Tests
{
	public class ItunesTests
	{
		// A library written by 009 (tracks and a playlist added, then saved) reads back whole,
		// for inner data in either byte order.
		[Theory]
		[InlineData (Endian.Big)]
		[InlineData (Endian.Little)]
		public void SavedLibraryReadsBackTracksAndPlaylists (Endian endian)
		{
			var lib = iTunesLibrary.FromStream (EmptyLibrary (endian));
			lib.Tracks.Add ("One", "/music/one.mp3", 1000, 60000, 128, 44100, 2020, 1);
			var two = lib.Tracks.Add ("Two", "/music/two.m4a", 2000, 90000, 256, 48000, 2021, 1);
			lib.Playlists.Add ("Mix").Items.Add (two.Id);
			var file = new MemoryStream ();
			lib.Save (file);

			var back = iTunesLibrary.FromStream (new MemoryStream (file.ToArray ()));
			Assert.Equal (new[] { "One", "Two" }, new[] { back.Tracks[0].Name, back.Tracks[1].Name });
			Assert.Equal ("/music/two.m4a", back.Tracks[1].Path);
			Assert.Equal ("Mix", back.Playlists[0].Name);
			Assert.Equal (two.Id, back.Playlists[0].Items[0].TrackId);
			Assert.Equal (4, back.Nodes.Count);
		}

		// The smallest library: tracks, playlists, albums and artists sections, each with an empty
		// list; deflated and partly encrypted inside the "hdfm" record of version 11.1.
		internal static Stream EmptyLibrary (Endian endian)
		{
			var inner = new MemoryStream ();
			var w = new EndianAwareBinaryWriter (inner, endian);
			foreach (var (type, list) in new[] { (1, "htlm"), (2, "hplm"), (9, "halm"), (11, "hilm") }) {
				var hdsm = new NodeContainer ("hdsm", new byte[4]);
				EndianAwareBinaryWriter.WriteInt (hdsm.Header, 0, type, endian);
				hdsm.Children.Add (new Node { Signature = list, Header = new byte[4] });
				hdsm.Write (w);
			}
			var header = new byte[84];
			header[4] = 4;
			Encoding.ASCII.GetBytes ("11.1").CopyTo (header, 5);
			EndianAwareBinaryWriter.WriteInt (header, 80, 100, Endian.Big);
			var root = new NodeContainer ("hdfm", header);
			root.Children.Add (new UnknownNode (iTunesLibrary.EnCrypt (iTunesLibrary.Compression (inner.ToArray ()), 100)));
			var file = new MemoryStream ();
			root.Write (new EndianAwareBinaryWriter (file, Endian.Big));
			return new MemoryStream (file.ToArray ());
		}
	}
}
