using System;
using System.Diagnostics;
using System.Text;
using Claunia.PropertyList;

namespace ZALRELIN.Common
{
    public static class PListHelper
    {
        /// <summary>
        /// The XML form, as UTF-8 bytes, of a property list in any form (binary, XML, ASCII);
        /// false when data is not a property list.
        /// </summary>
        public static bool Plist2XML(byte[] data, out byte[] xml)
        {
            xml = null;
            try
            {
                xml = Encoding.UTF8.GetBytes(PropertyListParser.Parse(data).ToXmlPropertyList());
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Plist2XML: " + ex.Message);
                return false;
            }
        }
    }
}
