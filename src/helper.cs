/*
 * Static helpers for a WinForms till program. They cover fixed-point amount text (hundredths,
 * thousandths, hours:minutes), colors and fonts stored as strings, bit arrays as "#0101" text, VAT
 * in basis points, flat JSON read and written by text search, a natural-order string comparison,
 * and read/write helpers that move a setting between a variable and a control. Every RW_ method
 * takes a bWrite flag: when true it pushes val into the control and returns val; when false it
 * reads the control and falls back to val (or a fixed value) when the control holds nothing
 * usable. Amount text from edits and JSON is parsed by tryZiff2Komm, so its rules for '.', ',',
 * ':' and '-' apply to all of those callers. No static fields exist, so calls share no state and
 * may come in any order.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Has only static members and keeps nothing between calls.
    /// </summary>
    class helper
    {
        /// <summary>
        /// Returns true without any dialog when Globals.IsPlus() holds. Otherwise it shows text in
        /// an OK box owned by form and returns false, so a caller can guard a feature with if
        /// (!TestPlus(this, msg)) return;.
        /// </summary>
        public static Boolean TestPlus(Form form, String text)
        {
            if (Globals.IsPlus())
                return true;

            MyMessageBox.Show(form, text, MessageBoxButtons.OK);
            return false;
        }
        /// <summary>
        /// Same gate as TestPlus, checked against Globals.IsGastro().
        /// </summary>
        public static Boolean TestGastro(Form form, String text)
        {
            if (Globals.IsGastro())
                return true;

            MyMessageBox.Show(form, text, MessageBoxButtons.OK);
            return false;
        }

        /// <summary>
        /// Null, empty, or text that trims to exactly "0" counts as no value, so " 0 " is null here
        /// but "00" and "0,0" are not.
        /// </summary>
        public static Boolean IsStrNull(String str)
        {
            if (String.IsNullOrEmpty(str))
                return true;
            return str.Trim() == "0";
        }

        /// <summary>
        /// Encodes the UTF-8 bytes as standard Base64. Null or empty input gives "" instead of an
        /// exception.
        /// </summary>
        public static String Base64Encode(String plainText)
        {
            if (String.IsNullOrEmpty(plainText))
                return "";

            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        /// <summary>
        /// Reverses Base64Encode, and likewise turns null or empty into "". Text that is not valid
        /// Base64 makes Convert.FromBase64String throw FormatException.
        /// </summary>
        public static String Base64Decode(String base64EncodedData)
        {
            if (String.IsNullOrEmpty(base64EncodedData))
                return "";
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Encodes the bytes as standard Base64 first, then passes that text through the string
        /// overload to get the URL-safe form.
        /// </summary>
        public static String ToBase64url(byte[] bArr)
        {
            return ToBase64url(System.Convert.ToBase64String(bArr));
        }
        /// <summary>
        /// Turns standard Base64 into the URL-safe alphabet without padding: every '=' is removed,
        /// '+' becomes '-' and '/' becomes '_'. For example "ab+/==" becomes "ab-_".
        /// </summary>
        public static String ToBase64url(String b64)
        {
            if (String.IsNullOrEmpty(b64))
                return "";
            b64 = b64.Replace("=", String.Empty);
            b64 = b64.Replace('+', '-');
            b64 = b64.Replace('/', '_');
            return b64;
        }

        /// <summary>
        /// Colors brighter than 0.8 are darkened, whatever factor was passed. All others are
        /// blended toward white by correctionFactor. Red moves 0.1 more than green and blue 0.1
        /// less, which gives the result a warm tint.
        /// </summary>
        public static Color SetColorCorrection(Color color, float correctionFactor = 0.6f)
        {
            if (color.GetBrightness() > 0.8f)
                correctionFactor = -0.3f;

            float red = (float)color.R;
            float green = (float)color.G;
            float blue = (float)color.B;

            // A negative factor, whether passed in or forced above, scales the channels down
            // toward black. At -0.3 the multipliers are 0.8 for red, 0.7 for green and 0.6 for
            // blue, so white (255,255,255) becomes (204,178,153).
            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= (correctionFactor + 0.1f);
                green *= correctionFactor;
                blue *= (correctionFactor - 0.1f);
            }
            else
            {
                // Blends each channel toward 255. With the default 0.6, grey (100,100,100) becomes
                // red 155*0.7+100=208, green 155*0.6+100=193 and blue 155*0.5+100=177, after
                // truncation.
                red = (255 - red) * (correctionFactor + 0.1f) + red;
                green = (255 - green) * correctionFactor + green;
                blue = (255 - blue) * (correctionFactor - 0.1f) + blue;
            }

            // The casts truncate the fractions and the 0xFF mask keeps each channel in the byte
            // range that Color.FromArgb accepts. Alpha is copied unchanged.
            return Color.FromArgb(color.A, (int)red & 0xFF, (int)green & 0xFF, (int)blue & 0xFF);
        }
        /// <summary>
        /// Succeeds only when the whole text fits an Int32 under NumberStyles.HexNumber, which
        /// allows surrounding whitespace. Eight digits such as "FFFFFFFF" still parse (as -1), but
        /// nine or more overflow and return false.
        /// </summary>
        public static Boolean IsHexString(string hexString)
        {
            if (String.IsNullOrEmpty(hexString))
                return false;

            CultureInfo myCulture = new CultureInfo("en-US");

            Int32 x = 0;
            return Int32.TryParse(hexString, NumberStyles.HexNumber, myCulture, out x);
        }
        /// <summary>
        /// Reads the three text forms a Color may be stored in. Exactly eight hex digits are taken
        /// as AARRGGBB, so "FF336699" is opaque (0x33,0x66,0x99). The Color.ToString form "Color
        /// [A=.., R=.., G=.., B=..]" is read by its R, G and B parts. Anything else is treated as a
        /// color name, with any "Color [...]" wrappers stripped first. Null or empty input gives
        /// White.
        /// </summary>
        public static Color GetColorFromString(string input)
        {
            if (String.IsNullOrEmpty(input))
                return Color.White;

            // This transparent black is returned only when the "A=" form splits into fewer than
            // three parts.
            Color selectedColor = Color.FromArgb(0, 0, 0, 0);
            if (input.Length == 8 && IsHexString(input))
            {
                selectedColor = Color.FromArgb(Int32.Parse(input, NumberStyles.AllowHexSpecifier));
            }
            else if (input.Contains("A=") && input.Length > 14)
            {
                // Substring to get only the part : [R=255,G=168,B=104]
                string[] values = input.Substring(7, input.Length - 8).Split(",".ToCharArray());
                // Substring(7, Length-8) has dropped the leading "Color [" and the trailing "]",
                // so the parts are "A=255", " R=255", " G=168" and "B=104". The alpha part matches
                // none of the tests below.
                if (values.Length >= 3)
                {
                    // A channel that is missing or whose number does not parse stays 0, because
                    // TryParse also writes 0 when it fails.
                    int r = 0, g = 0, b = 0;
                    for (int i = 0; i < values.Length; ++i)
                    {
                        if (values[i].Contains("R="))
                        {
                            Int32.TryParse(values[i].Substring(values[i].IndexOf('=') + 1), out r);
                        }
                        else if (values[i].Contains("G="))
                        {
                            Int32.TryParse(values[i].Substring(values[i].IndexOf('=') + 1), out g);
                        }
                        else if (values[i].Contains("B="))
                        {
                            Int32.TryParse(values[i].Substring(values[i].IndexOf('=') + 1), out b);
                        }
                    }
                    // The alpha value in the text is not used. The result is always opaque.
                    selectedColor = Color.FromArgb(r, g, b);
                }
            }
            else
            {
                // Array of web colors
                while (input.StartsWith("Color ["))
                    input = input.Substring("Color [".Length, input.Length - "Color [".Length - 1);
                // After the loop, "Color [Red]" and nested wrappers like "Color [Color [Red]]" are
                // reduced to "Red" before the name lookup.
                selectedColor = Color.FromName(input);
            }

            return selectedColor;
        }

        public static string[] Split(string str, Boolean bQuest)
        {
            if (String.IsNullOrEmpty(str))
                return new[] { "" };
            // When bQuest is false, every '?' becomes a space, so only "/@" and the two-character
            // text backslash-n still split. Replace makes a single pass, which turns each pair of
            // spaces into one: three spaces shrink to two, not one.
            if (!bQuest)
                str = str.Replace('?', ' ').Replace("  ", " ");
            // The "\\n" separator is a literal backslash followed by 'n', not a newline. Empty
            // pieces are dropped, so "a??b" gives {"a","b"} when bQuest is true.
            string[] erg = str.Split(new string[] { "?", "/@", "\\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (erg.Length == 0)   // Hack: Immer ein Ergebnis liefern
                erg = new[] { "" };
            return erg;
        }

        /// <summary>
        /// Chooses which piece strBetween returns: the text before the opening delimiter, the text
        /// between the delimiters, the text after the closing one, or Left and Right joined
        /// together.
        /// </summary>
        public enum BETWEEN { Left, Inner, Right, Outside };
        /// <summary>
        /// strLimit[0] is the opening delimiter character and strLimit[1], if present, the closing
        /// one. Any further characters are ignored, and both are looked up by their first
        /// occurrence. For "abc (12) def" with "()", Left is "abc", Inner is "12", Right is "def"
        /// and Outside is "abc  def". Each result is trimmed, but the inner spaces of Outside are
        /// kept.
        /// </summary>
        public static String strBetween(String str, String strLimit, BETWEEN typ = BETWEEN.Inner)
        {
            if (String.IsNullOrEmpty(str))
                return "";
            if (String.IsNullOrEmpty(strLimit))
            {
                if (typ == BETWEEN.Inner)
                    return "";
                return str;
            }
            // When the opening character is absent, Left and Outside return the whole text
            // untrimmed, and Inner and Right return "".
            int p0 = str.IndexOf(strLimit[0]);
            if (p0 < 0 )
            {
                if (typ == BETWEEN.Left || typ == BETWEEN.Outside)
                    return str;
                return "";
            }
            // With a one-character limit, p1 equals p0. Inner is then empty and Right is the text
            // after that single character. A closing character that is never found puts p1 at the
            // end of the text, so Inner runs to the end and Right is empty.
            int p1 = strLimit.Length > 1 ? str.IndexOf(strLimit[1]) : p0;
            if (p1 < 0)
                p1 = str.Length;
            String strL = p0 < 0 ? str : p0 > 0 ? str.Substring(0, p0) : "";
            // Right stays empty when the closing character comes before the opening one or is the
            // last character of the text.
            String strR = ((p1 >= p0) && ((p1 + 1) < str.Length)) ? str.Substring(p1 + 1) : "";

            // p0 now points just past the opening character. A closing character found earlier
            // makes l negative, which leaves Inner empty.
            p0++;
            int l = p1 - p0;
            String strI = (p0 + l <= str.Length) && l > 0 ? str.Substring(p0, l) : "";
            if (typ == BETWEEN.Left)
                return strL.Trim();
            if (typ == BETWEEN.Inner)
                return strI.Trim();
            if (typ == BETWEEN.Right)
                return strR.Trim();
            return (strL+strR).Trim();
        }

        /// <summary>
        /// Writes '#' followed by one '0' or '1' per bit, in index order, so bits {true,false,true}
        /// give "#101". The second BitArray overload reads this format back.
        /// </summary>
        public static String BitArray(System.Collections.BitArray arr)
        {
            // The buffer is filled with zeros first so each bit can be overwritten in place. The
            // idx guard stops writing once nLength characters follow the '#'.
            int nLength = arr.Length;
            StringBuilder sb = new StringBuilder(nLength + 1);
            sb.Append('#');
            for (int i = 0; i < nLength; i++)
                sb.Append('0');
            int idx = 1;
            foreach (Boolean b in arr)
            {
                if ( idx > nLength)
                    break;
                sb[idx++] = b ? '1' : '0';
            }
            return sb.ToString();
        }
        /// <summary>
        /// Reads the "#101" form written by BitArray(BitArray), where the leading '#' is optional.
        /// Bits with no character stay false, characters beyond nLength are ignored, and any
        /// character other than '1' counts as false. s must hold at least one character, because
        /// s[0] is read before the loop.
        /// </summary>
        public static System.Collections.BitArray BitArray(String s, int nLength)
        {
            var ba = new System.Collections.BitArray(nLength);
            ba.SetAll(false);   /* default all FALSE */
            var sLen = s.Length;
            for (int i = s[0] == '#' ? 1 : 0, bit = 0; i < sLen && bit < nLength; i++, bit++)
            {
                if (s[i] == '1')
                    ba[bit] = true;
            }
            return ba;
        }

        public static String Font(Font font)
        {
            // Produces "Name,Size,Style", for example "Arial,10.5,Bold". Any ',' that the current
            // culture uses as decimal separator in the size is replaced by '.', which Font(String,
            // Font) then reads with InvariantCulture.
            return String.Format("{0},{1},{2}", font.Name, font.Size.ToString().Replace(',', '.'), Enum.GetName(typeof(FontStyle), font.Style));
        }
        /// <summary>
        /// Reads the "Name,Size,Style" text written by Font(Font). Null, empty, or fewer than three
        /// comma-separated parts return def.
        /// </summary>
        public static Font Font(String str, Font def )
        {
            if (String.IsNullOrEmpty(str))
                return def;
            String[] fonts = str.Split(',');
            if (fonts == null)
                return def;
            if (fonts.Length < 3)
                return def;
            String strName = "arial";
            Single Size = 10;
            FontStyle style = FontStyle.Regular;
            if (fonts.Length != 0)
                strName = fonts[0];
            if (fonts.Length > 1)
                Single.TryParse(fonts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out Size);
            if (fonts.Length > 2)
                Enum.TryParse(fonts[2], out style);
            else
                style = FontStyle.Regular;
            return new Font(strName, Size, style);
        }
        /// <summary>
        /// Trims str and replaces certain single characters and certain two-character sequences
        /// with the German letters Ä, Ö, Ü, ä, ö, ü and ß. str must not be null, because Trim is
        /// called on it.
        /// </summary>
        public static String Str(String str)
        {
            /// Umwandlung inkl. Fehlerkorrektur
            str = str.Trim();
            // None of the single characters replaced here appears in the two-character sequences
            // below, so doing this step first does not change their result.
            str = str.Replace('─', 'Ä').Replace('Í', 'Ö').Replace('▄', 'Ü').Replace('õ', 'ä').Replace('÷', 'ö').Replace('³', 'ü').Replace('▀', 'ß');
            str = str.Replace("├ä", "Ä");
            str = str.Replace("├û", "Ö");
            str = str.Replace("├£", "Ü");
            str = str.Replace("├ñ", "ä");
            str = str.Replace("├Â", "ö");
            str = str.Replace("├╝", "ü");
            str = str.Replace("├ƒ", "ß");
            return str;
        }


        public static String Ziff(int z)
        {
            // Inserts at most one '.' group separator, before the last three digits. So 12345
            // gives "12.345", -1500 gives "-1.500" and 1234567 gives "1234.567". Values from -999
            // to 999 are printed plainly.
            return z < 1000 && z > -1000 ? z.ToString() : (z / 1000).ToString() + "." + (z < 0 ? (0 - z) % 1000 : z % 1000).ToString("000");
        }

        /// <summary>
        /// Reads the form Ziff(int) writes. An optional leading '-' is taken off, and the rest is
        /// split at the first ',', '.', ':' or space. Two parts give first*1000+second, so "12.345"
        /// gives 12345. The second part is not padded, so "1.5" gives 1005. An empty string, a
        /// trailing separator ("1.") or a second separator ("1.2.3") returns false.
        /// </summary>
        public static bool tryZiff(string str, out int result)
        {
            result = 0;
            int unit = 0, un2 = 0;
            bool bIsMinus = false;
            if (str.Length == 0)
                return false;
            if (str[0] == '-')
            {
                bIsMinus = true;
                str = str.Substring(1);
            }
            // The limit of 2 leaves any later separator in the second part, where int.TryParse
            // then rejects it.
            string[] unts = str.Split(",.: ".ToCharArray(), 2);
            if (unts.Length == 0)
                return false;
            if (unts.Length == 1)
            {
                if (!int.TryParse(unts[0], out un2))
                    return false;

                result = un2;
            }
            if (unts.Length == 2)
            {
                if (!int.TryParse(unts[0], out unit))
                    return false;
                if (!int.TryParse(unts[1], out un2))
                    return false;
                result = unit * 1000 + un2;
            }
            if (bIsMinus)
                result = 0 - result;

            return true;
        }
        /// <summary>
        /// Only "1", "Y" and "true" are true, with Y and true compared case-insensitively.
        /// Everything else is false, including "yes" and " true" with a space. str must not be
        /// null, because Equals is called on it.
        /// </summary>
        public static Boolean Bool(String str)
        {
            if (str == "1")
                return true;
            if (str.Equals("Y", System.StringComparison.InvariantCultureIgnoreCase))
                return true;
            if (str.Equals("true", System.StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }
        /// <summary>
        /// Parses a plain Int32 in the current culture with the default integer style, which has no
        /// group separators. So "1.000" returns nDef, and so does null.
        /// </summary>
        public static Int32 Ziff(String str, Int32 nDef)
        {
            Int32 n = 0;
            if (!Int32.TryParse(str, out n))
                return nDef;
            return n;
        }


        /// <summary>
        /// Long version of Ziff(int), with the same single '.' group rule.
        /// </summary>
        public static string Ziff(long z)
        {
            return z < 1000 && z > -1000 ? z.ToString() : (z / 1000).ToString() + "." + (z < 0 ? (0 - z) % 1000 : z % 1000).ToString("000");
        }

        /// <summary>
        /// Long version of tryZiff(string, out int), with the same split and *1000 rule.
        /// </summary>
        public static bool tryZiff(string str, out long result)
        {
            result = 0;
            long unit = 0, un2 = 0;
            bool bIsMinus = false;
            if (str.Length == 0)
                return false;
            if (str[0] == '-')
            {
                bIsMinus = true;
                str = str.Substring(1);
            }
            string[] unts = str.Split(",.: ".ToCharArray(), 2);
            if (unts.Length == 0)
                return false;
            if (unts.Length == 1)
            {
                if (!long.TryParse(unts[0], out un2))
                    return false;

                result = un2;
            }
            if (unts.Length == 2)
            {
                if (!long.TryParse(unts[0], out unit))
                    return false;
                if (!long.TryParse(unts[1], out un2))
                    return false;
                result = unit * 1000 + un2;
            }
            if (bIsMinus)
                result = 0 - result;

            return true;
        }

        /// <summary>
        /// z holds hundredths. With ',' as separator, 1234 gives "12,34" and 123456 gives
        /// "1.234,56". As in Ziff, at most one '.' group is inserted, so 123456789 gives
        /// "1234.567,89". Any other separator gets no grouping: with ':' the value 130 becomes
        /// "1:30". A negative value gets a '-' in front of its absolute value, so -5 gives "-0,05".
        /// </summary>
        public static string Ziff2Komm(int z, char cTrenn = ',')
        {
            if (cTrenn == ',')
            {
                if (z < 0)
                {
                    z = 0 - z;
                    return z < 100000 ? "-" + (z / 100).ToString() + cTrenn + (z % 100).ToString("00")
                    : "-" + (z / 100000).ToString() + "." + ((z % 100000) / 100).ToString("000") + cTrenn + (z % 100).ToString("00");
                }
                return z < 100000 ? (z / 100).ToString() + cTrenn + (z % 100).ToString("00")
                    : (z / 100000).ToString() + "." + ((z % 100000) / 100).ToString("000") + cTrenn + (z % 100).ToString("00");
            }
            else
            {
                if (z < 0)
                {
                    z = 0 - z;
                    return "-" + (z / 100).ToString() + cTrenn + (z % 100).ToString("00");
                }
                return (z / 100).ToString() + cTrenn + (z % 100).ToString("00");
            }
        }
        /// <summary>
        /// Long version of Ziff2Komm(int, char), with the same grouping rules.
        /// </summary>
        public static string Ziff2Komm(long z, char cTrenn = ',')
        {
            if (cTrenn == ',')
            {
                if (z < 0)
                {
                    z = 0 - z;
                    return z < 100000 ? "-" + (z / 100).ToString() + cTrenn + (z % 100).ToString("00")
                    : "-" + (z / 100000).ToString() + "." + ((z % 100000) / 100).ToString("000") + cTrenn + (z % 100).ToString("00");
                }
                return z < 100000 ? (z / 100).ToString() + cTrenn + (z % 100).ToString("00")
                    : (z / 100000).ToString() + "." + ((z % 100000) / 100).ToString("000") + cTrenn + (z % 100).ToString("00");
            }
            else
            {
                if (z < 0)
                {
                    z = 0 - z;
                    return "-" + (z / 100).ToString() + cTrenn + (z % 100).ToString("00");
                }
                return (z / 100).ToString() + cTrenn + (z % 100).ToString("00");
            }
        }
        /// <summary>
        /// True when str holds a digit and only digits and the characters tryZiff2Komm reads
        /// ('.', ',', ':', '-' and spaces).
        /// </summary>
        static bool IstBetrag(string str)
        {
            return str.Any(char.IsDigit) && str.All(c => "0123456789., :-".IndexOf(c) >= 0);
        }
        /// <summary>
        /// Parses decimal text into an integer scaled by 10^nach, e.g. "1.234,5" with nach 2 gives
        /// 123450. '.' and spaces are skipped as grouping. ',' or ':' starts the decimals. A '-'
        /// anywhere makes the result negative. Digits past nach decimals are cut off, not rounded,
        /// so "1,239" gives 123. Text without a digit or with any other character is no amount and
        /// returns false with 0.
        /// </summary>
        public static bool tryZiff2Komm(string str, out long result, int nach = 2)
        {
            result = 0;
            int lStr = str.Length;
            if (lStr <= 0 || !IstBetrag(str))
                return false;
            long erg = 0;
            bool bIsMinus = false;
            // -1 means no ',' or ':' has been seen yet. From 0 upward it counts the decimals taken
            // so far.
            int nDezimal = -1;
            for (int n = 0; n < lStr; n++)
            {
                char c = str[n];
                if (c >= '0' && c <= '9')
                {
                    erg = erg * 10 + (c - '0');
                    if (nDezimal >= 0)
                        nDezimal++;
                    // Stops reading once nach decimals are in, so any later digits, signs or
                    // separators are never looked at.
                    if (nDezimal >= nach)
                        break;

                    continue;
                }
                if (c == '.' || c == ' ')
                    continue;
                // Another ',' or ':' sets the count back to 0. Any '-' after the first one is
                // simply skipped.
                if (c == ',' || c == ':')
                    nDezimal = 0;
                else if (c == '-' && !bIsMinus)
                    bIsMinus = true;
            }

            // Text without a separator is a whole number and is scaled by the full 10^nach, so
            // "12" gives 1200. "12,5" has one decimal and is multiplied by 10 once more, giving
            // 1250.
            if (nDezimal < 0)
                nDezimal = 0;
            while (nDezimal < nach)
            {
                erg = erg * 10;
                nDezimal++;
            }
            if (bIsMinus)
                result = 0 - erg;
            else
                result = erg;
            return true;
        }
        /// <summary>
        /// Int version of the parser above. The scaled result must stay within Int32 range, which
        /// is about 21 million whole units at nach 2.
        /// </summary>
        public static bool tryZiff2Komm(string str, out int result, int nach = 2)
        {
            result = 0;
            int lStr = str.Length;
            if (lStr <= 0 || !IstBetrag(str))
                return false;
            int erg = 0;
            bool bIsMinus = false;
            int nDezimal = -1;
            for (int n = 0; n < lStr; n++)
            {
                char c = str[n];
                if (c >= '0' && c <= '9')
                {
                    erg = erg * 10 + (c - '0');
                    if (nDezimal >= 0)
                        nDezimal++;
                    if (nDezimal >= nach)
                        break;

                    continue;
                }
                if (c == '.' || c == ' ')
                    continue;
                if (c == ',' || c == ':')
                    nDezimal = 0;
                else if (c == '-' && !bIsMinus)
                    bIsMinus = true;
            }

            if (nDezimal < 0)
                nDezimal = 0;
            while (nDezimal < nach)
            {
                erg = erg * 10;
                nDezimal++;
            }
            if (bIsMinus)
                result = 0 - erg;
            else
                result = erg;
            return true;
        }

        /// <summary>
        /// z holds thousandths and is always written with ',' and three decimals, without grouping.
        /// 1234 gives "1,234" and -5 gives "-0,005".
        /// </summary>
        public static string Ziff3Komm(int z)
        {
            if (z < 0)
            {
                z = 0 - z;
                return "-" + (z / 1000).ToString() + "," + (z % 1000).ToString("000");
            }
            return (z / 1000).ToString() + "," + (z % 1000).ToString("000");
        }
        /// <summary>
        /// Long version of Ziff3Komm(int).
        /// </summary>
        public static string Ziff3Komm(long z)
        {
            if (z < 0)
            {
                z = 0 - z;
                return "-" + (z / 1000).ToString() + "," + (z % 1000).ToString("000");
            }
            return (z / 1000).ToString() + "," + (z % 1000).ToString("000");
        }
        /// <summary>
        /// Returns hundredths, so "12,5" gives 1250. Text that is no amount gives 0, because
        /// tryZiff2Komm leaves its result at 0 when it fails.
        /// </summary>
        public static Int32 Ziff2Komm(string str)
        {
            Int32 z = 0;
            tryZiff2Komm(str, out z);
            return z;
        }

        /// <summary>
        /// Writing sets BackColor and returns def. Reading returns the control's current BackColor
        /// and ignores def.
        /// </summary>
        public static Color RW_ctrlColorBK(bool bWrite, Control ctrl, Color def)
        {
            if (bWrite)
            {
                ctrl.BackColor = def;
            }
            else
            {
                return ctrl.BackColor;
            }
            return def;
        }
        /// <summary>
        /// Same read/write pattern as RW_ctrlColorBK, applied to ForeColor.
        /// </summary>
        public static Color RW_ctrlColorFG(bool bWrite, Control ctrl, Color def)
        {
            if (bWrite)
            {
                ctrl.ForeColor = def;
            }
            else
            {
                return ctrl.ForeColor;
            }
            return def;
        }

        /// <summary>
        /// Applies only when the control's exact type is Button; a subclass does not match. Any
        /// other control is left alone and def is returned.
        /// </summary>
        public static Color RW_ctrlColorBorder(bool bWrite, Control ctrl, Color def)
        {
            if (ctrl.GetType() != typeof(Button))
            {
                return def;
            }
            if (bWrite)
            {
                (ctrl as Button).FlatAppearance.BorderColor = def;
            }
            else
            {
                return (ctrl as Button).FlatAppearance.BorderColor;
            }
            return def;
        }

        /// <summary>
        /// Shows the zero-based font number nFont as the one-based text "n. Schrift", so nFont 2 is
        /// written as "3. Schrift" and read back as 2. With replaceText false, writing only sets
        /// the font and reading returns nFont unchanged.
        /// </summary>
        public static int RW_ctrlFont(bool bWrite, Control ctrl, int nFont, Font font = null, Boolean replaceText = true)
        {
            if (bWrite)
            {
                if (replaceText)
                    ctrl.Text = (nFont + 1).ToString() + ". Schrift";
                if (font != null)
                    ctrl.Font = font;
            }
            else
            {
                if (!replaceText)
                    return nFont;
                // Split always returns at least one element, and TryParse always assigns nVal. So
                // the starting 3 never survives, and text that does not begin with a number reads
                // as -1.
                String[] texts = ctrl.Text.Split(".".ToCharArray());
                int nVal = 0 + 3;
                if (texts != null && texts.Length != 0)
                    Int32.TryParse(texts[0], out nVal);
                return nVal - 1;
            }
            return nFont;
        }
        /// <summary>
        /// Like RW_ctrlFont, but the "n. Schrift" label goes to ctrl1 and the font to ctrl2. ctrl1
        /// may be null, in which case reading returns nFont. ctrl2 must not be null whenever a font
        /// is written.
        /// </summary>
        public static int RW_2ctrlFont(bool bWrite, Control ctrl1, Control ctrl2, int nFont, Font font)
        {
            if (bWrite)
            {
                if (ctrl1 != null)
                    ctrl1.Text = (nFont + 1).ToString() + ". Schrift";
                if (font != null)
                    ctrl2.Font = font;
            }
            else
            {
                if (ctrl1 != null)
                {
                    String[] texts = ctrl1.Text.Split(".".ToCharArray());
                    int nVal = 0 + 3;
                    if (texts != null && texts.Length != 0)
                        Int32.TryParse(texts[0], out nVal);
                    return nVal - 1;
                }
            }
            return nFont;
        }
        /// <summary>
        /// Works only when co's exact type is ListBox or ComboBox. Any other control, or an empty
        /// list, returns val. The items must be strings that start with a member name of T, so that
        /// reading can map the selected item back to an enum value.
        /// </summary>
        public static T RW_cbEnum<T>(Boolean bWrite, System.Windows.Forms.Control co, T val)
        {
            ListBox lb = null;
            ComboBox cb = null;
            if (co.GetType() == typeof(System.Windows.Forms.ListBox))
            {
                int nItems = (co as System.Windows.Forms.ListBox).Items.Count;
                lb = co as System.Windows.Forms.ListBox;

                if (nItems <= 0)
                    return val;
                if (bWrite)
                {
                    // FindString does a case-insensitive prefix match. A start index of 0 makes
                    // the search begin at item 1 and wrap round to item 0 last. If no item
                    // matches, the index is -1 and the selection is cleared.
                    lb.SelectedIndex = lb.FindString(Enum.GetName(typeof(T), val), 0);
                    return val;
                }
                int nSel = lb.SelectedIndex;
                if (nSel < 0)
                    return val;
                // Only the text before the first space is parsed, so an item like "Name extra
                // text" reads as Name. Enum.Parse throws if that word is not a member of T.
                string str = lb.Items[nSel] as string;
                if (str.IndexOf(' ') > 0)   // Einschub, der den dahinterstehenden Konfigurationswert voranzustellen
                    str = str.Substring(0, str.IndexOf(' '));
                return (T)Enum.Parse(typeof(T), str);
            }
            else if (co.GetType() == typeof(System.Windows.Forms.ComboBox))
            {
                int nItems = (co as System.Windows.Forms.ComboBox).Items.Count;
                cb = co as System.Windows.Forms.ComboBox;

                if (nItems <= 0)
                    return val;
                if (bWrite)
                {
                    cb.SelectedIndex = cb.FindString(Enum.GetName(typeof(T), val), 0);
                    return val;
                }
                int nSel = cb.SelectedIndex;
                if (nSel < 0)
                    return val;
                string str = cb.Items[nSel] as string;
                if (str.IndexOf(' ') > 0)   // Einschub, der den dahinterstehenden Konfigurationswert voranzustellen
                    str = str.Substring(0, str.IndexOf(' '));
                return (T)Enum.Parse(typeof(T), str);
            }
            return val;
        }
        /// <summary>
        /// Here the value is the item index itself, not the item's text. A val at or beyond the
        /// item count clears the selection, and reading with nothing selected returns val.
        /// </summary>
        public static int RW_cbIntVal(Boolean bWrite, System.Windows.Forms.ComboBox cb, int val)
        {
            int nItems = cb.Items.Count;
            if (nItems <= 0)
                return val;
            if (bWrite)
            {
                cb.SelectedIndex = val < nItems ? val : -1;  
                return val;
            }
            int nSel = cb.SelectedIndex;
            if (nSel < 0)
                return val;
            return nSel;
        }
        /// <summary>
        /// Matches by text: writing selects the item whose text equals val.ToString(), or clears
        /// the selection if none does. Reading accepts items that are Int32 or numeric strings and
        /// returns val for any other item type.
        /// </summary>
        public static int RW_cbInt(bool bWrite, ComboBox cb, int val)
        {
            int nItems = cb.Items.Count;
            int idx;

            if (nItems <= 0)
                return val;

            if (bWrite)
            {
                cb.SelectedIndex = cb.FindStringExact(val.ToString());
                return val;
            }
            idx = cb.SelectedIndex;
            if (idx < 0)
                return val;
            if (cb.Items[idx].GetType() == typeof(Int32))
                return (Int32)cb.Items[idx];
            else if (cb.Items[idx].GetType() == typeof(String))
            {
                int nRet = 0;
                if (Int32.TryParse(cb.Items[idx].ToString(), out nRet))
                    return nRet;
            }

            return val;
        }
        /// <summary>
        /// Writing selects the item whose text matches val exactly, ignoring case, or clears the
        /// selection if none does. Reading returns the selected item's text.
        /// </summary>
        public static String RW_cbString(bool bWrite, ComboBox cb, String val)
        {
            int nItems = cb.Items.Count;
            int idx;

            if (nItems <= 0)
                return val;

            if (bWrite)
            {
                cb.SelectedIndex = cb.FindStringExact(val);
                return val;
            }
            idx = cb.SelectedIndex;
            if (idx < 0)
                return val;

            return cb.SelectedItem.ToString();
        }
        /// <summary>
        /// The items must be Font objects, and they are matched by Name with a case-sensitive ==.
        /// Unlike RW_cbString, a name with no match leaves the previous selection in place.
        /// </summary>
        public static String RW_cbFontName(bool bWrite, ComboBox cb, String val)
        {
            int nItems = cb.Items.Count;
            int idx;

            if (nItems <= 0)
                return val;

            if (bWrite)
            {
                if (cb.Items.Count > 0)
                {
                    int i;
                    for (i = 0; i < cb.Items.Count; i++)
                    {
                        if ((cb.Items[i] as System.Drawing.Font).Name == val)
                        {
                            cb.SelectedIndex = i;
                            break;
                        }
                    }
                }
                return val;
            }
            idx = cb.SelectedIndex;
            if (idx < 0)
                return val;

            return (cb.Items[idx] as System.Drawing.Font).Name;
        }
        /// <summary>
        /// Item 0 stands for false and item 1 for true. Writing true therefore needs at least two
        /// items. Reading treats any index above 0 as true, and no selection as false rather than
        /// val.
        /// </summary>
        public static Boolean RW_cbBool(Boolean bWrite, ComboBox cb, Boolean val)
        {
            int nItems = cb.Items.Count;
            int idx;
            if (nItems <= 0)
                return val;
            if (bWrite)
            {
                cb.SelectedIndex = val ? 1 : 0;
                return val;
            }
            idx = cb.SelectedIndex;
            if (idx > 0)
                return true;
            return false;
        }
        /// <summary>
        /// Writing sets Checked and returns val; reading returns the current Checked state.
        /// </summary>
        public static Boolean RW_chBool(Boolean bWrite, CheckBox ch, Boolean val)
        {
            if (bWrite)
            {
                ch.Checked = val;
            }
            else
            {
                return ch.Checked;
            }
            return val;
        }
        /// <summary>
        /// Writing sets the text as given; reading returns it trimmed. val is not used when
        /// reading.
        /// </summary>
        public static String RW_edString(Boolean bWrite, System.Windows.Forms.TextBox ed, String val)
        {
            if (bWrite)
            {
                ed.Text = val;
            }
            else
            {
                return ed.Text.Trim();
            }
            return val;
        }
        /// <summary>
        /// Label version of the TextBox overload above.
        /// </summary>
        public static String RW_edString(Boolean bWrite, Label ed, String val)
        {
            if (bWrite)
            {
                ed.Text = val;
            }
            else
            {
                return ed.Text.Trim();
            }
            return val;
        }
        /// <summary>
        /// Writing stores val as text. When reading, blank text gives 0, but text that does not
        /// parse gives val.
        /// </summary>
        public static Int32 RW_edInt(Boolean bWrite, System.Windows.Forms.TextBox ed, Int32 val)
        {
            if (bWrite)
            {
                ed.Text = val.ToString();
            }
            else
            {
                if (String.IsNullOrEmpty(ed.Text.Trim()))
                    return 0;
                Int32 erg = val;
                if (!Int32.TryParse(ed.Text, out erg))
                    return val;
                return erg;
            }
            return val;
        }

        /// <summary>
        /// tryZiff2Komm treats '.' as a group separator, so this decides whether the dots in the
        /// text are really decimal points.
        /// </summary>
        private static String replKomm(string strKom, int k)
        {
            if (strKom.IndexOf(',') >= 0)   // wenn ein Komma enthalten ist -> OK
                return strKom;
            // n becomes the number of characters after the last '.', or stays -1 when there is
            // none. With k 2, "12.5" has n 1 and becomes "12,5". "1.000" has n 3 and is left as it
            // is, so it is read as one thousand.
            int n = strKom.LastIndexOf('.');
            if (n >= 0)
                n = strKom.Length - n - 1;
            if (n >= 0 && n <= k)   // Alle Punkte als Komme verwenden, wenn wir min. k Nachkommastellen haben
                return strKom.Replace('.',',');
            return strKom;
        }
        /// <summary>
        /// Writes hundredths as "1.234,56". When reading, "12.50" counts as 12,50 because replKomm
        /// runs with k 2. Text that is no amount returns val.
        /// </summary>
        public static Int32 RW_edZiff2Komm(Boolean bWrite, System.Windows.Forms.TextBox ed, Int32 val)
        {
            if (bWrite)
            {
                ed.Text = Ziff2Komm(val);
            }
            else
            {
                Int32 erg = val;
                if (!helper.tryZiff2Komm(replKomm(ed.Text, 2) ,out erg, 2))
                    return val;
                return erg;
            }
            return val;
        }
        /// <summary>
        /// Thousandths version: "1,234" round-trips, and with k 3 a typed "1.5" becomes "1,5",
        /// which reads as 1500.
        /// </summary>
        public static Int32 RW_edZiff3Komm(Boolean bWrite, System.Windows.Forms.TextBox ed, Int32 val)
        {
            if (bWrite)
            {
                ed.Text = Ziff3Komm(val);
            }
            else
            {
                Int32 erg = val;
                if (!helper.tryZiff2Komm(replKomm(ed.Text, 3), out erg, 3))
                    return val;
                return erg;
            }
            return val;
        }
        /// <summary>
        /// Both writing and reading use the current culture's number format, so the decimal
        /// separator follows the system settings.
        /// </summary>
        public static Single RW_edFloat(Boolean bWrite, System.Windows.Forms.TextBox ed, Single val)
        {
            if (bWrite)
            {
                ed.Text = val.ToString();
            }
            else
            {
                Single erg = val;
                if (!Single.TryParse(ed.Text, out erg))
                    return val;
                return erg;
            }
            return val;
        }
        /// <summary>
        /// Writes hours and minutes as "h:mm" through Ziff2Komm with ':', so 130 is shown as
        /// "1:30". Reading takes ':' as the decimal mark, so "1:30" gives 130 and "2" gives 200.
        /// Minutes are not checked, so "1:75" gives 175. replKomm is not used, so a '.' counts as
        /// grouping and "1.30" reads as 13000.
        /// </summary>
        public static Int32 RW_edStdMin(Boolean bWrite, System.Windows.Forms.TextBox ed, Int32 val)
        {
            if (bWrite)
            {
                ed.Text = helper.Ziff2Komm(val,':');
            }
            else
            {
                Int32 erg = val;
                if (!helper.tryZiff2Komm(ed.Text, out erg))
                    return val;
                return erg;
            }
            return val;
        }

        public static DateTime RW_edDatum(Boolean bWrite, System.Windows.Forms.TextBox ed, DateTime val)
        {
            if (bWrite)
            {
                // The default DateTime stands for "no date" and is shown as an empty field.
                // Reading an empty field returns the default again.
                if (val == new DateTime())
                    ed.Text = "";
                else
                    ed.Text = val.ToString("d.M.yyyy");
            }
            else
            {
                if (ed.Text.Length == 0)
                    return new DateTime();
                // The day, month and year may be separated by '.', '-', ',', space or ':'. Empty
                // pieces are dropped, so doubled separators do no harm.
                String[] arr = ed.Text.Split(new Char[] { '.', '-', ',', ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                int day = 0;
                int month = 0;
                int year = 0;
                if (arr.Length < 3 || !int.TryParse(arr[2], out year))  // Falls ungültig -> Aktuelles Jahr
                    year = DateTime.Now.Year;
                if (arr.Length < 2 || !int.TryParse(arr[1], out month)) // Falls ungültig -> Aktuelles Monat
                    month = DateTime.Now.Month;
                if (month < 1)
                    month = 1;
                if (month > 12)
                    month = 12;
                if (arr.Length< 1 || !int.TryParse(arr[0], out day))    // Falls ungültig -> Aktuelle Tag
                    day = DateTime.Now.Day;
                if (day < 1)
                    day = 1;
                // The year and month are settled before the day because the day is clamped against
                // DaysInMonth of that year and month. A day of 31 in a 30-day month therefore
                // becomes 30.
                if (day > DateTime.DaysInMonth(year, month))
                    day = DateTime.DaysInMonth(year, month);
                return new DateTime(year,month,day);
            }
            return val;
        }

        /// <summary>
        /// val holds "port,baud,parity". Writing selects each part by exact text, and a part with
        /// no match clears that combo. Reading rebuilds the string from the selections. A combo
        /// with nothing selected, or a missing cbParity, falls back to the matching part of val. An
        /// empty port list returns val in both directions.
        /// </summary>
        public static String RW_cbsCOM(Boolean bWrite, ComboBox cbPort, ComboBox cbBaud, ComboBox cbParity, String val)
        {
            string strRet = "";
            string[] arrp = val.Split(",".ToCharArray());
            int nItems = cbPort.Items.Count;
            int nSel = 0;
            if (nItems <= 0)
                return val;
            if (bWrite)
            {
                if (arrp.Length>0)
                    cbPort.SelectedIndex = cbPort.FindStringExact(arrp[0]);
                if (arrp.Length > 1)
                    cbBaud.SelectedIndex = cbBaud.FindStringExact(arrp[1]);
                if (arrp.Length > 2)
                    if(cbParity != null)
                        cbParity.SelectedIndex = cbParity.FindStringExact(arrp[2]);
                return val;
            }
            nSel = cbPort.SelectedIndex;
            if (nSel >= 0)
                strRet += (cbPort.Items[nSel] as String);
            else
                if(arrp.Length>0)
                    strRet += arrp[0];
            // Both commas are always written, so the result keeps three fields even when some
            // parts are empty.
            strRet += ",";

            nSel = cbBaud.SelectedIndex;
            if (nSel >= 0)
                strRet += cbBaud.Items[nSel].ToString();
            else if (arrp.Length > 1)
                strRet += arrp[1];
            strRet += ",";

            if (cbParity != null)
            {
                nSel = cbParity.SelectedIndex;
                if (nSel >= 0)
                    strRet += (cbParity.Items[nSel] as String);
                else if (arrp.Length > 2)
                    strRet += arrp[2];
            }
            else if (arrp.Length > 2) 
                strRet += arrp[2];

            return strRet;
        }
        /// <summary>
        /// Runs a WMI query over Win32_PnPEntity and appends the full device name of every entry
        /// whose name contains "COM". Existing items are not cleared. These names are the port
        /// texts that RW_cbsCOM matches and stores.
        /// </summary>
        public static void fill_cbCOM(ComboBox cbPort)
        {
            ManagementObjectSearcher mos = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PnPEntity");
            foreach (ManagementObject ql in mos.Get())
            {
                if ((ql["Name"]?.ToString()??"").IndexOf("COM")>=0)
                    cbPort.Items.Add(ql["Name"].ToString());
            }
        }
        public static string name_cbCOM(string strPort)
        {
            return "";
        }

        /// <summary>
        /// mwst is in hundredths of a percent, so 1900 means 19%. The gross amount is divided by
        /// (10000+mwst)/10000. One extra digit is computed, then rounded half away from zero. For
        /// example, 1000 at 1900 gives 8403 tenths, then (8403+5)/10 = 840. Zero amount or zero
        /// rate is returned unchanged.
        /// </summary>
        public static Int64 toNetto(Int64 betrag, int mwst)
        {
            if (betrag == 0 || mwst == 0)
                return betrag;
            return betrag < 0 ? (betrag * 10000 * 10 / (10000 + mwst) - 5) / 10 : (betrag * 10000 * 10 / (10000 + mwst) + 5) / 10;
        }
        /// <summary>
        /// Multiplies by (10000+mwst)/10000 and adds or subtracts 5000 before dividing, which
        /// rounds half away from zero. 840 at 1900 gives (9996000+5000)/10000 = 1000.
        /// </summary>
        public static Int64 toBrutto(Int64 betrag, int mwst)
        {
            if (betrag == 0 || mwst == 0)
                return betrag;
            return betrag < 0 ? (betrag * (10000 + mwst) - 5000) / 10000 : (betrag * (10000 + mwst) + 5000) / 10000;
        }

        /// <summary>
        /// Returns the tax part of betrag. With bNetto true, betrag is net and the tax is
        /// betrag*mwst/10000, rounded. With bNetto false, betrag is gross and the tax is
        /// betrag*mwst/(10000+mwst), rounded with one extra digit. Gross 1000 at 1900 gives
        /// (1596+5)/10 = 160, which together with toNetto's 840 adds up to 1000.
        /// </summary>
        public static Int64 MWST(Int64 betrag, int mwst, bool bNetto = false)
        {
            if (mwst == 0 || betrag == 0)
                return 0;
            if (betrag < 0)
            {
                return bNetto ? (betrag * mwst - 5000) / 10000 : (betrag * mwst * 10 / (10000 + mwst) - 5) / 10;
            }
            else
            {
                return bNetto ? (betrag * mwst + 5000) / 10000 : (betrag * mwst * 10 / (10000 + mwst) + 5) / 10;
            }
        }

        public static void SetDoubleBuffered(Control c)
        {
            if (SystemInformation.TerminalServerSession)
                return;
            // DoubleBuffered is a protected Control property, so it is set through reflection.
            // Nothing is changed in a terminal-server session.
            typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, true, null);
        }

        public static String JSON_KeyValue(String key, object val, char cEnd=',')
        {
            // The default ',' ends the fragment with CRLF so that members stack line by line. Any
            // other cEnd, such as a closing '}', gets no line break. The key is inserted as it is,
            // and val must not be null because GetType is called on it.
            String strCrLf = cEnd == ',' ? "\r\n": "";
            if (val.GetType() == typeof(Int32))
            {
                return string.Format("\"{0}\":{1}{2}", key, val, cEnd) + strCrLf;
            }
            else if (val.GetType() == typeof(bool))
            {
                return string.Format("\"{0}\":{1}{2}", key, val.ToString().ToLower(), cEnd) + strCrLf;
            }
            else if (val.GetType() == typeof(String))
            {
                string str = val as String;
                // The backslash must be escaped first. Otherwise the backslashes added for quotes,
                // CR, LF and tab would be doubled as well.
                str = str.Replace("\\", "\\\\");
                str = str.Replace("\"", "\\\"");
                str = str.Replace("\r", "\\r");
                str = str.Replace("\n", "\\n");
                str = str.Replace("\t", "\\t");

                return string.Format("\"{0}\":\"{1}\"{2}", key, str, cEnd) + strCrLf;
            }
            // Other types are written unquoted through string.Format, so their text follows the
            // current culture.
            return string.Format("\"{0}\":{1}{2}", key, val, cEnd) + strCrLf;
        }

        public static String JSON_getStr(String strJSON, String Key)
        {
            // Finds the value by plain text search for "Key": with no space before the colon. The
            // first match anywhere in the text wins, even inside a nested object.
            String strKey = "\"" + Key + "\":";
            int start, end;

            start = strJSON.IndexOf(strKey);
            if (start < 0)
                return "";
            start = start + strKey.Length;
            // A value that starts right after the colon with a quote runs to the next quote. Any
            // other value runs to the next ',' or '}'. A missing key or an unterminated value
            // gives "".
            if (strJSON[start] == '"')
                end = strJSON.IndexOf('"', start + 1);
            else
                end = strJSON.IndexOfAny(new char[]{',','}'},start);
            if (end < 0)
                return "";
            String strL = strJSON.Substring(start, end - start).Trim();
            // This catches a quoted value that follows a space after the colon. That value was cut
            // at the next ',' or '}', and all of its quotes are removed here. Escape sequences
            // written by JSON_KeyValue are not turned back into characters.
            if (strL.StartsWith("\""))
                return strL.Replace("\"", string.Empty);
            else
                return strL.Trim();

        }
        /// <summary>
        /// A missing key or a value that is not an integer gives nDefault.
        /// </summary>
        public static Int32 JSON_getInt(String strJSON, String Key, int nDefault = 0)
        {
            int erg = 0;
            if (!Int32.TryParse(JSON_getStr(strJSON, Key), out erg))
                return nDefault;
            return erg;
        }
        /// <summary>
        /// Long version of JSON_getInt, with the same default rule.
        /// </summary>
        public static Int64 JSON_getLong(String strJSON, String Key, long nDefault = 0)
        {
            long erg = 0;
            if (!Int64.TryParse(JSON_getStr(strJSON, Key), out erg))
                return nDefault;
            return erg;
        }
        /// <summary>
        /// A missing key, or a value that is no amount for tryZiff2Komm, gives nDefault.
        /// </summary>
        public static Int32 JSON_get2Ziff(String strJSON, String Key, int nDefault = 0)
        {
            int erg = 0;
            if (!helper.tryZiff2Komm(JSON_getStr(strJSON, Key), out erg))
                return nDefault;
            return erg;
        }
        /// <summary>
        /// Only "true" and "false", ignoring case, are recognised. Anything else, including 1 or a
        /// missing key, gives nDefault.
        /// </summary>
        public static Boolean JSON_getBool(String strJSON, String Key, bool nDefault = false)
        {
            String v = JSON_getStr(strJSON, Key);
            if (String.Equals(v, "true", StringComparison.InvariantCultureIgnoreCase))
                return true;
            if (String.Equals(v, "false", StringComparison.InvariantCultureIgnoreCase))
                return false;
            return nDefault;
        }
        /// <summary>
        /// A missing key gives def. A value that is not a name or number of T makes Enum.Parse
        /// throw.
        /// </summary>
        public static T JSON_getEnum<T>(String strJSON, String Key, T def)
        {
            String v = JSON_getStr(strJSON, Key);
            if (v.Length == 0)
                return def;
            return (T)Enum.Parse(typeof(T), v);
        }
        // *****************************************************************
        // *****************************************************************
        /// <summary>
        /// Compare two strings in logical order (mixture of alpha-numeric strings).
        /// </summary>
        public static int CompareStrLogical(string s1, string s2)
        {
            // null sorts before everything, then the empty string, and two nulls or two empties
            // are equal. The loop below can therefore read index 0 of both strings.
            if (s1 == null && s2 == null)
                return 0;
            if (s1 == null)
                return -1;
            else if (s2 == null)
                return +1;
            else if (s1.Equals(string.Empty) && s2.Equals(string.Empty))
                return 0;
            else if (s1.Equals(string.Empty))
                return -1;
            else if (s2.Equals(string.Empty))
                return +1;

            bool isLetterOrDigit0 = char.IsLetterOrDigit(s1, 0);
            bool isLetterOrDigit1 = char.IsLetterOrDigit(s2, 0);
            // if both are text/digit, then use numeric comparison
            if (isLetterOrDigit0 && !isLetterOrDigit1)
                return +1; // letter/digit > non-letter/digit
            else if (!isLetterOrDigit0 && isLetterOrDigit1)
                return -1; // non-letter/digit < letter/digit

            int pos0 = 0;
            int pos1 = 0;
            int result = 0;
            // Both strings are walked in step. Letters are compared ignoring case, and other
            // non-digit characters by their UTF-16 code. A non-letter sorts before a letter, and a
            // digit before a non-digit. Runs of digits are compared as numbers, so "file9" comes
            // before "file10".
            do
            {
                bool isDigit0 = char.IsDigit(s1, pos0);
                bool isDigit1 = char.IsDigit(s2, pos1);

                if (!isDigit0 && !isDigit1) // if both are not numbers then
                {
                    bool bLetter0 = char.IsLetter(s1, pos0);
                    bool bLetter1 = char.IsLetter(s2, pos1);

                    if ((bLetter0 && bLetter1) || (!bLetter0 && !bLetter1))
                    {
                        // if both are letters, or both are not letters then
                        if (bLetter0 && bLetter1)     // if both are letters
                            result = char.ToLower(s1[pos0]).CompareTo(char.ToLower(s2[pos1]));
                        else
                            result = s1[pos0].CompareTo(s2[pos1]);

                        if (result != 0)
                            return result;
                    }
                    else if (!bLetter0 && bLetter1)
                        return -1;  // [!]bLetter0 -> non-letter comes first
                    else if (bLetter0 && !bLetter1)
                        return +1;  // [!]bLetter1 -> non-letter comes first
                }
                else if (isDigit0 && isDigit1)
                {
                    // CompareNum moves pos0 and pos1 to the last digit of each run, so the
                    // increments below land just past the numbers.
                    result = CompareNum(s1, ref pos0, s2, ref pos1);
                    if (result != 0)
                        return result;
                }
                else if (isDigit0)
                    return -1;
                else if (isDigit1)
                    return +1;

                // When s1 runs out first it sorts first. When s2 runs out while s1 still has
                // characters, the loop ends and s1 sorts after.
                pos0++;
                pos1++;

                if (pos0 >= s1.Length && pos1 >= s2.Length)
                    return 0;    // if we reach this far then they are equal

                else if (pos0 >= s1.Length)
                    return -1;    // first ran out of chars. Second longer, so comes after.
            } while (pos1 < s2.Length);

            return +1;   // second ran out of chars. First longer, so comes after.
        }

        /// <summary>
        /// Compares the digit runs at i1 and i2. Leading zeros are skipped, then the count of
        /// significant digits decides, then the digits one by one. Equal values are ordered by
        /// total length, with more leading zeros first, so "007" sorts before "7".
        /// </summary>
        private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
        {
            int nzStart1 = i1, nzStart2 = i2; // nz = non zero
            int end1 = i1, end2 = i2;

            ScanNumEnd(s1, i1, ref end1, ref nzStart1);
            ScanNumEnd(s2, i2, ref end2, ref nzStart2);
            // i1 and i2 are left on the last digit of each run, which the caller's ++ steps over.
            int start1 = i1; i1 = end1 - 1;
            int start2 = i2; i2 = end2 - 1;

            int nzLength1 = end1 - nzStart1;
            int nzLength2 = end2 - nzStart2;

            if (nzLength1 < nzLength2)
                return -1;
            else if (nzLength1 > nzLength2)
                return +1;

            // Both runs have the same number of significant digits here, so j stays in range. An
            // all-zero run has no significant digits and skips this loop.
            for (int i = nzStart1, j = nzStart2; i <= i1; i++, j++)
            {
                int result = s1[i].CompareTo(s2[j]);
                if (result != 0)
                    return result;
            }

            int length1 = end1 - start1;
            int length2 = end2 - start2;
            if (length1 == length2) return 0;
            if (length1 > length2) return -1;
            return +1;
        }

        /// <summary>
        /// end becomes the index just past the digit run that begins at start. nzStart becomes the
        /// first digit that is not '0', or end when the run has only zeros.
        /// </summary>
        private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
        {
            nzStart = start;
            end = start;
            bool countZeros = true;
            while (char.IsDigit(s, end))
            {
                if (countZeros && s[end].Equals('0'))
                    nzStart++;
                else
                    countZeros = false;
                end++;
                if (end >= s.Length)
                    break;
            }
        }

        private static int GetHexVal(char hex)
        {
            int val = (int)hex;
            // Maps a character to its value through its code. Below 58 are '0'-'9' (minus 48),
            // below 97 are 'A'-'F' (minus 55), and the rest are 'a'-'f' (minus 87). So 'B' gives
            // 11 and 'f' gives 15. Other characters are not rejected and give values outside 0-15.
            return val - (val < 58 ? 48 : val < 97 ? 55 : 87);
        }
        public static byte[] StringToByteArray(string hex)
        {
            // Two hex digits make one byte, so the text must have an even length.
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                // The character at 2i is the high nibble and the one at 2i+1 the low nibble, so
                // "1A2b" gives {0x1A, 0x2B}.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }
    }
}
