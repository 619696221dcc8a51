/*
 * Interprets a register line of message type 07, a bon, for display. The static IsMsg checks the
 * type code, the instance IsMsg first finds the message start in the line, and Decode turns the
 * parsed fields into labelled text rows. Fields are read at fixed character offsets through the
 * base class's parse helpers. The hex Flag word packs the bon type, price level and flag bits, and
 * the five-digit PLU field packs PLU, node and group numbers. Names from master data are added
 * only when Globals.StammDaten is set, and a timestamp and bon number depend on the message
 * length.
 */
using System;
using System.Collections.Generic;

namespace Kassa
{
    public class LSV2_Bon : LSV2
    {
        /// <summary>
        /// The low three bits of Flag hold the bon type; values 0 to 6 match the private bonTYP
        /// enum that Decode uses to pick a row.
        /// </summary>
        public const uint TYP_RC = 7;
        public const uint LEER_RC = 0;
        public const uint BEIL_RC = 1;
        public const uint SPA_RC = 2;
        public const uint PLU_RC = 3;
        public const uint EXT_RC = 4;
        public const uint GET_RC = 5;
        public const uint KART_RC = 6;

        /// <summary>
        /// The price level sits in bits 3 and 4, so PMSK_RC is 0x18 and BonPE yields 0 to 3; for
        /// example a flag of 0x10 gives level 2.
        /// </summary>
        public const uint PMSK_SH = 3;
        public const uint PMSK_RC = (0x3u << (int)PMSK_SH);
        public const uint PR1_RC = (0u << (int)PMSK_SH);
        public const uint PR2_RC = (1u << (int)PMSK_SH);
        public const uint PR3_RC = (2u << (int)PMSK_SH);
        public const uint PR4_RC = (3u << (int)PMSK_SH);

        public const uint HEAD_RC = 0x20;
        public const uint END_RC = 0x40;
        public const uint NACH_RC = 0x80;
        public const uint STOR_RC = 0x100;
        public const uint STOE_RC = 0x200;
        public const uint PSEU_RC = 0x400;
        public const uint HAUS_RC = 0x800;
        public const uint DRUK_RC = 0x1000;
        public const uint BEIN_RC = 0x4000;
        public const uint SPAR_RC = 0x8000;
        public const uint CRED_RC = 0x10000;
        public const uint GAST_RC = 0x20000;
        /// <summary>
        /// KASS_RC spans two bits (18 and 19), so any test against it is true if either bit is set.
        /// </summary>
        public const uint KASS_RC = 0xc0000;
        public const uint LAG_RC = 0x100000;
        public const uint ERRO_RC = 0x200000;
        public const uint DRU1_RC = 0x400000;
        public const uint DRU2_RC = 0x800000;
        public const uint DRU3_RC = 0x1000000;
        public const uint DRU4_RC = 0x2000000;
        public const uint DRU5_RC = 0x4000000;
        public const uint DRU6_RC = 0x8000000;
        public const uint DRU7_RC = 0x10000000;
        public const uint DRU8_RC = 0x20000000;
        public const uint DRU9_RC = 0x40000000;
        /// <summary>
        /// DRU1 to DRU10 fill bits 22 to 31, the top ten bits, which Decode prints together by
        /// shifting Flag right by 22.
        /// </summary>
        public const uint DRU10_RC = 0x80000000;
        public const uint DRU_MSK = (DRU1_RC | DRU2_RC | DRU3_RC | DRU4_RC | DRU5_RC | DRU6_RC | DRU7_RC | DRU8_RC | DRU9_RC | DRU10_RC);

        public LSV2_Bon(string strLine, bool bCopy = true)
            : base(strLine, bCopy)
        {
            // Empty
        }

        public static bool IsMsg(string line)
        {
            if (line.Length < 4)
                return false;
            if (line[2] != '0' || line[3] != '7')
                return false;
            return true;
        }

        /// <summary>
        /// A start offset of 0 is rejected as well as a negative one; the type check then runs on
        /// the text from the offset, so positions 2 and 3 count from the message start.
        /// </summary>
        public override bool IsMsg()
        {
            int offs = StartPos(line);
            if (offs <= 0)
                return false;
            return IsMsg(line.Substring(offs));
        }

        /// <summary>
        /// A requested number of 0 matches every message, so 0 works as a filter wildcard in all
        /// three checks.
        /// </summary>
        public override bool IsPlu(int nNr)
        {
            return nNr == 0 || nNr == nPlu;
        }
        public override bool IsKel(int nNr)
        {
            return nNr == 0 || nNr == nKel;
        }
        public override bool IsTisch(int nNr)
        {
            return nNr == 0 || nNr == nTisch;
        }

        private enum bonTYP
        {
            LEER = 0,
            Beil = 1,
            Spa = 2,
            PLU = 3,
            EXT = 4,
            GET = 5,
            Karte = 6
        }
        public override List<string> Decode()
        {
            List<string> sList = new List<string>();
            uint flg = Flag;

            sList.Add("BON - Sendung");
            sList.Add(strRichtung);
            sList.Add("Platine: " + nNode.ToString());
            sList.Add("Gruppe:  " + nGruppe.ToString());
            // A type value of 7 has no bonTYP member, so Enum.GetName yields null and the row
            // shows only its label.
            sList.Add("BonTyp:  " + Enum.GetName(typeof(bonTYP), (flg & TYP_RC)));
            // Printed one-based: a stored level of 0 shows as 1.
            sList.Add("PrsEbene:" + (BonPE(flg) + 1).ToString());
            if ((flg & (STOR_RC | STOE_RC | HAUS_RC)) != 0)
                sList.Add("Flags:   " + ((flg & STOR_RC) != 0 ? "STOR_RC " : "") + ((flg & STOE_RC) != 0 ? "STOE_RC " : "") + ((flg & HAUS_RC) != 0 ? "Haus " : ""));
            if ((flg & (KASS_RC | SPAR_RC)) != 0)
                sList.Add("Flags:   " + ((flg & KASS_RC) != 0 ? "KASS_RC " : "") + ((flg & SPAR_RC) != 0 ? "SPAR_RC " : ""));
            if ((flg & (CRED_RC | GAST_RC)) != 0)
                sList.Add("Flags:   " + ((flg & CRED_RC) != 0 ? "CRED_RC " : "") + ((flg & GAST_RC) != 0 ? "GAST_RC " : ""));
            // The binary string lists the print bits with DRU1 as the last digit; a flag of
            // 0x00C00000 shifts to 3 and prints as 11, meaning DRU1 and DRU2.
            sList.Add("Druck:   " + ((flg & DRUK_RC) != 0 ? "DRUK_RC " : "") + Convert.ToString((flg >> 22), 2));
            sList.Add("         " + ((flg & HEAD_RC) != 0 ? "HEAD_RC " : "") + ((flg & END_RC) != 0 ? "END_RC " : ""));

            // The lookup index is nKel - 1; a missing StammDaten or a null result leaves the name
            // empty.
            StammBediener kel = Globals.StammDaten?.getStammKellner(nKel - 1, false, false);
            sList.Add(string.Format("Kel:     {0} {1}", nKel, kel?.Display ?? ""));
            sList.Add("Sparte:  " + parse(15, 3).ToString());
            sList.Add("Tisch:   " + nTisch.ToString());
            sList.Add("Stück:   " + nStk.ToString());
            sList.Add("Preis:   " + helper.Ziff2Komm(Epreis, ','));
            sList.Add("Summe:   " + helper.Ziff2Komm(nSum, ','));
            bonTYP bt = (bonTYP)(flg & TYP_RC);
            // Without master data no item row is added; LEER and Karte never add one, and for Beil
            // and Spa the same PLU field is read as a side-dish or department number.
            if (Globals.StammDaten != null)
                switch (bt)
                {
                    case bonTYP.PLU:
                    case bonTYP.EXT:
                    case bonTYP.GET:
                        StammPLU plu = Globals.StammDaten.getStammPLU(nPlu - 1, false, false);
                        sList.Add(string.Format("PLU:     {0} ", nPlu) + plu?.Display);
                        break;
                    case bonTYP.Beil:
                        StammBeilage bei = Globals.StammDaten.getStammBeilage(nPlu - 1, false);
                        sList.Add(string.Format("Bei:     {0} ", nPlu) + bei?.Display);
                        break;
                    case bonTYP.Spa:
                        StammSparte sp = Globals.StammDaten.getStammSparte(nPlu - 1, false);
                        sList.Add(string.Format("Spa:     {0} ", nPlu) + sp?.Display);
                        break;
                }
            sList.Add("PLUraw:  " + nPluRaw.ToString());

            // A body longer than 55 characters carries the 14-digit timestamp that starts at
            // offset 41.
            if (Length > 55)   // Bon-Check: Zeit in der msg?
                sList.Add(BonTime.ToString());
            sList.Add("BonNum:  " + BonNum.ToString());
            return sList;
        }

        public uint Flag
        {
            get
            {
                uint flag = 0;
                // Eight hex digits follow the four-character header; a short line or non-hex text
                // leaves 0, so every flag reads as clear and the type as LEER.
                if (line.Length >= nStartPos + 4 + 8)
                    uint.TryParse(line.Substring(nStartPos + 4, 8), System.Globalization.NumberStyles.HexNumber, null, out flag);
                return flag;
            }
        }

        /// <summary>
        /// nNode, nGruppe and nPlu split one five-digit field: raw 17409 is 0x4401, giving PLU 1
        /// from the low ten bits, node 1 from bits 10 to 13 and group 1 from bits 14 and 15.
        /// </summary>
        public int nNode
        {
            get { return (parse(28, 5) >> 10) & 0xf; }
        }
        public int nGruppe
        {
            get { return (parse(28, 5) >> 14) & 0x3; }
        }
        public int nKel
        {
            get { return parse(12, 3); }
        }
        public int nSpa
        {
            get{ return parse(15, 3); }
        }
        public int nTisch
        {
            get{ return parse(18, 5); }
        }
        public int nStk
        {
            get{ return parse(23, 5); }
        }
        public int nPlu
        {
            get{ return parse(28, 5) & 0x3ff; }
        }
        public int nPluRaw
        {
            get { return parse(28, 5); }
        }
        public long nSum
        {
            get{ return parseLong(33, 8); }
        }
        public long Epreis
        {
            get
            {
                // A count of 0 is treated as 1 so the integer division cannot fail; a sum of 1050
                // over 3 pieces gives 350, with any remainder dropped.
                int dn = nStk;
                if (dn == 0)
                    dn = 1;
                return (nSum / dn);
            }
        }
        public DateTime BonTime
        {
            get
            {
                DateTime dt = DateTime.Now;
                // The fields are year, month, day, hour, minute and second at offsets 41 to 54,
                // and the current time is passed as the fallback for each.
                if (line.Length > (nStartPos + 41 + 14))
                {
                    int yy = parse(41, 4, dt.Year), mm = parse(45, 2, dt.Month), dd = parse(47, 2, dt.Day), hh = parse(49, 2, dt.Hour), min = parse(51, 2, dt.Minute), ss = parse(53, 2, dt.Second);
                    // Zero year, month or day fall back to today, while zero time parts stay
                    // valid; values outside DateTime's ranges make the constructor throw.
                    if (yy == 0)
                        yy = dt.Year;
                    if (mm == 0)
                        mm = dt.Month;
                    if (dd == 0)
                        dd = dt.Day;
                    dt = new DateTime(yy, mm, dd, hh, min, ss);
                }
                return dt;
            }
        }
        public int BonNum   // sonst die Belegnummer im LSV2
        {
            get
            {
                int l = Length;
                // A 44-character message has the number right after the sum; at 58 it follows the
                // 14-digit timestamp, 41 + 14 = 55; any other length gives 0.
                if (l == 44)
                    return parse(41, 3);
                else if (l == 58)
                    return parse(55, 3);
                else
                    return 0;
            }
        }

        public int BonPE(uint flg)
        {
            return (int)((flg & PMSK_RC) >> (int)PMSK_SH);
        }
    }
}
