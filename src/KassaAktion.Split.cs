/*
 * Implements the split of an open bill between a left and a right area (bereich), plus the helpers
 * for adding lines and recomputing subtotals. Taste_Split starts split mode by wrapping every bon
 * of the current list in a Splitbon under an "ALLES" head row. SplitSetAllesLinksRechts can move
 * all quantities to one side. SplitFertig then writes the left result back to the left area,
 * appends the right result to whatever the right area already holds, and sends Schank bons where
 * the tap flags and table areas require it. State shared across calls lives in BonList, bSplit,
 * bIsListeValid, bIsBelegListe, bereich and SelIndex, so SplitFertig is only meaningful after
 * Taste_Split has put BonList into Splitbon form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Kassa
{
    internal partial class KassaAktion
    {
        /// <summary>
        /// Finishes the split and returns true only when some line was moved right; on return
        /// BonList holds the right-hand bons and bereich is the right area.
        /// </summary>
        public bool SplitFertig(Bereich bereichLinks, Bereich bereichRechts, bool bBlock)
        {
            string strLogAktion = "SplitFertig";
            Display2L = "";
            Splitbon splitbon;
            // Stk2 is the right-hand quantity of each Splitbon; if every row has 0 there, nothing
            // moved, so split mode ends with the left list restored.
            if (BonList.Find((Bon b) => ((Splitbon)b).Stk2 != 0) == null)
            {
                bSplit = false;
                BonList = SplitRechtsLinks(false);
                Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "Keine Aenderung", BedNum, bereichLinks.Name, null, "", "", "", "", "");
                return false;
            }
            Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "", BedNum, bereichLinks.Name + " <-> " + bereichRechts.Name, null, "", "", "", "", "");
            // num takes the Bediener of the first real line; the "ALLES" head row has bonArt none
            // and is skipped so its 0 is never picked.
            int num = 0;
            for (int i = 0; i < BonList.Count; i++)
            {
                splitbon = (BonList[i] as Splitbon);
                if (splitbon.bonArt != Bon.BonArt.none)
                {
                    if (num == 0 && splitbon.Bediener != 0)
                    {
                        num = splitbon.Bediener;
                    }
                    if (splitbon.bonArt != Bon.BonArt.Leer && splitbon.Stk2 != 0)
                    {
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "", BedNum, bereichLinks.Name + " <-> " + bereichRechts.Name, null, "", string.Format("{0} {1}", splitbon.Plu, splitbon.Display), string.Format("{0} <-> {1}", splitbon.Stk1, splitbon.Stk2), "", "");
                    }
                }
            }
            // Every left bon is forced onto bereichLinks before being stored, so rows that came
            // from the "ALLES" list carry the left area again.
            BonListe obj = SplitRechtsLinks(false);
            obj.ForEach(delegate (Bon b)
            {
                if (!b.bereich.Equals(bereichLinks, false))
                {
                    b.bereich.Set(bereichLinks, true);
                }
            });
            // Falls back to the current operator BedNum when no line carried a Bediener.
            obj.Bediener = ((num != 0) ? num : BedNum);
            obj.ForEach(delegate (Bon b)
            {
                b.TBLOCK_RC = false;
            });
            // Hands the complete left list to the open-bon store with Replace status for
            // bereichLinks.
            Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, bereichLinks, obj.Bons);
            // A cash (IsBar) target always gets the current operator; otherwise the original owner
            // keeps the bons, e.g. num 7, BedNum 3, table target gives 7.
            int num2 = (num == 0 || bereichRechts.IsBar) ? BedNum : num;
            BonListe bonListe = SplitRechtsLinks(true);
            bonListe.ForEach(delegate (Bon b)
            {
                b.TBLOCK_RC = false;
            });
            bonListe.Bediener = num2;
            bonListe.ForEach(delegate (Bon b)
            {
                b.bereich.Copy(bereichRechts);
            });
            // An empty right list leaves nothing to transfer, so the working list is dropped and
            // marked invalid instead of being shown.
            if (bonListe.Count > 0)
            {
                if (!bereichRechts.IsEmpty)
                {
                    // The right area's existing bons are loaded and the moved bons appended, so an
                    // occupied target table keeps its own lines; its operator, if it has any bons,
                    // overrides num2.
                    BonListe ListZiel = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereichRechts, null), false, true);
                    if (ListZiel.Count > 0)
                    {
                        num2 = ListZiel.Bediener;
                    }
                    bonListe.ForEach(delegate (Bon b)
                    {
                        ListZiel.AddAppend(b);
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion + " - Rechts", "", BedNum, bereichRechts.Name, b.Plu + " " + b.Display, b.strStk, "", "", "", "");
                    });
                    ListZiel.Bediener = num2;
                    Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, bereichRechts, ListZiel.Bons);
                }
            }
            else
            {
                BonList.Items.Clear();
                bIsListeValid = false;
                bIsBelegListe = false;
                bSplit = false;
                return false;
            }
            bool bPark = false;
            BonListe bonListe2 = new BonListe();
            // In Schank mode a left table is removed and its tap-only (PL_NURSCHL) lines are
            // re-sent as guest bons.
            if (Globals.IsNurKomplett() && bereichLinks.art == BereichArt.Tisch)
            {
                Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "Schank Tisch loeschen", BedNum, bereichLinks.Name, null, "", "", "", "", "");
                int nNum = bereichLinks.nNum;
                if (nNum > 0)
                {
                    // nNum 0 or less has no Schank table to remove.
                    FileSchank.TischLoeschenAnlegen(nNum, 0, FileBon.BereichStatus.Remove);
                }
                for (int j = 0; j < obj.Count; j++)
                {
                    Bon bon = obj[j];
                    if (bon.TSCHANK && bon.PL_NURSCHL)
                    {
                        bon.TCRED_RC = false;
                        bon.TSPAR_RC = false;
                        bon.PL_DRUCK_FL = 0u;
                        bon.TGAST_RC = true;
                        bonListe2.Add(bon);
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "Schank Tisch hinzufuegen", bon.Bediener.ToString(), bon.bereich.Name, bon.Plu + " " + bon.Display, bon.strStk, "", "", "", "");
                    }
                }
                if (bonListe2.Count > 0)
                {
                    sendSchankBon(bonListe2, -1);
                }
                // When the right side belongs to a different operator than the left, copies of the
                // moved tap lines are sent as cancellations (TSTOE_RC) under the left operator,
                // and bPark marks that this happened.
                if (num != num2)
                {
                    bonListe2.Items.Clear();
                    for (int k = 0; k < bonListe.Count; k++)
                    {
                        // Copies are used so the flag changes do not reach the bons stored in
                        // bonListe, which are sent again below.
                        Bon bon2 = new Bon(bonListe[k]);
                        if (bon2.TSCHANK && bon2.PL_NURSCHL)
                        {
                            bon2.TSTOE_RC = true;
                            bon2.TGAST_RC = false;
                            bon2.TCRED_RC = false;
                            bon2.PL_DRUCK_FL = 0u;
                            bon2.Bediener = num;
                            bonListe2.Add(bon2);
                            bPark = true;
                            Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "Schank Bon loeschen", bon2.Bediener.ToString(), bon2.bereich.Name, bon2.Plu + " " + bon2.Display, bon2.strStk, "", "", "", "");
                        }
                    }
                    // Numbers the cancellation bons with the left area before sending.
                    bonListe2.setNummer(bereichLinks, false);
                    sendSchankBon(bonListe2, -1);
                }
            }
            // The moved tap lines are sent for the right table; TSPAR_RC follows bPark, so they
            // are flagged that way only after a cancellation on the left.
            if (Globals.IsNurKomplett() && bereichRechts.art == BereichArt.Tisch && bonListe.Count > 0)
            {
                bonListe2.Items.Clear();
                for (int l = 0; l < bonListe.Count; l++)
                {
                    Bon bon3 = bonListe[l];
                    if (bon3.TSCHANK && bon3.PL_NURSCHL)
                    {
                        bon3.TCRED_RC = false;
                        bon3.TSPAR_RC = bPark;
                        bon3.PL_DRUCK_FL = 0u;
                        bon3.TGAST_RC = true;
                        bonListe2.Add(bon3);
                        string strLogAktion2 = "Schank " + (bPark ? "Bon" : "Tisch") + "hinzufügen";
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, strLogAktion2, bon3.Bediener.ToString(), bon3.bereich.Name, bon3.Plu + " " + bon3.Display, bon3.strStk, "", "", "", "");
                    }
                }
                if (bonListe2.Count > 0)
                {
                    sendSchankBon(bonListe2, -1);
                }
            }
            // Leaves split mode with the right area and its new bons as the current list.
            bSplit = false;
            BonList = bonListe;
            bereich = bereichRechts;
            return true;
        }

        /// <summary>
        /// Negative nReLi moves every quantity left, positive moves it right, zero leaves
        /// quantities unchanged; e.g. Stk1 2, Stk2 1 with nReLi 1 gives 0 and 3.
        /// </summary>
        public void SplitSetAllesLinksRechts(int nReLi)
        {
            string logAktion = "A-" + (bIsMobile ? "Mobile" : "Local") + ":Split";
            Globals.AktivLog.Write(logPlatz, VK, logAktion, "Alles nach " + ((nReLi < 0) ? "Links" : "Rechts"), null, "", null, "", "", "", "", "");
            for (int i = 0; i < BonList.Items.Count; i++)
            {
                Splitbon splitbon = (Splitbon)BonList.Items[i];
                // Rows of BonArt.Null are skipped, so their quantities never move.
                if (splitbon != null && splitbon.bonArt != Bon.BonArt.Null)
                {
                    if (nReLi < 0)
                    {
                        splitbon.Stk1 += splitbon.Stk2;
                        splitbon.Stk2 = 0;
                    }
                    else if (nReLi > 0)
                    {
                        splitbon.Stk2 += splitbon.Stk1;
                        splitbon.Stk1 = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Key handler that enters split mode, or leaves it through SplitCancel when already
        /// active.
        /// </summary>
        public bool Taste_Split()
        {
            string logAktion = "Taste_Split";
            if (getStammTaste() == null)
            {
                DisplayR = "Ungültige Taste";
                Globals.AktivLog.Write(logPlatz, VK, logAktion, logTaste + " = null", BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                return false;
            }
            if (!Globals.IsGastro())
            {
                Globals.AktivLog.Write(logPlatz, VK, logAktion, logTaste, BedNum, bereich.Name, null, "", logDisp, "Splitfunktion: keine Lizenz", "", "");
                MsgBox = "Die Splitfunktion\nist in dieser Lizenz nicht aktiviert";
                return false;
            }
            // Outside any mode, with a selected row in a non-valid list, the area of that row is
            // loaded first so the split works on its bons.
            if (!bSplit && !bZiffMode && !bIsBelegListe && !bIsListeValid && BonList.Count > 0 && SelIndex >= 0)
            {
                bereich.Copy(BonList[SelIndex].bereich);
                BonList.Items.Clear();
                Bediener_ladeBereich();
            }
            // Split only runs on a valid bon list that is not a receipt list; both flags are set
            // by the loading above or earlier.
            if (!bIsListeValid || bIsBelegListe)
            {
                bSplit = false;
                Globals.AktivLog.Write(logPlatz, VK, logAktion, logTaste, BedNum, bereich.Name, null, "", logDisp, "keine BonListe", "", "");
                return false;
            }
            if (!bSplit)
            {
                if (BonList.Count == 0)
                {
                    DisplayR = "keine Bon's";
                    Globals.AktivLog.Write(logPlatz, VK, logAktion, logTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    return false;
                }
                // Lines still open for entry (items or departments not marked tap-only) block the
                // split.
                if (BonList.Find((Bon b) => !b.PL_NURSCHL && (b.TPLU_RC || b.TSPA_RC)) != null)
                {
                    DisplayR = "offene Einträge vorhanden";
                    Globals.AktivLog.Write(logPlatz, VK, logAktion, logTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    return false;
                }
                BereichList bereichList = new BereichList();
                bereichList.Copy(BonList);
                bereichList.bereich.Copy(bereich);
                // Asks for the target area; on refusal its message is shown and the working list
                // is dropped.
                if (!bereichList.askBereich(BedNum))
                {
                    DisplayR = bereichList.strTiant;
                    Globals.AktivLog.Write(logPlatz, VK, logAktion, logTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    bIsBelegListe = false;
                    bIsListeValid = false;
                    BonList.Items.Clear();
                    return false;
                }
                bSplit = true;
                List<Splitbon> splitList = new List<Splitbon>();
                // Row 0 is a head row labelled "ALLES" with BonArt.none, followed by one Splitbon
                // per original bon.
                splitList.Add(new Splitbon(new Bon(Bon.BonArt.none, Bon.Zeile.Head, "ALLES", 0)));
                BonList.ForEach(delegate (Bon b)
                {
                    splitList.Add(new Splitbon(b));
                });
                BonList.Items.Clear();
                BonList = new BonListe(splitList.ToList<Bon>(), false, false);
                // The bill total starts entirely on the left, so the right display begins at
                // "0,00".
                long num = BonList.CalcSumme(false, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);
                DisplayR = bereich.Name + "\t" + helper.Ziff2Komm(num, ',');
                Display2L = helper.Ziff2Komm(num, ',');
                Display2R = "0,00";
                Globals.AktivLog.Write(logPlatz, VK, logAktion, logTaste, BedNum, bereich.Name, null, "", logDisp, Display2L + " - " + Display2R, "", "");
            }
            else
            {
                // Pressing the key again while splitting cancels the split.
                SplitCancel(true);
            }
            return true;
        }

        /// <summary>
        /// Accepts a price only when the text contains a '.' or ','; e.g. "12" fails, while "12,50"
        /// is handed to helper.tryZiff2Komm, whose result decides.
        /// </summary>
        private bool TryPreis(string s, out long lPreis)
        {
            lPreis = 0L;
            return s.Length != 0 && s.IndexOfAny(new char[]
            {
                '.',
                ','
            }) >= 0 && helper.tryZiff2Komm(s, out lPreis, 3);
        }

        /// <summary>
        /// Walks the list keeping a running sum of item and department amounts, stores it in each
        /// ZwSumme row's Umsatz and restarts at 0; e.g. 100, 250, ZwSumme, 50, ZwSumme gives 350
        /// and 50.
        /// </summary>
        private long ReCalcZwSummen(int nSelIndex)
        {
            long result = 0L;
            long num = 0L;
            bool sysNetto = Globals.StammDaten.sysNetto;
            for (int i = 0; i < BonList.Count; i++)
            {
                // Lines after the last ZwSumme are summed but stored nowhere.
                if (BonList[i].ZeileArt == Bon.Zeile.ZwSumme)
                {
                    BonList[i].Umsatz = num;
                    if (i == nSelIndex)
                    {
                        result = num;
                    }
                    num = 0L;
                }
                else
                {
                    if (BonList[i].TPLU_RC || BonList[i].TSPA_RC)
                    {
                        num += BonList[i].Betrag(sysNetto);
                    }
                }
            }
            // Returns the subtotal only when nSelIndex points at a ZwSumme row, otherwise 0.
            return result;
        }

        /// <summary>
        /// Adds bon after the row at nSelIndex, or merges it into a matching row, then recomputes
        /// subtotals and sets SelIndex.
        /// </summary>
        private void ListAdd(Bon bon, int nSelIndex, bool bSelEnde = true)
        {
            int nSelIndex2 = nSelIndex;
            StammSparte stammSparte = Globals.StammDaten.getStammSparte(bon.Sparte, false);
            // Out-of-range selections, vouchers, cash lines and departments with a SP_BARTYP
            // always go to the end of the list.
            if (nSelIndex < 0 || nSelIndex >= BonList.Count || bon.ZeileArt == Bon.Zeile.Gutschein || bon.ZeileArt == Bon.Zeile.Kassa || (stammSparte != null && stammSparte.SP_BARTYP != 0))
            {
                nSelIndex2 = BonList.Count - 1;
            }
            // Separator rows are placed after the last ordinary row, walking back past vouchers,
            // cash lines and SP_BARTYP rows.
            if (bon.ZeileArt == Bon.Zeile.ZwSumme || bon.ZeileArt == Bon.Zeile.ZwText || bon.ZeileArt == Bon.Zeile.none)
            {
                if (nSelIndex2 >= 0)
                {
                    Bon bon2 = BonList[nSelIndex2];
                    while (nSelIndex2 >= 0)
                    {
                        stammSparte = Globals.StammDaten.getStammSparte(bon2.Sparte, false);
                        if (bon2.ZeileArt != Bon.Zeile.Gutschein && bon2.ZeileArt != Bon.Zeile.Kassa && (stammSparte == null || stammSparte.SP_BARTYP == 0))
                        {
                            break;
                        }
                        nSelIndex2--;
                        if (nSelIndex2 >= 0 && nSelIndex2 < BonList.Count)
                        {
                            bon2 = BonList[nSelIndex2];
                            continue;
                        }
                        break;
                    }
                    // Two subtotal rows in a row are prevented by dropping the new one.
                    if (bon2.ZeileArt == Bon.Zeile.ZwSumme && bon.ZeileArt == Bon.Zeile.ZwSumme)
                    {
                        return;
                    }
                }
            }
            // num becomes the last ZwSumme or ZwText at or before the insertion point, so merging
            // starts at the current block.
            int num = -1;
            if (BonList.Count > 1 && !bon.PL_EINZELN)
            {
                int num2 = 0;
                while (num2 <= nSelIndex2 && num2 < BonList.Count)
                {
                    if (BonList[num2].ZeileArt == Bon.Zeile.ZwSumme || BonList[num2].ZeileArt == Bon.Zeile.ZwText)
                    {
                        num = num2;
                    }
                    num2++;
                }
            }
            if (!bon.PL_EINZELN)
            {
                // Surcharge and tender lines search from the insertion point, other lines from the
                // block start or row 0; the scan runs to the end of the list.
                for (int num2 = (bon.TBEI_RC || bon.TENDER_RC) ? nSelIndex2 : ((num >= 0) ? num : 0); num2 >= 0 && num2 < BonList.Count; num2++)
                {
                    Bon bon3 = BonList[num2];
                    if (!bon3.PL_EINZELN && bon3.IsEqualList(bon, true))
                    {
                        if (bon3.TBEI_RC)
                        {
                            bon3.Stk += bon.Stk;
                        }
                        else if (bon3.TPLU_RC)
                        {
                            bon3.setStk(bon3.Stk + bon.Stk);
                        }
                        else if (bon3.TSPA_RC)
                        {
                            bon3.betragArr.Add(bon.betragArr);
                        }
                        bIsListeValid = true;
                        if (bSelEnde)
                        {
                            SelIndex = BonList.Count - 1;
                        }
                        else
                        {
                            SelIndex = num2;
                        }
                        ReCalcZwSummen(SelIndex);
                        return;
                    }
                }
            }
            // Inserts right after nSelIndex2; when that is the last row (or the list is empty) the
            // bon is appended instead, and the selection then always moves to the end.
            int num3 = nSelIndex2 + 1;
            if (num3 >= 0 && num3 < BonList.Count)
            {
                BonList.Items.Insert(num3, bon);
                if (bSelEnde)
                {
                    SelIndex = BonList.Count - 1;
                }
                else
                {
                    SelIndex = num3;
                }
            }
            else
            {
                BonList.Items.Add(bon);
                SelIndex = BonList.Count - 1;
            }
            ReCalcZwSummen(SelIndex);
            bIsListeValid = true;
        }
    }
}
