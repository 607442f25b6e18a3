using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Ixrodor.Exchange.Core
{
    public static class GZipHelper
    {
        /// <summary>
        /// Null text throws from Encoding.UTF8.GetBytes.
        /// </summary>
        public static byte[] Compress(string text)
        {
            return Compress(Encoding.UTF8.GetBytes(text));
        }

        public static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // Disposing the gzip stream writes its footer into output, so ToArray must come
                // after this using ends.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                    gzip.Write(data, 0, data.Length);

                return output.ToArray();
            }
        }

        public static string CompressToString(string text)
        {
            return Convert.ToBase64String(Compress(text));
        }

        public static string DecompressToString(byte[] data)
        {
            // Reads the bytes as UTF-8, the encoding Compress writes.
            using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var reader = new StreamReader(input, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        public static string DecompressToString(string base64)
        {
            return DecompressToString(Convert.FromBase64String(base64));
        }
    }
}
