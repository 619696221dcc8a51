using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Kassa
{
    /// <summary>
    /// Gesamt exports the whole DEP instead of the period.
    /// </summary>
    [Flags]
    public enum ExportFlags { Keine = 0, Gesamt = 1 }

    /// <summary>
    /// Writes the DEP export (RKSV Datenerfassungsprotokoll) of the signed receipts of a period on a
    /// background thread: a JSON file with the receipts as JWS compact strings, grouped by signing
    /// certificate, in FinanzPath/DEP. Progress and Fertig are raised on that thread.
    /// </summary>
    public class ExportDEP_Thread
    {
        public LogFormat logDelegate = null;

        public event EventHandler<FinanzOnlineEventArgs> Progress;
        public event EventHandler<FinanzOnlineEventArgs> Fertig;

        public string strKassenID;
        public DateTime Von;
        public DateTime Bis;
        public ExportFlags Flags;
        /// <summary>
        /// The written file, set when the export is done.
        /// </summary>
        public string strFile = "";
        public int nBelege = 0;

        Thread ExportThread;
        volatile bool bStop;

        /// <summary>
        /// Exports the receipts dated from von up to and including bis.
        /// </summary>
        public ExportDEP_Thread(string _strKassenID, DateTime von, DateTime bis, ExportFlags flags)
        {
            strKassenID = _strKassenID;
            Von = von;
            Bis = bis;
            Flags = flags;
        }

        private void Log(string strFormat, params object[] args)
        {
            if (logDelegate != null) logDelegate(strFormat, args);
        }

        public bool IsAlive { get { return ExportThread != null && ExportThread.IsAlive; } }

        /// <summary>
        /// Returns false while an export is still running.
        /// </summary>
        public bool Start()
        {
            if (IsAlive) return false;
            bStop = false;
            ExportThread = new Thread(DoExport);
            ExportThread.IsBackground = true;
            ExportThread.Start();
            return true;
        }

        public void RequestStop()
        {
            bStop = true;
        }

        void Melde(EventHandler<FinanzOnlineEventArgs> handler, bool bOK, string strMeldung)
        {
            if (handler != null) handler(this, new FinanzOnlineEventArgs(bOK, strMeldung));
        }

        private void DoExport()
        {
            try
            {
                List<string[]> dep = SignaturStatus.LeseDEP(strKassenID);
                // Zertifikat-Seriennummer -> Belege, in the order the certificates first appear
                List<string> serials = new List<string>();
                Dictionary<string, List<string>> gruppen = new Dictionary<string, List<string>>();
                for (int i = 0; i < dep.Count; i++)
                {
                    if (bStop)
                    {
                        Melde(Fertig, false, "DEP Export abgebrochen");
                        return;
                    }
                    DateTime dt;
                    if (!DateTime.TryParseExact(dep[i][0], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) continue;
                    if ((Flags & ExportFlags.Gesamt) == 0 && (dt < Von || dt > Bis)) continue;
                    string[] f = SignaturStatus.Felder(dep[i][2]);
                    if (!gruppen.ContainsKey(f[11]))
                    {
                        serials.Add(f[11]);
                        gruppen[f[11]] = new List<string>();
                    }
                    gruppen[f[11]].Add(dep[i][2]);
                    nBelege++;
                    if (i % 100 == 0) Melde(Progress, true, string.Format("DEP Export: {0} von {1}", i, dep.Count));
                }

                StringBuilder sb = new StringBuilder();
                sb.Append("{\r\n  \"Belege-Gruppe\": [");
                for (int g = 0; g < serials.Count; g++)
                {
                    sb.Append(g > 0 ? "," : "").Append("\r\n    {\r\n      \"Signaturzertifikat\": \"").Append(Zertifikat(serials[g]))
                      .Append("\",\r\n      \"Zertifizierungsstellen\": [],\r\n      \"Belege-kompakt\": [");
                    List<string> belege = gruppen[serials[g]];
                    for (int b = 0; b < belege.Count; b++)
                        sb.Append(b > 0 ? "," : "").Append("\r\n        \"").Append(belege[b]).Append("\"");
                    sb.Append("\r\n      ]\r\n    }");
                }
                sb.Append("\r\n  ]\r\n}\r\n");

                string strPath = Path.Combine(Globals.FinanzPath, "DEP");
                Directory.CreateDirectory(strPath);
                strFile = Path.Combine(strPath, (Flags & ExportFlags.Gesamt) != 0
                    ? string.Format("{0}_DEP_Gesamt.json", strKassenID)
                    : string.Format("{0}_DEP_{1:yyyyMMdd}-{2:yyyyMMdd}.json", strKassenID, Von, Bis));
                File.WriteAllText(strFile, sb.ToString(), new UTF8Encoding(false));
                Log("DEP Export: {0} Belege nach {1}", nBelege, strFile);
                Melde(Fertig, true, string.Format("DEP Export: {0} Belege\n{1}", nBelege, strFile));
            }
            catch (Exception ex)
            {
                Log("DEP Export: {0}", ex.Message);
                Melde(Fertig, false, "DEP Export Fehler:\n" + ex.Message);
            }
        }

        /// <summary>
        /// Base64 of the certificate, from the master data or the card in the reader; "" when unknown.
        /// </summary>
        static string Zertifikat(string strSerial)
        {
            StammSignatur sig = SignaturStatus.StammDaten != null ? SignaturStatus.StammDaten.getStammSignatur(strSerial) : null;
            if (sig != null && sig.Cert != null) return Convert.ToBase64String(sig.Cert.GetRawCertData());
            SignaturRet ret = SignaturStatus.GetSignatur(CHECKSIG.vorhanden);
            if (ret.anyCard && ret.reader.CardSerial == strSerial) return Convert.ToBase64String(ret.reader.Cert.GetRawCertData());
            return "";
        }
    }
}
