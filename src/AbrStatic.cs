/*
 * Closes the open BAR areas at the end of a day or month settlement, then resets document numbers
 * for areas set up for it. BereicheSchliessen checks the open area bons twice. The first pass
 * counts the areas that may be closed and logs the rest. An optional OK/Cancel dialog can stop the
 * work. The second pass repeats the same tests and calls FileBon.BereichAbschliessen for each
 * match. Afterwards every area with AUTO_NUMMER and NUMMER_RESET gets FileBon.SetBelegNummer,
 * followed by FileBon.FileBelegNummer("BAR Auto").
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Kassa
{
    class AbrStatic
    {
        // Bereiche schliessen am Ende der Auto-Abrechnung - keine Abr.-Belege mehr möglich
        public static bool BereicheSchliessen(bool bMonat, string strLogText, bool bMsg = false, IWin32Window hParent = null, StammBediener bediener = null)
        {
            List<Bon> bonListBereiche = Globals.OffeneBons.getBereiche(0, BereichArt.BAR, false);
            StammBereich stammBereich;
            // nn counts areas that will be closed; fail counts areas whose master record rules out
            // closing in this mode.
            int nn = 0;
            int fail = 0;

            for (int i = 0; i < bonListBereiche.Count; ++i)
            {
                stammBereich = Globals.StammDaten.getStammBereich(bonListBereiche[i].bereich.art, false);
                // The area qualifies if its master record allows day closing (bMonat false) or
                // month closing (bMonat true), and a missing record counts as allowed through ??
                // true. Example: TAGABSCHLUSS false, MONABSCHLUSS true, so a day run skips it and
                // a month run closes it.
                if ((stammBereich?.TAGABSCHLUSS ?? true) && !bMonat || ((stammBereich?.MONABSCHLUSS ?? true) && bMonat))
                {
                    if (bediener != null)
                    {
                        // With an operator given, only that operator's areas count, unless
                        // bNurEigene is false for the area type, in which case other operators'
                        // areas count too.
                        if (bonListBereiche[i].Bediener == bediener.Value || !bediener.bNurEigene(bonListBereiche[i].bereich.art))
                            ++nn;
                    }
                    else
                    {
                        ++nn;
                    }
                }
                else
                {
                    ++fail;
                    Globals.KassaLog.InfoFormat(strLogText + ": " + (bMonat ? "Monat" : "Tag") + " offener Bereich: " + bonListBereiche[i].bereich.Name + " nicht schließen");
                }
            }
            // The dialog appears only when requested and something is closable; Cancel returns
            // false before anything is closed or renumbered.
            if (bMsg && nn > 0)
            {
                DialogResult dr = MyMessageBox.Show(hParent, nn == 1 ? "1 offenen Bereich abschließen?" : string.Format("{0} offene Bereiche abschließen?", nn),
                    MessageBoxButtons.OKCancel);
                if (dr != DialogResult.OK)
                {
                    Globals.KassaLog.InfoFormat(strLogText + ": " + (bMonat ? "Monat" : "Tag") + " Abschluss CANCEL");
                    return false;
                }
            }
            // This pass must repeat the first pass's tests so that exactly the counted areas are
            // closed.
            if (nn > 0 && bonListBereiche.Count > 0)
            {
                Globals.KassaLog.InfoFormat(string.Format("{0}: {1} Abschuss {2} offene Bereiche", strLogText, bMonat ? "Monat" : "Tag", nn));
                foreach (Bon bonHead in bonListBereiche)
                {
                    stammBereich = Globals.StammDaten.getStammBereich(bonHead.bereich.art, false);
                    if ((stammBereich?.TAGABSCHLUSS ?? true) && !bMonat || ((stammBereich?.MONABSCHLUSS ?? true) && bMonat))
                    {
                        if (bediener == null || bonHead.Bediener == bediener.Value || !bediener.bNurEigene(bonHead.bereich.art))
                        {
                            Globals.KassaLog.InfoFormat("          Bereich Abschluss: {0} Bediener {1}", bonHead.bereich.Name, bonHead.Bediener.ToString());
                            FileBon.BereichAbschliessen(bonHead.bereich, bonHead.Bediener, Globals.StammDaten.VK_Stelle);
                        }
                    }
                }
            }
            // Areas counted in fail stay open and are reported only when bMsg is set.
            if (fail > 0 & bMsg)
            {
                MyMessageBox.Show(hParent, (fail == 1 ? "1 offener Bereich bleibt vorhanden" : string.Format("{0} offene Bereiche bleiben vorhanden!", fail)) + " (Kein autom. Abschluss)");
            }
            // Runs whenever the user did not cancel, even if no area was closed.
            Globals.StammDaten.getIStammDaten("Bereich").ForEach(b =>
            {
                StammBereich stamb = b as StammBereich;
                if (stamb != null && stamb.AUTO_NUMMER && stamb.NUMMER_RESET)
                    FileBon.SetBelegNummer(stamb.bereichArt);
            });
            FileBon.FileBelegNummer("BAR Auto");
            return true;
        }
    }
}
