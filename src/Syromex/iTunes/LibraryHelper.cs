/*
 * Converts 32-bit time fields at a byte offset to and from DateTime, and appends debugging XML
 * elements that record a field's offset, length and value. Readers decode an unsigned count with
 * the given Endian and pass it to Util.DateTimeFrom1904. Writers first move the value to local or
 * UTC time and then use Util.DateTimeTo1904.
 */
using System;
using System.Xml;

namespace Syromex.iTunes
{
    public static class LibraryHelper
    {
        public static DateTime ReadDateTimeAsLocal(byte[] data, int offset, Endian endian)
        {
            uint value = EndianAwareBinaryReader.ReadUInt32(data, offset, endian);
            return Util.DateTimeFrom1904(value, DateTimeKind.Local);
        }

        public static void WriteDateTimeAsLocal(byte[] data, int offset, DateTime value, Endian endian)
        {
            // MinValue is written as 0, which the readers turn back into MinValue; ToLocalTime
            // treats an Unspecified value as UTC.
            uint num = (value == DateTime.MinValue) ? 0u : (uint)Util.DateTimeTo1904(value.ToLocalTime());
            EndianAwareBinaryWriter.Write(data, offset, num, endian);
        }

        public static DateTime ReadDateTimeAsUtc(byte[] data, int offset, Endian endian)
        {
            uint value = EndianAwareBinaryReader.ReadUInt32(data, offset, endian);
            return Util.DateTimeFrom1904(value, DateTimeKind.Utc);
        }

        public static void WriteDateTimeAsUtc(byte[] data, int offset, DateTime value, Endian endian)
        {
            uint num = (value == DateTime.MinValue) ? 0u : (uint)Util.DateTimeTo1904(value.ToUniversalTime());
            EndianAwareBinaryWriter.Write(data, offset, num, endian);
        }

        public static void SaveXml(iTunesLibrary library)
        {
        }

        public static void AddSubNode(XmlElement parentNode, int offset, int length, string key, object value)
        {
            XmlElement xmlElement = parentNode.OwnerDocument.CreateElement(key);
            XmlNode parentNode2 = parentNode.AppendChild(xmlElement);
            // Offset is stored shifted by 12 and both attributes are hex, so offset 4 and length 5
            // give Offset "10" and Length "05".
            xmlElement.SetAttribute("Offset", (offset + 12).ToString("X2"));
            xmlElement.SetAttribute("Length", length.ToString("X2"));
            xmlElement.InnerText = value.ToString();
        }

        public static void AddUnknwonNode(XmlElement parentNode, int offset, int length, byte[] data)
        {
            XmlElement xmlElement = parentNode.OwnerDocument.CreateElement("Unknown");
            XmlNode parentNode2 = parentNode.AppendChild(xmlElement);
            xmlElement.SetAttribute("Offset", (offset + 12).ToString("X2"));
            xmlElement.SetAttribute("Length", length.ToString("X2"));
            // The hex dump comes from Util.BytesToHexString, which throws when offset plus length
            // runs past the end of data.
            xmlElement.InnerText = Util.BytesToHexString(data, offset, length);
        }
    }
}
