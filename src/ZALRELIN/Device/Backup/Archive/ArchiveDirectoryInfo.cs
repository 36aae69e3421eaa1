/*
 * Presents a directory inside a zip archive, built from the entries of an ArchiveInfo. A directory
 * is identified by archivePath, its entry-name prefix ending in "/", and by depth, the number of
 * '/' characters in that prefix. The archive root uses an empty prefix and depth 0. Listing
 * methods scan every entry on each call, keep directories or files whose depth fits, and match the
 * prefix ignoring case. Exists looks for a directory entry, while Create and Delete hand the
 * change to the archive. GetFileInfo and GetDirectoryInfo build paths by appending to archivePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZALRELIN.Device.Backup.Archive
{
    public class ArchiveDirectoryInfo : IArchiveFileSystemInfo
    {
        #region Member
        /// <summary>
        /// For the root this is set by ArchiveInfo to itself. The other constructors receive it.
        /// </summary>
        protected ArchiveInfo archive;
        /// <summary>
        /// An empty string for the root. Otherwise it is the entry name with its trailing "/", such
        /// as "Apps/".
        /// </summary>
        protected string archivePath;
        /// <summary>
        /// Equals the count of '/' in archivePath: 0 for the root, 1 for "Apps/", 2 for
        /// "Apps/Sub/".
        /// </summary>
        private int depth;
        #endregion

        #region Ctor
        /// <summary>
        /// Root constructor, used by ArchiveInfo. Name, extension and creation time come from the
        /// archive file on disk.
        /// </summary>
        internal ArchiveDirectoryInfo(string archivePath)
        {
            this.FullName = archivePath;
            this.Name = System.IO.Path.GetFileName(archivePath);
            this.Extension = System.IO.Path.GetExtension(archivePath);
            this.CreationTime = System.IO.File.GetCreationTime(archivePath);

            this.depth = 0;
            this.archivePath = String.Empty;
        }

        /// <summary>
        /// A null entry leaves the names, path and depth at their defaults.
        /// </summary>
        internal ArchiveDirectoryInfo(ArchiveInfo archive, ZipEntry entry)
        {
            this.archive = archive;
            if (entry != null)
            {
                // FullName drops the trailing "/" while archivePath keeps it. For example,
                // "Apps/Sub/" gives FullName "Apps/Sub" and depth 2.
                this.FullName = entry.Name.TrimEnd('/');
                this.Name = System.IO.Path.GetFileName(FullName);
                this.Extension = System.IO.Path.GetExtension(FullName);
                this.CreationTime = entry.DateTime;

                this.archivePath = entry.Name;
                this.depth = GetDepth(entry.Name);
            }
        }

        /// <summary>
        /// The path is expected to end in "/", as GetDirectoryInfo and Parent supply it.
        /// CreationTime is left at its default here.
        /// </summary>
        internal ArchiveDirectoryInfo(ArchiveInfo archive, string path)
        {
            this.archive = archive;
            if (path != null)
            {
                this.FullName = path.TrimEnd('/');
                this.Name = System.IO.Path.GetFileName(FullName);
                this.Extension = System.IO.Path.GetExtension(FullName);

                this.archivePath = path;
                this.depth = GetDepth(path);
            }
        }
        #endregion

        /// <summary>
        /// Counts every '/', including a trailing one. For example, "Apps/Foo.apk" gives 1 and
        /// "Apps/Sub/" gives 2.
        /// </summary>
        private int GetDepth(string path)
        {
            int count = 0;
            foreach (char c in path)
            {
                if (c == '/')
                {
                    count++;
                }
            }
            return count;
        }

        #region Member Function
        /// <summary>Returns an array of directory information
        /// instances for directories contained within the current directory.
        /// </summary>
        public ArchiveDirectoryInfo[] GetDirectories(SearchOption searchOption)
        {
            // Directory entry names end in "/", so one is subtracted to compare with this
            // directory's depth. For example, in "Apps/" (depth 1), the entry "Apps/Sub/" has 2 -
            // 1 = 1, so it is listed as a direct child. "Apps/" itself gives 0 and is skipped.
            // With AllDirectories, any depth of at least 1 under the prefix is listed.
            List<ArchiveDirectoryInfo> dirs = new List<ArchiveDirectoryInfo>();
            foreach (ZipEntry entry in archive.GetEntries())
            {
                if (!entry.IsFile)
                {
                    int entryDepth = GetDepth(entry.Name) - 1; //根目录下的文件夹Depth应该为0
                    if (searchOption == SearchOption.TopDirectoryOnly)
                    {
                        if (entryDepth == depth)
                        {
                            if (entry.Name.StartsWith(archivePath, StringComparison.CurrentCultureIgnoreCase))
                            {
                                dirs.Add(new ArchiveDirectoryInfo(archive, entry));
                            }
                        }
                    }
                    else
                    {
                        if (entryDepth >= depth)
                        {
                            if (entry.Name.StartsWith(archivePath, StringComparison.CurrentCultureIgnoreCase))
                            {
                                dirs.Add(new ArchiveDirectoryInfo(archive, entry));
                            }
                        }
                    }
                }
            }

            return dirs.ToArray();
        }

        /// <summary>Returns an array of file instances for files contained
        /// within the current directory.
        /// </summary>
        public ArchiveFileInfo[] GetFiles(SearchOption searchOption)
        {
            // File names have no trailing "/", so their raw depth is used. For example, in "Apps/"
            // (depth 1), "Apps/Foo.apk" has depth 1 and is listed, while "Apps/Sub/x.txt" has
            // depth 2 and is listed only with AllDirectories. At the root, "a.txt" has depth 0.
            List<ArchiveFileInfo> files = new List<ArchiveFileInfo>();
            foreach (ZipEntry entry in archive.GetEntries())
            {
                if (entry.IsFile)
                {
                    int entryDepth = GetDepth(entry.Name);
                    if (searchOption == SearchOption.TopDirectoryOnly)
                    {
                        if (entryDepth == depth)
                        {
                            if (entry.Name.StartsWith(archivePath, StringComparison.CurrentCultureIgnoreCase))
                            {
                                files.Add(new ArchiveFileInfo(archive, entry));
                            }
                        }
                    }
                    else
                    {
                        if (entryDepth >= depth)
                        {
                            if (entry.Name.StartsWith(archivePath, StringComparison.CurrentCultureIgnoreCase))
                            {
                                files.Add(new ArchiveFileInfo(archive, entry));
                            }
                        }
                    }
                }
            }

            return files.ToArray();
        }

        /// <summary>Retrieves a file system entry representing the file at
        /// the specified path relative to the current directory.
        /// </summary>
        public ArchiveFileInfo GetFileInfo(string fileName)
        {
            // Only builds the object, so the file need not exist. From the root, "Apps/Foo.apk"
            // stays as it is.
            ArchiveFileInfo archiveFile = new ArchiveFileInfo(archive, archivePath + fileName);
            return archiveFile;
        }
        /// <summary>Retrieves a file system entry representing the directory
        /// at the specified path relative to the current directory.
        /// </summary>
        public ArchiveDirectoryInfo GetDirectoryInfo(string directoryName)
        {
            // Appends "/" so the new object gets a proper prefix and depth. For example, "Apps"
            // from the root becomes "Apps/".
            ArchiveDirectoryInfo archiveDirectory = new ArchiveDirectoryInfo(archive, archivePath + directoryName + "/");
            return archiveDirectory;
        }

        public virtual void Delete()
        {
            // Passes this directory's own entry name, with its trailing "/", to the archive.
            archive.Delete(archivePath);
        }

        public virtual void Create()
        {
            // Throws MobileIOException when a directory entry with this name is already present.
            // Otherwise it adds one under FullName.
            if (Exists)
            {
                throw new MobileIOException(string.Format("Directory name {0} already exists", FullName));
            }
            archive.AddDirectory(FullName);
        }
        #endregion

        #region Properties
        public ArchiveDirectoryInfo Parent
        {
            get
            {
                // A trailing "/" is trimmed only from names longer than three characters before
                // the parent is taken. A null result from GetDirectoryName yields a null Parent.
                // Otherwise "/" is appended to form the parent's prefix.
                string path = FullName;
                if (path.Length > 3)
                {
                    if (path.EndsWith("/"))
                    {
                        path = path.Substring(0, path.Length - 1);
                    }
                }
                string parentPath = System.IO.Path.GetDirectoryName(path);
                if (parentPath == null)
                {
                    return null;
                }

                ArchiveDirectoryInfo result = new ArchiveDirectoryInfo(archive, parentPath + "/");
                return result;
            }
        }

        public virtual bool Exists
        {
            get
            {
                // Scans every directory entry for FullName plus "/", ignoring case under the
                // current culture. No match returns false.
                string path = FullName + '/';
                foreach (ZipEntry entry in archive.GetEntries())
                {
                    if (!entry.IsFile)
                    {
                        if (String.Equals(entry.Name, path, StringComparison.CurrentCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        #endregion

        #region IFileSystemInfo Members
        public string Name
        {
            get;
            private set;
        }

        public string FullName
        {
            get;
            private set;
        }

        public string Extension
        {
            get;
            private set;
        }
        public DateTime CreationTime
        {
            get;
            set;
        }

        public int Depth
        {
            get { return depth; }
        }
        #endregion
        #region IArchiveFileSystemInfo Members
        internal string ArchivePath
        {
            get { return archivePath; }
        }
        #endregion
    }
}
