using System;
#if PLAT_BINARYFORMATTER
#endif
using Google.ProtoBuf;

namespace Google.ProtoBuf.Serializers
{
    sealed class UriDecorator : ProtoDecoratorBase
    {
        public UriDecorator(IProtoSerializer tail) : base(tail) { }
        public override bool RequiresOldValue { get { return false; } }
        public override bool ReturnsValue { get { return true; } }
        public override Type ExpectedType
        {
            get { return typeof(Uri); }
        }
        public override void Write(object value, ProtoWriter dest) {
            Tail.Write(((Uri)value).AbsoluteUri, dest);
        }
        public override object Read(object value, ProtoReader source) {
            Helpers.DebugAssert(value == null);
            string s = (string)Tail.Read(null, source);
            return s.Length == 0 ? null : new Uri(s);
        }
    }
}
