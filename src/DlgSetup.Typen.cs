/*
 * Holds the setup dialog's enum definitions and two small helper classes. Taste identifies a key
 * by its value and digit flag and also carries its size and position. lastBonCmp stores the
 * identifying fields of one receipt through setBon and later checks another receipt against them
 * with cmpBon. clear returns lastBonCmp to its initial state, where no receipt is stored.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Management;
using System.IO.Ports;

namespace Kassa
{
    /// <summary>
    /// Setup-Dialog der Kasse
    /// </summary>
    public partial class DlgSetup : Form
    {
        #region public definitions
        public enum LastSelect
        {
            Taste,
            Seite,
            Prog,
            System,
            Display,
            none,
        }
        #endregion

        #region private definitions
        /// <summary>
        /// Zuordnung zwischen den angezeigten Änderungen und den Mehtoden
        /// </summary>
        private enum TasteAendernTyp
        {
            none,
            STIL,
            FARBE,
            RESET,
            SCHRIFT,
            LOESCHEN,
            ENABLE,
            EXIST,
            TEXT_UEBERNAHME,
            FREITEXT,
            TRANSPARENT,
            KEIN_RAND,
            ABRUNDUNG,
            RUND,
            BETRAG,
            NUR_CHEF,
            BEREICH_LISTE,
            KUNDENTEXT,
            MODE,
            SIZE,
            POSITION,
            NR_LINKS
        };
        enum setTyp { undef, alle, none };
        #endregion private definitions
    }

    #region class Taste
    public class Taste
    {
        public int nTaste;      // Wert
        public bool bZiff;      // Zifferntaste?

        public int SizeX = 0;   // Breite
        public int SizeY = 0;   // Höhe
        public int PosX = 0;
        public int PosY = 0;

        public Taste(int n, bool b)
        {
            nTaste = n;
            bZiff = b;
        }
        /// <summary>
        /// Two keys count as equal when nTaste and bZiff match; size and position are ignored, so a
        /// moved or resized key still compares equal. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public bool IsEqual(Taste n)
        {
            return (nTaste == n.nTaste && bZiff == n.bZiff);
        }
    }
    #endregion Taste
    #region class lastBonCmp
    /// <summary>
    /// Vergleicht den letzten Beleg mit dem letzten gedruckten
    /// </summary>
    class lastBonCmp
    {
        /// <summary>
        /// -1 means no receipt has been stored yet; clear sets it back to -1.
        /// </summary>
        public long Beleg = -1;
        public int BelegKreis;
        public long ReNummer;
        public Bereich bereich = new Bereich();
        public int Year;
        public int Mon;
        public int Day;

        public void clear()
        {
            Beleg = -1;
            BelegKreis = 0;
            ReNummer = 0;
            bereich.Clear();
            Year = 0;
            Mon = 0;
            Day = 0;
        }
        public void setBon(Bon bon)
        {
            Beleg = bon.BelegNummer;
            BelegKreis = bon.BelegKreis;
            ReNummer = bon.ReNummer;
            bereich.Copy(bon.bereich);
            Year = bon.Year;
            Mon = bon.Month;
            Day = bon.Day;
        }
        /// <summary>
        /// Fields are checked in order and the first mismatch returns false. The date is compared
        /// only when bTaeglich is true: a receipt with the same numbers and area but a different
        /// day matches with bTaeglich false and fails with bTaeglich true.
        /// </summary>
        public bool cmpBon(Bon bon, bool bTaeglich)
        {
            if (Beleg != bon.BelegNummer) return false;
            if (BelegKreis != bon.BelegKreis) return false;
            if (ReNummer != bon.ReNummer) return false;
            if (!bereich.Equals(bon.bereich, false)) return false;
            if (bTaeglich)
            {
                if (Year != bon.Year) return false;
                if (Mon != bon.Month) return false;
                if (Day != bon.Day) return false;
            }
            return true;
        }
    }
    #endregion class lastBonCmp
}
