// Stand-in for an Android phone plugged in by USB, with USB debugging on and the program's helper app
// (com.syromex.mobilego) installed. No phone is at hand: this console program keeps a phone's data and
// answers as the phone's adbd and helper app would, on loopback only.
//
//   mono AndroidPhone.exe [--serial <serial>] [--data <phone.xml>] [--dir <folder>] [--silent]
//
// --serial: the phone's USB serial (default PHONE1); two phones at once need two serials.
// --data: what the phone holds when it starts (default: the built-in phone.xml).
// --dir: the phone's storage (its paths /sdcard/..., /data/app/... live under it; default: a new temp folder).
// --silent: the helper app takes the command connection but never answers the session.
// The fake adb (stubs/adb/adb) finds the phone through the file <registry>/<serial>, which holds the port of
// the phone's adb side (Adb); the registry is $ANDROID_PHONES, else /tmp/android-phones-<user>.
using System;
using System.IO;
using System.Threading;
using System.Xml;

namespace AndroidPhone
{
    static class Program
    {
        static int Main(string[] args)
        {
            string serial = "PHONE1", data = null, dir = null;
            bool silent = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--serial": serial = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--dir": dir = args[++i]; break;
                    case "--silent": silent = true; break;
                    default:
                        Console.Error.WriteLine("usage: AndroidPhone.exe [--serial <serial>] [--data <phone.xml>] [--dir <folder>] [--silent]");
                        return 2;
                }
            }
            XmlDocument doc = new XmlDocument();
            if (data != null)
                doc.Load(data);
            else
                using (Stream stream = typeof(Program).Assembly.GetManifestResourceStream("phone.xml"))
                    doc.Load(stream);
            dir = dir != null ? Path.GetFullPath(dir) : Path.Combine(Path.GetTempPath(), "android-phone-" + serial + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Phone phone = new Phone(serial, doc, dir, silent);
            Adb adb = new Adb(phone);
            if (!adb.Register())
            {
                Console.Error.WriteLine("a phone with serial {0} runs already", serial);
                return 1;
            }
            Console.CancelKeyPress += (s, e) => adb.Unregister();
            Console.WriteLine("phone {0}: storage {1}, adb side on port {2}", serial, dir, adb.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
