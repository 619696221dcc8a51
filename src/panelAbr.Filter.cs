/*
 * Builds the report panel over stored receipts: a list of days, a filter panel, and list views for
 * single receipts, detail lines, stock and other report types. User events such as clicking a day,
 * applying or clearing the filter, or pressing a view button end in Abr_lstTage_Select or
 * Abr_rbTyp_CheckedChanged, which choose a fill method by abrTyp. The fill methods shown read the
 * dialog into abrFilter, narrow it to the chosen days or months, load rows through FileBon, lay
 * out the column headers into abrPos through SwitchTo, and fill Abr_lstAnzeige. The methods share
 * the fields abrFilter, abrTyp, bMonat, abrFileNames and the cached lists, and use the bEdit flag
 * to keep change handlers idle while code sets controls. Selecting rows in the list shows their
 * total in a label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

namespace Kassa
{
    #region Einzelbons
    public partial class panelAbr : UserControl
    {

        #region Summen
        /// <summary>
        /// Adds up the selected rows of Abr_lstAnzeige and shows the total, or hides both labels
        /// when nothing is selected. Which rows count depends on the row type and the current
        /// abrTyp. Filter header rows never count.
        /// </summary>
        void Abr_lstAnzeige_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Abr_lstAnzeige.SelectedIndices.Count == 0)
            {
                Abr_lbLstAuswahl.Visible = false;
                Abr_lbLstAuswahlBetrag.Visible = false;
                return;
            }
            long lbetrag = 0;
            ZahlArt sumZahlArt = ZahlArt.none;
            // Payment-type box index 0 means all types, and index n maps to ZahlArt value n-1. For
            // example, index 2 gives (ZahlArt)1, and only that share of each receipt is summed.
            if (Abr_cbTypBar.SelectedIndex > 0)
            {
                sumZahlArt = (ZahlArt)(Abr_cbTypBar.SelectedIndex - 1);
            }

            for (int i = 0; i < Abr_lstAnzeige.SelectedIndices.Count; i++)
            {

                int idx = Abr_lstAnzeige.SelectedIndices[i];
                // Receipt rows count in every view except SPARTE. Stock-in receipts and filter
                // rows are skipped. Settlement receipts (bonArtAbr) count only while the day or
                // month settlement option is checked.
                if ((Abr_lstAnzeige.Items[idx].GetType() == typeof(Bon)) && (abrTyp != AbrTyp.SPARTE))
                {
                    Bon bb = (Bon)Abr_lstAnzeige.Items[idx];
                    if ((bb.Lagein == false) && (bb.ZeileArt != Bon.Zeile.Filter))
                    {
                        if ((!bb.bonArtAbr) || (Abr_labelSort_rbAbreTag.Checked) || (Abr_labelSort_rbAbreMon.Checked))
                        {
                            lbetrag += sumZahlArt == ZahlArt.none ? bb.BetragGesamt : bb.BetragZahlArt(sumZahlArt);
                        }
                    }
                }
                else if ((Abr_lstAnzeige.Items[idx].GetType() == typeof(DetailItem)) &&
                    ((abrTyp == AbrTyp.DETAIL) || (abrTyp == AbrTyp.LAGER)))
                {
                    DetailItem di = (DetailItem)Abr_lstAnzeige.Items[idx];
                    if (di.typ == DetailItem.Typ.Filter)
                        continue;
                    lbetrag += di.Betrag(Globals.StammDaten.sysNetto);
                }
                else if ((abrTyp == AbrTyp.SPARTE) && (bMonat || (Abr_lstAnzeige.Items[idx].GetType() == typeof(Bon))))
                {
                    Bon bb = Abr_lstAnzeige.Items[idx] as Bon;
                    if (bb == null || bb.ZeileArt == Bon.Zeile.Filter)
                        continue;
                    lbetrag += bb.BetragGesamt;
                }
                else if ((Abr_lstAnzeige.Items[idx].GetType() == typeof(BedienerItem)) && (abrTyp == AbrTyp.BEDIENER))
                {
                    BedienerItem bt = (BedienerItem)Abr_lstAnzeige.Items[idx];
                    if (bt.typ == DetailItem.Typ.Filter)
                        continue;
                    lbetrag += bt.BarUmsatz + bt.UnBarUmsatz;
                }
            }
            Abr_lbLstAuswahl.Visible = true;
            Abr_lbLstAuswahlBetrag.Visible = true;
            Abr_lbLstAuswahlBetrag.Text = helper.Ziff2Komm(lbetrag, ',');
        }
        #endregion Summen

        #region Filter
        /// <summary>
        /// Reloads the receipts for the months in abrFileNames and rebuilds the day list from them.
        /// Only whether strFileName is null matters: when it is not null, the file list is replaced
        /// by the single file from Globals.BonDaten.getFileName(), and the argument's value is not
        /// read.
        /// </summary>
        private void Abr_ReFillTage(string strFileName = null)
        {
            if (strFileName != null)
            {
                abrFileNames.Clear();
                abrFileNames.Add(Globals.BonDaten.getFileName());
            }
            abrBon_EinzelBons = abrBon_EinzelBons ?? new List<Bon>();
            abrFilter.strMonate = abrFileNames.ToArray();
            FilterTagMonat();

            if (abrBon_EinzelBons != null)
                abrBon_EinzelBons.Clear();
            // Marking the filter as BONLIST before loading also tells Abr_FillList_EinzelBons that
            // the cached list already holds single receipts, so a later call with bReLoad false
            // reuses it.
            abrFilter.abrTyp = AbrTyp.BONLIST;
            abrBon_EinzelBons = FileBon.getBonlist(abrFilter);
            Abr_FillList_Tage(true);
        }

        /// <summary>
        /// Builds the period text for the list header, such as "Tag - d.M.yyyy". With bDate true it
        /// builds a compact yyyyMMdd form instead and leaves out the words. The source is the
        /// filter's date range if one is set, then the selected days, and otherwise the month file
        /// names.
        /// </summary>
        private string GetAbrZeitraum(bool bDate = false)
        {
            string sTxt = "";
            if (abrFileNames.Count == 0)
            {
                return sTxt;
            }

            // The thirteen entries are indexed by Month-1. The last entry is empty, so the value
            // 13 (index 12) gives empty text.
            string[] mon_str = {
                                   "Jän",
                                   "Feb",
                                   "März",
                                   "April",
                                   "Mai",
                                   "Juni",
                                   "Juli",
                                   "Aug",
                                   "Sept",
                                   "Okt",
                                   "Nov",
                                   "Dez",
                                   ""
                               };
            // The filter's date range is used only when "all days" is not checked and both TagVon
            // and TagBis differ from default(DateTime).
            if ((!Abr_rbTagWahlAlle.Checked) && (abrFilter.TagVon != default(DateTime)) && (abrFilter.TagBis != default(DateTime)))
            {
                if (!bDate)
                {
                    sTxt = "Tag";
                }
                if (abrFilter.TagVon == abrFilter.TagBis)
                {
                    if (!bDate)
                    {
                        sTxt += string.Format(" - {0}.{1}.{2}", abrFilter.TagVon.Day, abrFilter.TagVon.Month, abrFilter.TagVon.Year);
                    }
                    else
                    {
                        sTxt += string.Format("{0:yyyyMMdd}", abrFilter.TagVon);
                    }
                }
                else
                {
                    if (!bDate)
                    {
                        // For a range, "Tage von" replaces "Tag", and the months are written with
                        // the abbreviations from mon_str instead of numbers.
                        sTxt = "Tage von";
                    }
                    if (!bDate)
                    {
                        sTxt += string.Format(" {0}.{1}.{2} - {3}.{4}.{5}", abrFilter.TagVon.Day, mon_str[abrFilter.TagVon.Month - 1], abrFilter.TagVon.Year, abrFilter.TagBis.Day, mon_str[abrFilter.TagBis.Month - 1], abrFilter.TagBis.Year);
                    }
                    else
                    {
                        sTxt += string.Format("{0:yyyyMMdd} - {1:yyyyMMdd}", abrFilter.TagVon, abrFilter.TagBis);
                    }
                }
            }
            else if ((!Abr_rbTagWahlAlle.Checked) && (Abr_lstTage.SelectedItems.Count > 0))
            {
                if (!bDate)
                {
                    sTxt = "Tag";
                }

                if (Abr_lstTage.SelectedItems.Count == 1)
                {
                    // When the day list holds only one item, that item is selected again by index
                    // before it is read.
                    if (Abr_lstTage.Items.Count == 1)
                    {
                        Abr_lstTage.SelectedIndex = 0;
                    }
                    Bon sel = (Bon)Abr_lstTage.SelectedItem;
                    if (!bDate)
                    {
                        sTxt += string.Format(" - {0}.{1}.{2}", sel.Day, sel.Month, sel.Year);
                    }
                    else
                    {
                        sTxt += string.Format("{0:0000}{1:00}{2:00}", sel.Year, sel.Month, sel.Day);
                    }
                }
                else
                {
                    // For several selected days, von takes the first selected index and bis the
                    // last. einzeln becomes true if any index skips over its predecessor. For
                    // example, indices 2,3,5 give von 2 and bis 5, and at 5 the test bis+1=4 < 5
                    // sets einzeln, so the text reads "Einzelne Tage". Indices 2,3,4 read "Tage
                    // von".
                    bool einzeln = false;
                    int von = -1;
                    int bis = -1;
                    for (int i = 0; i < Abr_lstTage.SelectedIndices.Count; i++)
                    {
                        if (von == -1)
                        {
                            von = Abr_lstTage.SelectedIndices[i];
                        }
                        else if ((bis + 1) < Abr_lstTage.SelectedIndices[i])
                        {
                            einzeln = true;
                        }
                        bis = Abr_lstTage.SelectedIndices[i];
                    }
                    Bon bonVon = (Bon)Abr_lstTage.Items[von];
                    Bon bonBis = (Bon)Abr_lstTage.Items[bis];
                    if (!bDate)
                    {
                        sTxt = einzeln ? "Einzelne Tage" : "Tage von";
                        sTxt += string.Format(" {0}.{1}.{2} - {3}.{4}.{5}", bonVon.Day, mon_str[bonVon.Month - 1], bonVon.Year, bonBis.Day, mon_str[bonBis.Month - 1], bonBis.Year);
                    }
                    else
                    {
                        // In date form sTxt is still empty here, because "Tag" was only set for
                        // the text form.
                        sTxt += string.Format("{0:0000}{1:00}{2:00} - {3:0000}{4:00}{5:00}", bonVon.Year, bonVon.Month, bonVon.Day, bonBis.Year, bonBis.Month, bonBis.Day);
                    }
                }
            }
            else
            {
                // With no day selection, the period comes from the file names: each name without
                // extension is split at '_', and part 1 is taken as the month number. For parts p0
                // and "3", the text form is " März p0" and the date form is "p03".
                try
                {
                    var sss = Path.GetFileNameWithoutExtension(abrFileNames[0]).Split("_".ToCharArray());
                    int von = 13;
                    if (sss.Length > 1)
                    {
                        int.TryParse(sss[1], out von);
                        if (!bDate)
                        {
                            sTxt += " " + mon_str[von - 1] + " " + sss[0];
                        }
                        else
                        {
                            sTxt += sss[0] + sss[1];
                        }
                    }
                    // A second month is appended only when there are several files and the last
                    // file's month differs from the first's.
                    if (abrFileNames.Count > 1)
                    {
                        sss = Path.GetFileNameWithoutExtension(abrFileNames[abrFileNames.Count - 1]).Split("_".ToCharArray());
                        int bis = 13;
                        if (sss.Length > 1)
                        {
                            int.TryParse(sss[1], out bis);
                            if (von != bis)
                            {
                                if (!bDate)
                                {
                                    sTxt += string.Format(" - {0} {1}", mon_str[bis - 1], sss[0]);
                                }
                                else
                                {
                                    sTxt += " - " + sss[0] + sss[1];
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged, and the text built so far is returned.
                    Globals.KassaLog.ErrorFormat("GetAbrZeitraum {0}\n{1}", ex.Message, ex.StackTrace);
                }
            }
            return sTxt;
        }
        /// <summary>
        /// Refills the current view for the new day selection. It does nothing while bEdit is set.
        /// Abr_FillDetail and Abr_FillLager later set bMonat again from Abr_rbTagWahlAlle.
        /// </summary>
        void Abr_lstTage_Select()
        {
            if (bEdit)
                return;

            if (abrTyp == AbrTyp.BONLIST)
                Abr_FillList_EinzelBons(true);
            if (abrTyp == AbrTyp.BEDIENER)
                Abr_FillBediener();
            if (abrTyp == AbrTyp.DETAIL)
            {
                bMonat = false;
                Abr_FillDetail(false);
            }
            if (abrTyp == AbrTyp.LAGER)
            {
                bMonat = false;
                // Without stock keeping, a message is shown and the list is not refilled. In
                // "verbrauch" mode, stock is shown as a detail list in LAGER mode. Any other mode
                // uses the stock list.
                if (Globals.IsLager() == LagerArt.kein)
                {
                    MyMessageBox.Show(this, "Lager nicht erlaubt", MessageBoxButtons.OK, false, null, null);
                    return;
                }
                if (Globals.IsLager() == LagerArt.verbrauch)
                {
                    Abr_FillDetail(true);
                }
                else
                {
                    Abr_FillLager();
                }
            }
            if (abrTyp == AbrTyp.SPARTE)
            {
                bMonat = false;
                Abr_FillSparte();
            }
        }
        /// <summary>
        /// bEdit is held while the selection is cleared, so handlers guarded by it stay idle. The
        /// view is then refilled once, after bEdit is false again, because Abr_lstTage_Select
        /// returns early while it is set.
        /// </summary>
        private void Abr_rbTagWahlAlle_Click(object sender, EventArgs e)
        {
            bEdit = true;
            Abr_lstTage.SelectedIndex = -1;
            bEdit = false;
            Abr_lstTage_Select();
        }
        /// <summary>
        /// Switching to single days selects the first day, if there is one, before the refill.
        /// </summary>
        private void Abr_rbTagWahlTag_Click(object sender, EventArgs e)
        {
            bEdit = true;
            if (Abr_lstTage.Items.Count > 0)
            {
                Abr_lstTage.SelectedIndex = 0;
            }
            bEdit = false;
            Abr_lstTage_Select();
        }
        /// <summary>
        /// Clicking a day forces the single-day option on under bEdit, then refills once.
        /// </summary>
        private void Abr_lstTage_Click(object sender, EventArgs e)
        {
            bEdit = true;
            Abr_rbTagWahlTag.Checked = true;
            bEdit = false;
            Abr_lstTage_Select();
        }
        private void Abr_lbTage_Click(object sender, EventArgs e)
        {
            // Reads the day list of the chosen months again, for receipts booked meanwhile.
            Abr_ReFillTage(null);
            Abr_lstTage_Select();
        }
        /// <summary>
        /// Groups the loaded receipts by calendar day and adds one placeholder Bon per day, whose
        /// AnzZeilen holds that day's receipt count. For example, three receipts on one day and one
        /// on another give two entries with AnzZeilen 3 and 1, sorted by date.
        /// </summary>
        private void Abr_FillList_Tage(bool bReload = true)
        {
            abrBon_TagBons = abrBon_TagBons ?? new List<Bon>();
            abrBon_TagBons.Clear();

            var query =
               from b in abrBon_EinzelBons
               group b by new { b.Year, b.Month, b.Day };
            var query2 = from b in query
                         select new
                         {
                             cnt = b.Count(),
                             val = b.First()
                         };
            foreach (var g in query2)
            {
                Bon btmp = new Bon();
                btmp.AnzZeilen = g.cnt;
                btmp.Year = g.val.Year;
                btmp.Month = g.val.Month;
                btmp.Day = g.val.Day;
                abrBon_TagBons.Add(btmp);
            }
            BonList_Sort bs = new BonList_Sort(BonList_Sort.Sort.DATUM);

            abrBon_TagBons.Sort(bs);

            Abr_lstTage.Items.Clear();
            Abr_lstTage.Items.AddRange(abrBon_TagBons.ToArray());
            Abr_lstTage.Invalidate();
        }
        /// <summary>
        /// Refills whatever view abrTyp names, with the filter as it is now. Applying and clearing
        /// the filter also call this method. Unlike Abr_lstTage_Select, it leaves bMonat as it is.
        /// </summary>
        private void Abr_rbTyp_CheckedChanged(object sender, EventArgs e)
        {
            if (bEdit)
                return;
            if (abrTyp == AbrTyp.DETAIL)
                Abr_FillDetail(false);
            if (abrTyp == AbrTyp.LAGER)
            {
                if (Globals.IsLager() == LagerArt.verbrauch)
                    Abr_FillDetail(true);
                else
                    Abr_FillLager();
            }
            if (abrTyp == AbrTyp.SPARTE)
                Abr_FillSparte();
            if (abrTyp == AbrTyp.BONLIST)
                Abr_FillList_EinzelBons(true);
            if (abrTyp == AbrTyp.BEDIENER)
                Abr_FillBediener();
        }

        /// <summary>
        /// Keeps the PLU combo box in step with the typed number. bEdit stops the combo box handler
        /// from writing the text back. Text that is not a number is ignored, and 0 selects entry 0,
        /// which means no filter.
        /// </summary>
        private void Abr_edPLUFilter_TextChanged(object sender, EventArgs e)
        {
            if (bEdit)
            {
                return;
            }
            bEdit = true;
            int nr = 0;
            if (!int.TryParse(Abr_edPLUFilter.Text, out nr))
            {
                bEdit = false;
                return;
            }
            if (nr == 0)
            {
                Abr_cbPLUFilter.SelectedIndex = 0;
            }
            else
            {
                int itmp = 0;
                // An entry matches when its first five characters parse to the number.
                // int.TryParse accepts leading spaces, so "   42" matches 42. If nothing matches,
                // the selection stays as it was.
                for (int i = 0; i < Abr_cbPLUFilter.Items.Count; i++)
                {
                    if (int.TryParse(Abr_cbPLUFilter.Items[i].ToString().Substring(0, 5), out itmp))
                    {
                        if (itmp == nr)
                        {
                            Abr_cbPLUFilter.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            bEdit = false;
        }

        /// <summary>
        /// Writes the selected entry's PLU number into the text field, under bEdit so the text
        /// handler does not search again. Index 0 or no selection clears the text.
        /// </summary>
        private void Abr_cbPLUFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (bEdit)
            {
                return;
            }
            bEdit = true;
            if (Abr_cbPLUFilter.SelectedIndex <= 0)
            {
                Abr_edPLUFilter.Text = "";
                bEdit = false;
                return;
            }
            int nr = 0;
            int.TryParse(Abr_cbPLUFilter.SelectedItem.ToString().Substring(0, 5).Trim(), out nr);
            Abr_edPLUFilter.Text = nr.ToString();
            bEdit = false;
        }

        private void Abr_butFilter_Click(object sender, EventArgs e)
        {
            // "Filter" opens and closes the filter panel; its "Anwenden" reloads the current view
            // with the filter and closes the panel unless it is pinned.
            if (sender == Abr_butFilter)
            {
                panelFilter.Visible = !panelFilter.Visible;
                // BringToFront keeps the panel above the list it overlaps.
                panelFilter.BringToFront();
                return;
            }
            Globals.AktivLog.Write("", "", "Abr. Taste Filter anwenden", "");
            // Applying reuses the refill handler, so the view type stays the same and only the
            // filter changes. The button color then shows whether a filter is active.
            Abr_rbTyp_CheckedChanged(sender, e);
            setFilterButColor();
            if (!bPinned)
                panelFilter.Visible = false;
        }

        /// <summary>
        /// Resets the filter object and the dialog together. bEdit keeps the PLU sync handlers and
        /// the refill handler idle while the controls are set. FilterToDialog runs after Init so
        /// the dialog shows the empty filter. The single refill must come after bEdit is false
        /// again.
        /// </summary>
        private void Filt_butKeinFilter_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste Kein Filter", "");
            bEdit = true;
            abrFilter.Init();
            foreach (ComboBox cb in new ComboBox[] { Abr_cbSparteFilter, Abr_cbKelFilter, Abr_cbPLUFilter, Abr_cbTypBar })
                if (cb.Items.Count > 0)
                    cb.SelectedIndex = 0;
            foreach (TextBox ed in new TextBox[] { Abr_edPLUFilter, Abr_edVerkaufStelle, Abr_edTextFilter, Abr_edZeitVon, Abr_edZeitBis, Abr_edDatumVon, Abr_edDatumBis })
                ed.Text = "";
            FilterToDialog();
            bEdit = false;
            Abr_rbTyp_CheckedChanged(sender, e);
            setFilterButColor();
        }

        /// <summary>
        /// The reset buttons change only the combo box; the list is reloaded when the filter is
        /// applied.
        /// </summary>
        private void Abr_butResetSparte_Click(object sender, EventArgs e)
        {
            if (Abr_cbSparteFilter.Items.Count > 0)
                Abr_cbSparteFilter.SelectedIndex = 0;
        }

        private void Abr_butResetBediener_Click(object sender, EventArgs e)
        {
            if (Abr_cbKelFilter.Items.Count > 0)
                Abr_cbKelFilter.SelectedIndex = 0;
        }

        private void Abr_butResetPLU_Click(object sender, EventArgs e)
        {
            // The PLU number field follows through Abr_cbPLUFilter_SelectedIndexChanged.
            if (Abr_cbPLUFilter.Items.Count > 0)
                Abr_cbPLUFilter.SelectedIndex = 0;
        }

        /// <summary>
        /// While pinned, applying the filter leaves the panel open.
        /// </summary>
        private void Filt_butFix_Click(object sender, EventArgs e)
        {
            bPinned = !bPinned;
            Filt_butFix.Image = bPinned ? pinRot : pinGrau;
        }

        /// <summary>
        /// MouseFilt stores the grab point relative to the panel, for dragging.
        /// </summary>
        private void panelFilter_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                MouseFilt = e.Location;
        }

        /// <summary>
        /// Moves the panel by how far the cursor has moved from the grab point, so that point stays
        /// under the cursor. For example, grabbed at (10,5) with the cursor now at (14,5), the
        /// panel moves 4 px right.
        /// </summary>
        private void panelFilter_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            panelFilter.Left += e.X - MouseFilt.X;
            panelFilter.Top += e.Y - MouseFilt.Y;
        }

        private void butKeyboard_Click(object sender, EventArgs e)
        {
            OnScreenKeyboard.Toggle();
        }

        /// <summary>
        /// Coral means a filter is active and green means none, the same colors that FilterAnzeigen
        /// sets.
        /// </summary>
        private void setFilterButColor()
        {
            Abr_butFilter.BackColor = abrFilter.IsFilter() ? Color.LightCoral : Color.LightGreen;
        }
        #endregion Filter
        #endregion
        /// <summary>
        /// Shows one column header panel and lines it up with Abr_lstAnzeige. With null, it keeps
        /// whichever panel is visible, checking Lager, Detail, Sparte, Bediener, then Bons, and
        /// returns if none is. The header sits just above the list, overlapping it by 2 px. For
        /// example, a list at Y=100 with a 30 px header puts the header at Y=72, with the list's
        /// width.
        /// </summary>
        private void SizeListBoxUeberschrift(Panel panel)
        {

            if (panel == null)
            {
                panel =
                    Abr_panelListboxLager.Visible ? Abr_panelListboxLager :
                    Abr_panelListboxDetail.Visible ? Abr_panelListboxDetail :
                    Abr_panelListboxSparte.Visible ? Abr_panelListboxSparte :
                    Abr_panelListBoxBediener.Visible ? Abr_panelListBoxBediener :
                    Abr_panelListboxBons.Visible ? Abr_panelListboxBons :
                    null;
                if (panel == null)
                    return;
            }
            else
            {
                Abr_panelListboxLager.Visible = panel == Abr_panelListboxLager;
                Abr_panelListboxDetail.Visible = panel == Abr_panelListboxDetail;
                Abr_panelListboxSparte.Visible = panel == Abr_panelListboxSparte;
                Abr_panelListBoxBediener.Visible = panel == Abr_panelListBoxBediener;
                Abr_panelListboxBons.Visible = panel == Abr_panelListboxBons;
            }
            panel.Location = new System.Drawing.Point(Abr_lstAnzeige.Location.X, Abr_lstAnzeige.Location.Y - panel.Size.Height + 2);
            panel.Width = Abr_lstAnzeige.Width;
        }
        /// <summary>
        /// When a filter is active, adds one filter row for each FilterText value that has text, at
        /// the top of the list the callers have just cleared. Only the payment-type row carries the
        /// filter's ZahlArt. These rows use Zeile.Filter, which the selection sum skips.
        /// </summary>
        private void FilterAnzeigen()
        {
            if (abrFilter.IsFilter())
            {
                Abr_butFilter.BackColor = Color.LightCoral;

                String strFilter = "";
                foreach (AbrFilter.FilterText ft in Enum.GetValues(typeof(AbrFilter.FilterText)))
                {
                    strFilter = abrFilter.getFilterText(ft);
                    Bon filterBon = new Bon(Bon.BonArt.Bar, Bon.Zeile.Filter, strFilter, 0);
                    if (ft == AbrFilter.FilterText.Zahlungsart)
                    {
                        filterBon.zahlArt = abrFilter.zahlArt;
                    }
                    else
                    {
                        filterBon.zahlArt = ZahlArt.none;
                    }
                    if (strFilter.Length > 0)
                    {
                        Abr_lstAnzeige.Items.Add(filterBon);
                    }
                }

            }
            else
            {
                Abr_butFilter.BackColor = Color.LightGreen;
            }

        }
        /// <summary>
        /// For single receipts it shows the three sort and settlement options. For every other view
        /// it first moves focus to the all-receipts option, then hides the three options and calls
        /// the layout method for that view.
        /// </summary>
        void SwitchTo(switchTo typ, AbrTyp at)
        {
            if (typ == switchTo.EinzelBon)
            {
                Abr_labelSort_rbAlleBons.Visible = true;
                Abr_labelSort_rbAbreTag.Visible = true;
                Abr_labelSort_rbAbreMon.Visible = true;
                Abr_switchToEinzelbon();
                return;
            }
            Abr_labelSort_rbAlleBons.Select();
            Abr_labelSort_rbAlleBons.Visible = false;
            Abr_labelSort_rbAbreTag.Visible = false;
            Abr_labelSort_rbAbreMon.Visible = false;
            if (typ == switchTo.Lager)
            {
                Abr_switchToLager(at);
            }
            if (typ == switchTo.Detail)
            {
                Abr_switchToDetail(at);
            }
            if (typ == switchTo.Sparte)
            {
                Abr_switchToSparte(at);
            }
            if (typ == switchTo.Bediener)
            {
                Abr_switchToBediener(at);
            }
        }

        #region BonList
        #region Summen
        /// <summary>
        /// Fills the single-receipt view and its three totals. The dialog is read into abrFilter
        /// and narrowed to the days first. The receipts are reloaded only when asked to, or when
        /// the cached list was loaded for another report type.
        /// </summary>
        private void Abr_FillList_EinzelBons(bool bReLoad)
        {
            long lBarSumme = 0;
            long lUnbarSumme = 0;
            long lTrainingSumme = 0;
            long lDBarSumme = 0;
            bool bnetto = Globals.StammDaten.sysNetto;
            FilterFromDialog();
            FilterTagMonat();
            if ((bReLoad) || (abrFilter.abrTyp != AbrTyp.BONLIST))
            {
                if (abrBon_EinzelBons != null)
                    abrBon_EinzelBons.Clear();
                abrFilter.abrTyp = AbrTyp.BONLIST;
                abrBon_EinzelBons = FileBon.getBonlist(abrFilter);
            }
            SwitchTo(switchTo.EinzelBon, AbrTyp.none);
            Abr_lstAnzeige.Items.Clear();
            FilterAnzeigen();
            bool bZahlArt = Abr_cbTypBar.SelectedIndex > 0;
            ZahlArt uiZahlArt = ZahlArt.none;
            if (Abr_cbTypBar.SelectedIndex > 0)
            {
                uiZahlArt = (ZahlArt)(Abr_cbTypBar.SelectedIndex - 1);
            }
            if (abrBon_EinzelBons != null)
            {
                List<Bon> hlp = new List<Bon>();
                for (int i = 0; i < abrBon_EinzelBons.Count; i++)
                {
                    Bon b = abrBon_EinzelBons[i];
                    b.Index = i;
                    // && binds tighter than ||. With neither settlement option checked, every
                    // receipt passes; in a settlement mode, only settlement receipts pass.
                    if ((Abr_labelSort_rbAbreTag.Checked == false) && (Abr_labelSort_rbAbreMon.Checked == false) || (b.bonArtAbr == true))
                    {
                        // With a payment type chosen, settlement receipts are left out entirely.
                        if (!bZahlArt || b.bonArtAbr == false)
                        {
                            if (b.ZeileArt != Bon.Zeile.ZahlArt)
                            {
                                // Receipts that fail this test are still listed through hlp.Add
                                // below, but they are not summed. The day, month and payment-type
                                // skips inside do not apply to them.
                                if ((b.bonArt == Bon.BonArt.Liste) || b.Bar || b.ReLs || (Abr_labelSort_rbAbreTag.Checked) || (Abr_labelSort_rbAbreMon.Checked))
                                {
                                    if ((Abr_labelSort_rbAbreTag.Checked) && (b.bonArt != Bon.BonArt.Tag))
                                        continue;
                                    if ((Abr_labelSort_rbAbreMon.Checked) && (b.bonArt != Bon.BonArt.Monat))
                                        continue;
                                    long lBetrag = b.Betrag(bnetto);
                                    if (uiZahlArt != ZahlArt.none)
                                    {
                                        // A receipt passes the payment-type filter when it has a
                                        // nonzero share of that type or its own zahlArt is that
                                        // type. Otherwise it is neither summed nor listed.
                                        if (b.arrZahlArt[uiZahlArt] == 0 && b.zahlArt != uiZahlArt)
                                            continue;
                                    }
                                    // Training receipts go to the third total and THAUS receipts
                                    // to the second. All others go to the first, in the order
                                    // Abr_lbListDisplaySummen takes them.
                                    if (b.TRAIN_RC == true)
                                    {
                                        lTrainingSumme += lBetrag;
                                    }
                                    else if (b.THAUS_RC == true)
                                    {
                                        lDBarSumme += lBetrag;
                                    }
                                    else
                                    {
                                        lBarSumme += lBetrag;
                                    }
                                }
                                hlp.Add(b);
                            }
                        }

                    }
                }

                // BeginUpdate and EndUpdate wrap the bulk add, so the list redraws once.
                this.Abr_lstAnzeige.BeginUpdate();
                if (hlp.Count() > 0)
                {
                    this.Abr_lstAnzeige.Items.AddRange(hlp.ToArray());
                }
                this.Abr_lstAnzeige.EndUpdate();

            }
            Abr_lbListDisplaySummen(lBarSumme, lDBarSumme, lTrainingSumme);
            if (Abr_lstAnzeige.Items.Count > 0)
            {
                Abr_lstAnzeige.SelectedIndex = Abr_lstAnzeige.Items.Count - 1;
            }
        }
        #endregion Summen
        /// <summary>
        /// Lays out the single-receipt columns. pos accumulates text widths measured with the
        /// header panel's graphics and the list font. Each abrPos entry records a column's x
        /// position, and the matching sort label is placed there. abrPos[0] stays 0.
        /// </summary>
        private void Abr_switchToEinzelbon()
        {
            abrTyp = AbrTyp.BONLIST;
            Abr_cbSparteFilter.Enabled = true;
            Abr_cbPreisEbene.Enabled = true;
            SizeListBoxUeberschrift(Abr_panelListboxBons);
            Abr_panFooter.Visible = true;
            Abr_butShowBon.Enabled = (abrTyp == AbrTyp.BONLIST);
            Abr_butXML.Enabled = Abr_butXML_Ena();
            Abr_lbListHeader.Text = "Einzelbons: " + GetAbrZeitraum();
            Graphics gr = Abr_panelListboxBons.CreateGraphics();
            Font f = Abr_lstAnzeige.Font;
            abrPos = new float[Enum.GetValues(typeof(posBon)).Length];
            for (int i = 0; i < abrPos.Length; i++)
                abrPos[i] = 0;
            float pos = 0;
            Abr_labelSortDatumBon.Location = new Point((int)pos, Abr_labelSortDatumBon.Location.Y);
            pos += GraphicHelper.szDatumUhrzeit(gr, f);
            pos += GraphicHelper.szBeleg(gr, f);
            abrPos[1] = pos;
            SetLabelPosition(Abr_labelSortBelegNr, pos, false);
            // The operator column exists only in gastro mode. Otherwise abrPos[2] stays 0, and pos
            // does not advance.
            if (!Globals.IsGastro())
            {
                Abr_labelSortBediener.Visible = false;
            }
            else
            {
                pos += GraphicHelper.szNummer5(gr, f);
                abrPos[2] = pos;
                SetLabelPosition(Abr_labelSortBediener, pos, false);
            }
            pos += 5;
            abrPos[3] = pos;
            SetLabelPosition(Abr_labelSort_Bereich, pos, true);
            pos += GraphicHelper.szFrei("Auftrag ", gr, f);
            pos += GraphicHelper.szNummer5(gr, f);
            abrPos[4] = pos;
            SetLabelPosition(Abr_labelSort_BereichNr, pos, false);
            pos += GraphicHelper.szMenge(gr, f);
            abrPos[5] = pos;
            SetLabelPosition(Abr_labelSortAnzBon, pos, false);
            pos += GraphicHelper.szSumme(gr, f);
            abrPos[6] = pos;
            SetLabelPosition(Abr_labelSortBetragBon, pos, false);
            abrPos[7] = pos + 5;
        }

        #region Events
        /// <summary>
        /// Uses the cached receipt list unless it was loaded for another report type.
        /// </summary>
        private void Abr_butEinzelBons_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste Einzelbons", "");
            Abr_FillList_EinzelBons(false);
        }
        private void Abr_labelSortAlle_Click(object sender, EventArgs e)
        {
            Abr_FillList_EinzelBons(false);
        }
        private void Abr_labelSortAbre_Click(object sender, EventArgs e)
        {
            Abr_FillList_EinzelBons(false);
        }
        #endregion Events
        #endregion BonList
        #region Lager
        /// <summary>
        /// Lays out the stock columns and resets the category and price-level filters to entry 0
        /// before disabling them. After the PLU and name columns, five numeric columns follow, each
        /// as wide as "-9999.000" plus 15 px. For example, if that width is 60, the columns end 60,
        /// 120, 180, 240 and 300 px after the name column.
        /// </summary>
        private void Abr_switchToLager(AbrTyp _abrTyp)
        {
            Abr_cbSparteFilter.SelectedIndex = 0;
            Abr_cbSparteFilter.Enabled = false;
            Abr_cbPreisEbene.SelectedIndex = 0;
            Abr_cbPreisEbene.Enabled = false;
            Abr_lbListHeader.Text = "Lager Abrechnung - " + GetAbrZeitraum();
            Abr_panFooter.Visible = false;
            abrTyp = _abrTyp;
            Abr_butShowBon.Enabled = (abrTyp == AbrTyp.BONLIST);
            Abr_butXML.Enabled = Abr_butXML_Ena();
            SizeListBoxUeberschrift(Abr_panelListboxLager);
            Graphics gr = Abr_panelListboxLager.CreateGraphics();
            Font f = Abr_lstAnzeige.Font;
            abrPos = new float[7];
            for (int i = 0; i < abrPos.Length; i++)
                abrPos[i] = 0;
            float pos = GraphicHelper.szNummer5(gr, f);  // PLU
            abrPos[0] = pos;
            SetLabelPosition(Abr_rbLagPlu, pos, false);

            pos += 4;
            abrPos[1] = pos;
            Abr_rbLagName.Location = new Point((int)pos, Abr_rbLagName.Location.Y);


            float anz = GraphicHelper.szFrei("-9999.000", gr, f) + 15;
            pos += GraphicHelper.szName(gr, f);  // Name

            pos += anz;
            abrPos[2] = pos;
            SetLabelPosition(Abr_lagAnfang, pos, false);

            pos += anz;
            abrPos[3] = pos;
            SetLabelPosition(Abr_lagZugang, pos, false);

            pos += anz;
            abrPos[4] = pos;
            SetLabelPosition(Abr_lagAbgang, pos, false);

            pos += anz;
            abrPos[5] = pos;
            SetLabelPosition(Abr_lagInventur, pos, false);

            pos += anz;
            abrPos[6] = pos;
            SetLabelPosition(Abr_lagEndstand, pos, false);
        }
        /// <summary>
        /// Loads the stock list. FilterTagMonat runs before SwitchTo, which writes the period into
        /// the header, and the filter is read from the dialog before loading. When getLagerList
        /// reports an error, a message is shown and the list keeps only the filter rows.
        /// </summary>
        private void Abr_FillLager()
        {
            abrLager = abrLager ?? new List<LagerItem>();
            abrLager.Clear();
            FilterTagMonat();
            bMonat = Abr_rbTagWahlAlle.Checked;
            this.SwitchTo(switchTo.Lager, AbrTyp.LAGER);
            FilterFromDialog();
            abrFilter.abrTyp = AbrTyp.LAGER;
            bool bfehler = false;
            abrLager = FileBon.getLagerList(abrFilter, ref bfehler);
            Abr_lstAnzeige.Items.Clear();
            FilterAnzeigen();
            if (bfehler == true)
            {
                MyMessageBox.Show(this, "Dieser Filter kann nicht angewandt werden", MessageBoxButtons.OK, false, null, null);
            }
            else
            {
                Abr_lstAnzeige.Items.AddRange(abrLager.ToArray());
            }
        }
        #endregion Lager
        /// <summary>
        /// Does nothing without stock keeping. In "verbrauch" mode, stock is shown as a LAGER
        /// detail list.
        /// </summary>
        private void Abr_butLager_Click(object sender, EventArgs e)
        {
            if (Globals.IsLager() == LagerArt.kein)
            {
                return;
            }
            Globals.AktivLog.Write("", "", "Abr. Taste Lager", "");
            if (Globals.IsLager() == LagerArt.verbrauch)
            {
                Abr_FillDetail(true);
            }
            else
            {
                Abr_FillLager();
            }
        }
        #region Detail
        /// <summary>
        /// Lays out the detail columns: PLU, a " 000"-wide category number, a 4 px gap, the name
        /// and the quantity. For DETAIL it also shows a times sign, the price and the sum, and puts
        /// the price-level label 5 px after the sum. For LAGER it hides those three labels,
        /// disables and resets the category and price-level filters, and hides the footer.
        /// </summary>
        private void Abr_switchToDetail(AbrTyp _abrTyp)
        {
            Abr_butXML.Enabled = Abr_butXML_Ena();
            if (_abrTyp == AbrTyp.DETAIL)
            {
                Abr_cbSparteFilter.Enabled = true;
                Abr_cbPreisEbene.Enabled = true;
                Abr_lbListHeader.Text = "Detail Abrechnung - " + GetAbrZeitraum();
                Abr_panFooter.Visible = true;
            }
            else
            {
                Abr_cbSparteFilter.SelectedIndex = 0;
                Abr_cbSparteFilter.Enabled = false;
                Abr_cbPreisEbene.SelectedIndex = 0;
                Abr_cbPreisEbene.Enabled = false;
                Abr_lbListHeader.Text = "Lager Abrechnung - " + GetAbrZeitraum();
                Abr_panFooter.Visible = false;
            }
            abrTyp = _abrTyp;
            Abr_butShowBon.Enabled = (abrTyp == AbrTyp.BONLIST);
            SizeListBoxUeberschrift(Abr_panelListboxDetail);

            Graphics gr = Abr_panelListboxDetail.CreateGraphics();
            Font f = Abr_lstAnzeige.Font;
            abrPos = new float[8];
            for (int i = 0; i < abrPos.Length; i++)
                abrPos[i] = 0;
            float pos = GraphicHelper.szNummer5(gr, f);  // PLU
            abrPos[0] = pos;
            SetLabelPosition(Abr_radioSortPLUDet, pos, false);

            pos += GraphicHelper.szFrei(" 000", gr, f);
            abrPos[1] = pos;
            SetLabelPosition(Abr_labelSortSpa, pos, false);

            pos += 4;
            abrPos[2] = pos;
            Abr_radioSortNameDet.Location = new Point((int)pos, Abr_radioSortNameDet.Location.Y);
            pos += GraphicHelper.szName(gr, f);  // Name
            pos += GraphicHelper.szMenge(gr, f);
            abrPos[3] = pos;
            SetLabelPosition(Abr_radioSortMengeDet, pos, false);
            if (_abrTyp == AbrTyp.DETAIL)
            {
                Abr_labelSortPreisDet.Visible = true;
                Abr_labelSortPreisEbeneDet.Visible = true;
                Abr_radioSortSummeDet.Visible = true;
                pos += GraphicHelper.Mal(gr, f);
                abrPos[4] = pos;
                pos += GraphicHelper.szMenge(gr, f);
                abrPos[5] = pos;
                SetLabelPosition(Abr_labelSortPreisDet, pos, false);
                pos += GraphicHelper.szSumme(gr, f);
                abrPos[6] = pos;
                SetLabelPosition(Abr_radioSortSummeDet, pos, false);
                pos += 5;
                abrPos[7] = pos;
                Abr_labelSortPreisEbeneDet.Location = new Point((int)pos, Abr_labelSortPreisEbeneDet.Location.Y);
            }
            else
            {
                Abr_labelSortPreisDet.Visible = false;
                Abr_labelSortPreisEbeneDet.Visible = false;
                Abr_radioSortSummeDet.Visible = false;
            }

        }
        /// <summary>
        /// Loads detail lines as a DETAIL or LAGER report, in the same order as Abr_FillLager. On
        /// success, training lines go to the third total, HAUS lines to the second and all others
        /// to the first, with amounts net or gross by sysNetto. On a load error, a message is shown
        /// and no totals are shown.
        /// </summary>
        private void Abr_FillDetail(bool bLager = false)
        {
            bool bnetto = Globals.StammDaten.sysNetto;

            abrDetail = abrDetail ?? new List<DetailItem>();
            abrDetail.Clear();
            FilterTagMonat();
            bMonat = Abr_rbTagWahlAlle.Checked;
            this.SwitchTo(switchTo.Detail, bLager ? AbrTyp.LAGER : AbrTyp.DETAIL);
            FilterFromDialog();
            abrFilter.abrTyp = bLager ? AbrTyp.LAGER : AbrTyp.DETAIL;
            bool bfehler = false;
            this.abrDetail = FileBon.getDetailList(abrFilter, ref bfehler);
            this.Abr_lstAnzeige.Items.Clear();
            FilterAnzeigen();
            if (bfehler == true)
            {
                MyMessageBox.Show(this, "Dieser Filter kann nicht angewandt werden", MessageBoxButtons.OK, false, null, null);
            }
            else
            {
                long l1 = 0;
                long l2 = 0;
                long l3 = 0;
                foreach (DetailItem di in abrDetail)
                {
                    if (di.TRAINING == true)
                    {
                        l3 += di.Betrag(bnetto);
                    }
                    else if (di.HAUS == true)
                    {
                        l2 += di.Betrag(bnetto);
                    }
                    else
                    {
                        l1 += di.Betrag(bnetto);
                    }
                }

                Abr_lbListDisplaySummen(l1, l2, l3);
                this.Abr_lstAnzeige.Items.AddRange(abrDetail.ToArray());
            }
        }
        #region Events
        private void Abr_butDetail_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste Detail", "");
            Abr_FillDetail(false);
        }

        /// <summary>
        /// Sorts the cached detail list and rebuilds the list from it. Clicking the same column
        /// again toggles the direction; a new column starts ascending. lastSort and bAscending
        /// persist between clicks. For example, Name gives ascending, Name again gives descending,
        /// and then Menge gives ascending.
        /// </summary>
        private void Abr_SortDetail(Sort sort)
        {
            DetailItem.DetailList_Sort dls = new DetailItem.DetailList_Sort();
            dls.bTaeglich = false;
            dls.sort = sort;
            if (lastSort == sort)
            {
                dls.bAscending = bAscending = !bAscending;
            }
            else
            {
                dls.bAscending = bAscending = true;
            }
            lastSort = sort;
            
            abrDetail.Sort(dls);
            Abr_lstAnzeige.Items.Clear();
            Abr_lstAnzeige.Items.AddRange(abrDetail.ToArray());
        }
        private void Abr_radioSortSummeDet_Click(object sender, EventArgs e)
        {
            Abr_SortDetail(Sort.SUMME);
        }
        private void Abr_radioSortMengeDet_Click(object sender, EventArgs e)
        {
            Abr_SortDetail(Sort.MENGE);
        }
        private void Abr_radioSortNameDet_Click(object sender, EventArgs e)
        {
            Abr_SortDetail(Sort.NAME);
        }

        /// <summary>
        /// The PLU header sorts with Sort.SPA.
        /// </summary>
        private void Abr_radioSortPLUDet_Click(object sender, EventArgs e)
        {
            Abr_SortDetail(Sort.SPA);
        }
        #endregion Events
        #endregion Detail
    }
}
