/*
 * Queues command lines for the dispensing systems (Schank) in one text file per system and keeps
 * their coffee credit counters. Each FileSchank instance works on the file named in FileName.
 * addLast and addFirst put lines into it, getFirst reads or removes the oldest line, and
 * addLast(Bon) turns a booked Bon into the line format of the configured protocol. GICAR counters
 * live in the static 32-byte KaffeeCreditBuff, which is loaded from and stored to a .credit file
 * under KaffeeCreditLock, while CSI counters are summed from A and S lines by getCSIStk. EinzelBon
 * works the other way: it turns a request from a dispensing system into a Bon that is printed as a
 * receipt or added to an open table. InitSchankProt fills at most four entries of
 * Globals.SchankBons, and SchankLoeschen and TischLoeschenAnlegen return false for every entry it
 * left null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

namespace Kassa
{
    /// <summary>
    /// Sammlung von Funktionen zum Datei lesen und speichern für die Schankprotokolle
    /// </summary>
    public class FileSchank
    {
        private const int ERROR_SHARING_VIOLATION = -2147024864;

        /// <summary>
        /// Path of the FIFO or credit file this instance works on. When it is null or empty,
        /// addLast, addFirst, getFirst, getCSIStk and wr_CrdDisplay return without touching any
        /// file.
        /// </summary>
        public string FileName;
        /// <summary>
        /// Configuration of the dispensing system this instance belongs to. The default constructor
        /// leaves it null, and addLast(Bon), wr_Display and LogCSI_Stueck read it without a null
        /// check.
        /// </summary>
        public StammSchank schank;

        /// <summary>
        /// Returns "" when the system number has no configuration or the system is disabled or
        /// absent. Otherwise it returns a path in LfdPath built from the Mandant, the work station
        /// and the 1-based system number. Example: nSchank 0 with an empty WorkStation gives
        /// Mandant + "_" + MachinePC + "_1.credit".
        /// </summary>
        public static string KaffeeCreditFile(int nSchank)
        {
            var schank = Globals.StammDaten.getStammSchank(nSchank, false);
            if (schank == null) return "";
            if (!schank.Enable || !schank.Exist) return "";
            // An empty WorkStation means the system is attached to this machine, so the machine
            // name is used in the file name.
            string platine = schank.WorkStation.Length == 0 ? Globals.MachinePC : schank.WorkStation;
            return Path.Combine(Globals.LfdPath, Globals.Mandant + string.Format("_{0}_{1}.credit", platine, nSchank + 1));
        }

        /// <summary>
        /// Lesen der Kaffee-Credits aus der Datei
        /// </summary>
        /// <param name="strFileName">Name der Credit-Datei</param>
        public static void ReadKaffeeCredit(string strFileName)
        {
            // A missing file means no credits yet, so the buffer is zeroed before the file is
            // created empty by the open below. Without this the buffer would keep the counters of
            // whatever file was read last.
            if (!File.Exists(strFileName))
            {
                for (int i = 0; i < KaffeeCreditBuff.Length; i++)
                    KaffeeCreditBuff[i] = 0;

                // The directory has to exist before File.Open with OpenOrCreate can create the
                // file. When creating it fails, the method returns and the zeroed buffer stays as
                // it is.
                string dir = Path.GetDirectoryName(strFileName);
                try
                {
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                }
                catch (Exception e)
                {
                    Globals.KassaLog.Error("FileSchank.cs AddKaffeeCredit: " + e.Message + "\n" + dir);
                    return;
                }
            }
            // FileShare.None makes the open fail with an IOException while any other handle is
            // open. This method does not catch that exception, so it reaches the caller;
            // AddKaffeeCredit catches and logs it.
            Stream stream = File.Open(strFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            if (stream == null)
                return;
            // Fills the buffer from the start of the file. A file shorter than 32 bytes leaves the
            // remaining bytes at their earlier values.
            stream.Read(KaffeeCreditBuff, 0, KaffeeCreditBuff.Length);
            stream.Close();
        }
        /// <summary>
        /// Serialises every read-modify-write of KaffeeCreditBuff and of the credit file across
        /// AddKaffeeCredit, WriteKaffeeCredit and PickKaffeeCredit. ReadKaffeeCredit does not take
        /// the lock itself and is called from inside it.
        /// </summary>
        public static readonly object KaffeeCreditLock = new object();
        /// <summary>
        /// Sixteen 16-bit counters stored big-endian: slot n uses byte 2n for the high byte and
        /// byte 2n+1 for the low byte. Example: slot 3 holding 300 has byte 6 = 0x01 and byte 7 =
        /// 0x2C.
        /// </summary>
        public static byte[] KaffeeCreditBuff = new byte[32];
        /// <summary>
        /// Stores the whole buffer back over the first 32 bytes of an existing credit file. It does
        /// nothing when the file is missing or shorter than the buffer, so it never creates a file.
        /// </summary>
        public static void WriteKaffeeCredit(string strFileName)
        {
            if (!File.Exists(strFileName))
                return;
            FileInfo fi = new FileInfo(strFileName);
            if (fi.Length < KaffeeCreditBuff.Length)
                return;
            lock (FileSchank.KaffeeCreditLock)
            {
                try
                {
                    Stream stream = File.Open(strFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    if (stream != null)
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        stream.Write(KaffeeCreditBuff, 0, KaffeeCreditBuff.Length);
                        stream.Close();
                    }
                }
                catch (Exception e)
                {
                    // The HRESULT is logged together with the exception type, so sharing conflicts
                    // can be told apart from other I/O failures in both logs.
                    int hRes = System.Runtime.InteropServices.Marshal.GetHRForException(e);
                    Globals.KassaLog.Error(string.Format("WriteKaffeeCredit File.Open({0}): HRES = {1} {2} {3}", strFileName, hRes, e.GetType(), e.Message));
                    Globals.SchankLog.Error(string.Format("WriteKaffeeCredit File.Open({0}): HRES = {1} {2} {3}", strFileName, hRes, e.GetType(), e.Message));
                }
            }
        }

        /// <summary>
        /// Adds nStk (negative for a storno) to one credit slot and returns the new count. The
        /// result is 0 when the directory cannot be created or the file cannot be opened, because
        /// the catch leaves nCredit unchanged.
        /// </summary>
        public static int AddKaffeeCredit(string strFileName, int nPlu, int nStk)
        {
            int nCredit = 0;

            if (!File.Exists(strFileName))
            {
                string dir = Path.GetDirectoryName(strFileName);
                try
                {
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                }
                catch (Exception e)
                {
                    Globals.KassaLog.Error("FileSchank.cs AddKaffeeCredit: " + e.Message + "\n" + dir);
                    return 0;
                }
            }
            lock (FileSchank.KaffeeCreditLock)
            {
                try
                {
                    // The credits are read from the file first, so a cleared (deleted) file
                    // starts again at zero.
                    ReadKaffeeCredit(strFileName);
                    Stream stream = File.Open(strFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    if (stream != null)
                    {
                        // Only 16 slots exist, so the product number is reduced to 0..15. For
                        // example, 17 becomes slot 1.
                        nPlu &= 15;
                        // Example: bytes 0x00 and 0x05 give 5. Adding nStk = -7 gives -2, which
                        // the check below clamps to 0, so a storno never drives a slot negative.
                        nCredit = (KaffeeCreditBuff[nPlu << 1] << 8) + KaffeeCreditBuff[((nPlu << 1) + 1)];
                        nCredit += nStk;
                        if (nCredit < 0)
                            nCredit = 0;
                        // The byte split keeps only the low 16 bits of nCredit. A sum above 65535
                        // is therefore stored modulo 65536, while the full value is returned.
                        KaffeeCreditBuff[nPlu << 1] = (byte)((nCredit >> 8) & 0xff);
                        KaffeeCreditBuff[((nPlu << 1) + 1)] = (byte)(nCredit & 0xff);
                        // Rewinding is required because ReadKaffeeCredit used its own stream. This
                        // stream is at position 0 anyway, and the seek keeps the write at the
                        // start of the file.
                        stream.Seek(0, SeekOrigin.Begin);
                        stream.Write(KaffeeCreditBuff, 0, KaffeeCreditBuff.Length);
                        stream.Close();
                    }
                }
                catch (Exception e)
                {
                    int hRes = System.Runtime.InteropServices.Marshal.GetHRForException(e);
                    Globals.KassaLog.Error(string.Format("AddKaffeeCredit File.Open({0}): HRES = {1} {2} {3}", strFileName, hRes, e.GetType(), e.Message));
                    Globals.SchankLog.Error(string.Format("AddKaffeeCredit File.Open({0}): HRES = {1} {2} {3}", strFileName, hRes, e.GetType(), e.Message));
                }
            }

            return nCredit;
        }

        /// <summary>
        /// Takes nStk units from one slot of the in-memory buffer only; the file is not written
        /// here. When the result would be negative, the slot keeps its value and the negative
        /// number is returned. Example: slot holds 1 and nStk is 2, so the method returns -1 and
        /// the slot stays 1.
        /// </summary>
        public static int PickKaffeeCredit(string strFileName, int nPlu, int nStk = 1)
        {
            int nCredit = 0;

            lock (FileSchank.KaffeeCreditLock)
            {
                nPlu &= 15;
                nCredit = (KaffeeCreditBuff[nPlu << 1] << 8) + KaffeeCreditBuff[((nPlu << 1) + 1)];
                nCredit -= nStk;
                if (nCredit >= 0)
                {
                    KaffeeCreditBuff[nPlu << 1] = (byte)((nCredit >> 8) & 0xff);
                    KaffeeCreditBuff[((nPlu << 1) + 1)] = (byte)(nCredit & 0xff);
                }
            }

            return nCredit;
        }

        /// <summary>
        /// Shows up to eight non-zero counters on the serial display linked to this system. It does
        /// so only when that display is of type Kaffee. Entry i is labelled with KaffeeName[i], or
        /// with "T" plus i+1 when that name is empty.
        /// </summary>
        void wr_Display(int[] arrStk)
        {
            StammDisplay display;
            SeriellDisplay port = Globals.Display.getDisplay(schank.Display, out display);
            if (port == null || display == null) return;
            if (display.dispType != StammDisplay.DispType.Kaffee) return;

            port.Clear();

            List<string> aAnzeige = new List<string>();

            int nSpalten = display.Spalten;
            // In two-value mode two entries share one display line, so each gets half the columns.
            if (schank.Disp_2Val) nSpalten /= 2;

            for (int i = 0; i < 8 && i < arrStk.Length; i++)
            {
                if (0 == arrStk[i]) continue;
                string strAnzeige = "";
                string strStk = string.Format("{0}", arrStk[i]);
                // Leaves room for the number, one separating space, and in two-value mode the
                // space that joins the pair. Example: 20 columns and count 12 give nWert 17, so
                // the name is cut to 17, padded to 18, and "12" fills the line to 20. In two-value
                // mode 10 columns give nWert 6, an entry of 9 characters, and a joined line of 19.
                int nWert = nSpalten - strStk.Length - 1 - (schank.Disp_2Val ? 1 : 0);
                if (string.IsNullOrEmpty(schank.KaffeeName[i]))
                    strAnzeige = string.Format("T{0}:", i + 1);
                else
                    strAnzeige = schank.KaffeeName[i];
                if (strAnzeige.Length > nWert)
                    strAnzeige = strAnzeige.Substring(0, nWert);
                strAnzeige = strAnzeige.PadRight(nWert + 1);
                aAnzeige.Add(strAnzeige + strStk);
            }

            try
            {
                string strLine = "";
                // i counts display lines and n counts entries. In two-value mode n advances twice
                // per line, so an odd last entry ends up on a line of its own.
                for (int i = 0, n = 0; i < display.Zeilen && n < aAnzeige.Count; i++, n++)
                {
                    strLine = aAnzeige[n];
                    if (schank.Disp_2Val)
                    {
                        n++;
                        if (n < aAnzeige.Count)
                            strLine += " " + aAnzeige[n];
                    }
                    port.WriteLine(i, strLine);
                }
            }
            catch (Exception e)
            {
                Log(string.Format("FileSchank::wr_Display() Display:{0}, {1}: {2}", schank.Display, display.ComPort, e.Message));
            }
        }

        public void wr_CIGDisplay()
        {
            // Eight counters, one for each entry wr_Display can show.
            int[] parrStk = new int[8];

            int[] art = new int[8];
            for (int i = 0; i < art.Length && i < schank.KaffeeDoppel.Length; i++)
            {
                art[i] = schank.KaffeeDoppel[i];
            }

            try
            {
                for (int i = 0; i < KaffeeCreditBuff.Length && i < parrStk.Length; i++)
                {
                    // The loop stops at 8 entries because parrStk has length 8, so only the slots
                    // of products 1 to 8 are shown.
                    int nCredit = (KaffeeCreditBuff[(i + 1) << 1] << 8) + KaffeeCreditBuff[(((i + 1) << 1) + 1)];
                    parrStk[i] = nCredit;
                }

                // Zero counters are skipped by wr_Display, so only products with credit appear.
                wr_Display(parrStk);
            }
            catch (Exception e)
            {
                Log("FileSchank::wr_CIGDisplay() " + e.Message);
            }

        }

        /// <summary>
        /// Forwards to logDelegate when one has been set; otherwise the message is dropped.
        /// </summary>
        static void Log(string strFormat, params object[] args)
        {
            if (logDelegate != null)
            {
                logDelegate(strFormat, args);
            }
        }

        /// <summary>
        /// Set from outside this class; every error path here depends on it for output.
        /// </summary>
        public static LogFormat logDelegate;

        /// <summary>
        /// Fills the two leading and two trailing arguments of the delegate with empty strings and
        /// passes the rest through.
        /// </summary>
        static void LogAktiv(string Aktion, string Wert, object Bediener = null, string Bereich = "", object PLU = null, string Menge = "", string Text = "", string Disp = "")
        {
            if (logAktivDelegate != null)
            {
                logAktivDelegate("", "", Aktion, Wert, Bediener, Bereich, PLU, Menge, Text, Disp, "", "");
            }
        }
        public static LogAktiv logAktivDelegate;

        /// <summary>
        /// Prefixes the message with the system index and passes the ComPort of that system as the
        /// first argument, or "" when the system has no configuration.
        /// </summary>
        static void LogSchank(int nIndex, string strLog)
        {
            string platine = Globals.StammDaten.getStammSchank(nIndex, false)?.ComPort ?? "";

            if (logSchankDelegate != null)
            {
                logSchankDelegate(platine, string.Format("{0}: {1}", nIndex, strLog));
            }
        }
        public static LogSchank logSchankDelegate;

        /// <summary>
        /// Appends the CSI totals to strMeldung as 1-based product:count pairs, or "leer" when
        /// every total is zero. Example: totals 3 for product 1 and 2 for product 5 give "... CSI -
        /// RestStück 1:3 5:2".
        /// </summary>
        void LogCSI_Stueck(int nIndex, string strMeldung)
        {
            int[] rest = getCSIStk();
            string strSave = strMeldung + " CSI - RestStück";
            if (rest?.Count() > 0)
            {
                bool bLeer = true;
                for (int i = 0; i < rest.Count(); i++)
                {
                    if (rest[i] != 0)
                    {
                        strSave += string.Format(" {0}:{1}", i + 1, rest[i]);
                        bLeer = false;
                    }
                }
                if (bLeer) strSave += " leer";
            }
            else
                strSave += " leer";

            LogSchank(schank.Index, strSave);
        }

        public FileSchank()
        {
            FileName = "";
            schank = null;
        }

        /// <summary>
        /// The file is not opened here; every method opens and closes it on each call.
        /// </summary>
        public FileSchank(string _FileName, StammSchank _schank)
        {
            FileName = _FileName;
            schank = _schank;
        }

        #region Ablage
        /// <summary>
        /// hänge eine Zeile an die Datei an
        /// </summary>
        /// <param name="str">Zeileninhalt</param>
        public void addLast(string str, string strLog = "")
        {
            // Appends str as one UTF-8 line without a byte order mark, and creates the file with
            // CreateNew when it does not exist yet. Failures are only logged, so the caller cannot
            // tell whether the line was written.
            if (FileName == null || FileName.Length == 0) return;

            try
            {
                FileMode mode = FileMode.Append;
                if (!File.Exists(FileName)) mode = FileMode.CreateNew;

                // FileShare.None keeps readers such as getFirst out while the line is being
                // appended.
                Stream st = SafeReadWrite.Open(FileName, mode, FileAccess.Write, FileShare.None);
                if (st != null)
                {
                    StreamWriter stw = new StreamWriter(st, new System.Text.UTF8Encoding(false));
                    stw.WriteLine(str);
                    stw.Flush();
                    stw.Close();
                }
            }
            catch (Exception e)
            {
                Log(string.Format("FileSchank({0})::addLast({1}) {2}\n{3}", FileName, str, e.Message, e.StackTrace));
            }
        }

        /// <summary>
        /// Puts str in front of the existing content. It reads every line, rewinds, writes str
        /// followed by the old lines, then truncates. Empty lines in the old content are dropped
        /// during the rewrite.
        /// </summary>
        public void addFirst(string str, string strLog = "")
        {
            if (FileName == null || FileName.Length == 0) return;
            try
            {
                List<string> tmpList = new List<string>();
                Stream st = SafeReadWrite.Open(FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                if (st != null)
                {
                    StreamReader strReader = new StreamReader(st);

                    string strText = string.Empty;
                    while ((strText = strReader.ReadLine()) != null)
                    {
                        if (strText.Length == 0) continue;
                        tmpList.Add(strText);
                    }

                    st.Seek(0, SeekOrigin.Begin);
                    StreamWriter stw = new StreamWriter(st, new System.Text.UTF8Encoding(false));
                    stw.WriteLine(str);
                    tmpList.ForEach(s =>
                    {
                        stw.WriteLine(s);
                    });
                    stw.Flush();
                    // The new content can be shorter than the old one once empty lines are gone.
                    // Without truncating at the writer's position, old bytes would stay at the end
                    // of the file.
                    st.SetLength(st.Position);
                    stw.Close();
                    st.Close();
                }
            }
            catch (Exception e)
            {
                Log(string.Format("FileSchank({0})::addFirst({1}) {2}\n{3}", FileName, str, e.Message, e.StackTrace));
            }
        }
        #endregion

        #region add Bon
        /// <summary>
        /// Remembers the PLU last booked by EinzelBon, so a following BEILAGE request can take its
        /// print flags. A Sparte booking clears it. It is static, so the value is shared by all
        /// systems.
        /// </summary>
        static StammPLU lastPlu = null;
        /// <summary>
        /// Bon in die Datei schaufeln
        /// </summary>
        /// <param name="bon">NEO-Bon (wird entsprechend des Protokoll angepasst)</param>
        public void addLast(Bon bon)
        {
            // The unsigned count drives the per-unit loops of ELCON and E_Prot and the TBT
            // single-unit check. The SESAM line and the TBT count still use bon.Stk with its sign.
            int nStk = bon.Stk;
            if (nStk < 0)
                nStk = 0 - nStk;

            // Only SESAM transmits bon end and short lines; for every other protocol such lines
            // end the method here.
            if (schank.Protokoll != StammSchank.Prot.SESAM)
            {
                if (bon.ZeileArt == Bon.Zeile.BonEnde || bon.ZeileArt == Bon.Zeile.BonKurz) return;
            }

            // With credit turned off for this system, nothing is queued for any protocol.
            if (!schank.Credit) return;

            if (schank.Protokoll == StammSchank.Prot.SESAM)
            {
                // Bits 0-1 hold the article type (3 PLU, 2 Sparte, 1 Beilage). Bits 5 and 6 mark
                // head and end of print. Bit 12 marks that printer flags follow. Bits 8, 9 and 15
                // to 17 carry the Bon flags set below. Bit positions from 22 upward come from
                // PL_DRUCK_FL; see GetSchankDrucker.
                UInt32 FLAGS = 0;
                if (bon.ZeileArt != Bon.Zeile.BonEnde && bon.ZeileArt != Bon.Zeile.BonKurz)
                {
                    if (bon.TPLU_RC) FLAGS |= 3;
                    else if (bon.TSPA_RC) FLAGS |= 2;
                    else if (bon.TBEI_RC) FLAGS |= 1;
                }
                if (bon.PL_DRUCK_FL != 0)
                {
                    if (bon.PL_HEAD) FLAGS |= (1 << 5);
                    if (bon.PL_END) FLAGS |= (1 << 6);

                    FLAGS |= 0x1000;
                    FLAGS |= bon.PL_DRUCK_FL;
                }
                if (bon.ZeileArt != Bon.Zeile.BonEnde && bon.ZeileArt != Bon.Zeile.BonKurz)
                {
                    if (bon.TSPAR_RC) FLAGS |= (1 << 15);
                    if (bon.TCRED_RC) FLAGS |= (1 << 16);        // Credit -> Aufzaehlen / Storno
                    if (bon.TSTOR_RC) FLAGS |= (1 << 8);        // Positionsstorno
                    if (bon.TSTOE_RC) FLAGS |= (1 << 9);
                    if (bon.TGAST_RC) FLAGS |= (1 << 17);
                }

                // The PLU takes the low 10 bits, and the node or group assignment is shifted into
                // bits 10-15 below.
                int nPlu = bon.Plu & 0x3ff;                      // bis zu 1023 Plus

                int nNode = 0;
                int nZuord = 0;
                // With SESAM_AddPlatine the node or group is offset by the selling point of the
                // Bon, and the node takes precedence when both are set. Otherwise the configured
                // node takes bits 0-3 and the group bits 4-5. Example: CRD_Node 2, VK_Stelle 3 and
                // Plu 25 give nZuord 4 and nPlu 4121, written as "04121".
                if (schank.SESAM_AddPlatine)
                {
                    if (schank.CRD_Node > 0)
                    {
                        nZuord = (schank.CRD_Node + (bon.VK_Stelle - 1)) & 0xf;
                    }
                    else
                    {
                        if (schank.CRD_Gruppe > 0)
                            nZuord = ((schank.CRD_Gruppe + (bon.VK_Stelle - 1)) & 0x3) << 4;
                    }
                }
                else
                {
                    nZuord = schank.CRD_Node & 0xf;
                    nZuord |= (schank.CRD_Gruppe << 4) & 0x30;
                }

                nPlu |= nZuord << 10;

                // A negative value gets one digit less, so the sign keeps the field at 5
                // characters; for example, -3 becomes "-0003". The amount field works the same way
                // with 8 characters.
                string strStk = bon.Stk >= 0 ? string.Format("{0:00000}", bon.Stk):
                                               string.Format("{0:0000}", bon.Stk);
                string strBetr = bon.BetragGesamt >= 0 ? string.Format("{0:00000000}", bon.BetragGesamt) :
                                                         string.Format("{0:0000000}", bon.BetragGesamt);

                // The line holds the node as two hex digits, a fixed "07", the flags as 8 hex
                // digits, then waiter (3), Sparte+1 (3), area number (5), count (5), PLU with
                // assignment (5) and amount (8). nNode stays 0, so every line starts with "0007".
                string strFifo = string.Format("{0:X02}07{1:X08}{2:000}{3:000}{4:00000}{5}{6:00000}{7}",
                                    nNode,
                                    FLAGS,
                                    bon.Bediener,
                                    bon.Sparte + 1,
                                    bon.bereich.nNum,
                                    strStk,
                                    nPlu,
                                    strBetr);

                // Readable form of the same booking, handed to addLast as its log text.
                string strPlu = string.Format("Node:{0} Flag:{1:X08} Kel:{2} Spa:{3} {4} Stk:{5} Plu:{6} '{7}' Betrag:{8}",
                                nNode,
                                FLAGS,
                                bon.Bediener,
                                bon.Sparte + 1,
                                bon.bereich.Name,
                                bon.strStk,
                                bon.Plu & 0x3ff,
                                bon.Display,
                                helper.Ziff2Komm(bon.BetragGesamt, ','));

                addLast(strFifo, strPlu);
            }


            // For GICAR, FileName is already the .credit path set by InitSchankProt, so
            // ChangeExtension points at the same file. Only credit bons for PLU 1..15 are counted,
            // and a storno subtracts the count.
            if (schank.Protokoll == StammSchank.Prot.GICAR)
            {
                if (!bon.TCRED_RC) return;
                if (bon.Plu > 15) return;  // 1..15

                int nCrdPlu = bon.Plu;

                string strPLU = "Credit "
                    + (bon.TSTOR_RC ? "Storno" : "Aufzaehlen")
                    +" Plu:" + bon.Plu.ToString() +" "+ bon.Display + " Stk:1 Kel:" + bon.Bediener.ToString();

                FileSchank.AddKaffeeCredit(System.IO.Path.ChangeExtension(this.FileName, "credit")
                    , nCrdPlu, bon.TSTOR_RC ? 0 - bon.Stk : bon.Stk);

                // The display and the port monitor are refreshed right after the counter changes.
                wr_CrdDisplay();

                Globals.MainFormPtr.PortMonitor?.zeigeKaffeCredits();
            }

            if (schank.Protokoll == StammSchank.Prot.CSI)
            {
                if (!bon.TCRED_RC) return;
                string strPLU = "Credit " + (bon.TSTOR_RC ? "Storno" : "Aufzaehlen") + " Plu:" + bon.Plu.ToString() + " " + bon.Display + " Stk:1 Kel:" + bon.Bediener.ToString();
                // A storno is queued only when enough credit is left. When the product maps to a
                // double product (n2 > 0), the counted units cover half as many portions. Example:
                // 5 units on the double slot allow a storno of at most 2.
                if (bon.TSTOR_RC)
                {
                    int n, n2;
                    n = this.has_CSICredit(bon.Plu % 1000, out n2);
                    if (n2 > 0) n >>= 1;
                    if (n < bon.Stk) return;
                }

                // Queues "A" or "S" followed by a space, the 3-digit product and the 3-digit
                // count, such as "A 025,002". This is the format DecodeCSI and getCSIStk read
                // back.
                this.addLast(string.Format(string.Format("{0} {1:000},{2:000}", bon.TSTOR_RC ? 'S' : 'A', bon.Plu % 1000, bon.Stk)), strPLU);
                LogCSI_Stueck(schank.Index, "add last");

                wr_CrdDisplay();

                Globals.MainFormPtr.PortMonitor?.zeigeKaffeCredits();
            }

            if (schank.Protokoll == StammSchank.Prot.ELCON)
            {
                if (!bon.TCRED_RC) return;
                string strPLU = "Credit "
                    + (bon.TSTOR_RC ? "Storno" : "Aufzaehlen")
                    + " Plu:" + bon.Plu.ToString() + " " + bon.Display + " Stk:1 Kel:" + bon.Bediener.ToString();
                // ELCON takes one line per unit. Without AutoCredit the line is "K" or "C"
                // (storno) plus the 3-digit PLU. With AutoCredit it is "K" plus "K" or "S", the
                // PLU and the waiter with 3 or 2 digits.
                for (int i = 0; i < nStk; i++)
                {
                    if (!schank.EPROT_AutoCredit)
                        addLast(string.Format("{0}{1:000}", bon.TSTOR_RC ? 'C' : 'K', bon.Plu % 1000), strPLU);
                    else if (schank.EPROT_Kel3stellig)
                        addLast(string.Format("K{0}{1:000}{2:000}", bon.TSTOR_RC ? 'S' : 'K', (bon.Plu % 1000), bon.Bediener), strPLU);
                    else
                        addLast(string.Format("K{0}{1:000}{2:00}", bon.TSTOR_RC ? 'S' : 'K', (bon.Plu % 1000), bon.Bediener % 100), strPLU);
                }
            }

            if (schank.Protokoll == StammSchank.Prot.E_Prot)
            {
                string strPluBuch = "Credit "
                    + (bon.TSTOR_RC ? "Storno" : "Aufzaehlen")
                    + " Plu:" + bon.Plu.ToString() + " " + bon.Display + " Stk:" + bon.strStk + " Kel:" + bon.Bediener.ToString();
                string strPLU = "Credit "
                    + (bon.TSTOR_RC ? "Storno" : "Aufzaehlen")
                    + " Plu:" + bon.Plu.ToString() + " " + bon.Display + " Stk:1 Kel:" + bon.Bediener.ToString();
                // Both log strings are built before this check, so non-credit bons leave the
                // method here without writing anything.
                if (!bon.TCRED_RC) return;

                // With four digits the full PLU is used, not the PLU modulo 1000.
                string strPluValue = schank.EPROT_Plu3stellig ? string.Format("{0:000}", bon.Plu % 1000) : string.Format("{0:0000}", bon.Plu);
                string strKelValue = schank.EPROT_Kel3stellig ? string.Format("{0:000}", bon.Bediener) : string.Format("{0:00}", bon.Bediener);
                // A credit count with neither AutoCredit nor storno is sent as a single "K" line
                // carrying the 4-digit count before the PLU. Example: 3 of PLU 25 give "K0003025".
                // All other cases send one line per unit.
                if(schank.EPROT_CrdStk && !schank.EPROT_AutoCredit && !bon.TSTOR_RC)
                    addLast(string.Format("K{0:0000}{1}", nStk, strPluValue), strPluBuch);
                else
                {
                    for (int i = 0; i < nStk; i++)
                    {
                        if (!schank.EPROT_AutoCredit)
                            addLast(string.Format("{0}{1}", bon.TSTOR_RC ? 'S' : 'K', strPluValue), strPLU);
                        else
                            addLast(string.Format("{0}{1}{2}", bon.TSTOR_RC ? 'q' : 'Q', strKelValue, strPluValue), strPLU);
                    }
                }
            }

            if (schank.Protokoll == StammSchank.Prot.TBT)
            {
                // TBT queues no storno lines at all.
                if (bon.TSTOR_RC) return;

                // A single unit is sent without a count, for example "K#12;BF25". For any other
                // count, ":" and bon.Stk are appended.
                if (nStk == 1)
                {
                    addLast(
                        string.Format("K#{0};BF{1}", bon.Bediener, bon.Plu),
                        "Credit Aufzaehlen K:" + bon.Bediener.ToString() + " Plu:" + bon.Plu.ToString() + " " + bon.Display
                        );
                }
                else
                {
                    addLast(
                        string.Format("K#{0};BF{1}:{2}", bon.Bediener, bon.Plu, bon.Stk),
                        "Credit Aufzaehlen K:" + bon.Bediener.ToString() + " Plu:" + bon.Plu.ToString() + " " + bon.Display +" Stk:"+ bon.strStk
                        );
                }
            }

        }
        #endregion

        #region get First Bon
        /// <summary>
        /// Lesen der ersten Zeile des Fifo-Inhalts
        /// </summary>
        /// <param name="bDelete">true === erste Zeile wird aus dem Fifo gelöscht</param>
        /// <returns>gelesene Zeile</returns>
        public string getFirst(bool bDelete)
        {
            // Returns null when there is no file name, no file or an empty file. It returns ""
            // when the file holds only empty lines or the read fails, and otherwise the first
            // non-empty line. With bDelete that line is removed from the file, and without it the
            // file is left as it is.
            string strFirst = "";
            List<string> tmpList = new List<string>();

            if (FileName == null || FileName.Length == 0) return null;

            if (!File.Exists(FileName)) return null;

            FileInfo fi = new FileInfo(FileName);
            if (fi.Length == 0) return null;

            try
            {

                Stream st = SafeReadWrite.Open(FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                if (st != null)
                {
                    StreamReader str = new StreamReader(st);

                    bool bFirst = true;
                    string strText = string.Empty;
                    while ((strText = str.ReadLine()) != null)
                    {
                        if (strText.Length == 0) continue;
                        if (bFirst)
                        {
                            strFirst = strText;
                            bFirst = false;
                            // Without delete, reading stops at the first line. With delete, every
                            // later non-empty line is kept for the rewrite.
                            if (bDelete) continue;
                            break;
                        }

                        if (bDelete) tmpList.Add(strText);
                    }
                    // The file is rewritten only when a line was actually taken. Empty lines after
                    // it are dropped by the rewrite.
                    if (bDelete && !bFirst)
                    {
                        st.Seek(0, SeekOrigin.Begin);
                        StreamWriter stw = new StreamWriter(st, new System.Text.UTF8Encoding(false));
                        for (int i = 0; i < tmpList.Count; i++)
                        {
                            stw.WriteLine(tmpList[i]);
                        }
                        stw.Flush();
                        // The remaining content is shorter by at least the removed line, so the
                        // file is cut at the end of what was written.
                        st.SetLength(st.Position);
                        stw.Close();
                    }

                    st.Close();
                }

            }
            catch (Exception e)
            {
                Log(string.Format("FileSchank({0})::getFirst({1}) {2}\n{3}", FileName, bDelete, e.Message, e.StackTrace));
            }

            tmpList.Clear();

            return strFirst;
        }
        #endregion

        /// <summary>
        /// Refreshes the credit display for CSI and GICAR systems; other protocols have no credit
        /// display and nothing happens.
        /// </summary>
        public void wr_CrdDisplay()
        {
            if (string.IsNullOrEmpty(FileName)) return;

            if (schank.Protokoll == StammSchank.Prot.CSI)
            {
                wr_CSIDisplay();
                return;
            }

            if (schank.Protokoll == StammSchank.Prot.GICAR)
            {
                wr_CIGDisplay();
                return;
            }
        }

        public void wr_CSIDisplay()
        {
            try
            {
                int[] nCrd = getCSIStk();

                // getCSIStk returns twelve totals, and wr_Display shows only the first eight.
                wr_Display(nCrd);
            }
            catch (Exception e)
            {
                Log("FileSchank::wr_CSIDisplay() " + e.Message);
            }
        }

        /// <summary>
        /// Sums the CSI lines of the file into twelve totals for products 1 to 12, with "A" lines
        /// adding and "S" lines subtracting. Reading stops at end of file or at the first empty
        /// line. Lines DecodeCSI rejects, or product numbers outside 1..12, are ignored. Example:
        /// "A 003,002" and "S 003,001" give a total of 1 at index 2.
        /// </summary>
        public int[] getCSIStk()
        {
            int[] nCrd = new int[12];
            if (string.IsNullOrEmpty(FileName)) return nCrd;
            if (!File.Exists(FileName)) return nCrd;

            // Exceptions from opening are not caught here, so they reach the caller; has_CSICredit
            // and drop_CSICredit catch them.
            Stream st = SafeReadWrite.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (st != null)
            {
                st.Seek(0, SeekOrigin.Begin);
                StreamReader str = new StreamReader(st, new UTF8Encoding(false));
                string strLine = str.ReadLine();
                while (!string.IsNullOrEmpty(strLine))
                {
                    int nPlu, nStk;
                    if (DecodeCSI(strLine, out nPlu, out nStk))
                    {
                        nPlu--;
                        if (nPlu >= 0 && nPlu < nCrd.Length)
                        {
                            if (strLine[0] == 'S')
                                nStk = 0 - nStk;
                            nCrd[nPlu] += nStk;
                        }
                    }

                    strLine = str.ReadLine();
                }
                str.Close();
                st.Close();
            }

            return nCrd;
        }

        /// <summary>
        /// Returns the CSI credit left for nPlu. When KaffeeDoppel maps the product to a double
        /// product, it returns that product's total instead and reports the target in nMultPLU. It
        /// returns 0 for a missing configuration, another protocol or a missing file, and after a
        /// read error.
        /// </summary>
        public int has_CSICredit(int nPlu, out int nMultPLU)
        {
            int nRest = 0;
            nMultPLU = 0;

            if (schank == null) return 0;
            if (schank.Protokoll != StammSchank.Prot.CSI) return 0;
            if (nPlu > 0 && nPlu <= schank.KaffeeDoppel.Length)
                nMultPLU = schank.KaffeeDoppel[nPlu - 1];

            if (string.IsNullOrEmpty(FileName)) return 0;
            if (!File.Exists(FileName)) return 0;

            try
            {
                int[] nCrd = getCSIStk();

                if (nMultPLU > 0)
                {
                    if (nMultPLU <= nCrd.Length)
                        nRest = nCrd[nMultPLU - 1];
                }
                else
                {
                    if (nPlu > 0 && nPlu <= nCrd.Length)
                        nRest = nCrd[nPlu - 1];
                }
            }
            catch (Exception e)
            {
                Log(string.Format("FileSchank({0})::hasCredit({1}) {2}\n{3}", FileName, nPlu, e.Message, e.StackTrace));
            }

            // Every query also logs the current totals.
            LogCSI_Stueck(schank.Index, "test");

            return nRest;
        }
        /// <summary>
        /// Takes nStk portions of one product out of the CSI credit. A product mapped to a double
        /// product takes 2 × nStk units from that product's total. Example: nPlu 2 with
        /// KaffeeDoppel[1] = 4, a total of 5 for product 4 and nStk 2 needs 4, leaves nRest 1 and
        /// returns true. When too little is left, nRest equals nVorh and nothing is subtracted.
        /// </summary>
        public bool drop_CSICredit(int nPlu, int nStk, out int nVorh, out int nRest, out int nMultPLU)
        {
            nVorh = 0;
            nRest = 0;
            nMultPLU = 0;
            bool bOK = false;

            if (schank == null) return false;
            if (schank.Protokoll != StammSchank.Prot.CSI) return false;
            if (nPlu > 0 && nPlu <= schank.KaffeeDoppel.Length)
                nMultPLU = schank.KaffeeDoppel[nPlu - 1];

            if (string.IsNullOrEmpty(FileName)) return false;

            try
            {
                int[] nCrd = getCSIStk();
                int nIdx = nMultPLU > 0 ? nMultPLU : nPlu;
                int nStkCrd = nMultPLU > 0 ? 2 * nStk : nStk;

                if (nIdx > 0 && nIdx <= nCrd.Length)
                {
                    nVorh = nCrd[nIdx - 1];
                    if (nVorh >= nStkCrd)
                    {
                        nRest = nVorh - nStkCrd;
                        nCrd[nIdx - 1] = nRest;
                        bOK = true;
                    }
                    else
                        nRest = nVorh;
                }

                // The totals logged here are read from the file again before it is rewritten, so
                // they show the state before the drop.
                LogCSI_Stueck(schank.Index, bOK ? "drop" : "drop kein Credit");

                // The file is rewritten as one line per product with a non-zero total, also when
                // nothing was dropped. Negative totals become "S" lines with the absolute count,
                // so getCSIStk reads back the same totals.
                Stream st = SafeReadWrite.Open(FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                if (st != null)
                {
                    StreamWriter stw = new StreamWriter(st, new UTF8Encoding(false));
                    for (int i = 0; i < nCrd.Length; i++)
                    {
                        if (nCrd[i] > 0)
                            stw.WriteLine(string.Format("A {0:000},{1:000}", i + 1, nCrd[i]));
                        if (nCrd[i] < 0)
                            stw.WriteLine(string.Format("S {0:000},{1:000}", i + 1, 0 - nCrd[i]));
                    }
                    stw.Flush();
                    st.SetLength(st.Position);
                    stw.Close();
                    st.Close();
                }
            }
            catch (Exception e)
            {
                Log(string.Format("FileSchank({0})::dropCredit(nPlu = {1}, nStk = {2}) {3}\n{4}", FileName, nPlu, nStk, e.Message, e.StackTrace));
            }

            return bOK;
        }

        /// <summary>
        /// Accepts lines of at least 5 characters that start with "A" or "S". It skips the second
        /// character and splits the rest at commas into the product and count. Both must parse as
        /// integers other than zero. Example: "A 012,003" gives nPlu 12 and nStk 3.
        /// </summary>
        bool DecodeCSI(string line, out int nPlu, out int nStk)
        {
            nPlu = 0;
            nStk = 0;

            if (string.IsNullOrEmpty(line)) return false;
            if (line.Length < 5) return false;
            if (line[0] != 'A' && line[0] != 'S') return false;

            string[] strLine = line.Substring(2).Split(new char[] { ',' });
            if (strLine.Count() < 2) return false;

            int n1, n2;
            if (!int.TryParse(strLine[0], out n1)) return false;
            if (!int.TryParse(strLine[1], out n2)) return false;
            if (n1 == 0 || n2 == 0) return false;

            nPlu = n1;
            nStk = n2;

            return true;
        }

        #region Pluabfrage checken
        /// <summary>
        /// Checks a request from a dispensing system before booking and returns false with a
        /// message in strText on the first failure. The number must fit the article type: Beilage
        /// not 0, Sparte 1..MAXSPARTE, PLU 1..1000. The Beilage, or the PLU and its Sparte, or the
        /// Sparte must then exist and be enabled. A waiter is checked only when nKel &gt; 0.
        /// </summary>
        public static bool SchankTestPlu(int nPlu, ArtikelArt Art, int nKel, out string strText)
        {
            strText = "";

            if (Art == ArtikelArt.BEILAGE)
            {
                if (nPlu == 0)
                {
                    strText = string.Format("ungültige Beilage Nummer: {0}", nPlu);
                    return false;
                }
            }
            else if (Art == ArtikelArt.SPARTE)
            {
                if (nPlu == 0 || nPlu > Stamm.MAXSPARTE)
                {
                    strText = string.Format("ungültige Sparten Nummer: {0}", nPlu);
                    return false;
                }
            }
            else
            {
                if (nPlu == 0 || nPlu > 1000)
                {
                    strText = string.Format("ungültige PLU Nummer: {0}", nPlu);
                    return false;
                }
            }

            if (Art == ArtikelArt.BEILAGE)
            {
                // Beilage and Sparte numbers are 1-based in requests and 0-based in the master
                // data, hence nPlu - 1. PLUs are looked up by their own number.
                StammBeilage beilage = Globals.StammDaten.getStammBeilage(nPlu - 1, false);
                if (beilage == null || !beilage.Exist)
                {
                    strText = string.Format("Beilage {0} existiert nicht", nPlu);
                    return false;
                }
                if (!beilage.Enable)
                {
                    strText = string.Format("Beilage {0} gesperrt", nPlu);
                    return false;
                }
            }
            else
            {
                int nSparte = nPlu - 1;
                if (Art == ArtikelArt.PLU)
                {
                    StammPLU plu = Globals.StammDaten.getStammPLU(nPlu, false, true);
                    if (plu == null || !plu.Exist)
                    {
                        strText = string.Format("PLU {0} existiert nicht", nPlu);
                        return false;
                    }

                    if (!plu.Enable)
                    {
                        strText = string.Format("PLU {0} gesperrt", nPlu);
                        return false;
                    }

                    if (plu.nSparte >= Stamm.MAXSPARTE)
                    {
                        strText = string.Format("ungültige Sparten Nummer: {0}", plu.nSparte + 1);
                        return false;
                    }

                    nSparte = plu.nSparte;
                }

                StammSparte sparte = Globals.StammDaten.getStammSparte(nSparte, false);
                if (sparte == null || !sparte.Exist)
                {
                    strText = string.Format("SPARTE {0} existiert nicht", nSparte + 1);
                    return false;
                }
                if (!sparte.Enable)
                {
                    strText = string.Format("SPARTE {0} gesperrt", nSparte + 1);
                    return false;
                }
            }

            if (nKel > 0)
            {
                // Without a Gastro license only waiters 1 to 3 are accepted.
                if (!Globals.IsGastro() && nKel > 3)
                {
                    strText = string.Format("Keine GASTRO Lizenz");
                    return false;
                }

                if (nKel > Stamm.MAXKEL)
                {
                    strText = string.Format("ungültige Bediener Nummer: {0}", nKel);
                    return false;
                }

                StammBediener kel = Globals.StammDaten.getStammKellner(nKel, false, true);
                if (StammBediener.IsNullOrEmpty(kel))
                {
                    strText = string.Format("Bediener {0} existiert nicht", nKel);
                    return false;
                }
                if (!kel.Enable)
                {
                    strText = string.Format("Bediener {0} gesperrt", nKel);
                    return false;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Builds the printer bits for the 1-based system number nExt (1..4), and only for SESAM
        /// systems. Each printer whose Extern equals nExt sets bit 22 plus its index. Example:
        /// printers 0 and 2 give 0x01400000.
        /// </summary>
        static uint GetSchankDrucker(int nExt)
        {
            if (nExt < 1 || nExt > 4) return 0;
            StammSchank schank = Globals.StammDaten.getStammSchank(nExt - 1, false);
            if (schank == null) return 0;
            if (schank.Protokoll != StammSchank.Prot.SESAM) return 0;

            uint PL_DRUCK_FL = 0;
            for (int i = 0; i < Stamm.MAXDRU; i++)
            {
                StammDrucker stammDrucker = Globals.StammDaten.getStammDrucker(i, false);
                if (stammDrucker != null && stammDrucker.Extern == nExt)
                {
                    PL_DRUCK_FL |= (((uint)1 << 22) << i);
                }
            }
            return PL_DRUCK_FL;
        }

        /// <summary>
        /// Standardbon von der Schank generieren und verbuchen
        /// </summary>
        /// <param name="nPlu"></param>
        /// <param name="Art"></param>
        /// <param name="nStk"></param>
        /// <param name="nTisch"></param>
        /// <param name="nKel"></param>
        /// <param name="Preisebene"></param>
        /// <param name="bonDate"></param>
        /// <param name="bStorno"></param>
        /// <param name="nSchank"></param>
        public static void EinzelBon(int nPlu, ArtikelArt Art, int nStk, int nTisch, int nKel, int Preisebene, long Preis, DateTime bonDate, bool bStorno, bool bHaus, bool bDebitBeleg, int nSchank, int nPlatine = 0)
        {
            // The request is checked first, so the master data looked up below exists and is
            // enabled. The PLU's Sparte was also checked, so plu and sparte are not null in the
            // PLU branch.
            string strText;
            if (!SchankTestPlu(nPlu, Art, nKel, out strText))
            {
                Log("Schank - EinzelBon: {0} (PLU:{1} STK:{2} Tisch:{3} Kel:{4} Pe:{5} Preis:{6} Schank:{7}", strText, nPlu, nStk, nTisch, nKel, Preisebene, helper.Ziff2Komm(Preis, ','), nSchank);
                return;
            }

            StammSchank schank = Globals.StammDaten.getStammSchank(nSchank, true);
            // A count of 0 is booked as one unit.
            if (nStk == 0) nStk = 1;

            StammPLU plu = null;
            StammSparte sparte = null;
            StammBediener kel = null;
            Bon neuBon = null;

            if (Art == ArtikelArt.PLU)
            {
                plu = Globals.StammDaten.getStammPLU(nPlu, false, true);
                sparte = Globals.StammDaten.getStammSparte(plu.nSparte, false);
            }

            if (Art == ArtikelArt.SPARTE)
            {
                sparte = Globals.StammDaten.getStammSparte(nPlu - 1, false);
            }

            if (nKel > 0) kel = Globals.StammDaten.getStammKellner(nKel, false, true);

            int nPE = Preisebene;

            if (plu != null)
            {
                // A negative price level means none was given. The waiter's level is tried first,
                // then the PLU's choice via TryPreisEbene, and 0 when that is still negative.
                if (nPE < 0)
                {
                    if (kel != null)
                        nPE = kel.PreisEbene;
                    nPE = plu.TryPreisEbene(nPE);
                    if (nPE < 0)
                        nPE = 0;
                }
                // A negative Preis means the PLU price at the chosen level is used; otherwise the
                // given price is used.
                int nPreis = Preis < 0 ? plu.Preis[nPE] : (int)Preis;
                if (plu.PL_PRSNEG) nPreis = 0 - nPreis;
                int nBonStk = nStk;
                if (plu.PL_STKNEG) nBonStk = 0 - nStk;
                neuBon = new Bon(nPlu, nBonStk, plu.PL_STK3KOM, nPreis, sparte.mwstTyp, plu.Display);
                if (plu.Einheit.Length > 0 && Globals.IsPlus())
                {
                    neuBon.TEINHEIT_RC = true;
                    neuBon.Einheit = plu.Einheit;
                }
                neuBon.Sparte = plu.nSparte < 0 ? 0 : plu.nSparte;
                neuBon.MWST = sparte.nMWST;
                neuBon.TPLU_RC = true;
                neuBon.PL_BON = plu.PL_BON;
                neuBon.PL_DRUCK_FL = plu.PL_DRUCK_FL;
                lastPlu = plu;
            }

            if (sparte != null && neuBon == null)
            {
                neuBon = new Bon(nPlu, nStk, false, (int)Preis, sparte.mwstTyp, sparte.Display);
                neuBon.PL_BON = sparte.SP_BON;
                neuBon.PL_DRUCK_FL = sparte.SP_DRUCK_FL;
                lastPlu = null;
                neuBon.TSPA_RC = true;
                neuBon.TSPAR_RC = true;
                neuBon.Sparte = nPlu - 1;
            }

            // A Beilage only counts after a PLU. It is priced at 0 and takes the print flags of
            // that PLU, and its bill flag only when it is not excluded from the bill.
            if (Art == ArtikelArt.BEILAGE && lastPlu != null)
            {
                StammBeilage beilage = Globals.StammDaten.getStammBeilage(nPlu - 1, false);
                if (beilage == null || !beilage.Exist || !beilage.Enable) return;

                neuBon = new Bon(nPlu, nStk, false, 0, MwstTyp.Normal, beilage.Display.Replace('?', ' ').Replace("  ", " "));
                neuBon.TBEI_RC = true;
                if (!beilage.PL_NICHT_AUFRECHNUNG)
                    neuBon.PL_BON = lastPlu.PL_BON;
                neuBon.PL_EINZELN = beilage.PL_EINZELN;
                neuBon.PL_DRUCK_FL = lastPlu.PL_DRUCK_FL;
            }
            if (neuBon == null)
            {
                Log("Schank - EinzelBon: Beilage ohne vorherige PLU (PLU:{0} STK:{1} Tisch:{2} Kel:{3} Schank:{4}", nPlu, nStk, nTisch, nKel, nSchank);
                return;
            }
            neuBon.bonArt = Bon.BonArt.Bar;
            // A table booking that is not a debit document is an open line (BonKeine). Anything
            // else closes the receipt at once.
            neuBon.ZeileArt = (nTisch > 0 && !bDebitBeleg) ? Bon.Zeile.BonKeine : Bon.Zeile.BonEnde;
            neuBon.TSCHANK = true;
            neuBon.PreisEbene = nPE;

            neuBon.bereich = new Bereich(nTisch > 0 ? BereichArt.Tisch : BereichArt.BAR, nTisch, null);
            if (nTisch > 0)
            {
                var bereich = Globals.StammDaten.getStammBereich(BereichArt.Tisch, false);
                if (bereich?.BEDIENER_EXTRA == true)
                    neuBon.bereich.Kel = nKel;
            }
            neuBon.Bediener = nKel;
            neuBon.BedienerBon = nKel;

            neuBon.VK_Stelle = schank.VKStelle;
            // With SESAM_AddPlatine the selling point is offset by the board number. Example:
            // VKStelle 5 and nPlatine 2 give 6.
            if (schank.SESAM_AddPlatine)
                neuBon.VK_Stelle += nPlatine - 1;

            if (bStorno) neuBon.TSTOR_RC = true;
            if (bHaus) neuBon.THAUS_RC = true;

            BonListe newBonL = new BonListe(neuBon);

            // Bar and debit bookings become a document of their own and are printed. They go to
            // the system's printer, offset by the board number when boards are added, or to
            // SchlossDrucker - 1 when the system has no printer.
            if (bDebitBeleg || nTisch == 0)
            {
                Globals.BonDaten?.AddListe(newBonL, FileBon.BonArt.Beleg, false, "", false);
                newBonL.PL_BON1 = true;
                if (schank.Drucker > 0)
                {
                    if (schank.SESAM_AddPlatine && nPlatine >= 1)
                        newBonL.MobileNr = schank.Drucker + nPlatine - 1;
                    else
                        newBonL.MobileNr = schank.Drucker;
                }
                else
                    newBonL.MobileNr = Globals.StammDaten.SchlossDrucker - 1;
                Globals.bonDruck?.DruckBon(newBonL, true);
            }
            else
            {
                // Loads the open bons of the table. The waiter already on the table stays the
                // table's waiter, and nKel is used only when none is set.
                BonListe tischBon = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, new Bereich(BereichArt.Tisch, nTisch, null), null), false, true);
                int nOffKel = tischBon.Bediener;
                if (nOffKel == 0) nOffKel = nKel;

                if (!bStorno)
                {
                    // The line is added to the table marked PL_NURSCHL and the table is written
                    // back. Then the flags are switched for the print of newBonL.
                    neuBon.PL_NURSCHL = true;
                    tischBon.AddAppend(neuBon);
                    tischBon.Bediener = nOffKel;
                    Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, new Bereich(BereichArt.Tisch, nTisch, null), tischBon.Bons);
                    neuBon.PL_NURSCHL = false;
                    neuBon.PL_NURKUECH = true;
                    // GetSchankDrucker takes the 1-based system number. Clearing its printers
                    // means the print goes only to other printers, and nothing is printed when
                    // none remain.
                    neuBon.PL_DRUCK_FL &= ~GetSchankDrucker(nSchank + 1);
                    if (neuBon.PL_DRUCK_FL != 0)
                        Globals.bonDruck?.DruckBon(newBonL, true);
                }
                else
                {
                    // A storno reduces the first matching line on the table by the count and
                    // removes the line when it reaches 0. The table is then written back and an
                    // instant storno is recorded.
                    int i = 0;
                    for (i = 0; i < tischBon.Count; i++)
                    {
                        Bon vorhBon = tischBon[i];
                        if (vorhBon.IsEqualList(neuBon, false))
                        {
                            vorhBon.Add(0 - (nStk == 0 ? vorhBon.Stk : nStk));
                            if (vorhBon.Stk != 0)
                                break;
                            tischBon.RemoveAt(i);
                            break;
                        }
                    }
                    tischBon.Bediener = nOffKel;
                    Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, new Bereich(BereichArt.Tisch, nTisch, null), tischBon.Bons);
                    KassaAktion.WriteSofortStorno("Schank", (neuBon.THAUS_RC ? "HAUS " : "") + (neuBon.TRAIN_RC ? "TRA" : ""), nKel, neuBon.BonDatum, neuBon.BedienerBon, neuBon.bereich.Name, neuBon.Plu, neuBon.Sparte, neuBon.Display, neuBon.strStk, neuBon.strBetrag(Globals.StammDaten.sysNetto));
                }
            }
        }

        /// <summary>
        /// Sends the clear commands to every entry of Globals.SchankBons; entries without a
        /// configured system are skipped by the overload.
        /// </summary>
        public static void SchankLoeschen(int nKellner = 0)
        {
            for (int i = 0; i < Globals.SchankBons.Length; i++)
            {
                SchankLoeschen(i, nKellner);
            }
        }

        /// <summary>
        /// Queues the protocol's clear commands. GICAR and CSI have no command; their credit file
        /// is deleted instead. Returns true for every enabled, present system, even for a protocol
        /// without a branch, and false when nSchank is out of range or the entry is null.
        /// </summary>
        public static bool SchankLoeschen(int nSchank, int nKellner)
        {
            try
            {
                if (Globals.SchankBons[nSchank] == null)
                    return false;

                StammSchank schank = Globals.StammDaten.getStammSchank(nSchank, false);
                if (schank == null || !schank.Enable || !schank.Exist) return false;

                if (schank.Protokoll == StammSchank.Prot.ELCON)
                {
                    Globals.SchankBons[nSchank].addLast("CYZ", "Schank loeschen: Alles loeschen");
                }
                else if (schank.Protokoll == StammSchank.Prot.E_Prot)
                {
                    Globals.SchankBons[nSchank].addLast("C000", "Schank loeschen: Alles loeschen");
                }
                else if (schank.Protokoll == StammSchank.Prot.GICAR || schank.Protokoll == StammSchank.Prot.CSI)
                {
                    string str = KaffeeCreditFile(nSchank);
                    if (!string.IsNullOrEmpty(str))
                    {
                        File.Delete(str);
                    }
                }
                else if (schank.Protokoll == StammSchank.Prot.SESAM)
                {
                    Globals.SchankBons[nSchank].addLast("000655", "Schank loeschen: Alle Kellner + Gesamt TAG");
                    Globals.SchankBons[nSchank].addLast("000656", "Schank loeschen: Alle Kellner + Gesamt MON");
                    Globals.SchankBons[nSchank].addLast("000657", "Schank loeschen: Sonder Speicher");
                }
                else if (schank.Protokoll == StammSchank.Prot.TBT)
                {
                    Globals.SchankBons[nSchank].addLast("T*;TO0", "Schank loeschen: Alle Tische loeschen");
                    Globals.SchankBons[nSchank].addLast("B!", "Schank loeschen: Alle Credite loeschen");
                }
                return true;
            }
            catch (Exception e)
            {
                Log("SchankLoeschen({0}) {1}\n{2}", nSchank, e.Message, e.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Passes the table command to every entry of Globals.SchankBons.
        /// </summary>
        public static void TischLoeschenAnlegen(int nTisch, int nBediener, FileBon.BereichStatus stat)
        {
            for (int i = 0; i < Globals.SchankBons.Length; i++)
            {
                TischLoeschenAnlegen(i, nTisch, nBediener, stat);
            }
        }

        /// <summary>
        /// Queues the command that clears, blocks or unblocks a table in the format of each
        /// protocol. The log text treats a waiter 0, a table 0 or Remove as Remove.
        /// </summary>
        public static bool TischLoeschenAnlegen(int nSchank, long nTisch, int nBediener, FileBon.BereichStatus stat)
        {
            try
            {
                if (Globals.SchankBons[nSchank] == null)
                    return false;

                StammSchank schank = Globals.StammDaten.getStammSchank(nSchank, false);
                if (schank == null || !schank.Enable || !schank.Exist) return false;

                string strLog = "Tisch loeschen "
                    + (nBediener == 0 || nTisch == 0 || stat == FileBon.BereichStatus.Remove ? "Remove" : (stat == FileBon.BereichStatus.Block ? "Block" : "Unblock"))
                    + " T:" + nTisch.ToString() + " K:" + nBediener.ToString();
                if (schank.Protokoll == StammSchank.Prot.ELCON)
                {
                    // ELCON gets "@" plus the table and the waiter with 3 digits each, and only
                    // for a real table. Example: table 1234 and waiter 7 give "@234007".
                    if (nTisch > 0)
                        Globals.SchankBons[nSchank].addLast(string.Format("@{0:000}{1:000}", nTisch % 1000, nBediener % 1000), strLog);
                }
                else if (schank.Protokoll == StammSchank.Prot.E_Prot)
                {
                    // E_Prot always gets a line: "T", waiter, table, and 1 when a waiter is given,
                    // otherwise 0.
                    Globals.SchankBons[nSchank].addLast(string.Format("T{0:000}{1:000}{2}", nBediener % 1000, nTisch % 1000, nBediener == 0 ? 0 : 1), strLog);
                }
                else if (schank.Protokoll == StammSchank.Prot.SESAM)
                {
                    // Inside this branch nBediener is 0, so the mode field is always 01 and the
                    // waiter field 000.
                    if (nBediener == 0)
                    {
                        string str = string.Format("000912{0:00}0000{1:00000}000{2:000}"
                            , nBediener == 0 || nTisch == 0 || stat == FileBon.BereichStatus.Remove ? 1 : (stat == FileBon.BereichStatus.Block ? 2 : 3)
                            , nTisch % 10000, nBediener % 1000);
                        Globals.SchankBons[nSchank].addLast(str, strLog);
                    }
                }
                else if (schank.Protokoll == StammSchank.Prot.TBT)
                {
                    // TBT only understands clearing all tables, sent when both table and waiter
                    // are 0.
                    if (nTisch == 0 && nBediener == 0)
                        Globals.SchankBons[nSchank].addLast("T*;TO0", "Alle Tische loeschen");
                }

                return true;
            }
            catch (Exception e)
            {
                Log("SchankLoeschen({0}) {1}\n{2}", nSchank, e.Message, e.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Stops every running protocol instance first. When IsNurKomplett is false the method
        /// returns there, and nothing is restarted.
        /// </summary>
        public static void InitSchankProt(EventHandler<HavePluEventArgs> HavePLU, EventHandler<PortMonEventArgs> PortMon)
        {
            for (int i = 0; i < Globals.schankProt.Length; i++)
            {
                if (Globals.schankProt[i] != null)
                {
                    Globals.schankProt[i].RequestStop();
                }
            }

            if (!Globals.IsNurKomplett()) return;

            for (int i = 0; i < Globals.schankProt.Length; i++)
            {
                if (Globals.schankProt[i] == null)
                    Globals.schankProt[i] = new SchankProt(i, new LogSchank(Globals.SchankLog.write));
            }

            // Only the first four systems are set up. A disabled or absent one gets a null entry,
            // and the other static methods then skip it.
            for (int i = 0; i < 4; i++)             // nur max 4 Schanksysteme
            {
                if (i >= Globals.SchankBons.Length) break;
                StammSchank stammSchank = Globals.StammDaten.getStammSchank(i, false);
                if (stammSchank == null || !stammSchank.Enable || !stammSchank.Exist)
                {
                    Globals.SchankBons[i] = null;
                    continue;
                }

                string platine = stammSchank.WorkStation.Length == 0 ? Globals.MachinePC : stammSchank.WorkStation;

                string strFile = "";

                // Credit protocols use the credit file as their FIFO path, so addLast(Bon) for
                // GICAR writes to that same file.
                if (stammSchank.Protokoll == StammSchank.Prot.CSI || stammSchank.Protokoll == StammSchank.Prot.GICAR)
                {
                    // CSI Credit wird auf LFD verzeichnis gelegt !
                    strFile = FileSchank.KaffeeCreditFile(stammSchank.Index);
                }
                else
                {
                    strFile = Path.Combine(Globals.LfdPath, Globals.Mandant + "_" + platine + "_" + (i + 1) + ".schank");
                }

                Globals.SchankBons[i] = new FileSchank(strFile, stammSchank);

                Globals.SchankLog.InfoFormat("InitSchankProt: {0}", strFile);

                // The handlers are added each time this method runs.
                if (HavePLU != null)
                {
                    Globals.schankProt[i].PluEmpfangen += HavePLU;
                }

                if (PortMon != null)
                {
                    Globals.schankProt[i].PortMon += PortMon;
                }

                // Only the machine named in WorkStation, or this machine when WorkStation is
                // empty, runs the protocol thread; every other machine only queues lines in the
                // file.
                if (!string.IsNullOrEmpty(strFile) && string.Compare(platine, Globals.MachinePC, true) == 0)
                {
                    Globals.schankProt[i].StartThread();
                }
            }
        }

    }
}
