using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace Tests
{
    public class AndroidTests
    {
        /// <summary>
        /// The helper app's side of the command channel on a loopback port: it answers the session
        /// element, keeps each iq element it receives and answers it with answer(iq) (an error iq for
        /// an answer that is an error element), and serves the file channel on the next port from data.
        /// </summary>
        class Phone : IDisposable
        {
            public readonly List<XmlElement> Received = new List<XmlElement>();
            public byte[] Data = new byte[0];
            readonly TcpListener command, file;
            readonly List<TcpClient> clients = new List<TcpClient>();
            readonly Func<XmlElement, string[]> answer;

            public Phone(Func<XmlElement, string[]> answer)
            {
                this.answer = answer;
                while (true)
                {
                    command = new TcpListener(IPAddress.Loopback, 0);
                    command.Start();
                    file = new TcpListener(IPAddress.Loopback, Port + 1);
                    try { file.Start(); break; }
                    catch (SocketException) { command.Stop(); }
                }
                new Thread(() => Run(Command)) { IsBackground = true }.Start();
                new Thread(() => Run(File)) { IsBackground = true }.Start();
            }

            static void Run(ThreadStart work)
            {
                try { work(); }
                catch (Exception e) when (e is IOException || e is SocketException || e is XmlException || e is ObjectDisposedException) { }
            }

            public int Port { get { return ((IPEndPoint)command.LocalEndpoint).Port; } }

            void Command()
            {
                using (TcpClient client = Accept(command))
                {
                    NetworkStream stream = client.GetStream();
                    XmlTextReader reader = new XmlTextReader(stream);
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element) continue;
                        if (reader.Name == "session") { Write(stream, "<session>"); continue; }
                        // The iq is read as a subtree, so that the reader waits for nothing after it.
                        XmlDocument doc = new XmlDocument();
                        doc.Load(reader.ReadSubtree());
                        XmlElement iq = doc.DocumentElement;
                        lock (Received) Received.Add(iq);
                        foreach (string body in answer(iq))
                            Write(stream, string.Format("<iq type=\"{2}\" id=\"{0}\">{1}</iq>", iq.GetAttribute("id"), body, body.StartsWith("<error") ? "error" : "response"));
                    }
                }
            }

            TcpClient Accept(TcpListener listener)
            {
                TcpClient client = listener.AcceptTcpClient();
                lock (clients) clients.Add(client);
                return client;
            }

            static void Write(Stream stream, string text)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }

            /// <summary>
            /// Reads 24-byte headers (id, code, size, offset) and answers them as AndroidFileStream
            /// expects: a read with the bytes granted and then the bytes, a write with the grant before
            /// the bytes come, a flush once they are stored.
            /// </summary>
            void File()
            {
                while (true)
                using (TcpClient client = Accept(file))
                {
                    NetworkStream stream = client.GetStream();
                    byte[] header = new byte[24];
                    while (ReadFull(stream, header, 24))
                    {
                        int code = BitConverter.ToInt32(header, 4);
                        long size = BitConverter.ToInt64(header, 8), offset = BitConverter.ToInt64(header, 16);
                        if (code == 7) break;
                        if (code == 2) size = Math.Min(size, Data.Length - offset);
                        byte[] answer = new byte[24];
                        BitConverter.GetBytes(code + 3).CopyTo(answer, 4);
                        BitConverter.GetBytes(size).CopyTo(answer, 8);
                        stream.Write(answer, 0, 24);
                        if (code == 2) stream.Write(Data, (int)offset, (int)size);
                        if (code == 1)
                        {
                            byte[] bytes = new byte[size];
                            ReadFull(stream, bytes, (int)size);
                            if (Data.Length < offset + size) Array.Resize(ref Data, (int)(offset + size));
                            bytes.CopyTo(Data, offset);
                        }
                    }
                }
            }

            static bool ReadFull(Stream stream, byte[] buf, int count)
            {
                for (int read = 0, n; read < count; read += n)
                    if ((n = stream.Read(buf, read, count - read)) <= 0) return false;
                return true;
            }

            public void Dispose()
            {
                command.Stop();
                file.Stop();
                lock (clients) clients.ForEach(c => c.Close());
            }
        }

        static AndroidDevice Connect(Phone phone)
        {
            if (ZalrelinConfig.AppConfig == null)
                ZalrelinConfig.AppConfig = new ZalrelinConfig(Path.Combine(Path.GetTempPath(), "none.wapp"), MobilePlatformID.Android, 1, "Test", "1.0");
            AndroidDevice device = new AndroidDevice("127.0.0.1", "Maker", "Model", "0", MobilePlatformID.Android);
            device.Session.Init("127.0.0.1", phone.Port);
            device.Session.StartSession(DeviceConnectionMode.WiFi, 0);
            Assert.True(device.Session.WaitSessionStart(5000));
            return device;
        }

        // Closing the device ends its session; its threads stop at once.
        static void Close(AndroidDevice device)
        {
            Assert.True(System.Threading.Tasks.Task.Run(() => device.Dispose()).Wait(5000));
        }

        static XmlElement Sent(Phone phone, string ns)
        {
            lock (phone.Received)
                return phone.Received.FindLast(iq => iq.SelectSingleNode("*[@ns='" + ns + "']") != null);
        }

        static string Id(XmlElement iq, string item)
        {
            return ((XmlElement)iq.SelectSingleNode("*/" + item)).GetAttribute("id");
        }

        // A new contact goes out as an add with its names and labelled number under its local id;
        // the phone's answer maps that id (oldid) to its own, which the contact then takes. A load
        // (answered empty) that has finished counts as loaded.
        [Fact]
        public void ContactIsAddedAndTakesThePhonesId()
        {
            Func<XmlElement, string[]> answer = iq => iq.SelectSingleNode("*/contact") != null
                ? new[] { "<response ns=\"contact\"><contact id=\"77\" oldid=\"" + Id(iq, "contact") + "\"/></response>" }
                : new[] { "<response ns=\"" + ((XmlElement)iq.FirstChild).GetAttribute("ns") + "\"/>" };
            using (Phone phone = new Phone(answer))
            {
                AndroidDevice device = Connect(phone);
                Contact contact = (Contact)device.ContactManager.Contacts.Add("Ann", null, "Lee");
                contact.FullName = "Ann Lee";
                contact.PhoneNumbers.Add("Mobile", "555 0101");
                Assert.True(contact.Save(null, null).WaitDone(5000));
                XmlElement query = (XmlElement)Sent(phone, "contact").FirstChild;
                Assert.Equal("add", query["action"].InnerText);
                Assert.Equal("Ann", query["contact"]["givenname"].InnerText);
                Assert.Equal("Lee", query["contact"]["familyname"].InnerText);
                Assert.Equal("Ann Lee", query["contact"]["name"]?.InnerText);
                XmlElement number = (XmlElement)query.SelectSingleNode("contact/number/item");
                Assert.Equal("Mobile", number.GetAttribute("name"));
                Assert.Equal("555 0101", number.InnerText);
                Assert.Equal(77, contact.Id);
                Assert.Equal(DataItemState.Unchanged, contact.ItemState);
                Assert.True(device.ContactManager.Load(null, null).WaitDone(5000));
                Assert.True(device.ContactManager.EnsureLoad());
                Close(device);
            }
        }

        // The phone answers a contact load in pages that repeat the request's id; the list is the
        // pages put together, and a second load replaces it rather than adding to it.
        [Fact]
        public void PagedContactsReplyIsPutTogether()
        {
            Func<XmlElement, string[]> pages = iq => new[]
            {
                "<response ns=\"contact\" param=\"2|0|2|1\"><contact id=\"1\"><givenname>Ann</givenname></contact></response>",
                "<response ns=\"contact\" param=\"2|1|2|1\"><contact id=\"2\"><givenname>Bob</givenname></contact></response>",
            };
            using (Phone phone = new Phone(pages))
            {
                AndroidDevice device = Connect(phone);
                ContactList contacts = device.ContactManager.Contacts;
                for (int i = 0; i < 2; i++)
                    Assert.True(contacts.Load(null, null).WaitDone(5000));
                Assert.Equal(new[] { "Ann", "Bob" }, new[] { contacts[0].GivenName, contacts[1].GivenName });
                Assert.Equal(2, contacts.Count);
                Close(device);
            }
        }

        // A new SMS goes out as an add in its thread with number and body, and takes the phone's id.
        [Fact]
        public void SmsIsAddedAndTakesThePhonesId()
        {
            using (Phone phone = new Phone(iq => new[] { "<response ns=\"sms\"><sms id=\"55\" oldid=\"" + Id(iq, "sms") + "\"/></response>" }))
            {
                AndroidDevice device = Connect(phone);
                SMSManager sms = (SMSManager)device.SmsManager;
                SmsItem item = sms.Threads.Add(0, "5550101", 0, "Ann", "", DateTime.Now).Items.Add(SmsType.SMS, "5550101", "Hi Ann");
                Assert.True(item.Save(null, null).WaitDone(5000));
                XmlElement query = (XmlElement)Sent(phone, "sms").FirstChild;
                Assert.Equal("add", query["action"].InnerText);
                Assert.Equal("5550101", query["sms"]["number"].InnerText);
                Assert.Equal("Hi Ann", query["sms"]["content"].InnerText);
                Assert.Equal(55, item.Id);
                Assert.Equal(DataItemState.Unchanged, item.ItemState);
                Close(device);
            }
        }

        // A new event of a new calendar goes out after its calendar, under the id the phone gave the
        // calendar, with its title and times; it then takes the phone's id. Of two events saved, one
        // that the phone refuses makes the save fail; the other is still saved.
        [Fact]
        public void CalendarEventIsAddedUnderItsCalendar()
        {
            Func<XmlElement, string[]> answer = iq => iq.SelectSingleNode("*/calendar") != null
                ? new[] { "<response ns=\"calendar\"><calendar id=\"9\" oldid=\"" + Id(iq, "calendar") + "\"/></response>" }
                : iq.SelectSingleNode("*/event[name='Refused']") != null ? new[] { "<error code=\"6\">refused</error>" }
                : new[] { "<response ns=\"event\"><event id=\"31\" oldid=\"" + Id(iq, "event") + "\"/></response>" };
            using (Phone phone = new Phone(answer))
            {
                AndroidDevice device = Connect(phone);
                ICalendarManager manager = device.CalendarManager;
                ICalendar calendar = manager.Calendars.Add();
                calendar.Title = "Home";
                ICalendarEvent ev = manager.Events.Add();
                ev.CalendarId = calendar.Id;
                ev.Title = "Dentist";
                ev.StartTime = new DateTime(2024, 5, 6, 9, 0, 0, DateTimeKind.Utc);
                ev.EndTime = new DateTime(2024, 5, 6, 10, 0, 0, DateTimeKind.Utc);
                Assert.True(((CalendarManager)manager).Save(null, null).WaitDone(5000));
                Assert.Equal("Home", Sent(phone, "calendar").SelectSingleNode("*/calendar/calendarname").InnerText);
                XmlElement sent = (XmlElement)Sent(phone, "event").SelectSingleNode("*/event");
                Assert.Equal("Dentist", sent["name"].InnerText);
                Assert.Equal("9", sent["calendarid"].InnerText);
                Assert.Equal("1714986000000", sent["starttime"].InnerText);
                Assert.Equal("1714989600000", sent["endtime"].InnerText);
                Assert.Equal(9, calendar.Id);
                Assert.Equal(31, ev.Id);
                manager.Events.Add().Title = "Refused";
                ICalendarEvent kept = manager.Events.Add();
                kept.Title = "Kept";
                SyncResult saved = SyncResult.Success;
                Assert.False(manager.Events.Save((sender, e) => saved = e.Result, null).WaitDone(5000));
                Assert.Equal(SyncResult.Failure, saved);
                Assert.Equal(31, kept.Id);
                Close(device);
            }
        }

        static void Set(object owner, string field, string inner, object value)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            object o = owner.GetType().GetField(field, flags).GetValue(owner);
            o.GetType().GetField(inner, flags).SetValue(o, value);
        }

        // A file goes to the phone and comes back over the file channel: each write and read is asked
        // for with a header, the bytes follow the phone's grant, and a flush waits for the phone.
        [Fact]
        public void FileCrossesTheFileChannelBothWays()
        {
            byte[] data = new byte[100000];
            new Random(1).NextBytes(data);
            using (Phone phone = new Phone(iq => new[] { "<response ns=\"filestream\" length=\"" + data.Length + "\"/>" }))
            {
                AndroidDevice device = Connect(phone);
                // The file channel is the port after the command port, and the helper app speaks the
                // stream protocol from version 325 on.
                Set(device, "sessionMgr", "commandLocalPort", phone.Port);
                Set(device, "daemonManager", "supportStreamMode", true);
                using (Stream stream = AndroidFileStream.Create(device, "/sdcard/a.bin", FileStreamMode.create, FileOptions.None, data.Length, 5000, null, null))
                {
                    stream.Write(data, 0, 60000);
                    stream.Write(data, 60000, 40000);
                    stream.Flush();
                }
                Assert.Equal(data, phone.Data);
                byte[] back = new byte[data.Length];
                using (Stream stream = AndroidFileStream.Create(device, "/sdcard/a.bin", FileStreamMode.read, FileOptions.None, 0, 5000, null, null))
                {
                    for (int read = 0, n; read < back.Length; read += n)
                        Assert.True((n = stream.Read(back, read, 30000)) > 0);
                    Assert.Equal(0, stream.Read(back, 0, 1));
                }
                Assert.Equal(data, back);
                Close(device);
            }
        }
    }
}
