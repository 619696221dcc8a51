/*
 * Fills and refreshes the accounting display of a receipt panel: combo boxes for day, operator,
 * department, PLU and payment type are loaded from m_dba, user choices become SQL condition
 * fragments in strFilter, and the get*, sort* and show* methods query rows and write them into
 * Abr_lstAnzeige, padding short results with blank rows. strFilter is one shared string that each
 * setFilter case edits in place, removing its own earlier clause by regex and appending a new one,
 * so clauses from different controls add up. init must run first to fill the combos and set the
 * filter variables, and the VisibleChanged handler repeats the reset only while accessCboxEvent is
 * false, then sets it. The sort methods rebuild rows from the shared lists alBonNr, alBonCount,
 * alBonSumme and alBons, setSumme totals listed rows into labels, and ListBonPrint sends selected
 * rows or a row range to the receipt printer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Bon Abrechnungsanzeige
    /// 
    /// </summary>
    public partial class panelAbr : UserControl
    {
        #region Member

        PopUpMessage dlg = null;

        // ComboBox Sparte Index und Typ in Sortierung
        struct StructSortIndex
        {
            public int iSpaIndex;
            public int iTypIndex;
        }

        // ComboBox Zahlungsart
        struct sTypBar
        {
            /// <summary>
            /// sTyp and sBar are compared with the literal "alle", which means no restriction;
            /// setFilterTyp builds a type/payment clause only when at least one of them differs
            /// from it, and initFilter and resetFilterVariabeln both set both fields back to
            /// "alle".
            /// </summary>
            public string sTyp;
            public string sBar;
        }

        // Anzeige arrays
        ArrayList alBonNr = new ArrayList();
        /// <summary>
        /// Kept in step with alBonNr and alBonSumme: sortByBons case 1 reads all three lists at the
        /// same index, so they must stay the same length; getBonTage clears the three together.
        /// </summary>
        ArrayList alBonCount = new ArrayList();
        ArrayList alBonSumme = new ArrayList();
        /// <summary>
        /// Holds BonData.TagItem entries; sortLagerByBons case 1 keeps those whose iSpaIndex equals
        /// filterSparte, or all of them when it is 0, and shows their strText sorted.
        /// </summary>
        ArrayList alSpartenNr = new ArrayList();
        /// <summary>
        /// Replaced by showBonList only when at least one filter differs from its default;
        /// otherwise it keeps the list it held before.
        /// </summary>
        List<int> filterBonNr = new List<int>();
        /// <summary>
        /// Working list shared by the sort methods: they clone it and cast its entries to
        /// BonData.CBonItem, while sortSpa, getLagerNrListe and getLagerPLUListe clear it and
        /// refill it with BonData.TagItem display rows that are then copied into Abr_lstAnzeige.
        /// </summary>
        ArrayList alBons = new ArrayList();

        // Arbeitsvariablen
        int filterSparte;
        /// <summary>
        /// Set to 2 by initFilter and resetFilterVariabeln, and to the selected day entry's iTag by
        /// setFilter("tag").
        /// </summary>
        int filterTag;
        /// <summary>
        /// 0 stands for the "Alle" operator entry; showBonList treats any positive value as an
        /// active filter.
        /// </summary>
        int filterKel;
        int filterKelNr;
        /// <summary>
        /// Set to -1 by initFilter but to 0 by resetFilterVariabeln; setFilter("plu") stores the
        /// selected entry's iTag, where the "Alle" entry gives 0.
        /// </summary>
        int filterPLU;
        /// <summary>
        /// filterTypHaus and filterTypTraining hold the strings "True" or "False", not bools;
        /// setFilterTyp and showBonList compare them with "False" to decide which exclusion clause
        /// applies.
        /// </summary>
        string filterTypHaus;
        string filterTypTraining;
        sTypBar filterTypBar;
        /// <summary>
        /// Overwritten by getLagerPLUListe and getLagerNrListe with each stock group's numeric
        /// header field when it lies in 0..1439; a non-zero value makes showBonList fetch filtered
        /// bon numbers and makes setSumme leave department and price rows out of the total.
        /// </summary>
        int filterPLUNr;
        int filterSortSpa = 1;
        /// <summary>
        /// typUpDwn and spaUpDwn are 1 for ascending; sortByBons reads spaUpDwn to choose between
        /// ThenBy and ThenByDescending for the second sort key, and any other value gives
        /// descending order.
        /// </summary>
        int typUpDwn = 1;
        int spaUpDwn = 1;
        /// <summary>
        /// filterText and the four date/time fields use the two-character string of two single
        /// quotes as their inactive value; showBonList compares against exactly that string, so any
        /// other value, a %-wrapped empty text included, counts as an active filter.
        /// </summary>
        string filterText;
        string filterZeitVon;
        string filterZeitBis;
        string filterDatumVon;
        string filterDatumBis;
        /// <summary>
        /// 0 means no sales point restriction; setFilter stores the number typed by the user, and
        /// the SQL clause uses that number minus one.
        /// </summary>
        int filterVKStelle = 0;

        /// <summary>
        /// False until the panel is first shown; VisibleChanged runs its one-time reset while it is
        /// false, and setSumme writes the total labels only once it is true.
        /// </summary>
        bool accessCboxEvent = false;
        #endregion

        public panelAbr()
        {
            InitializeComponent();
        }

        #region Events
        // reset tag selection
        private void panelAbrechnung_VisibleChanged(object sender, EventArgs e)
        {
            // Showing the panel re-enables the single-day choice that getTage may have disabled;
            // hiding it closes any pop-up the main form has open.
            if (Visible)
            {
                // The reset of filter variables and the unfiltered reload run only on the first
                // show, because accessCboxEvent stays true afterwards; later shows keep the
                // filters the user had set.
                if (!accessCboxEvent)
                {
                    accessCboxEvent = true;
                    resetFilterVariabeln();
                    getBonTage("", false);
                }
                form.ShowFilterOff();
                Abr_rbTagWahlTag.Enabled = true;
            }
            else
                form.PopUpMessageClose();
        }

        #endregion

        #region Methoden

        #region Init
        // Init Taste Abrechnung
        public void init()
        {
            // Any exception in the setup chain is logged with the method's name and stops the rest
            // of init, so later combos, buttons and the bon list may stay unset.
            try
            {
                // Empties both list boxes before the combos are filled again.
                clearAll();

                // Each combo is filled first and then set to index 0; the fill always puts an
                // "Alle" entry at index 0, which is what the reset selects.
                getKelanten();
                resetKelFilter();

                // Fills comboTage with day entries and the month index and selects the last entry;
                // the empty arguments mean no extra SQL condition.
                getTage("", false);

                getPLUs();
                resetPLUFilter();


                getSparten();
                resetSpaFilter();

                // getTypBar puts "Typ: Alle" at index 0, which matches the "alle" values
                // initFilter then writes into filterTypBar.
                getTypBar();
                resetBarFilter();
                initFilter();
                // Date and time filters start at the two-quote value that showBonList reads as
                // inactive.
                filterDatumVon = "\'\'";
                filterDatumBis = "\'\'";
                filterZeitVon = "\'\'";
                filterZeitBis = "\'\'";

                form.setUpLagerKat(Abr_lbTage, false);
                form.setUpLagerKat(Abr_lbLstAuswahl);
                form.setUpLagerKat(Abr_lbListSumme);
                form.setUpLagerKat(Abr_lbListSummeBetrag);
                form.setUpLagerKat(Abr_lbListHaus);
                form.setUpLagerKat(Abr_lbListHausBetrag);
                form.setUpLagerKat(Abr_lbListTraining);
                form.setUpLagerKat(Abr_lbListTrainingBetrag);

                form.setUpButton(Abr_butExport);
                form.setUpButton(Abr_butXML);
                form.setUpButton(Abr_butTagAbschluss);
                form.setUpButton(Abr_butMonAbschluss);
                form.setUpButton(Abr_butPrint);
                form.setUpButton(Abr_butShowBon);
                form.setUpButton(Abr_butEinzelBons);
                form.setUpButton(Abr_butDetail);

                form.setUpButton(Abr_butKelListe);
                form.setUpButton(Abr_butSparte);
                form.setUpButton(Abr_butLager);

                form.setUpButton(Abr_butFilter);
                form.setUpButton(Abr_butZeitraum);
                form.setUpButton(Abr_butFertig);

                // The text filter starts at the same inactive two-quote value.
                filterText = "\'\'";

                Abr_panelListBoxBediener.Visible = false;
                // Loads every bon unfiltered: an empty condition with filtering off adds no WHERE
                // part in getBonTage.
                getBonTage("", false);
            }
            catch (Exception ex)
            {
                form.logger.LogMessage(System.Reflection.MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        #region SubMethoden Init

        // setup der filter
        private void initFilter()
        {
            // Puts radio buttons and working variables into the starting state used by init;
            // unlike resetFilterVariabeln it also checks the PLU and detail-sort radio buttons and
            // sets the single-day caption.
            Abr_rbLagPlu.Checked = true;

            filterSortSpa = 1;
            Abr_radioSortPLUDet.Checked = true;
            spaUpDwn = 1;
            typUpDwn = 1;

            filterTag = 2;
            Abr_rbTagWahlTag.Text = "1 Tag";

            filterSparte = 0;
            filterKel = 0;
            filterPLU = -1;
            filterTypHaus = "True";
            filterTypTraining = "True";
            // A fresh struct is created before both fields are assigned, so no earlier payment
            // choice survives.
            filterTypBar = new sTypBar();
            filterTypBar.sBar = "alle";
            filterTypBar.sTyp = "alle";
        }


        // ComboBox Tage setup
        private void getTage(string _strFilterAdd, bool _bFilter)
        {
            // dt and dta are overwritten for each day that has a daily record and only matter
            // inside that branch.
            DateTime dt = DateTime.Now;
            DateTime dta = DateTime.Now;
            // ta starts as a default record and is replaced by each record whose flags get set, so
            // every later day is compared with the last accepted one.
            TAGESUMSATZ ta = new TAGESUMSATZ();
            MONATSUMSATZ ma = new MONATSUMSATZ();
            try
            {
                string strFilterAdd = "";
                ArrayList aListTage = new ArrayList();

                // init tage 
                BonData.TagItem _itemAlle = new BonData.TagItem();
                _itemAlle.iTag = 0;
                _itemAlle.strText = "Alle Tage";
                _itemAlle.lOrder = -1;
                aListTage.Add(_itemAlle);
                // With filtering on and a non-empty condition, the condition is appended together
                // with a grouping clause, e.g. "x = 1" becomes " and x = 1  GROUP BY
                // bondaten.Tag"; otherwise no extra SQL is passed.
                if (_bFilter && _strFilterAdd != "")
                    strFilterAdd = " and " + _strFilterAdd + "  GROUP BY bondaten.Tag";
                // getAbrTage returns BonData.TagItem entries whose strText serves both as the
                // lookup key for getTagesAbr and as the combo label.
                aListTage = m_dba.getAbrTage(strFilterAdd);

                // bestimmen welche Tage in Abr und nicht Abgeschlossen sind
                foreach (BonData.TagItem _item in aListTage)
                {
                    TAGESABRECHNUNG Abr = new TAGESABRECHNUNG();
                    // getTagesAbr fills Abr by reference and returns false when no daily record
                    // exists; such days are added with their label unchanged.
                    if (m_dba.getTagesAbr(_item.strText, ref Abr))
                    {
                        // Flags are set only when this record differs from the last accepted one:
                        // either the previous lTag is 300 or more and lTag changed, or Tag
                        // changed.
                        if ((ta.lTag >= 300 && Abr.lTag != ta.lTag) || Abr.Tag != ta.Tag)
                        {
                            // iDone equal to 0 marks the entry with bAbr; iMonatMit above 0 marks
                            // it with bMon.
                            if (Abr.iDone == 0)
                                _item.bAbr = true;
                            if (Abr.iMonatMit > 0)
                                _item.bMon = true;

                            ta = Abr;
                        }

                        dt = m_dba.getDatumBegin(Abr.DatumMit);
                        dta = m_dba.getDatumBegin(Abr.DatumDone);
                        // When DatumMit and DatumDone differ, the label grows: a label equal to
                        // the DatumMit day, e.g. "5" with a DatumDone day of 7, becomes "5 -  7.
                        // " since PadLeft(2) gives " 7"; if month or year differ as well, the
                        // DatumMit day and month, each padded to two characters, and its year
                        // minus 2000 are appended with dots.
                        if (Abr.DatumDone != Abr.DatumMit)
                        {
                            if (_item.strText == dt.Date.Day.ToString())
                                _item.strText += " - " + dta.Date.Day.ToString().PadLeft(2) + ".  ";
                            if (dt.Date.Year != dta.Date.Year || dt.Date.Month != dta.Date.Month)
                                _item.strText += dt.Date.Day.ToString().PadLeft(2) + "." + dt.Date.Month.ToString().PadLeft(2) + "." + (dt.Year - 2000).ToString();
                        }
                    }

                    // Every day entry is added, with or without a daily record.
                    comboTage.Items.Add(_item);
                }
                // Monatsindex anhängen
                ArrayList aMon = new ArrayList();
                // Month entries from getMonatsIndex follow the days, and only when that call
                // returns true.
                if (m_dba.getMonatsIndex(ref aMon))
                    comboTage.Items.AddRange(aMon.ToArray());

                // Letztes item als selected setzen
                comboTage.SelectedIndex = comboTage.Items.Count - 1;
                // Single-day mode is offered only when there is more than one entry; otherwise the
                // all-days radio button is checked.
                Abr_rbTagWahlTag.Enabled = comboTage.Items.Count > 1;
                Abr_rbTagWahlAlle.Checked = comboTage.Items.Count <= 1;

                aMon = new ArrayList();
            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getTage", ex);
            }
        }

        // ComboBox Bediener setup
        private void getKelanten()
        {
            try
            {
                // Cleared first so repeated calls, e.g. from resetFilter, don't duplicate entries.
                Abr_cbKelFilter.Items.Clear();

                // default alle
                BonData.TagItem _itemDef = new BonData.TagItem();
                // The "Alle" entry has iTag 0, which setFilter("kel") treats as no operator
                // restriction.
                _itemDef.iTag = 0;
                _itemDef.strText = "Alle";
                Abr_cbKelFilter.Items.Add(_itemDef);

                ArrayList aKel = new ArrayList();
                // Each entry is cast to BonData.TagItem; an entry of another type throws, is
                // logged, and leaves the combo filled up to that point.
                aKel = m_dba.getKelAll();
                for (int i = 0; i < aKel.Count; i++)
                    Abr_cbKelFilter.Items.Add((BonData.TagItem)aKel[i]);


            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getKelanten", ex);
            }
        }

        // ComboBox Sparten setup
        private void getSparten()
        {
            try
            {
                ArrayList aSpa = new ArrayList();
                aSpa = m_dba.getSparten();

                // Same layout as the operator combo: cleared, "Alle" with iTag 0 at index 0, then
                // the departments in the order getSparten returns them.
                Abr_cbSparteFilter.Items.Clear();

                BonData.TagItem _itemAlle = new BonData.TagItem();
                _itemAlle.iTag = 0;
                _itemAlle.strText = "Alle";
                Abr_cbSparteFilter.Items.Add(_itemAlle);

                for (int i = 0; i < aSpa.Count; i++)
                    Abr_cbSparteFilter.Items.Add(((BonData.TagItem)aSpa[i]));

            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getSparten", ex);
            }
        }

        // ComboBox PLU's setup
        private void getPLUs()
        {
            try
            {
                ArrayList aPlu = new ArrayList();
                aPlu = m_dba.getPLU();

                // Same layout for PLUs: cleared, "Alle" with iTag 0 first, then the entries from
                // getPLU.
                Abr_cbPLUFilter.Items.Clear();

                BonData.TagItem _itemAlle = new BonData.TagItem();
                _itemAlle.iTag = 0;
                _itemAlle.strText = "Alle";
                Abr_cbPLUFilter.Items.Add(_itemAlle);

                for (int i = 0; i < aPlu.Count; i++)
                    Abr_cbPLUFilter.Items.Add(((BonData.TagItem)aPlu[i]));

            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getPLUs", ex);
            }
        }

        // ComboBox Zahlungsart setup
        private void getTypBar()
        {
            try
            {
                ArrayList aTyp = new ArrayList();
                ArrayList aBar = new ArrayList();
                int i = 1;

                // Typ
                aTyp = m_dba.getBonTyp();
                // One combo serves two kinds of choice: index 0 "Typ: Alle", one "Typ: " line per
                // bon type, a dashed separator, then "Bar: Alle" and one "Bar: " line per payment
                // kind.
                Abr_cbTypBar.Items.Clear();
                Abr_cbTypBar.Items.Add("Typ: Alle");
                for (i = 0; i < aTyp.Count; i++)
                {
                    string typName = aTyp[i].ToString();
                    // Substring(20) drops the first 20 characters of each type string; a shorter
                    // string throws, which is logged and leaves the combo partly filled and
                    // without its index 0 selection.
                    Abr_cbTypBar.Items.Add("Typ: " + typName.Substring(20));
                }
                Abr_cbTypBar.Items.Add("-------------------------");

                // Bar
                aBar = m_dba.getZahlart();
                Abr_cbTypBar.Items.Add("Bar: Alle");
                for (i = 0; i < aBar.Count; i++)
                    Abr_cbTypBar.Items.Add("Bar: " + aBar[i].ToString());

                // combobox setup
                Abr_cbTypBar.SelectedIndex = 0;

            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getTypBar", ex);
            }
        }
        #endregion


        #region SubMethoden getListe / getLager
        // show TagesAbrechnung
        private void getBonTage(string _strFilterAdd, bool _bWithFilter)
        {
            try
            {
                ArrayList aBons = new ArrayList();

                string strTypAdd = "";
                // With filtering on, strFilter is attached with a leading " and ".
                if (_bWithFilter)
                    strTypAdd = " and " + strFilter;

                // An extra condition is joined with " and " after the filter, or opens its own "
                // where " without one: an extra "Tag = 5" with no filter gives " where Tag = 5",
                // and with strFilter "A" gives " and A and Tag = 5".
                if (_strFilterAdd != "")
                {
                    if (_bWithFilter)
                        strTypAdd += " and ";
                    else
                        strTypAdd += " where ";
                    strTypAdd += _strFilterAdd;
                }


                // getBonAlleTage receives the combined SQL tail built above.
                aBons = m_dba.getBonAlleTage(strTypAdd);

                // clear arrays
                alBonNr.Clear();
                // Cleared together with alBonNr so the three parallel lists stay the same length.
                alBonCount.Clear();
                alBonSumme.Clear();

                // Listbox (Bons) an filern Einträgen anpassen
                if (aBons.Count < 27)
                {

                    // Short results are padded with empty strings up to 27 rows so the list box
                    // always shows a full page, e.g. 20 bons get 7 blank rows; panel, list and
                    // sort labels are hidden during the rebuild and shown again after it.
                    int i;
                    Abr_panelListboxBons.Hide();
                    Abr_lstAnzeige.Visible = false;
                    Abr_labelSortPreisDet.Visible = false;
                    Abr_labelSortPreisEbeneDet.Visible = false;
                    for (i = aBons.Count; i < 27; i++)
                    {
                        aBons.Add("");

                    }
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    Abr_lstAnzeige.Items.AddRange(aBons.ToArray());
                    Abr_labelSortPreisDet.Visible = true;
                    Abr_labelSortPreisEbeneDet.Visible = true;
                    Abr_lstAnzeige.Visible = true;
                    Abr_panelListboxBons.Show();
                    Abr_panelListboxBons.Invalidate();
                }
                else
                {
                    // With 27 rows or more the results are shown unpadded.
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    if (aBons.Count > 0)
                    {
                        Abr_panelListboxBons.Hide();
                        Abr_lstAnzeige.Items.AddRange(aBons.ToArray());
                        Abr_panelListboxBons.Show();
                        Abr_panelListboxBons.Invalidate();
                    }
                }


                // Forces an immediate repaint after the item changes.
                Abr_lstAnzeige.Refresh();

            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getBonTage", ex);
            }
        }

        // show Sparten Abrechnung
        private void getSpartenTag(string _strFilterAdd, bool _bWithFilter)
        {
            try
            {
                string _strEbene;
                // The price-level combo has an extra entry at index 0: indices 1 to 4 map to
                // Preis1 to Preis4, while index 0, no selection (-1) or an index above 4 give an
                // empty level, and the level goes to getSpartenAbrechByFilter with the filter
                // flag.
                int _iEbene = Abr_cbPreisEbene.SelectedIndex - 1;
                switch (_iEbene)
                {
                    case 0: _strEbene = "Preis1"; break;
                    case 1: _strEbene = "Preis2"; break;
                    case 2: _strEbene = "Preis3"; break;
                    case 3: _strEbene = "Preis4"; break;
                    default: _strEbene = ""; break;
                }

                BonData.TagItemLst ListBons = m_dba.getSpartenAbrechByFilter(_bWithFilter, _strEbene);

                // Listbox (Bons) an filern Einträgen anpassen
                if (ListBons == null || ListBons.Count == 0)
                    Abr_lstAnzeige.Items.Clear();
                else if (ListBons.Count < 27)
                {

                    // For 1 to 26 entries, RowCountShort is set to 22 on the shared data object
                    // and the list is padded with empty TagItems up to 22 rows: 10 entries get 12
                    // blanks, while 24 entries get none because the fill loop starts past its end.
                    int i;
                    Abr_panelListboxSparte.Hide();
                    m_dba.RowCountShort = 22;
                    Abr_lstAnzeige.Visible = false;
                    Abr_lstAnzeige.Items.Clear();
                    Abr_labelSortPreisDet.Visible = false;
                    Abr_labelSortPreisEbeneDet.Visible = false;

                    foreach (BonData.TagItem ti in ListBons)
                        Abr_lstAnzeige.Items.Add(ti);
                    if (ListBons.Count <= m_dba.RowCount)
                        for (i = ListBons.Count; i < m_dba.RowCountShort; i++)
                            Abr_lstAnzeige.Items.Add(new BonData.TagItem());

                    Abr_labelSortPreisDet.Visible = true;
                    Abr_labelSortPreisEbeneDet.Visible = true;
                    Abr_lstAnzeige.Visible = true;
                    Abr_panelListboxSparte.Show();
                    Abr_panelListboxSparte.Invalidate();
                }
                else
                {
                    // 27 entries or more are listed without padding; a null or empty result clears
                    // the list instead.
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    if (ListBons.Count > 0)
                    {
                        Abr_panelListboxSparte.Hide();
                        foreach (BonData.TagItem ti in ListBons)
                            Abr_lstAnzeige.Items.Add(ti);
                        Abr_panelListboxSparte.Show();
                        Abr_panelListboxSparte.Invalidate();
                    }
                }

            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getSpartenTag", ex);
            }
        }

        // show Bediener Abrechnung
        private void getBedieneTag(string _strFilterAdd, bool _bWithFilter, string _ebene, string _sumField, string _typeField)
        {
            try
            {
                // Listbox (Bons) an filern Einträgen anpassen
                BonData.TagItemLst ListBons = m_dba.getBedieneAbrechByFilter(_bWithFilter, _ebene, _sumField, _typeField);

                // Here threshold and padding follow RowCount: below RowCount - 1 entries the list
                // is padded to RowCount - 5 rows, so with a RowCount of 30 a result of 20 gets 5
                // blanks; the sort labels are not toggled in this view.
                if (ListBons == null || ListBons.Count == 0)
                    Abr_lstAnzeige.Items.Clear();
                else if (ListBons.Count < m_dba.RowCount - 1)
                {

                    int i;
                    Abr_panelListBoxBediener.Hide();
                    // RowCountShort keeps this value on the shared data object after the call.
                    m_dba.RowCountShort = m_dba.RowCount - 5;
                    Abr_lstAnzeige.Visible = false;
                    Abr_lstAnzeige.Items.Clear();

                    foreach (BonData.TagItem ti in ListBons)
                        Abr_lstAnzeige.Items.Add(ti);
                    if (ListBons.Count <= m_dba.RowCount)
                        for (i = ListBons.Count; i < m_dba.RowCountShort; i++)
                            Abr_lstAnzeige.Items.Add(new BonData.TagItem());

                    Abr_lstAnzeige.Visible = true;
                    Abr_panelListBoxBediener.Show();
                    Abr_panelListBoxBediener.Invalidate();
                }
                else
                {
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    if (ListBons.Count > 0)
                    {
                        Abr_panelListBoxBediener.Hide();
                        foreach (BonData.TagItem ti in ListBons)
                            Abr_lstAnzeige.Items.Add(ti);
                        Abr_panelListBoxBediener.Show();
                        Abr_panelListBoxBediener.Invalidate();
                    }
                }

            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getBedieneTag", ex);
            }
        }

        // show Lager
        private void getLagerTag(string lager, string _strFilterAdd, bool _bWithFilter)
        {
            try
            {
                // Listbox (Bons) an filern Einträgen anpassen
                BonData.TagItemLst ListBons = m_dba.getLagerAbrech(lager, false, m_dba.currentTagEx != 0, _bWithFilter, _strFilterAdd);
                if (ListBons == null || ListBons.Count == 0)
                    Abr_lstAnzeige.Items.Clear();
                else if (ListBons.Count < 27)
                {
                    // Same 27-row threshold and 22-row padding as the department view.
                    Abr_lstAnzeige.Visible = false;
                    Abr_lstAnzeige.Items.Clear();
                    Abr_labelSortPreisDet.Visible = false;
                    Abr_labelSortPreisEbeneDet.Visible = false;
                    Abr_panelListboxLager.Hide();
                    m_dba.RowCountShort = 22;

                    foreach (BonData.TagItem ti in ListBons)
                        Abr_lstAnzeige.Items.Add(ti);
                    if (ListBons.Count <= m_dba.RowCount)
                        for (int i = ListBons.Count; i < m_dba.RowCountShort; i++)
                            Abr_lstAnzeige.Items.Add(new BonData.TagItem());

                    Abr_labelSortPreisDet.Visible = true;
                    Abr_labelSortPreisEbeneDet.Visible = true;
                    Abr_lstAnzeige.Visible = true;
                    Abr_panelListboxLager.Show();
                    Abr_panelListboxLager.Invalidate();
                }
                else
                {

                    // For 27 entries or more the panel is not hidden and shown again, unlike the
                    // other views.
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    if (ListBons.Count > 0)
                    {
                        foreach (BonData.TagItem ti in ListBons)
                            Abr_lstAnzeige.Items.Add(ti);
                    }
                }

            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getLagerTag", ex);
            }
        }

        // get einzelbons liste
        private void getBonNrListe(string _strFilterAdd, bool _bWithFilter)
        {
            try
            {
                // Listbox (Bons) an filern Einträgen anpassen
                String _sTage = "", _sTagEx = "";
                // currentTag 0 adds no day condition; -1 uses today's day number, 1 yesterday's,
                // and any other value the text of the selected day entry, e.g. -1 on the 14th
                // gives " and (Tag = '14')".
                if (m_dba.currentTag != 0)
                {
                    if (m_dba.currentTag == -1)
                    {
                        _sTage = " and (Tag = '" + m_dba.zeitgetToday(0).Day + "')";
                    }
                    else if (m_dba.currentTag == 1)
                    {
                        _sTage = " and (Tag = '" + m_dba.zeitgetYesterday(0).Day + "')";
                    }
                    else
                    {
                        // With no selected day entry SelectedItem is null and the call throws,
                        // which is logged and leaves the list unchanged.
                        _sTage = " and (Tag = '" + comboTage.SelectedItem.ToString() + "')";

                        // An extra condition on tagesabschluss.lTag is built only in this branch,
                        // with the same -1/1/other rule applied to currentTagEx.
                        if (m_dba.currentTagEx != 0)
                        {
                            if (m_dba.currentTagEx == -1)
                            {
                                _sTagEx = " and (tagesabschluss.lTag = '" + m_dba.zeitgetToday(0).Day + "')";
                            }
                            else if (m_dba.currentTagEx == 1)
                            {
                                _sTagEx = " and (tagesabschluss.lTag = '" + m_dba.zeitgetYesterday(0).Day + "')";
                            }
                            else
                            {
                                _sTagEx = " and (tagesabschluss.lTag = '" + comboTage.SelectedItem.ToString() + "')";


                            }
                        }
                    }
                }
                // Both day conditions, the filter flag and the extra condition go to
                // getAbrechBonNr.
                BonData.TagItemLst ListBons = m_dba.getAbrechBonNr(_sTage, _sTagEx, _bWithFilter, _strFilterAdd);

                if (ListBons == null || ListBons.Count == 0)
                    Abr_lstAnzeige.Items.Clear();
                else if (ListBons.Count < m_dba.RowCount)
                {

                    int i;
                    // Listbox (Bons) an filern Einträgen anpassen
                    Abr_panelListboxBons.Hide();
                    Abr_lstAnzeige.Visible = false;
                    Abr_lstAnzeige.Items.Clear();
                    Abr_labelSortPreisDet.Visible = false;
                    Abr_labelSortPreisEbeneDet.Visible = false;
                    // Here the short length equals RowCount, so every result below RowCount is
                    // padded to a full page, e.g. 12 entries with a RowCount of 30 get 18 blanks.
                    m_dba.RowCountShort = m_dba.RowCount;
                    foreach (BonData.TagItem ti in ListBons)
                        Abr_lstAnzeige.Items.Add(ti);
                    if (ListBons.Count <= m_dba.RowCount)
                        for (i = ListBons.Count; i < m_dba.RowCountShort; i++)
                            Abr_lstAnzeige.Items.Add(new BonData.TagItem());
                    Abr_panelListboxBons.Show();
                    Abr_panelListboxBons.Invalidate();
                    Abr_lstAnzeige.Visible = true;
                    Abr_labelSortPreisDet.Visible = true;
                    Abr_labelSortPreisEbeneDet.Visible = true;
                }
                else
                {
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    if (ListBons.Count > 0)
                    {
                        Abr_panelListboxBons.Hide();
                        foreach (BonData.TagItem ti in ListBons)
                            Abr_lstAnzeige.Items.Add(ti);
                        Abr_panelListboxBons.Show();
                        Abr_panelListboxBons.Invalidate();
                    }
                }

            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getBonNrListe", ex);
            }
        }


        #endregion


        #region  Filter
        // Filter ändern - ein Filter pro Tag und Kellner
        private void setFilter(string _sFilter)
        {
            try
            {
                // Each case edits only its own clause inside strFilter: it removes the previous
                // clause by regex, then appends a new one joined with " and ", or starts strFilter
                // with it when the string was empty, so clauses from different controls build up
                // one condition.
                switch (_sFilter)
                {
                    case "kel":
                        {
                            // Only this case checks for a missing selection; the others throw on a
                            // null SelectedItem, which the catch logs.
                            if (Abr_cbKelFilter.SelectedItem != null)
                            {
                                int _kel = ((BonData.TagItem)Abr_cbKelFilter.SelectedItem).iTag;
                                filterKel = _kel;
                                if (strFilter != "")
                                {
                                    // Both a mid-string operator clause and one at the start of
                                    // strFilter are removed, the latter with its trailing " and ":
                                    // "convert(bondaten.Bediener, SIGNED INTEGER) = 3 and X" with
                                    // operator 5 becomes "X and convert(bondaten.Bediener, SIGNED
                                    // INTEGER) = 5".
                                    strFilter = Regex.Replace(strFilter, @" and convert\(bondaten.Bediener, SIGNED INTEGER\) = \d+", "");
                                    strFilter = Regex.Replace(strFilter, @"^convert\(bondaten.Bediener, SIGNED INTEGER\) = \d+( and )?", "");
                                    // Operator 0, the "Alle" entry, leaves no operator clause.
                                    if (_kel > 0)
                                        strFilter += (strFilter != "" ? " and " : "") + "convert(bondaten.Bediener, SIGNED INTEGER) = " + _kel;
                                }
                                else
                                {
                                    if (_kel > 0)
                                        strFilter = "convert(bondaten.Bediener, SIGNED INTEGER) = " + _kel;
                                }
                            }
                            break;
                        }
                    case "sparte":
                        {
                            // Department filter: the regex removes an earlier department clause
                            // preceded by " and ", and department 0 adds none.
                            int _spa = ((BonData.TagItem)Abr_cbSparteFilter.SelectedItem).iTag;
                            filterSparte = _spa;
                            if (strFilter != "")
                            {
                                strFilter = Regex.Replace(strFilter, @" and convert\(Spartennr, SIGNED INTEGER\) = \d+", "");
                                if (_spa > 0)
                                    strFilter += " and convert(Spartennr, SIGNED INTEGER) = " + _spa;
                            }
                            else
                            {
                                if (_spa > 0)
                                    strFilter = "convert(Spartennr, SIGNED INTEGER) = " + _spa;
                            }
                            break;
                        }
                    case "plu":
                        {
                            // PLU filter on datenkassenbons.PLUNr, with the same
                            // remove-then-append steps.
                            int _plu = ((BonData.TagItem)Abr_cbPLUFilter.SelectedItem).iTag;
                            filterPLU = _plu;
                            if (strFilter != "")
                            {
                                strFilter = Regex.Replace(strFilter, @" and convert\(datenkassenbons.PLUNr, SIGNED INTEGER\) = \d+", "");
                                if (_plu > 0)
                                    strFilter += " and convert(datenkassenbons.PLUNr, SIGNED INTEGER) = " + _plu;
                            }
                            else
                            {
                                if (_plu > 0)
                                    strFilter = "convert(datenkassenbons.PLUNr, SIGNED INTEGER) = " + _plu;
                            }
                            break;
                        }
                    case "tag":
                        {
                            // Day filter: the chosen entry's iTag goes into filterTag.
                            int _tag = ((BonData.TagItem)comboTage.SelectedItem).iTag;
                            filterTag = _tag;
                            if (strFilter != "")
                            {
                                strFilter = Regex.Replace(strFilter, @" and convert\(bondaten.Tag, SIGNED INTEGER\) = \d+", "");
                                if (_tag > 0)
                                {
                                    // A positive day is appended only while currentTag is
                                    // eTag.one, eTag.two or eTag.monat; in any other mode the day
                                    // combo is moved back to its first entry instead, whereas the
                                    // empty-strFilter branch below adds the day clause without
                                    // this check.
                                    if (m_dba.currentTag == (int)eTag.one || m_dba.currentTag == (int)eTag.two || m_dba.currentTag == (int)eTag.monat)
                                        strFilter += " and convert(bondaten.Tag, SIGNED INTEGER) = " + _tag;
                                    else
                                        comboTage.SelectedIndex = 0;
                                }
                            }
                            else
                            {
                                if (_tag > 0)
                                    strFilter = "convert(bondaten.Tag, SIGNED INTEGER) = " + _tag;
                            }
                            break;

                        }
                    // Both the type and the payment key rebuild the combined clause in
                    // setFilterTyp.
                    case "typin":
                        {
                            // a lot of cases dealth by method
                            setFilterTyp();
                            break;
                        }
                    case "barin":
                        {
                            // a lot of cases dealth by method
                            setFilterTyp();
                            break;
                        }
                    case "edText":
                        {
                            {
                                // Single quotes and backslashes are removed and the cleaned text
                                // is written back to the box, so the user sees exactly what is
                                // searched.
                                string s = Abr_edTextFilter.Text.Replace("'", "").Replace("\\", "");
                                Abr_edTextFilter.Text = s;
                                // Wrapped as a LIKE pattern with its quotes: "ab" becomes '%ab%'.
                                filterText = "\'%" + s + "%\'";

                                if (strFilter != "")
                                {
                                    // Removes an earlier four-way text clause before the new one
                                    // is added.
                                    strFilter = Regex.Replace(strFilter, @" and \(datenkassenbons.PLUNr like \'%.*\' OR articles.Bezeichnung like \'%.*\' OR bondaten.Bediener like \'%.*\' OR bondaten.BonNr like \'%.*\'\)", "");
                                    // A length above 4 means at least one search character, since
                                    // the pattern for empty text is exactly four characters; "ab"
                                    // gives six and adds a clause matching PLU number, article
                                    // name, operator or bon number.
                                    if (filterText.Length > 4)
                                        strFilter += " and (datenkassenbons.PLUNr like " + filterText + " OR articles.Bezeichnung like " + filterText + " OR bondaten.Bediener like " + filterText + " OR bondaten.BonNr like " + filterText + ")";

                                }
                                else
                                {
                                    if (filterText.Length > 4)
                                        strFilter = "(datenkassenbons.PLUNr like " + filterText + " OR articles.Bezeichnung like " + filterText + " OR bondaten.Bediener like " + filterText + " OR bondaten.BonNr like " + filterText + ")";
                                }
                            }
                            break;
                        }
                    case "edVKStelle":
                        {
                            {
                                // Convert.ToInt32 throws on empty or non-numeric text; the
                                // exception is logged and strFilter stays as it was.
                                int vkStelle = Convert.ToInt32(Abr_edVerkaufStelle.Text);
                                filterVKStelle = vkStelle;

                                if (strFilter != "")
                                {
                                    strFilter = Regex.Replace(strFilter, @" and bondaten.iVerkaufStelle = '[^']*'", "");
                                    // The clause uses the typed number minus one: typing 1 filters
                                    // on iVerkaufStelle 0, and 0 or less adds no clause.
                                    if (vkStelle > 0)
                                        strFilter += " and bondaten.iVerkaufStelle = '" + (vkStelle - 1) + "'";
                                }
                                else
                                {
                                    if (vkStelle > 0)
                                        strFilter = "bondaten.iVerkaufStelle = " + (vkStelle - 1);
                                }
                            }
                            break;
                        }
                    case "edDatum":
                        {
                            {
                                // Both date boxes are cleaned of quotes and backslashes and
                                // written back, as in the text filter.
                                string sDatVon = Abr_edDatumVon.Text.Replace("'", "").Replace("\\", "");
                                Abr_edDatumVon.Text = sDatVon;
                                string sDatBis = Abr_edDatumBis.Text.Replace("'", "").Replace("\\", "");
                                Abr_edDatumBis.Text = sDatBis;
                                // The %-wrapped values are only compared with the inactive
                                // two-quote value by showBonList; the SQL clause uses the plain
                                // text.
                                filterDatumVon = "\'%" + sDatVon + "%\'";
                                filterDatumBis = "\'%" + sDatBis + "%\'";

                                if (strFilter != "")
                                {
                                    // Lazy matches remove an earlier BETWEEN clause on
                                    // bondaten.Datum.
                                    strFilter = Regex.Replace(strFilter, @" and \(bondaten.Datum between .+? AND .+?\)", "");
                                    // A clause is added only when the start value has at least two
                                    // characters; the end value is not checked.
                                    if (sDatVon.Length > 1)
                                        strFilter += " and (bondaten.Datum between '" + sDatVon + "' AND '" + sDatBis + "')";
                                }
                                else
                                {
                                    if (sDatVon.Length > 1)
                                        strFilter = "bondaten.Datum between '" + sDatVon + "' AND '" + sDatBis + "'";
                                }
                            }
                            break;
                        }
                    case "edZeit":
                        {
                            {
                                // Time filter: same steps as the date filter, on bondaten.Zeit.
                                string sZeitVon = Abr_edZeitVon.Text.Replace("'", "").Replace("\\", "");
                                Abr_edZeitVon.Text = sZeitVon;
                                string sZeitBis = Abr_edZeitBis.Text.Replace("'", "").Replace("\\", "");
                                Abr_edZeitBis.Text = sZeitBis;
                                filterZeitVon = "\'%" + sZeitVon + "%\'";
                                filterZeitBis = "\'%" + sZeitBis + "%\'";

                                if (strFilter != "")
                                {
                                    strFilter = Regex.Replace(strFilter, @" and \(bondaten.Zeit between .+? AND .+?\)", "");
                                    if (sZeitVon.Length > 1)
                                        strFilter += " and (bondaten.Zeit between '" + sZeitVon + "' AND '" + sZeitBis + "')";
                                }
                                else
                                {
                                    if (sZeitVon.Length > 1)
                                        strFilter = "bondaten.Zeit between '" + sZeitVon + "' AND '" + sZeitBis + "'";
                                }
                            }
                            break;
                        }
                    // Unknown keys leave strFilter unchanged.
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                form.logger.LogMessage("setFilter", ex);
            }
        }

        // alle Typ/Preis Badabfragen in einer Methode
        private void setFilterTyp()
        {
            try
            {
                // kk collects the type/payment clause and zz the price-level clause; each stays
                // empty when its control is at "alle" or index 0, and an empty part is not
                // appended.
                string kk = "";
                string zz = "";

                if ((filterTypBar.sBar != "alle") || (filterTypBar.sTyp != "alle"))
                {
                    kk = " (";

                    // When both house and training bons are switched off, no type/payment clause
                    // is built at all.
                    if (filterTypHaus == "False" && filterTypTraining == "False")
                        kk = "";
                    else if (filterTypHaus == "False")
                    {
                        // In each branch, sBar "alle" filters on the type, a sTyp of "Schlüssel"
                        // uses a regexp on Art, and otherwise sBar is matched; because the first
                        // test already covers sBar "alle", the ternary in the last line always
                        // picks bondaten.ArtEx.
                        if (filterTypBar.sBar == "alle")
                        {
                            kk += "bondaten.Art not like '%" + filterTypBar.sTyp + "%' or bondaten.Art like '%HaM%'";       // bei Typ = Training, Storno, Verkauf etc.
                        }
                        else if (filterTypBar.sTyp == "Schlüssel")
                        {
                            kk += "bondaten.Art NOT regexp 'Sch[a-zA-Z ]?BAR' or bondaten.Art like '%HaM%'";             // bei bar = Schlüssel
                        }
                        else
                            kk += (filterTypBar.sBar == "alle" ? "bondaten.Art" : "bondaten.ArtEx") + " not like '%" + filterTypBar.sBar + "%' or bondaten.Art like '%HaM%'"; // bei bar = z.B.Bar, Sepa etc.
                        kk += ")";
                    }
                    else if (filterTypTraining == "False")
                    {
                        // Training bons off: same three cases, rows with Train in Art are kept,
                        // and the condition gets an extra pair of parentheses, " ((...))".
                        if (filterTypBar.sBar == "alle")
                        {
                            kk += "(bondaten.Art not like '%" + filterTypBar.sTyp + "%' or bondaten.Art like '%Train%')";        // bei Typ = Training, Storno, Verkauf etc.
                        }
                        else if (filterTypBar.sTyp == "Schlüssel")
                        {
                            kk += "(bondaten.Art NOT regexp 'Sch[a-zA-Z ]?BAR' or bondaten.Art like '%Train%')";             // bei bar = Schlüssel
                        }
                        else
                            kk += "(" + (filterTypBar.sBar == "alle" ? "bondaten.Art" : "bondaten.ArtEx") + " not like '%" + filterTypBar.sBar + "%' or bondaten.Art like '%Train%')";  // bei bar = z.B.Bar, Sepa etc.
                        kk += ")";
                    }
                    else
                    {
                        // Default case: the type or payment is required rather than excluded and
                        // HaM rows are kept too, e.g. sBar "Sepa" gives " ((bondaten.ArtEx like
                        // '%Sepa%' or bondaten.Art like '%HaM%'))".
                        if (filterTypBar.sBar == "alle")
                        {
                            kk += "(bondaten.Art like '%" + filterTypBar.sTyp + "%' or bondaten.Art like '%HaM%')";     // bei Typ = Training, Storno, Verkauf etc.
                        }
                        else if (filterTypBar.sTyp == "Schlüssel")
                        {
                            kk += "(bondaten.Art NOT regexp 'Sch[a-zA-Z ]?BAR' or bondaten.Art like '%HaM%')";          // bei bar = Schlüssel
                        }
                        else
                            kk += "(" + (filterTypBar.sBar == "alle" ? "bondaten.Art" : "bondaten.ArtEx") + " like '%" + filterTypBar.sBar + "%' or bondaten.Art like '%HaM%')";   // bei bar = z.B.Bar, Sepa etc.
                        kk += ")";
                    }
                }

                // Price-level index 1 to 4 compares articles.Preis1 to Preis4 with
                // bondaten.Betrag, e.g. index 2 gives " (articles.Preis2 = bondaten.Betrag)".
                if (Abr_cbPreisEbene.SelectedIndex != 0)
                {
                    zz = " (";

                    if (Abr_cbPreisEbene.SelectedIndex != 0)
                    {
                        if (Abr_cbPreisEbene.SelectedIndex == 1)
                            zz += "articles.Preis1 = bondaten.Betrag";
                        if (Abr_cbPreisEbene.SelectedIndex == 2)
                            zz += "articles.Preis2 = bondaten.Betrag";
                        if (Abr_cbPreisEbene.SelectedIndex == 3)
                            zz += "articles.Preis3 = bondaten.Betrag";
                        if (Abr_cbPreisEbene.SelectedIndex == 4)
                            zz += "articles.Preis4 = bondaten.Betrag";
                    }
                    zz += ")";
                }

                if (strFilter != "")
                {
                    // Old type and price clauses are removed wherever they sit, mid-string after "
                    // and " or at the start with an optional trailing " and ", before the new ones
                    // are appended with " and"; kk and zz begin with a space, so the join reads "
                    // and (...)".
                    strFilter = Regex.Replace(strFilter, @" and \( *\(bondaten.*?\) *\)", "");
                    strFilter = Regex.Replace(strFilter, @" and \(articles\.Preis\d = bondaten\.Betrag\)", "");
                    strFilter = Regex.Replace(strFilter, @"^ ?\( *\(bondaten.*?\) *\)( and )?", "");
                    strFilter = Regex.Replace(strFilter, @"^ ?\(articles\.Preis\d = bondaten\.Betrag\)( and )?", "");
                    if (kk != "")
                        strFilter += (strFilter != "" ? " and" : "") + kk;
                    if (zz != "")
                        strFilter += (strFilter != "" ? " and" : "") + zz;
                }
                else
                {
                    // Starting from an empty filter, zz alone gives a string with a leading space,
                    // which the start-anchored regexes above also accept on the next call.
                    if (kk != "")
                        strFilter = kk;
                    if (zz != "")
                        strFilter += (kk != "" ? " and" : "") + zz;
                }
            }
            catch (Exception ex)
            {
                form.logger.LogMessage("setFilterTyp", ex);
            }
        }

        // reset filter
        private void resetFilter()
        {
            // Reloads the unfiltered bon list and refills all four combos before the variables are
            // reset and each combo is set to its "Alle" entry; there is no try block, so an
            // exception propagates to the caller.
            getBonTage("", false);
            getKelanten();
            getSparten();
            getTypBar();
            getPLUs();
            resetFilterVariabeln();
            resetBarFilter();
            resetKelFilter();
            resetSpaFilter();
            resetPLUFilter();
            // Clears the input boxes so the displayed inputs match the reset variables.
            Abr_edTextFilter.Text = "";
            Abr_edDatumVon.Text = "";
            Abr_edDatumBis.Text = "";
            Abr_edZeitVon.Text = "";
            Abr_edZeitBis.Text = "";
            Abr_edVerkaufStelle.Text = "";
            Abr_rbTypStorno.Checked = true;
            Abr_rbTypVerkauf.Checked = true;
            Abr_rbTypTraining.Checked = true;
            Abr_rbTypHaus.Checked = true;

            // Date and time filters return to the inactive two-quote value.
            filterDatumVon = "\'\'";
            filterDatumBis = "\'\'";
            filterZeitVon = "\'\'";
            filterZeitBis = "\'\'";
        }

        // reset Filter Filter-Variable
        private void resetFilterVariabeln()
        {
            // Resets only variables, not controls: filterTag 2, PLU 0 where initFilter uses -1,
            // the payment struct to "alle", both sort directions ascending and the text filter to
            // its inactive value.
            filterSparte = 0;
            filterTag = 2;
            filterKel = 0;
            filterPLU = 0;
            filterTypHaus = "True";
            filterTypTraining = "True";
            filterTypBar = new sTypBar();
            filterTypBar.sBar = "alle";
            filterTypBar.sTyp = "alle";
            filterPLUNr = 0;
            filterSortSpa = 1;
            typUpDwn = 1;
            spaUpDwn = 1;
            // Emptying strFilter drops every accumulated clause at once, so the next setFilter
            // call starts a new condition.
            strFilter = "";
            strFilterTyp = "";
            strFilterIn = "";
            filterText = "\'\'";
            filterVKStelle = 0;

        }

        // ComboBox Kellner reset
        private void resetKelFilter()
        {
            // Index 0 is the "Alle" entry from getKelanten; on an empty combo this assignment
            // throws.
            Abr_cbKelFilter.SelectedIndex = 0;
        }

        // ComboBox Sparten reset
        private void resetSpaFilter()
        {
            // Index 0 is the "Alle" entry added by getSparten.
            Abr_cbSparteFilter.SelectedIndex = 0;
        }

        // ComboBox PLU's reset
        private void resetPLUFilter()
        {
            // Index 0 is the "Alle" entry added by getPLUs.
            Abr_cbPLUFilter.SelectedIndex = 0;
        }

        // ComboBox Typ/Bar reset
        private void resetBarFilter()
        {
            // Index 0 is "Typ: Alle" from getTypBar.
            Abr_cbTypBar.SelectedIndex = 0;
        }

        #endregion


        #region Sortieren
        // sort bons
        private void sortByBons(int _i)
        {
            try
            {
                // Case 1 re-sorts the text bon list built from alBonNr, alBonCount and alBonSumme;
                // cases 2 to 5 reorder each bon's articles by department index and then by price,
                // quantity, name or quantity-weighted price before sortSpa rebuilds the list; any
                // other value does nothing.
                switch (_i)
                {
                    case 1:
                        {
                            string[] strBonArray = new string[alBonNr.Count];
                            string[] sV = new string[2];
                            int j = 0;
                            for (int i = 0; i < alBonNr.Count; i++)
                            {
                                // Each alBonNr entry needs at least two ';'-separated parts; fewer
                                // throws, which is logged.
                                sV = alBonNr[i].ToString().Split(';');
                                // Every line starts with 23 spaces and the first part padded to 10
                                // characters, so Array.Sort orders mainly by that field; the
                                // second part, count, sum and a "-<filterSparte>" suffix follow,
                                // e.g. part "12", count 3, sum 450 and department 0 end in
                                // ";3;450-0".
                                strBonArray[j++] = "                       " + sV[0].PadRight(10) + sV[1] + ";" + alBonCount[i].ToString() + ";" + alBonSumme[i].ToString() + "-" + filterSparte;
                            }
                            Array.Sort(strBonArray);

                            string tagDatum = "";
                            // tagDatum is the date text later put into each line: the first 10
                            // characters of today's or yesterday's date string for currentTag -1
                            // or 1, otherwise the selected day entry's text.
                            if (m_dba.currentTag != 0)
                            {
                                if (m_dba.currentTag == -1)
                                {
                                    tagDatum = m_dba.zeitgetToday(0).ToString().Substring(0, 10);
                                }
                                else if (m_dba.currentTag == 1)
                                {
                                    tagDatum = m_dba.zeitgetYesterday(0).ToString().Substring(0, 10);
                                }
                                else
                                {

                                    tagDatum = comboTage.SelectedItem.ToString();
                                    // A day entry shorter than 10 characters is rebuilt into a
                                    // full date.
                                    if (tagDatum.Length < 10)
                                    {
                                        int daysInMonth = DateTime.DaysInMonth((int)m_dba.zeitgetToday(0).Date.Year, (int)m_dba.zeitgetToday(0).Date.Month);
                                        string _sMonat = "";
                                        // When the last two characters equal the number of days in
                                        // the current month, the first two are read as a 1-based
                                        // index into the month list: in a 30-day month a text
                                        // starting "03" and ending "30" takes the third entry's
                                        // Datum.
                                        if (m_dba.dtMit != null && m_dba.dtDone != null && tagDatum.Length > 1 && tagDatum.Length < 9 && (tagDatum.Substring(tagDatum.Length - 2)) == daysInMonth.ToString())
                                        {
                                            ArrayList aM = m_dba.getMonatAbrIndex(strFilter);

                                            if (aM.Count >= Convert.ToInt32(tagDatum.Substring(0, 2)) && Convert.ToInt32(tagDatum.Substring(0, 2)) >= 1)
                                                _sMonat = ((MONATSUMSATZ)aM[Convert.ToInt32(tagDatum.Substring(0, 2)) - 1]).Datum;
                                        }
                                        // A bare two-character day is prefixed with the first 8
                                        // characters of today's date string; longer texts keep the
                                        // part before '-'.
                                        if (tagDatum.Length == 2)
                                            tagDatum = m_dba.zeitgetToday(0).ToString().Substring(0, 8) + tagDatum;
                                        else
                                        {
                                            string[] sTage = tagDatum.Split('-');
                                            tagDatum = sTage[0];
                                        }


                                        // With a month found it is put in front of the day;
                                        // otherwise the text is reordered by fixed positions,
                                        // turning DD.MM.YYYY into YYYY.MM.DD, and a text under six
                                        // characters throws.
                                        if (_sMonat != "")
                                        {
                                            tagDatum = _sMonat + "." + tagDatum;
                                        }
                                        else
                                        {
                                            tagDatum = tagDatum.Substring(6) + "." + tagDatum.Substring(3, 2) + "." + tagDatum.Substring(0, 2);
                                        }

                                    }
                                }
                            }
                            Abr_lstAnzeige.Items.Clear();
                            Abr_lstAnzeige.Invalidate();
                            // Lines whose suffix matches the department filter are shown, or all
                            // when it is 0; the suffix is stripped before display.
                            for (j = 0; j < alBonNr.Count; j++)
                                if (strBonArray[j].EndsWith("-" + filterSparte) || filterSparte == 0)
                                {
                                    strBonArray[j] = strBonArray[j].Substring(0, strBonArray[j].Length - ("-" + filterSparte).Length);

                                    // For a chosen day other than 0 or 24, the fields after
                                    // character 40 are rewritten: a first field under 16
                                    // characters gets tagDatum in place of its first 10
                                    // characters, the second is padded to two characters, and the
                                    // third and fourth get three trailing spaces; fewer than four
                                    // fields throws.
                                    if (m_dba.currentTag != 0 && m_dba.currentTag != 24)
                                    {
                                        string[] str = strBonArray[j].Substring(40).Split(';');
                                        str[0] = str[0].Length < 16 ? tagDatum + str[0].Substring(10) : str[0];
                                        str[1] = str[1].PadLeft(2);
                                        str[2] = str[2] + "   ";
                                        str[3] = str[3] + "   ";
                                        strBonArray[j] = strBonArray[j].Substring(0, 40) + string.Join(";", str);
                                    }
                                    Abr_lstAnzeige.Items.Add(strBonArray[j]);
                                }

                            break;
                        }
                    case 2:
                        {
                            // ArrayList.Clone is shallow, so the CBonItem objects are shared and
                            // their reassigned article lists change in alBons too; the copy keeps
                            // the outer list alive because sortSpa clears alBons before reading
                            // it.
                            ArrayList strBon = (ArrayList)alBons.Clone();
                            for (int j = 0; j < strBon.Count; j++)
                            {
                                // Department index always sorts ascending; spaUpDwn only sets the
                                // direction of the second key, here iTyp + iPreis / 1000, with the
                                // article name as tie-breaker.
                                if (spaUpDwn == 1)
                                    ((BonData.CBonItem)strBon[j]).aBonArticles = ((BonData.CBonItem)strBon[j]).aBonArticles.OrderBy(c => c.iSpaIndex).ThenBy(c => ((c.iTyp) + c.iPreis / 1000)).ThenBy(s => s.strArticlesBezeichnung).ToList();
                                else
                                    ((BonData.CBonItem)strBon[j]).aBonArticles = ((BonData.CBonItem)strBon[j]).aBonArticles.OrderBy(c => c.iSpaIndex).ThenByDescending(c => ((c.iTyp) + c.iPreis / 1000)).ThenBy(s => s.strArticlesBezeichnung).ToList();
                            }
                            sortSpa(strBon);
                            break;
                        }
                    case 3:
                        {
                            ArrayList strBon = (ArrayList)alBons.Clone();
                            for (int j = 0; j < strBon.Count; j++)
                            {
                                // Second key here is the quantity.
                                if (spaUpDwn == 1)
                                    ((BonData.CBonItem)strBon[j]).aBonArticles = ((BonData.CBonItem)strBon[j]).aBonArticles.OrderBy(c => c.iSpaIndex).ThenBy(c => c.iMenge).ThenBy(s => s.strArticlesBezeichnung).ToList();
                                else
                                    ((BonData.CBonItem)strBon[j]).aBonArticles = ((BonData.CBonItem)strBon[j]).aBonArticles.OrderBy(c => c.iSpaIndex).ThenByDescending(c => c.iMenge).ThenBy(s => s.strArticlesBezeichnung).ToList();
                            }
                            sortSpa(strBon);
                            break;
                        }
                    case 4:
                        {
                            ArrayList strBon = (ArrayList)alBons.Clone();
                            for (int j = 0; j < strBon.Count; j++)
                            {
                                // Here the name itself is the second key, so spaUpDwn reverses the
                                // name order.
                                if (spaUpDwn == 1)
                                    ((BonData.CBonItem)strBon[j]).aBonArticles = ((BonData.CBonItem)strBon[j]).aBonArticles.OrderBy(c => c.iSpaIndex).ThenBy(s => s.strArticlesBezeichnung).ToList();
                                else
                                    ((BonData.CBonItem)strBon[j]).aBonArticles = ((BonData.CBonItem)strBon[j]).aBonArticles.OrderBy(c => c.iSpaIndex).ThenByDescending(s => s.strArticlesBezeichnung).ToList();
                            }
                            sortSpa(strBon);
                            break;
                        }
                    case 5:
                        {
                            ArrayList strBon = (ArrayList)alBons.Clone();
                            for (int j = 0; j < strBon.Count; j++)
                            {
                                // Second key here is quantity times (iTyp + iPreis / 1000).
                                if (spaUpDwn == 1)
                                    ((BonData.CBonItem)strBon[j]).aBonArticles = ((BonData.CBonItem)strBon[j]).aBonArticles.OrderBy(c => c.iSpaIndex).ThenBy(c => c.iMenge * (c.iTyp + c.iPreis / 1000)).ThenBy(s => s.strArticlesBezeichnung).ToList();
                                else
                                    ((BonData.CBonItem)strBon[j]).aBonArticles = ((BonData.CBonItem)strBon[j]).aBonArticles.OrderBy(c => c.iSpaIndex).ThenByDescending(c => c.iMenge * (c.iTyp + c.iPreis / 1000)).ThenBy(s => s.strArticlesBezeichnung).ToList();
                            }
                            sortSpa(strBon);
                            break;
                        }
                    default:

                        break;
                }
            }
            catch (Exception ex)
            {
                form.logger.LogMessage("sortByBons", ex);
            }
        }

        // sort lager
        private void sortLagerByBons(int _i)
        {
            try
            {
                // Case 1 lists department entries as sorted text; cases 2 and 3 rebuild the stock
                // view from a clone of alBons by name or by PLU, each followed by sortSpa; other
                // values do nothing.
                switch (_i)
                {
                    case 1:
                        {
                            string[] strBonArray = new string[alSpartenNr.Count];

                            int j = 0;
                            for (int i = 0; i < alSpartenNr.Count; i++)
                            {
                                // Only matching entries are copied to the front of the array.
                                if ((filterSparte == 0) || (((BonData.TagItem)alSpartenNr[i]).iSpaIndex == filterSparte))
                                    strBonArray[j++] = ((BonData.TagItem)alSpartenNr[i]).strText;
                            }
                            int anzahl = j;
                            // Sorting only the first anzahl slots keeps unused null slots out of
                            // the comparison: 5 entries with 2 matches sort just those 2.
                            Array.Sort(strBonArray, 0, anzahl);
                            Abr_lstAnzeige.Items.Clear();
                            Abr_lstAnzeige.Invalidate();
                            for (j = 0; j < anzahl; j++)
                                Abr_lstAnzeige.Items.Add(strBonArray[j]);


                            break;
                        }
                    case 2:
                        {
                            // Both called methods clear alBons before reading, so they work on
                            // this clone.
                            ArrayList strBon = (ArrayList)alBons.Clone();
                            getLagerNrListe(strBon);
                            sortSpa(strBon);

                            break;
                        }
                    case 3:
                        {
                            ArrayList strBon = (ArrayList)alBons.Clone();
                            getLagerPLUListe(strBon);
                            sortSpa(strBon);
                            break;
                        }

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                form.logger.LogMessage("sortLagerByBons", ex);
            }
        }

        //showBonList
        private void showBonList(String sTage, String sTagEx)
        {
            try
            {
                // Any filter away from its default, including a non-zero filterPLUNr left by the
                // stock views or a price level other than index 0, first fetches the filtered bon
                // numbers into filterBonNr.
                if ((filterSparte > 0) || (filterKel > 0) || (filterPLUNr > 0) || (filterTypBar.sTyp != "alle") || (filterTypBar.sBar != "alle")
                    || ((Abr_cbPreisEbene.SelectedIndex != 0)) || (filterTypHaus == "False") || (filterTypTraining == "False")
                    || (filterText != "\'\'") || (filterVKStelle > 0) || (filterZeitBis != "\'\'") || (filterZeitVon != "\'\'") || (filterDatumBis != "\'\'") || (filterDatumVon != "\'\'"))
                    filterBonNr = m_dba.getAbrechBonNrFilter(sTage, sTagEx);

                // The panel is hidden during the rebuild and shown again at the end, even when no
                // rows were found.
                Abr_panelListboxBons.Visible = false;
                // The displayed list itself is fetched without filter and without extra condition.
                BonData.TagItemLst ListBons = m_dba.getAbrechBonNr(sTage, sTagEx, false, "");

                int i;
                // Listbox (Bons) an filern Einträgen anpassen
                Abr_lstAnzeige.Visible = false;
                Abr_lstAnzeige.Items.Clear();
                Abr_labelSortPreisDet.Visible = false;
                Abr_labelSortPreisEbeneDet.Visible = false;
                // Padding goes to a full RowCount page; with no rows the list and sort labels stay
                // hidden.
                m_dba.RowCountShort = m_dba.RowCount;
                if (ListBons.Count > 0)
                {
                    foreach (BonData.TagItem ti in ListBons)
                        Abr_lstAnzeige.Items.Add(ti);
                    if (ListBons.Count <= m_dba.RowCount)
                        for (i = ListBons.Count; i < m_dba.RowCountShort; i++)
                            Abr_lstAnzeige.Items.Add(new BonData.TagItem());
                    Abr_lstAnzeige.Visible = true;
                    Abr_labelSortPreisDet.Visible = true;
                    Abr_labelSortPreisEbeneDet.Visible = true;
                }

                Abr_panelListboxBons.Visible = true;
            }
            catch (Exception ex)
            {
                form.logger.LogMessage("showBonList", ex);
            }
        }

        // bon sortiert nach Sparte
        private void sortSpa(ArrayList strBon)
        {
            try
            {
                // Clears alBons first, so the caller must pass a separate list such as a clone.
                alBons.Clear();
                ArrayList arr = new ArrayList();
                BonData.TagItem ti;

                // Zeilen count
                for (int j = 0; j < strBon.Count; j++)
                {
                    // A bon is taken when no department filter is set or its first article's
                    // department matches; an empty article list throws at index 0, which is logged
                    // with alBons left partly filled.
                    if ((filterSparte == 0) || (((BonData.CBonItem)strBon[j]).aBonArticles[0].iSpaIndex == filterSparte))
                    {
                        arr = new ArrayList(((BonData.CBonItem)strBon[j]).aBonArticles);

                        for (int i = 0; i < arr.Count; i++)
                        {
                            // Within a taken bon, each article line is filtered by department
                            // again.
                            if ((filterSparte == 0) || (((BonData.CBonItem)arr[i]).iSpaIndex == filterSparte))
                            {
                                ti = new BonData.TagItem();
                                // The operator name is looked up for every article line, though
                                // only a bon's first line shows it.
                                BonData.TagItemLst ListBons = m_dba.getBedienerName(((BonData.CBonItem)strBon[j]).Bediener);
                                // A bon's first line carries bon number and date (spaces widened
                                // to three), then quantity, iTyp/price level, price padded to 6,
                                // computed price padded to 9 joined by '.' to the department, VAT
                                // with '%', article name, and "(operator)name" or the word
                                // "Bediener" when no name is found; later lines start with a fixed
                                // indent plus "Bediener" and leave out bon number, date and
                                // operator.
                                ti.strText = (i == 0) ? ((BonData.CBonItem)strBon[j]).BonNr.ToString() + ';' + ((BonData.CBonItem)strBon[j]).Datum.ToString().Replace(" ", "   ") + ';' + ((BonData.CBonItem)arr[i]).iMenge.ToString() + ';' + ((BonData.CBonItem)arr[i]).iTyp + '/' + ((BonData.CBonItem)arr[i]).iPreisEbeneBon.ToString() + ';' + ((BonData.CBonItem)arr[i]).iPreis.ToString().PadLeft(6) + ';' + ((BonData.CBonItem)arr[i]).iBerechneterPreis.ToString().PadLeft(9) + '.' + ((BonData.CBonItem)arr[i]).iSpa + ';' + ((BonData.CBonItem)arr[i]).dMWST.ToString() + '%' + ';' + ((BonData.CBonItem)arr[i]).strArticlesBezeichnung + ';' + (ListBons.Count > 0 ? "(" + ((BonData.CBonItem)strBon[j]).Bediener + ")" + ListBons[0].strText : "Bediener") : "                            Bediener       " + ((BonData.CBonItem)arr[i]).iMenge.ToString() + ';' + ((BonData.CBonItem)arr[i]).iTyp + '/' + ((BonData.CBonItem)arr[i]).iPreisEbeneBon.ToString() + ';' + ((BonData.CBonItem)arr[i]).iPreis.ToString().PadLeft(6) + ';' + ((BonData.CBonItem)arr[i]).iBerechneterPreis.ToString().PadLeft(9) + '.' + ((BonData.CBonItem)arr[i]).iSpa + ';' + ((BonData.CBonItem)arr[i]).dMWST.ToString() + '%' + ';' + ((BonData.CBonItem)arr[i]).strArticlesBezeichnung;

                                alBons.Add(ti);
                            }
                        }
                    }
                }

                // Update Zeilen count
                int count = 0;
                for (int j = 0; j < strBon.Count; j++)
                {
                    count += arr.Count;
                }

                // Below RowCount the list is padded with empty TagItems, e.g. a count of 10 with a
                // RowCount of 30 adds 20; otherwise alBons is shown as it is.
                if (count < m_dba.RowCount)
                {

                    for (int i = count; i < m_dba.RowCount; i++)
                    {
                        ti = new BonData.TagItem();
                        ti.strText = "";
                        alBons.Add(ti);
                    }
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    Abr_lstAnzeige.Items.AddRange(alBons.ToArray());
                }
                else
                {
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    if (alBons != null && alBons.Count > 0)
                    {
                        Abr_lstAnzeige.Items.AddRange(alBons.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                form.logger.LogMessage("sortSpa", ex);
            }
        }

        // bons nach Sparte sortiert bei Lager mit PLU
        private void getLagerPLUListe(ArrayList strBon)
        {
            try
            {
                // Builds one block per stock group: fixed label rows, one row per article, then
                // counts taken from the group's bons and an inventory difference.
                alBons.Clear();
                ArrayList arr = new ArrayList();
                BonData.TagItem ti;
                int iAnzBar = 0;
                int iAnzTage = 0;
                ArrayList aMon = new ArrayList();
                m_dba.getMonatsIndex(ref aMon);

                // Zeilen count
                for (int j = 0; j < strBon.Count; j++)
                {
                    if ((filterSparte == 0) || (((BonData.CBonItem)strBon[j]).aBonArticles[0].iSpaIndex == filterSparte))
                    {
                        arr = new ArrayList(((BonData.CBonItem)strBon[j]).aBonArticles);

                        // The first article's text is split on ';': field 0 is a label, field 1
                        // the second column, field 2 a number compared with "8888" and parsed, and
                        // field 3 a count; fewer fields throw.
                        string[] sHeader = arr[0].ToString().Split(';');
                        ti = new BonData.TagItem();
                        // A group labelled "KorrLT." gets short symbol rows (+, -, =) instead of
                        // the numbered label rows, and no sales rows.
                        if (sHeader[0] != "KorrLT.")
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "0 Tag Anfang";
                        else
                            ti.strText = "  " + sHeader[0].PadRight(12);
                        alBons.Add(ti);
                        ti = new BonData.TagItem();
                        if (sHeader[0] != "KorrLT.")
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "1 + Zugang";
                        else
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "+";
                        alBons.Add(ti);
                        ti = new BonData.TagItem();
                        if (sHeader[0] != "KorrLT.")
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "2 - Abgang";
                        else
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "-";
                        alBons.Add(ti);
                        ti = new BonData.TagItem();
                        if (sHeader[0] != "KorrLT.")
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "3 Inventur";
                        else
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "=";
                        // When field 2 is "8888" the inventory row is not added; its TagItem is
                        // reused and overwritten by the end-stock text, so the block is one row
                        // shorter.
                        if (sHeader[2] != "8888")
                        {
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                        }
                        if (sHeader[0] != "KorrLT.")
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "4 = EndBestand";
                        else
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "=";

                        alBons.Add(ti);
                        // Groups other than "KorrLT." get a blank row and three sales label rows.
                        if (sHeader[0] != "KorrLT.")
                        {
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + " ";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "Verkauf";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "- Verk.";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "=  ";
                            alBons.Add(ti);
                        }
                        for (int i = 0; i < arr.Count; i++)
                        {
                            if ((filterSparte == 0) || (((BonData.CBonItem)arr[i]).iSpaIndex == filterSparte))
                            {
                                ti = new BonData.TagItem();
                                // Index 0 is the header item itself and yields an empty row; other
                                // rows show date (first 10 characters), bon number, quantity,
                                // operator, department.price level, price and name.
                                ti.strText = i == 0 ? "" : ((BonData.CBonItem)arr[i]).Datum.ToString().Substring(0, 10) + '/' + ((BonData.CBonItem)arr[i]).BonNr.ToString() + ";" + ((BonData.CBonItem)arr[i]).iMenge.ToString() + ';' + ((BonData.CBonItem)arr[i]).Bediener + ';' + ((BonData.CBonItem)arr[i]).iSpa + '.' + ((BonData.CBonItem)arr[i]).iPreisEbeneBon.ToString() + ';' + ((BonData.CBonItem)arr[i]).iPreis.ToString() + ';' + ((BonData.CBonItem)arr[i]).strArticlesBezeichnung;
                                alBons.Add(ti);
                            }
                        }

                        if (sHeader[0] != "KorrLT.")
                        {
                            // getBons loads the group's bons from its bon number list.
                            ArrayList arrBon = m_dba.getBons(((BonData.CBonItem)strBon[j]).strBonNrList);
                            // iAnzBar starts at 0 for each group, so counts don't carry over
                            // between groups.
                            iAnzBar = 0;
                            for (int i = 0; i < arrBon.Count; i++)
                            {
                                BONHEADERDATA bon = (BONHEADERDATA)arrBon[i];
                                // A bon counts toward iAnzBar when ArtOK finds Bar or Storno in
                                // its Art and none of Schlüssel, Train, Diff, EC or Sepa; the rest
                                // go to iAnzTage, e.g. 10 bons with 6 matches give 6 and 4.
                                if ((ArtOK(bon.Art, "Bar") || ArtOK(bon.Art, "Storno")) && !(ArtOK(bon.Art, "Schlüssel") || ArtOK(bon.Art, "Train") || ArtOK(bon.Art, "Diff") || ArtOK(bon.Art, "EC") || ArtOK(bon.Art, "Sepa")))
                                    iAnzBar += 1;
                            }
                            iAnzTage = arrBon.Count - iAnzBar;

                            string sAnfang = "+", sVerkauf = "Verkauf", sAbgang = "- Verk.", sEnd = "=  ";
                            // The first four summary rows from getLagerAbrech supply the labels
                            // through their lOrder values; a non-empty result with fewer than four
                            // rows throws.
                            BonData.TagItemLst ListBons = m_dba.getLagerAbrech(sHeader[1], true, m_dba.currentTagEx != 0, false, "");
                            if (ListBons != null && ListBons.Count > 0)
                            {
                                sAnfang = ListBons[0].lOrder.ToString();
                                sVerkauf = ListBons[1].lOrder.ToString();
                                sAbgang = ListBons[2].lOrder.ToString();
                                sEnd = ListBons[3].lOrder.ToString();
                            }

                            ti = new BonData.TagItem();
                            // Rows follow: iAnzBar, iAnzTage, their difference iAnzBar - iAnzTage,
                            // and the end value sAnfang + iAnzTage - iAnzBar - field 3, e.g. 50 +
                            // 4 - 6 - 3 = 45.
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + " Brutto      " + Convert.ToInt32(iAnzBar).ToString().PadLeft(6) + " ";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + sVerkauf + Convert.ToInt32(iAnzTage).ToString().PadLeft(8) + " ";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + sAbgang + Convert.ToInt32(iAnzBar - iAnzTage).ToString().PadLeft(8) + " ";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            // With no summary rows sAnfang stays "+", which Convert.ToInt32
                            // rejects; the exception is logged and the list is not redrawn.
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + sEnd + Convert.ToInt32(Convert.ToInt32(sAnfang) + iAnzTage - iAnzBar - Convert.ToInt32(sHeader[3])).ToString().PadLeft(8) + " ";
                            alBons.Add(ti);
                        }
                        else
                        {
                            ti = new BonData.TagItem();
                            // "KorrLT." groups show field 2 right-aligned after "=" instead.
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "=" + "                " + sHeader[2].PadLeft(8) + " ";
                            alBons.Add(ti);
                        }
                        ti = new BonData.TagItem();
                        // A difference row follows only when field 2 lies in 0..1439, so "8888"
                        // groups get none; field 2 also overwrites filterPLUNr, which later
                        // affects showBonList and setSumme.
                        if (Convert.ToInt32(sHeader[2]) >= 0 && Convert.ToInt32(sHeader[2]) < (24 * 60))
                        {
                            filterPLUNr = Convert.ToInt16(sHeader[2]);
                            // The compared count comes from getDatenKassenBonAnz, or from
                            // getTagesAbrech when isTagesAbrechnung holds, and is subtracted from
                            // field 3: 12 minus 9 gives 3.
                            int anz = !m_dba.isTagesAbrechnung(filterPLUNr) ? m_dba.getDatenKassenBonAnz(filterPLUNr, -1) : m_dba.getTagesAbrech(Convert.ToString(filterPLUNr));
                            if (sHeader[0] != "KorrLT.")
                                ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "Inv.Diff." + "               " + (Convert.ToInt32(sHeader[3]) - anz).ToString().PadLeft(8) + " ";
                            else
                                ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[1].PadRight(12) + "=" + "                " + (Convert.ToInt32(sHeader[3]) - anz).ToString().PadLeft(8) + " ";
                            alBons.Add(ti);
                        }

                    }
                }

                // Update Zeilen count
                int count = 0;
                for (int j = 0; j < strBon.Count; j++)
                {
                    count += arr.Count;
                }

                // Same padding to RowCount as in sortSpa.
                if (count < m_dba.RowCount)
                {

                    for (int i = count; i < m_dba.RowCount; i++)
                    {
                        ti = new BonData.TagItem();
                        ti.strText = "";
                        alBons.Add(ti);
                    }
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    Abr_lstAnzeige.Items.AddRange(alBons.ToArray());
                }
                else
                {
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    if (alBons != null && alBons.Count > 0)
                    {
                        Abr_lstAnzeige.Items.AddRange(alBons.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getLagerPLUListe", ex);
            }
        }

        // bons nach Sparte sortiert bei Lager mit Name
        private void getLagerNrListe(ArrayList strBon)
        {
            try
            {
                // Same block layout as getLagerPLUListe, but the header fields are shifted by one:
                // field 2 is the second column, field 3 the number compared with "8888" and
                // parsed, field 4 the count; article rows also carry the PLU number.
                alBons.Clear();

                ArrayList arr = new ArrayList();
                BonData.TagItem ti;

                int iAnzBar = 0;
                int iAnzTage = 0;
                ArrayList aMon = new ArrayList();
                m_dba.getMonatsIndex(ref aMon);

                // Zeilen count
                for (int j = 0; j < strBon.Count; j++)
                {
                    if ((filterSparte == 0) || (((BonData.CBonItem)strBon[j]).aBonArticles[0].iSpaIndex == filterSparte))
                    {
                        arr = new ArrayList(((BonData.CBonItem)strBon[j]).aBonArticles);

                        string[] sHeader = arr[0].ToString().Split(';');
                        ti = new BonData.TagItem();
                        if (sHeader[0] != "KorrLT.")
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "0 Tag Anfang";
                        else
                            ti.strText = "  " + sHeader[0].PadRight(12);
                        alBons.Add(ti);
                        ti = new BonData.TagItem();
                        if (sHeader[0] != "KorrLT.")
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "1 + Zugang";
                        else
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "+";
                        alBons.Add(ti);
                        ti = new BonData.TagItem();
                        if (sHeader[0] != "KorrLT.")
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "2 - Abgang";
                        else
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "-";
                        alBons.Add(ti);
                        ti = new BonData.TagItem();
                        if (sHeader[0] != "KorrLT.")
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "3 Inventur";
                        else
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "=";
                        if (sHeader[3] != "8888")
                        {
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                        }
                        if (sHeader[0] != "KorrLT.")
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "4 = EndBestand";
                        else
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "=";

                        alBons.Add(ti);
                        if (sHeader[0] != "KorrLT.")
                        {
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + " ";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "Verkauf";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "- Verk.";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "=  ";
                            alBons.Add(ti);
                        }
                        for (int i = 0; i < arr.Count; i++)
                        {
                            if ((filterSparte == 0) || (((BonData.CBonItem)arr[i]).iSpaIndex == filterSparte))
                            {
                                ti = new BonData.TagItem();
                                ti.strText = i == 0 ? "" : ((BonData.CBonItem)arr[i]).Datum.ToString().Substring(0, 10) + '/' + ((BonData.CBonItem)arr[i]).BonNr.ToString() + ";" + ((BonData.CBonItem)arr[i]).iMenge.ToString() + ';' + ((BonData.CBonItem)arr[i]).Bediener + ';' + ((BonData.CBonItem)arr[i]).iSpa + '.' + ((BonData.CBonItem)arr[i]).iPreisEbeneBon.ToString() + ';' + ((BonData.CBonItem)arr[i]).iPreis.ToString() + ";" + ((BonData.CBonItem)arr[i]).iPLUNr.ToString() + ';' + ((BonData.CBonItem)arr[i]).strArticlesBezeichnung;
                                alBons.Add(ti);
                            }
                        }

                        if (sHeader[0] != "KorrLT.")
                        {
                            ArrayList arrBon = m_dba.getBons(((BonData.CBonItem)strBon[j]).strBonNrList);
                            // Same Bar/Storno counting rule as in getLagerPLUListe.
                            for (int i = 0; i < arrBon.Count; i++)
                            {
                                BONHEADERDATA bon = (BONHEADERDATA)arrBon[i];
                                if ((ArtOK(bon.Art, "Bar") || ArtOK(bon.Art, "Storno")) && !(ArtOK(bon.Art, "Schlüssel") || ArtOK(bon.Art, "Train") || ArtOK(bon.Art, "Diff") || ArtOK(bon.Art, "EC") || ArtOK(bon.Art, "Sepa")))
                                    iAnzBar += 1;
                            }
                            iAnzTage = arrBon.Count - iAnzBar;

                            // aDatenKassenBon default --> Artikel des Lagers
                            ArrayList aDatenKassenBon;
                            // Labels come from the first DATENKASSENBONS record fetched for field
                            // 3: Preis1 to Preis4 become sAnfang, sVerkauf, sAbgang and sEnd, the
                            // last padded to 20 characters.
                            aDatenKassenBon = m_dba.getDatenKassenBon(0, false, Convert.ToInt32(sHeader[3]));

                            string sAnfang = "+", sVerkauf = "Verkauf", sAbgang = "- Verk.", sEnd = "=  ", sInvDif = "Inv.Diff.";
                            if (aDatenKassenBon != null && aDatenKassenBon.Count > 0)
                            {
                                sAnfang = ((DATENKASSENBONS)aDatenKassenBon[0]).Preis1.ToString();
                                sVerkauf = ((DATENKASSENBONS)aDatenKassenBon[0]).Preis2.ToString();
                                sAbgang = ((DATENKASSENBONS)aDatenKassenBon[0]).Preis3.ToString();
                                sEnd = ((DATENKASSENBONS)aDatenKassenBon[0]).Preis4.ToString().PadRight(20);
                                sInvDif = ((DATENKASSENBONS)aDatenKassenBon[0]).PLUNr.ToString();
                            }

                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + " Brutto      " + Convert.ToInt32(iAnzBar).ToString().PadLeft(6) + " ";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + sVerkauf + Convert.ToInt32(iAnzTage).ToString().PadLeft(8) + " ";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + sAbgang + Convert.ToInt32(iAnzBar - iAnzTage).ToString().PadLeft(8) + " ";
                            alBons.Add(ti);
                            ti = new BonData.TagItem();
                            // End value is sAnfang + iAnzTage - iAnzBar - field 4; with no record
                            // sAnfang stays "+" and the conversion throws, which is logged.
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + sEnd + Convert.ToInt32(Convert.ToInt32(sAnfang) + iAnzTage - iAnzBar - Convert.ToInt32(sHeader[4])).ToString().PadLeft(8) + " ";
                            alBons.Add(ti);
                        }
                        else
                        {
                            ti = new BonData.TagItem();
                            ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "=" + "                " + sHeader[3].PadLeft(8) + " ";
                            alBons.Add(ti);
                        }
                        ti = new BonData.TagItem();
                        // Difference row as in getLagerPLUListe, with field 3 as the number and
                        // field 4 as the counted amount.
                        if (Convert.ToInt32(sHeader[3]) >= 0 && Convert.ToInt32(sHeader[3]) < (24 * 60))
                        {
                            filterPLUNr = Convert.ToInt16(sHeader[3]);
                            int anz = !m_dba.isTagesAbrechnung(filterPLUNr) ? m_dba.getDatenKassenBonAnz(filterPLUNr, -1) : m_dba.getTagesAbrech(Convert.ToString(filterPLUNr));
                            if (sHeader[0] != "KorrLT.")
                                ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "Inv.Diff." + "               " + (Convert.ToInt32(sHeader[4]) - anz).ToString().PadLeft(8) + " ";
                            else
                                ti.strText = "  " + sHeader[0].PadRight(12) + sHeader[2].PadRight(12) + "=" + "                " + (Convert.ToInt32(sHeader[4]) - anz).ToString().PadLeft(8) + " ";
                            alBons.Add(ti);

                        }


                    }
                }

                // Update Zeilen count
                int count = 0;
                for (int j = 0; j < strBon.Count; j++)
                {
                    count += arr.Count;
                }

                // Same padding to RowCount as in sortSpa.
                if (count < m_dba.RowCount)
                {

                    for (int i = count; i < m_dba.RowCount; i++)
                    {
                        ti = new BonData.TagItem();
                        ti.strText = "";
                        alBons.Add(ti);
                    }
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    Abr_lstAnzeige.Items.AddRange(alBons.ToArray());
                }
                else
                {
                    Abr_lstAnzeige.Items.Clear();
                    Abr_lstAnzeige.Invalidate();
                    if (alBons != null && alBons.Count > 0)
                    {
                        Abr_lstAnzeige.Items.AddRange(alBons.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                form.logger.LogMessage("getLagerNrListe", ex);
            }
        }

        #endregion

        #region  Clear Liste / Summen

        // clear gesamt liste
        private void clear()
        {
            // Overwrites the first RowCount rows with empty strings; the list must already hold at
            // least RowCount items or the index throws, and there is no try block.
            for (int i = 0; i < m_dba.RowCount; i++)
            {
                Abr_lstAnzeige.Items[i] = "";
            }

        }

        // Anzeige - clear antwörter
        private void clearAll()
        {
            // Empties the day list and the main list.
            Abr_lstTage.Items.Clear();

            Abr_lstAnzeige.Items.Clear();
        }

        // ListBox Summen Setzen
        private void setSumme(List<int> summeAlt)
        {
            // Totals listed rows by index: 0..1439 are department rows, 1440..2999 price rows, the
            // rest payment rows; results go to three labels.
            int summeRow = 0;
            int summeHaus = 0;
            int summeTrain = 0;
            string kind;
            bool add;

            foreach (int i in summeAlt)
            {
                if (i >= 0 && i < 24 * 60)
                    kind = "Spa";
                else if (i >= 24 * 60 && i < 50 * 60)
                    kind = "Preis";
                else
                    kind = "Zahlart";

                // Department and price rows count toward the total only when filterPLUNr is 0;
                // payment rows are left out when ArtOK finds Haus, Train or Storno in their text.
                if (kind == "Spa" || kind == "Preis")
                    add = (filterPLUNr == 0);
                else
                {
                    if (ArtOK(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText, "Haus"))
                        add = false;
                    else if (ArtOK(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText, "Train"))
                        add = false;
                    else if (ArtOK(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText, "Storno"))
                        add = false;
                    else
                        add = true;
                }

                switch (kind)
                {
                    case "Spa":
                        if (filterSparte == 0 && i < 24 * 60)
                        {
                            // Department rows are parsed at fixed positions: characters 15 to 24
                            // give the amount and 5 to 9 the quantity, multiplied as short, e.g.
                            // 10 times 3 is 30; in the default unchecked context a product above
                            // 32767 wraps, 200 times 200 giving -25536.
                            short isum = (short)Int16.Parse(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText.Substring(15, 10));
                            isum *= (short)Int16.Parse((((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText.Substring(5, 5)).Trim());
                            if (add)
                                summeRow += isum;

                            // House and training amounts are summed whatever add says, so they
                            // reach their own labels even when left out of the total.
                            if (ArtOK(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText, "Haus"))
                                summeHaus += isum;

                            if (ArtOK(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText, "Train"))
                                summeTrain += isum;
                        }
                        break;
                    case "Preis":
                        if (filterSparte == 0 && filterPLUNr == 0 && i < 24 * 60)
                        {
                            int isum = 0;

                            if (!m_dba.preisCbSuchen(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText, i, ref isum, Abr_cbPreisEbene.SelectedIndex))
                                m_dba.preisSuchen(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText, i, ref isum, Abr_cbPreisEbene.SelectedIndex);

                            if (add)
                                summeRow += isum;

                            if (ArtOK(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText, "Haus"))
                                summeHaus += isum;

                            if (ArtOK(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText, "Train"))
                                summeTrain += isum;

                        }
                        break;
                    default: // Summe Zeitraum ungefiltert
                        switch (i)
                        {
                            case 24 * 60: // Summe Zeitraum ungefiltert
                                summeRow = (((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText.Length > 13 ? Int32.Parse(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText.Substring(12, 12).Trim()) : 0);
                                summeTrain = (((BonData.TagItem)Abr_lstAnzeige.Items[i + 1]).strText.Length > 9 ? Int32.Parse(((BonData.TagItem)Abr_lstAnzeige.Items[i + 1]).strText.Substring(8, 12).Trim()) : 0);
                                summeHaus = (((BonData.TagItem)Abr_lstAnzeige.Items[i + 2]).strText.Length > 8 ? Int32.Parse(((BonData.TagItem)Abr_lstAnzeige.Items[i + 2]).strText.Substring(7, 12).Trim()) : 0);
                                summeRow = summeRow + summeTrain + summeHaus;
                                break;
                            case 24 * 60 + 3: // Summe Zeitraum gefiltert
                                summeRow = (((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText.Length > 13 ? Int32.Parse(((BonData.TagItem)Abr_lstAnzeige.Items[i]).strText.Substring(12, 12).Trim()) : 0);
                                break;
                            default:
                                break;
                        }
                        break;
                }

            }

            // Labels change only once accessCboxEvent is true; the total label shows summeRow
            // minus house and training, e.g. 500, 40 and 10 give 450, "(40)" and "(10)", and a
            // zero house or training sum shows "nur in Summen".
            if (accessCboxEvent)
            {
                Abr_lbListSummeBetrag.Text = (summeRow - summeHaus - summeTrain).ToString();
                Abr_lbListHausBetrag.Text = summeHaus == 0 ? "nur in Summen" : "(" + summeHaus.ToString() + ")";
                Abr_lbListTrainingBetrag.Text = summeTrain == 0 ? "nur in Summen" : "(" + summeTrain.ToString() + ")";
            }
        }

        #endregion


        #region Drucken
        // Anzeige - Print
        private void ListBonPrint(bool _bAll, int _iStart, int _iEnd)
        {
            // The print-related buttons are disabled while the receipt is built and printed and
            // re-enabled at the end, also when no printer is set.
            Abr_butPrint.Enabled = false;
            Abr_butEinzelBons.Enabled = false;
            Abr_butShowBon.Enabled = false;
            Abr_butXML.Enabled = false;
            Abr_butLager.Enabled = false;
            Abr_butDetail.Enabled = false;

            if (m_printerReceipt != null)
            {
                CReceipt receipt = new CReceipt();

                // Only eDruckerSprache.ICL printers get the receipt font setup.
                if (m_iPrinterType == (int)eDruckerSprache.ICL)
                    setFontReceipt(ref receipt);

                BonData.TagItem Zeile;

                {
                    // The selection is copied into an array before printing.
                    object[] Bons = new object[Abr_lstAnzeige.SelectedItems.Count];
                    Abr_lstAnzeige.SelectedItems.CopyTo(Bons, 0);
                    // Drucken
                    if (_bAll)
                    {
                        // _bAll prints every selected row, TagItem text or plain string, between
                        // one heading and footer.
                        receipt.Add(CReceipt.Center(600) + LanguageTexts.PRT73, null, pStyle.strBoldOn, null);

                        for (int i = 0; i < Abr_lstAnzeige.SelectedItems.Count; i++)
                        {

                            receipt.Add(CReceipt.Center(600) + (Bons[i] is BonData.TagItem ? ((BonData.TagItem)Bons[i]).strText : Bons[i].ToString()), null, pStyle.strNorm, form.LanguageONOFF);

                        }
                        receipt.Add(LanguageTexts.PRT11, null, pStyle.strBoldOn, null);
                        receipt.Add(LanguageTexts.PRT72, null, pStyle.strAllOff, null);
                        receipt.End();
                    }
                    else
                    {
                        // A negative end prints only the row at _iStart; that row must be a
                        // BonData.TagItem, since the cast throws for plain strings.
                        if (_iEnd < 0)
                        {
                            receipt.Add(CReceipt.Center(600) + LanguageTexts.PRT73, null, pStyle.strBoldOn, null);

                            Zeile = (BonData.TagItem)Abr_lstAnzeige.Items[_iStart];
                            receipt.Add(CReceipt.Center(600) + Zeile.strText, null, pStyle.strNorm, null);

                            receipt.Add("", null, pStyle.strBoldOn);
                            receipt.Add(LanguageTexts.PRT72, null, pStyle.strAllOff);
                            receipt.End();
                        }
                        else
                        {
                            int _count = 0;
                            // Ranges whose last row carries neither einzelbons marker are printed
                            // line by line, ending the receipt after every 17 lines and repeating
                            // the heading: 40 lines end after 17 and 34, leaving 6 for the final
                            // part.
                            if (!Abr_lstAnzeige.Items[_iEnd].ToString().Contains("Alle einzelbons:") && !Abr_lstAnzeige.Items[_iEnd].ToString().Contains("Einzelbons im Zeitraum:"))
                            {
                                receipt.Add(CReceipt.Center(600) + LanguageTexts.PRT73, null, pStyle.strBoldOn, null);
                                for (int i = _iStart; i <= _iEnd; i++)
                                {
                                    Zeile = (BonData.TagItem)Abr_lstAnzeige.Items[i];
                                    receipt.Add(CReceipt.Center(600) + Zeile.strText, null, pStyle.strNorm, form.LanguageONOFF);
                                    _count++;
                                    if (_count == 17)
                                    {
                                        receipt.End();
                                        _count = 0;
                                        receipt.Add(CReceipt.Center(600) + LanguageTexts.PRT73, null, pStyle.strBoldOn, null);
                                    }
                                }
                            }
                            else
                            {
                                // For einzelbons ranges the first row is split on ';', needing at
                                // least two fields, and its fields fill a header block that is
                                // repeated after every 17 lines; the width 12 * 50 equals the 600
                                // used elsewhere.
                                int iZeilenCount = 12;
                                receipt.Add(CReceipt.Center(600) + LanguageTexts.PRT73, null, pStyle.strBoldOn, null);
                                string[] aZeilen = Abr_lstAnzeige.Items[_iStart].ToString().Split(';');
                                receipt.Add(CReceipt.Center(600) + aZeilen[0], null, pStyle.strBoldOn, form.LanguageONOFF);                           //cAllEinzelBonsText
                                receipt.Add(CReceipt.Center(600) + LanguageTexts.PRT88, null, pStyle.strBoldOn, form.LanguageONOFF);                    // cTageVon
                                receipt.Add(CReceipt.Center(600) + aZeilen[0], null, pStyle.strBoldOn, form.LanguageONOFF);
                                receipt.Add(CReceipt.Center(600) + LanguageTexts.PRT89, null, pStyle.strBoldOn, form.LanguageONOFF);                    // cTageBis
                                receipt.Add(CReceipt.Center(600) + aZeilen[1], null, pStyle.strBoldOn, form.LanguageONOFF);
                                receipt.AddHline();

                                for (int i = 0; i <= (_iEnd - _iStart); i++)
                                {
                                    Zeile = (BonData.TagItem)Abr_lstAnzeige.Items[_iStart + i];
                                    receipt.Add(CReceipt.Center(iZeilenCount * 50) + Zeile.strText, null, pStyle.strNorm, form.LanguageONOFF);
                                    _count++;
                                    if (_count == 17)
                                    {
                                        receipt.End();
                                        _count = 0;
                                        receipt.Add(CReceipt.Center(iZeilenCount * 50) + LanguageTexts.PRT73, null, pStyle.strBoldOn, null);
                                        receipt.Add(CReceipt.Center(iZeilenCount * 50) + aZeilen[0], null, pStyle.strBoldOn, form.LanguageONOFF);       //cAllEinzelBonsText
                                        receipt.Add(CReceipt.Center(iZeilenCount * 50) + LanguageTexts.PRT88, null, pStyle.strBoldOn, form.LanguageONOFF);             // cTageVon
                                        receipt.Add(CReceipt.Center(iZeilenCount * 50) + aZeilen[0], null, pStyle.strBoldOn, form.LanguageONOFF);
                                        receipt.Add(CReceipt.Center(iZeilenCount * 50) + LanguageTexts.PRT89, null, pStyle.strBoldOn, form.LanguageONOFF);             // cTageBis
                                        receipt.Add(CReceipt.Center(iZeilenCount * 50) + aZeilen[1], null, pStyle.strBoldOn, form.LanguageONOFF);
                                        receipt.AddHline();
                                    }
                                }
                            }

                            // Footer and end for both range kinds.
                            receipt.Add(LanguageTexts.PRT11, null, pStyle.strBoldOn, null);
                            receipt.Add(LanguageTexts.PRT72, null, pStyle.strAllOff, null);
                            receipt.End();
                        }
                    }
                }
                m_printerReceipt.SetReceipt(receipt);
                // A failed print shows the KassaPrintError pop-up; the receipt is detached from
                // the printer either way.
                if (!m_printerReceipt.Print())
                    form.ShowPopUp("KassaPrintError");

                m_printerReceipt.SetReceipt(null);
            }
            Abr_butPrint.Enabled = true;
            Abr_butEinzelBons.Enabled = true;
            Abr_butShowBon.Enabled = true;
            Abr_butXML.Enabled = true;
            Abr_butLager.Enabled = true;
            Abr_butDetail.Enabled = true;
        }

        #endregion

        #endregion
        #endregion
    }
}
