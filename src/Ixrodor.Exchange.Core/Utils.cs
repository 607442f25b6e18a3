/*
 * Small helpers: random strings from a character set, an enum's declared values as a list, a hex
 * id built from a GUID and the clock, and a file delete that ignores failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixrodor.Exchange.Core
{
    public static class Utils
    {
        #region Methods

        static Random random = new Random();

        /// <summary>
        /// Draws each character from one shared Random instance. A null or empty set falls back to
        /// letters and digits, a length of 0 gives an empty string, and a negative length makes
        /// Enumerable.Repeat throw.
        /// </summary>
        public static string RandomString(int length, string chars = default)
        {
            if (chars.IsNullOrEmpty())
                chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

            return new string(Enumerable.Repeat(chars, length)
                .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        public static List<T> GetEnumValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }

        /// <summary>
        /// Multiplies (byte + 1) over the 16 GUID bytes and subtracts the current tick count. In
        /// the default unchecked context the product wraps on overflow. A negative result prints as
        /// 16 hex digits of two's complement.
        /// </summary>
        public static string NewUniqueId()
        {
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                i *= ((int)b + 1);
            }
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        /// <summary>
        /// Any exception from Delete is discarded, so callers get no sign that the file is still
        /// there.
        /// </summary>
        public static void TryDeleteFile(string filePath)
        {
            if (!File.Exists(filePath)) return;
            try
            {
                File.Delete(filePath);
            }
            catch
            {
            }
        }

        #endregion
    }
}
