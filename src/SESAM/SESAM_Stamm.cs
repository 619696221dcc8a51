/*
 * Reads single parameter records from a programming file given by name. IsSesam checks that the
 * file exists, is long enough and begins with the expected identifier. Read finds the parameter's
 * six-byte header entry, follows a four-byte pointer from that entry's table to the record and
 * lets the matching record class decode it. Each read opens and closes the file again, so no
 * stream stays open between calls.
 */
using System;
using System.Text;
using System.IO;

namespace Kassa.SESAM
{
    class SESAM_Stamm
    {
        string FileName;
        // Kennung im die Datei (Datei länge mindestens Kennung+Header=Position(DESPAR[0]+48)
        string strFileKennung = "RSC 1.14 - Welsabex SESAM 4 Programmierung ---";

        SESPAR[] partab = new SESPAR[] { SESPAR.SESPAR, SESPAR.KELPAR, SESPAR.SPAPAR, SESPAR.PLUPAR,
            SESPAR.LLGPAR, SESPAR.XSTPAR,SESPAR.BEIPAR,
            SESPAR.GASPAR,SESPAR.KASPAR,SESPAR.DRUPAR,SESPAR.DRHPAR,
            SESPAR.ALDPAR,SESPAR.AABPAR,SESPAR.DESPAR,SESPAR.SWTPAR,
            SESPAR.COCPAR,SESPAR.PWDPAR,SESPAR.PMEPAR,SESPAR.KEYPAR,
            SESPAR.TASPAR,SESPAR.GETPAR,SESPAR.SGEPAR,SESPAR.VOLPAR,
            SESPAR.ALBPAR,SESPAR.LDIPAR,SESPAR.SENPAR,SESPAR.SIOPAR,
            SESPAR.SYBPAR,SESPAR.EXTPAR,SESPAR.DUMPAR};
        /// <summary>
        /// Identifier text cached by IsSesam; once filled, it is not read again for this object.
        /// </summary>
        string strFileHead="";

        public SESAM_Stamm(String Name)
        {
            FileName = Name;
        }

        /// <summary>
        /// Only SESDEF, SPADEF, PLUDEF and KELDEF can be created; any other par throws
        /// ArgumentOutOfRangeException out of Read.
        /// </summary>
        private SESAM_defbase FromPar(SESPAR par)
        {
            if (par == SESPAR.SESPAR) { return new SESAM.SESDEF(); }
            if (par == SESPAR.SPAPAR) { return new SESAM.SPADEF(); }
            if (par == SESPAR.PLUPAR) { return new SESAM.PLUDEF(); }
            if (par == SESPAR.KELPAR) { return new SESAM.KELDEF(); }

            throw new System.ArgumentOutOfRangeException("SESAM_Stamm::FromPar: "+Enum.GetName(typeof(SESPAR),par));
        }

        /// <summary>
        /// Header entry for one parameter type: off is the file position of its pointer table and
        /// anz its entry count, six bytes in all.
        /// </summary>
        struct PARHEAD
        {
            public Int32 off;
            public Int32 anz;

            public static Int32 size { get { return 6; } }

            public void fromRaw(Byte[] bytes)
            {
                off = 0;
                anz = 0;

                // A short buffer yields off 0 and anz 0, which Read treats as no records.
                if (bytes.Length < size)
                {
                    return;
                }

                int pos = 0;
                off = FileHelper.dword(bytes, ref pos);
                anz = FileHelper.word(bytes, ref pos);
            }

            public byte[] toRaw()
            {
                Byte[] raw = new Byte[size];
                int pos = 0;

                FileHelper.dword(raw, off, ref pos);
                FileHelper.word(raw, anz, ref pos);

                return raw;
            }

        }

        /// <summary>
        /// Header entries start at byte 48 and are indexed by the numeric value of par, six bytes
        /// each; for example, a par value of 3 reads bytes 66 to 71.
        /// </summary>
        PARHEAD GetParHead(SESPAR par, Int32 nIndex, Int32 nNode)
        {
            PARHEAD ph;
            ph = new PARHEAD();

            Byte[] ph_buf = new Byte[PARHEAD.size];
            FileStream fs = File.OpenRead(FileName);

            fs.Seek(48 + (int)par * PARHEAD.size, SeekOrigin.Begin);
            fs.Read(ph_buf, 0, ph_buf.Length);

            fs.Close();

            ph.fromRaw(ph_buf);

            return ph;
        }

        /// <summary>
        /// Prüfen ob die Datei eine Sesam-Datei ist
        /// </summary>
        public bool IsSesam()
        {
            // Das File muss existieren
            if (!File.Exists(FileName)) { return false; }
            FileInfo finfo = new FileInfo(FileName);

            // Die minimale Länge muss kleiner sein als die Datei (Kennung + min-Anzahl Einträge in den Header = 500)
            if (finfo.Length < (strFileKennung.Length + (500 * PARHEAD.size))) { return false; }

            // Die Daten über die File brauchen nur einmal ausgelesen und behaltem werden.
            if (strFileHead.Length == 0)
            {
                // Reads as many bytes as the identifier has characters and compares them as UTF-8
                // text.
                FileStream fs = File.OpenRead(FileName);
                Byte[] by = new Byte[strFileKennung.Length];
                // File-Kennung lesen
                fs.Read(by, 0, by.Length);
                fs.Close();

                // make a string of the bytes
                strFileHead = System.Text.Encoding.UTF8.GetString(by);
            }

            // File-Kennung prüfen
            if (strFileHead != strFileKennung) { return false; }

            return true;
        }

        /// <summary>
        /// Aufbauend auf den Kassenbuch "unload filename" Funktionen
        /// </summary>
        public SESAM_defbase Read(SESPAR par, Int32 nIndex, Int32 nNode)
        {
            SESAM_defbase pa = FromPar(par);
            if (pa == null) { return pa; }
            // Valid indexes run from min to min+anz-1, for example 0 to 999 for PLUDEF; anything
            // outside returns null instead of throwing.
            if (nIndex >= (pa.min + pa.anz)) { return null; }
            if (nIndex < pa.min) { return null; }

            Int32 off = 0;
            // get offset in tab
            if (pa.nods)
            {
                // Pointer tables with nods are laid out node after node, 4*anz bytes each. For
                // example, with anz 20, node 2 and index 3, the entry lies 4*20*2 + 3*4 = 172
                // bytes into the table.
                off = 4 * pa.anz * nNode;
            }
            off += nIndex * 4;

            PARHEAD ph = GetParHead(par, nIndex, nNode);
            if (ph.anz == 0) { return null; }

            FileInfo finfo = new FileInfo(FileName);
            // Only the end of the pointer entry is checked against the file length.
            if (finfo.Length < (ph.off + off + 4)) { return null; }

            Byte[] buf = new Byte[4];
            Byte[] par_buf = new Byte[pa.size];

            FileStream fs = File.OpenRead(FileName);
            fs.Seek(ph.off + off, SeekOrigin.Begin);
            fs.Read(buf, 0, buf.Length);

            int pos = 0;
            // The entry holds the absolute file position of the record, from which size bytes are
            // then read.
            UInt32 po = (UInt32)FileHelper.dword(buf, ref pos);

            fs.Seek(po, SeekOrigin.Begin);
            fs.Read(par_buf, 0, par_buf.Length);

            fs.Close();
            pa.fromRaw(par_buf);

            // Set after fromRaw, so the record keeps the index and node it was read from.
            pa.nIndex = nIndex;
            pa.nNode = nNode;

            return pa;
        }
    }
}
