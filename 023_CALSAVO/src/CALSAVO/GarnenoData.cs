using System;
using System.Text;

namespace CalsaVo
{
    /// <summary>
    /// Byte helpers for the device data: numbers are big-endian (high byte first). The w* writers
    /// take the buffer by ref and grow it when the value reaches past its end.
    /// Strings: convert = true reads and writes them in code page 1252, false takes each byte as
    /// one character unchanged; trailing NUL bytes are cut off when reading.
    /// </summary>
    public static class GarnenoData
    {
        private static Encoding GetEncoding(bool convert)
        {
            return convert ? Encoding.GetEncoding(1252) : Encoding.GetEncoding(28591);
        }

        public static Byte[] getBytes(Byte[] buf, int offset, int count, bool swap)
        {
            Byte[] b = new Byte[count];
            Array.Copy(buf, offset, b, 0, count);
            if (swap) Array.Reverse(b);
            return b;
        }

        public static void wBytes(ref Byte[] buf, Byte[] b, int offset, bool swap)
        {
            if (buf.Length < offset + b.Length) Array.Resize(ref buf, offset + b.Length);
            Array.Copy(b, 0, buf, offset, b.Length);
            if (swap) Array.Reverse(buf, offset, b.Length);
        }

        public static Byte rByte(Byte[] buf, int offset) { return buf[offset]; }
        public static void wByte(ref Byte[] buf, Byte w, int offset) { wBytes(ref buf, new Byte[] { w }, offset, false); }

        public static ushort rUInt16(Byte[] buf, int offset) { return BitConverter.ToUInt16(getBytes(buf, offset, 2, BitConverter.IsLittleEndian), 0); }
        public static void wUInt16(ref Byte[] buf, ushort w, int offset) { wBytes(ref buf, BitConverter.GetBytes(w), offset, BitConverter.IsLittleEndian); }

        public static uint rUInt32(Byte[] buf, int offset) { return BitConverter.ToUInt32(getBytes(buf, offset, 4, BitConverter.IsLittleEndian), 0); }
        public static void wUInt32(ref Byte[] buf, uint w, int offset) { wBytes(ref buf, BitConverter.GetBytes(w), offset, BitConverter.IsLittleEndian); }

        public static float rSingle(Byte[] buf, int offset) { return BitConverter.ToSingle(getBytes(buf, offset, 4, BitConverter.IsLittleEndian), 0); }
        public static void wSingle(ref Byte[] buf, float w, int offset) { wBytes(ref buf, BitConverter.GetBytes(w), offset, BitConverter.IsLittleEndian); }

        public static double rDouble(Byte[] buf, int offset) { return BitConverter.ToDouble(getBytes(buf, offset, 8, BitConverter.IsLittleEndian), 0); }
        public static void wDouble(ref Byte[] buf, double w, int offset) { wBytes(ref buf, BitConverter.GetBytes(w), offset, BitConverter.IsLittleEndian); }

        public static string rString(Byte[] buf, int offset, int count, bool convert)
        {
            return GetEncoding(convert).GetString(buf, offset, count).TrimEnd('\0');
        }

        /// <summary>
        /// Writes exactly Anzahl bytes: the text is cut off or filled up with NUL bytes.
        /// </summary>
        public static void wString(ref Byte[] buf, string s, int offset, int Anzahl, bool convert)
        {
            Byte[] b = GetEncoding(convert).GetBytes(s);
            Array.Resize(ref b, Anzahl);
            wBytes(ref buf, b, offset, false);
        }
    }
}
