/*
 * Classifies FinanzOnline request kinds and turns them into display text, maps signature-provider
 * IDs to names and back, and derives a short check value from an AES key. The send thread uses
 * these static helpers to pick the request to run and to label its progress and log messages. An
 * instance only groups a request kind with the signature unit and register data it applies to.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Kassa
{
    public class FinanzOnline
    {
        /// <summary>
        /// The first four kinds concern a signature unit, the KAS_ ones a register, and the next
        /// six special receipts; undefined, STATUS and KAS_STATUS fall in none of the IsSig, IsKas
        /// or IsBeleg groups.
        /// </summary>
        public enum ART { REGISTRIEREN, AUSSERBETRIEB, AUSFALL, WIEDERINBETRIEB, 
            KAS_REGISTRIEREN, KAS_AUSSERBETRIEB, KAS_AUSFALL, KAS_WIEDERINBETRIEB,
            Startbeleg, Monatsbeleg, Jahresbeleg, Sammelbeleg, Kontrollbeleg, Schlussbeleg, undefined,
            STATUS, KAS_STATUS };

        public FinanzOnline.ART art;
        public StammSignatur sig;
        public DatenKassaFO KassaFO;

        /// <summary>
        /// Each row holds a provider ID and its display text; Anbieter searches one column, returns
        /// the other and falls back to the last row.
        /// </summary>
        public static string[,] arrAnbieter = { { "AT1", "A-Trust (AT1)" }, { "AT2", "Global Trust (AT2)" }, 
                                                { "AT3", "PrimeSign (AT3)" }, { "AT8", "Simulation (AT8)" },
                                                { "AT9", "Test Anbieter (AT9)" } };

        public enum AnbieterSelect { FromID, FromText }

        /// <summary>
        /// Hashes the ASCII bytes of helper.Base64Encode(key) with SHA-256 and keeps the first 3 of
        /// the 32 hash bytes; 3 bytes are 24 bits, which Base64 writes as exactly 4 characters.
        /// </summary>
        public static string AES_KEY_CHK(string strAES_KEY)
        {
            SHA256Managed sha256 = new SHA256Managed();
            byte[] hash = sha256.ComputeHash(System.Text.Encoding.ASCII.GetBytes(helper.Base64Encode(strAES_KEY)));
            byte[] retb = new byte[3];

            System.Array.Copy(hash, 0, retb, 0, retb.Length);
            return System.Convert.ToBase64String(retb).Replace("=","");
        }

        public static bool IsSig(ART art) { return  art == ART.REGISTRIEREN
                                                    || art == ART.AUSFALL
                                                    || art == ART.WIEDERINBETRIEB
                                                    || art == ART.AUSSERBETRIEB; }

        public static bool IsKas(ART art) { return art == ART.KAS_REGISTRIEREN
                                                    || art == ART.KAS_AUSFALL
                                                    || art == ART.KAS_WIEDERINBETRIEB
                                                    || art == ART.KAS_AUSSERBETRIEB; }

        public static bool IsBeleg(ART art) { return art == ART.Startbeleg ||
                                                     art == ART.Monatsbeleg ||
                                                     art == ART.Jahresbeleg ||
                                                     art == ART.Sammelbeleg ||
                                                     art == ART.Kontrollbeleg ||
                                                     art == ART.Kontrollbeleg ||
                                                     art == ART.Schlussbeleg; }

        /// <summary>
        /// The plain and KAS_ variants of an event get the same German label, e.g. AUSFALL and
        /// KAS_AUSFALL both give "Ausfall"; every other kind returns its enum name, such as
        /// "Startbeleg".
        /// </summary>
        public static string strArt(ART art) 
        { 
            switch (art)
            {
                case ART.AUSFALL: return "Ausfall";
                case ART.REGISTRIEREN: return "Registrierung";
            }
            switch(art)
            {
                case ART.KAS_AUSFALL: return "Ausfall";
                case ART.KAS_REGISTRIEREN: return "Registrierung";
                case ART.WIEDERINBETRIEB: return "WiederInbetrieb";
                case ART.AUSSERBETRIEB: return "Außerbetrieb";
            }
            switch (art)
            {
                case ART.KAS_WIEDERINBETRIEB: return "WiederInbetrieb";
                case ART.KAS_AUSSERBETRIEB: return "Außerbetrieb";
            }
            return Enum.GetName(typeof(FinanzOnline.ART), art); 
        }

        /// <summary>
        /// Example: ("AT2", FromID) returns "Global Trust (AT2)" and ("PrimeSign (AT3)", FromText)
        /// returns "AT3"; an unknown input yields the last row, "Test Anbieter (AT9)" or "AT9".
        /// </summary>
        public static string Anbieter(string strID, AnbieterSelect s)
        {
            UInt32 ndxSrc = s == AnbieterSelect.FromID ? 0U : 1U;
            UInt32 ndxRet = s == AnbieterSelect.FromID ? 1U : 0U;

            for (int i = 0; i < arrAnbieter.GetLength((int)0U); i++ )
            {
                if(arrAnbieter[i, ndxSrc] == strID)
                {
                    return arrAnbieter[i, ndxRet];
                }
            }
            return arrAnbieter[arrAnbieter.GetLength(0)-1, ndxRet];
        }
    }
}
