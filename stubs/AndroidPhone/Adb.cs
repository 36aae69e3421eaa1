// The stand-in phone's adb side (what adbd and the adb server do for one phone): the fake adb
// (stubs/adb/adb) sends each command's arguments, tab-separated on one line after the serial, to the
// port written in <registry>/<serial>, prints the answer and ends. Forwards are listeners this process
// opens on 127.0.0.1:<local port>: a connection there reaches the phone's <remote port> (the helper app's
// command port, or a file port it bound).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AndroidPhone
{
    class Adb
    {
        readonly Phone phone;
        readonly TcpListener control = new TcpListener(IPAddress.Loopback, 0);
        readonly Dictionary<int, TcpListener> listeners = new Dictionary<int, TcpListener>();
        readonly Dictionary<int, int> remotes = new Dictionary<int, int>();
        string registryFile;

        public Adb(Phone phone)
        {
            this.phone = phone;
        }

        public int Port
        {
            get { return ((IPEndPoint)control.LocalEndpoint).Port; }
        }

        public static string Registry
        {
            get { return Environment.GetEnvironmentVariable("ANDROID_PHONES") ?? Path.Combine("/tmp", "android-phones-" + Environment.UserName); }
        }

        /// <summary>
        /// Starts the adb side and writes its port under the phone's serial; false when a phone with
        /// this serial answers there already.
        /// </summary>
        public bool Register()
        {
            Directory.CreateDirectory(Registry);
            string file = Path.Combine(Registry, phone.Serial);
            int port;
            if (File.Exists(file) && int.TryParse(File.ReadAllText(file).Trim(), out port) && Ask(port, "get-state") == "device")
                return false;
            control.Start();
            File.WriteAllText(file, Port + "\n");
            registryFile = file;
            Start(() => { while (true) Serve(control.AcceptTcpClient()); });
            return true;
        }

        public void Unregister()
        {
            if (registryFile != null)
                File.Delete(registryFile);
        }

        string Ask(int port, string command)
        {
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", port))
                {
                    NetworkStream stream = client.GetStream();
                    byte[] line = Encoding.UTF8.GetBytes(phone.Serial + "\t" + command + "\n");
                    stream.Write(line, 0, line.Length);
                    return new StreamReader(stream).ReadToEnd().Trim();
                }
            }
            catch (SocketException)
            {
                return null;
            }
        }

        static void Start(ThreadStart work)
        {
            new Thread(() =>
            {
                try { work(); }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient client)
        {
            Start(() =>
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    string[] args = new StreamReader(stream).ReadLine().Split('\t').Where(a => a.Length > 0).ToArray();
                    string answer = args.Length < 2 || args[0] != phone.Serial ? "error: device not found" : Run(args.Skip(1).ToArray());
                    phone.Log("adb " + string.Join(" ", args.Skip(1)) + (answer.Length > 0 ? " -> " + answer.Replace("\n", " ") : ""));
                    byte[] bytes = Encoding.UTF8.GetBytes(answer.Length > 0 ? answer + "\n" : "");
                    stream.Write(bytes, 0, bytes.Length);
                }
            });
        }

        string Run(string[] args)
        {
            switch (args[0])
            {
                // This is always device when the serial matches; real adb also reports states such
                // as offline or unauthorized, which this stub never gives.
                case "get-state":
                    return "device";
                // These return at once and do nothing, whereas real adb wait-for-device blocks
                // until the device is online and reboot restarts it.
                case "wait-for-device":
                case "retry-auth":
                case "reboot":
                    return "";
                case "forward":
                    return args.Length > 2 && args[1] == "--remove" ? Unforward(Tcp(args[2])) : args.Length > 2 ? Forward(Tcp(args[1]), Tcp(args[2])) : "error: bad forward";
                case "install":
                    // Only -r is read and the last argument is taken as the package; other adb
                    // install flags, such as -d or -g, are ignored here.
                    return phone.Install(args.Last(), args.Contains("-r"));
                case "pull":
                    return phone.Pull(args[1], args[2]);
                case "shell":
                    return phone.Shell(args.Skip(1).ToArray());
                default:
                    return "error: unknown command " + args[0];
            }
        }

        /// <summary>
        /// Only tcp:&lt;port&gt; specs are understood; other kinds that real adb forwards, such as
        /// localabstract:, give -1 here and so an error.
        /// </summary>
        static int Tcp(string spec)
        {
            int port;
            return spec.StartsWith("tcp:") && int.TryParse(spec.Substring(4), out port) ? port : -1;
        }

        string Forward(int local, int remote)
        {
            lock (listeners)
            {
                if (local <= 0 || remote <= 0)
                    return "error: bad forward";
                if (!listeners.ContainsKey(local))
                {
                    TcpListener listener = new TcpListener(IPAddress.Loopback, local);
                    try
                    {
                        listener.Start();
                    }
                    catch (SocketException e)
                    {
                        return "error: cannot bind listener: " + e.Message;
                    }
                    listeners[local] = listener;
                    Start(() =>
                    {
                        while (true)
                        {
                            TcpClient client = listener.AcceptTcpClient();
                            int to;
                            lock (listeners)
                                to = remotes[local];
                            Start(() => phone.Connect(client, to));
                        }
                    });
                }
                remotes[local] = remote;
                return "";
            }
        }

        string Unforward(int local)
        {
            lock (listeners)
            {
                TcpListener listener;
                if (!listeners.TryGetValue(local, out listener))
                    return "error: listener 'tcp:" + local + "' not found";
                listeners.Remove(local);
                remotes.Remove(local);
                listener.Stop();
                return "";
            }
        }
    }
}
