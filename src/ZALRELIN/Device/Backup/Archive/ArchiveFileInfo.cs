using System;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

namespace ZALRELIN.Device.Backup.Archive
{
    public class ArchiveFileInfo : IArchiveFileSystemInfo
    {
        private ArchiveInfo archive;
        private int depth;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveFileInfo"/> class.
        /// </summary>
        /// <param name="archive">The archive.</param>
        /// <param name="entry">The entry.</param>
        internal ArchiveFileInfo(ArchiveInfo archive, ZipEntry entry)
		{
            this.archive = archive;
			this.FullName = entry.Name;
			this.Name = Path.GetFileName(entry.Name);
            this.Extension = Path.GetExtension(entry.Name);
            this.CreationTime = entry.DateTime;
            this.Length = entry.Size;
            this.depth = GetDepth(this.FullName);
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveFileInfo"/> class.
        /// </summary>
        /// <param name="archive">The archive.</param>
        /// <param name="fileName">Name of the file.</param>
        internal ArchiveFileInfo(ArchiveInfo archive, string fileName)
        {
            this.archive = archive;
            this.FullName = fileName;
            this.Name = Path.GetFileName(fileName);
            this.Extension = Path.GetExtension(fileName);
            this.CreationTime = DateTime.Now;
            this.depth = GetDepth(this.FullName);
            ZipEntry entry = archive.GetEntry(fileName);
            if (entry != null)
            {
                Length = entry.Size;
            }
            else
            {
                Length = -1;
            }
        }

        private int GetDepth(string path)
        {
            int depth = 0;
            foreach (char c in path)
            {
                if (c == '/')
                {
                    depth++;
                }
            }
            return depth;
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public void Delete()
        {
            archive.Delete(this.FullName);
        }

        /// <summary>
        /// Opens the read.
        /// </summary>
        /// <returns></returns>
        public Stream OpenRead()
        {
            return archive.OpenRead(this.FullName);
        }

        /// <summary>
        /// Creates this instance.
        /// </summary>
        /// <returns></returns>
        public Stream Create()
        {
            if (this.Exists)
            {
                throw new MobileIOException(string.Format("File name {0} already exists", FullName));
            }
            return this.archive.Create(this.FullName);
        }

        /// <summary>
        /// Creates the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public void Create(Stream stream)
        {
            if (this.Exists)
            {
                throw new MobileIOException(string.Format("File name {0} already exists", FullName));
            }
            this.archive.Create(stream, this.FullName);
        }

        /// <summary>
        /// Gets the name of the directory.
        /// </summary>
        public string DirectoryName
        {
            get
            {
                string directory = Path.GetDirectoryName(FullName);
                return directory;
            }
        }

        /// <summary>
        /// Gets the directory.
        /// </summary>
        /// <value>The directory.</value>
        public ArchiveDirectoryInfo Directory
        {
            get 
            {
                string directoryName = this.DirectoryName;
                if (directoryName == null)
                {
                    return null;
                }
                return new ArchiveDirectoryInfo(archive, directoryName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance exists.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance exists; otherwise, <c>false</c>.
        /// </value>
        public virtual bool Exists
        {
            get 
            {
                string fileName = this.FullName;
                foreach (ZipEntry entry in this.archive.GetEntries())
                {
                    if (entry.IsFile)
                    {
                        if (string.Equals(entry.Name, fileName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the full name.
        /// </summary>
        /// <value>The full name.</value>
        public string FullName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the extension.
        /// </summary>
        /// <value>The extension.</value>
        public string Extension
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the creation time.
        /// </summary>
        /// <value>The creation time.</value>
        public DateTime CreationTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
        public long Length
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the depth.
        /// </summary>
        /// <value>The depth.</value>
        public int Depth
        {
            get { return this.depth; }
        }
    }
}
