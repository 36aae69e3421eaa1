namespace Syromex.iTunes
{
    public static partial class Util
    {
        /// <summary>
        /// High byte first, so the signature read as an int turns back into its four characters.
        /// </summary>
        public static byte[] ToBytes(int value)
        {
            byte[] buffer = new byte[4];
            EndianAwareBinaryWriter.WriteInt(buffer, 0, value, Endian.Big);
            return buffer;
        }

        public static int ToInt32(byte[] buffer, int startIndex)
        {
            return EndianAwareBinaryReader.ReadInt32(buffer, startIndex, Endian.Big);
        }
    }
}
