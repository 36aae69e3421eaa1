/*
 * An exception type that adds nothing to Exception: its constructors pass any message and inner
 * exception straight through.
 */
using System;

namespace Google.ProtoBuf {
	public class ProtoException : Exception {
            #region ctors
            public ProtoException() {}

            public ProtoException(string message) : base(message) { }

            public ProtoException(string message, Exception innerException) : base(message, innerException) { }
            #endregion
	}
}
