// A query the stand-in phone refuses: answered as <error code="Code">Message</error> (24: no such file or
// record, 6: not allowed, 0: not supported), as the helper app does.
using System;

namespace AndroidPhone
{
    class PhoneException : Exception
    {
        public PhoneException(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }
}
