/*
 * Handles the function keys of the till's main form. They import and export master-data sections
 * as CSV files, toggle a record's enable flag, run an external program and open the program and
 * setup modes. They also switch key pages, shut down the application or PC, move split-bill
 * quantities, add info, date and address lines to the receipt list, book orders from the
 * dispensing system and choose the current price level. Import and export share the folder
 * Globals.StammDaten.ImportExportPfadLang and the name pattern yyyyMMdd_<mode name>.csv, so a file
 * exported today is found by the dated-file search of a later import. The receipt handlers work on
 * form state shared with the rest of MainForm (Main_bListeValid, Main_Kellner, Main_KellnerNr,
 * Main_bereich) and refresh through ListBoxValid or ReLoad_from_Stamm after changing data. Most
 * handlers report through DisplayWrite or MyMessageBox, log to Globals.AktivLog, and return false
 * when nothing was done.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Text;

namespace Kassa
{
    public partial class MainForm : Form
    {
        #region Import Export

        /// <summary>
        /// Finds the CSV file for importArt, asks the user to confirm it, and passes it to the
        /// StammDaten import for that section. It then keeps a timestamped copy, deletes the file
        /// and shows the record count. Returns false for ImportArt.none, an unknown key, a key
        /// without Modes, no file found, a cancelled prompt, a mode without a branch, or any
        /// exception caught by the outer handler.
        /// </summary>
        public bool TASTE_Import(KEY.ID KeyID, ImportArt importArt)
        {
            // sErr first holds a text with the numeric mode. From the assignment below on it holds
            // the enum name, which is both the file-name suffix and the label in every message.
            string sErr = string.Format("Ungueltiger Mode:{0}", (int)importArt);

            if (importArt == ImportArt.none)
            {
                return false;
            }
            KeyCnv cnv = KEY.KeyCnvFromID(KeyID);
            if (cnv == null)
            {
                Globals.KassaLog.Error(string.Format("TASTE_Import Undefinierte KeyID: {0}", (int)KeyID));
                return false;
            }
            // For example, ImportArt.PLU gives "PLU", so the undated file looked for first is
            // "PLU.csv".
            sErr = Enum.GetName(typeof(ImportArt), importArt);
            // Only the presence of a Modes list is checked here. The importArt value itself is not
            // compared against it.
            if (cnv.Modes == null)
            {
                Globals.AktivLog.Write("Main", "", "TASTE_Import ungültiger Mode:", sErr, "");
                return false;
            }
            try
            {
                bool filefound = false;

                // The folder is created when missing so that Directory.GetFiles below has a folder
                // to search.
                if (!Directory.Exists(Globals.StammDaten.ImportExportPfadLang))
                {
                    Directory.CreateDirectory(Globals.StammDaten.ImportExportPfadLang);
                }
                // A file named after the mode alone takes priority over any dated file.
                string sPath = Path.Combine(Globals.StammDaten.ImportExportPfadLang, sErr + ".csv");

                if (File.Exists(sPath))
                {
                    filefound = true;
                }

                if (!filefound)
                {
                    // s1 is today's dated name, yyyyMMdd_<mode>.csv. It is used as the upper bound
                    // and as the suffix template for the dated-file search.
                    string s1 = string.Format("{0:0000}{1:00}{2:00}_{3}.csv", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, sErr);
                    // The wildcard also matches names that merely end in the mode name. The check
                    // inside the loop keeps only the names whose text after the eight-character
                    // date equals "_<mode>.csv".
                    string[] files = Directory.GetFiles(Globals.StammDaten.ImportExportPfadLang, "*" + sErr + ".csv", SearchOption.TopDirectoryOnly);
                    // Case-insensitive ascending sort. Because the date prefix has fixed width,
                    // older dates come first.
                    Array.Sort(files, (x, y) => string.Compare(x, y, true));
                    for (int i = 0; i < files.Length; ++i)
                    {
                        string sName = Path.GetFileName(files[i]);
                        // A name qualifies when it sorts at or before today's name and has the
                        // exact suffix. With files for two earlier days, the loop takes the
                        // earlier one. That file is deleted after a successful import, so the next
                        // run picks the later day. Files dated after today are never taken.
                        if (string.Compare(sName, s1, true) <= 0 && (string.Compare(sName.Substring(8), s1.Substring(8), true) == 0))
                        {
                            filefound = true;
                            sPath = files[i];
                            break;
                        }
                    }
                }
                if (!filefound)
                {
                    DisplayWrite("Keine Import Datei vorhanden: " + sErr, true, "", true);
                    Globals.AktivLog.Write("Main", "", "TASTE_Import", sErr, "", "", null, "", "Keine Import Datei vorhanden: " + sErr);
                    return false;
                }

                // Anything other than OK aborts the import, with a display message and a log
                // entry, before any data is touched.
                DialogResult result = MyMessageBox.Show(this, "Import:\n" + Path.GetFileName(sPath), MessageBoxButtons.OKCancel, false, "Import");
                if (result != DialogResult.OK)
                {
                    DisplayWrite("Abbruch: " + sErr, true, "", true);
                    Globals.AktivLog.Write("Main", "", "TASTE_Import", sErr, "", "", null, "", "Import abbruch: " + sErr);
                    return false;
                }

                Globals.AktivLog.Write("Main", "", "TASTE_Import", sErr, "");
                // Holds the number of records reported by the import calls, shown to the user at
                // the end.
                int iRecordsImported = 0;
                if (importArt == ImportArt.PLU)
                {
                    // Each master-data type is imported by section name together with its own
                    // semicolon column list. The PLU list is the longest because articles carry
                    // four prices, four credit pairs, barcode and follow-up fields.
                    iRecordsImported = Globals.StammDaten.Import(sPath, "PLU", "Index;Enable;Value;Name;Preis1;Preis2;Preis3;Preis4;Warengruppe;Sparte;CockTail;ConvPlu;CredStk1;Credit1;CredStk2;Credit2;CredStk3;Credit3;CredStk4;Credit4;Barcode;Einheit;Menge;Nachfolge;SeiteNachfolge;Flags;EK_Preis", true);
                }
                else if (importArt == ImportArt.Sparte)
                {
                    iRecordsImported = Globals.StammDaten.Import(sPath, "Sparte", "Index;Enable;Value;Flags;MWST;BEDG;ALKST;GEST;MWST_TYP;Name", true);
                }
                else if (importArt == ImportArt.Bediener)
                {
                    iRecordsImported = Globals.StammDaten.Import(sPath, "Bediener", "Index;Enable;Value;Name;Flags;SchlTyp;KelPreis;Dienst;TiLow;TiHigh;TiAkt;Dallas;Bereich;Nummer;Farbe;BereichAkt;PIN;FarbeFont;LastBeleg", true);
                }
                else if (importArt == ImportArt.PreisEbene)
                {
                    iRecordsImported = Globals.StammDaten.Import(sPath, "Schedule", "Index;Enable;Value;Name;Flags;PE;Prozent;Woche;Wiederholung;Start;Ende;Ab;Bis", true);
                }
                else if (importArt == ImportArt.Taste || importArt == ImportArt.Zifferntaste)
                {
                    // Key layouts are read into memory here rather than imported by path, so the
                    // first line can be inspected. The encoding follows ExportUTF8, either UTF-8
                    // without a byte-order mark or code page 1252, the same choice the export
                    // writer makes.
                    using (StreamReader sr = new StreamReader(
                               SafeReadWrite.Open(sPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite),
                                   Globals.StammDaten.ExportUTF8 ? new UTF8Encoding(false) : Encoding.GetEncoding(1252)))
                    {
                        // Normal keys and numeric keys share the same column list and differ only
                        // in the section they are stored under.
                        string sSection = (importArt == ImportArt.Taste) ? StammTaste.strSection:StammTaste.strSectionZiff;
                        List<string> lines = SafeReadWrite.ReadLines(sr, 0);
                        if (lines.Count > 0)
                        {
                            int b24 = -1;
                            // A first line containing "B24KEYNR" marks the other key-file format,
                            // which ImportB24 handles. Any other file goes through the generic
                            // import with the key column list. The b24 output is not used
                            // afterwards.
                            if (lines[0].IndexOf("B24KEYNR") >= 0)
                            {
                                iRecordsImported = Globals.StammDaten.ImportB24(sPath, lines.ToArray(), sSection);
                            }
                            else
                            {
                                iRecordsImported = Globals.StammDaten.Import(out b24, sPath, lines.ToArray(), sSection, "Index;Enable;KeyID;Value;Mode;Font;BackColor;ForeColor;Text;DoubleX;DoubleY;PosX;PosY;Flags;BorderColor");
                            }
                        }
                        // The section is saved and the form reloaded even when the file had no
                        // lines and nothing was imported.
                        Globals.StammDaten.Save(sSection);
                        ReLoad_from_Stamm(false);
                    }
                }
                else if (importArt == ImportArt.Seite)
                {
                    iRecordsImported = Globals.StammDaten.Import(sPath, StammSeite.strSection, "Index;Enable;Font;Zeilen;Spalten;BackColor;ForeColor;Text;TastOff;FreiPos;Fullscreen;Image;Flags", true);
                    ReLoad_from_Stamm(false);
                }
                else if (importArt == ImportArt.Layout)
                {
                    // A layout file holds four sections: a [LayoutZiff] block of selected system
                    // values, followed by the page, numeric-key and key sections, matching what
                    // TASTE_Export writes for Layout.
                    Globals.KassaLog.write(log.level.INFO, "Import: (" + sPath + ",LayoutZiff)");
                    try
                    {
                        using (StreamReader sr = new StreamReader(
                                   SafeReadWrite.Open(sPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite),
                                       Globals.StammDaten.ExportUTF8 ? new UTF8Encoding(false) : Encoding.GetEncoding(1252)))
                        {
                            List<string> lines = SafeReadWrite.ReadLines(sr);
                            string sHead = "";
                            bool bSection = false;
                            int[] offsets = null;
                            // The scan waits for the "[LayoutZiff]" header and stops at the next
                            // line starting with "[". Inside the block, the "Index" line sets the
                            // column offsets and every other non-blank line is one system value.
                            for (int i = 0; i < lines.Count; ++i)
                            {
                                if (lines[i].StartsWith("["))
                                {
                                    if (bSection)
                                    {
                                        break;
                                    }
                                    else if (lines[i].StartsWith("[LayoutZiff]"))
                                    {
                                        bSection = true;
                                    }
                                }
                                else if (bSection && lines[i].Trim().Length > 0)
                                {
                                    if (lines[i].StartsWith("Index"))
                                    {
                                        sHead = lines[i];
                                        // Maps the Index, Key and Value columns to their positions
                                        // in the header. A data line that comes before the header
                                        // is parsed with offsets still null.
                                        CSV.CSV_offsets("Index;Key;Value", sHead, out offsets);
                                    }
                                    else
                                    {
                                        StammSystem sys = new StammSystem();
                                        sys.fromCSV(lines[i].Split(';'), 0, offsets);
                                        // Only keys listed in systExportImport are applied, so any
                                        // other system setting in the file is ignored. Both the
                                        // numeric and the string value are written for each
                                        // accepted key.
                                        if (systExportImport.Contains(sys.key))
                                        {
                                            Globals.StammDaten.setStammSystemValue(sys.key, sys.Value);
                                            Globals.StammDaten.setStammSystemString(sys.key, sys.strValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in the [LayoutZiff] block is logged and shown, but execution
                        // continues and the three section imports below still run.
                        Globals.KassaLog.ErrorFormat("FileStamm.Import " + sPath + " Section: LayoutZiff\n" + ex.Message);
                        MyMessageBox.Show(null, ex.Message, MessageBoxButtons.OK, false);
                    }
                    // The count adds up the three sections. The trailing false differs from the
                    // single-section imports above.
                    iRecordsImported = Globals.StammDaten.Import(sPath, StammSeite.strSection, "Index;Enable;Font;Zeilen;Spalten;BackColor;ForeColor;Text;TastOff;FreiPos;Fullscreen;Image;Flags", false);
                    iRecordsImported += Globals.StammDaten.Import(sPath, StammTaste.strSectionZiff, "Index;Enable;KeyID;Value;Mode;Font;BackColor;ForeColor;Text;DoubleX;DoubleY;PosX;PosY;Flags;BorderColor", false);
                    iRecordsImported += Globals.StammDaten.Import(sPath, StammTaste.strSection, "Index;Enable;KeyID;Value;Mode;Font;BackColor;ForeColor;Text;DoubleX;DoubleY;PosX;PosY;Flags;BorderColor", false);
                    ReLoad_from_Stamm(false);
                }
                else
                {
                    // A mode without a branch returns without touching the file, so it is neither
                    // copied nor deleted.
                    return false;
                }

                // The processed file is kept as a timestamped copy and the original is deleted, so
                // the same file is not picked up again.
                string newName = sPath + "." + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
                // Copy followed by delete stands in for a rename. The copy overwrites a copy made
                // within the same second, because the suffix has one-second resolution.
                File.Copy(sPath, newName, true);
                File.Delete(sPath);
                Globals.KassaLog.InfoFormat(string.Format("Taste Import {0}: - {1} Datensätze importiert", sErr, iRecordsImported));
                MyMessageBox.Show(this, string.Format("{0} Import:\n{1} Datensätze importiert", sErr, iRecordsImported), MessageBoxButtons.OK, false);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the copy or delete, is only logged and
                // displayed, and the method returns false.
                DisplayWrite("Import Fehler siehe LOG", true, "", true);
                Globals.KassaLog.Error("MainForm.Function.cs Taste Import " + sErr + ": - " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the section chosen by Mode to today's file yyyyMMdd_&lt;mode&gt;.csv in the
        /// import/export folder. It asks first when that file already exists. Returns false for
        /// none, an unknown key, a key without Modes, a declined overwrite prompt, a mode without a
        /// branch, or an exception caught by the outer handler.
        /// </summary>
        public bool TASTE_Export(KEY.ID KeyID, ImportArt Mode)
        {
            string sErr = string.Format("Ungueltiger Mode:{0}", (int)Mode);

            if (Mode == ImportArt.none)
            {
                return false;
            }
            KeyCnv cnv = KEY.KeyCnvFromID(KeyID);
            if (cnv == null)
            {
                Globals.KassaLog.Error(string.Format("TASTE_Export Undefinierte KeyID: {0}", (int)KeyID));
                return false;
            }
            sErr = Enum.GetName(typeof(ImportArt), Mode);
            if (cnv.Modes == null)
            {
                Globals.AktivLog.Write("Main", "", "TASTE_Export ungültiger Mode:", sErr, "");
                return false;
            }
            try
            {
                if (!Directory.Exists(Globals.StammDaten.ImportExportPfadLang))
                {
                    Directory.CreateDirectory(Globals.StammDaten.ImportExportPfadLang);
                }
                // Uses the same date format as the dated-file search in TASTE_Import, so an export
                // made today is the file that import finds when no undated file exists.
                string sPath = Path.Combine(Globals.StammDaten.ImportExportPfadLang,
                    string.Format("{0:yyyyMMdd}_{1}.csv", DateTime.Now, sErr));

                // The user is only asked. On OK the section export proceeds with the existing
                // path.
                if (File.Exists(sPath))
                {
                    DialogResult result = MyMessageBox.Show(this, "Die Export Datei: " + Path.GetFileName(sPath) + " existiert bereits", MessageBoxButtons.OKCancel, false, "Export");
                    if (result != DialogResult.OK)
                    {
                        return false;
                    }
                }
                Globals.AktivLog.Write("Main", "", "TASTE_Export", sErr, "");
                if (Mode == ImportArt.PLU)
                {
                    Globals.StammDaten.Export(sPath, "PLU");
                }
                else if (Mode == ImportArt.Sparte)
                {
                    Globals.StammDaten.Export(sPath, "Sparte");
                }
                else if (Mode == ImportArt.Bediener)
                {
                    Globals.StammDaten.Export(sPath, "Bediener");
                }
                else if (Mode == ImportArt.Taste)
                {
                    Globals.StammDaten.Export(sPath, StammTaste.strSection);
                }
                else if (Mode == ImportArt.Zifferntaste)
                {
                    Globals.StammDaten.Export(sPath, StammTaste.strSectionZiff);
                }
                else if (Mode == ImportArt.PreisEbene)
                {
                    Globals.StammDaten.Export(sPath, "Schedule");
                }
                else if (Mode == ImportArt.Seite)
                {
                    Globals.StammDaten.Export(sPath, StammSeite.strSection);
                }
                else if (Mode == ImportArt.Layout)
                {
                    Globals.KassaLog.write(log.level.INFO, "Export: (" + sPath + ",LayoutZiff)");
                    try { 
                        // FileMode.Create truncates an existing file, so the layout file starts
                        // empty. Seeking to the end of the empty stream therefore leaves the
                        // position at zero.
                        using (StreamWriter writer = new StreamWriter(
                                SafeReadWrite.Open(sPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite),
                                    Globals.StammDaten.ExportUTF8 ? new UTF8Encoding(false) : Encoding.GetEncoding(1252)))
                        {
                            writer.BaseStream.Seek(0, SeekOrigin.End);
                            ProgListElement pl = Globals.StammDaten.getProgListElement(StammSystem.strSection);
                            if (pl == null)
                            {
                                writer.Close();
                                Globals.AktivLog.Write("", "", "Export Stamm", "Kein ProgListElement zu Section: " + StammSystem.strSection);
                            }
                            if (pl.Daten.Count == 0)
                            {
                                writer.Close();
                                Globals.AktivLog.Write("", "", "Export Stamm", "Kein ProgDaten zu Section: " + StammSystem.strSection);
                            }
                            // Writes the block that TASTE_Import reads back: the section header,
                            // the short CSV header of the first system record, then one line per
                            // key in systExportImport.
                            writer.WriteLine("[LayoutZiff]");
                            writer.WriteLine(pl.Daten[0].CsvHeadKurz);
                            systExportImport.ToList().ForEach(k =>
                            {
                                StammSystem sys = Globals.StammDaten.getStammSystem(k);
                                writer.WriteLine(sys.toCSV());
                            });
                            // WriteLine("\r\n") ends the block with blank lines before the other
                            // sections are written to the same path.
                            writer.WriteLine("\r\n");
                            writer.Flush();
                            writer.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.ErrorFormat("FileStamm.Export " + sPath + " Section: LayoutZiff\n" + ex.Message);
                        MyMessageBox.Show(null, ex.Message, MessageBoxButtons.OK, false);
                    }
                    // These calls write the page, numeric-key and key sections into the same path
                    // after the writer above has been disposed. Import reads the same three
                    // sections back by name.
                    Globals.StammDaten.Export(sPath, StammSeite.strSection, true, -1, -1, 0, true, true);
                    Globals.StammDaten.Export(sPath, StammTaste.strSectionZiff, true, -1, -1, 0, true, true);
                    Globals.StammDaten.Export(sPath, StammTaste.strSection, true, -1, -1, 0, true, true);
                }
                else
                {
                    return false;
                }
                MyMessageBox.Show(this, sErr + " Export Fertig", MessageBoxButtons.OK, false);
            }
            catch (Exception ex)
            {
                DisplayWrite("Export Fehler siehe LOG", true, "", true);
                Globals.KassaLog.Error("MainForm.Function.cs Taste Export " + sErr + ": - " + ex.Message);
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Maps Mode to a master-data section, flips the Enable flag of record Value in it and
        /// saves that section. Returns false for a mode without a mapping or when no record exists
        /// for Value.
        /// </summary>
        public bool TASTE_Enable(KEY.ID KeyID, EnableArt Mode, int Value)
        {
            string section;
            switch (Mode)
            {
                case EnableArt.PLU:
                    section = "PLU";
                    break;
                case EnableArt.Sparte:
                    section = "Sparte";
                    break;
                case EnableArt.ZusatzText:
                    section = "Beilage";
                    break;
                case EnableArt.Bediener:
                    section = "Bediener";
                    break;
                case EnableArt.Preisebene:
                    section = "Schedule";
                    break;
                case EnableArt.Drucker:
                    section = StammDrucker.strSection;
                    break;
                default:
                    return false;
            }
            IStamm stmm = Globals.StammDaten.getIStammElement(section, Value);
            if (stmm == null)
            {
                return false;
            }
            // The flag is toggled, not set, so pressing the key twice restores the original state.
            stmm.Enable = !stmm.Enable;
            Globals.StammDaten.Save(section);

            return true;
        }
        /// <summary>
        /// Runs the program named in the key text after the first colon, with the application
        /// folder as working directory, and waits for it to finish. Returns false for a null key,
        /// empty text, an empty command or a failed start. After an exception the error is logged
        /// and true is returned.
        /// </summary>
        public bool TASTE_Command(StammTaste taste, int Mode, int Value)
        {
            if (taste == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(taste.Text))
            {
                return false;
            }
            Process process = null;
            try
            {
                string dir = Application.ExecutablePath;
                // When the application runs under a Visual Studio hosting process, the path
                // contains ".vshost". It is cut back to the real executable name, so
                // "Kassa.vshost.exe" becomes "Kassa.exe" before the directory is taken.
                int vsi = dir.IndexOf(".vshost");
                if (vsi > 0)
                {
                    dir = dir.Substring(0, vsi) + ".exe";
                }
                dir = Path.GetDirectoryName(dir);
                string sCmdName = taste.Text;
                // Text "Backup:backup.bat" gives "backup.bat". Text without a colon is used whole.
                // "Backup:" leaves an empty name and returns false.
                int i = sCmdName.IndexOf(':');
                if (i >= 0)
                {
                    sCmdName = sCmdName.Substring(i + 1);
                }
                if (string.IsNullOrEmpty(sCmdName))
                {
                    return false;
                }

                Globals.KassaLog.Debug("Run Command: " + taste.Text);
                process = new Process();
                process.StartInfo.WorkingDirectory = dir;
                process.StartInfo.FileName = sCmdName;
                process.StartInfo.CreateNoWindow = false;
                // The "runas" verb asks Windows to start the program elevated, which can bring up
                // a consent prompt.
                process.StartInfo.Verb = "runas";
                if (!process.Start())
                {
                    Globals.KassaLog.Error("Run Command: " + taste.Text + " ----------- FEHLER Start() -------------");
                    return false;
                }
                // WaitForExit blocks the UI thread until the started program ends. Only then is
                // the success message shown.
                process.WaitForExit();
                MyMessageBox.Show(this, process.StartInfo.FileName + " wurde erfolgreich ausgeführt!", MessageBoxButtons.OK, false);
            }
            catch (Exception ex)
            {
                Globals.KassaLog.Error("Run Command: " + taste.Text + "\n" + ex.Message + "\n" + ex.StackTrace);
                Console.WriteLine(ex.StackTrace.ToString());
            }
            return true;
        }
        /// <summary>
        /// Opens program mode 1, the system panel.
        /// </summary>
        private void ProgAusSetup()
        {
            TASTE_Prog(KEY.ID.PROG, 1);
        }
        /// <summary>
        /// Opens a program or setup mode: 0 key setup, 1 system panel, 2 price view, 3 label
        /// choice, 4 dispensing setup. It refuses while a receipt is open or when the permission
        /// checks fail. Negative modes are treated as 0. Any other value clears the display and
        /// returns false.
        /// </summary>
        public bool TASTE_Prog(KEY.ID KeyID, int nMode)
        {
            if (nMode < 0)
            {
                nMode = 0;
            }
            string sErr = nMode.ToString();
            KeyCnv cnv = KEY.KeyCnvFromID(KeyID);
            if (cnv != null)
            {
                // The mode index is added to the log text only when the key's Modes list has an
                // entry for it.
                if (nMode < cnv.Modes.Count)
                {
                    sErr = sErr + " - " + cnv.Modes[nMode];
                }
            }
            Globals.AktivLog.Write("Main", "", "TASTE_Prog", sErr, Main_KellnerNr);
            // An invalid list is cleared and an empty list counts as invalid. Only a valid list
            // with items blocks program mode and asks the user to finish the receipt first.
            if (!Main_bListeValid)
            {
                ListBoxClear();
            }
            if (lbBonListe.Items.Count == 0)
            {
                Main_bListeValid = false;
            }
            if (Main_bListeValid)
            {
                Globals.AktivLog.Write("Main", "", "TASTE_Prog", "Bon abschließen", Main_KellnerNr);
                DisplayWrite("Bon abschließen", true, "", true);
                return false;
            }
            // Mode 2 (price view) needs no permission. Other modes are allowed in four cases. The
            // display holds a password or program password. The setup dialog is already visible.
            // No waiter is signed in, no program PIN is set and signing in is not required. Or the
            // signed-in waiter has KB_PROG.
            bool bPwdOk = (nMode == 2);
            if (Globals.IsPwd(Display) || Globals.IsProgPwd(Display) || (SetupDlg != null && SetupDlg.Visible))
            {
                bPwdOk = true;
            }
            if (Main_Kellner == null && string.IsNullOrEmpty(Globals.StammDaten.ProgPWD) && !Globals.StammDaten.KellPflicht)
            {
                bPwdOk = true;
            }
            if (Main_Kellner != null && Main_Kellner.KB_PROG)
            {
                bPwdOk = true;
            }
            if (!bPwdOk)
            {
                Globals.AktivLog.Write("Main", "", "TASTE_Prog", !string.IsNullOrEmpty(Globals.StammDaten.ProgPWD) ? "PIN?" : "Nicht erlaubt", Main_KellnerNr);
                DisplayWrite(string.IsNullOrEmpty(Globals.StammDaten.ProgPWD) ? "PIN?" : "Nicht erlaubt", true, "", true);
                return false;
            }
            // Every branch writes a display title first and then opens the matching panel or
            // dialog.
            if (nMode == 1)
            {
                DisplayWrite("System", true, "", true);
                switchPanel("panelProg");
            }
            else if (nMode == 0)
            {
                DisplayWrite("Tasten-Einstellung", true, "", true);
                SetupDlgShow();
            }
            else if (nMode == 2)
            {
                DisplayWrite("Preis-Ansicht", true, "", true);
                ShowPluPreisDialog(null);
            }
            else if (nMode == 3)
            {
                DisplayWrite("Etikett-Wahl", true, "", true);
                ShowEtikettWahlDialog();
            }
            else if (nMode == 4)
            {
                DisplayWrite("Schank-Einstellung", true, "", true);
                switchPanel("panelSchank");
            }
            else
            {
                DisplayWrite("", true, "", true);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Key presses from dialogs such as dlgListe can arrive off the UI thread. They are
        /// marshalled with Invoke and then handled by FunktionsTaste exactly like a key on the main
        /// form.
        /// </summary>
        private void OnTaste_ausDlg(object sender, TasteEventArgs arg)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, Kassa.TasteEventArgs>(OnTaste_ausDlg), sender, arg);
                return;
            }
            FunktionsTaste(arg.taste.KeyID, arg.taste.Value, arg.taste.Mode, arg.taste);
        }
        /// <summary>
        /// Switches to key page nValue, a zero-based index that is logged one-based. Missing,
        /// disabled or negative pages return false. A list page opens a non-modal dlgListe whose
        /// key presses come back through OnTaste_ausDlg. A full-screen page opens the table plan
        /// and only records the page as the setup page. Any other page becomes the current page,
        /// the previous one is remembered, and the key panel is repainted.
        /// </summary>
        public bool Taste_Seite(KEY.ID KeyID, int nValue)
        {
            if (nValue < 0)
            {
                return false;
            }
            StammSeite seite = Globals.StammDaten.getStammSeite(nValue);
            if (seite == null)
            {
                return false;
            }
            if (!seite.Enable)
            {
                return false;
            }
            string cmnd = "Taste_Seite";
            Globals.AktivLog.Write("Main", "", cmnd, string.Format("Seite: {0} '{1}', FullScreen:{2}, Liste:{3}",
                nValue + 1,seite.Text,seite.FullScreen,seite.Liste));
            if (seite.Liste)
            {
                dlgListe dlg = new dlgListe();
                dlg.nSeite = nValue;
                // TastClose lets the list dialog close itself after a selection.
                dlg.CloseOnSel = seite.TastClose;
                dlg.TasteHandler += OnTaste_ausDlg;
                dlg.Show(this);
                return true;
            }
            if (seite.FullScreen)
            {
                m_nAktuelleSeiteSetup = nValue;
                tischplanShow(seite);
                return true;
            }
            // m_nAktuelleSeiteLast keeps the page shown before the switch. m_nAktuelleSeiteSetup
            // follows the new page as well.
            m_nAktuelleSeiteLast = m_nAktuelleSeite;
            m_nAktuelleSeite = m_nAktuelleSeiteSetup = nValue;
            // Invalidate(false) repaints only the chosen panel without its child controls. With
            // LayoutType 1 the page is drawn in Panel1, otherwise in Panel2.
            if (Globals.StammDaten.LayoutType == 1)
            {
                splitContainerMain.Panel1.Invalidate(false);
            }
            else
            {
                splitContainerMain.Panel2.Invalidate(false);
            }
            return true;
        }
        /// <summary>
        /// Exits the application after the receipt list can be cleared. With nValue 0 it asks and
        /// then closes the form. With nValue 1 it asks, closes the form and starts shutdown.exe
        /// with "-s -f -t 0" (shut down, force running programs to close, no delay). Returns false
        /// only when ListBoxClear(true) fails. Other values, or a "No" answer, just log and return
        /// true.
        /// </summary>
        public bool TASTE_Shutdown(KEY.ID KeyID, int nValue)
        {
            if (!ListBoxClear(true))
            {
                return false;
            }
            if (nValue == 0)
            {
                if (MyMessageBox.Show(this, "Wollen sie \"Die-Kassa\" wirklich beenden?", MessageBoxButtons.YesNo, false) == DialogResult.Yes)
                {
                    Close();
                }
            }
            else if (nValue == 1)
            {
                if (MyMessageBox.Show(this, "Wollen sie \"Die-Kassa\" wirklich beenden\nund den PC ausschalten?", MessageBoxButtons.YesNo, false) == DialogResult.Yes)
                {
                    Globals.KassaLog.write(log.level.ALLWAYS, "Taste SHUTDOWN");
                    // The form is closed first and the PC shutdown is started afterwards, still
                    // within this handler.
                    Close();
                    // Shutdown
                    Process.Start(Environment.SystemDirectory + System.IO.Path.DirectorySeparatorChar + "shutdown.exe", "-s -f -t 0");
                }
            }
            Globals.AktivLog.Write("Main", "", "TASTE_Shutdown", "", Main_KellnerNr);
            return true;
        }
        /// <summary>
        /// Moves every split quantity to one side of the split bill: nReLi below 0 to the left
        /// (Stk1), above 0 to the right (Stk2), and 0 changes nothing. For example, Stk1 2 and Stk2
        /// 3 with nReLi -1 become 5 and 0.
        /// </summary>
        public void SplitSetAllesLinksRechts(int nReLi)
        {
            Globals.AktivLog.Write("Main", "", "Split", "Alles nach " + (nReLi < 0 ? "Links" : "Rechts"));
            for (int i = 0; i < lbBonListe.Items.Count; ++i)
            {
                // The type test is exact, so subclasses of Splitbon are skipped just like other
                // items. Lines whose bonArt is none are left unchanged.
                if (lbBonListe.Items[i].GetType() != typeof(Splitbon))
                {
                    continue;
                }
                Splitbon bon = (Splitbon)lbBonListe.Items[i];
                if (bon.bonArt != Bon.BonArt.none)
                {
                    if (nReLi < 0)
                    {
                        bon.Stk1 += bon.Stk2;
                        bon.Stk2 = 0;
                    }
                    else if (nReLi > 0)
                    {
                        bon.Stk2 += bon.Stk1;
                        bon.Stk1 = 0;
                    }
                }
            }
            lbBonListe.Invalidate();
        }

        #region Termin Adrese

        /// <summary>
        /// Adds the lines chosen in dlgAuftragTermin to the receipt list, or a single info line
        /// when terminArt is Info. A list that is invalid or showing receipts is replaced by a new
        /// empty list first. Date, address and customer lines exist at most once each: an existing
        /// line gets its text updated, a new one is inserted at the top.
        /// </summary>
        private bool Add_TerminAdrInfo(Kassa.Dialoge.dlgAuftragTermin dlg, TerminArt terminArt, StammTaste taste)
        {
            if (!Main_bListeValid || Main_bBelegListe)
            {
                lbBonListe.Items.Clear();
                Main_bListeValid = true;
                Main_bBelegListe = false;
            }
            if (terminArt == TerminArt.Info)
            {
                string sText = "";
                if (taste.FREITEXT)
                {
                    var dlgText = new Kassa.Dialoge.dlgPluText();
                    dlgText.PLU_Text = "";
                    if (dlgText.ShowDialog(this) != DialogResult.OK)
                    {
                        return false;
                    }
                    sText = dlgText.PLU_Text;
                    if (sText == "")
                    {
                        return false;
                    }
                }
                else if (Main_bZiffMode == false)
                {
                    // With TEXT_UEBERNAHME the line reads "Info", otherwise it takes the key's own
                    // text.
                    sText = taste.TEXT_UEBERNAHME ? "Info" : taste.Text;
                }
                else
                {
                    int n = 0;
                    // In number-entry mode the display must parse to a non-zero number. For
                    // example, "12" gives "Info-12", while an empty or non-numeric display
                    // cancels.
                    int.TryParse(Display, out n);
                    if (n == 0)
                    {
                        return false;
                    }
                    sText = "Info-" + n.ToString();
                }
                var bon = new Bon(Bon.BonArt.Bar, Bon.Zeile.Info, sText);
                bon.bereich.Set(Main_bereich, false);
                bon.Bediener = Main_KellnerNr;
                bon.BedienerBon = Main_KellnerNr;
                ListBox.Items.Insert(0, bon);
                ListBoxValid(true);
                DisplayWrite("", true, "", true);
                return true;
            }
            else
            {
                // New lines are inserted into both this BonListe and the list box, so later Find
                // calls and the numbering at the end see the same lines.
                var bl = new BonListe(ListBox.Items, false, true);
                if (dlg.strTermin.Length > 0)
                {
                    // Suchen ob schon vorhanden
                    Bon bon = bl.Find(b => b.ZeileArt == Bon.Zeile.Termin);
                    if (bon == null)
                    {
                        bon = new Bon(Bon.BonArt.Bar, Bon.Zeile.Termin, dlg.strTermin);
                        bl.Insert(0, bon);
                        ListBox.Items.Insert(0, bon);
                    }
                    else
                    {
                        bon.Text = dlg.strTermin;
                    }
                    bon.Bediener = Main_KellnerNr;
                    bon.BedienerBon = Main_KellnerNr;
                }
                if (dlg.strAdresse.Length > 0)
                {
                    Bon bon = null;
                    // Customer and address lines both take their text from strAdresse but are
                    // stored as different line kinds, so each kind is looked up separately.
                    if (terminArt == TerminArt.Kunde)
                    {
                        bon = bl.Find(b => b.ZeileArt == Bon.Zeile.Kunde);
                    }
                    else
                    {
                        bon = bl.Find(b => b.ZeileArt == Bon.Zeile.Adresse);
                    }
                    if (bon == null)
                    {
                        bon = new Bon(Bon.BonArt.Bar, (terminArt == TerminArt.Kunde) ? Bon.Zeile.Kunde : Bon.Zeile.Adresse, dlg.strAdresse);
                        bl.Insert(0, bon);
                        ListBox.Items.Insert(0, bon);
                    }
                    else
                    {
                        bon.Text = dlg.strAdresse;
                    }
                    bon.Bediener = Main_KellnerNr;
                    bon.BedienerBon = Main_KellnerNr;
                }
                // Renumbers the list for the current area after the insertions.
                bl.setNummer(Main_bereich, true);
                ListBoxValid(true);
                return true;
            }
        }
        /// <summary>
        /// Entry point of the date/address/info key. It needs the licence check to pass. It
        /// requires a waiter when signing in is mandatory, and an area when the waiter has KB_TIZW
        /// (area 0 means none). nValue selects a TerminArt by its position in Enum.GetValues, which
        /// is ordered by underlying value; a position outside the array throws.
        /// </summary>
        public bool TASTE_TerminAdrInfo(KEY.ID KeyID, int nValue, StammTaste taste)
        {
            if (!helper.TestPlus(this, "Termin / Adresse: keine Lizenz"))
            {
                return false;
            }
            TerminArt terminArt = (TerminArt)Enum.GetValues(typeof(TerminArt)).GetValue(nValue);
            if (StammBediener.IsNullOrEmpty(Main_Kellner))
            {
                if (Globals.StammDaten.KellPflicht)
                {
                    DisplayWrite("Bediener?", true, "", true);
                    return false;
                }
            }
            else if (Main_Kellner.KB_TIZW && Main_bereich.nNum == 0)
            {
                DisplayWrite("Bereich Wahl?", true, "", true);
                Globals.AktivLog.Write("Main", "", "TASTE_TerminAdrInfo", "Kein Bereich aber Bereichzwang", Main_KellnerNr);
                return false;
            }
            if (terminArt == TerminArt.Info)
            {
                string sText = "";
                if (taste.FREITEXT)
                {
                    var dlgText = new Kassa.Dialoge.dlgPluText();
                    dlgText.PLU_Text = "";
                    if (dlgText.ShowDialog(this) != DialogResult.OK)
                    {
                        return false;
                    }
                    sText = dlgText.PLU_Text;
                    if (sText == "")
                    {
                        return false;
                    }
                }
                else if (Main_bZiffMode == false)
                {
                    sText = taste.TEXT_UEBERNAHME ? "Info" : taste.Text;
                }
                else
                {
                    int n = 0;
                    int.TryParse(Display, out n);
                    if (n == 0)
                    {
                        return false;
                    }
                    sText = "Info-" + n.ToString();
                }
                var bon = new Bon(Bon.BonArt.Bar, Bon.Zeile.Info, sText);
                bon.bereich.Set(Main_bereich, false);
                bon.Bediener = Main_KellnerNr;
                bon.BedienerBon = Main_KellnerNr;
                ListBox.Items.Insert(0, bon);
                ListBoxValid(true);
                DisplayWrite("", true, "", true);
                return true;
            }
            else
            {
                // The list is cleared before the dialog opens and the dialog is prefilled with the
                // order number text. Its lines are added only on OK, yet the method returns true
                // in both cases.
                ListBoxClear(true);
                Kassa.Dialoge.dlgAuftragTermin dlg = new Kassa.Dialoge.dlgAuftragTermin();
                dlg.strAuftrag = NumArtString();
                dlg.terminArt = terminArt;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    Add_TerminAdrInfo(dlg, terminArt, taste);
                    DisplayWrite("Adresse/Termin", true, "", true);
                    ListBoxValid(true);
                }
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Books an order coming from the dispensing system. It is marshalled to the UI thread
        /// first. The article must pass SchankTestPlu, whose error text goes to the display, and
        /// only PLU articles continue. The order is then replayed as a typed entry
        /// "quantity*article": 2 units of article 105 become "2*105" in number mode through
        /// KassaAktion, whose result is copied back with FillFromAktion.
        /// </summary>
        public void OnBon_ausSchank(object sender, HavePluEventArgs arg)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<object, HavePluEventArgs>(OnBon_ausSchank), sender, arg);
                return;
            }
            string sErr;
            if (!FileSchank.SchankTestPlu(arg.nPlu, arg.artikelArt, 0, out sErr))
            {
                DisplayWrite(sErr, true, "", true);
                return;
            }
            if (arg.artikelArt != ArtikelArt.PLU)
            {
                return;
            }
            var akt = FillAktion();
            akt.KeyID = KEY.ID.ARTIKEL;
            akt.DisplayR = string.Format("{0}*{1}", arg.nStk, arg.nPlu);
            akt.bZiffMode = true;
            var dialogArt = akt.Taste_Artikel(false);
            // When the first attempt returns false and the pending dialog is a free-text one, the
            // article entry is run a second time.
            if (!dialogArt && akt.dlgArt == KassaAktion.DialogArt.FreiText)
            {
                akt.Taste_Artikel(false);
            }
            FillFromAktion(akt);
        }
        /// <summary>
        /// Sets the current price level. A waiter's own level above 0 wins, shown one-based, so
        /// level 2 is displayed as "Pr. 3". Otherwise, outside gastro mode, waiters numbered above
        /// 3 keep level 0. In all other cases the active price schedule, if any, supplies level,
        /// display text and exclusive pricing.
        /// </summary>
        public void setKelPreis()
        {
            Main_nPreisEbene = 0;
            Main_strPreisEbene = "";
            if (Main_Kellner != null)
            {
                Main_nPreisEbene = Main_Kellner.PreisEbene;
                if (Main_Kellner.PreisEbene > 0)
                {
                    Main_strPreisEbene = string.Format("Pr. {0}", Main_Kellner.PreisEbene + 1);
                }
            }
            if (Main_nPreisEbene > 0)
            {
                return;
            }
            if (!Globals.IsGastro() && Main_KellnerNr > 3)
            {
                return;
            }
            StammSchedule schedule = StammSchedule.Preis(Globals.StammDaten);
            if (schedule == null)
            {
                return;
            }
            Main_nPreisEbene = schedule.PreisEbene;
            Main_strPreisEbene = schedule.Display;
            // Main_PreisExklusiv is assigned only on this path; the earlier returns leave it as it
            // was.
            Main_PreisExklusiv = schedule.Exklusiv ? PreisArt.exclusiv : PreisArt.normal;
        }
    }
}
