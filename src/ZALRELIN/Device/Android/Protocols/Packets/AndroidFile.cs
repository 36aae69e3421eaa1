/*
 * Declares the request and reply payloads for file work. Each query class fixes an action and a
 * query name, either through FileQuery and the file name or through FileStreamQuery and
 * filestream, and adds only the fields that request needs; each response class mirrors the fields
 * read back. FileOperator builds most of these objects and passes them to Session.SendIQPacket as
 * get or set packets. Under XmlSerializer rules, fields marked DefaultValue are omitted when they
 * equal that value, so passing 0 for a port or length sends no such element.
 */
using System.ComponentModel;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Sets the updateid action with the uid and path of the directory to change;
    /// FileOperator.UpdateDirectoryUserID sends it as a set packet.
    /// </summary>
    public class UpdateUIdQurey : IQQuery
    {
        public const string NameSpaceFile = "file";
        public FileAction action;
        public int uid;
        public string path;
        public UpdateUIdQurey(int uid,string path) : base("file")
        {
            ns = NameSpaceFile;
            action = FileAction.updateid;
            this.path = path;
            this.uid = uid;
        }
    }
    /// <summary>
    /// Description of FileQuery.
    /// </summary>
    public class FileQuery : IQQuery
    {
        public const string NameSpaceFile = "file";
        public FileAction action;
        public string path;
        /// <summary>
        /// A haschild of 0 and an option of none are left out of the XML; the two-argument
        /// constructor leaves haschild at 0.
        /// </summary>
        [DefaultValue(0)]
        public int haschild;
        [DefaultValue(FileSearchOption.none)]
        public FileSearchOption option;

        public FileQuery(FileAction action, string path) : base("file")
        {
            ns = NameSpaceFile;
            this.action = action;
            this.path = path;
        }
        /// <summary>
        /// Paged directory read used by FileOperator.GetFiles: hasChild is stored as 1 or 0, so
        /// true becomes haschild 1 and false is dropped from the XML.
        /// </summary>
        public FileQuery(FileAction action, int pageSize,string path, bool hasChild,FileSearchOption option) : base("file",pageSize)
        {
            this.action = action;
            this.path = path;
            this.haschild = hasChild?1:0;
            this.option = option;
        }
    }
    public class FileSearchQuery : IQQuery
    {
        public const string NameSpaceFile = "file";
        public FileAction action;
        public string path;
        public string searchvalue;
        public FileSearchQuery(FileAction action, string path, string key) : base("file")
        {
            ns = NameSpaceFile;
            this.action = action;
            this.path = path;
            this.searchvalue = key;
        }
        /// <summary>
        /// Paged search used by FileOperator.RequestSearch; searchvalue carries the key text as
        /// given.
        /// </summary>
        public FileSearchQuery(FileAction action, int pageSize, string path, string key) : base("file",pageSize)
        {
            this.action = action;
            this.path = path;
            this.searchvalue = key;
        }
    }
    /// <summary>
    /// Description of SendFileQuery.
    /// </summary>
    public class SendFileQuery : FileQuery
    {
        /// <summary>
        /// length and port travel with the write action and path set by the base.
        /// </summary>
        public long length;
        public int port;

        public SendFileQuery(string path, long length, int port)
            : base(FileAction.write, path)
        {
            this.length = length;
            this.port = port;
        }
    }
    public class CancelSendQuery : FileQuery
    {
        /// <summary>
        /// Both cancel queries share the terminate action; operation write or read tells which
        /// direction to stop. FileOperator.CancelSendFile passes a length of 0.
        /// </summary>
        public TransferWay operation;
        public long length;
        public CancelSendQuery(string path,long length)
            : base(FileAction.terminate, path)
        {
            operation = TransferWay.write;
            this.length = length;
        }
    }
    public class CancelReceiveQuery : FileQuery
    {
        public TransferWay operation;
        public CancelReceiveQuery(string path)
            : base(FileAction.terminate, path)
        {
            operation = TransferWay.read;
        }
    }
    /// <summary>
    /// Description of RenameFileQuery.
    /// </summary>
    public class RenameFileQuery : FileQuery
    {
        public string newname;

        public RenameFileQuery(string path, string newname)
            : base(FileAction.rename, path)
        {
            this.newname = newname;
        }
    }
    public class CopyFileQuery : IQQuery
    {
        public const string NameSpaceFile = "file";
        public FileAction action;
        [System.Xml.Serialization.XmlElement("file")]
        public FileNode file;
        /// <summary>
        /// Takes the action from the caller and puts both paths in one file element as srcpath and
        /// destpath; FileNode is a struct held in a field, so its members are assigned in place.
        /// </summary>
        public CopyFileQuery(FileAction action,string srcPath ,string destPath)
        {
            ns = NameSpaceFile;
            this.action = action;
            this.file.srcpath = srcPath;
            this.file.destpath = destPath;

        }
        public struct FileNode
        {
            public string srcpath;
            public string destpath;
        }
    }

    /// <summary>
    /// Description of QueryFileMd5Query.
    /// </summary>
    public class QueryFileMd5Query : FileQuery
    {
        /// <summary>
        /// Adds no fields; the md5 action and path are all it sends, and FileMd5Response carries
        /// the result in MD5.
        /// </summary>
        public QueryFileMd5Query(string path)
            : base(FileAction.md5, path)
        {

        }
    }
    /// <summary>
    /// Description of CreateFileQuery.
    /// </summary>
    public class CreateFileQuery : FileQuery
    {
        public bool isdir;
        public CreateFileQuery(string path, bool isdir)
            : base(FileAction.create, path)
        {
            this.isdir = isdir;
        }
        /// <summary>
        /// Lets the caller pick the action while keeping the isdir flag; the two-argument form
        /// fixes create.
        /// </summary>
        public CreateFileQuery(FileAction action,string path, bool isdir)
            : base(action, path)
        {
            this.isdir = isdir;
        }
    }
    /// <summary>
    /// Description of ReceiveFileQuery.
    /// </summary>
    public class ReceiveFileQuery : FileQuery
    {
        public int port;
        public ReceiveFileQuery(string path, int port)
            : base(FileAction.read, path)
        {
            this.port = port;
        }
    }
    /// <summary>
    /// Description of BindPortQuery.
    /// </summary>
    public class BindPortQuery : IQQuery
    {
        public FileAction action;
        public int port;

        /// <summary>
        /// newStreamMode picks the filestream namespace instead of file; this form always uses the
        /// bind action, while the next one takes bindmms or unbind from FileOperator.
        /// </summary>
        public BindPortQuery(int port, bool newStreamMode)
            : base()
        {
            if (newStreamMode)
            {
                ns = "filestream";
            }
            else
            {
                ns = "file" ;
            }
            action = FileAction.bind;
            this.port = port;
        }
        public BindPortQuery(int port,FileAction action, bool newStreamMode)
            : base()
        {
            if (newStreamMode)
            {
                ns = "filestream";
            }
            else
            {
                ns = "file";
            }
            this.action = action;
            this.port = port;
        }
    }
    /// <summary>
    /// Description of BindPortResponse.
    /// </summary>
    public class BindPortResponse : IQResponse
    {
        public int port;
    }

    public class MediaThumbnailQuery : FileStreamQuery
    {
        public int mediaid;
        public ThumbnailType mediatype;
        public int width;
        public int height;
        /// <summary>
        /// The base sets the read action from FileStreamMode.read, so action is overwritten with
        /// thumbnail afterwards; this assignment must stay after the base call.
        /// </summary>
        public MediaThumbnailQuery(int mediaId,string path, int port, ThumbnailType  mediaType, int width, int height)
            : base(path, FileStreamMode.read, port, 0)
        {
            action = FileAction.thumbnail;
            mediaid = mediaId;
            this.mediatype = mediaType;
            this.width = width;
            this.height = height;
        }
        /// <summary>
        /// Same as above without a port: port 0 matches its DefaultValue and is omitted from the
        /// XML.
        /// </summary>
        public MediaThumbnailQuery(int mediaId,string path, ThumbnailType mediaType, int width, int height)
            : base(path, FileStreamMode.read, 0, 0)
        {
            action = FileAction.thumbnail;
            mediaid = mediaId;
            this.mediatype = mediaType;
            this.width = width;
            this.height = height;
        }
    }
    /// <summary>
    /// Description of FilePropResponse.
    /// </summary>
    public class FilePropResponse : IQResponse
    {
        /// <summary>
        /// A single file element with the properties of one path, as asked for by GetFileInfo with
        /// the prop action.
        /// </summary>
        [System.Xml.Serialization.XmlElement("file")]
        public FilePropNode item;
        public class FilePropNode
        {
            public string name;
            public string path;
            public bool canread;
            public bool canwrite;
            public long length;
            public long addtime;
            public long lastmodified;
            public bool isexists;
            public bool isdir;
            public string shortcutpath;

        }
    }
    /// <summary>
    /// Reply to ReceiveFileQuery, carrying length and port.
    /// </summary>
    public class ReceiveFileResponse : IQResponse
    {
        public long length;
        public int port;
    }
    public class FileMd5Response : IQResponse
    {
        public string MD5;
    }
   public class CancelReveiveFileResponse : IQResponse
    {
       public long length;
    }
   public class CancelSendFileResponse : IQResponse
   {
   }
    /// <summary>
    /// Description of FileResponse.
    /// </summary>
    public class FileResponse : IQResponse
    {
        /// <summary>
        /// Repeated file elements with no wrapper element, one per entry of a directory page.
        /// </summary>
        [System.Xml.Serialization.XmlElement("file")]
        public FileNode[] items;
       
        public struct FileNode
        {
            public string name;
            public long length;
            public long addtime;
            public long lastmodified;
            public bool isdir;
            public bool canread;
            public bool canwrite;
            public bool isexists;
            public bool haschild;
            public string shortcutpath;
        }
    }
    public class FileSearchResponse : IQResponse
    {
        [System.Xml.Serialization.XmlElement("file")]
        public SearchFileNode[] items;

        /// <summary>
        /// Search hits carry only path and isdir, unlike the fuller FileNode of a directory
        /// listing.
        /// </summary>
        public struct SearchFileNode
        {
            public bool isdir;
            public string path;
        }
    }
    public class FTPStopQuery : IQQuery
    {
        public FileAction action;
        /// <summary>
        /// Uses the ftp query name with the remove action and no other fields.
        /// </summary>
        public FTPStopQuery() : base("ftp")
        {
            action = FileAction.remove;
        }
    }
    /// <summary>
    /// Description of FileStreamQuery.
    /// </summary>
    public class FileStreamQuery : IQQuery
    {
        internal const string filestreamns = "filestream";

        public FileStreamMode fileMode;
        public FileAction action;
        /// <summary>
        /// port and length of 0 are left out of the XML, so constructors that pass 0 send neither.
        /// </summary>
        [DefaultValue(0)]
        public int port;
        public string path;
        [DefaultValue(0)]
        public long length;

        public FileStreamQuery( string path, FileStreamMode fileMode, int port, long length)
            : base(filestreamns)
        {
            // Maps mode to action: read, create and write map to the same-named actions; any other
            // mode leaves action at its default value.
            switch (fileMode)
            {
                case FileStreamMode.read:
                    action = FileAction.read;
                    break;
                case FileStreamMode.create:
                    action = FileAction.create;
                    break;
                case FileStreamMode.write:
                    action = FileAction.write;
                    break ;
            }
            this.fileMode = fileMode;
            this.path = path;
            this.port = port;
            this.length = length;
        }
        /// <summary>
        /// Same mapping without a port, which stays 0 and is therefore omitted.
        /// </summary>
        public FileStreamQuery( string path, FileStreamMode fileMode, long length)
            : base(filestreamns)
        {
            switch (fileMode)
            {
                case FileStreamMode.read:
                    action = FileAction.read;
                    break;
                case FileStreamMode.create:
                    action = FileAction.create;
                    break;
                case FileStreamMode.write:
                    action = FileAction.write;
                    break ;
            }
            this.path = path;
            this.length = length;
            this.fileMode = fileMode;
        }

        /// <summary>
        /// Only mode and action are set; path stays null and port and length stay 0, so none of
        /// them are written.
        /// </summary>
        public FileStreamQuery(FileStreamMode  fileMode)
            : base(filestreamns)
        {
            switch (fileMode)
            {
                case FileStreamMode.read:
                    action = FileAction.read;
                    break;
                case FileStreamMode.create:
                    action = FileAction.create;
                    break;
                case FileStreamMode.write:
                    action = FileAction.write;
                    break ;
            }
            this.fileMode = fileMode;
        }

        /// <summary>
        /// Takes the action directly and leaves fileMode unset at its default, for actions outside
        /// the read, create and write mapping.
        /// </summary>
        public FileStreamQuery( string path, FileAction fileAction, int port, long length)
            : base( filestreamns)
        {
            action = fileAction;
            this.path = path;
            this.port = port;
            this.length = length;
        }
    }
    public class MMSFileStreamQuery : FileStreamQuery
    {
        public int mediaid;
        /// <summary>
        /// Passes a null path and port 0 to the base, so the XML has no path or port and mediaid is
        /// added instead.
        /// </summary>
        public MMSFileStreamQuery(int mediaId,FileAction fileAction)
            : base(null, fileAction, 0, 0)
        {
            mediaid = mediaId;
        }
        /// <summary>
        /// Same, with a length that is written only when nonzero.
        /// </summary>
        public MMSFileStreamQuery(FileAction fileAction, long length, int mediaId) : base(null, fileAction, 0, length)
        {
            mediaid = mediaId;
        }

    }
}
