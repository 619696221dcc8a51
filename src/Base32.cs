using System;
using System.Text;

namespace Kassa
{
    /// <summary>
    /// Base32 after RFC 4648 (alphabet A-Z, 2-7). ToString pads with '=' to a multiple of 8
    /// characters; ToBytes ignores padding, blanks and case.
    /// </summary>
    public static class Base32
    {
        const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        /// <summary>
        /// Every 5 bits give one character; e.g. 16 bytes give 26 characters plus "======".
        /// </summary>
        public static string ToString(byte[] data)
        {
            StringBuilder sb = new StringBuilder((data.Length + 4) / 5 * 8);
            int buffer = 0, bits = 0;
            foreach (byte b in data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    sb.Append(Alphabet[(buffer >> (bits - 5)) & 31]);
                    bits -= 5;
                }
            }
            if (bits > 0)
                sb.Append(Alphabet[(buffer << (5 - bits)) & 31]);
            while (sb.Length % 8 != 0)
                sb.Append('=');
            return sb.ToString();
        }

        /// <summary>
        /// Leftover bits that do not fill a whole byte are dropped. A character outside the
        /// alphabet throws a FormatException.
        /// </summary>
        public static byte[] ToBytes(string s)
        {
            s = s.Trim().TrimEnd('=').Replace(" ", "").ToUpperInvariant();
            byte[] ret = new byte[s.Length * 5 / 8];
            int buffer = 0, bits = 0, n = 0;
            foreach (char c in s)
            {
                int v = Alphabet.IndexOf(c);
                if (v < 0)
                    throw new FormatException("Base32: ungültiges Zeichen '" + c + "'");
                buffer = (buffer << 5) | v;
                bits += 5;
                if (bits >= 8)
                {
                    ret[n++] = (byte)(buffer >> (bits - 8));
                    bits -= 8;
                }
            }
            return ret;
        }
    }
}
