/*
 * Row shape for the call log query. Every field except contactName has a matching column alias in
 * CalllogDB's SELECT statements. duration is in seconds, and calltype is raw text that CalllogDB
 * maps to a CallType.
 */
using System;
using System.Reflection;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10
{
	[Obfuscation(Feature="rename")]
    public class CalllogItem : DataRecord
    {
		[Obfuscation(Exclude = true, Feature="rename")]
		public int id;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string number;
		[Obfuscation(Exclude = true, Feature="rename")]
		public DateTime time;
		[Obfuscation(Exclude = true, Feature="rename")]
		public int duration;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string calltype;
		[Obfuscation(Exclude = true, Feature="rename")]
		public int contactid;
		[Obfuscation(Exclude = true, Feature="rename")]
		public string contactName;
    }
}
