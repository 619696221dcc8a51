/*
 * Decodes a byte buffer into a list of tagged values (ZVT_elem) and a list of TLV records
 * (TLV_Data). Byte 2 holds the payload length; if it is 0xFF, bytes 3 and 4 hold the length as a
 * little-endian 16-bit value instead. The payload is a run of one-byte tags, each followed by a
 * value that is either fixed-size or prefixed with its own length. The main parse method walks
 * these tags with a cursor, picks the matching static decoder for each one, and advances past the
 * value. Tag 0x06 holds a TLV block, which is handed to parseTLV and TLV_Data.parse.
 */
using System;
using System.Collections.Generic;

namespace Kassa
{
    /// <summary>
    /// Holds the decoded result of one message; both containers are filled by parse and are empty
    /// until it runs.
    /// </summary>
    class ZVT_Data
    {
        /// <summary>
        /// Total frame length in bytes, header included, taken from getDataLen; 0 when the header
        /// is too short to read.
        /// </summary>
        public int dataLen;

        /// <summary>
        /// One entry per recognised tag, in the order the tags appear in the buffer.
        /// </summary>
        public List<ZVT_elem> ZVT_Container;
        /// <summary>
        /// Records from the last 0x06 block; each 0x06 tag replaces this list rather than adding to
        /// it.
        /// </summary>
        public List<TLV_Data>  TLV_Container;

        public ZVT_Data()
        {
            ZVT_Container = new List<ZVT_elem>();
            TLV_Container = new List<TLV_Data>();
        }

        /// <summary>
        /// Parses the whole buffer using its own length header, then stamps every TLV record with
        /// the given character set.
        /// </summary>
        public ZVT_Data(Byte[] buffer, Byte _CharSet)
        {
            ZVT_Container = new List<ZVT_elem>();
            TLV_Container = new List<TLV_Data>();

            int dataLen1;
            dataLen = getDataLen(buffer, out dataLen1);
            parse(buffer);
            // Runs after parse, so it only reaches records already created; the empty-buffer case
            // leaves nothing to stamp.
            TLV_Container.ForEach(t => t.CharSet = _CharSet);
        }

        /// <summary>
        /// Takes the payload length and start offset from the caller instead of the header, yet
        /// dataLen is still read from the buffer's header. No character set is assigned here.
        /// </summary>
        public ZVT_Data(Byte[] buffer, int l, int nOffset)
        {
            ZVT_Container = new List<ZVT_elem>();
            TLV_Container = new List<TLV_Data>();
            int dataLen1;
            dataLen = getDataLen(buffer, out dataLen1);

            parse(buffer, l, nOffset);
        }

        /// <summary>
        /// Returns the header size plus the declared payload length, and puts the payload length
        /// alone in nLen. For example, buffer[2]=0x0A gives nLen 10 and a result of 13. The bytes
        /// FF 2C 01 at positions 2 to 4 give nLen 300 and a result of 305. It returns 0 when the
        /// buffer is null or too short for the header it announces.
        /// </summary>
        public static int getDataLen(Byte[] buffer, out int nLen)
        {
            nLen = 0;
            if (buffer == null) return 0;
            if (buffer.Length < 3) return 0;

            int nOffset = 3;

            nLen = buffer[2];
            if (buffer[2] == 0xFF)
            {
                if (buffer.Length < 5) return 0;
                // Low byte first: 0x2C + (0x01 << 8) = 300.
                nLen = buffer[3] + (buffer[4] << 8);
                nOffset = nOffset + 2;
            }

            return nLen + nOffset;
        }

        /// <summary>
        /// Returns the first element with this tag, or null if there is none; later duplicates are
        /// not reachable through this method.
        /// </summary>
        public ZVT_elem getZVT(byte tag)
        {
            return ZVT_Container.Find(z => z.typ == tag);
        }

        /// <summary>
        /// Turns a status bit field into one line per set flag, joined with newlines. For example,
        /// 0x03 yields two lines, and any of the top three bits together adds a single "RFU" line.
        /// </summary>
        public static String strRegistrationStatus(Byte status)
        {
            String ss = "";

            if (status == 0) return "OK";
            if ((status & 0x01) != 0) ss += (ss.Length > 0 ? "\n" : "") + "PT initialisierung necessary";
            if ((status & 0x02) != 0) ss += (ss.Length > 0 ? "\n" : "") + "Diagnosis necessary";
            if ((status & 0x04) != 0) ss += (ss.Length > 0 ? "\n" : "") + "OPT action necessary";
            if ((status & 0x08) != 0) ss += (ss.Length > 0 ? "\n" : "") + "PT functions in filling station mode";
            if ((status & 0x10) != 0) ss += (ss.Length > 0 ? "\n" : "") + "PT functions in vending machine mode";
            if ((status & 0xe0) != 0) ss += (ss.Length > 0 ? "\n" : "") + "RFU";

            return ss;
        }

        /// <summary>
        /// Reads length bytes big-endian as an unsigned number; bytes 01 02 03 give 0x010203 =
        /// 66051. A length of 0 returns 0.
        /// </summary>
        public static uint ArrToInt(byte[] buffer, int nOff, int length = 3)
        {
            uint res = 0;
            for (int i = 0; i < length; i++)
            {
                res += (uint)buffer[nOff + i];
                // The shift is skipped after the last byte so the final byte stays in the low
                // eight bits.
                if (i < length - 1)
                    res <<= 8;
            }

            return res;
        }

        /// <summary>
        /// Converts one packed two-digit byte to its decimal value, e.g. 0x47 gives 4*10+7 = 47.
        /// </summary>
        static Byte BcdToInt(Byte bcd)
        {
            Byte _1 = (Byte)(10 * (((uint)bcd >> 4) & 0x0f));
            Byte _2 = (Byte)(((uint)bcd >> 0) & 0x0f);

            return (Byte)((_1 + _2) & 0xff);
        }

        /// <summary>
        /// Each byte supplies two decimal digits, high nibble first. Multiplying by 100 before
        /// adding shifts the earlier digits left, so 00 12 34 gives 1234. Nibbles above 9 are not
        /// rejected and just add their value.
        /// </summary>
        static int ArrBcdToInt(byte[] buffer, int nOff, int length)
        {
            int res = 0;
            for (int i = 0; i < length; i++)
            {
                byte b = buffer[nOff + i];
                res *= 100;
                res += 10 * ((b >> 4) & 0x0f);
                res += (b) & 0x0f;
            }

            return res;
        }

        /// <summary>
        /// Prints every byte as two lowercase hex digits, so 0x12 0x34 becomes "1234". Non-decimal
        /// nibbles show up as a to f rather than being dropped.
        /// </summary>
        static String ArrBcdToString(byte[] buffer, int nOff, int length)
        {
            string _Bcd = "";
            for (int i = 0; i < length; i++)
            {
                Byte _b = buffer[nOff + i];
                _Bcd += _b.ToString("x2");
            }
            return _Bcd;
        }

        /// <summary>
        /// Copies a fixed-width field into a fresh array, so the caller's buffer is not changed by
        /// the replacement below.
        /// </summary>
        static String ArrASCIIToString(byte[] buffer, int nOff, int length)
        {
            Byte[] ch = new Byte[length];
            for (int i = 0; i < length; i++)
            {
                ch[i] = buffer[nOff + i];
                // Control bytes below 0x20 become spaces, which keeps the text on one line with
                // its width unchanged.
                if (ch[i] < 0x20) ch[i] = 0x20;
            }

            return System.Text.Encoding.ASCII.GetString(ch);
        }

        /// <summary>
        /// Reads a two-digit length from the low nibbles of the first two bytes (F1 F5 gives 15),
        /// then hex-prints that many following bytes. The caller's cursor, passed as Zeiger, moves
        /// past the two length bytes plus the declared length.
        /// </summary>
        static String ArrLLVarBcdToString(byte[] buffer, int nOff, ref int Zeiger)
        {
            int ZellLeng = buffer[nOff] & 0x0f;
            ZellLeng *= 10;
            ZellLeng += (buffer[nOff + 1] & 0x0f);

            // Copying is clamped to what the buffer still holds, so a declared length longer than
            // the data yields a shorter string instead of an index error.
            int nCopy = Math.Max(0, Math.Min(ZellLeng, buffer.Length - nOff - 2));
            string _ = "";
            for (int i = 0; i < nCopy; i++)
            {
                Byte _b = buffer[nOff + 2 + i];
                _ += _b.ToString("x2");
            }

            // The cursor advances by the declared length even when fewer bytes were copied. This
            // pushes it to or past the end, which stops the parse loop.
            Zeiger += ZellLeng + 2;
            return _;
        }

        /// <summary>
        /// Same as the two-digit form, but with three length digits from three bytes (F1 F2 F3
        /// gives 123) and a three-byte prefix.
        /// </summary>
        static String ArrLLLVarBcdToString(byte[] buffer, int nOff, ref int Zeiger)
        {
            int ZellLeng = buffer[nOff] & 0x0f;
            ZellLeng *= 10;
            ZellLeng += (buffer[nOff + 1] & 0x0f);
            ZellLeng *= 10;
            ZellLeng += (buffer[nOff + 2] & 0x0f);

            int nCopy = Math.Max(0, Math.Min(ZellLeng, buffer.Length - nOff - 3));
            string _ = "";
            for (int i = 0; i < nCopy; i++)
            {
                Byte _b = buffer[nOff + 3 + i];
                _ += _b.ToString("x2");
            }

            Zeiger += ZellLeng + 3;
            return _;
        }

        /// <summary>
        /// Same length handling as ArrLLVarBcdToString, but the value is decoded as ASCII text with
        /// control bytes turned into spaces.
        /// </summary>
        static String ArrLLVarToString(byte[] buffer, int nOff, ref int Zeiger)
        {
            int ZellLeng = buffer[nOff] & 0x0f;
            ZellLeng *= 10;
            ZellLeng += (buffer[nOff + 1] & 0x0f);

            int nCopy = Math.Max(0, Math.Min(ZellLeng, buffer.Length - nOff - 2));
            Byte[] ch = new Byte[nCopy];
            for (int i = 0; i < nCopy; i++)
            {
                ch[i] = buffer[nOff + 2 + i];
                if (ch[i] < 0x20) ch[i] = 0x20;
            }

            Zeiger += ZellLeng + 2;
            return System.Text.Encoding.ASCII.GetString(ch);
        }

        /// <summary>
        /// Three-digit-length text field; for example, F0 F0 F5 followed by five bytes yields a
        /// five-character string and moves the cursor by 8.
        /// </summary>
        public static String ArrLLLVarToString(byte[] buffer, int nOff, ref int Zeiger)
        {
            int ZellLeng = buffer[nOff] & 0x0f;
            ZellLeng *= 10;
            ZellLeng += (buffer[nOff + 1] & 0x0f);
            ZellLeng *= 10;
            ZellLeng += (buffer[nOff + 2] & 0x0f);

            int nCopy = Math.Max(0, Math.Min(ZellLeng, buffer.Length - nOff - 3));
            Byte[] ch = new Byte[nCopy];
            for (int i = 0; i < nCopy; i++)
            {
                ch[i] = buffer[nOff + 3 + i];
                if (ch[i] < 0x20) ch[i] = 0x20;
            }


            Zeiger += ZellLeng + 3;
            return System.Text.Encoding.ASCII.GetString(ch);
        }

        /// <summary>
        /// True when count bytes starting at nOff lie inside the buffer. The check is against the
        /// whole buffer, not the parse end, so a value may run past end when the buffer holds more
        /// bytes.
        /// </summary>
        private static bool fits(byte[] buffer, int nOff, int count)
        {
            return nOff >= 0 && count >= 0 && buffer.Length - nOff >= count;
        }

        /// <summary>
        /// Reads the same header as getDataLen and then parses the payload that follows it. It
        /// returns the number of elements found, or 0 if the header cannot be read.
        /// </summary>
        public int parse(byte[] buffer)
        {
            int l;
            int offset = 0;

            if (buffer == null || buffer.Length < 3) return 0;

            l = buffer[2];
            offset = 3;
            if (buffer[2] == 0xFF)
            {
                if (buffer.Length < 5) return 0;
                l = buffer[3] + (buffer[4] << 8);
                offset = 5;
            }

            return parse(buffer, l, offset);
        }

        /// <summary>
        /// Walks the tags from nZeiger until len bytes are consumed or the buffer ends, adding
        /// decoded values to the containers. It returns how many tags were decoded, and unknown
        /// tags are not counted. Each case first checks that its minimum size fits; if not, it sets
        /// the cursor to end, so the switch's break also ends the loop.
        /// </summary>
        public int parse(byte[] buffer, int len, int nZeiger)
        {
            int elemCount = 0;

            int offset = nZeiger;
            // Clamping to the buffer length keeps a header that overstates the length from reading
            // past the array.
            int end = Math.Min(len + offset, buffer.Length);
            while (nZeiger < end)
            {
                switch (buffer[nZeiger])
                {
                    case 0x01:
                        // Tags 0x01 to 0x03 carry a single value byte.
                        if (!fits(buffer, nZeiger, 2)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], buffer[nZeiger + 1]));
                        nZeiger += 2;
                        elemCount++;
                        break;
                    case 0x02:
                        if (!fits(buffer, nZeiger, 2)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], buffer[nZeiger + 1]));
                        nZeiger += 2;
                        elemCount++;
                        break;
                    case 0x03:
                        if (!fits(buffer, nZeiger, 2)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], buffer[nZeiger + 1]));
                        nZeiger += 2;
                        elemCount++;
                        break;
                    case 0x04:      // amount bcd
                        if (!fits(buffer, nZeiger, 7)) { nZeiger = end; break; }
                        // Six BCD bytes give twelve digits; for example, 00 00 00 00 12 34 becomes
                        // 1234.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], (uint)ArrBcdToInt(buffer, nZeiger + 1, 6)));
                        nZeiger += 1 + 6;
                        elemCount++;
                        break;
                    case 0x05:
                    case 0x19:
                    case 0x27:
                    case 0x72:
                    case 0x73:
                    case 0x74:
                    case 0x75:
                    case 0x8a:
                    case 0x8c:
                    case 0xa0:
                    case 0xd0:
                    case 0xd2:
                    case 0xd3:
                    case 0xe0:
                    case 0xe9:
                    case 0xea:
                    case 0xf0:
                    case 0xf9:
                    case 0xfa:
                    case 0xfb:
                    case 0xfc:
                    case 0xfd:
                        if (!fits(buffer, nZeiger, 2)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], buffer[nZeiger + 1]));
                        nZeiger += 2;
                        elemCount++;
                        break;
                    case 0x06:      // tlv
                        if (!fits(buffer, nZeiger, 2)) { nZeiger = end; break; }
                        // The length after tag 0x06 uses short or long form. A first byte below
                        // 0x80 is the length itself, 0x81 means one following length byte, and
                        // 0x82 means two following bytes, high byte first. For example, 06 82 01
                        // 10 gives 272. Any other form stops the parse.
                        int nLen = 0;
                        var _ = buffer[nZeiger + 1];
                        if ((_ & 0x80) == 0)
                        {
                            nLen = _;
                            nZeiger += 2;
                        }
                        else if (_ == 0x81)
                        {
                            if (!fits(buffer, nZeiger, 3)) { nZeiger = end; break; }
                            nLen = buffer[nZeiger + 2];
                            nZeiger += 3;
                        }
                        else if (_ == 0x82)
                        {
                            if (!fits(buffer, nZeiger, 4)) { nZeiger = end; break; }
                            nLen = buffer[nZeiger + 2] << 8;
                            nLen += buffer[nZeiger + 3];
                            nZeiger += 4;
                        }
                        else
                        {
                            nZeiger = end;
                            // This break leaves the switch, not just the else branch, and with the
                            // cursor at end the loop stops too.
                            break;
                        }

                        // Clamps a block that claims more bytes than remain, so parseTLV is not
                        // asked to read past the array.
                        if (nLen > buffer.Length - nZeiger)
                            nLen = buffer.Length - nZeiger;

                        TLV_Container = parseTLV(buffer, nLen, nZeiger);
                        nZeiger += nLen;
                        elemCount++;
                        break;
                    case 0x0b:		// trace number bcd
                        if (!fits(buffer, nZeiger, 4)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], (uint)ArrBcdToInt(buffer, nZeiger + 1, 3)));
                        nZeiger += 1 + 3;
                        elemCount++;
                        break;
                    case 0x0c:		// time
                        if (!fits(buffer, nZeiger, 4)) { nZeiger = end; break; }
                        // The three bytes are printed in hex, so BCD 14 30 05 shows as "14:30:05".
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], String.Format("{0:X2}:{1:X2}:{2:X2}", buffer[nZeiger + 1], buffer[nZeiger + 2], buffer[nZeiger + 3])));
                        nZeiger += 1 + 3;
                        elemCount++;
                        break;
                    case 0x0d:		// date
                        if (!fits(buffer, nZeiger, 3)) { nZeiger = end; break; }
                        // Only two bytes are present and the second comes first: bytes 03 15 give
                        // "15.03." followed by the current year from the local clock.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], String.Format("{0:X2}.{1:X2}.{2:0000}", buffer[nZeiger + 2], buffer[nZeiger + 1], DateTime.Now.Year)));
                        nZeiger += 1 + 2;
                        elemCount++;
                        break;
                    case 0x0e:		// expiration date
                        if (!fits(buffer, nZeiger, 3)) { nZeiger = end; break; }
                        // The second byte comes first as well: 0x25 0x12 gives "12/25".
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], String.Format("{0:X2}/{1:X2}", buffer[nZeiger + 2], buffer[nZeiger + 1])));
                        nZeiger += 1 + 2;
                        elemCount++;
                        break;
                    case 0x17:          // cardsequenz bcd
                        if (!fits(buffer, nZeiger, 3)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], (uint)ArrBcdToInt(buffer, nZeiger + 1, 2)));
                        nZeiger += 1 + 2;
                        elemCount++;
                        break;
                    case 0x22:      // pan number bcd
                    case 0x23:      // track 2
                    case 0x2d:
                    case 0x2e:
                        if (!fits(buffer, nZeiger, 3)) { nZeiger = end; break; }
                        // The cursor is moved onto the length prefix before the call. The same
                        // value then goes in as nOff by value and as the cursor by reference, so
                        // the helper reads from the prefix and advances the cursor past the field.
                        nZeiger++;
                        // The tag is read back at nZeiger - 1 because the cursor already moved
                        // past it. The argument is evaluated before the helper moves the cursor
                        // further.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger - 1], ArrLLVarBcdToString(buffer, nZeiger, ref nZeiger)));
                        elemCount++;
                        break;
                    case 0x24:
                        if (!fits(buffer, nZeiger, 4)) { nZeiger = end; break; }
                        nZeiger++;
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger - 1], ArrLLLVarBcdToString(buffer, nZeiger, ref nZeiger)));
                        elemCount++;
                        break;
                    case 0x29:
                        if (!fits(buffer, nZeiger, 5)) { nZeiger = end; break; }
                        // Four bytes are kept as eight hex digits in a string, which preserves
                        // leading zeros that a number would lose.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], ArrBcdToString(buffer, nZeiger + 1, 4)));
                        nZeiger += 1 + 4;
                        elemCount++;
                        break;
                    case 0x2a:
                        if (!fits(buffer, nZeiger, 16)) { nZeiger = end; break; }
                        // Fixed 15-byte text field, padded or cleaned of control bytes by
                        // ArrASCIIToString.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], ArrASCIIToString(buffer,    nZeiger + 1, 15)));
                        nZeiger += 1 + 15;
                        elemCount++;
                        break;
                    case 0x37:      // datum firmware bcd
                        if (!fits(buffer, nZeiger, 4)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], (uint)ArrBcdToInt(buffer, nZeiger + 1, 3)));
                        nZeiger += 1 + 3;
                        elemCount++;
                        break;
                    case 0x3a:
                        if (!fits(buffer, nZeiger, 3)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], (uint)ArrBcdToInt(buffer, nZeiger + 1, 2)));
                        nZeiger += 1 + 2;
                        elemCount++;
                        break;
                    case 0x3b:
                        if (!fits(buffer, nZeiger, 9)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], ArrASCIIToString(buffer, nZeiger + 1, 8)));
                        nZeiger += 1 + 8;
                        elemCount++;
                        break;
                    case 0x3c:
                    case 0x60:
                    case 0x9a:
                    case 0xaf:
                        if (!fits(buffer, nZeiger, 4)) { nZeiger = end; break; }
                        nZeiger++;
                        // Three-digit-length text tags; needs at least the tag and the three
                        // length bytes.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger - 1], ArrLLLVarToString(buffer, nZeiger, ref nZeiger)));
                        elemCount++;
                        break;
                    case 0x3d:		// autorisierungs code
                        if (!fits(buffer, nZeiger, 4)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], ArrBcdToString(buffer, nZeiger + 1, 3)));
                        nZeiger += 1 + 3;
                        elemCount++;
                        break;
                    case 0x49:
                    case 0x6f:
                        if (!fits(buffer, nZeiger, 3)) { nZeiger = end; break; }
                        // Plain binary rather than BCD: bytes 09 78 give 0x0978 = 2424.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], ArrToInt(buffer, nZeiger + 1, 2)));
                        nZeiger += 1 + 2;
                        elemCount++;
                        break;
                    case 0x70:
                    case 0x71:
                        if (!fits(buffer, nZeiger, 5)) { nZeiger = end; break; }
                        // Four big-endian bytes give the full unsigned 32-bit range.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], ArrToInt(buffer, nZeiger + 1, 4)));
                        nZeiger += 1 + 4;
                        elemCount++;
                        break;
                    case 0x87:		// amount host bcd
                        if (!fits(buffer, nZeiger, 3)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], (uint)ArrBcdToInt(buffer, nZeiger + 1, 2)));
                        nZeiger += 1 + 2;
                        elemCount++;
                        break;
                    case 0x88:		// boa betrag bcd
                        if (!fits(buffer, nZeiger, 4)) { nZeiger = end; break; }
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], (uint)ArrBcdToInt(buffer, nZeiger + 1, 3)));
                        nZeiger += 1 + 3;
                        elemCount++;
                        break;
                    case 0x8b:
                    case 0xa7:
                    case 0xd1:
                    case 0xe1:
                    case 0xe2:
                    case 0xe3:
                    case 0xe4:
                    case 0xe5:
                    case 0xe6:
                    case 0xe7:
                    case 0xe8:
                    case 0xf1:
                    case 0xf2:
                    case 0xf3:
                    case 0xf4:
                    case 0xf5:
                    case 0xf6:
                    case 0xf7:
                    case 0xf8:
                        if (!fits(buffer, nZeiger, 3)) { nZeiger = end; break; }
                        nZeiger++;
                        // Two-digit-length text tags; the minimum check of 3 covers the tag and
                        // both length bytes.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger - 1], ArrLLVarToString(buffer, nZeiger, ref nZeiger)));
                        elemCount++;
                        break;
                    case 0xaa:		// date time bcd
                        if (!fits(buffer, nZeiger, 4)) { nZeiger = end; break; }
                        // The first byte uses lowercase hex and the rest uppercase; bytes 12 34 56
                        // give "12-34-56".
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], String.Format("{0:x2}-{1:X2}-{2:X2}", buffer[nZeiger + 1], buffer[nZeiger + 2], buffer[nZeiger + 3])));
                        nZeiger += 1 + 3;
                        elemCount++;
                        break;
                    case 0xba:
                        if (!fits(buffer, nZeiger, 6)) { nZeiger = end; break; }
                        // Five BCD bytes give ten digits, e.g. 00 00 00 01 00 gives 100.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], (uint)ArrBcdToInt(buffer, nZeiger + 1, 5)));
                        nZeiger += 1 + 5;
                        elemCount++;
                        break;
                    case 0xeb:      // Seriennummer bcd
                        if (!fits(buffer, nZeiger, 9)) { nZeiger = end; break; }
                        // Eight bytes become sixteen hex digits, keeping leading zeros.
                        ZVT_Container.Add(new ZVT_elem(buffer[nZeiger], ArrBcdToString(buffer, nZeiger + 1, 8)));
                        nZeiger += 1 + 8;
                        elemCount++;
                        break;
                    // An unknown tag cannot be sized, so the cursor steps one byte and tries the
                    // next byte as a tag. This may misread value bytes as tags.
                    default:
                        nZeiger++;
                        break;
                }
            }
            return elemCount;
        }

        /// <summary>
        /// Splits len bytes starting at nOff into consecutive TLV records. Each TLV_Data.parse
        /// reports how many bytes it used, and that amount is taken off the remaining length and
        /// added to the offset.
        /// </summary>
        public static List<TLV_Data> parseTLV(byte[] buffer, int len, int nOff)
        {
            List<TLV_Data> tlvContainer = new List<TLV_Data>();

            while (len > 0)
            {
                TLV_Data t = new TLV_Data();
                // The record is added before it is parsed, so it stays in the list even if its
                // parse consumes less than expected.
                tlvContainer.Add(t);
                int _parsed = t.parse(buffer, nOff);

                len -= _parsed;
                nOff += _parsed;
            }
            return tlvContainer;
        }
    }
}
