using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.DeviceManagement;

namespace Tests
{
    /// <summary>
    /// An Android phone plugged in by USB: the stand-in phone (stubs/AndroidPhone) runs as its own
    /// process, the fake adb beside the program (the settings' default adb path) reaches it, and the
    /// USB arrival goes to DeviceManager as the program's USB callback hands it on.
    /// </summary>
    public class AndroidPhoneTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "phones-" + Guid.NewGuid().ToString("N"));
        readonly List<Process> phones = new List<Process>();
        static readonly List<string> plugged = new List<string>();

        public AndroidPhoneTests()
        {
            UsePhones(Path.Combine(dir, "registry"));
        }

        // Phones plugged in from here are those that the fake adb finds in registry.
        internal static void UsePhones(string registry)
        {
            // A start test before this one let go of every phone as the program quit; this is a new start.
            typeof(DeviceManager).GetProperty("IsClosedAlldevice").SetValue(null, false);
            Environment.SetEnvironmentVariable("ANDROID_PHONES", registry);
            if (ZalrelinConfig.AppConfig == null)
                ZalrelinConfig.AppConfig = new ZalrelinConfig(Path.Combine(Path.GetTempPath(), "none.wapp"), MobilePlatformID.Android, 1, "Test", "1.0");
        }

        internal void StartPhone(string serial, string options = "")
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("\"{0}\" --serial {1} --dir \"{2}\" {3}",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AndroidPhone.exe"), serial, Path.Combine(dir, serial), options))
            { UseShellExecute = false, RedirectStandardOutput = true };
            Process phone = Process.Start(info);
            phones.Add(phone);
            ManualResetEvent ready = new ManualResetEvent(false);
            phone.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("phone " + serial)) ready.Set(); };
            phone.BeginOutputReadLine();
            Assert.True(ready.WaitOne(20000));
        }

        // The USB notifier's properties of a phone showing its adb interface, by USB location, then the
        // arrival or removal; gives the device DeviceManager announced.
        internal static AndroidDevice Usb(string serial, string location, bool arrival)
        {
            IMobileDevice inserted = null;
            Action<IMobileDevice> handler = d => inserted = d;
            DeviceManager.DeviceInserted += handler;
            DeviceHelper.allDeviceInfoDic[location] = new Dictionary<string, object>
            {
                { "USB Serial Number", serial }, { "USB Product Name", "Android" }, { "locationID", location },
                { "DeviceInterface", new List<Dictionary<string, object>> { new Dictionary<string, object> { { "bInterfaceClass", "255" }, { "bInterfaceSubClass", "66" }, { "bInterfaceProtocol", "1" } } } },
            };
            DeviceManager.OnDeviceArrival(location, "null", 0x18D1, 0x4EE7, serial, arrival);
            if (arrival)
                plugged.Add(location);
            else
                plugged.Remove(location);
            DeviceManager.DeviceInserted -= handler;
            return (AndroidDevice)inserted;
        }

        internal static void UnplugAll()
        {
            foreach (string location in plugged.ToArray())
                Usb(null, location, false);
        }

        static void Done(IAsyncTask task)
        {
            Assert.True(task.WaitDone(20000));
        }

        // Loads each kind of content and names what it holds.
        static Dictionary<string, string[]> Load(AndroidDevice device)
        {
            Done(device.DeviceInfo.Load(null, null));
            Done(device.ContactManager.Load(null, null));
            Done(device.SmsManager.Threads.Load(null, null));
            foreach (SmsThread thread in device.SmsManager.Threads)
                Done(thread.Items.Load(null, null));
            Done(device.CallManager.CallLog.Load(null, null));
            Done(device.CalendarManager.Load(null, null));
            Done(device.PhotoManager.Load(null, null));
            Done(device.MusicManager.Load(null, null));
            Done(device.VideoManager.Load(null, null));
            Done(device.AppManager.Applications.Load(null, null));
            return new Dictionary<string, string[]>
            {
                { "contacts", device.ContactManager.Contacts.Cast<IContact>().Select(c => c.GivenName).ToArray() },
                { "sms", device.SmsManager.Threads.Cast<SmsThread>().SelectMany(t => t.Items.Cast<ISmsItem>()).Select(s => s.Body).ToArray() },
                { "calls", device.CallManager.CallLog.Cast<ICallItem>().Select(c => c.Number).ToArray() },
                { "events", device.CalendarManager.Events.Cast<ICalendarEvent>().Select(e => e.Title).ToArray() },
                { "photos", device.PhotoManager.Folders.Cast<PhotoFolder>().SelectMany(f => f.Items.Cast<IPhoto>()).Select(p => p.Title).ToArray() },
                { "music", device.MusicManager.Musics.Cast<IAudio>().Select(m => m.Title).ToArray() },
                { "videos", device.VideoManager.Folders.Cast<VideoFolder>().SelectMany(f => f.Items.Cast<IVideo>()).Select(v => v.Title).ToArray() },
                { "apps", device.AppManager.Applications.Cast<IDeviceAppItem>().Select(a => a.PackageName).ToArray() },
            };
        }

        // Plugged in, the phone connects (helper app started, port forwarded, session), shows its
        // details and storage and its content; new content of each kind saved to it is what the phone
        // gives back after it is unplugged and plugged in again. An app read off the phone and removed
        // comes back when its package is installed.
        [Fact]
        public void PhoneConnectsLoadsSavesAndLoadsAgain()
        {
            StartPhone("T1");
            AndroidDevice device = Usb("T1", "336592896", true);
            Assert.True(device.Connect());
            Assert.Equal(DeviceConnectionStatus.Connected, device.Status);
            Dictionary<string, string[]> before = Load(device);
            Assert.Equal("One", device.DeviceInfo.Model);
            Assert.True(device.StorageInfos.Card.Total > 0);
            Assert.Equal(new[] { "Ann", "Bob" }, before["contacts"]);
            Assert.Equal(3, before["sms"].Length);
            Assert.Equal(new[] { 2, 2, 2, 1, 1, 2 }, new[] { "calls", "events", "photos", "music", "videos", "apps" }.Select(k => before[k].Length));

            Contact contact = (Contact)device.ContactManager.Contacts.Add("Cy", null, "Young");
            contact.PhoneNumbers.Add("Mobile", "555 0103");
            Done(contact.Save(null, null));
            SMSManager sms = (SMSManager)device.SmsManager;
            sms.BeginTransaction();
            SmsThread thread = sms.Threads.Add(0, "5550103", 0, "Cy", "", DateTime.Now);
            thread.Items.Add(SmsType.SMS, "5550103", "Hello Cy").Save(null, null);
            Done(sms.Commit(null, null));
            device.CallManager.CallLog.Add("5550103", DateTime.Now, TimeSpan.FromSeconds(30), CallType.Outgoing);
            Done(device.CallManager.CallLog.Save(null, null));
            ICalendarEvent ev = device.CalendarManager.Events.Add();
            ev.CalendarId = device.CalendarManager.Calendars[0].Id;
            ev.Title = "Lunch";
            ev.StartTime = DateTime.UtcNow;
            ev.EndTime = DateTime.UtcNow.AddHours(1);
            Done(device.CalendarManager.Events.Save(null, null));
            foreach (object media in new object[] { device.PhotoManager.Folders[0].Items.Add("New.jpg"), device.MusicManager.Musics.Add("New.mp3"), device.VideoManager.Folders[0].Items.Add("New.mp4") })
                Done(((IFileMedia)media).Write(new MemoryStream(new byte[3000]), null, null));
            AndroidAppItem notes = (AndroidAppItem)device.AppManager.Applications.Find("com.example.notes");
            string apk = Path.Combine(dir, "notes.apk");
            Done(notes.Read(apk, null, null));
            ((IDataItem)notes).Delete();
            Done(notes.Save(null, null));
            Done(device.AppManager.Applications.Load(null, null));
            Assert.Null(device.AppManager.Applications.Find("com.example.notes"));
            IAsyncTask install;
            device.AppManager.Applications.Install(apk, AppInstallMedia.Auto, true, null, null, out install);
            Done(install);

            Usb("T1", "336592896", false);
            Assert.Equal(DeviceConnectionStatus.Unknown, device.Status);
            device = Usb("T1", "336592896", true);
            Assert.True(device.Connect());
            Dictionary<string, string[]> after = Load(device);
            Assert.Equal(new[] { "Ann", "Bob", "Cy" }, after["contacts"]);
            Assert.Contains("Hello Cy", after["sms"]);
            Assert.Contains("5550103", after["calls"]);
            Assert.Contains("Lunch", after["events"]);
            foreach (string kind in new[] { "photos", "music", "videos" })
                Assert.Contains("New", after[kind]);
            Assert.Equal(before["apps"], after["apps"]);
            device.DisConnect();
        }

        // A phone whose helper app never answers the session: each of the three tries waits its 20 s
        // for the session, and the connect is reported failed.
        [Fact]
        public void PhoneNotAnsweringTheSessionFailsToConnect()
        {
            StartPhone("T2", "--silent");
            AndroidDevice device = Usb("T2", "337641472", true);
            Assert.False(device.Connect());
            Assert.NotEqual(DeviceConnectionStatus.Connected, device.Status);
            Usb("T2", "337641472", false);
        }

        // Erasing a phone, as MainController runs it once its registration check has passed: the erase
        // steps (apps, media, photos, the card's free space, the factory reset, answered "Done") are each
        // reported to the erase window, and the phone keeps only its system apps.
        [Fact]
        public void ErasePhoneWipesAllItsData()
        {
            StartPhone("T3");
            AndroidDevice device = Usb("T3", "338690048", true);
            Assert.True(device.Connect());
            StringWriter text = new StringWriter();
            TextWriter output = TextWriter.Synchronized(text);
            Func<string> printed = () => { lock (output) return text.ToString(); };
            TextWriter stdout = Console.Out;
            TextReader stdin = Console.In;
            Console.SetOut(output);
            Console.SetIn(new StringReader("1\n1\n"));
            try
            {
                ZALRELIN.Control.SE.SEControl erase = new ZALRELIN.Control.SE.SEControl();
                erase.eraseTaskID = 7;
                erase.SEControl_setPara(device, new MobileTrans.UI.Transface(), WipeLevel.Privateinformation);
                erase.prepareWipeData();
                erase.SEControl_WipeData(null, EventArgs.Empty);
                for (int i = 0; i < 600 && !printed().Contains("erase step 4 (task 7): eWipeSuccess 100%"); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetIn(stdin);
            }
            foreach (int step in new[] { 1, 2, 3, 6, 4 })
                Assert.Contains("erase step " + step + " (task 7): eWipeSuccess 100%", printed());
            Dictionary<string, string[]> after = Load(device);
            Assert.Empty(new[] { "contacts", "sms", "calls", "events", "photos", "music", "videos" }.SelectMany(k => after[k]));
            Assert.DoesNotContain("com.example.notes", after["apps"]);
            device.DisConnect();
        }

        // Phones still plugged in are unplugged (disconnected) first: a later test must not find them.
        public void Dispose()
        {
            UnplugAll();
            foreach (Process phone in phones)
            {
                if (!phone.HasExited)
                    phone.Kill();
                phone.WaitForExit();
            }
            Directory.Delete(dir, true);
        }
    }
}
