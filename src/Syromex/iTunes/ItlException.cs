/*
 * Exception raised for malformed input, such as a container header length below the twelve bytes
 * already read.
 */
namespace Syromex.iTunes
{
    using System;

    [global::System.Serializable]
    public class ItlException :
    Exception
    {

        public ItlException(string msg)
        : base(msg) { }


        public ItlException(string msg, Exception e)
        : base(msg, e) { }
    }
}
