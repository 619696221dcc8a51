/*
 * A WinForms user control that evaluates stored receipt data for chosen months or days and shows
 * the result as owner-drawn lists of receipts, details, stock, operators and categories. When the
 * control becomes visible it reloads the category, operator and PLU combo boxes from the master
 * data, copies the filter flags into the controls and opens the single-receipt view. When the user
 * changes the period, FilterFromDialog first reads every control into abrFilter, and
 * FilterTagMonat then turns the day or month choice into dates and month file names. bEdit is true
 * while the code itself sets control values, so those changes are not taken as user input. The
 * drawing helpers each paint one column of a list row at a given x position and return the width
 * they used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Linq;  //LINQ for enums




namespace Kassa
{
    public partial class panelAbr : UserControl
    {
        /// <summary>
        /// Filter state shared by the whole control: FilterFromDialog writes all of it from the
        /// controls, and FilterToDialog copies only the receipt-type flags and the price level
        /// back.
        /// </summary>
        AbrFilter abrFilter = new AbrFilter();
        /// <summary>
        /// Full paths of the month files to evaluate, filled from the period dialog or rebuilt per
        /// day in FilterTagMonat; it is created the first time the control becomes visible.
        /// </summary>
        List<string> abrFileNames;

        /// <summary>
        /// Receipts of the single-receipt view; they are cleared whenever a new period is chosen.
        /// </summary>
        List<Bon> abrBon_EinzelBons;

        List<Bon> abrBon_TagBons;

        List<DetailItem> abrDetail;
        List<LagerItem> abrLager;
        List<BedienerItem> BedList;

        List<Bon> abrSparte;

        AbrTyp abrTyp;
        bool bMonat;

        float[] abrPos;
        /// <summary>
        /// Cached list font height; -1 means it has not been measured yet, and MeasureItem stores
        /// it on the first measured row.
        /// </summary>
        int lstFontHeight = -1;

        public Image pinRot, pinGrau;
        /// <summary>
        /// True on the register itself: only then is the Fertig button shown and a void from the
        /// receipt dialog allowed.
        /// </summary>
        bool bIsKassa;
        /// <summary>
        /// Set to true while the code fills or resets controls, per the comment in FilterTagMonat.
        /// </summary>
        bool bEdit;
        bool bAscending = true;
        Sort lastSort;

        ExportDEP_Thread exp;
        ExportFlags flags;

        Point MouseFilt;
        /// <summary>
        /// When false, the filter panel is hidden each time the control becomes visible; when true
        /// it stays as it was.
        /// </summary>
        bool bPinned;

        private IContainer components;
        private Panel Abr_panelListboxBons;
        private Label Abr_labelSortAnzBon;
        private Label Abr_labelSortBetragBon;
        private Label Abr_labelSortBelegNr;
        private Label Abr_labelSortDatumBon;
        private Panel Abr_panelListboxLager;
        private Panel Abr_panelListboxDetail;
        private Label Abr_labelSortPreisEbeneDet;
        private Label Abr_labelSortPreisDet;
        private RadioButton Abr_radioSortSummeDet;
        private RadioButton Abr_radioSortMengeDet;
        private RadioButton Abr_radioSortNameDet;
        private RadioButton Abr_radioSortPLUDet;
        private Label Abr_lbTage;
        private ListBox Abr_lstTage;
        private Button Abr_butShowBon;
        private Label Abr_lbListHeader;
        private Button Abr_butEinzelBons;
        private Button Abr_butPrint;
        private Button Abr_butDetail;
        private Button Abr_butSparte;
        private ComboBox Abr_cbSparteFilter;
        private Label Abr_lbFilter;
        private Button Abr_butFertig;
        private ListBox Abr_lstAnzeige;
        private Button Abr_butZeitraum;
        private Label Abr_lbListSumme;
        private Panel Abr_panelListboxSparte;
        private Label Abr_labelSortSpaBetrag;
        private Label Abr_labelSortSpaTyp;
        private Label Abr_labelSortSparte;
        private Label Abr_labelSortSpaMWST;
        private Label Abr_LabelSortSpaName;
        private Label Abr_labelSortSpa;
        private Label Abr_lbTypPreise;
        private Label Abr_lbTypTyp;
        private ComboBox Abr_cbTypBar;
        private Button Abr_butMonAbschluss;
        private Button Abr_butTagAbschluss;
        private Label Abr_lbListSummeBetrag;
        private Label Abr_lbListHausBetrag;
        private Label Abr_lbListHaus;
        private Label Abr_lbListTrainingBetrag;
        private Label Abr_lbListTraining;
        private Label Abr_lbKelFilter;
        private ComboBox Abr_cbKelFilter;
        private Button Abr_butKelListe;
        private Panel Abr_panMinHeight;
        private Label Abr_labelSortBediener;
        private Panel Abr_panelTagWahl;
        private RadioButton Abr_rbTagWahlTag;
        private RadioButton Abr_rbTagWahlAlle;
        private RadioButton Abr_labelSort_rbAbreMon;
        private RadioButton Abr_labelSort_rbAbreTag;
        private RadioButton Abr_labelSort_rbAlleBons;
        private Panel Abr_panelListBoxBediener;
        private Label Abr_labelSortBedBetrag;
        private Label Abr_labelSortBedName;
        private Label Abr_labelSortBedNr;
        private Button Abr_butExport;
        private Label Abr_labelSort_BereichNr;
        private Label Abr_labelSort_Bereich;
        private Label Abr_lbLstAuswahlBetrag;
        private Label Abr_lbLstAuswahl;
        private Panel Abr_panFooter;
        private ComboBox Abr_cbPreisEbene;
        private Panel panelFilter;
        private Label Abr_lbPLUFilter;
        private ComboBox Abr_cbPLUFilter;
        private TextBox Abr_edPLUFilter;
        private Button Abr_butFilter;
        private Label Abr_lbAbr;
        private TextBox Abr_edVerkaufStelle;
        private Label Abr_lbVerkaufStelle;
        private Button Filt_butFix;
        private Button Filt_butFilter;
        private CheckBox Abr_rbTypHaus;
        private CheckBox Abr_rbTypTraining;
        private CheckBox Abr_rbTypStorno;
        private CheckBox Abr_rbTypVerkauf;
        private Label label1;
        private Label ExportLbProgress;
        private Button Abr_butResetPLU;
        private Button Abr_butResetSparte;
        private Button Abr_butResetBediener;
        private Button Filt_butKeinFilter;
        private Button Abr_butLager;
        private RadioButton Abr_rbLagName;
        private RadioButton Abr_rbLagPlu;
        private Label Abr_lagEndstand;
        private Label Abr_lagAbgang;
        private Label Abr_lagZugang;
        private Label Abr_lagAnfang;
        private Button Abr_butXML;
        private TextBox Abr_edTextFilter;
        private Label Abr_lbTextFilter;
        private TextBox Abr_edDatumBis;
        private TextBox Abr_edDatumVon;
        private Label Abr_lbDatumFilter;
        private TextBox Abr_edZeitBis;
        private TextBox Abr_edZeitVon;
        private Label Abr_lbZeitFilter;
        private Button butKeyboard;
        private Label Abr_lagInventur;

        /// <summary>
        /// Raised after a receipt was voided in dlgEinzelBon, once the main form has switched back.
        /// </summary>
        public event EventHandler<StornoEventArgs> StornoBelegHandler;

        /// <summary>
        /// _bIsKassa sets register mode. The payment-type combo, the price-level index and the
        /// radio buttons are set to their defaults while bEdit is true.
        /// </summary>
        public panelAbr(bool _bIsKassa)
        {
            InitializeComponent();

            bIsKassa = _bIsKassa;
            Abr_butFertig.Visible = bIsKassa;

            if (!Globals.IsPlus())
            {
                Abr_lbKelFilter.Visible = false;
                Abr_cbKelFilter.Visible = false;
            }

            bEdit = true;

            // Index 0 stands for all payment types. FilterFromDialog casts SelectedIndex - 1 back
            // to ZahlArt, so this list, with "none" left out, has to stay in the enum's value
            // order.
            Abr_cbTypBar.Items.Add("<alle>");
            string[] names = Enum.GetNames(typeof(ZahlArt));
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] != "none")
                {
                    Abr_cbTypBar.Items.Add(names[i]);
                }
            }
            Abr_cbTypBar.SelectedIndex = 0;

            Abr_cbPreisEbene.SelectedIndex = 0;
            Abr_rbTagWahlAlle.Checked = true;

            Abr_labelSort_rbAlleBons.Checked = true;
            Abr_labelSort_rbAbreTag.Checked = false;
            Abr_labelSort_rbAbreMon.Checked = false;
            // Places the drop-down filter panel 5 pixels below the filter button, aligned with its
            // left edge.
            panelFilter.Top = Abr_butFilter.Bottom + 5;
            panelFilter.Left = Abr_butFilter.Left;

            bEdit = false;
        }

        private void panelAbr_Load(object sender, EventArgs e)
        {
            // Shortens each list so that it ends 10 pixels above the footer. Example: footer top
            // 500, list top 100 and list bottom 520 give a height of 390.
            if (Abr_lstTage.Bottom > Abr_panFooter.Top - 10) Abr_lstTage.Height = Abr_panFooter.Top - 10 - Abr_lstTage.Top;
            if (Abr_lstAnzeige.Bottom > Abr_panFooter.Top - 10) Abr_lstAnzeige.Height = Abr_panFooter.Top - 10 - Abr_lstAnzeige.Top;

            // The stock button is shown only when stock keeping is not set to kein.
            Abr_butLager.Visible = Globals.IsLager() != LagerArt.kein;
        }

        /// <summary>
        /// This also runs when the control is hidden, which returns at once; on every show the
        /// combos are rebuilt from the current master data.
        /// </summary>
        private void panelAbrechnung_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
                return;

            if (!bPinned)
                panelFilter.Visible = false;

            bEdit = true;

            Abr_cbSparteFilter.Items.Clear();
            Abr_cbSparteFilter.Items.Add("<alle>");
            // Only entries that exist and are enabled are listed. "{0,3} {1}" pads the number to
            // three places before the name, so value 7 with name Bar gives "  7 Bar";
            // FilterFromDialog trims this and reads the number before the first space.
            foreach (IStamm stammEntry in Globals.StammDaten.getProgListElement("Sparte").Daten)
            {
                if (stammEntry.Exist && stammEntry.Enable)
                    Abr_cbSparteFilter.Items.Add(String.Format("{0,3} {1}", stammEntry.Value, ((StammSparte)stammEntry).Display));
            }
            Abr_cbSparteFilter.SelectedIndex = 0;

            Abr_cbKelFilter.Items.Clear();
            Abr_cbKelFilter.Items.Add("<alle>");
            foreach (IStamm stammEntry in Globals.StammDaten.getProgListElement("Bediener").Daten)
            {
                if (stammEntry.Exist && stammEntry.Enable)
                    Abr_cbKelFilter.Items.Add(String.Format("{0,3} {1}", stammEntry.Value, ((StammBediener)stammEntry).Display));
            }
            Abr_cbKelFilter.SelectedIndex = 0;

            Abr_cbPLUFilter.Items.Clear();
            Abr_cbPLUFilter.Items.Add("<alle>");
            foreach (IStamm stammEntry in Globals.StammDaten.getProgListElement("PLU").Daten)
            {
                if (stammEntry.Exist && stammEntry.Enable)
                    Abr_cbPLUFilter.Items.Add(String.Format("{0,5} {1}", stammEntry.Value, ((StammPLU)stammEntry).Display));
            }
            Abr_cbPLUFilter.SelectedIndex = 0;

            Abr_lstAnzeige.Items.Clear();

            FilterToDialog();


            // Created only once, so file names chosen earlier are kept when the control is shown
            // again.
            if (abrFileNames == null)
                abrFileNames = new List<string>();

            // The day list and receipts are loaded only when a month file exists for the
            // configured day end; otherwise the lists stay empty.
            if (Globals.BonDaten.CheckIfMonatExists(Globals.StammDaten.TagEnde, Globals.StammDaten.TagEnde24h))
            {
                Abr_ReFillTage(Globals.BonDaten.getFileName());
                Abr_FillList_EinzelBons(false);
            }

            bEdit = false;

            // Zum Schutz vor falschem ListenProperty - Ersteinsprung auf erste Seite
            SwitchTo(switchTo.EinzelBon, AbrTyp.none);
        }

        /// <summary>
        /// The price-level combo index is one higher than nPreisEbene because index 0 means all
        /// levels, so -1 maps to index 0.
        /// </summary>
        void FilterToDialog()
        {
            Abr_rbTypVerkauf.Checked = abrFilter.bBar;
            Abr_rbTypHaus.Checked = abrFilter.bHaus;
            Abr_rbTypStorno.Checked = abrFilter.bStorno;
            Abr_rbTypTraining.Checked = abrFilter.bTraining;
            Abr_cbPreisEbene.SelectedIndex = abrFilter.nPreisEbene + 1;
        }

        /// <summary>
        /// Tries the day.month.year forms first and then the year-month-day forms, and the first
        /// exact match wins; one-digit days or months match the d or M forms. With empty text or no
        /// match, it returns false and date stays at DateTime(0), which the filter treats as unset.
        /// </summary>
        bool FilterParseDate(string strDate, out DateTime date)
        {


            date = new DateTime(0);
            if (string.IsNullOrEmpty(strDate) == true)
                return false;

            DateTime ret = date;


            string[] DateFormats = {"dd.MM.yyyy","d.MM.yyyy",
                                    "dd.M.yyyy","d.M.yyyy",
                                    "yyyy-MM-dd", "yyyy-MM-d",
                                    "yyyy-M-dd", "yyyy-M-d"};
            bool res = false;

            // A null format provider means the current culture; the separators in the formats are
            // literal characters, so only dots and hyphens are accepted.
            foreach (string format in DateFormats)
            {
                if (DateTime.TryParseExact(strDate, format, null, System.Globalization.DateTimeStyles.None, out ret))
                {
                    res = true;
                    break;
                }
            }
            if (res)
            {
                date = ret;
            }

            return res;
        }

        /// <summary>
        /// Reads every filter control into abrFilter. Numbers taken from combo items follow the
        /// "number name" text built in panelAbrechnung_VisibleChanged, and 0 or -1 means no filter
        /// for that field.
        /// </summary>
        void FilterFromDialog()
        {
            // Takes a copy of the current file names, so abrFileNames must be set before this
            // call.
            abrFilter.strMonate = abrFileNames.ToArray();
            abrFilter.bTaeglich = false;

            // TryParse writes 0 when it fails, so the value is set back to -1 afterwards; empty or
            // non-numeric text means no sales point filter.
            abrFilter.nVK = -1;
            if (!int.TryParse(Abr_edVerkaufStelle.Text.Trim(), out abrFilter.nVK))
                abrFilter.nVK = -1;
            abrFilter.Sparte = -1;
            abrFilter.strSparte = "";
            // Index 0 is "<alle>". For a chosen category the shown number is parsed and then
            // lowered by one before it is stored, so a shown 7 gives Sparte 6.
            if (Abr_cbSparteFilter.SelectedIndex > 0)
            {
                string strSparteDisplay = Abr_cbSparteFilter.SelectedItem.ToString().Trim();
                int spacePos = strSparteDisplay.IndexOf(' ');
                if (spacePos > 0)
                {
                    if (int.TryParse(strSparteDisplay.Substring(0, spacePos), out abrFilter.Sparte))
                        abrFilter.Sparte--;
                    abrFilter.strSparte = strSparteDisplay.Substring(spacePos);
                }
            }

            // Here the operator number is stored as shown, without the decrement used for the
            // category, and 0 means all operators.
            abrFilter.nBediener = 0;
            abrFilter.strBediener = "";
            if (Abr_cbKelFilter.SelectedIndex > 0)
            {
                string strBedienerDisplay = Abr_cbKelFilter.SelectedItem.ToString().Trim();
                int spacePos = strBedienerDisplay.IndexOf(' ');
                if (spacePos > 0)
                {
                    int.TryParse(strBedienerDisplay.Substring(0, spacePos), out abrFilter.nBediener);
                    abrFilter.strBediener = strBedienerDisplay.Substring(spacePos + 1); // +1 da Ziffer-Name-Trenner
                }
            }

            abrFilter.nPLU = 0;
            abrFilter.strPLU = "";
            if (Abr_cbPLUFilter.SelectedIndex > 0)
            {
                string strPLUDisplay = Abr_cbPLUFilter.SelectedItem.ToString().Trim();
                int spacePos = strPLUDisplay.IndexOf(' ');
                if (spacePos > 0)
                {
                    int.TryParse(strPLUDisplay.Substring(0, spacePos), out abrFilter.nPLU);
                    abrFilter.strPLU = strPLUDisplay.Substring(spacePos + 1); // +1 da Ziffer-Name-Trenner
                }
            }

            abrFilter.bBar = Abr_rbTypVerkauf.Checked;
            abrFilter.bHaus = Abr_rbTypHaus.Checked;
            abrFilter.bStorno = Abr_rbTypStorno.Checked;
            abrFilter.bTraining = Abr_rbTypTraining.Checked;

            // ZahlArt.none means every payment type.
            abrFilter.zahlArt = ZahlArt.none;
            if (Abr_cbTypBar.SelectedIndex > 0)
            {
                abrFilter.zahlArt = (ZahlArt)(Abr_cbTypBar.SelectedIndex - 1);
            }

            // A price-level filter applies only when a specific level is chosen; index 0 gives
            // nPreisEbene -1.
            abrFilter.bFiltPreis = Abr_cbPreisEbene.SelectedIndex > 0;
            abrFilter.nPreisEbene = Abr_cbPreisEbene.SelectedIndex - 1;

            abrFilter.strWildcard = Abr_edTextFilter.Text.Trim();


            // The parsed number is read as hours times 100 plus minutes and placed on today's
            // date. Example: 1430 gives 14:30, and 2575 gives hour 25 % 24 = 1 and minute 75 % 60
            // = 15, so 01:15.
            int iTimeFrom = 0;
            DateTime today = DateTime.Now;
            if (helper.tryZiff2Komm(Abr_edZeitVon.Text, out iTimeFrom, 2))
            {
                abrFilter.ZeitVon = new DateTime(today.Year, today.Month, today.Day, iTimeFrom / 100 % 24, iTimeFrom % 100 % 60, 0);
            }
            else
                abrFilter.ZeitVon = new DateTime(0);

            int iTimeTo = 0;
            if (helper.tryZiff2Komm(Abr_edZeitBis.Text, out iTimeTo, 2))
            {
                abrFilter.ZeitBis = new DateTime(today.Year, today.Month, today.Day, iTimeTo / 100 % 24, iTimeTo % 100 % 60, 0);
            }
            else
                abrFilter.ZeitBis = new DateTime(0);

            // Equal start and end times are treated as no time filter, and so are two empty
            // fields.
            if (abrFilter.ZeitVon == abrFilter.ZeitBis && abrFilter.ZeitVon != new DateTime(0))
            {
                // equal, do not filter
                abrFilter.ZeitVon = new DateTime(0);
                abrFilter.ZeitBis = new DateTime(0);
            }

            // Both dates have to parse, or else both are cleared and no date range applies.
            bool resFrom;
            bool resTo = FilterParseDate(Abr_edDatumVon.Text, out abrFilter.TagVon);
            resFrom = FilterParseDate(Abr_edDatumBis.Text, out abrFilter.TagBis);

            if (!resFrom || !resTo)
            {
                abrFilter.TagVon = new DateTime(0);
                abrFilter.TagBis = new DateTime(0);
            }

            // An end date before the start date is raised to the start date, which leaves a single
            // day.
            if (abrFilter.TagBis < abrFilter.TagVon)
                abrFilter.TagBis = abrFilter.TagVon;
        }

        /// <summary>
        /// Resets the day selection and then sets day or month mode. abrFilter.TagVon and TagBis
        /// must already come from FilterFromDialog.
        /// </summary>
        void FilterTagMonat()
        {
            abrFilter.DateClr();

            if (Abr_rbTagWahlAlle.Checked == false)
            {
                abrFilter.abrMode = TagMonatAbre.ABR.Tag;
                // In day mode a typed date range takes precedence over days selected in the list.
                // Each day is added to the filter, and the file list is rebuilt with one entry per
                // distinct month.
                if (abrFilter.TagVon != new DateTime(0) && abrFilter.TagBis != new DateTime(0))
                {
                    abrFileNames.Clear();
                    for (DateTime dt = abrFilter.TagVon; dt <= abrFilter.TagBis; dt = dt.AddDays(1))
                    {
                        abrFilter.DateSet(dt.Year, dt.Month, dt.Day);
                        // The name is year_month_ plus the configured ending, so a range that
                        // crosses a month boundary yields two file names.
                        string strFileName = Path.Combine(Globals.BonDaten.FilePfadLFD, String.Format("{0:yyyy_MM_}{1}", dt, Globals.BonDaten.FileNameEnd));
                        if (!abrFileNames.Exists(x => x == strFileName))
                        {
                            // Datei muss nicht vorhanden sein
                            abrFileNames.Add(strFileName);
                        }
                    }
                    abrFilter.strMonate = abrFileNames.ToArray();
                }
                else if (Abr_lstTage.SelectedIndex >= 0)
                {
                    // Without a date range, each day selected in the list is added to the filter.
                    for (int i = 0; i < Abr_lstTage.SelectedItems.Count; i++)
                    {
                        Bon bonTag = (Bon)Abr_lstTage.SelectedItems[i];
                        abrFilter.DateSet(bonTag.Year, bonTag.Month, bonTag.Day);
                    }
                }
            }
            else
            {
                bEdit = true;           // Controlls nicht nochmal setzen
                abrFilter.abrMode = TagMonatAbre.ABR.Monat;
                Abr_rbTagWahlAlle.Checked = true;
                bEdit = false;
            }
            // Showing a single receipt only makes sense in the receipt list view.
            Abr_butShowBon.Enabled = abrTyp == AbrTyp.BONLIST;
        }

        /// <summary>
        /// Shows the month dialog and then reloads the days for the chosen files.
        /// </summary>
        private void Abr_butZeitraum_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste Zeitraum");

            // Dialog anzeigen. Es können mehrere zusammenhängende Monate (ein Quartal) gewählt werden
            dlgMonatWahl dlg = new dlgMonatWahl();
            dlg.strSearchDir = Globals.LfdPath;
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;

            // The order matters here: the file names are replaced first, because FilterFromDialog
            // copies them into abrFilter.strMonate, and FilterTagMonat may then rebuild them from
            // a date range.
            Abr_lstAnzeige.Items.Clear();
            abrFileNames.Clear();
            abrFileNames.AddRange(dlg.NameWahl);

            FilterFromDialog();
            FilterTagMonat();

            if (abrBon_EinzelBons != null)
                abrBon_EinzelBons.Clear();

            // The day selection is removed before the list is refilled, so the selection handler
            // starts with no day chosen.
            Abr_lstTage.SelectedIndex = -1;
            Abr_ReFillTage(null);
            Abr_lstTage_Select();
        }

        /// <summary>
        /// Returns to the previous screen when the control is hosted directly in a MainForm, and
        /// does nothing otherwise.
        /// </summary>
        private void Abr_butFertig_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("", "", "Abr. Taste Fertig", "");
            (Parent as MainForm)?.switchBack();
        }

        /// <summary>
        /// Shows the chosen receipt of the receipt list in dlgEinzelBon. A void there goes back to
        /// the sales screen, which gets the receipt through StornoBelegHandler.
        /// </summary>
        private void Abr_butShowBon_Click(object sender, EventArgs e)
        {
            Bon sel = Abr_lstAnzeige.SelectedItem as Bon;
            // Only the receipt list holds real receipts; filter header rows have ZeileArt Filter
            // and stand for no receipt.
            if (abrTyp != AbrTyp.BONLIST || sel == null || sel.ZeileArt == Bon.Zeile.Filter)
                return;
            Globals.AktivLog.Write("", "", "Abr. Taste Bon Zeigen", sel.strBelegNum);
            // If no stored receipt matches the selected row, nothing is shown.
            List<Bon> bonList = Globals.BonDaten.getEinzelnenBon(sel);
            if (bonList.Count == 0)
                return;
            dlgEinzelBon dlg = new dlgEinzelBon(Globals.bonDruck, Globals.BonDaten);
            dlg.bonListe = new BonListe(bonList);
            // A void is offered only in register mode and only when sel.bonArtAbr is false.
            dlg.bStornoErlaubt = bIsKassa && !sel.bonArtAbr;
            // The main form switches back first, so the sales screen is active when
            // StornoBelegHandler passes on the voided receipt.
            dlg.StornoBelegHandler += (s, arg) =>
            {
                (Parent as MainForm)?.switchBack();
                StornoBelegHandler?.Invoke(this, arg);
            };
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Double-click and the Enter key both open the selected receipt.
        /// </summary>
        private void Abr_lstAnzeige_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Abr_butShowBon_Click(sender, e);
        }

        private void Abr_lstAnzeige_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
                Abr_butShowBon_Click(sender, e);
        }

        /// <summary>
        /// Aligns a header label to a column: by its left edge when bLinks is true, otherwise by
        /// its right edge.
        /// </summary>
        void SetLabelPosition(Control ctrl, float szPos, bool bLinks = false)
        {
            if (bLinks)
            {
                ctrl.Location = new Point((int)szPos, ctrl.Location.Y);
                return;
            }
            // Example: szPos 200 with a label 50 pixels wide puts the label at x = 150.
            ctrl.Location = new Point((int)szPos - ctrl.Width, ctrl.Location.Y);
        }

        /// <summary>
        /// Each row height depends on its item type, so rows with several text lines get more room.
        /// </summary>
        private void Abr_lstAnzeige_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            ListBox lb = sender as ListBox;

            // The height is cached from the first list measured, so later rows reuse it.
            if (lstFontHeight <= 0)
                lstFontHeight = lb.Font.Height;

            object objItem = lb.Items[e.Index];
            Type typ = objItem.GetType();

            if (typ == typeof(Bon))
            {
                Bon bon = (Bon)objItem;
                // Sum rows and training rows get 14 extra pixels to stand apart from the others.
                if (bon.IsSumme || bon.Sparte == (int)Stamm.SPA.TRAINING)
                {
                    e.ItemHeight = lstFontHeight + 14;
                    return;
                }
            }
            // The name is split at "/@" with empty parts dropped, giving one line per part.
            // Example: two parts and a font height of 15 give 15 * 2 + 4 = 34.
            if (typ == typeof(DetailItem))
            {
                string[] max = ((DetailItem)objItem).Name.Split(new string[] { "/@" }, StringSplitOptions.RemoveEmptyEntries);
                e.ItemHeight = lstFontHeight * max.Length + 4;
                return;
            }
            if (typ == typeof(LagerItem))
            {
                string[] max = ((LagerItem)objItem).Name.Split(new string[] { "/@" }, StringSplitOptions.RemoveEmptyEntries);
                e.ItemHeight = lstFontHeight * max.Length + 4;
                return;
            }

            e.ItemHeight = lstFontHeight + 4;
        }

        /// <summary>
        /// Picks the row colour in a fixed order, where the first matching rule wins: filter rows
        /// red, stock rows green, void and house together purple, void red, house blue, no RKSV
        /// brown, and the default text colour otherwise.
        /// </summary>
        Brush BonFarbe(Bon bon)
        {
            if (bon.ZeileArt == Bon.Zeile.Filter)
            {
                return new SolidBrush(Color.Red);
            }

            if (bon.ZeileArt == Bon.Zeile.LagEin || bon.ZeileArt == Bon.Zeile.LagUeb || bon.ZeileArt == Bon.Zeile.LagInventur ||
                bon.bonArt == Bon.BonArt.Lager)
            {
                return new SolidBrush(Color.Green);
            }

            if (bon.TSTOR_RC && bon.THAUS_RC)
                return new SolidBrush(Color.Purple);

            if (bon.TSTOR_RC)
                return new SolidBrush(Color.Red);

            if (bon.THAUS_RC)
                return new SolidBrush(Color.Blue);

            if (bon.KEIN_RKSV_RC)
                return new SolidBrush(Color.Brown);

            return SystemBrushes.WindowText;
        }

        /// <summary>
        /// Draws the receipt date and time at szPos and returns fWidth unchanged, so the caller can
        /// move to the next column.
        /// </summary>
        float BonDatum(DrawItemEventArgs e, float szPos, Brush br, Bon bon, float fWidth)
        {
            if (bon != null)
            {
                String text = String.Format("{0:dd.MM.yyyy  HH:mm}", bon.BelegDatumUhrzeit);
                e.Graphics.DrawString(text, e.Font, br, szPos, e.Bounds.Top + 1);
            }
            return fWidth;
        }

        /// <summary>
        /// Right-aligns the receipt number inside the column; numbers of 0 or less are not drawn.
        /// </summary>
        float BonBelegNr(DrawItemEventArgs e, float szPos, Brush br, Bon bon, float fWidth)
        {
            if (bon != null)
            {
                if (bon.BelegNummer > 0)
                {
                    String text = bon.BelegNummer.ToString();
                    float size = e.Graphics.MeasureString(text, e.Font).Width;
                    e.Graphics.DrawString(text, e.Font, br, szPos + fWidth - size, e.Bounds.Top + 1);
                }
            }
            return fWidth;
        }

        /// <summary>
        /// The operator name is clipped to the column width less the number width and 5 pixels, and
        /// the number is drawn right-aligned. Example: width 120 and a number 20 wide clip the name
        /// at 95.
        /// </summary>
        float BonBedienerNameNr(DrawItemEventArgs e, float szPos, Brush br, Bon bon, float fWidth)
        {
            if (bon != null)
            {
                if (bon.Bediener > 0)
                {
                    String text = bon.Bediener.ToString();
                    float size = e.Graphics.MeasureString(text, e.Font).Width;
                    // The clip has to be reset before the number is drawn, or the number would
                    // fall outside the clip region and not show.
                    e.Graphics.Clip = new Region(new Rectangle((int)szPos, e.Bounds.Top, (int)(fWidth - size - 5), e.Font.Height));
                    String strKelName = Globals.StammDaten.getStammKellnerDisplay(bon.Bediener);
                    e.Graphics.DrawString(strKelName, e.Font, br, szPos, e.Bounds.Top + 1);
                    e.Graphics.ResetClip();
                    e.Graphics.DrawString(text, e.Font, br, szPos + fWidth - size, e.Bounds.Top + 1);
                }
            }
            return fWidth;
        }

        /// <summary>
        /// Draws the same operator name and number as BonBedienerNameNr, both taken from
        /// bon.Bediener.
        /// </summary>
        float BonBereichNameNr(DrawItemEventArgs e, float szPos, Brush br, Bon bon, float fWidth)
        {
            if (bon != null)
            {
                if (bon.Bediener > 0)
                {
                    String text = bon.Bediener.ToString();
                    float size = e.Graphics.MeasureString(text, e.Font).Width;
                    e.Graphics.Clip = new Region(new Rectangle((int)szPos, e.Bounds.Top, (int)(fWidth - size - 5), e.Font.Height));
                    String strKelName = Globals.StammDaten.getStammKellnerDisplay(bon.Bediener);
                    e.Graphics.DrawString(strKelName, e.Font, br, szPos, e.Bounds.Top + 1);
                    e.Graphics.ResetClip();
                    e.Graphics.DrawString(text, e.Font, br, szPos + fWidth - size, e.Bounds.Top + 1);
                }
            }
            return fWidth;
        }

        /// <summary>
        /// Draws each text line below the previous one. The last line is clipped to fWidth1 and the
        /// earlier lines to fWidth2.
        /// </summary>
        float BonText(DrawItemEventArgs e, float szPos, Brush br, Bon bon, float fWidth1, float fWidth2)
        {
            float szSize = 0;

            if (bon != null)
            {
                if (bon.Text.Length > 0)
                {
                    String[] lines = bon.arrTextLF;
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // szSize grows by one font height after every line except the last, so
                        // three lines with font height 15 are drawn at Top+1, +16 and +31.
                        e.Graphics.Clip = new Region(new Rectangle((int)szPos, (int)szSize + e.Bounds.Top + 1,
                            i + 1 == lines.Length ? (int)fWidth1 : (int)fWidth2, e.Font.Height));
                        e.Graphics.DrawString(lines[i], e.Font, br, szPos, szSize + (e.Bounds.Top + 1));
                        if (i + 1 < lines.Length)
                            szSize += e.Font.Height;
                    }
                    e.Graphics.ResetClip();
                }
            }
            // Returns the offset of the last line, for example 30 for three lines, and 0 for a
            // single line, empty text or no receipt.
            return szSize;
        }
    }
}
