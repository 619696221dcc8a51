/*
 * Decodes five register message kinds for display: memory clears (type 06), table delete or block
 * (0912), table close (0914), table handover (0915) and version exchange (0513). Each class pairs
 * a static IsMsg, which checks the type characters from position 2 of a message, with an instance
 * IsMsg that first finds the message start with StartPos. Decode reads fields at fixed offsets
 * through parse and parseLong and returns labelled text rows. The delete and close classes also
 * expose table and server numbers so that filters can pick them out, where 0 matches any.
 */
using System.Collections.Generic;

namespace Kassa
{
    public class LSV2_Loe : LSV2
    {
        public LSV2_Loe(string strLine, bool bCopy = true)
            : base(strLine, bCopy)
        {
            // Empty
        }

        /// <summary>
        /// Type 06 alone is not enough: only subtypes 42 to 47 and 55 to 57 are accepted.
        /// </summary>
        public static bool IsMsg(string line)
        {
            if (line.Length < 4)
                return false;
            if (line[2] != '0' || line[3] != '6')
                return false;
            int iTyp = 0;
            // A line shorter than six characters or a non-numeric subtype leaves iTyp at 0, which
            // matches none of the accepted values.
            if (line.Length >= 6)
                int.TryParse(line.Substring(4, 2), out iTyp);
            if (iTyp == 42 || iTyp == 43)   // Gesamt Sparte Tag/Mon
                return true;
            if (iTyp == 44 || iTyp == 45)   // Alle Kellner Tag/Mon
                return true;
            if (iTyp == 46 || iTyp == 47)   // Kellner Tag und Mon
                return true;
            if (iTyp == 55 || iTyp == 56 || iTyp == 57)    // ges. Kellner Tag/Mon und Extra
                return true;

            return false;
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
            sList.Add("Löschen");
            sList.Add(strRichtung);
            // A subtype not listed below adds no description row, leaving only the header and
            // direction.
            int iTyp = parse(4, 2);
            if (iTyp == 42)
                sList.Add("Gesammt Sparten Tag");
            if (iTyp == 43)
                sList.Add("Gesammt Sparten Mon");
            if (iTyp == 44)
                sList.Add("Alle Kellner Tag");
            if (iTyp == 45)
                sList.Add("Alle Kellner Mon");
            // Subtypes 46 and 47 print day and month totals for a single server.
            if (iTyp == 46)
                sList.Add("Kellner Tag");
            if (iTyp == 47)
                sList.Add("Kellner Mon");
            if (iTyp == 55)
                sList.Add("Alle Kel+Gesammt Tag");
            if (iTyp == 56)
                sList.Add("Alle Kel+Gesammt Mon");
            if (iTyp == 57)
                sList.Add("Alle Extra Speicher");

            return sList;
        }
    }

    public class LSV2_TiLoe : LSV2
    {
        public LSV2_TiLoe(string strLine, bool bCopy = true)
            : base(strLine, bCopy)
        {
            // Empty
        }

        public static bool IsMsg(string line)
        {
            if (line.Length < 6)
                return false;
            // All four characters must match, so a line of 0913 is rejected here even though it
            // shares the 09 prefix.
            if (line[2] != '0' || line[3] != '9' || line[4] != '1' || line[5] != '2')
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
            // Subtypes 0 to 3 choose a description that, unlike the other messages, comes before
            // the direction row; any other value adds no description.
            int iTyp = nTyp;
            if (iTyp == 0)
                sList.Add("Tisch löschen");
            if (iTyp == 1)
                sList.Add("Tisch komplett löschen");
            if (iTyp == 2)
                sList.Add("Tisch blockieren");
            if (iTyp == 3)
                sList.Add("Tisch block aufheben");

            sList.Add(strRichtung);
            sList.Add("Tisch:    " + nTisch.ToString());
            sList.Add("Bediener: " + nKel.ToString());
            return sList;
        }
        public override bool IsKel(int nNr)
        {
            return nNr == 0 || nNr == nKel;
        }
        public override bool IsTisch(int nNr)
        {
            return nNr == 0 || nNr == nTisch;
        }
        /// <summary>
        /// nTyp is read at offset 6, the table number at 12 and the server at 20, which differs
        /// from the table-close layout below.
        /// </summary>
        public int nTyp
        {
            get { return parse(6, 2); }
        }
        public int nKel
        {
            get { return parse(20, 3); }
        }
        public int nTisch
        {
            get { return parse(12, 5); }
        }
    }

    public class LSV2_TiAbsch : LSV2
    {
        public LSV2_TiAbsch(string strLine, bool bCopy = true)
            : base(strLine, bCopy)
        {
            // Empty
        }

        public static bool IsMsg(string line)
        {
            if (line.Length < 6)
                return false;
            if (line[2] != '0' || line[3] != '9' || line[4] != '1' || line[5] != '4')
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

            sList.Add("Tisch Abschließen");
            sList.Add(strRichtung);
            sList.Add("Tisch:    " + nTisch.ToString());
            sList.Add("Bediener: " + nKel.ToString());
            // The eight-digit sum at offset 17 follows directly after the five-digit table number
            // at 12.
            sList.Add("Summe:    " + helper.Ziff2Komm(parseLong(17, 8), ','));
            return sList;
        }
        public override bool IsKel(int nNr)
        {
            return nNr == 0 || nNr == nKel;
        }
        public override bool IsTisch(int nNr)
        {
            return nNr == 0 || nNr == nTisch;
        }
        /// <summary>
        /// The server number comes at offset 6 here, and the table at 12 as in the delete message.
        /// </summary>
        public int nKel
        {
            get { return parse(6, 3); }
        }
        public int nTisch
        {
            get { return parse(12, 5); }
        }
    }

    public class LSV2_TiRevier : LSV2
    {
        public LSV2_TiRevier(string strLine, bool bCopy = true)
            : base(strLine, bCopy)
        {
            // Empty
        }

        public static bool IsMsg(string line)
        {
            if (line.Length < 6)
                return false;
            if (line[2] != '0' || line[3] != '9' || line[4] != '1' || line[5] != '5')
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

            sList.Add("Tisch Revierübergabe");
            sList.Add(strRichtung);
            // The source server is at offset 6 and the target server at 9, each three digits; no
            // table or server filter is defined here.
            sList.Add("Tisch:    " + parse(12, 5).ToString());
            sList.Add("Bed Von:  " + parse(6, 3).ToString());
            sList.Add("Bed Ziel: " + parse(9, 3).ToString());
            return sList;
        }
    }


    public class LSV2_Ver : LSV2
    {
        public LSV2_Ver(string strLine, bool bCopy = true)
            : base(strLine, bCopy)
        {
            // Empty
        }

        public static bool IsMsg(string line)
        {
            if (line.Length < 6)
                return false;
            if (line[2] != '0' || line[3] != '5' || line[4] != '1' || line[5] != '3')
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
            sList.Add("SESAM Version");
            sList.Add(strRichtung);
            // A 10-character message is shown as a bare version request; the two length checks
            // never both apply.
            if (Length == 10)
                sList.Add("Versionsanfrage");
            // The version text joins 20 characters from offset 10 with 2 characters from offset
            // 34, skipping offsets 30 to 33.
            if (Length >= 36)
                sList.Add(line.Substring(nStartPos + 10, 20) + line.Substring(nStartPos + 34, 2));
            return sList;
        }
    }
}
