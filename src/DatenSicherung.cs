using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Backup of the master data folder: a relative backup path (e.g. "BAK_TAG") lies in the master
    /// data folder, an absolute one may be a USB stick that must be present.
    /// </summary>
    public static class DatenSicherung
    {
        /// <summary>
        /// Checks that the backup target can be reached and creates its folder. strZiel is the full
        /// path on success and the message on failure; bMeldung shows that message.
        /// </summary>
        public static bool CheckBackupPath(IWin32Window owner, string strPfad, bool bMeldung, out string strZiel)
        {
            strZiel = "";
            try
            {
                if (string.IsNullOrEmpty(strPfad))
                    throw new IOException("Kein Sicherungspfad");
                string strVoll = Path.IsPathRooted(strPfad) ? strPfad : Path.Combine(Globals.ActualStammPath, strPfad);
                string strRoot = Path.GetPathRoot(strVoll);
                // A removed stick or an unreachable share leaves its root missing; no folder is
                // created on the wrong drive then.
                if (!Directory.Exists(strRoot))
                    throw new IOException("Sicherungspfad nicht erreichbar: " + strRoot);
                Directory.CreateDirectory(strVoll);
                strZiel = strVoll;
                return true;
            }
            catch (Exception ex)
            {
                strZiel = ex.Message;
                Globals.KassaLog.ErrorFormat("DatenSicherung: {0} - {1}", strPfad, ex.Message);
                if (bMeldung)
                    MyMessageBox.Show(owner, "Datensicherung:\n" + ex.Message, MessageBoxButtons.OK, false);
                return false;
            }
        }

        /// <summary>
        /// Copies every file of strQuelle with its subfolders to strZiel, overwriting older copies;
        /// the target folder and the other backup folders (day, month, ZIP, OneDrive) are skipped
        /// when they lie inside the source, so the backups do not copy one another. Returns the
        /// number of files copied.
        /// </summary>
        public static int BackupAll(string strQuelle, string strZiel)
        {
            string quelle = Path.GetFullPath(strQuelle).TrimEnd(Path.DirectorySeparatorChar);
            string ziel = Path.GetFullPath(strZiel).TrimEnd(Path.DirectorySeparatorChar);
            string[] ausgenommen = new[] { strZiel, Globals.iniVar.BackupPath, Globals.iniVar.BackupPathMon, Globals.iniVar.BackupPathZip, Globals.iniVar.BackupOneDrive }
                .Where(p => !string.IsNullOrEmpty(p))
                .Select(p => Path.GetFullPath(Path.IsPathRooted(p) ? p : Path.Combine(Globals.ActualStammPath, p)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar)
                .ToArray();
            int nAnzahl = 0;
            foreach (string strDatei in Directory.GetFiles(quelle, "*", SearchOption.AllDirectories))
            {
                if (ausgenommen.Any(a => strDatei.StartsWith(a)))
                    continue;
                string strNeu = Path.Combine(ziel, strDatei.Substring(quelle.Length + 1));
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strNeu));
                    File.Copy(strDatei, strNeu, true);
                    nAnzahl++;
                }
                catch (Exception ex)
                {
                    Globals.KassaLog.ErrorFormat("DatenSicherung: {0} - {1}", strDatei, ex.Message);
                }
            }
            Globals.KassaLog.InfoFormat("DatenSicherung: {0} Dateien von {1} nach {2}", nAnzahl, quelle, ziel);
            return nAnzahl;
        }
    }
}
