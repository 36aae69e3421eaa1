using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Google.ProtoBuf;
using ZALRELIN;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Backup.Serialization;
using ZALRELIN.Serialization;
using Xunit;

namespace Tests
{
	public class FormatsTests
	{
		// A contact list as 010 writes it into a .bak archive (Contacts.list) reads back equal,
		// from the binary plist and from its XML form.
		[Theory]
		[InlineData (false)]
		[InlineData (true)]
		public void ContactListReadsBackEqual (bool xml)
		{
			var contact = new ContactRecord {
				Id = 3, GivenName = "Ann", Favorited = true, PictureData = new byte[] { 1, 2, 3 },
				CreateTime = new DateTime (2020, 1, 2, 3, 4, 5),
				Emails = new[] { new ContactRecord.NormalPropertyRecord { Id = 1, Name = "home", Value = "a@b.c", Primary = 1 } },
				Dates = new[] { new ContactRecord.DatePropertyRecord { Id = 2, Value = new DateTime (1990, 6, 7) } },
			};
			var dict = new NSDictionary ();
			new PListSerializer ().Serialize (dict, typeof (ContactContent), new ContactContent { Contacts = new[] { contact } });
			var file = new MemoryStream ();
			dict.Save (file);
			byte[] data = file.ToArray ();
			if (xml)
				Assert.True (PListHelper.Plist2XML (data, out data));

			var back = (ContactContent)new PListSerializer ().Deserialize (NSDictionary.FromStream (new MemoryStream (data)), typeof (ContactContent));
			var c = back.Contacts[0];
			Assert.Equal ((3, "Ann", true, contact.CreateTime), (c.Id, c.GivenName, c.Favorited, c.CreateTime));
			Assert.Equal (new byte[] { 1, 2, 3 }, c.PictureData);
			Assert.Equal (("home", "a@b.c", 1), (c.Emails[0].Name, c.Emails[0].Value, c.Emails[0].Primary));
			Assert.Equal (new DateTime (1990, 6, 7), c.Dates[0].Value);
			Assert.Null (c.Notes);
		}

		// DeviceInfo.list is read into an existing object by DeviceInfoContent's properties:
		// a struct (the screen size) and an enum come back, keys the file lacks leave values alone.
		[Fact]
		public void DeviceInfoFillsAnExistingObject ()
		{
			var dict = new NSDictionary ();
			new PListSerializer ().Serialize (dict, typeof (DeviceInfoContent),
				new DeviceInfoContent { Model = "X1", ScreenSize = new Size (720, 1280), OSPlatform = MobilePlatformID.Android });
			var info = new DeviceInfoContent { Brand = "kept" };
			new PListSerializer ().Deserialize (dict, info, typeof (DeviceInfoContent));
			Assert.Equal (("X1", "kept", MobilePlatformID.Android), (info.Model, info.Brand, info.OSPlatform));
			Assert.Equal (new Size (720, 1280), info.ScreenSize);
		}

		// The storage-info reply goes to the phone's wire form and back: ns and param are
		// attributes, fields are elements, an enum goes by its XmlEnum name.
		[Fact]
		public void StorageInfoReplyRoundTrips ()
		{
			var reply = new StorageInfoResponse { ns = "storageinfo", param = "1904514" };
			reply.storageinfo = new StorageInfoResponse.StorageInfoNode { memtotal = 1L << 33, state = StorageType.SDCard, path = "/sdcard", pathcanwrite = true };
			var node = new SimpleXmlSerializer ().SerializeToNewChild (new XmlDocument (), reply);
			Assert.StartsWith ("<response ns=\"storageinfo\" param=\"1904514\"><storageinfo>", node.OuterXml);
			Assert.Equal ("1", node.SelectSingleNode ("storageinfo/state").InnerText);
			Assert.Equal ("true", node.SelectSingleNode ("storageinfo/pathcanwrite").InnerText);

			var back = (StorageInfoResponse)new SimpleXmlSerializer ().Deserialize (node, typeof (StorageInfoResponse));
			Assert.Equal ((1L << 33, StorageType.SDCard, "/sdcard", true),
				(back.storageinfo.memtotal, back.storageinfo.state, back.storageinfo.path, back.storageinfo.pathcanwrite));
			Assert.Equal ((100, 2, 5, 20), (back.Total, back.PageIndex, back.PageCount, back.PageSize));
		}

		// The helper app answers its version as attributes of <daemon/>; the fields are read from them.
		[Fact]
		public void DaemonVersionIsReadFromAttributes ()
		{
			var doc = new XmlDocument ();
			doc.LoadXml ("<response ns=\"daemon\"><daemon versionname=\"2.6.2\" versioncode=\"263\"/></response>");
			var reply = (DaemonPacket)new SimpleXmlSerializer ().Deserialize (doc.DocumentElement, typeof (DaemonPacket));
			Assert.Equal (("2.6.2", 263), (reply.daemon.versionname, reply.daemon.versioncode));
		}

		// A query is written under its XmlRoot with the action as an element; an unset param is left out.
		[Fact]
		public void QueryIsWrittenAsTheHelperAppReadsIt ()
		{
			var node = new SimpleXmlSerializer ().SerializeToNewChild (new XmlDocument (), new DeviceInfoQuery (MediaAction.sync));
			Assert.Equal ("<query ns=\"deviceinfo\"><action>sync</action></query>", node.OuterXml);
		}

		public class Node
		{
			[XmlAttribute, XmlKey] public int id;
			[XmlAttribute, DefaultValue (0)] public int oldid;
			[DefaultValue (0)] public int stared;
			public string name;
			public string note;
		}

		// An update sends the key and the fields that changed, a change to the default value too.
		[Fact]
		public void DiffWritesTheKeyAndChangedFieldsOnly ()
		{
			var old = new Node { id = 7, stared = 1, name = "A", note = "n" };
			var now = new Node { id = 7, stared = 0, name = "B", note = "n" };
			var node = new SimpleXmlSerializer ().SerializeToNewChild (new XmlDocument (), typeof (Node), now, old);
			Assert.Equal ("<Node id=\"7\"><stared>0</stared><name>B</name></Node>", node.OuterXml);
		}

		// An iCloud file index record round-trips through protobuf-net, nested attributes included.
		[Fact]
		public void FileListRoundTrips ()
		{
			var list = new FileList { PostSHA1 = "ab12", DomainName = "CameraRollDomain", FilePath = "Media/DCIM/1.jpg", fileSize = 1234, Time = -5, IsDirectory = 1 };
			list.FileProperity = new FileList.mbdbfileProperity { InodeNumber = 99, ProtectClass = 3, unknoww4 = "x" };
			var file = new MemoryStream ();
			ProtoBuf.Serializer.Serialize (file, list);
			file.Position = 0;
			var back = ProtoBuf.Serializer.Deserialize<FileList> (file);
			Assert.Equal (("CameraRollDomain", "Media/DCIM/1.jpg", 1234L, -5L, 1), (back.DomainName, back.FilePath, back.fileSize, back.Time, back.IsDirectory));
			Assert.Equal ((99L, 3, "x", ""), (back.FileProperity.InodeNumber, back.FileProperity.ProtectClass, back.FileProperity.unknoww4, back.unknow1));
		}
	}
}
