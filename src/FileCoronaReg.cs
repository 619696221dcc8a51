/*
 * Appends one visitor registration to a semicolon-separated file per calendar month in the folder
 * from Globals.FinanzProt, creating the folder and a header row when missing. Each row gets a
 * running number, one higher than the number in the file's last line.
 */
using System;
using System.IO;
using System.Linq;

namespace Kassa
{
    /// <summary>
    /// Monatliche CSV-Datei für die Corona-Registrierung.
    /// </summary>
    public class FileCoronaReg
    {
        /// <summary>
        /// CSV-Datei schreiben.
        /// </summary>
        public void WriteReg(int nBediener, string strBereich, string strVorname, string strName, string strTel, string strEmail)
        {
            // Declared outside the try block so the error log can report the folder.
            string strDir = Globals.FinanzProt;
            try
            {
                string strBediener = "";
                // Zero or a negative operator number leaves the operator column empty.
                if (nBediener > 0)
                {
                    if (Globals.StammDaten != null)
                        strBediener = Globals.StammDaten.getStammKellnerDisplay(nBediener) + " ";
                    else
                        strBediener = "Bediener ";
                    strBediener += nBediener;
                }
                if (!Directory.Exists(strDir))
                {
                    Directory.CreateDirectory(strDir);
                }
                // The name is built from year and month, so the first write in a new month starts
                // a new file.
                string strFile = Path.Combine(strDir, String.Format("{0:yyyy_MM}_CoronaReg.csv", DateTime.Now));

                long lLen = 0;
                if (!File.Exists(strFile))
                {
                    SafeReadWrite.Write(strFile, "Lfd;Datum;BereichArt;Bereich;Bediener;Vorname;Name;Telefonnummer;Email\r\n", FileShare.None);
                }
                else
                {
                    // When only the header exists, "Lfd" does not parse, TryParse sets lLen to 0,
                    // and the first entry gets number 1.
                    string strLine = SafeReadWrite.ReadLastLine(strFile);
                    string[] strLines = strLine.Split(';');
                    if ((strLines != null) && (strLines.Count() > 0))
                    {
                        long.TryParse(strLines[0], out lLen);
                    }
                }
                lLen++;
                // The third column, BereichArt, is always written empty.
                string strOut = String.Format("{0};{1:yyyy-MM-dd HH:mm};;{2};{3};{4};{5};{6};{7}\r\n",
                    lLen,
                    DateTime.Now,
                    strBereich,
                    strBediener,
                    strVorname,
                    strName,
                    strTel,
                    strEmail
                    );
                SafeReadWrite.Write(strFile, strOut, FileShare.None);
            }
            catch (Exception exc)
            {
                // Errors are logged and swallowed, so the caller cannot tell whether the row was
                // written.
                Globals.KassaLog.Error(
                    "KassaAktion.cs WriteCoronaReg: " + exc.Message + "\n" + strDir);
            }

        }
    }
}
