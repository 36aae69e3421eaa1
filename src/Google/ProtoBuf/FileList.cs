/*
 * Defines a protobuf-net message made of required and optional string, integer and nested-message
 * members mapped to fields 1 to 9. A nested message type with fields 1 to 13 is embedded at field
 * 6. Serialization works only through the attributes: the numbers in ProtoMember, not the property
 * names, identify each field on the wire. Both classes keep any fields with numbers they do not
 * declare in an extension object, so data from a wider layout survives a read-and-write round
 * trip. No member does more than store its value.
 */
using System;
using ProtoBuf;
namespace Google.ProtoBuf
{
    [ProtoContract(Name = @"FileList")]
    [Serializable]
    public class FileList : IExtensible
    {
        /// <summary>
        /// Has no initializer, so it stays null until it is assigned or filled by deserialization.
        /// DomainName and FilePath behave the same way.
        /// </summary>
        private string _PostSHA1;
        /// <summary>
        /// IsRequired makes protobuf-net write this field even when it holds a default value. Field
        /// number 1, not the property name, identifies it on the wire, so renumbering breaks
        /// existing data while renaming does not.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"PostSHA1",DataFormat = DataFormat.Default)]
        public string PostSHA1
        {
            get { return this._PostSHA1; }
            set { this._PostSHA1 = value; }
        }
        private string _DomainName;
        [ProtoMember(2, IsRequired = true, Name = @"DomainName",DataFormat = DataFormat.Default)]
        public string DomainName
        {
            get { return this._DomainName; }
            set { this._DomainName = value; }
        }
        private string _FilePath;
        [ProtoMember(3, IsRequired = true, Name = @"FilePath",DataFormat = DataFormat.Default)]
        public string FilePath
        {
            get { return this._FilePath; }
            set { this._FilePath = value; }
        }
        /// <summary>
        /// The empty-string initializer matches the DefaultValue below, so a newly constructed
        /// object and one read from data without field 4 look the same.
        /// </summary>
        private string _fileSHA1Has01 = string.Empty;
        /// <summary>
        /// The field is optional with a default of "". protobuf-net skips writing the value when it
        /// equals "", so after reading, an explicitly empty string cannot be told apart from an
        /// absent field.
        /// </summary>
        [ProtoMember(4, IsRequired = false, Name = @"fileSHA1Has01",DataFormat = DataFormat.Default)]
        [System.ComponentModel.DefaultValue("")]
        public string fileSHA1Has01
        {
            get { return this._fileSHA1Has01; }
            set { this._fileSHA1Has01 = value; }
        }
        private long _fileSize;
        /// <summary>
        /// TwosComplement stores the long as a plain varint. Small non-negative values take one or
        /// two bytes, but any negative value, such as -1, takes ten bytes.
        /// </summary>
        [ProtoMember(5, IsRequired = true, Name = @"fileSize",DataFormat = DataFormat.TwosComplement)]
        public long fileSize
        {
            get { return this._fileSize; }
            set { this._fileSize = value; }
        }
        /// <summary>
        /// Holds the nested message, which is written as a length-prefixed submessage under field
        /// 6. It has no initializer, so it is null until set.
        /// </summary>
        private FileList.mbdbfileProperity _FileProperity;
        [ProtoMember(6, IsRequired = true, Name = @"FileProperity",DataFormat = DataFormat.Default)]
        public FileList.mbdbfileProperity FileProperity
        {
            get { return this._FileProperity; }
            set { this._FileProperity = value; }
        }
        private long _Time;
        /// <summary>
        /// Encoded the same way as fileSize. The code attaches no unit or epoch to the value.
        /// </summary>
        [ProtoMember(7, IsRequired = true, Name = @"Time",DataFormat = DataFormat.TwosComplement)]
        public long Time
        {
            get { return this._Time; }
            set { this._Time = value; }
        }
        private string _unknow1 = string.Empty;
        /// <summary>
        /// Follows the same optional empty-string pattern as field 4.
        /// </summary>
        [ProtoMember(8, IsRequired = false, Name = @"unknow1",DataFormat = DataFormat.Default)]
        [System.ComponentModel.DefaultValue("")]
        public string unknow1
        {
            get { return this._unknow1; }
            set { this._unknow1 = value; }
        }
        private int _IsDirectory = default(int);
        /// <summary>
        /// An optional int with a default of 0. A value of 0 is not written, and a missing field 9
        /// reads back as 0.
        /// </summary>
        [ProtoMember(9, IsRequired = false, Name = @"IsDirectory",DataFormat = DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int IsDirectory
        {
            get { return this._IsDirectory; }
            set { this._IsDirectory = value; }
        }
        /// <summary>
        /// Stores fields whose numbers this class does not declare, so they are written back
        /// unchanged when the object is serialized again. It stays null until first needed.
        /// </summary>
        private IExtension extensionObject;
        /// <summary>
        /// protobuf-net calls this while reading and writing. Extensible creates the store only
        /// when createIfMissing is true; otherwise the result can be null.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        /// <summary>
        /// Nested message type used for field 6 above. Its field numbers form their own space, so
        /// number 1 here is unrelated to PostSHA1.
        /// </summary>
        [ProtoContract(Name = @"mbdbfileProperity")]
        [Serializable]
        public class mbdbfileProperity : IExtensible
        {
            private string _unknoww1 = string.Empty;
            [ProtoMember(1, IsRequired = false, Name = @"unknoww1",DataFormat = DataFormat.Default)]
            [System.ComponentModel.DefaultValue("")]
            public string unknoww1
            {
                get { return this._unknoww1; }
                set { this._unknoww1 = value; }
            }
            private string _unknoww2 = string.Empty;
            [ProtoMember(2, IsRequired = false, Name = @"unknoww2",DataFormat = DataFormat.Default)]
            [System.ComponentModel.DefaultValue("")]
            public string unknoww2
            {
                get { return this._unknoww2; }
                set { this._unknoww2 = value; }
            }
            private string _unknoww3 = string.Empty;
            [ProtoMember(3, IsRequired = false, Name = @"unknoww3",DataFormat = DataFormat.Default)]
            [System.ComponentModel.DefaultValue("")]
            public string unknoww3
            {
                get { return this._unknoww3; }
                set { this._unknoww3 = value; }
            }
            private long _InodeNumber;
            /// <summary>
            /// Required fields 4 to 10 and 12 are always written. The remaining fields are optional
            /// strings that follow the empty-default pattern.
            /// </summary>
            [ProtoMember(4, IsRequired = true, Name = @"InodeNumber",DataFormat = DataFormat.TwosComplement)]
            public long InodeNumber
            {
                get { return this._InodeNumber; }
                set { this._InodeNumber = value; }
            }
            private int _FileType;
            [ProtoMember(5, IsRequired = true, Name = @"FileType",DataFormat = DataFormat.TwosComplement)]
            public int FileType
            {
                get { return this._FileType; }
                set { this._FileType = value; }
            }
            private int _UserID;
            [ProtoMember(6, IsRequired = true, Name = @"UserID",DataFormat = DataFormat.TwosComplement)]
            public int UserID
            {
                get { return this._UserID; }
                set { this._UserID = value; }
            }
            private int _GroupID;
            [ProtoMember(7, IsRequired = true, Name = @"GroupID",DataFormat = DataFormat.TwosComplement)]
            public int GroupID
            {
                get { return this._GroupID; }
                set { this._GroupID = value; }
            }
            private long _LastModifiedTime;
            [ProtoMember(8, IsRequired = true, Name = @"LastModifiedTime",DataFormat = DataFormat.TwosComplement)]
            public long LastModifiedTime
            {
                get { return this._LastModifiedTime; }
                set { this._LastModifiedTime = value; }
            }
            private long _LastAccessTime;
            [ProtoMember(9, IsRequired = true, Name = @"LastAccessTime",DataFormat = DataFormat.TwosComplement)]
            public long LastAccessTime
            {
                get { return this._LastAccessTime; }
                set { this._LastAccessTime = value; }
            }
            private long _CreateTime;
            [ProtoMember(10, IsRequired = true, Name = @"CreateTime",DataFormat = DataFormat.TwosComplement)]
            public long CreateTime
            {
                get { return this._CreateTime; }
                set { this._CreateTime = value; }
            }
            private string _unknoww4 = string.Empty;
            [ProtoMember(11, IsRequired = false, Name = @"unknoww4",DataFormat = DataFormat.Default)]
            [System.ComponentModel.DefaultValue("")]
            public string unknoww4
            {
                get { return this._unknoww4; }
                set { this._unknoww4 = value; }
            }
            private int _ProtectClass;
            [ProtoMember(12, IsRequired = true, Name = @"ProtectClass",DataFormat = DataFormat.TwosComplement)]
            public int ProtectClass
            {
                get { return this._ProtectClass; }
                set { this._ProtectClass = value; }
            }
            private string _unknoww5 = string.Empty;
            [ProtoMember(13, IsRequired = false, Name = @"unknoww5",DataFormat = DataFormat.Default)]
            [System.ComponentModel.DefaultValue("")]
            public string unknoww5
            {
                get { return this._unknoww5; }
                set { this._unknoww5 = value; }
            }
            /// <summary>
            /// A separate extension store for this nested message, working like the one in
            /// FileList.
            /// </summary>
            private IExtension extensionObject;
            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        }
        
    }
}
