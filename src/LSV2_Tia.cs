using System.Collections.Generic;

namespace Kassa
{
    /// <summary>
    /// Decodes table-query messages (subtype 0910): the dispenser asks whether a server may book on
    /// a table; server at offset 6, table at offset 12, as in the other table messages.
    /// </summary>
    public class LSV2_Tia : LSV2
    {
        public LSV2_Tia(string strLine, bool bCopy = true)
            : base(strLine, bCopy)
        {
            // Empty
        }

        public static bool IsMsg(string line)
        {
            // The subtype sits at positions 2 to 5, so a line shorter than six characters cannot
            // match.
            if (line.Length < 6)
                return false;
            if (line[2] != '0' || line[3] != '9' || line[4] != '1' || line[5] != '0')
                return false;
            return true;
        }

        public override bool IsMsg()
        {
            int offs = StartPos(line);
            // A start position of zero is treated like no start found, so a message is recognised
            // only when something comes before it in the line.
            if (offs <= 0)
                return false;
            return IsMsg(line.Substring(offs));
        }

        public override List<string> Decode()
        {
            List<string> sList = new List<string>();
            sList.Add("Tisch Anfrage");
            sList.Add(strRichtung);
            sList.Add("Tisch:    " + nTisch.ToString());
            sList.Add("Bediener: " + nKel.ToString());
            return sList;
        }

        public override bool IsKel(int nNr)
        {
            // Zero matches every server, so a filter of 0 lets every table query through.
            return nNr == 0 || nNr == nKel;
        }
        public override bool IsTisch(int nNr)
        {
            return nNr == 0 || nNr == nTisch;
        }
        public int nKel
        {
            // Here the server is read 3 digits wide at offset 6, not at offset 4 as in server
            // messages.
            get { return parse(6, 3); }
        }
        public int nTisch
        {
            get { return parse(12, 5); }
        }
    }

    /// <summary>
    /// Decodes article messages (type 02): article number (5 digits) at offset 4, price in cents
    /// (8 digits) at offset 9 and the article text from offset 17.
    /// </summary>
    public class LSV2_Plu : LSV2
    {
        public LSV2_Plu(string strLine, bool bCopy = true)
            : base(strLine, bCopy)
        {
            // Empty
        }

        public static bool IsMsg(string line)
        {
            if (line.Length < 4)
                return false;
            // Only positions 2 and 3 are checked, so a line of type 02 matches whatever follows
            // the type.
            if (line[2] != '0' || line[3] != '2')
                return false;
            return true;
        }

        public override bool IsMsg()
        {
            int offs = StartPos(line);
            if (offs <= 0)
                return false;
            return IsMsg(line.Substring(offs));
        }

        public override List<string> Decode()
        {
            List<string> sList = new List<string>();
            sList.Add("PLU - Sendung");
            sList.Add(strRichtung);
            sList.Add(string.Format("PLU:     {0} {1}", nPlu, Text));
            sList.Add("Preis:   " + helper.Ziff2Komm(Preis, ','));
            return sList;
        }

        public override bool IsPlu(int nNr)
        {
            return nNr == 0 || nNr == nPlu;
        }
        public int nPlu
        {
            get { return parse(4, 5); }
        }
        public long Preis
        {
            get { return parseLong(9, 8); }
        }
        public string Text
        {
            // Everything from offset 17 to the end of the message, trimmed; a message of 17
            // characters or fewer gives an empty text instead of throwing.
            get { return Length > 17 ? line.Substring(nStartPos + 17, Length - 17).Trim() : ""; }
        }
    }

    /// <summary>
    /// Decodes server messages (type 03): server number (3 digits) at offset 4 and the server's
    /// name from offset 7.
    /// </summary>
    public class LSV2_Kel : LSV2
    {
        public LSV2_Kel(string strLine, bool bCopy = true)
            : base(strLine, bCopy)
        {
            // Empty
        }

        public static bool IsMsg(string line)
        {
            if (line.Length < 4)
                return false;
            if (line[2] != '0' || line[3] != '3')
                return false;
            return true;
        }

        public override bool IsMsg()
        {
            int offs = StartPos(line);
            if (offs <= 0)
                return false;
            return IsMsg(line.Substring(offs));
        }

        public override List<string> Decode()
        {
            List<string> sList = new List<string>();
            sList.Add("Bediener - Sendung");
            sList.Add(strRichtung);
            sList.Add(string.Format("Kel:     {0} {1}", nKel, Text));
            return sList;
        }

        public override bool IsKel(int nNr)
        {
            return nNr == 0 || nNr == nKel;
        }
        public int nKel
        {
            get { return parse(4, 3); }
        }
        public string Text
        {
            // Same rule with offset 7: a message of 7 characters or fewer has an empty name.
            get { return Length > 7 ? line.Substring(nStartPos + 7, Length - 7).Trim() : ""; }
        }
    }

    /// <summary>
    /// Decodes side-dish messages (type 04): side-dish number (5 digits) at offset 4 and its text
    /// from offset 9.
    /// </summary>
    public class LSV2_Bei : LSV2
    {
        public LSV2_Bei(string strLine, bool bCopy = true)
            : base(strLine, bCopy)
        {
            // Empty
        }

        public static bool IsMsg(string line)
        {
            if (line.Length < 4)
                return false;
            if (line[2] != '0' || line[3] != '4')
                return false;
            return true;
        }

        public override bool IsMsg()
        {
            int offs = StartPos(line);
            if (offs <= 0)
                return false;
            return IsMsg(line.Substring(offs));
        }

        public override List<string> Decode()
        {
            List<string> sList = new List<string>();
            sList.Add("Beilage - Sendung");
            sList.Add(strRichtung);
            sList.Add(string.Format("Bei:     {0} {1}", nBei, Text));
            return sList;
        }

        /// <summary>
        /// Side-dish numbers are matched through the article filter, so a PLU filter of 42 also
        /// selects side dish 42.
        /// </summary>
        public override bool IsPlu(int nNr)
        {
            return nNr == 0 || nNr == nBei;
        }
        public int nBei
        {
            get { return parse(4, 5); }
        }
        public string Text
        {
            // Same rule with offset 9: a message of 9 characters or fewer has an empty text.
            get { return Length > 9 ? line.Substring(nStartPos + 9, Length - 9).Trim() : ""; }
        }
    }
}
