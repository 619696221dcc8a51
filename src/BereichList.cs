/*
 * Keeps one area (Bereich) and its list of receipt lines in step: setBereich pushes the area onto
 * every line, MergeFromBereich rebuilds the list from the area's stored open receipts, and
 * askBereich queries the open receipts for the area and keeps a message in strTiant.
 */
using System;
using System.Collections.Generic;

namespace Kassa
{
    internal class BereichList
    {
        public Bereich bereich = new Bereich();
        public BonListe liste = new BonListe();
        public bool bValid = false;
        public String strTiant = "";
        public bool nNeedKunde = false;

        /// <summary>
        /// Init BereichListe ( RggForm, BonForm )
        /// </summary>
        /// <param name="b">Bereich</param>
        /// <param name="bKeepPlatz">Ueberschreibe Platz wo kleiner</param>
        public void setBereich(Bereich b, bool bKeepPlatz)
        {
            bereich.Copy(b);
            liste.ForEach(delegate (Bon bl)
            {
                bl.bereich.Set(b, bKeepPlatz);
            });
        }
        public int Count { get { return (liste == null ? 0 : liste.Count); } }

        public void Copy(BereichList other)
        {
            bValid = other.bValid;
            bereich.Copy(other.bereich);
            liste.Copy(other.liste);
        }
        public void Copy(BonListe _Liste)
        {
            liste.Copy(_Liste);
        }
        public void MergeFromBereich()
        {
            MergeFromBereich(bereich);
        }
        /// <summary>
        /// Merges the current lines into a new list built from the stored open receipts of the
        /// area, then replaces liste with that merged list.
        /// </summary>
        public void MergeFromBereich(Bereich _bereich)
        {
            BonListe n = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, _bereich), false, true);
            this.liste.MergeInto(ref n, _bereich, true);
            this.liste = n;
        }

        public bool hasZeile(Bon.Zeile zeile)
        {
            if (liste == null)
                return false;
            if (liste.Count == 0)
                return false;
            // Null or empty lists give false; otherwise true when any line has the given line
            // type.
            return (null != liste.Find(delegate (Bon l) { return l.ZeileArt == zeile;  }));
        }
        public bool askBereich(int nBedNum)
        {
            // nTgast starts as the operator number and may be changed by AskBereich. The message
            // is built even for a failing answer, so strTiant is always set.
            int nTgast = nBedNum;
            long nOrderNumber = 0;
            FileBon.TischAntwort tiAnt = FileBon.TischAntwort.TIA_NOTISCH;
                tiAnt = Globals.OffeneBons.AskBereich(bereich, ref nTgast, out nOrderNumber);

            strTiant = FileBon.getTiantMessage(tiAnt, bereich, nTgast, nOrderNumber);
            return FileBon.IsTiAnt_OK(tiAnt);
        }
    }
}
