/*
 * Builds the department (Sparte) report and the operator (Bediener) list on the report panel, runs
 * the day and month closings, and prints or exports whatever view is showing. Each view goes the
 * same way: a button handler logs the key, a Fill method sets up the filter and loads rows through
 * FileBon, and a Show method computes the footer totals and fills the shared list box
 * Abr_lstAnzeige. The loaded rows stay in abrSparte or BedList. abrTyp, which the switch methods
 * set, decides what the print and export handlers do with the list box. The DEP export runs on its
 * own thread and reports back to the UI through BeginInvoke.
 */
namespace Kassa
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    public partial class panelAbr : UserControl
    {
        /// <summary>
        /// Sets up the panel for the department view: it enables the department and price-level
        /// filters, shows the footer, stores the report type, and turns the receipt and export
        /// buttons on or off to match that type. It then lays out the column header labels so they
        /// line up with the columns of the list box below.
        /// </summary>
        private void Abr_switchToSparte(AbrTyp _abrTyp)
        {
            this.Abr_cbSparteFilter.Enabled = true;
            this.Abr_cbPreisEbene.Enabled = true;
            this.Abr_panFooter.Visible = true;
            this.abrTyp = _abrTyp;
            this.Abr_butShowBon.Enabled = this.abrTyp == AbrTyp.BONLIST;
            this.Abr_butXML.Enabled = this.Abr_butXML_Ena();
            this.Abr_lbListHeader.Text = "Abrechnung - " + this.GetAbrZeitraum(false);
            this.SizeListBoxUeberschrift(this.Abr_panelListboxSparte);
            // The header labels are placed by adding up column widths measured with the list box
            // font, so they stay aligned when that font changes. xPos moves right column by
            // column: number, a 10-pixel gap, name, quantity, VAT, another gap, a type column
            // sized to the text "Besonders", then the amount.
            Graphics graphics = this.Abr_panelListboxSparte.CreateGraphics();
            Font font = this.Abr_lstAnzeige.Font;
            float xPos = GraphicHelper.szNummer5(graphics, font);
            this.SetLabelPosition(this.Abr_labelSortSparte, xPos, false);
            xPos += 10f;
            this.Abr_LabelSortSpaName.Location = new Point((int)xPos, this.Abr_LabelSortSpaName.Location.Y);
            xPos += GraphicHelper.szName(graphics, font);
            xPos += GraphicHelper.szMenge(graphics, font);
            this.SetLabelPosition(this.Abr_labelSortSpaMWST, xPos, false);
            xPos += 10f;
            this.Abr_labelSortSpaTyp.Location = new Point((int)xPos, this.Abr_labelSortSpaTyp.Location.Y);
            xPos += GraphicHelper.szFrei("Besonders", graphics, font);
            xPos += GraphicHelper.szSumme(graphics, font);
            // The amount column is headed "Netto" when the system works with net prices, and "
            // Betrag" otherwise.
            this.Abr_labelSortSpaBetrag.Text = Globals.StammDaten.sysNetto ? "Netto" : " Betrag";
            this.SetLabelPosition(this.Abr_labelSortSpaBetrag, xPos, false);
        }

        /// <summary>
        /// Loads the department report for the current day/month filter and shows it. If FileBon
        /// reports that the filter cannot be applied to this report, a message appears and the list
        /// box is left as it was.
        /// </summary>
        private void Abr_FillSparte()
        {
            // The steps run in this order: the day/month choice is read into the filter, the view
            // is switched, and the dialog filter is merged in. Only then is the report type set,
            // because FileBon reads the filter after all of these changes.
            this.FilterTagMonat();
            this.bMonat = this.Abr_rbTagWahlAlle.Checked;
            this.SwitchTo(switchTo.Sparte, AbrTyp.SPARTE);
            this.FilterFromDialog();
            this.abrFilter.abrTyp = AbrTyp.SPARTE;

            bool config = false;
            Beleg belFilter = new Beleg(-1, false);
            // getSparteList sets config to true when it cannot apply the filter. The receipt
            // filter it returns through belFilter is not used here.
            this.abrSparte = FileBon.getSparteList(this.abrFilter, ref config, out belFilter, null);
            if (config)
            {
                MyMessageBox.Show(this, "Dieser Filter kann nicht angewandt werden", MessageBoxButtons.OK, false, null, null);
            }
            else
            {
                this.Abr_ShowSparte();
            }
        }

        /// <summary>
        /// Splits the payment-type rows of abrSparte into two lists. The first holds one entry per
        /// payment type and text, with amounts added together. The second holds the single voucher
        /// rows, sorted by text. The sum of Umsatz is returned for each list.
        /// </summary>
        private void Abr_split(out List<Bon> zahlArt, out List<Bon> Gutscheine, out long sumZahlArt, out long sumGutschein)
        {
            List<Bon> _ZahlArt = new List<Bon>();
            List<Bon> _Gutscheine = new List<Bon>();
            this.abrSparte.ForEach(delegate (Bon b)
            {
                // Cash rows always count, even with a total of zero. Rows of any other payment
                // type count only when their total is not zero.
                if (b.ZeileArt == Bon.Zeile.ZahlArt && ((b.zahlArt == ZahlArt.BAR) || (b.BetragGesamt != 0L)))
                {
                    int num;
                    string strZa = b.Text;
                    // Text from the first '<' on is cut off, together with the character just
                    // before it. For example, "Karte <12>" has '<' at index 6, so the first 5
                    // characters, "Karte", are kept. When there is no '<', or when '<' is the
                    // first character, the whole text is kept.
                    if ((num = strZa.IndexOf('<')) > 0)
                    {
                        strZa = strZa.Substring(0, num - 1);
                    }
                    // Rows with the same payment type and the same shortened text are merged. The
                    // first row is copied and given the shortened text, and each later row adds
                    // its BetragGesamt to that copy's Umsatz.
                    Bon bon = _ZahlArt.Find(delegate (Bon z)
                    {
                        return (z.zahlArt == b.zahlArt) && (z.Text == strZa);
                    });
                    if (bon != null)
                    {
                        bon.Umsatz += b.BetragGesamt;
                    }
                    else
                    {
                        Bon bon2 = new Bon(b);
                        if (num > 0)
                        {
                            bon2.Text = bon2.Text.Substring(0, num - 1);
                        }
                        _ZahlArt.Add(bon2);
                    }
                    // A voucher row whose text had a '<' suffix is also kept on its own, with the
                    // full text, so single vouchers can be listed after the merged payment types.
                    if ((b.zahlArt == ZahlArt.GUTSCHEIN) && (num > 0))
                    {
                        _Gutscheine.Add(new Bon(b));
                    }
                }
            });
            // Payment types are ordered by their enum value. The sums are taken from the lists
            // before sorting, which does not change the total.
            zahlArt = (from z in _ZahlArt
                       orderby z.zahlArt
                       select z).ToList<Bon>();
            Gutscheine = (from b in _Gutscheine
                          orderby b.Text
                          select b).ToList<Bon>();
            long _sumZahlArt = 0L;
            _ZahlArt.ForEach(delegate (Bon z)
            {
                _sumZahlArt += z.Umsatz;
            });
            sumZahlArt = _sumZahlArt;
            long _sumGutschein = 0L;
            _Gutscheine.ForEach(delegate (Bon z)
            {
                _sumGutschein += z.Umsatz;
            });
            sumGutschein = _sumGutschein;
        }

        /// <summary>
        /// Fills the list box with the department report in a fixed order. First the footer totals
        /// are set and the header comes from the Head row. Then come the department rows, the
        /// summary rows, tax blocks for cash, invoice, other and delivery-note sales, the payment
        /// types, and the free text rows. Voucher details come last when the system setting asks
        /// for them.
        /// </summary>
        private void Abr_ShowSparte()
        {
            long sumSpa1 = 0L;
            long sumSpa2 = 0L;
            long sumSpa3 = 0L;
            // The three footer totals are taken from the summary rows with the Sparte codes 0xfb
            // or 0xfc, 0xff, and 0x100. A row with any other code adds nothing to them.
            foreach (Bon li in this.abrSparte)
            {
                if ((li.Sparte == 0xfb) || (li.Sparte == 0xfc))
                {
                    sumSpa1 += li.BetragGesamt;
                }
                if (li.Sparte == 0xff)
                {
                    sumSpa2 += li.BetragGesamt;
                }
                if (li.Sparte == 0x100)
                {
                    sumSpa3 += li.BetragGesamt;
                }
            }
            this.Abr_lbListDisplaySummen(sumSpa1, sumSpa2, sumSpa3);
            this.Abr_lstAnzeige.Items.Clear();
            // When there is more than one Head row, the last one sets the header text.
            this.abrSparte.FindAll(delegate (Bon b)
            {
                return b.ZeileArt == Bon.Zeile.Head;
            }).ForEach(delegate (Bon b)
            {
                this.Abr_lbListHeader.Text = b.Text;
            });
            // Department and receipt lines are shown only when their Sparte is in the range 0 to
            // MAXSPARTE (upper bound excluded). They are sorted by Sparte; OrderBy keeps the file
            // order for rows with equal Sparte.
            List<Bon> list = this.abrSparte.FindAll(delegate (Bon b)
            {
                return ((b.Sparte >= 0) && (b.Sparte < Stamm.MAXSPARTE)) && ((b.ZeileArt == Bon.Zeile.SpaZeile) || (b.ZeileArt == Bon.Zeile.BonZeile));
            });
            if (list != null)
            {
                (from b in list
                 orderby b.Sparte
                 select b).ToList<Bon>().ForEach(delegate (Bon b)
                 {
                     this.Abr_lstAnzeige.Items.Add(b);
                 });
            }
            // Each summary code adds at most one row: Find returns the first SpaSum or AbrSum row
            // with that code, and nothing is added when no such row exists.
            Bon bon = this.abrSparte.Find(delegate (Bon b)
            {
                return ((b.ZeileArt == Bon.Zeile.SpaSum) || (b.ZeileArt == Bon.Zeile.AbrSum)) && (b.Sparte == 0xfb);
            });
            if (bon != null)
            {
                this.Abr_lstAnzeige.Items.Add(bon);
            }
            List<Bon> list2 = this.abrSparte.FindAll(delegate (Bon b)
            {
                return ((b.Sparte >= 0) && (b.Sparte < Stamm.MAXSPARTE)) && (b.ZeileArt == Bon.Zeile.SpaKassa);
            });
            // The SpaKassa rows and the summary rows with codes 0xfc and 0xfd are shown only when
            // at least one SpaKassa row exists.
            if (list2.Count > 0)
            {
                (from b in list2
                 orderby b.Sparte
                 select b).ToList<Bon>().ForEach(delegate (Bon b)
                 {
                     this.Abr_lstAnzeige.Items.Add(b);
                 });
                bon = this.abrSparte.Find(delegate (Bon b)
                {
                    return ((b.ZeileArt == Bon.Zeile.SpaSum) || (b.ZeileArt == Bon.Zeile.AbrSum)) && (b.Sparte == 0xfc);
                });
                if (bon != null)
                {
                    this.Abr_lstAnzeige.Items.Add(bon);
                }
                bon = this.abrSparte.Find(delegate (Bon b)
                {
                    return ((b.ZeileArt == Bon.Zeile.SpaSum) || (b.ZeileArt == Bon.Zeile.AbrSum)) && (b.Sparte == 0xfd);
                });
                if (bon != null)
                {
                    this.Abr_lstAnzeige.Items.Add(bon);
                }
            }
            bon = this.abrSparte.Find(delegate (Bon b)
            {
                return ((b.ZeileArt == Bon.Zeile.SpaSum) || (b.ZeileArt == Bon.Zeile.AbrSum)) && (b.Sparte == 0xfe);
            });
            if (bon != null)
            {
                this.Abr_lstAnzeige.Items.Add(bon);
            }
            bon = this.abrSparte.Find(delegate (Bon b)
            {
                return ((b.ZeileArt == Bon.Zeile.SpaSum) || (b.ZeileArt == Bon.Zeile.AbrSum)) && (b.Sparte == 0xff);
            });
            if (bon != null)
            {
                this.Abr_lstAnzeige.Items.Add(bon);
            }
            bon = this.abrSparte.Find(delegate (Bon b)
            {
                return ((b.ZeileArt == Bon.Zeile.SpaSum) || (b.ZeileArt == Bon.Zeile.AbrSum)) && (b.Sparte == 0x100);
            });
            if (bon != null)
            {
                this.Abr_lstAnzeige.Items.Add(bon);
            }
            SteuerItemList steListBar;
            ZahlArtItemList zaListBar;
            ZahlArtItemList gsListBar;
            // Builds the tax, payment-type and voucher lists from the report rows. The tax list is
            // then split by BarTyp into four blocks, and each block is sorted by Typ and then by
            // VAT rate.
            AbrSparte.prepareDruckZahlarten(new BonListe(this.abrSparte, false, true), true, out steListBar, out zaListBar, out gsListBar);
            // One SteuerItemList is reused for all four blocks. It is cleared after each
            // DruckSteuer call, so no block carries over rows from the one before.
            SteuerItemList steList = new SteuerItemList();
            (from b in (from b in steListBar
                        where b.barTyp == BarTyp.BAR
                        orderby b.Typ
                        select b).ThenBy<SteuerItem, int>(delegate (SteuerItem b)
                        {
                            return b.MWST;
                        })
             where true
             select b).ToList<SteuerItem>().ForEach(delegate (SteuerItem b)
             {
                 steList.Add(b);
             });
            AbrSparte.DruckSteuer(this.Abr_lstAnzeige, steList, "Barverkauf");
            steList.Clear();
            (from b in (from b in steListBar
                        where b.barTyp == BarTyp.UNBAR
                        orderby b.Typ
                        select b).ThenBy<SteuerItem, int>(delegate (SteuerItem b)
                        {
                            return b.MWST;
                        })
             where true
             select b).ToList<SteuerItem>().ForEach(delegate (SteuerItem b)
             {
                 steList.Add(b);
             });
            AbrSparte.DruckSteuer(this.Abr_lstAnzeige, steList, "Rechnung");
            steList.Clear();
            (from b in (from b in steListBar
                        where b.barTyp == BarTyp.SONSTIGE
                        orderby b.Typ
                        select b).ThenBy<SteuerItem, int>(delegate (SteuerItem b)
                        {
                            return b.MWST;
                        })
             where true
             select b).ToList<SteuerItem>().ForEach(delegate (SteuerItem b)
             {
                 steList.Add(b);
             });
            AbrSparte.DruckSteuer(this.Abr_lstAnzeige, steList, "Sonstige");
            steList.Clear();
            (from b in (from b in steListBar
                        where b.barTyp == BarTyp.LIEFER
                        orderby b.Typ
                        select b).ThenBy<SteuerItem, int>(delegate (SteuerItem b)
                        {
                            return b.MWST;
                        })
             where true
             select b).ToList<SteuerItem>().ForEach(delegate (SteuerItem b)
             {
                 steList.Add(b);
             });
            AbrSparte.DruckSteuer(this.Abr_lstAnzeige, steList, "Lieferschein");
            // All payment types are printed in one block, with BarTyp.alle.
            AbrSparte.DruckZahlart(this.Abr_lstAnzeige, zaListBar, BarTyp.alle);
            // Free text rows go after the payment types, in the order the file gives them.
            this.abrSparte.FindAll(delegate (Bon b)
            {
                return b.ZeileArt == Bon.Zeile.Text;
            }).ForEach(delegate (Bon b)
            {
                this.Abr_lstAnzeige.Items.Add(b);
            });
            // Single vouchers are listed only when the GutscheinDetail setting of the report view
            // is on.
            if (Globals.StammDaten.getStammSystem(StammSystem.Key.AbrechnungAnsicht, false).GutscheinDetail)
            {
                AbrSparte.DruckGutscheine(this.Abr_lstAnzeige, gsListBar, "Einzel Gutscheine:");
            }
        }

        private void Abr_butSparte_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste Sparten", "", null, "", null, "", "", "", "", "");
            this.Abr_FillSparte();
        }

        /// <summary>
        /// Runs the day closing (bMonat false) or the month closing (bMonat true). It returns false
        /// when open areas could not be closed, or when TagMonatAbre.Abrechnen reports that no
        /// closing was made.
        /// </summary>
        private bool Abr_TagMonAbschluss(bool bMonat)
        {
            // Open areas are checked only when Globals.OffeneBons exists. If BereicheSchliessen
            // fails, nothing is closed.
            if (Globals.OffeneBons != null && !AbrStatic.BereicheSchliessen(bMonat, "PanelAbre", true, this, null))
            {
                return false;
            }
            // Day and month closings each read their own hint setting from the system data, and it
            // is passed to the closing as AbrParam.
            StammSystem hinweis = Globals.StammDaten.getStammSystem(!bMonat ? StammSystem.Key.AbrUKHinweisTag : StammSystem.Key.AbrUKHinweisMonat, false);
            TagMonatAbre.ABR abrTyp = bMonat ? TagMonatAbre.ABR.Monat : TagMonatAbre.ABR.Tag;
            if (!TagMonatAbre.Abrechnen(abrTyp, new AbrParam(hinweis, true)))
                return false;
            // The closing receipt is new in the journal, so the lists are read again.
            this.Abr_ReFillTage(null);
            this.Abr_lstTage_Select();
            return true;
        }

        private void Abr_butTagAbschluss_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste TAG Abschluss", "", null, "", null, "", "", "", "", "");
            // The filter is reset before closing, so no filter from an earlier view limits what
            // the closing covers.
            this.abrFilter.Init();
            this.Abr_TagMonAbschluss(false);
        }

        private void Abr_butMonAbschluss_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste MONAT Abschluss", "", null, "", null, "", "", "", "", "");
            this.abrFilter.Init();
            this.Abr_TagMonAbschluss(true);
        }

        /// <summary>
        /// Does the same as Abr_switchToSparte for the operator list: it sets the type and buttons,
        /// then places the header labels for number, name and amount from the widths measured with
        /// the list font.
        /// </summary>
        private void Abr_switchToBediener(AbrTyp typ)
        {
            this.Abr_cbSparteFilter.Enabled = true;
            this.Abr_cbPreisEbene.Enabled = true;
            this.Abr_panFooter.Visible = true;
            this.abrTyp = typ;
            this.Abr_butShowBon.Enabled = this.abrTyp == AbrTyp.BONLIST;
            this.Abr_butXML.Enabled = this.Abr_butXML_Ena();
            this.Abr_lbListHeader.Text = "Bediener Liste - " + this.GetAbrZeitraum(false);
            this.SizeListBoxUeberschrift(this.Abr_panelListBoxBediener);
            Graphics graphics = this.Abr_panelListBoxBediener.CreateGraphics();
            Font font = this.Abr_lstAnzeige.Font;
            // The number column is as wide as the text "000", so it fits operator numbers of up to
            // three digits in this font.
            float xPos = GraphicHelper.szFrei("000", graphics, font);
            this.SetLabelPosition(this.Abr_labelSortBedNr, xPos, false);
            xPos += 10f;
            this.Abr_labelSortBedName.Location = new Point((int)xPos, this.Abr_labelSortBedName.Location.Y);
            xPos += GraphicHelper.szName(graphics, font);
            xPos += GraphicHelper.szSumme(graphics, font);
            this.SetLabelPosition(this.Abr_labelSortBedBetrag, xPos, false);
        }

        /// <summary>
        /// Loads the operator totals for the current filter, adds display names, sorts them, and
        /// puts one text row at the top for each active filter. If FileBon reports that the filter
        /// cannot be applied, only a message is shown.
        /// </summary>
        private void Abr_FillBediener()
        {
            this.FilterTagMonat();
            this.SwitchTo(switchTo.Bediener, AbrTyp.BEDIENER);
            this.FilterFromDialog();
            this.abrFilter.abrTyp = AbrTyp.BEDIENER;
            bool config = false;
            this.BedList = FileBon.getBedienerList(this.abrFilter, ref config);
            if (config)
            {
                MyMessageBox.Show(this, "Dieser Filter kann nicht angewandt werden", MessageBoxButtons.OK, false, null, null);
            }
            else
            {
                // Operator 0 has no staff entry, so its row shows a dash line instead of a name.
                for (int i = 0; i < this.BedList.Count; i++)
                {
                    if (this.BedList[i].nBediener == 0)
                    {
                        this.BedList[i].Name = "--------";
                    }
                    else
                    {
                        this.BedList[i].Name = Globals.StammDaten.getStammKellnerDisplay(this.BedList[i].nBediener);
                    }
                }
                // Rows are sorted by operator number, lowest first, before the filter rows are
                // added, so the filter rows stay on top.
                this.BedList.Sort((a, b) => a.nBediener - b.nBediener);
                (from AbrFilter.FilterText item in Enum.GetValues(typeof(AbrFilter.FilterText))
                 let sFilter = this.abrFilter.getFilterText(item)
                 where sFilter.Length > 0
                 select sFilter).ToList<string>().ForEach(filter =>
                 {
                     // Each filter text is inserted at index 0, so the filter rows end up in
                     // reverse enum order. For example, filters A then B give the order B, A,
                     // followed by the operator rows.
                     this.BedList.Insert(0, new BedienerItem(filter));
                 });
                this.Abr_ShowBediener();
            }
        }

        /// <summary>
        /// Sets the three footer totals (normal, house and training sales, each cash plus non-cash)
        /// and shows BedList in the list box. A row marked both house and training adds to both the
        /// second and the third total.
        /// </summary>
        private void Abr_ShowBediener()
        {
            long sumSpa1 = 0L;
            long sumSpa2 = 0L;
            long sumSpa3 = 0L;
            foreach (BedienerItem li in this.BedList)
            {
                if (!li.KB_HAUS && !li.KB_TRAIN)
                {
                    sumSpa1 += li.BarUmsatz + li.UnBarUmsatz;
                }
                if (li.KB_HAUS)
                {
                    sumSpa2 += li.BarUmsatz + li.UnBarUmsatz;
                }
                if (li.KB_TRAIN)
                {
                    sumSpa3 += li.BarUmsatz + li.UnBarUmsatz;
                }
            }
            this.Abr_lstAnzeige.Items.Clear();
            this.Abr_lbListDisplaySummen(sumSpa1, sumSpa2, sumSpa3);
            this.Abr_lstAnzeige.Items.AddRange(this.BedList.ToArray());
        }

        private void Abr_butKelListe_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste Bediener Liste", "", null, "", null, "", "", "", "", "");
            // bEdit is true only while the operator filter box is reset to its first entry. The
            // list is then rebuilt directly by Abr_FillBediener.
            this.bEdit = true;
            this.Abr_cbKelFilter.SelectedIndex = 0;
            this.bEdit = false;
            this.setFilterButColor();
            this.Abr_FillBediener();
        }

        /// <summary>
        /// Prints the current view. The print list is built according to abrTyp, and a head line
        /// with the current header text is always put first. After printing, the focus goes to the
        /// done button.
        /// </summary>
        private void Abr_butPrint_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste Druck", "", null, "", null, "", "", "", "", "");
            if (this.abrTyp == AbrTyp.BONLIST)
            {
                // A receipt list with more than 50 rows is printed only after the user confirms
                // with OK.
                if ((this.Abr_lstAnzeige.Items.Count > 50) && (MyMessageBox.Show(this, string.Format("Wollen Sie {0} Einträge drucken?", this.Abr_lstAnzeige.Items.Count), MessageBoxButtons.OKCancel, false, null, null) != DialogResult.OK))
                {
                    return;
                }
                List<Bon> druListBon = new List<Bon>();
                druListBon.Add(new Bon(Bon.BonArt.Bar, Bon.Zeile.Head, this.Abr_lbListHeader.Text, 0));
                for (int i = 0; i < this.Abr_lstAnzeige.Items.Count; i++)
                {
                    // In receipt list mode every list box entry is cast to Bon. An entry of any
                    // other type here would throw.
                    druListBon.Add((Bon)this.Abr_lstAnzeige.Items[i]);
                }
                Globals.bonDruck.DruckListeBon(druListBon, false);
            }
            else if (this.abrTyp == AbrTyp.DETAIL || (this.abrTyp == AbrTyp.LAGER && Globals.IsLager() == LagerArt.verbrauch))
            {
                List<DetailItem> druListDet = new List<DetailItem>();
                DetailItem item = new DetailItem();
                item.typ = DetailItem.Typ.Head;
                item.Name = this.Abr_lbListHeader.Text;
                druListDet.Add(item);
                for (int i = 0; i < this.Abr_lstAnzeige.Items.Count; i++)
                {
                    var t = this.Abr_lstAnzeige.Items[i];
                    // Only DetailItem entries and Bon filter rows go into the print. The filter
                    // rows are turned into DetailItem, and all other entries are skipped. The
                    // stock branch below works the same way with LagerItem.
                    if (t.GetType() == typeof(DetailItem))
                    {
                        druListDet.Add((DetailItem)t);
                    }
                    else if (t.GetType() == typeof(Bon) && ((Bon)t).ZeileArt == Bon.Zeile.Filter)
                    {
                        DetailItem det = new DetailItem((Bon)t);
                        druListDet.Add(det);
                    }
                }
                Globals.bonDruck.DruckListeDet(druListDet, false);
            }
            else if (this.abrTyp == AbrTyp.LAGER)
            {
                List<LagerItem> druListLag = new List<LagerItem>();
                LagerItem item = new LagerItem();
                item.typ = LagerItem.Typ.Head;
                item.Name = this.Abr_lbListHeader.Text;
                druListLag.Add(item);
                for (int i = 0; i < this.Abr_lstAnzeige.Items.Count; i++)
                {
                    var t = this.Abr_lstAnzeige.Items[i];
                    if (t.GetType() == typeof(LagerItem))
                    {
                        druListLag.Add((LagerItem)t);
                    }
                    else if (t.GetType() == typeof(Bon) && ((Bon)t).ZeileArt == Bon.Zeile.Filter)
                    {
                        LagerItem det = new LagerItem((Bon)t);
                        druListLag.Add(det);
                    }
                }
                Globals.bonDruck.DruckListeLager(druListLag, false);
            }
            else if (this.abrTyp == AbrTyp.SPARTE)
            {
                List<Bon> druListSpa = new List<Bon>();
                string _Zeitraum = this.GetAbrZeitraum(false);
                Bon item = new Bon(Bon.BonArt.Tag, Bon.Zeile.Head, "Abrechnung - " + _Zeitraum, 0);
                druListSpa.Add(item);
                bool config = false;
                Beleg belFilter = new Beleg(-1, false);
                // The department print does not use the list box. It reloads the report through
                // FileBon with the current filter, and this also replaces abrSparte. The config
                // flag from this call is not checked.
                this.abrSparte = FileBon.getSparteList(this.abrFilter, ref config, out belFilter, null);
                this.abrSparte.ForEach(b => {
                    druListSpa.Add(b);
                });
                // Month rows are printed as day rows. All other receipt types keep their type.
                druListSpa.ForEach(b => {
                    b.bonArt = ((b.bonArt != Bon.BonArt.Monat) ? b.bonArt : Bon.BonArt.Tag);
                });
                Globals.bonDruck.DruckListeSpa(druListSpa, false);
            }
            else if (this.abrTyp == AbrTyp.BEDIENER)
            {
                List<BedienerItem> druListBed = new List<BedienerItem>();
                BedienerItem item = new BedienerItem();
                item.typ = DetailItem.Typ.Head;
                item.Name = this.Abr_lbListHeader.Text;
                druListBed.Add(item);
                for (int i = 0; i < this.Abr_lstAnzeige.Items.Count; i++)
                {
                    // In operator mode every list box entry, the filter rows included, is cast to
                    // BedienerItem.
                    druListBed.Add((BedienerItem)this.Abr_lstAnzeige.Items[i]);
                }
                Globals.bonDruck.DruckListeBediener(druListBed, false);
            }
            // Focus goes to the done button whatever print branch ran, and also when nothing was
            // printed.
            this.Abr_butFertig.Focus();
        }

        /// <summary>
        /// Export is offered for the department, receipt, detail and stock views. The operator list
        /// has no export.
        /// </summary>
        private bool Abr_butXML_Ena()
        {
            return (((this.abrTyp == AbrTyp.SPARTE) || (this.abrTyp == AbrTyp.BONLIST)) || (this.abrTyp == AbrTyp.DETAIL)) || (this.abrTyp == AbrTyp.LAGER);
        }

        /// <summary>
        /// Writes the current view to the export folder: the department report as XML
        /// (BonDruckXML.SpartenAbr2XML), each chosen receipt of the receipt list as receipt XML
        /// (BonDruckXML.GenerateBonXML), the detail and stock lists as CSV. The file name starts
        /// with the period.
        /// </summary>
        private void Abr_butXML_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste Export", "", null, "", null, "", "", "", "", "");
            // All spaces are removed from the period text before it becomes the start of the file
            // name.
            string strZeitraum = this.GetAbrZeitraum(true).Replace(" ", "");
            bool bNetto = Globals.StammDaten.sysNetto;
            StringBuilder sb = new StringBuilder();
            if (this.abrTyp == AbrTyp.SPARTE && this.abrSparte != null)
            {
                this.Abr_Export(strZeitraum + "_Sparte.xml", BonDruckXML.SpartenAbr2XML(new BonListe(this.abrSparte), this.GetAbrZeitraum(false), string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), 0));
            }
            else if (this.abrTyp == AbrTyp.BONLIST)
            {
                // The printer entry is looked up at index AbrechnungDrucker - 1. Without a printer
                // entry, no receipt is written, because every selected receipt is then skipped.
                StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker - 1, false);
                foreach (Bon sel in this.Abr_lstAnzeige.SelectedItems.OfType<Bon>().Where(b => b.ZeileArt != Bon.Zeile.Filter).ToList())
                {
                    List<Bon> bonList = Globals.BonDaten.getEinzelnenBon(sel);
                    // A selected receipt is skipped when getEinzelnenBon returns no lines for it.
                    // Filter rows are left out of the selection before the loop.
                    if (dru == null || bonList.Count == 0)
                        continue;
                    // The file name is the receipt date as yyyyMMdd plus the trimmed receipt
                    // number. The loop stops at the first file that could not be written or that
                    // the user chose not to replace.
                    if (!this.Abr_Export(string.Format("{0:yyyyMMdd}_{1}_Bon.xml", sel.BelegDatumUhrzeit, sel.strBelegNum.Trim()), BonDruckXML.GenerateBonXML(new BonListe(bonList), dru)))
                        break;
                }
            }
            else if (this.abrTyp == AbrTyp.DETAIL || (this.abrTyp == AbrTyp.LAGER && Globals.IsLager() == LagerArt.verbrauch))
            {
                sb.AppendLine("PLU-Nr;Sparte;Name;Stück;Preis;Summe;Preisebene;Info");
                foreach (DetailItem d in this.Abr_lstAnzeige.Items.OfType<DetailItem>().Where(d => d.typ != DetailItem.Typ.Filter && d.typ != DetailItem.Typ.Head))
                {
                    // The CSV uses semicolons. Sparte and price level are written 1-based, so
                    // SpaNummer 0 becomes "1" and PreisEbene 2 becomes "P3". "/@" in names becomes
                    // a space. Info lists the training, cancel and house flags, and is empty when
                    // none is set.
                    sb.AppendLine(string.Format("{0};{1};{2};{3};{4};{5};P{6};{7}", d.PluNummer, d.SpaNummer + 1, d.Name.Replace("/@", " "), d.strStk, d.strEPreis(bNetto), d.strBetrag(bNetto), d.PreisEbene + 1,
                        ((d.TRAINING ? "Training " : "") + (d.STORNO ? "Storno " : "") + (d.HAUS ? "Haus " : "")).Trim()));
                }
                this.Abr_Export(strZeitraum + (this.abrTyp == AbrTyp.DETAIL ? "_Detail.csv" : "_Lager.csv"), sb.ToString());
            }
            else if (this.abrTyp == AbrTyp.LAGER)
            {
                sb.AppendLine(LagerItem.strCsvListHead);
                // Only stock rows of type Zeile are exported; head and filter rows are left out.
                foreach (LagerItem l in this.Abr_lstAnzeige.Items.OfType<LagerItem>().Where(l => l.typ == LagerItem.Typ.Zeile))
                    sb.AppendLine(l.toCSVList());
                this.Abr_Export(strZeitraum + "_Lager.csv", sb.ToString());
            }
        }

        /// <summary>
        /// DEP export (RKSV) of the signed receipts of the shown period on its own thread; the
        /// progress shows in ExportLbProgress, the result in a message.
        /// </summary>
        private void Abr_butExport_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste DEP Export", "", null, "", null, "", "", "", "", "");
            // Only one DEP export runs at a time; while the thread is alive, a click does nothing.
            if (this.exp != null && this.exp.IsAlive)
                return;
            // The period comes as "yyyyMMdd" (days) or "yyyyMM" (months), a range as "von - bis".
            string[] sss = this.GetAbrZeitraum(true).Split(new string[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
            DateTime von, bis;
            if (sss.Length == 0
                || !DateTime.TryParseExact(sss[0].Trim(), sss[0].Trim().Length == 8 ? "yyyyMMdd" : "yyyyMM", null, System.Globalization.DateTimeStyles.None, out von)
                || !DateTime.TryParseExact(sss[sss.Length - 1].Trim(), sss[sss.Length - 1].Trim().Length == 8 ? "yyyyMMdd" : "yyyyMM", null, System.Globalization.DateTimeStyles.None, out bis))
            {
                MyMessageBox.Show(this, "Kein Zeitraum gewählt");
                return;
            }
            // The end date is moved to the last second of its period. A day "yyyyMMdd" ends at
            // 23:59:59 of that day, and a month "yyyyMM" ends one second before the first day of
            // the next month.
            bis = sss[sss.Length - 1].Trim().Length == 8 ? bis.AddDays(1).AddSeconds(-1) : bis.AddMonths(1).AddSeconds(-1);
            this.flags = ExportFlags.Keine;
            this.exp = new ExportDEP_Thread(Globals.StammDaten.KassenID, von, bis, this.flags);
            this.exp.logDelegate = Globals.KassaLog.InfoFormat;
            // Progress and Fertig are raised on the export thread, so BeginInvoke moves the label
            // and button changes onto the UI thread.
            this.exp.Progress += (s, arg) => this.BeginInvoke((Action)(() => this.ExportLbProgress.Text = arg.strMeldung));
            this.exp.Fertig += (s, arg) => this.BeginInvoke((Action)(() =>
            {
                this.ExportLbProgress.Visible = false;
                this.Abr_butExport.Enabled = true;
                MyMessageBox.Show(this, arg.strMeldung, MessageBoxButtons.OK, !arg.bOK);
            }));
            this.ExportLbProgress.Text = string.Format("DEP Export {0:dd.MM.yyyy} - {1:dd.MM.yyyy}", von, bis);
            this.ExportLbProgress.Visible = true;
            // The export button stays disabled until the Fertig handler enables it again. That
            // message is shown as an error when arg.bOK is false.
            this.Abr_butExport.Enabled = false;
            this.exp.Start();
        }

        /// <summary>
        /// Writes one export file into StammDaten.ImportExportPfadLang; an existing file is only
        /// replaced after asking. Returns false when nothing was written.
        /// </summary>
        private bool Abr_Export(string strName, string strText)
        {
            // strName is used as a file name inside the export folder; the folder path comes from
            // the system data.
            string strFile = Path.Combine(Globals.StammDaten.ImportExportPfadLang, strName);
            try
            {
                // The export folder is created on first use.
                if (!Directory.Exists(Globals.StammDaten.ImportExportPfadLang))
                    Directory.CreateDirectory(Globals.StammDaten.ImportExportPfadLang);
                // An existing file is replaced only when the user confirms with OK. With Cancel,
                // the method returns false and nothing is written.
                if (File.Exists(strFile) && MyMessageBox.Show(this, "Die Export Datei: " + strName + " existiert bereits", MessageBoxButtons.OKCancel, false, "Export") != DialogResult.OK)
                    return false;
                // The text is written with Encoding.UTF8, so the file starts with a UTF-8 byte
                // order mark.
                File.WriteAllText(strFile, strText, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // Any error while creating the folder or writing the file is logged with the full
                // path and shown to the user, and the method returns false.
                Globals.KassaLog.ErrorFormat("Abr_Export {0}: {1}", strFile, ex.Message);
                MyMessageBox.Show(this, "Export Fehler:\n" + ex.Message, MessageBoxButtons.OK, true);
                return false;
            }
            Globals.KassaLog.InfoFormat("Abr_Export {0}", strFile);
            MyMessageBox.Show(this, "Export: " + strFile);
            return true;
        }
    }
}
