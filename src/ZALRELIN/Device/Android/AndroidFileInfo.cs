/*
 * Holds a read-only snapshot of one device file or folder, built from one of two protocol response
 * node types or from a bare path. Each constructor copies the node's name, size, times and flags
 * into private fields, and the properties only return those fields. Read and write permissions are
 * folded into a FileAttribute flag set.
 */
using System;
using ZALRELIN.Device.Android.Protocols.Packets;
using System.IO;

namespace ZALRELIN.Device.Android
{
    class AndroidFileInfo : IDeviceFileInfo
    {
        private string fileName;
        private string filePath;
        private long fileSize;

        private FileAttribute attrs;
        private bool isFolder;
        private bool hasChildFolder;

        private DateTime creationTime;
        private DateTime lastWriteTime;

        private string shorCutPath;

        /// <summary>
        /// Built from a property query node, which carries its own full path. The child-folder flag
        /// is not set here and stays false.
        /// </summary>
        public AndroidFileInfo(FilePropResponse.FilePropNode node)
        {
            fileName = System.IO.Path.GetFileName(node.name);
            filePath = node.path;
            fileSize = node.length;
            creationTime = AndroidUtils.UTCToDateTime(node.addtime);
            lastWriteTime = AndroidUtils.UTCToDateTime(node.lastmodified);

            // Permissions start with no bits and each true flag ORs in its own bit. A readable,
            // writable node yields Read | Write, and a node with neither flag yields no bits.
            if (node.canread)
                attrs |= FileAttribute.Read;

            if (node.canwrite)
                attrs |= FileAttribute.Write;

            isFolder = node.isdir;

            shorCutPath = node.shortcutpath;
        }

        /// <summary>
        /// Built from a directory listing node. With a parent path, the full path is the parent
        /// combined with the node name. With a null parent, the name alone becomes the path.
        /// </summary>
        public AndroidFileInfo(FileResponse.FileNode node, string parentPath)
        {
            fileName = System.IO.Path.GetFileName(node.name);
            if (parentPath != null)
                filePath = AndroidUtils.PathCombile(parentPath, node.name);
            else
                filePath = node.name;

            fileSize = node.length;
            creationTime = AndroidUtils.UTCToDateTime(node.addtime);
            lastWriteTime = AndroidUtils.UTCToDateTime(node.lastmodified);

            if (node.canread)
                attrs |= FileAttribute.Read;

            if (node.canwrite)
                attrs |= FileAttribute.Write;

            isFolder = node.isdir;
            shorCutPath = node.shortcutpath;
            hasChildFolder = node.haschild;
        }

        #region IDeviceFileInfo 成员

        public string Name
        {
            get { return fileName; }
        }

        public string Path
        {
            get { return filePath; }
        }

        public long Length
        {
            get { return fileSize; }
        }

        public FileAttribute FileAttributes
        {
            get { return attrs; }
        }

        public DateTime CreationTime
        {
            get { return creationTime; }
        }

        public DateTime LastWriteTime
        {
            get { return lastWriteTime; }
        }

        #endregion

        public bool IsFolder
        {
            get { return isFolder; }
        }

        public string ShortCutPath
        {
            get { return shorCutPath; }
        }

        public bool HasChildFolder
        {
            get { return hasChildFolder; }
        }

        /// <summary>
        /// Path-only form. Size, times, attributes and flags keep their defaults: 0,
        /// DateTime.MinValue, no bits and false.
        /// </summary>
        public AndroidFileInfo(string filePath)
        {
            this.filePath = filePath;
            this.fileName = System.IO.Path.GetFileName(filePath);
        }
    }
}
