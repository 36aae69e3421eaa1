// One connection to the stand-in phone's command port (the helper app's side of the program's Session):
// one open <session> element each way; each <iq> read in it is answered with <iq type="response"> (a paged
// query page by page, the pages repeating its id and packing total|index|count|size into param as the
// program's IQQuery does) or <iq type="error"><error code="n">text</error></iq>. Heartbeats are comments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace AndroidPhone
{
    class CommandChannel
    {
        readonly Phone phone;
        readonly TcpClient client;
        readonly NetworkStream stream;

        public CommandChannel(Phone phone, TcpClient client)
        {
            this.phone = phone;
            this.client = client;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                XmlTextReader reader = new XmlTextReader(stream) { XmlResolver = null };
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        Write("</session>");
                        break;
                    }
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;
                    if (reader.Depth == 0)
                    {
                        phone.Log(phone.Silent ? "session (not answered)" : "session");
                        if (!phone.Silent)
                            Write("<session>");
                        continue;
                    }
                    // The packet is read as a subtree, so that the reader waits for nothing after it.
                    XmlDocument doc = new XmlDocument();
                    doc.Load(reader.ReadSubtree());
                    if (!phone.Silent)
                        Answer(doc.DocumentElement);
                }
                phone.Log("session closed");
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is ObjectDisposedException || e is SocketException)
            {
            }
            finally
            {
                Close();
            }
        }

        void Answer(XmlElement iq)
        {
            string id = iq.GetAttribute("id");
            XmlElement query = iq.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (iq.Name != "iq" || query == null)
                return;
            string what = iq.GetAttribute("type") + " " + query.GetAttribute("ns") + " " + (query["action"] == null ? "" : query["action"].InnerText);
            XmlElement response;
            try
            {
                response = phone.Answer(query, iq.GetAttribute("type") == "set");
            }
            catch (PhoneException e)
            {
                phone.Log(what + " -> error " + e.Code + ": " + e.Message);
                Write(string.Format("<iq type=\"error\" id=\"{0}\"><error code=\"{1}\">{2}</error></iq>", id, e.Code, Escape(e.Message)));
                return;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                phone.Log(what + " -> error: " + e.Message);
                Write(string.Format("<iq type=\"error\" id=\"{0}\"><error code=\"6\">{1}</error></iq>", id, Escape(e.Message)));
                return;
            }
            List<XmlElement> items = response.ChildNodes.OfType<XmlElement>().ToList();
            IQResponse request = new IQResponse();
            request.param = query.GetAttribute("param");
            int size = request.PageSize;
            phone.Log(what + " -> " + items.Count + " item(s)" + (size > 0 && items.Count > size ? " in pages of " + size : ""));
            if (size <= 0 || items.Count <= size)
            {
                Write(string.Format("<iq type=\"response\" id=\"{0}\">{1}</iq>", id, response.OuterXml));
                return;
            }
            int count = (items.Count + size - 1) / size;
            for (int index = 0; index < count; index++)
            {
                XmlElement page = (XmlElement)response.CloneNode(false);
                page.SetAttribute("param", new IQQuery(response.GetAttribute("ns"), size, count, index, items.Count).param);
                foreach (XmlElement item in items.Skip(index * size).Take(size))
                    page.AppendChild(item.CloneNode(true));
                Write(string.Format("<iq type=\"response\" id=\"{0}\">{1}</iq>", id, page.OuterXml));
            }
        }

        static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        public void Write(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            try
            {
                lock (stream)
                    stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
        }

        public void Close()
        {
            client.Close();
        }
    }
}
