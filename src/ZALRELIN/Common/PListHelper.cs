using System;
using System.Text;
using Claunia.PropertyList;

namespace ZALRELIN.Common
{
    public static class PListHelper
    {
        /// <summary>
        /// Converts a binary (or XML) plist to the UTF-8 text of its XML form. Gives false, and no
        /// output, when data is no plist.
        /// </summary>
        public static bool Plist2XML(byte[] data, out byte[] output)
        {
            output = null;
            try
            {
                output = Encoding.UTF8.GetBytes(PropertyListParser.Parse(data).ToXmlPropertyList());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
