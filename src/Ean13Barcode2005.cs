using System;
using System.Drawing;

namespace Ean13Barcode2005
{
    /// <summary>
    /// Draws an EAN-13 or EAN-8 barcode with its digits underneath. The width given to the draw
    /// methods covers the whole symbol with its quiet zones: 113 modules for EAN-13 (11 + 95 + 7),
    /// 81 modules for EAN-8 (7 + 67 + 7). The check digit is always computed from the leading digits.
    /// </summary>
    public class Ean13
    {
        // Codes of the digits 0-9 in the sets A (odd parity), B (even parity) and C (right half).
        static readonly string[] codeA = { "0001101", "0011001", "0010011", "0111101", "0100011", "0110001", "0101111", "0111011", "0110111", "0001011" };
        static readonly string[] codeB = { "0100111", "0110011", "0011011", "0100001", "0011101", "0111001", "0000101", "0010001", "0001001", "0010111" };
        static readonly string[] codeC = { "1110010", "1100110", "1101100", "1000010", "1011100", "1001110", "1010000", "1000100", "1001000", "1110100" };
        // The first digit of an EAN-13 chooses the sets (A or B) of the six left digits.
        static readonly string[] parity = { "AAAAAA", "AABABB", "AABBAB", "AABBBA", "ABAABB", "ABBAAB", "ABBBAA", "ABABAB", "ABABBA", "ABBABA" };

        string digits;

        /// <summary>
        /// The digits of the code; missing leading digits count as 0, a given check digit is replaced
        /// by the computed one.
        /// </summary>
        public Ean13(string code)
        {
            digits = code == null ? "" : code.Trim();
        }

        /// <summary>
        /// 13 digits of the EAN-13 with computed check digit.
        /// </summary>
        public string Ean13Code { get { return WithCheckDigit(12); } }

        /// <summary>
        /// 8 digits of the EAN-8 with computed check digit.
        /// </summary>
        public string Ean8Code { get { return WithCheckDigit(7); } }

        string WithCheckDigit(int nData)
        {
            string s = digits.Length > nData ? digits.Substring(0, nData) : digits.PadLeft(nData, '0');
            return s + CheckDigit(s);
        }

        /// <summary>
        /// Modulo-10 check digit: weights 3 and 1 from the right.
        /// </summary>
        public static char CheckDigit(string data)
        {
            int sum = 0;
            for (int i = 0; i < data.Length; i++)
            {
                int d = data[data.Length - 1 - i] - '0';
                sum += (i % 2 == 0) ? 3 * d : d;
            }
            return (char)('0' + (10 - sum % 10) % 10);
        }

        /// <summary>
        /// Module pattern of the EAN-13 from the start guard to the end guard (95 modules, '1' = bar).
        /// </summary>
        public string Ean13Pattern()
        {
            string code = Ean13Code;
            string par = parity[code[0] - '0'];
            string s = "101";
            for (int i = 1; i <= 6; i++)
                s += (par[i - 1] == 'A' ? codeA : codeB)[code[i] - '0'];
            s += "01010";
            for (int i = 7; i <= 12; i++)
                s += codeC[code[i] - '0'];
            return s + "101";
        }

        /// <summary>
        /// Module pattern of the EAN-8 from the start guard to the end guard (67 modules).
        /// </summary>
        public string Ean8Pattern()
        {
            string code = Ean8Code;
            string s = "101";
            for (int i = 0; i < 4; i++)
                s += codeA[code[i] - '0'];
            s += "01010";
            for (int i = 4; i < 8; i++)
                s += codeC[code[i] - '0'];
            return s + "101";
        }

        /// <summary>
        /// EAN-13 at pt, w wide (with quiet zones) and h high (with the digits).
        /// </summary>
        public void DrawEan13Barcode(Graphics g, Point pt, int w, int h)
        {
            string code = Ean13Code;
            float m = w / 113f;
            float x0 = pt.X + 11 * m;
            float hText = TextHeight(m, h);

            DrawBars(g, Ean13Pattern(), x0, pt.Y, m, h - hText, new int[] { 0, 1, 2, 45, 46, 47, 48, 49, 92, 93, 94 });

            using (Font f = new Font(FontFamily.GenericSansSerif, hText, GraphicsUnit.World))
            {
                float yText = pt.Y + h - hText;
                DrawDigits(g, f, code.Substring(0, 1), pt.X, yText, 9 * m);
                DrawDigits(g, f, code.Substring(1, 6), x0 + 3 * m, yText, 42 * m);
                DrawDigits(g, f, code.Substring(7, 6), x0 + 50 * m, yText, 42 * m);
            }
        }

        /// <summary>
        /// EAN-8 at pt, w wide (with quiet zones) and h high (with the digits).
        /// </summary>
        public void DrawEan8Barcode(Graphics g, Point pt, float w, int h)
        {
            string code = Ean8Code;
            float m = w / 81f;
            float x0 = pt.X + 7 * m;
            float hText = TextHeight(m, h);

            DrawBars(g, Ean8Pattern(), x0, pt.Y, m, h - hText, new int[] { 0, 1, 2, 31, 32, 33, 34, 35, 64, 65, 66 });

            using (Font f = new Font(FontFamily.GenericSansSerif, hText, GraphicsUnit.World))
            {
                float yText = pt.Y + h - hText;
                DrawDigits(g, f, code.Substring(0, 4), x0 + 3 * m, yText, 28 * m);
                DrawDigits(g, f, code.Substring(4, 4), x0 + 36 * m, yText, 28 * m);
            }
        }

        // The digits take 9 modules of height, at most a third of the whole height.
        static float TextHeight(float m, int h)
        {
            return Math.Max(1f, Math.Min(9 * m, h / 3f));
        }

        // Guard bars reach half the text height further down than the data bars.
        static void DrawBars(Graphics g, string pattern, float x0, float y, float m, float hBar, int[] guards)
        {
            // A bar is a run of '1' modules of one height, filled as one rectangle.
            for (int i = 0; i < pattern.Length; )
            {
                if (pattern[i] != '1') { i++; continue; }
                bool bGuard = Array.IndexOf(guards, i) >= 0;
                int n = 1;
                while (i + n < pattern.Length && pattern[i + n] == '1' && (Array.IndexOf(guards, i + n) >= 0) == bGuard) n++;
                g.FillRectangle(Brushes.Black, x0 + i * m, y, n * m, bGuard ? hBar + 4.5f * m : hBar);
                i += n;
            }
        }

        static void DrawDigits(Graphics g, Font f, string s, float x, float y, float w)
        {
            using (StringFormat sf = new StringFormat() { Alignment = StringAlignment.Center })
                g.DrawString(s, f, Brushes.Black, new RectangleF(x, y, w, f.Size * 1.5f), sf);
        }
    }
}
