/*
 * Provides two static helpers: a decoder for URL-safe base64 text that falls back to
 * Base32.ToBytes, and a routine that XORs data with a keystream made by AES-CBC encrypting zero
 * blocks. The routine decodes its key with the decoder, and its IV is the first 16 bytes of the
 * SHA-256 hash of a UTF-8 string. Because the same XOR is applied, one call both encrypts and
 * decodes.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Kassa
{
    class Crypt
    {

        public static byte[] base64urldecode(string arg, bool bPad = true)
        {
            // https://www.rfc-editor.org/rfc/rfc4648#section-5
            string s = arg;
            s = s.Replace('-', '+'); // 62nd char of encoding
            s = s.Replace('_', '/'); // 63rd char of encoding
            // Input that already ends in '=' is taken as padded. With bPad false the text goes to
            // the decoder unpadded. Example: "YWI" has length 3, so it becomes "YWI=".
            if (bPad && !s.EndsWith("="))
            {
                switch (s.Length % 4) // Pad with trailing '='s
                {
                    case 0: // No pad chars in this case
                        break;
                    case 2: // Two pad chars
                        s += "==";
                        break;
                    case 3: // One pad char
                        s += "=";
                        break;
                    default: // Not allowed
                        break;
                }
            }
            try
            {
                return Convert.FromBase64String(s); // Standard base64 decoder
            }
            catch (Exception)
            {
            }
            // The fallback receives the string after the character swaps and padding, not the
            // original argument.
            return Base32.ToBytes(s);
        }
        public static byte[] crypt_icm(byte[] value, string strIV,string base64Password)
        {
            byte[] bytesIV = Encoding.UTF8.GetBytes(strIV);
            var sha256 = new SHA256Managed();
            // The IV is the first 16 bytes of the hash, the AES block size.
            byte[] IV = sha256.ComputeHash(bytesIV).Take(16).ToArray();

            // Padding
            int ln = value.Length % 16;
            int z = ln > 0 ? 1 : 0;
            // Rounds the length up to whole 16-byte blocks. For 20 bytes this gives 20/16 + 1 = 2
            // blocks of 32 bytes. For an empty input it gives 0 blocks and an empty result.
            ln = value.Length / 16 + z;
            // The buffer is never filled, so it stays all zero. Encrypting it yields only the
            // keystream.
            byte[] to_encrypt = new Byte[ln * 16];

            byte[] cyphertext = new byte[value.Length];
            byte[] key_ = base64urldecode(base64Password);
            // The key must decode to a valid AES key length or the key assignment throws. Padding
            // is off because the buffer is already block-aligned.
            using (RijndaelManaged aes = new RijndaelManaged { Mode = CipherMode.CBC, Key = key_, IV = IV, Padding = PaddingMode.None })
            {
                ICryptoTransform encryptor = aes.CreateEncryptor();
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        cs.Write(to_encrypt, 0, to_encrypt.Length);
                        cs.FlushFinalBlock();

                        ms.Position = 0;
                        byte[] encrypted = new byte[ms.Length];
                        ms.Read(encrypted, 0, encrypted.Length);
                        cs.Close();
                        ms.Close();
                        // Only the first value.Length keystream bytes are used, so the output
                        // length equals the input length.
                        for (int i = 0; i < value.Length; i++)
                            cyphertext[i] = (byte)(encrypted[i] ^ value[i]);
                    }
                }
            }

            return cyphertext;
        }

    }
}
