/*
 * Turns the next bytes of a stream into the right node object by reading a signature and looking
 * it up in a fixed table. Known container signatures become NodeContainer, known leaf signatures
 * become Node, and anything else is rewound and kept whole as an UnknownNode. NodeContainer's
 * child loop calls Parse, so an entire tree is built through this one dispatch. The class also
 * manages a shared trace log file and a static list of hohm kind codes that are absent from
 * HohmKind. InitLog resets that list and opens the log, and UnInitLog must follow it to detach and
 * dispose the listener.
 */
namespace Syromex.iTunes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    public static class NodeHelper
    {
        static TraceListener traceListener;
        /// <summary>
        /// Built on the first Parse call and then shared by every later call; its values are
        /// ContainerKind numbers.
        /// </summary>
        static Dictionary<string, int> dictSignatures;

        /// <summary>
        /// Parse compares table values against these casts, so NodeContainer being 0 and Node being
        /// 1 matters only for that match.
        /// </summary>
        enum ContainerKind
        {
            Node = 1,
            NodeContainer = 0,
        }

        internal class TimeTextWriterTraceListener : TextWriterTraceListener
        {
            public TimeTextWriterTraceListener(string fileName) : base(fileName)
            { }

            /// <summary>
            /// Prefixes each line with the current local time only when the DateTime output option
            /// is on, which InitLog sets.
            /// </summary>
            public override void WriteLine(string message)
            {
                if ((TraceOutputOptions & TraceOptions.DateTime) == TraceOptions.DateTime)
                {
                    Write(DateTime.Now.ToString());
                    Write(" ");
                }
                base.WriteLine(message);
            }
        }

        /// <summary>
        /// Distinct kind codes seen in hohm containers that match no HohmKind value; AssetHohmType
        /// fills this list and InitLog empties it.
        /// </summary>
        internal static List<int> HohmUnknownsTypes = new List<int>();

        public static void InitLog()
        {
            HohmUnknownsTypes.Clear();
            // Log goes to Titl.log in the temp folder; AutoFlush makes each trace line reach the
            // file at once.
            traceListener = new TimeTextWriterTraceListener(Path.Combine(System.IO.Path.GetTempPath(), "Titl.log"));
            traceListener.TraceOutputOptions |= TraceOptions.DateTime;
            Trace.AutoFlush = true;
            int inex = Trace.Listeners.Add(traceListener);
        }

        /// <summary>
        /// Must be preceded by InitLog, because it removes and disposes the listener that InitLog
        /// stored.
        /// </summary>
        public static void UnInitLog()
        {
            Trace.Listeners.Remove(traceListener);
            traceListener.Dispose();
        }

        public static void AssetHohmType(string title, INode node, Endian endian)
        {
            if (node is NodeContainer)
            {
                NodeContainer nc = (NodeContainer)node;
                if (nc.Signature == "hohm")
                {
                    // Only NodeContainers signed hohm are inspected; the kind is read with the
                    // given endianness, and a kind that matches no HohmKind member is recorded
                    // once.
                    Hohm hoho = new Hohm(nc, endian);
                    bool found = false;
                    foreach (HohmKind hohmKind in Enum.GetValues(typeof(HohmKind)))
                    {
                        if (hohmKind == hoho.Kind)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        if (!HohmUnknownsTypes.Contains((int)hoho.Kind))
                            HohmUnknownsTypes.Add((int)hoho.Kind);
                    }
                }
            }
        }

        public static INode Parse(BinaryReader reader, long length)
        {
            // Length is the caller's remaining byte budget measured from the start of this
            // signature, so a recognized node sees it with the signature bytes included.
            string signature = Util.ReadSignature(reader);
            INode subNode = null;
            if (signature != null)
            {
                System.Collections.Generic.Dictionary<string, int> dict;
                if (dictSignatures == null)
                {
                    // Fifteen signatures: seven container kinds and eight leaf kinds, matching the
                    // capacity given.
                    dict = new Dictionary<string, int>(15);
                    dict.Add("hohm", (int)ContainerKind.NodeContainer);
                    dict.Add("hdsm", (int)ContainerKind.NodeContainer);
                    dict.Add("hptm", (int)ContainerKind.NodeContainer);
                    dict.Add("hpim", (int)ContainerKind.NodeContainer);
                    dict.Add("htim", (int)ContainerKind.NodeContainer);
                    dict.Add("haim", (int)ContainerKind.NodeContainer);
                    dict.Add("hiim", (int)ContainerKind.NodeContainer);
                    dict.Add("hdfm", (int)ContainerKind.Node);
                    dict.Add("hghm", (int)ContainerKind.Node);
                    dict.Add("halm", (int)ContainerKind.Node);
                    dict.Add("hilm", (int)ContainerKind.Node);
                    dict.Add("htlm", (int)ContainerKind.Node);
                    dict.Add("hplm", (int)ContainerKind.Node);
                    dict.Add("hrlm", (int)ContainerKind.Node);
                    dict.Add("hrpm", (int)ContainerKind.Node);
                    dictSignatures = dict;
                }
                int value;
                if (dictSignatures.TryGetValue(signature, out value))
                {
                    switch (value)
                    {
                        case (int)ContainerKind.NodeContainer:
                            subNode = new NodeContainer();
                            ((NodeContainer)subNode).Signature = signature;
                            break;
                        case (int)ContainerKind.Node:
                            subNode = new Node();
                            ((Node)subNode).Signature = signature;
                            break;
                    }
                }
            }

            // Rewind because the signature was not recognized.
            if (subNode == null)
            {
                // Backing up 4 bytes lets the unknown node keep the signature bytes in its Data,
                // so writing it back reproduces them. It then takes the whole remaining budget;
                // for example, 40 bytes left in the parent give a single 40-byte unknown node.
                reader.BaseStream.Position -= 4;
                subNode = new UnknownNode();
            }

            if (subNode != null)
            {
                subNode.Parse(reader, (int)length);
            }

            return subNode;
        }

        public static NodeContainer ParseNodeContainer(BinaryReader reader, long length)
        {
            // Reads a signature and parses a container under it without consulting the table, so
            // any signature is accepted here.
            string signature = Util.ReadSignature(reader);
            NodeContainer nc = new NodeContainer();
            nc.Signature = signature;
            bool success = nc.Parse(reader, length);
            return nc;
        }

        public static bool Write(BinaryWriter writer, INode node) => node.Write(writer);
    }
}
