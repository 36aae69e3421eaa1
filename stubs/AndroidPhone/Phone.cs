// The stand-in phone's data and its helper app's answers. Records are kept as the helper app sends them
// (one element a record under the data document's root, named as on the wire: contact, contactgroup,
// account, sms, thread, calllog, calendar, event, image, audio, video, playlist, installedappinfo);
// files live under the phone's storage folder. Each query is answered from them: a get gives the records,
// a set adds (new ids, the sent ids given back as oldid), updates (changed fields; sub-records of a
// list by their state: "+" added, "-" removed, else replaced) or removes them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using ZALRELIN.Device.Android;

namespace AndroidPhone
{
    class Phone
    {
        const string Helper = "com.syromex.mobilego";
        const int CommandPort = 7767;
        static readonly string[] Images = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
        static readonly string[] Videos = { ".mp4", ".3gp", ".avi", ".mkv", ".mov", ".m4v", ".wmv" };

        readonly XmlDocument doc;
        readonly XmlElement root;
        readonly string dir;
        readonly HashSet<int> filePorts = new HashSet<int>();
        readonly Dictionary<int, Queue<XmlElement>> opens = new Dictionary<int, Queue<XmlElement>>();
        readonly Dictionary<string, int> buckets = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        readonly List<CommandChannel> channels = new List<CommandChannel>();
        int lastId;
        bool daemonInstalled = true, daemonRunning;
        XmlElement installed;

        public Phone(string serial, XmlDocument data, string dir, bool silent)
        {
            Serial = serial;
            Silent = silent;
            doc = data;
            root = data.DocumentElement;
            this.dir = dir;
            lastId = root.SelectNodes("//@id").Cast<XmlAttribute>().Select(a => Int(a.Value)).DefaultIfEmpty(0).Max();
            XmlElement info = root["deviceinfo"];
            // The made-up IMEI is 35 followed by 13 digits taken from a hash of the serial, so its
            // last digit is not the Luhn check digit that a real IMEI ends with.
            if (info != null && string.IsNullOrEmpty(Text(info, "imei")))
                SetText(info, "imei", "35" + string.Concat(MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(serial)).Take(13).Select(b => (char)('0' + b % 10))));
            foreach (XmlElement item in Records("image").Concat(Records("audio")).Concat(Records("video")))
                MakeFile(Text(item, "path"), item.Name);
            foreach (XmlElement app in Records("installedappinfo"))
                if (!File.Exists(Local(Text(app, "sourcedir"))))
                    ApkFile.Write(Local(Text(app, "sourcedir")), Text(app, "packagename"), Text(app, "versionname"), Int(Text(app, "versioncode")));
            Directory.CreateDirectory(Local("/sdcard"));
        }

        public string Serial { get; private set; }

        public bool Silent { get; private set; }

        public void Log(string line)
        {
            Console.WriteLine("{0} {1}", Serial, line);
        }

        #region connections

        /// <summary>
        /// A forwarded connection reaches the phone's remote port: the helper app's command port while
        /// it runs, or a file port it bound. Nothing else listens on the phone, so other connections
        /// are closed at once.
        /// </summary>
        public void Connect(TcpClient client, int remote)
        {
            if (remote == CommandPort && daemonRunning)
            {
                CommandChannel channel = new CommandChannel(this, client);
                lock (channels)
                    channels.Add(channel);
                channel.Run();
                lock (channels)
                    channels.Remove(channel);
                return;
            }
            XmlElement open = null;
            lock (opens)
                if (filePorts.Contains(remote) && opens.ContainsKey(remote) && opens[remote].Count > 0)
                    open = opens[remote].Dequeue();
            if (open != null)
                new FileChannel(this, client, Text(open, "path"), Text(open, "action")).Run();
            client.Close();
        }

        /// <summary>
        /// Pushes a notify message to every open command connection.
        /// </summary>
        void Notify(string ns, string text)
        {
            lock (channels)
                foreach (CommandChannel channel in channels)
                    channel.Write(string.Format("<msg type=\"notify\"><body ns=\"{0}\">{1}</body></msg>", ns, text));
        }

        #endregion

        #region adb

        public string Shell(string[] args)
        {
            string command = string.Join(" ", args);
            lock (this)
            {
                // Only the helper app's activities are known here. Starting any other component
                // reports that it does not exist even when its package is installed, and any
                // activity name under the helper package is accepted. A real phone starts every
                // existing exported activity and rejects unknown classes.
                if (command.StartsWith("am start -n "))
                {
                    string component = args.Last();
                    if (!component.StartsWith(Helper + "/") || !daemonInstalled)
                        return "Starting: Intent { cmp=" + component + " }\nError type 3\nError: Activity class {" + component + "} does not exist.";
                    daemonRunning = component.EndsWith("/.AndroidDaemon");
                    if (!daemonRunning)
                        lock (channels)
                            channels.ForEach(c => c.Close());
                    return "Starting: Intent { cmp=" + component + " }";
                }
                if (command.StartsWith("pm uninstall"))
                {
                    if (args.Last() == Helper && daemonInstalled)
                    {
                        daemonInstalled = daemonRunning = false;
                        return "Success";
                    }
                    return App(args.Last()) != null && Remove(App(args.Last())) ? "Success" : "Failure [DELETE_FAILED_INTERNAL_ERROR]";
                }
                // Only the three provider packages lose records. For any other installed package
                // the answer is Success but nothing is cleared, whereas a real pm clear deletes
                // that app's data.
                if (command.StartsWith("pm clear "))
                {
                    string package = args.Last();
                    string[] kinds = package == "com.android.providers.telephony" ? new[] { "sms", "thread" }
                        : package == "com.android.providers.contacts" ? new[] { "contact", "contactgroup", "calllog" }
                        : package == "com.android.providers.calendar" ? new[] { "event", "calendar" } : new string[0];
                    foreach (string kind in kinds)
                        Clear(kind);
                    return kinds.Length > 0 || App(package) != null ? "Success" : "Failed";
                }
                // The helper app is left out of Apps, so pm path of its package answers empty here
                // even while it counts as installed. A real phone gives the path of every
                // installed package.
                if (command.StartsWith("pm path "))
                    return App(args.Last()) != null ? "package:" + Text(App(args.Last()), "sourcedir") : "";
                // Every install is accepted without reading or copying a package, so nothing joins
                // the app list. A real pm install installs the file or reports why it failed.
                if (command.StartsWith("pm install "))
                    return "Success";
                // Only three properties have values and every other key answers empty, whereas a
                // real getprop returns whatever value the system has set for that key.
                if (command.StartsWith("getprop "))
                {
                    XmlElement info = root["deviceinfo"];
                    switch (args.Last())
                    {
                        case "ro.product.manufacturer": return Text(info, "manufacturer");
                        case "ro.product.model": return Text(info, "model");
                        case "ro.build.version.release": return Text(info, "osversion");
                        default: return "";
                    }
                }
                // No other shell command runs: each answers as if the program did not exist,
                // whereas the phone's shell would run commands such as ls or rm.
                return "/system/bin/sh: " + args[0] + ": not found";
            }
        }

        /// <summary>
        /// Installs the package file at apk (a path on this computer); adb install and the helper
        /// app's install from a path on the phone both come here.
        /// </summary>
        public string Install(string apk, bool replace)
        {
            using (ApkDecoder decoder = new ApkDecoder(apk))
            {
                if (!File.Exists(apk) || !decoder.DecodePackage())
                    return "Failure [INSTALL_PARSE_FAILED_NOT_APK]";
                lock (this)
                {
                    XmlElement app = App(decoder.PackageName);
                    if (app != null && !replace)
                        return "Failure [INSTALL_FAILED_ALREADY_EXISTS]";
                    if (app == null)
                    {
                        app = (XmlElement)root.AppendChild(doc.CreateElement("installedappinfo"));
                        SetText(app, "packagename", decoder.PackageName);
                        // The app's name is its package name here, whereas a phone shows the label
                        // from the package's manifest.
                        SetText(app, "appname", decoder.PackageName);
                        SetText(app, "issystem", "0");
                        SetText(app, "uid", (10000 + ++lastId).ToString());
                        SetText(app, "isbootapp", "0");
                    }
                    string path = "/data/app/" + decoder.PackageName + "-1.apk";
                    Directory.CreateDirectory(Path.GetDirectoryName(Local(path)));
                    if (Local(path) != Path.GetFullPath(apk))
                        File.Copy(apk, Local(path), true);
                    SetText(app, "versionname", decoder.VersionName);
                    SetText(app, "versioncode", decoder.VersionCode.ToString());
                    SetText(app, "sourcedir", path);
                    SetText(app, "size", Length(path).ToString());
                    SetText(app, "installdate", Now().ToString());
                    installed = app;
                    return "Success";
                }
            }
        }

        public string Pull(string path, string dest)
        {
            // A directory path fails here because only single files are checked and copied,
            // whereas adb pull copies a directory together with its contents.
            if (!File.Exists(Local(path)))
                return "remote object '" + path + "' does not exist";
            File.Copy(Local(path), dest, true);
            return "";
        }

        #endregion

        #region helper app

        /// <summary>
        /// The response element to a query (get or set); a refused query throws PhoneException.
        /// </summary>
        public XmlElement Answer(XmlElement query, bool set)
        {
            string ns = query.GetAttribute("ns");
            string action = Text(query, "action");
            XmlElement response = doc.CreateElement("response");
            response.SetAttribute("ns", ns);
            lock (this)
            {
                switch (ns)
                {
                    case "daemon":
                    case "storageinfo":
                        Add(response, root[ns]);
                        break;
                    case "deviceinfo":
                        DeviceInfo(response, action);
                        break;
                    case "account":
                        Add(response, Records(ns));
                        break;
                    case "contact":
                    case "contactgroup":
                    case "calllog":
                    case "calendar":
                    case "event":
                    case "playlist":
                        Change(query, ns, set, action, response);
                        break;
                    case "sms":
                    case "thread":
                        Messages(query, ns, set, action, response);
                        break;
                    case "image":
                    case "audio":
                    case "video":
                        Media(query, ns, set, action, response);
                        break;
                    case "mediascanner":
                        response.AppendChild(Scan(Text(query["mediascanner"], "path")));
                        break;
                    case "file":
                    case "filestream":
                        Files(query, ns, action, response);
                        break;
                    case "installedappinfo":
                        Apps(query, set, action, response);
                        break;
                    case "call":
                        break;
                    default:
                        throw new PhoneException(0, "unsupported query " + ns);
                }
            }
            return response;
        }

        void DeviceInfo(XmlElement response, string action)
        {
            XmlElement info = (XmlElement)response.AppendChild(doc.CreateElement("deviceinfo"));
            if (action == "length")
            {
                foreach (string kind in new[] { "contact", "sms", "mms", "image", "audio", "video", "event", "calllog" })
                    Stat(info, kind, Records(kind));
                Stat(info, "installedappinfo", Apps().Where(a => Text(a, "issystem") != "1"));
                Stat(info, "allinstalledappinfo", Apps());
            }
            else if (action == "root")
                SetText(info, "myroot", "0");
            else
                foreach (XmlNode node in root["deviceinfo"].ChildNodes)
                    info.AppendChild(node.CloneNode(true));
        }

        void Stat(XmlElement info, string kind, IEnumerable<XmlElement> items)
        {
            XmlElement stat = (XmlElement)info.AppendChild(doc.CreateElement(kind));
            SetText(stat, "length", items.Count().ToString());
            SetText(stat, "size", items.Select(i => Length(Text(i, "path"))).Sum().ToString());
        }

        /// <summary>
        /// Records of one kind: a get gives them all (the contact load pages them); a set adds,
        /// updates or removes the records sent, and a remove with none removes all.
        /// </summary>
        void Change(XmlElement query, string ns, bool set, string action, XmlElement response)
        {
            if (!set)
            {
                Add(response, Records(ns));
                return;
            }
            List<XmlElement> sent = Children(query, ns);
            switch (action)
            {
                case "add":
                    sent.ForEach(item => response.AppendChild(Store(item)));
                    break;
                case "update":
                    sent.ForEach(item => response.AppendChild(Update(item)));
                    break;
                case "remove":
                    if (sent.Count == 0)
                        Clear(ns);
                    sent.ForEach(item => Remove(Find(ns, Int(item.GetAttribute("id")))));
                    break;
                default:
                    throw new PhoneException(0, "unsupported action " + action);
            }
        }

        /// <summary>
        /// Keeps a sent record under a new id (its sub-records too); the answer maps the sent ids to
        /// the new ones.
        /// </summary>
        XmlElement Store(XmlElement sent)
        {
            XmlElement item = (XmlElement)root.AppendChild(doc.ImportNode(sent, true));
            XmlElement answer = doc.CreateElement(sent.Name);
            Renumber(item, answer);
            if (item.Name == "contact")
            {
                SetText(item, "nameid", item.GetAttribute("id"));
                SetText(answer, "nameid", item.GetAttribute("id"));
            }
            foreach (XmlElement list in Lists(item))
            {
                XmlElement answers = (XmlElement)answer.AppendChild(doc.CreateElement(list.Name));
                foreach (XmlElement sub in Children(list, "item"))
                    Renumber(sub, (XmlElement)answers.AppendChild(doc.CreateElement("item")));
            }
            return answer;
        }

        XmlElement Update(XmlElement sent)
        {
            XmlElement item = Find(sent.Name, Int(sent.GetAttribute("id")));
            if (item == null)
                throw new PhoneException(24, sent.Name + " " + sent.GetAttribute("id") + " not found");
            XmlElement answer = doc.CreateElement(sent.Name);
            answer.SetAttribute("id", item.GetAttribute("id"));
            foreach (XmlElement field in Children(sent, null))
            {
                if (Lists(sent).Contains(field))
                {
                    XmlElement list = item[field.Name] ?? (XmlElement)item.AppendChild(doc.CreateElement(field.Name));
                    XmlElement answers = (XmlElement)answer.AppendChild(doc.CreateElement(field.Name));
                    foreach (XmlElement sub in Children(field, "item"))
                    {
                        XmlElement old = Children(list, "item").Find(i => i.GetAttribute("id") == sub.GetAttribute("id"));
                        string state = sub.GetAttribute("state");
                        if (old != null && state != "+")
                            list.RemoveChild(old);
                        if (state == "-")
                            continue;
                        XmlElement kept = (XmlElement)list.AppendChild(doc.ImportNode(sub, true));
                        if (old == null || state == "+")
                            Renumber(kept, (XmlElement)answers.AppendChild(doc.CreateElement("item")));
                        kept.RemoveAttribute("state");
                    }
                }
                else
                {
                    Children(item, field.Name).ForEach(old => item.RemoveChild(old));
                    item.AppendChild(doc.ImportNode(field, true));
                }
            }
            return answer;
        }

        /// <summary>
        /// Gives item a new id, and answer the new id and the sent one (oldid).
        /// </summary>
        void Renumber(XmlElement item, XmlElement answer)
        {
            answer.SetAttribute("id", (++lastId).ToString());
            answer.SetAttribute("oldid", item.GetAttribute("id"));
            item.SetAttribute("id", lastId.ToString());
            item.RemoveAttribute("oldid");
            item.RemoveAttribute("state");
        }

        /// <summary>
        /// A record's lists of sub-records (numbers, e-mails, attendees...): children holding items.
        /// </summary>
        static List<XmlElement> Lists(XmlElement item)
        {
            return Children(item, null).Where(c => Children(c, "item").Count > 0).ToList();
        }

        /// <summary>
        /// Messages and their threads, as Android keeps them: a message belongs to the thread of its
        /// number; a thread's counts, snippet and time come from its messages, and a thread without
        /// messages is not listed.
        /// </summary>
        void Messages(XmlElement query, string ns, bool set, string action, XmlElement response)
        {
            XmlElement thread = query["thread"];
            int threadId = thread == null ? 0 : Int(thread.GetAttribute("id"));
            if (!set)
            {
                if (ns == "sms")
                    Add(response, Sms(threadId));
                else
                    foreach (XmlElement t in Records("thread").Where(t => threadId == 0 || Int(t.GetAttribute("id")) == threadId))
                        if (Sms(Int(t.GetAttribute("id"))).Any())
                            response.AppendChild(Summary(t));
                return;
            }
            Dictionary<string, string> threads = new Dictionary<string, string>();
            switch (action)
            {
                case "add":
                case "batch":
                    foreach (XmlElement t in Children(query, "thread"))
                    {
                        string id = ThreadOf(Text(t, "number"));
                        threads[t.GetAttribute("id")] = id;
                        XmlElement answer = (XmlElement)response.AppendChild(doc.CreateElement("thread"));
                        answer.SetAttribute("id", id);
                        answer.SetAttribute("oldid", t.GetAttribute("id"));
                    }
                    foreach (XmlElement sms in Children(query, "sms"))
                    {
                        string id;
                        if (!threads.TryGetValue(Text(sms, "threadid"), out id) && Find("thread", Int(Text(sms, "threadid"))) == null)
                            id = ThreadOf(Text(sms, "number"));
                        if (id != null)
                            SetText(sms, "threadid", id);
                        response.AppendChild(Store(sms));
                    }
                    break;
                case "update":
                    Children(query, "sms").ForEach(sms => response.AppendChild(Update(sms)));
                    break;
                case "":
                    Sms(threadId).ForEach(sms => SetText(sms, "read", "1"));
                    break;
                case "remove":
                    if (thread == null && query["sms"] == null)
                    {
                        Clear("sms");
                        Clear("thread");
                    }
                    if (thread != null)
                        Sms(threadId).Concat(new[] { Find("thread", threadId) }).ToList().ForEach(r => Remove(r));
                    Children(query, "sms").ForEach(sms => Remove(Find("sms", Int(sms.GetAttribute("id")))));
                    break;
                default:
                    throw new PhoneException(0, "unsupported action " + action);
            }
        }

        List<XmlElement> Sms(int threadId)
        {
            return Records("sms").Where(s => threadId == 0 || Int(Text(s, "threadid")) == threadId).OrderBy(s => long.Parse("0" + Text(s, "time"))).ToList();
        }

        string ThreadOf(string number)
        {
            XmlElement thread = Records("thread").FirstOrDefault(t => Digits(Text(t, "number")) == Digits(number));
            if (thread == null)
            {
                thread = (XmlElement)root.AppendChild(doc.CreateElement("thread"));
                thread.SetAttribute("id", (++lastId).ToString());
                SetText(thread, "number", number);
            }
            return thread.GetAttribute("id");
        }

        static string Digits(string number)
        {
            return new string((number ?? "").Where(char.IsDigit).ToArray());
        }

        XmlElement Summary(XmlElement thread)
        {
            List<XmlElement> sms = Sms(Int(thread.GetAttribute("id")));
            int unread = sms.Count(s => Text(s, "read") != "1" && Text(s, "type") == "1");
            XmlElement summary = doc.CreateElement("thread");
            summary.SetAttribute("id", thread.GetAttribute("id"));
            SetText(summary, "msgcount", sms.Count.ToString());
            SetText(summary, "unreadcount", unread.ToString());
            SetText(summary, "snippet", Text(sms.Last(), "content"));
            SetText(summary, "time", Text(sms.Last(), "time"));
            SetText(summary, "number", Text(thread, "number"));
            SetText(summary, "read", unread == 0 ? "1" : "0");
            return summary;
        }

        /// <summary>
        /// The media library: records of the files the media scanner was shown, sizes from the files,
        /// folders from their directories. Removing a record deletes its file.
        /// </summary>
        void Media(XmlElement query, string ns, bool set, string action, XmlElement response)
        {
            if (!set)
            {
                foreach (XmlElement item in Records(ns))
                {
                    XmlElement copy = (XmlElement)response.AppendChild(item.CloneNode(true));
                    SetText(copy, "size", Length(Text(item, "path")).ToString());
                    SetText(copy, "filesize", Length(Text(item, "path")).ToString());
                    if (ns != "audio")
                        Folder(copy, Text(item, "path"));
                }
                return;
            }
            Change(query, ns, set, action, response);
        }

        void Folder(XmlElement item, string path)
        {
            string directory = path.Substring(0, Math.Max(0, path.LastIndexOf('/')));
            int id;
            if (!buckets.TryGetValue(directory, out id))
                buckets[directory] = id = ++lastId;
            Children(item, "folder").ForEach(f => item.RemoveChild(f));
            XmlElement folder = SetText(item, "folder", directory.Substring(directory.LastIndexOf('/') + 1));
            folder.SetAttribute("id", id.ToString());
        }

        /// <summary>
        /// The media scanner takes a file into the library (or reads it again); the answer describes it.
        /// </summary>
        XmlElement Scan(string path)
        {
            if (!File.Exists(Local(path)))
                throw new PhoneException(24, "file " + path + " not found");
            string kind = Kind(path);
            XmlElement item = Records(kind).FirstOrDefault(i => string.Equals(Text(i, "path"), path, StringComparison.OrdinalIgnoreCase));
            string now = Now().ToString();
            if (item == null)
            {
                item = (XmlElement)root.AppendChild(doc.CreateElement(kind));
                item.SetAttribute("id", (++lastId).ToString());
                SetText(item, "name", Path.GetFileNameWithoutExtension(path));
                SetText(item, "path", path);
                SetText(item, "addtime", now);
                SetText(item, "mimetype", kind + "/" + Path.GetExtension(path).TrimStart('.').ToLower());
            }
            SetText(item, "lastmodified", now);
            XmlElement answer = doc.CreateElement("mediascanner");
            foreach (string field in new[] { "name", "path", "addtime", "lastmodified" })
                SetText(answer, field, Text(item, field));
            SetText(answer, "id", item.GetAttribute("id"));
            SetText(answer, "mediatype", kind);
            SetText(answer, "size", Length(path).ToString());
            SetText(answer, "filesize", Length(path).ToString());
            return answer;
        }

        static string Kind(string path)
        {
            string extension = Path.GetExtension(path).ToLower();
            return Images.Contains(extension) ? "image" : Videos.Contains(extension) ? "video" : "audio";
        }

        /// <summary>
        /// Files: the "file" queries (create, del, prop, dir, rename, md5; a media folder's add, update
        /// and remove; a factory reset and the memory card's wipe), and the file channel: a bound port takes, in order, the streams the
        /// "filestream" queries open on it.
        /// </summary>
        void Files(XmlElement query, string ns, string action, XmlElement response)
        {
            string path = Text(query, "path");
            switch (action)
            {
                case "bind":
                case "unbind":
                    int port = Int(Text(query, "port"));
                    lock (opens)
                        if (action == "bind")
                            filePorts.Add(port);
                        else
                            filePorts.Remove(port);
                    SetText(response, "port", port.ToString());
                    return;
                case "read":
                case "create":
                case "write":
                case "thumbnail":
                    if (ns == "file")
                        break;
                    if (action == "thumbnail")
                        SetText(query, "path", path = Text(Records(null).FirstOrDefault(m => m.GetAttribute("id") == Text(query, "mediaid")) ?? query, "path"));
                    if (action != "create" && !File.Exists(Local(path)))
                        throw new PhoneException(24, "file " + path + " not found");
                    if (action == "create")
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Local(path)));
                        File.WriteAllBytes(Local(path), new byte[0]);
                    }
                    lock (opens)
                    {
                        int to = Int(Text(query, "port"));
                        if (!opens.ContainsKey(to))
                            opens[to] = new Queue<XmlElement>();
                        opens[to].Enqueue(query);
                    }
                    SetText(response, "length", (action == "create" || action == "write" ? Int(Text(query, "length")) : Length(path)).ToString());
                    return;
            }
            if (ns != "file")
                throw new PhoneException(0, "unsupported action " + action);
            string local = string.IsNullOrEmpty(path) ? null : Local(path);
            switch (action)
            {
                case "update":
                    break;
                case "add":
                case "create":
                    if (Text(query, "isdir") == "true")
                        Directory.CreateDirectory(local);
                    else if (!File.Exists(local))
                        File.WriteAllBytes(local, new byte[0]);
                    break;
                case "remove":
                case "del":
                    if (Directory.Exists(local))
                        Directory.Delete(local, true);
                    else if (File.Exists(local))
                        File.Delete(local);
                    else
                        throw new PhoneException(24, "file " + path + " not found");
                    Records(null).Where(m => (Text(m, "path") + "/").StartsWith(path.TrimEnd('/') + "/")).ToList().ForEach(m => root.RemoveChild(m));
                    break;
                case "rename":
                    string target = path.Substring(0, path.LastIndexOf('/') + 1) + Text(query, "newname");
                    if (Directory.Exists(local))
                        Directory.Move(local, Local(target));
                    else
                        File.Move(local, Local(target));
                    break;
                case "prop":
                    XmlElement file = (XmlElement)response.AppendChild(doc.CreateElement("file"));
                    SetText(file, "name", Path.GetFileName(local));
                    SetText(file, "path", path);
                    Describe(file, local);
                    break;
                case "dir":
                    if (!Directory.Exists(local))
                        throw new PhoneException(24, "directory " + path + " not found");
                    foreach (string entry in Directory.GetFileSystemEntries(local).OrderBy(e => e))
                    {
                        XmlElement child = (XmlElement)response.AppendChild(doc.CreateElement("file"));
                        SetText(child, "name", Path.GetFileName(entry));
                        Describe(child, entry);
                    }
                    break;
                case "md5":
                    using (Stream stream = File.OpenRead(local))
                        SetText(response, "MD5", BitConverter.ToString(MD5.Create().ComputeHash(stream)).Replace("-", "").ToLower());
                    break;
                case "revert":
                    foreach (string kind in new[] { "contact", "contactgroup", "sms", "thread", "calllog", "event", "calendar", "playlist", "image", "audio", "video" })
                        Clear(kind);
                    Apps().Where(a => Text(a, "issystem") != "1").ToList().ForEach(a => Remove(a));
                    WipeCard();
                    break;
                case "wipedata":
                    // The card is emptied; the helper app tells when it has cleared the files and when
                    // it has overwritten the free space, as messages after its answer.
                    WipeCard();
                    new Thread(() =>
                    {
                        Thread.Sleep(1000);
                        Notify("storageinfo", "clearfinish");
                        Thread.Sleep(1000);
                        Notify("storageinfo", "wipefinish");
                    }) { IsBackground = true }.Start();
                    break;
                case "stopwipedata":
                    break;
                default:
                    throw new PhoneException(0, "unsupported action " + action);
            }
        }

        void Describe(XmlElement file, string local)
        {
            bool isDir = Directory.Exists(local), exists = isDir || File.Exists(local);
            SetText(file, "length", (exists && !isDir ? new FileInfo(local).Length : 0).ToString());
            SetText(file, "lastmodified", exists ? new DateTimeOffset(File.GetLastWriteTimeUtc(local)).ToUnixTimeMilliseconds().ToString() : "0");
            SetText(file, "isdir", isDir ? "true" : "false");
            SetText(file, "canread", exists ? "true" : "false");
            SetText(file, "canwrite", exists ? "true" : "false");
            SetText(file, "isexists", exists ? "true" : "false");
            SetText(file, "haschild", isDir && Directory.EnumerateFileSystemEntries(local).Any() ? "true" : "false");
        }

        void WipeCard()
        {
            Records(null).ToList().ForEach(m => root.RemoveChild(m));
            Directory.Delete(Local("/sdcard"), true);
            Directory.CreateDirectory(Local("/sdcard"));
        }

        /// <summary>
        /// Installed apps (the helper app itself is not listed), the default SMS app, installs from a
        /// package on the phone and removals.
        /// </summary>
        void Apps(XmlElement query, bool set, string action, XmlElement response)
        {
            XmlElement item = query["installedappinfo"];
            string package = Text(item, "packagename");
            XmlElement app = App(package);
            switch ((set ? "set " : "get ") + action)
            {
                case "get read":
                    Add(response, item != null ? new[] { app }.Where(a => a != null) : Apps());
                    break;
                case "get bootapp":
                    foreach (XmlElement boot in Apps().Where(a => Text(a, "isbootapp") == "1"))
                        SetText((XmlElement)response.AppendChild(doc.CreateElement("installedappinfo")), "packagename", Text(boot, "packagename"));
                    break;
                case "get exist":
                    SetText(response, "exist", app != null ? "true" : "false");
                    break;
                case "get smsapp":
                    SetText((XmlElement)response.AppendChild(doc.CreateElement("installedappinfo")), "packagename", Text(root, "smsapp"));
                    break;
                case "get prop":
                    SetText(response, "unmarket", "true");
                    break;
                case "set smsapp":
                    SetText(root, "smsapp", package);
                    break;
                case "set add":
                    string result = Install(Local(Text(item, "sourcedir")), true);
                    if (result != "Success")
                        throw new PhoneException(0, result);
                    response.AppendChild(installed.CloneNode(true));
                    break;
                case "set remove":
                case "set clearappdata":
                case "set bootapp":
                case "set app2sd":
                    if (app == null)
                        throw new PhoneException(24, "app " + package + " not found");
                    if (action == "remove")
                        Remove(app);
                    else if (action == "bootapp")
                        SetText(app, "isbootapp", "0");
                    else if (action == "app2sd")
                        SetText(app, "isextstorage", Text(app, "isextstorage") == "1" ? "0" : "1");
                    break;
                default:
                    throw new PhoneException(0, "unsupported action " + action);
            }
        }

        IEnumerable<XmlElement> Apps()
        {
            return Records("installedappinfo").Where(a => Text(a, "packagename") != Helper);
        }

        XmlElement App(string package)
        {
            return Apps().FirstOrDefault(a => Text(a, "packagename") == package);
        }

        #endregion

        #region records and files

        /// <summary>
        /// The records of one kind; of the media kinds when kind is null.
        /// </summary>
        IEnumerable<XmlElement> Records(string kind)
        {
            return root.ChildNodes.OfType<XmlElement>().Where(e => kind != null ? e.Name == kind : e.Name == "image" || e.Name == "audio" || e.Name == "video").ToList();
        }

        XmlElement Find(string kind, int id)
        {
            return Records(kind).FirstOrDefault(e => Int(e.GetAttribute("id")) == id);
        }

        void Clear(string kind)
        {
            Records(kind).ToList().ForEach(r => Remove(r));
        }

        /// <summary>
        /// Removes a record; a media record or an app takes its file with it.
        /// </summary>
        bool Remove(XmlElement record)
        {
            if (record == null)
                throw new PhoneException(24, "not found");
            string file = record.Name == "installedappinfo" ? Text(record, "sourcedir") : Text(record, "path");
            if ((record.Name == "installedappinfo" || Records(null).Contains(record)) && File.Exists(Local(file)))
                File.Delete(Local(file));
            root.RemoveChild(record);
            return true;
        }

        /// <summary>
        /// The file on this computer that holds the phone's path.
        /// </summary>
        public string Local(string path)
        {
            // Only absolute paths with no .. part map to a local file. Anything else throws
            // PhoneException rather than being resolved as a real phone would resolve it.
            if (string.IsNullOrEmpty(path) || !path.StartsWith("/") || path.Split('/').Contains(".."))
                throw new PhoneException(6, "bad path " + path);
            return Path.Combine(dir, path.Substring(1));
        }

        long Length(string path)
        {
            return string.IsNullOrEmpty(path) || !File.Exists(Local(path)) ? 0 : new FileInfo(Local(path)).Length;
        }

        /// <summary>
        /// The file of a media record the data file lists: a small picture, or a few bytes naming it.
        /// </summary>
        void MakeFile(string path, string kind)
        {
            string local = Local(path);
            if (File.Exists(local))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            // Audio and video files hold a line of text rather than playable media. Images are a
            // 16 by 16 picture of one colour, saved as PNG for .png and as JPEG for every other
            // extension, .gif and .bmp included.
            if (kind != "image")
            {
                File.WriteAllText(local, "stand-in " + kind + " " + path);
                return;
            }
            using (Bitmap bitmap = new Bitmap(16, 16))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.FromArgb(path.GetHashCode() | unchecked((int)0xFF000000)));
                bitmap.Save(local, Path.GetExtension(path).ToLower() == ".png" ? ImageFormat.Png : ImageFormat.Jpeg);
            }
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        void Add(XmlElement response, IEnumerable<XmlElement> items)
        {
            foreach (XmlElement item in items.ToList())
                response.AppendChild(item.CloneNode(true));
        }

        void Add(XmlElement response, XmlElement item)
        {
            if (item != null)
                response.AppendChild(item.CloneNode(true));
        }

        static List<XmlElement> Children(XmlElement parent, string name)
        {
            return parent.ChildNodes.OfType<XmlElement>().Where(e => name == null || e.Name == name).ToList();
        }

        static string Text(XmlElement parent, string name)
        {
            XmlElement child = parent == null ? null : parent[name];
            return child == null ? (parent != null && parent.HasAttribute(name) ? parent.GetAttribute(name) : "") : child.InnerText;
        }

        XmlElement SetText(XmlElement parent, string name, string value)
        {
            XmlElement child = parent[name] ?? (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            child.InnerText = value;
            return child;
        }

        static int Int(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : 0;
        }

        #endregion
    }
}
