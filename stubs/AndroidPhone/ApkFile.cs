// A package file for the apps the stand-in phone's data lists: a zip holding a binary AndroidManifest.xml
// (the chunks the program's ApkDecoder reads: the string pool and the manifest element with package,
// versionCode and versionName), so that an app copied from the phone can be installed on another.
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace AndroidPhone
{
    static class ApkFile
    {
        public static void Write(string file, string package, string versionName, int versionCode)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(file)))
            {
                byte[] manifest = Manifest(package, versionName, versionCode);
                zip.PutNextEntry(new ZipEntry("AndroidManifest.xml") { Size = manifest.Length });
                zip.Write(manifest, 0, manifest.Length);
                zip.CloseEntry();
            }
        }

        static byte[] Manifest(string package, string versionName, int versionCode)
        {
            string[] strings = { "manifest", "package", "versionCode", "versionName", package, versionName ?? "" };
            MemoryStream pool = new MemoryStream();
            BinaryWriter p = new BinaryWriter(pool);
            int[] offsets = new int[strings.Length];
            for (int i = 0; i < strings.Length; i++)
            {
                offsets[i] = (int)pool.Length;
                p.Write((ushort)strings[i].Length);
                p.Write(Encoding.Unicode.GetBytes(strings[i]));
                p.Write((ushort)0);
            }
            while (pool.Length % 4 != 0)
                p.Write((byte)0);
            int poolSize = 28 + 4 * strings.Length + (int)pool.Length, elementSize = 36 + 3 * 20;
            MemoryStream xml = new MemoryStream();
            BinaryWriter w = new BinaryWriter(xml);
            // file header; string pool: count, no styles, UTF-16, where the strings start
            w.Write((ushort)3); w.Write((ushort)8); w.Write(8 + poolSize + elementSize);
            w.Write((ushort)1); w.Write((ushort)28); w.Write(poolSize); w.Write(strings.Length); w.Write(0); w.Write(0); w.Write(28 + 4 * strings.Length); w.Write(0);
            foreach (int offset in offsets)
                w.Write(offset);
            w.Write(pool.ToArray());
            // start of the manifest element: line, no comment, no namespace, its name, three attributes of 20 bytes
            w.Write((ushort)0x0102); w.Write((ushort)16); w.Write(elementSize); w.Write(1); w.Write(-1);
            w.Write(-1); w.Write(0); w.Write((ushort)20); w.Write((ushort)20); w.Write((ushort)3); w.Write(0); w.Write((ushort)0);
            Attribute(w, 1, 4, 0x03, 4);
            Attribute(w, 2, -1, 0x10, versionCode);
            Attribute(w, 3, 5, 0x03, 5);
            return xml.ToArray();
        }

        static void Attribute(BinaryWriter w, int name, int raw, byte type, int data)
        {
            w.Write(-1); w.Write(name); w.Write(raw); w.Write((ushort)8); w.Write((byte)0); w.Write(type); w.Write(data);
        }
    }
}
