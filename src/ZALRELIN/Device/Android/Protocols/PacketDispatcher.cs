/*
 * Routes incoming XML nodes to handlers registered under XPath keys. Dispatch hands the node to
 * the thread pool. The worker tests every key against the node's owner document under a lock,
 * copies the matching handlers to a list, and calls them after the lock is released. A handler
 * that throws has its message written to Trace, and the remaining handlers still run.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System.Xml;
    using System.Collections.Generic;
    using System.Threading;
    using ZALRELIN.Device.Android.Protocols.Packets;
    using System.Diagnostics;

    public class PacketDispatcher
    {
        Dictionary<string, ReceivePacketHandler> handlers;

        public PacketDispatcher()
        {
            this.handlers = new Dictionary<string, ReceivePacketHandler>();
        }

        /// <summary>
        /// 增加一个接收数据处理器
        /// </summary>
        /// <param name="key">特定节点XPath路径</param>
        /// <param name="handler">处理器委托</param>
        public void AddHandler(string key, ReceivePacketHandler handler)
        {
            // Registering a key that already exists replaces its handler rather than adding a
            // second one.
            lock (handlers)
            {
                if (handlers.ContainsKey(key))
                {
                    handlers.Remove(key);
                }
                handlers.Add(key, handler);
            }
        }

        public bool RemoveHandler(string key)
        {
            lock (handlers)
            {
                return handlers.Remove(key);
            }
        }

        /// <summary>
        /// 分发数据
        /// </summary>
        /// <param name="Node">数据XML结点</param>
        public void Dispatch(XmlElement Node)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(Dispatch), Node);
        }

        void Dispatch(object state)
        {
            XmlElement Node = (XmlElement)state;
            List<ReceivePacketHandler> invokeHandlers = new List<ReceivePacketHandler>();
            lock (this.handlers)
            {
                XmlDocument doc = Node.OwnerDocument;
                // Matching is done against OwnerDocument, not Node, so a key matches whenever its
                // XPath finds any node in the document that contains this element.
                foreach (var item in this.handlers)
                {
                    if (doc.SelectSingleNode(item.Key) != null)
                        invokeHandlers.Add(item.Value);
                }
            }

            // Calling handlers outside the lock lets a handler add or remove handlers without
            // changing the dictionary while it is being enumerated.
            foreach (var item in invokeHandlers)
            {
                try
                {
                    item(this, Node);
                }
                catch (System.Exception err)
                {
                    Trace.WriteLine(err.Message);
                }
            }
        }

        public bool ContainsHandler(string key)
        {
            return handlers.ContainsKey(key);
        }
    }
}
