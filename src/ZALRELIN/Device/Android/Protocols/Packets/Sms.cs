/*
 * XML packet types for SMS, MMS and conversation threads. Queries carry an action plus the node
 * they act on, in the namespace sms, thread or filestream. Responses list SmsNode or SmsThreadNode
 * items, and SmsBatchResponse can hold both at once. SmsNode serves as query result, update
 * payload and received-message body, so its DefaultValue fields are left out whenever they hold
 * their defaults. MMS content travels as pdu and part nodes whose constructors preset header
 * strings.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
  #region 短信
  //查询
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SmsQuery : IQQuery
  {
    /// <summary>
    /// A struct, so thread needs no allocation; id is written as an attribute of the thread
    /// element.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815")]
    public struct ThreadNode
    {
      [XmlAttribute]
      public int id;
    }

    public string action;
    public ThreadNode thread;

    /// <summary>
    /// Asks for the messages of one thread: action is the string all, and the id goes out as
    /// &lt;thread id="..."&gt;.
    /// </summary>
    public SmsQuery(int threadId) : base("sms")
    {
      thread.id = threadId;
      action = "all";
    }
  }

  public class MMSUpdateQuery : IQQuery
  {
    public string action;
    public int mediaid;
    public long length;

    /// <summary>
    /// Uses the filestream namespace with the fixed action insertmmspart; mediaid and length are
    /// written as plain elements.
    /// </summary>
    public MMSUpdateQuery(int mediaid, long length)
      : base("filestream")
    {
      this.mediaid = mediaid;
      this.length = length;
      action = "insertmmspart";
    }
  }

  //增删改
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SmsUpdateQuery : IQQuery
  {
    public MediaAction action;
    [XmlElement("sms")]
    public SmsResponse.SmsNode sms;

    public SmsUpdateQuery(MediaAction action, SmsResponse.SmsNode item)
      : base("sms")
    {
      this.action = action;
      this.sms = item;
    }
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SmsBatchUpdateQuery : IQQuery
  {
    public MediaAction action;
    /// <summary>
    /// The array is unwrapped: entries are written one after another with no enclosing element.
    /// </summary>
    [XmlElement]
    public DataSubNode[] nodes;

    public SmsBatchUpdateQuery(MediaAction action, DataSubNode[] nodes)
      : base("sms")
    {
      this.action = action;
      this.nodes = nodes;
    }
  }

  //查询结果
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SmsResponse : IQResponse
  {
    [XmlRoot("sms")]
    [SuppressMessage("Microsoft.Performance", "CA1812")]
    public class SmsNode : DataSubNode
    {
      [XmlElement("number")]
      public string number;
      [DefaultValue(0)]
      public int contactid;
      public string name;
      [DefaultValue(0)]
      public int threadid;
      [DefaultValue(0)]
      public long time;
      public string content;
      /// <summary>
      /// smstype never goes over the wire; type is written instead and is omitted while it equals
      /// PacketSmsSendState.None.
      /// </summary>
      [XmlIgnore]
      public SmsType smstype;
      [DefaultValue(PacketSmsSendState.None)]
      public PacketSmsSendState type;
      [DefaultValue(0)]
      public int read;
      [DefaultValue(0)]
      public int locked;
      public string subject;

      public pdu pdu;
      public part[] parts;
    }

    [XmlElement("sms")]
    public SmsNode[] items;
    public SmsAction action;

    public class part
    {
      [DefaultValue(0)]
      public int id;
      [DefaultValue(0)]
      public int mid;
      /// <summary>
      /// Private, so XmlSerializer ignores it; it only holds the last value computed by seq.
      /// </summary>
      [DefaultValue(0)]
      int _seq;
      public string ct;
      public string name;
      public string chset;
      public string cd;
      public string fn;
      public string cid;
      public string cl;
      public string ctt_s;
      public string ctt_t;
      public string data;
      public string text;

      /// <summary>
      /// chset starts at the preset string 106, so every new part carries it unless a caller
      /// overwrites it.
      /// </summary>
      public part()
      {
        this.chset = "106";
      }

      /// <summary>
      /// Recomputed on each read from ct: -1 when ct, trimmed and compared ignoring case, is
      /// application/smil, otherwise 0. For example, " Application/SMIL " gives -1 and "text/plain"
      /// gives 0.
      /// </summary>
      [DefaultValue(0)]
      public int seq
      {
        get
        {
          if (string.Equals(this.ct.Trim(), "application/smil", StringComparison.OrdinalIgnoreCase))
            this._seq = -1;
          else
            this._seq = 0;
          return this._seq;
        }
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1034")]
    public class pdu
    {
      public string ct_t;
      public string sub;
      public string sub_cs;
      /// <summary>
      /// Equal to int.MaxValue, so XmlSerializer omits exp only while it holds that value.
      /// </summary>
      [DefaultValue(0x7FFFFFFF)]
      public int exp;
      public string m__cls;
      public string m__type;
      public string v;
      public int m__size;
      public string pri;
      public string rr;
      public string d__rpt;
      public string seen;

      /// <summary>
      /// Presets fixed header strings for a new pdu. m__size has no DefaultValue, so it is written
      /// even while it is 0.
      /// </summary>
      public pdu()
      {
        this.ct_t = "application/vnd.wap.multipart.related";
        this.m__cls = "personal";
        this.m__type = "128";
        this.v = "18";
        this.pri = "129";
        this.rr = "129";
        this.d__rpt = "129";
        this.sub_cs = "106";
        this.seen = "0";
        m__size = 0;
      }
    }
  }
  #endregion

  #region 对话线程
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SmsThreadQuery : IQQuery
  {
    public MediaAction action;
    [XmlElement("thread")]
    public SmsThreadResponse.SmsThreadNode thread;

    /// <summary>
    /// Builds a fresh thread node holding only the id; the other fields stay at defaults, and their
    /// DefaultValue or null values keep them out of the XML.
    /// </summary>
    public SmsThreadQuery(MediaAction action, int threadId)
      : base("thread")
    {
      this.action = action;
      this.thread = new SmsThreadResponse.SmsThreadNode();
      this.thread.id = threadId;
    }
  }


  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SmsThreadResponse : IQResponse
  {
    [XmlRoot("thread")]
    [SuppressMessage("Microsoft.Performance", "CA1812")]
    public class SmsThreadNode : DataSubNode
    {
      [DefaultValue(0)]
      public int msgcount;
      [DefaultValue(0)]
      public int unreadcount;
      public string snippet;
      [DefaultValue(0)]
      public long time;
      /// <summary>
      /// The number element is read into the field numbers.
      /// </summary>
      [XmlElement("number")]
      public string numbers;
      [DefaultValue(0)]
      public int read;
    }

    [XmlElement("thread")]
    public SmsThreadNode[] items;
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SmsThreadUpdateQuery : IQQuery
  {
    public MediaAction action;
    [XmlElement("thread")]
    public SmsThreadResponse.SmsThreadNode thread;

    public SmsThreadUpdateQuery(MediaAction action, SmsThreadResponse.SmsThreadNode thread)
      : base("thread")
    {
      this.action = action;
      this.thread = thread;
    }

    /// <summary>
    /// 更新对话未读数
    /// </summary>
    /// <param name="threadId"></param>
    public SmsThreadUpdateQuery(int threadId)
      : base("thread")
    {
      // action is none, so only the thread namespace and the thread id describe this request.
      action = MediaAction.none;
      thread = new SmsThreadResponse.SmsThreadNode();
      thread.id = threadId;
    }
  }
  #endregion

  #region 短信和对话线程混合
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SmsBatchResponse : IQResponse
  {
    /// <summary>
    /// Both arrays are unwrapped, so thread and sms elements sit at the same level and are sorted
    /// into the two arrays by element name.
    /// </summary>
    [XmlElement("thread")]
    public SmsThreadResponse.SmsThreadNode[] thread;
    [XmlElement("sms")]
    public SmsResponse.SmsNode[] sms;
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  [SuppressMessage("Microsoft.Performance", "CA1805")]
  public class SmsMsgBody : MsgBody
  {
    public SmsNode sms;

    [SuppressMessage("Microsoft.Performance", "CA1815")]
    public struct SmsNode
    {
      public ContentNode content;

      [SuppressMessage("Microsoft.Performance", "CA1815")]
      public struct ContentNode
      {
        [XmlText]
        public string value;
      }
    }

    /// <summary>
    /// ns and to are set on the MsgBody base, and the text becomes the inner text of sms/content;
    /// both nested nodes are structs, so no allocation is needed.
    /// </summary>
    public SmsMsgBody(string to, string content)
    {
      this.ns = "sms";
      this.to = to;
      sms.content.value = content;
    }
  }
  #endregion
  [SuppressMessage("Microsoft.Performance", "CA1812")]

  public class ReceiveSmsMsgBody : MsgBody
  {
    /// <summary>
    /// Reuses SmsNode, so an incoming message reads the same element names as query results.
    /// </summary>
    public SmsResponse.SmsNode sms;
  }
}
