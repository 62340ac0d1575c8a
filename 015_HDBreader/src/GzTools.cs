using System;
using System.IO;
using System.IO.Compression;

namespace GZTOOLS
{
    /// <summary>
    /// Loads and unpacks the gz-compressed archive files. Failures are returned as Exception
    /// values instead of thrown; null means success.
    /// </summary>
    public static class GzTools
    {
        public static Exception LoadFileToByteArray(string Filename, out byte[] Data)
        {
            try
            {
                Data = File.ReadAllBytes(Filename);
                return null;
            }
            catch (Exception ex)
            {
                Data = null;
                return ex;
            }
        }

        /// <summary>
        /// Content is replaced by an array of exactly the unpacked length, whatever size it had.
        /// </summary>
        public static Exception DecompressByteArray(ref byte[] GzData, ref byte[] Content)
        {
            try
            {
                using (MemoryStream src = new MemoryStream(GzData))
                using (GZipStream gz = new GZipStream(src, CompressionMode.Decompress))
                using (MemoryStream dst = new MemoryStream())
                {
                    gz.CopyTo(dst);
                    Content = dst.ToArray();
                }
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
    }
}
