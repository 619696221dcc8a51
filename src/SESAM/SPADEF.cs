/*
 * Holds one department (Sparte) record, 20 per file, and converts it between the 32-byte binary
 * form, a fixed-column LSV-2 telegram and a StammSparte object built by getStammSPA. Default
 * supplies a named record with a tax value chosen by index. The private mwstTyp property maps that
 * value to a MwstTyp category when the StammSparte is built.
 */
using System;
using System.Windows.Forms;

namespace Kassa.SESAM
{
    public class SPADEF : Kassa.SESAM.SESAM_defbase
    {
        private UInt32 flag;
        public string Name;
        private Int32 mwst;
        private Int32 bedg;
        private Int32 prst;
        private Int32 alkst;

        /// <summary>
        /// getStammSPA reads only SP_KDR and the printer bits; SP_RECH and SP_EXTR stay in flag but
        /// are not carried over.
        /// </summary>
        private const UInt32 SP_RECH = 0x00000001;     /* Einerflag: ohne Datebon */
        private const UInt32 SP_EXTR = 0x00000002;     /* Einerflag: externer Verwendungzweck */
        private const UInt32 SP_KDR = 0x00200000;      /* Einerflag: Zweitdruck als Kundendruck */
        private const UInt32 SP_DR1 = 0x00400000;      /* Einerflag: Ausdruck auf Drucker 1 */
        private const UInt32 SP_DR2 = 0x00800000;      /* Einerflag: Ausdruck auf Drucker 2 */
        private const UInt32 SP_DR3 = 0x01000000;      /* Einerflag: Ausdruck auf Drucker 3 */
        private const UInt32 SP_DR4 = 0x02000000;      /* Einerflag: Ausdruck auf Drucker 4 */
        private const UInt32 SP_DR5 = 0x04000000;      /* Einerflag: Ausdruck auf Drucker 5 */
        private const UInt32 SP_DR6 = 0x08000000;      /* Einerflag: Ausdruck auf Drucker 6 */
        private const UInt32 SP_DR7 = 0x10000000;      /* Einerflag: Ausdruck auf Drucker 7 */
        private const UInt32 SP_DR8 = 0x20000000;      /* Einerflag: Ausdruck auf Drucker 8 */
        private const UInt32 SP_DR9 = 0x40000000;      /* Einerflag: Ausdruck auf Drucker 9 */
        private const UInt32 SP_DR10 = 0x80000000;     /* Einerflag: Ausdruck auf Drucker 10 */

        public override SESPAR par { get { return SESPAR.SPAPAR; } }

        public override int anz { get { return Anz; } }

        public static int Anz { get { return 20; } }
        public override int min { get { return 0; } }
        public override Boolean nods { get { return false; } }
        public override int size { get { return 32; } }

        /// <summary>
        /// nIndex is set before the check, so an index of 20 or more changes nIndex and then throws
        /// IndexOutOfRangeException. A negative index fails on the name array instead.
        /// </summary>
        public override void Default(Int32 nInd)
        {
            nIndex = nInd;
            if (nIndex >= Anz)
            {
                throw new System.IndexOutOfRangeException("Sparten Default: nIndex = "+nIndex.ToString()+" zu gross");
            }

            // Each name is exactly 16 characters, the width of the name field in both the binary
            // record and the telegram.
            String[] Namen = { "Alkoholfrei     ", "Bier            ", "Wein            ", "Spirituosen     ", "Sekt            ", "Kaffee          ",
                               "Tee             ", "Eis             ", "Küche           ", "Zigaretten      ","Telefon         ", "Diverse         ",
                               "** Sparte 13  **", "** Sparte 14  **","** Sparte 15  **", "** Sparte 16  **","** Sparte 17  **", "** Sparte 18  **",
                               "** Sparte 19  **", "** Sparte 20  **" };

            Name = Namen[(int)nIndex];
            // Tax value by index: 0-6 give 2000, 7-8 give 1000, 9-11 give 2000 and 12-19 give 0.
            // For example, index 7 yields 1000, which mwstTyp reports as Erm1.
            mwst = (nIndex <= 6) ? 2000 : (nIndex <= 8) ? 1000 : (nIndex <= 11) ? 2000 : 0;
            bedg = 0;
            prst = 0;
            alkst = 0;
        }

        /// <summary>
        /// Starting at byte 2, reads flag, the 16-character name, two skipped bytes and four words.
        /// With dword and word taking 4 and 2 bytes, this ends at byte 32, the record size, and
        /// toRaw writes the same layout into a zeroed buffer.
        /// </summary>
        public override void fromRaw(byte[] raw)
        {
            int pos = 2;

            flag = (UInt32)FileHelper.dword(raw, ref pos);
            Name = FileHelper.str(raw, ref pos, 16);
            pos += 2;
            mwst = FileHelper.word(raw, ref pos);
            bedg = FileHelper.word(raw, ref pos);
            prst = FileHelper.word(raw, ref pos);
            alkst = FileHelper.word(raw, ref pos);
        }

        public override byte[] toRaw()
        {
            Byte[] raw = new Byte[size];
            int pos = 2;

            FileHelper.dword(raw, (Int32)flag, ref pos);
            FileHelper.str(raw, Name, ref pos, 16);
            pos += 2;
            FileHelper.word(raw, mwst, ref pos);
            FileHelper.word(raw, bedg, ref pos);
            FileHelper.word(raw, prst, ref pos);
            FileHelper.word(raw, alkst, ref pos);

            return raw;
        }

        /// <summary>
        /// Columns match toLSV2: flag as eight hex digits at 10, the name at 18 to 33, then mwst,
        /// bedg, prst and alkst as five digits at 34, 39, 44 and 49. The first ten characters are
        /// not read, and a string shorter than 54 characters throws. Hex parsing covers all 32
        /// bits, and the cast restores the unsigned flag.
        /// </summary>
        public override void fromLSV2(string raw)
        {
            // LSV-2 Telegramm

            flag = (UInt32)Int32.Parse(raw.Substring(10, 8), System.Globalization.NumberStyles.HexNumber);
            Name = raw.Substring(18, 16);
            mwst = Int32.Parse(raw.Substring(34, 5));
            bedg = Int32.Parse(raw.Substring(39, 5));
            prst = Int32.Parse(raw.Substring(44, 5));
            alkst = Int32.Parse(raw.Substring(49, 5));
        }

        /// <summary>
        /// Produces a 54-character telegram: a ten-character prefix of "0005", the channel number
        /// from par and the 1-based department number, followed by the fields. Each number must be
        /// non-negative and at most five digits so that the columns stay aligned.
        /// </summary>
        public override string toLSV2()
        {
            string nm = Name;

            if (Name.Length > 16)
            {
                nm = Name.Substring(0, 16);
            }

            // LSV2-Telegramm
            String ret =
                "0005" +                                    // Satzlänge
                ((int)par).ToString("00") +                 // Kanal 
                (nIndex + 1).ToString("0000") +             // Sparten-Nummer
                flag.ToString("X8") +                       // Flags
                nm.PadRight(16) +                           // Sparten-Name                    
                mwst.ToString("00000") +                    // Ware MWSt %
                bedg.ToString("00000") +                    // Bed.Geld. EUR
                prst.ToString("00000") +                    // Paypoint Stunde
                alkst.ToString("00000");                    // Paypoint Items
            return ret;
        }
        public override string CsvHeader()
        {
            throw new System.NotImplementedException("SESAM SPADEF: CsvHeader");
        }

        public override string CsvDaten()
        {
            throw new System.NotImplementedException("SESAM SPADEF: CsvDaten");
        }

        /// <summary>
        /// Builds an always-enabled StammSparte for the same index. SP_KDR becomes SP_BON, prst
        /// goes to nGEST and the name loses its padding.
        /// </summary>
        public StammSparte getStammSPA()
        {
            return new StammSparte(nIndex)
            {
                Enable = true,
                SP_BON = ((flag & SP_KDR) != 0),
                SP_DR1 = ((flag & SP_DR1) != 0),
                SP_DR2 = ((flag & SP_DR2) != 0),
                SP_DR3 = ((flag & SP_DR3) != 0),
                SP_DR4 = ((flag & SP_DR4) != 0),
                SP_DR5 = ((flag & SP_DR5) != 0),
                SP_DR6 = ((flag & SP_DR6) != 0),
                SP_DR7 = ((flag & SP_DR7) != 0),
                SP_DR8 = ((flag & SP_DR8) != 0),
                SP_DR9 = ((flag & SP_DR9) != 0),
                SP_DR10 = ((flag & SP_DR10) != 0),
                Display = Name.Trim(),
                nMWST = this.mwst,
                mwstTyp = this.mwstTyp,
                nBEDG = this.bedg,
                nGEST = this.prst,
                nALKST = this.alkst
            };
        }

        /// <summary>
        /// Maps the stored tax value to a category: 2000, 1000, 1300 and 0 each have their own, and
        /// any other value, for example 700, falls to Besonders.
        /// </summary>
        MwstTyp mwstTyp
        {
            get
            {
                switch (mwst)
                {
                    case 2000: return MwstTyp.Normal;
                    case 1000: return MwstTyp.Erm1;
                    case 1300: return MwstTyp.Erm2;
                    case 0: return MwstTyp.Null;
                    default: return MwstTyp.Besonders;
                }
            }
        }
    }
}
