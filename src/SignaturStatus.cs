using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DEP;

namespace Kassa
{
    /// <summary>
    /// The RKSV signature unit: the card in its reader, the signing of receipts and the outage
    /// state. FileBon.AddListe signs a numbered receipt with Signiere; Bon.QR gets the receipt's
    /// machine-readable code from QR. Every signed receipt is appended as JWS compact string to the
    /// register's DEP file (Datenerfassungsprotokoll), which also carries the chain: the turnover
    /// counter and the previous receipt's signature.
    /// </summary>
    public static class SignaturStatus
    {
        public static FileStamm StammDaten;
        public static LogFormat logDelegate;

        /// <summary>
        /// Start of the signature unit's outage; new DateTime(0) while it works.
        /// </summary>
        public static DateTime AusfallBeginn = new DateTime(0);
        /// <summary>
        /// Receipts marked "Sicherheitseinrichtung ausgefallen" since the outage began.
        /// </summary>
        public static int AusfallBelege = 0;

        public const string strAusgefallen = "Sicherheitseinrichtung ausgefallen";
        /// <summary>
        /// base64url of {"alg":"ES256"}
        /// </summary>
        const string JWS_Header = "eyJhbGciOiJFUzI1NiJ9";

        static CardReader reader = null;
        static StammSignatur letzteSig = null;
        static readonly object lockSig = new object();
        /// <summary>
        /// KassenID_BelegNummer to the receipt's JWS compact string.
        /// </summary>
        static Dictionary<string, string> Belege = new Dictionary<string, string>();
        static HashSet<string> geladen = new HashSet<string>();

        private static void Log(string strFormat, params object[] args)
        {
            if (logDelegate != null) logDelegate(strFormat, args);
        }

        /// <summary>
        /// Checks the signature unit: kein checks nothing; vorhanden needs a card that signs;
        /// registriert also needs the card in the master data (StammSignatur). success tells whether
        /// the check passed; a card that fails gives cansign without signiert.
        /// </summary>
        public static SignaturRet GetSignatur(CHECKSIG chk)
        {
            SignaturRet ret = new SignaturRet();
            if (chk == CHECKSIG.kein)
            {
                ret.success = true;
                return ret;
            }
            lock (lockSig)
            {
                if (!Karte(ret))
                    return ret;
                if (chk == CHECKSIG.registriert && ret.sig == null)
                {
                    ret.AddMessage("Signaturkarte {0} ist nicht registriert", true, reader.CardSerial);
                    return ret;
                }
                try
                {
                    reader.Sign(Hash(JWS_Header));
                    ret.signiert = true;
                    ret.success = true;
                }
                catch (Exception ex)
                {
                    ret.AddMessage("Signaturkarte ausgefallen: {0}", true, ex.Message);
                    Log("SignaturStatus: {0}", ret.Message);
                }
            }
            return ret;
        }

        /// <summary>
        /// Looks for the card; fills anyCard, cansign, reader and sig.
        /// </summary>
        static bool Karte(SignaturRet ret)
        {
            if (reader == null)
            {
                reader = new CardReader();
                reader.ReaderEvent += Reader_Event;
            }
            ret.reader = reader;
            try
            {
                ret.anyCard = reader.Check();
            }
            catch (Exception ex)
            {
                Log("SignaturStatus Kartenleser: {0}", ex.Message);
            }
            if (!ret.anyCard)
            {
                ret.sig = letzteSig;
                ret.AddMessage("Keine Signaturkarte gefunden", true);
                return false;
            }
            ret.cansign = true;
            ret.sig = StammDaten != null ? StammDaten.getStammSignatur(reader.CardSerial) : null;
            if (ret.sig != null) letzteSig = ret.sig;
            ret.AddMessage("Signaturkarte {0} im Leser {1}", false, reader.CardSerial, reader.Reader);
            return true;
        }

        static void Reader_Event(ReaderEventArgs ev)
        {
            Log("Signaturkarte {0} {1}: {2}", ev.CardSerial, ev.Inserted ? "eingesteckt" : "entfernt", ev.Reader);
        }

        /// <summary>
        /// Signs one numbered receipt (RKSV): builds the machine-readable code from the register ID,
        /// bon's number and date, the gross amounts per tax kind, the encrypted turnover counter and
        /// the previous receipt's signature, and has the card sign it. Without a working card the
        /// receipt is marked "Sicherheitseinrichtung ausgefallen" and the outage is recorded. Every
        /// line of liste gets KassenID, CertSerial and Base64Signatur. Without RKSV mode or without a
        /// valid AES key nothing is signed. success is false only when the receipt could not be
        /// entered into the DEP.
        /// </summary>
        public static SignaturRet Signiere(BonListe liste, Bon bon)
        {
            DatenKassaFO fo = new DatenKassaFO(StammDaten, logDelegate);
            SignaturRet ret = new SignaturRet();
            ret.bon = bon;
            ret.success = true;
            if (!fo.RKSV_Mode)
                return ret;

            if (bon.BelegDatumUhrzeit == new DateTime())
                bon.BelegDatumUhrzeit = DateTime.Now;

            // Bruttobeträge je Steuersatz: Normal, Ermäßigt-1, Ermäßigt-2, Null, Besonders
            long[] betrag = new long[5];
            bool bTrain = false, bStorno = false;
            liste.ForEach(b =>
            {
                if (b.TRAIN_RC) bTrain = true;
                if (b.TSTOR_RC) bStorno = true;
                if ((b.TSPA_RC || b.TPLU_RC || b.TEXT_RC) && !b.GutKas && !b.KEIN_RKSV_RC && !b.THAUS_RC
                    && (b.IsZeile || b.ZeileArt == Bon.Zeile.BonEinzel || b.ZeileArt == Bon.Zeile.BonEnde))
                    betrag[(int)b.mwstTyp] += b.Betrag(false);
            });

            string strSerial, strAnbieter;
            byte[] sigWert = null;
            lock (lockSig)
            {
                Karte(ret);
                ret.cansign = true;
                string strFile = DEPFile(fo.KassenID);
                string[] last = File.Exists(strFile) ? (SafeReadWrite.ReadLastLine(strFile) ?? "").Split(';') : null;
                if (last != null && last.Length != 3) last = null;
                long umsatz = last != null ? long.Parse(last[1]) : 0;
                string[] prev = last != null ? Felder(last[2]) : null;
                if (ret.anyCard)
                {
                    strAnbieter = reader.Anbieter;
                    strSerial = reader.CardSerial;
                }
                else
                {
                    // ohne Karte bleibt das Zertifikat des letzten Belegs
                    strAnbieter = prev != null ? prev[1].Substring(3) : ret.sig != null ? ret.sig.strAnbieter : "AT0";
                    strSerial = prev != null ? prev[11] : ret.sig != null ? ret.sig.strSerial : "";
                }

                string strUmsatz;
                if (!bTrain) umsatz += betrag.Sum();
                try
                {
                    if (bTrain)
                        strUmsatz = Convert.ToBase64String(Encoding.UTF8.GetBytes("TRA"));
                    else if (bStorno)
                        strUmsatz = Convert.ToBase64String(Encoding.UTF8.GetBytes("STO"));
                    else
                    {
                        byte[] b8 = BitConverter.GetBytes(umsatz);
                        if (BitConverter.IsLittleEndian) Array.Reverse(b8);
                        strUmsatz = Convert.ToBase64String(Crypt.crypt_icm(b8, fo.KassenID + bon.BelegNummer, Bon.AES_KEY));
                    }
                }
                catch (Exception ex)
                {
                    // ohne gültigen AES Schlüssel bleibt der Beleg ohne Signatur
                    ret.cansign = false;
                    ret.AddMessage("Umsatzzähler nicht verschlüsselt (AES Schlüssel): {0}", true, ex.Message);
                    Log("SignaturStatus Beleg {0}: {1}", bon.BelegNummer, ret.Message);
                    return ret;
                }

                string strVoriger = Convert.ToBase64String(Hash(last != null ? last[2] : fo.KassenID).Take(8).ToArray());
                string strMRC = "_R1-" + strAnbieter + "_" + fo.KassenID + "_" + bon.BelegNummer + "_" +
                    bon.BelegDatumUhrzeit.ToString("yyyy-MM-ddTHH:mm:ss") + "_" +
                    String.Join("_", betrag.Select(n => Betrag(n))) + "_" + strUmsatz + "_" + strSerial + "_" + strVoriger;
                string strInput = JWS_Header + "." + helper.ToBase64url(Encoding.UTF8.GetBytes(strMRC));

                if (ret.anyCard)
                {
                    try
                    {
                        sigWert = reader.Sign(Hash(strInput));
                        ret.signiert = true;
                    }
                    catch (Exception ex)
                    {
                        ret.AddMessage("Signatur fehlgeschlagen: {0}", false, ex.Message);
                    }
                }
                if (ret.signiert)
                {
                    if (AusfallBeginn != new DateTime(0))
                    {
                        Log("Signatureinheit wieder in Betrieb, ausgefallen seit {0:yyyy-MM-dd HH:mm:ss}, {1} Belege", AusfallBeginn, AusfallBelege);
                        if (ret.sig != null) ret.sig.Ausfall_ende(true);
                        AusfallBeginn = new DateTime(0);
                        AusfallBelege = 0;
                    }
                }
                else
                {
                    sigWert = Encoding.UTF8.GetBytes(strAusgefallen);
                    if (AusfallBeginn == new DateTime(0))
                    {
                        AusfallBeginn = DateTime.Now;
                        if (ret.sig != null) ret.sig.Ausfall_begin(true, true);
                    }
                    AusfallBelege++;
                    ret.AddMessage(strAusgefallen, true);
                    Log("SignaturStatus Beleg {0}: {1}", bon.BelegNummer, ret.Message);
                }

                string strJWS = strInput + "." + helper.ToBase64url(sigWert);
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strFile));
                    File.AppendAllText(strFile, bon.BelegDatumUhrzeit.ToString("yyyy-MM-ddTHH:mm:ss") + ";" + umsatz + ";" + strJWS + Environment.NewLine);
                }
                catch (Exception ex)
                {
                    ret.success = false;
                    ret.AddMessage("DEP nicht geschrieben: {0}", true, ex.Message);
                    Log("SignaturStatus {0}: {1}", strFile, ex.Message);
                    return ret;
                }
                Belege[fo.KassenID + "_" + bon.BelegNummer] = strJWS;
            }

            string strCert = strAnbieter + ":" + strSerial;
            string strSig = Convert.ToBase64String(sigWert);
            liste.ForEach(b =>
            {
                b.KassenID = fo.KassenID;
                b.CertSerial = strCert;
                b.Base64Signatur = strSig;
            });
            return ret;
        }

        /// <summary>
        /// Machine-readable code of a signed receipt, found by KassenID and BelegNummer, or "" for a
        /// receipt without signature. Base32 gives the OCR form (turnover counter, previous
        /// signature and signature in Base32), Base64URL the signature in base64url, every other
        /// coding the Base64 form of the QR code.
        /// </summary>
        public static string QR(Bon bon, CODIERUNG c)
        {
            string strJWS = JWS(bon.KassenID, bon.BelegNummer);
            if (strJWS == null) return "";
            string[] f = Felder(strJWS);
            byte[] sig = Crypt.base64urldecode(strJWS.Split('.')[2]);
            if (c == CODIERUNG.Base32)
            {
                f[10] = Base32.ToString(Convert.FromBase64String(f[10]));
                f[12] = Base32.ToString(Convert.FromBase64String(f[12]));
                return String.Join("_", f) + "_" + Base32.ToString(sig);
            }
            return String.Join("_", f) + "_" + (c == CODIERUNG.Base64URL ? helper.ToBase64url(sig) : Convert.ToBase64String(sig));
        }

        /// <summary>
        /// The JWS compact string of a receipt, or null.
        /// </summary>
        public static string JWS(string strKassenID, long nBelegNummer)
        {
            if (String.IsNullOrEmpty(strKassenID)) return null;
            string strJWS;
            lock (lockSig)
            {
                if (!geladen.Contains(strKassenID))
                {
                    LeseDEP(strKassenID).ForEach(z =>
                    {
                        string[] f = Felder(z[2]);
                        Belege[strKassenID + "_" + f[3]] = z[2];
                    });
                    geladen.Add(strKassenID);
                }
                Belege.TryGetValue(strKassenID + "_" + nBelegNummer, out strJWS);
            }
            return strJWS;
        }

        public static string DEPFile(string strKassenID)
        {
            return Path.Combine(Globals.LfdPath, strKassenID + "_DEP.txt");
        }

        /// <summary>
        /// The DEP lines of a register: date, turnover counter, JWS compact string.
        /// </summary>
        public static List<string[]> LeseDEP(string strKassenID)
        {
            string strFile = DEPFile(strKassenID);
            List<string[]> ret = new List<string[]>();
            if (!File.Exists(strFile)) return ret;
            foreach (string z in File.ReadAllLines(strFile))
            {
                string[] s = z.Split(';');
                if (s.Length == 3) ret.Add(s);
            }
            return ret;
        }

        /// <summary>
        /// The fields of the machine-readable code in a JWS, split at '_' (field 0 is empty).
        /// </summary>
        public static string[] Felder(string strJWS)
        {
            return Encoding.UTF8.GetString(Crypt.base64urldecode(strJWS.Split('.')[1])).Split('_');
        }

        static byte[] Hash(string str)
        {
            using (SHA256Managed sha = new SHA256Managed())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// Cents as "1234,56" without grouping.
        /// </summary>
        static string Betrag(long n)
        {
            return (n < 0 ? "-" : "") + (Math.Abs(n) / 100) + "," + (Math.Abs(n) % 100).ToString("00");
        }
    }
}
