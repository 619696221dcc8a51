/*
 * Holds one article (PLU) record and converts it between three forms: the fixed 80-byte binary
 * record of the programming file (fromRaw/toRaw), a fixed-column LSV-2 text telegram
 * (fromLSV2/toLSV2) and a StammPLU object (getStammPLU). Default fills a blank numbered record.
 * The overridden par, anz, min, nods and size tell SESAM_Stamm.Read which header entry to use,
 * which indexes are valid and how many bytes to load. The flag word is shared by all conversions,
 * and getStammPLU decodes a subset of its bits into separate booleans.
 */
using System;
using System.Windows.Forms;

namespace Kassa.SESAM
{
    public class PLUDEF : Kassa.SESAM.SESAM_defbase
    {
        public UInt32 flag;
        public Int32 wargrp;          // WG
        public Int32 credit;          // Paypoint-Umschlüsselung
        public Int32 sparte;          // Spartennummer. 1=Alkoholfrei
        public string Name;           // Speisenbezeichnung
        public string tasnam;         // Kurzbezeichnung für Tastatur
        public Int32 ekpreis;         // EK-Preis
        public Int32 p1;              // VK-Preis Stufe 1
        public Int32 p2;              // VK-Preis Stufe 2
        public Int32 p3;              // VK-Preis Stufe 3
        public Int32 p4;              // VK-Preis Stufe 4
        public Int32 credit1;         // Paypoint-Umschlüsselung
        public Int32 cocget;          // Mehrwegbonuscodekennung
        public Int32 cnvplu;          // Reserve
        public Int32 credit2;         // Paypoint-Umschlüsselung

        /// <summary>
        /// Single-bit masks tested against flag; bits 0x2000 to 0x100000 have no constant here.
        /// PL_DR10 occupies the top bit, which the unsigned flag holds as a positive value.
        /// </summary>
        public const UInt32 PL_ENA = 0x00000001;      /* Einerflag: Platz ist belegt */
        public const UInt32 PL_COC = 0x00000002;      /* Einerflag: Schankverlustcode */
        public const UInt32 PL_SU1 = 0x00000004;      /* Einerflag: Summenzähler 1 */
        public const UInt32 PL_SU2 = 0x00000008;      /* Einerflag: Summenzähler 2 */
        public const UInt32 PL_SCH = 0x00000010;      /* Einerflag: Schankware (Füllmenge) */
        public const UInt32 PL_GEW = 0x00000020;      /* Einerflag: Gewichtsware (weitere Eingabe) */
        public const UInt32 PL_FPR = 0x00000040;      /* Einerflag: Preis fest */
        public const UInt32 PL_KAS = 0x00000080;      /* Einerflag: Preis nicht aenderbar */
        public const UInt32 PL_PBO = 0x00000100;      /* Einerflag: Punktebonus */
        public const UInt32 PL_2CR = 0x00000200;      /* Einerflag: 2 Paypoint-Umschlüsselung */
        public const UInt32 PL_EXT = 0x00000400;      /* Einerflag: Verrechnungswert ext. */
        public const UInt32 PL_SPA = 0x00000800;      /* Einerflag: Verrechnungswert Sparte */
        public const UInt32 PL_ZUS = 0x00001000;
        public const UInt32 PL_BON = 0x00200000;      /* Einerflag: Bon fuer Item ausdrucken */
        public const UInt32 PL_DR1 = 0x00400000;      /* Einerflag: Drucker 1 Ausdruck */
        public const UInt32 PL_DR2 = 0x00800000;      /* Einerflag: Drucker 2 Ausdruck */
        public const UInt32 PL_DR3 = 0x01000000;      /* Einerflag: Drucker 3 Ausdruck */
        public const UInt32 PL_DR4 = 0x02000000;      /* Einerflag: Drucker 4 Ausdruck */
        public const UInt32 PL_DR5 = 0x04000000;      /* Einerflag: Drucker 5 Ausdruck */
        public const UInt32 PL_DR6 = 0x08000000;      /* Einerflag: Drucker 6 Ausdruck */
        public const UInt32 PL_DR7 = 0x10000000;      /* Einerflag: Drucker 7 Ausdruck */
        public const UInt32 PL_DR8 = 0x20000000;      /* Einerflag: Drucker 8 Ausdruck */
        public const UInt32 PL_DR9 = 0x40000000;      /* Einerflag: Drucker 9 Ausdruck */
        public const UInt32 PL_DR10 = 0x80000000;     /* Einerflag: Drucker 10 Ausdruck */

        public override SESPAR par { get { return SESPAR.PLUPAR; } }

        /// <summary>
        /// 1000 records with valid indexes 0 to 999 (min 0). With nods false, Read adds no per-node
        /// offset, and it loads size (80) bytes per record.
        /// </summary>
        public static int Anz { get { return 1000; } }
        public override int anz { get { return Anz; } }
        public override int min { get { return 0; } }
        public override Boolean nods { get { return false; } }
        public override int size { get { return 80; } }

        /// <summary>
        /// Resets every field to a blank article numbered from nInd. For nInd 0, Name becomes "**
        /// PLU 0001 **  ", exactly 16 characters, and tasnam is the same text padded to 20. All
        /// four prices start at 100, and sparte starts at 1, which getStammPLU turns into
        /// department index 0.
        /// </summary>
        public override void Default(Int32 nInd)
        {
            nIndex = nInd;
            flag = 0;
            wargrp = 0;
            credit = 0;
            sparte = 1;
            Name = "** PLU " + (nIndex + 1).ToString("0000") + " **  ";
            tasnam = Name.PadRight(20);
            ekpreis = 0;
            p1 = 100;
            p2 = 100;
            p3 = 100;
            p4 = 100;
            credit1 = 0;
            cocget = 0;
            cnvplu = 0;
            credit2 = 0;
        }

        /// <summary>
        /// Reads the fields in the order and with the gaps that toRaw writes them. Starting at byte
        /// 2, and with dword, word and byt taking 4, 2 and 1 bytes, the last field ends at byte 80,
        /// the record size, so raw must hold at least that many bytes.
        /// </summary>
        public override void fromRaw(byte[] raw)
        {
            int pos = 2;

            flag = (UInt32)FileHelper.dword(raw, ref pos);
            wargrp = FileHelper.word(raw, ref pos);
            credit = FileHelper.word(raw, ref pos);
            sparte = FileHelper.byt(raw, ref pos);
            Name = FileHelper.str(raw, ref pos, 16);
            // Skips one byte after the 16-byte name so that tasnam starts at offset 28. The later
            // two-byte skips keep the offsets identical to toRaw.
            pos += 1;
            tasnam = FileHelper.str(raw, ref pos, 20);
            pos += 2;
            ekpreis = FileHelper.dword(raw, ref pos);
            p1 = FileHelper.dword(raw, ref pos);
            p2 = FileHelper.dword(raw, ref pos);
            p3 = FileHelper.dword(raw, ref pos);
            p4 = FileHelper.dword(raw, ref pos);
            credit1 = FileHelper.word(raw, ref pos);
            pos += 2;
            cocget = FileHelper.word(raw, ref pos);
            cnvplu = FileHelper.word(raw, ref pos);
            credit2 = FileHelper.word(raw, ref pos);
        }

        /// <summary>
        /// Writes into a zeroed buffer of size bytes at the same offsets fromRaw reads, so bytes
        /// 0-1 and the skipped gap bytes stay zero.
        /// </summary>
        public override byte[] toRaw()
        {
            Byte[] raw = new Byte[size];
            int pos = 2;

            FileHelper.dword(raw, (Int32)flag, ref pos);
            FileHelper.word(raw, wargrp, ref pos);
            FileHelper.word(raw, credit, ref pos);
            // sparte is narrowed to one byte, so only 0 to 255 round-trip; for example, 300 would
            // be read back as 44.
            FileHelper.byt(raw, (Byte)sparte, ref pos);
            FileHelper.str(raw, Name, ref pos, 16);
            pos += 1;
            FileHelper.str(raw, tasnam, ref pos, 20);
            pos += 2;
            FileHelper.dword(raw, ekpreis, ref pos);
            FileHelper.dword(raw, p1, ref pos);
            FileHelper.dword(raw, p2, ref pos);
            FileHelper.dword(raw, p3, ref pos);
            FileHelper.dword(raw, p4, ref pos);
            FileHelper.word(raw, credit1, ref pos);
            pos += 2;
            FileHelper.word(raw, cocget, ref pos);
            FileHelper.word(raw, cnvplu, ref pos);
            FileHelper.word(raw, credit2, ref pos);

            return raw;
        }

        /// <summary>
        /// Parses the columns toLSV2 writes: flag at 10 as eight hex digits, credit at 18, sparte
        /// at 23, Name at 26, the four prices at 42, 50, 58 and 66, credit1 at 74, and cocget,
        /// cnvplu and credit2 at 84, 89 and 94. The reserve at 79 and the first ten characters are
        /// skipped. wargrp, tasnam and ekpreis are not in the telegram and keep their previous
        /// values. Hex parsing covers all 32 bits (80000000 gives int.MinValue), and the cast
        /// restores the unsigned flag. A string shorter than 99 characters or a non-numeric column
        /// throws.
        /// </summary>
        public override void fromLSV2(string raw)
        {
            // LSV-2 Telegramm

            flag = (UInt32)Int32.Parse(raw.Substring(10, 8), System.Globalization.NumberStyles.HexNumber);
            credit = Int32.Parse(raw.Substring(18, 5));
            sparte = Int32.Parse(raw.Substring(23, 3));
            // Name keeps all 16 characters, including padding; getStammPLU trims it.
            Name = raw.Substring(26, 16);
            p1 = Int32.Parse(raw.Substring(42, 8));
            p2 = Int32.Parse(raw.Substring(50, 8));
            p3 = Int32.Parse(raw.Substring(58, 8));
            p4 = Int32.Parse(raw.Substring(66, 8));
            credit1 = Int32.Parse(raw.Substring(74, 5));
            cocget = Int32.Parse(raw.Substring(84, 5));
            cnvplu = Int32.Parse(raw.Substring(89, 5));
            credit2 = Int32.Parse(raw.Substring(94, 5));
        }

        /// <summary>
        /// Builds a 99-character telegram whose first ten characters are "0005", the channel number
        /// from par and the 1-based article number (nIndex 0 gives "0001"). Each number must be
        /// non-negative and fit its width, five digits for credits and eight for prices, so that
        /// the columns stay where fromLSV2 reads them.
        /// </summary>
        public override string toLSV2()
        {
            string nm = Name;

            // Longer names are cut here and shorter ones are padded below, so the name always
            // fills columns 26 to 41.
            if (Name.Length > 16)
            {
                nm = Name.Substring(0, 16);
            }

            // LSV2-Telegramm
            String ret =
                "0005" +                                            // Satzlänge
                ((int)par).ToString("00") +                         // Kanal
                (nIndex + 1).ToString("0000") +                     // Artikel-Nummer
                flag.ToString("X8") +                               // Flags
                credit.ToString("00000") +                          // Paypoint-Gutschriften
                sparte.ToString("000") +                            // Spartennummer. 1=Alkoholfrei.
                nm.PadRight(16) +                                   // Speisenbezeichnung
                p1.ToString("00000000") +                           // VK-Preis Stufe 1
                p2.ToString("00000000") +                           // VK-Preis Stufe 2
                p3.ToString("00000000") +                           // VK-Preis Stufe 3
                p4.ToString("00000000") +                           // VK-Preis Stufe 4
                credit1.ToString("00000") +                         // Paypoint-Gutschriften
                "00000" +                                           // Reserve ehem. Belegplz.
                cocget.ToString("00000") +                          // Mehrwegbonuscodekennung
                cnvplu.ToString("00000") +                          // Reserve ehem. Cnvplu
                credit2.ToString("00000");                          // Paypoint-Gutschriften
            return ret;
        }

        public override string CsvHeader()
        {
            throw new System.NotImplementedException("SESAM PLUDEF: CsvHeader");
        }

        public override string CsvDaten()
        {
            throw new System.NotImplementedException("SESAM PLUDEF: CsvDaten");
        }
        /// <summary>
        /// Creates a StammPLU for the same index and copies only the flag bits tested below.
        /// ekpreis, tasnam, cocget and cnvplu are not transferred.
        /// </summary>
        public StammPLU getStammPLU()
        {
            StammPLU plu = new StammPLU(nIndex);

            plu.Enable = ((flag & PL_ENA) != 0);
            
            plu.PL_FPR = ((flag & PL_FPR) != 0);
            plu.PL_PR2 = ((flag & PL_SU1) != 0);
            plu.PL_PR4 = ((flag & PL_SU2) != 0);
            plu.PL_STK3KOM = ((flag & PL_GEW) != 0);

            plu.PL_BON = ((flag & PL_BON) != 0);
            plu.PL_DR1 = ((flag & PL_DR1) != 0);
            plu.PL_DR2 = ((flag & PL_DR2) != 0);
            plu.PL_DR3 = ((flag & PL_DR3) != 0);
            plu.PL_DR4 = ((flag & PL_DR4) != 0);
            plu.PL_DR5 = ((flag & PL_DR5) != 0);
            plu.PL_DR6 = ((flag & PL_DR6) != 0);
            plu.PL_DR7 = ((flag & PL_DR7) != 0);
            plu.PL_DR8 = ((flag & PL_DR8) != 0);
            plu.PL_DR9 = ((flag & PL_DR9) != 0);
            plu.PL_DR10 = ((flag & PL_DR10) != 0);

            plu.nWarenGruppe = this.wargrp;
            // The register counts departments from 1, nSparte is the 0-based department index.
            plu.nSparte = this.sparte - 1;
            plu.Display = Name.Trim();
            plu.nPreis1 = this.p1;
            plu.nPreis2 = this.p2;
            plu.nPreis3 = this.p3;
            plu.nPreis4 = this.p4;
            // With PL_2CR set, credit2 holds two counts instead of a third credit value: the low
            // byte is for credit and the high byte for credit1. For example, credit2 0x0302 gives
            // CredStk[0] = 2 and CredStk[1] = 3.
            if ((flag & PL_2CR) != 0)
            {
                plu.CredPlu[0] = this.credit;
                plu.CredPlu[1] = this.credit1;
                plu.CredStk[0] = (credit2 & 0xFF) >> 0;
                plu.CredStk[1] = (credit2 & 0xFF00) >> 8;
            }
            else
            {
                // Without PL_2CR, each positive credit value fills its own slot with count 1, and
                // a zero or negative value leaves the slot untouched. For example, credit 12,
                // credit1 0 and credit2 7 fill slots 0 and 2 only.
                if (credit > 0)
                {
                    plu.CredStk[0] = 1;
                    plu.CredPlu[0] = credit;
                }
                if (credit1 > 0)
                {
                    plu.CredStk[1] = 1;
                    plu.CredPlu[1] = credit1;
                }
                if (credit2 > 0)
                {
                    plu.CredStk[2] = 1;
                    plu.CredPlu[2] = credit2;
                }
            }
            return plu;
        }
    }
}
