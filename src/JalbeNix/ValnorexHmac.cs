/*
 * Builds a request signature. ComputeHmac writes the method, URL path, timestamp and any
 * Authorization header into a text block, appends the body bytes and the key, and returns the
 * SHA-1 hash of the whole as lowercase hex. The helper classes supply the hex conversion and the
 * Unix time values.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace JalbeNix
{
    public class ValnorexHmac
    {
        public static readonly HashAlgorithm hasher = new SHA1Managed();

        public ValnorexHmac() { }

        public static string ComputeHmac(string url, string method, Dictionary<string, string> headers, byte[] body, long timestamp, string key)
        {
            // signature in plain text format
            StringBuilder signature = new StringBuilder();
            string sigUrl = url.Substring(url.IndexOf('/', 10));

            signature.Append(method).Append(' ').Append(sigUrl).Append('\n');
            signature.Append("X-Hmac-Timestamp: ").Append(timestamp).Append('\n');
            if (headers.ContainsKey("Authorization"))
                signature.Append("Authorization: ").Append(headers["Authorization"]).Append('\n');
            signature.Append('\n');

            byte[] plainSig = Encoding.UTF8.GetBytes(signature.ToString());
            byte[] plainBody = body ?? new byte[0];
            byte[] plainKey = Encoding.UTF8.GetBytes(key);

            byte[] plainData = ConcatArrays(plainSig, plainBody, plainKey);

            return hasher.ComputeHashString(plainData);
        }

        /// <summary>
        /// Sums the lengths first, then copies each array at the running offset. Lengths 3, 0 and 5
        /// give 8 elements, placed at offsets 0, 3 and 3.
        /// </summary>
        private static T[] ConcatArrays<T>(params T[][] arrays)
        {
            int len = 0;
            for (int i = 0; i < arrays.Length; ++i)
                len += arrays[i].Length;

            T[] final = new T[len];
            int pos = 0;
            for (int i = 0; i < arrays.Length; ++i)
            {
                T[] a = arrays[i];
                a.CopyTo(final, pos);
                pos += a.Length;
            }

            return final;
        }
    }

    public static class HashAlgorithmUtils
    {
        public static string ComputeHashString(this HashAlgorithm algorithm, string inputStr)
        {
            byte[] inputBytes = Encoding.UTF8.GetBytes(inputStr);
            byte[] hashedBytes = algorithm.ComputeHash(inputBytes);
            return ToHexString(hashedBytes);
        }

        public static string ComputeHashString(this HashAlgorithm algorithm, byte[] inputBytes)
        {
            byte[] hashedBytes = algorithm.ComputeHash(inputBytes);
            return ToHexString(hashedBytes);
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte, so byte 10 becomes 0a and a 20-byte SHA-1 hash
        /// becomes 40 characters.
        /// </summary>
        public static string ToHexString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                sb.Append(string.Format("{0:x2}", b));
            }

            string hashedString = sb.ToString();
            return hashedString;
        }
    }

    public static class DateTimeUnixEpochUtils
    {
        /// <summary>
        /// This is built without a DateTimeKind, and subtraction ignores Kind, so the results are
        /// Unix time only for UTC arguments.
        /// </summary>
        private static DateTime UnixEpoch = new DateTime(1970, 1, 1);

        public static long ToUnixMillis(this DateTime dateTime)
        {
            // The cast truncates toward zero, so 1.5 seconds after the epoch gives 1500 ms or 1
            // second. Earlier dates give negative values.
            return (long)(dateTime - UnixEpoch).TotalMilliseconds;
        }

        public static long ToUnixSeconds(this DateTime dateTime)
        {
            return (long)(dateTime - UnixEpoch).TotalSeconds;
        }
    }
}
