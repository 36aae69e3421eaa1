/*
 * Packet types for device information, storage, settings, FTP, statistics, battery and ringtone
 * messages, all shaped for XmlSerializer. Queries extend IQQuery and pass a namespace to its base
 * constructor. Responses extend IQResponse and hold one nested node named after the element the
 * reply carries. MsgBody subclasses describe message bodies. Attributes rename fields where the C#
 * name differs from the element name, such as radio to baseband or operator to carrier.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502")]
  public class DeviceInfoQuery : IQQuery
  {

    public MediaAction action;

    /// <summary>
    /// The default namespace is deviceinfo. The second constructor lets OthersOperator put the same
    /// action under another namespace, such as file for the erase requests.
    /// </summary>
    public DeviceInfoQuery(MediaAction action)
      : base("deviceinfo")
    {
      this.action = action;
    }
    public DeviceInfoQuery(MediaAction action, string ns)
      : base(ns)
    {
      this.action = action;
    }
  }

  public class DeviceinfoResponse : IQResponse
  {
    public class DeviceInfoNode
    {
      public string manufacturer;
      public string brand;
      public string model;
      public string number;
      public string imei;
      public string bootloader;
      /// <summary>
      /// Element radio is read into baseband and operator into carrier; every other field uses its
      /// own name.
      /// </summary>
      [XmlElement("radio")]
      public string baseband;
      [XmlElement("operator")]
      public string carrier;
      public string osversion;
      public int heightpixels;
      public int widthpixels;
      public string locale;
      public string batterylevel;
      public int phoneroot;
      public int myroot;
      public string deviceid;
      public string googleaccount;
      public string processor;
      public string memtotal;
      public string memfree;
    }
    public DeviceInfoNode deviceinfo;
  }

  public class DaemonPacket : IQResponse
  {
    public class Daemon
    {
      public string versionname;
      public int versioncode;
    }
    public Daemon daemon;
  }

  public class AccountPacket : IQQuery
  {
    public class Account
    {
      public string name;
      public string type;
      public string sync;
      public string label;
    }
    public Account account;
  }

  public class WallpaperPacket : IQQuery
  {
    public string update;
  }

  public class StorageInfoResponse : IQResponse
  {
    public class StorageInfoNode
    {
      public long memtotal;
      public long memavailable;
      public long sdtotal;
      public long sdavailable;
      /// <summary>
      /// state is an enum, so XmlSerializer needs the element text to match a StorageType member
      /// name or reading fails.
      /// </summary>
      public StorageType state;
      public string path;
      public bool pathcanwrite;
      public long sdexttotal;
      public long sdextavail;
      public string sdextpath;
      public bool sdextpathcanwrite;
    }
    public StorageInfoNode storageinfo;
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class StorageInfoMsgBody : MsgBody
  {
    /// <summary>
    /// A struct, so media is never null and state keeps the enum's default value when the element
    /// is missing.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815")]
    public struct Media
    {
      public MediaMountState state;
    }
    public Media media;
  }

  public class SoundSettingResponse : IQResponse
  {
    [XmlElement("soundsetting")]
    public SoundSettingNode soundsetting;
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SoundSettingQuery : IQQuery
  {
    /// <summary>
    /// action is declared first, so it is written before the soundsetting element.
    /// </summary>
    public MediaAction action;

    public SoundSettingNode soundsetting;

    public SoundSettingQuery(MediaAction action, SoundSettingNode node)
      : base("soundsetting")
    {
      soundsetting = node;
      this.action = action;
    }

  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class DatetimeSettingResponse : IQResponse
  {
    public class DatetimeSettingNode
    {
      public DateTimeSettingFormat dateformat;
      public long date;
      public long time;
      public bool networktime;
    }
    public DatetimeSettingNode datetimesetting;
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class DisplaySettingResponse : IQResponse
  {
    public class DisplaySettingNode
    {
      public int brightness;
      public long screentimeout;
    }
    public DisplaySettingNode displaysetting;
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class FTPQuery : IQQuery
  {
    public class FTPNode
    {
      public int cmdport;
      public int dataport;
      public string charset;
    }
    public FileAction action;
    [XmlElement("ftp")]
    public FTPNode item;

    /// <summary>
    /// Always builds an add request. Both ports go into a nested ftp element together with the web
    /// name of Encoding.Default, which depends on the runtime and system it runs on.
    /// </summary>
    public FTPQuery(int cmdport, int dataport)
      : base("ftp")
    {
      action = FileAction.add;
      item = new FTPNode();

      item.cmdport = cmdport;
      item.dataport = dataport;
      item.charset = Encoding.Default.WebName;
    }
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  [SuppressMessage("Microsoft.Interoperability", "CA1405")]
  public class FTPResponse : IQResponse
  {
    /// <summary>
    /// enabled arrives as an int, not a bool.
    /// </summary>
    public struct FTPNode
    {
      public int enabled;
    }

    public FTPNode ftp;
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class StatisticsResponse : IQResponse
  {
    /// <summary>
    /// Every statistics category reports the same pair of a length and a size.
    /// </summary>
    public struct StatNode
    {
      public int length;
      public long size;
    }
    public class DeviceInfoNode
    {
      public StatNode contact;
      public StatNode sms;
      public StatNode mms;
      public StatNode installedappinfo;
      public StatNode image;
      public StatNode audio;
      public StatNode video;
      public StatNode allinstalledappinfo;

      /// <summary>
      /// event is a C# keyword, so the field is named events and mapped back to the event element.
      /// </summary>
      [XmlElement("event")]
      public StatNode events;

      public StatNode calllog;
    }
    public DeviceInfoNode deviceinfo;
  }

  public class DaemonRootPowerResponse : IQResponse
  {
    public class DaemonRootNode
    {
      public int myroot;
    }
    /// <summary>
    /// Reads the same deviceinfo element name as DeviceinfoResponse but keeps only myroot.
    /// </summary>
    [XmlElement("deviceinfo")]
    public DaemonRootNode deviceinfo;
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class BatteryNotifyMsgBody : MsgBody
  {
    public class BatteryInfoNode
    {
      public string batterylevel;
      public int batterystate;
      public int batterystatus;
    }

    /// <summary>
    /// The batteryinfo element is read into the field item.
    /// </summary>
    [XmlElement("batteryinfo")]
    public BatteryInfoNode item;
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class StatisticsNotifyMsgBody : MsgBody
  {
    public int recommend;
  }

  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SoundSettingNode
  {
    public string smsringtone;
    public string alarmringtone;
    public string callringtone;
    /// <summary>
    /// Only the three ringtone paths go over the wire; the XmlIgnore fields below stay in memory
    /// only.
    /// </summary>
    [XmlIgnore]
    public bool slient;
    [XmlIgnore]
    public int ringervol;
    [XmlIgnore]
    public int mediavol;
    [XmlIgnore]
    public bool callvibrate;
  }

  /// <summary>
  /// Base for the two ringtone packs, which differ only in their XmlRoot name: sysringtone or
  /// userringtone.
  /// </summary>
  public class RingtonePack
  {
    public int id;
    public RingTonetype type;
    public string path;
    public string name;
  }

  [XmlRoot("sysringtone")]
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class SystemRingtonePack : RingtonePack
  { }

  [XmlRoot("userringtone")]
  [SuppressMessage("Microsoft.Performance", "CA1812")]
  public class UserRingtonePack : RingtonePack
  { }
}
