/*
 * Declares a struct of export and processing switches and SESDEF, the single record of the
 * programming file, which carries a name text and two small counters. SESDEF reads its 26-byte
 * binary record or its LSV-2 telegram and writes the three values as one CSV line under the
 * matching header.
 */
using System;
using System.Windows.Forms;

namespace Kassa.SESAM
{
    /// <summary>
    /// Plain carrier of switches. The constructor copies each argument to one field, with
    /// Sesam4Prog passed ninth although it is declared first.
    /// </summary>
    public struct SESAM_ThreadFlags
    {
        public string Sesam4Prog;
        public bool JournalMonatsDatei;
        public bool Journal;
        public bool DetailMonatsDatei;
        public bool Detail;
        public bool TagSpa;
        public bool TagSpaKel;
        public bool MonSpa;
        public bool MonSpaKel;
        public bool Kellner;
        public bool Sparten;
        public bool PLU;

        public SESAM_ThreadFlags(bool _JouMonatlich, bool _Journal,
                                 bool _DetMonatlich, bool _Detail,
                                 bool _TagSpa, bool _TagSpaKel,
                                 bool _MonSpa, bool _MonSpaKel,
                                 string _Sesam4Prog,
                                 bool _Kellner, bool _Sparten, bool _PLU)
        {
            Sesam4Prog = _Sesam4Prog;
            JournalMonatsDatei = _JouMonatlich;
            Journal = _Journal;

            DetailMonatsDatei = _DetMonatlich;
            Detail = _Detail;
            TagSpa = _TagSpa;
            TagSpaKel = _TagSpaKel;
            MonSpa = _MonSpa;
            MonSpaKel = _MonSpaKel;

            Kellner = _Kellner;
            Sparten = _Sparten;
            PLU = _PLU;
        }
    }

    public class SESDEF : Kassa.SESAM.SESAM_defbase
    {
        private String Name;
        private Int32 sesnr;
        private Int32 sesanz;

        public override SESPAR par { get { return SESPAR.SESPAR; } }

        public static int Anz { get { return 1; } }
        public override int anz { get { return Anz; } }
        public override int min { get { return 0; } }
        public override Boolean nods { get { return false; } }
        public override int size { get { return 26; } }

        /// <summary>
        /// Ignores nInd and does not set nIndex; with Anz 1, the only valid index is 0.
        /// </summary>
        public override void Default(Int32 nInd)
        {
            Name = "Die - Kassa  V 1.xx";
            sesnr = 0;
            sesanz = 0;
        }

        /// <summary>
        /// Reads from byte 1: a 20-character name, one skipped byte, then two words. Given two
        /// bytes per word, this ends at byte 26, the record size, and toRaw writes the same layout.
        /// </summary>
        public override void fromRaw(byte[] raw)
        {
            int pos = 1;

            Name = FileHelper.str(raw, ref pos, 20);
            pos += 1;
            sesnr = FileHelper.word(raw, ref pos);
            sesanz = FileHelper.word(raw, ref pos);
        }

        public override byte[] toRaw()
        {
            Byte[] raw = new Byte[size];
            int pos = 1;

            FileHelper.str(raw, Name, ref pos, 20);
            pos += 1;
            FileHelper.word(raw, sesnr, ref pos);
            FileHelper.word(raw, sesanz, ref pos);

            return raw;
        }

        /// <summary>
        /// Reads the name from columns 10 to 29 and the two counters as two-digit numbers at 30 and
        /// 32, so the string needs at least 34 characters or Substring throws.
        /// </summary>
        public override void fromLSV2(string raw)
        {
            // LSV-2 Telegramm

            Name = raw.Substring(10, 20);
            sesnr = Int32.Parse(raw.Substring(30, 2));
            sesanz = Int32.Parse(raw.Substring(32, 2));
        }

        public override string toLSV2()
        {
            throw new System.NotImplementedException("SESAM SESDEF toLSV2");
        }

        public override string CsvHeader()
        {
            return "Version;Platine;Anzahl-Platinen";
        }

        /// <summary>
        /// Columns follow the CsvHeader order, and Name is written as stored, including any
        /// padding.
        /// </summary>
        public override string CsvDaten()
        {
            return Name + ";" + sesnr.ToString() + ";" + sesanz.ToString();
        }
    }
}
