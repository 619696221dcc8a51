using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa
{
    public partial class panelAbr
    {
        #region Designer

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(panelAbr));
            this.Abr_panelListboxBons = new System.Windows.Forms.Panel();
            this.Abr_labelSort_BereichNr = new System.Windows.Forms.Label();
            this.Abr_labelSort_Bereich = new System.Windows.Forms.Label();
            this.Abr_labelSortBetragBon = new System.Windows.Forms.Label();
            this.Abr_labelSortAnzBon = new System.Windows.Forms.Label();
            this.Abr_labelSortBediener = new System.Windows.Forms.Label();
            this.Abr_labelSortBelegNr = new System.Windows.Forms.Label();
            this.Abr_labelSortDatumBon = new System.Windows.Forms.Label();
            this.Abr_labelSort_rbAbreMon = new System.Windows.Forms.RadioButton();
            this.Abr_labelSort_rbAbreTag = new System.Windows.Forms.RadioButton();
            this.Abr_labelSort_rbAlleBons = new System.Windows.Forms.RadioButton();
            this.Abr_panelListboxLager = new System.Windows.Forms.Panel();
            this.Abr_lagEndstand = new System.Windows.Forms.Label();
            this.Abr_lagInventur = new System.Windows.Forms.Label();
            this.Abr_lagAbgang = new System.Windows.Forms.Label();
            this.Abr_lagZugang = new System.Windows.Forms.Label();
            this.Abr_lagAnfang = new System.Windows.Forms.Label();
            this.Abr_rbLagName = new System.Windows.Forms.RadioButton();
            this.Abr_rbLagPlu = new System.Windows.Forms.RadioButton();
            this.Abr_panelListboxDetail = new System.Windows.Forms.Panel();
            this.Abr_labelSortSpa = new System.Windows.Forms.Label();
            this.Abr_labelSortPreisEbeneDet = new System.Windows.Forms.Label();
            this.Abr_labelSortPreisDet = new System.Windows.Forms.Label();
            this.Abr_radioSortSummeDet = new System.Windows.Forms.RadioButton();
            this.Abr_radioSortMengeDet = new System.Windows.Forms.RadioButton();
            this.Abr_radioSortNameDet = new System.Windows.Forms.RadioButton();
            this.Abr_radioSortPLUDet = new System.Windows.Forms.RadioButton();
            this.Abr_panelListboxSparte = new System.Windows.Forms.Panel();
            this.Abr_labelSortSpaBetrag = new System.Windows.Forms.Label();
            this.Abr_labelSortSpaTyp = new System.Windows.Forms.Label();
            this.Abr_labelSortSparte = new System.Windows.Forms.Label();
            this.Abr_labelSortSpaMWST = new System.Windows.Forms.Label();
            this.Abr_LabelSortSpaName = new System.Windows.Forms.Label();
            this.Abr_lbTage = new System.Windows.Forms.Label();
            this.Abr_lstTage = new System.Windows.Forms.ListBox();
            this.Abr_butShowBon = new System.Windows.Forms.Button();
            this.Abr_lbListHeader = new System.Windows.Forms.Label();
            this.Abr_butEinzelBons = new System.Windows.Forms.Button();
            this.Abr_butPrint = new System.Windows.Forms.Button();
            this.Abr_butDetail = new System.Windows.Forms.Button();
            this.Abr_butSparte = new System.Windows.Forms.Button();
            this.Abr_cbSparteFilter = new System.Windows.Forms.ComboBox();
            this.Abr_lbFilter = new System.Windows.Forms.Label();
            this.Abr_butFertig = new System.Windows.Forms.Button();
            this.Abr_lstAnzeige = new System.Windows.Forms.ListBox();
            this.Abr_butZeitraum = new System.Windows.Forms.Button();
            this.Abr_lbListSumme = new System.Windows.Forms.Label();
            this.Abr_cbPreisEbene = new System.Windows.Forms.ComboBox();
            this.Abr_lbTypPreise = new System.Windows.Forms.Label();
            this.Abr_lbTypTyp = new System.Windows.Forms.Label();
            this.Abr_cbTypBar = new System.Windows.Forms.ComboBox();
            this.Abr_butMonAbschluss = new System.Windows.Forms.Button();
            this.Abr_butTagAbschluss = new System.Windows.Forms.Button();
            this.Abr_lbListSummeBetrag = new System.Windows.Forms.Label();
            this.Abr_lbListHausBetrag = new System.Windows.Forms.Label();
            this.Abr_lbListHaus = new System.Windows.Forms.Label();
            this.Abr_lbListTrainingBetrag = new System.Windows.Forms.Label();
            this.Abr_lbListTraining = new System.Windows.Forms.Label();
            this.Abr_lbKelFilter = new System.Windows.Forms.Label();
            this.Abr_cbKelFilter = new System.Windows.Forms.ComboBox();
            this.Abr_butKelListe = new System.Windows.Forms.Button();
            this.Abr_panMinHeight = new System.Windows.Forms.Panel();
            this.Abr_panelTagWahl = new System.Windows.Forms.Panel();
            this.Abr_rbTagWahlTag = new System.Windows.Forms.RadioButton();
            this.Abr_rbTagWahlAlle = new System.Windows.Forms.RadioButton();
            this.panelFilter = new System.Windows.Forms.Panel();
            this.butKeyboard = new System.Windows.Forms.Button();
            this.Abr_edZeitBis = new System.Windows.Forms.TextBox();
            this.Abr_edZeitVon = new System.Windows.Forms.TextBox();
            this.Abr_lbZeitFilter = new System.Windows.Forms.Label();
            this.Abr_edDatumBis = new System.Windows.Forms.TextBox();
            this.Abr_edDatumVon = new System.Windows.Forms.TextBox();
            this.Abr_lbDatumFilter = new System.Windows.Forms.Label();
            this.Abr_edTextFilter = new System.Windows.Forms.TextBox();
            this.Abr_lbTextFilter = new System.Windows.Forms.Label();
            this.Filt_butKeinFilter = new System.Windows.Forms.Button();
            this.Abr_butResetSparte = new System.Windows.Forms.Button();
            this.Abr_butResetBediener = new System.Windows.Forms.Button();
            this.Abr_butResetPLU = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.Abr_rbTypVerkauf = new System.Windows.Forms.CheckBox();
            this.Abr_rbTypHaus = new System.Windows.Forms.CheckBox();
            this.Abr_rbTypTraining = new System.Windows.Forms.CheckBox();
            this.Abr_rbTypStorno = new System.Windows.Forms.CheckBox();
            this.Filt_butFilter = new System.Windows.Forms.Button();
            this.Filt_butFix = new System.Windows.Forms.Button();
            this.Abr_edVerkaufStelle = new System.Windows.Forms.TextBox();
            this.Abr_lbVerkaufStelle = new System.Windows.Forms.Label();
            this.Abr_edPLUFilter = new System.Windows.Forms.TextBox();
            this.Abr_lbPLUFilter = new System.Windows.Forms.Label();
            this.Abr_cbPLUFilter = new System.Windows.Forms.ComboBox();
            this.Abr_panelListBoxBediener = new System.Windows.Forms.Panel();
            this.Abr_labelSortBedBetrag = new System.Windows.Forms.Label();
            this.Abr_labelSortBedName = new System.Windows.Forms.Label();
            this.Abr_labelSortBedNr = new System.Windows.Forms.Label();
            this.Abr_butExport = new System.Windows.Forms.Button();
            this.Abr_lbLstAuswahlBetrag = new System.Windows.Forms.Label();
            this.Abr_lbLstAuswahl = new System.Windows.Forms.Label();
            this.Abr_panFooter = new System.Windows.Forms.Panel();
            this.Abr_butFilter = new System.Windows.Forms.Button();
            this.Abr_lbAbr = new System.Windows.Forms.Label();
            this.ExportLbProgress = new System.Windows.Forms.Label();
            this.Abr_butLager = new System.Windows.Forms.Button();
            this.Abr_butXML = new System.Windows.Forms.Button();
            this.Abr_panelListboxBons.SuspendLayout();
            this.Abr_panelListboxLager.SuspendLayout();
            this.Abr_panelListboxDetail.SuspendLayout();
            this.Abr_panelListboxSparte.SuspendLayout();
            this.Abr_panelTagWahl.SuspendLayout();
            this.panelFilter.SuspendLayout();
            this.Abr_panelListBoxBediener.SuspendLayout();
            this.Abr_panFooter.SuspendLayout();
            this.SuspendLayout();
            // 
            // Abr_panelListboxBons
            // 
            this.Abr_panelListboxBons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Abr_panelListboxBons.BackColor = System.Drawing.Color.LemonChiffon;
            this.Abr_panelListboxBons.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Abr_panelListboxBons.Controls.Add(this.Abr_labelSort_BereichNr);
            this.Abr_panelListboxBons.Controls.Add(this.Abr_labelSort_Bereich);
            this.Abr_panelListboxBons.Controls.Add(this.Abr_labelSortBetragBon);
            this.Abr_panelListboxBons.Controls.Add(this.Abr_labelSortAnzBon);
            this.Abr_panelListboxBons.Controls.Add(this.Abr_labelSortBediener);
            this.Abr_panelListboxBons.Controls.Add(this.Abr_labelSortBelegNr);
            this.Abr_panelListboxBons.Controls.Add(this.Abr_labelSortDatumBon);
            this.Abr_panelListboxBons.Location = new System.Drawing.Point(320, 197);
            this.Abr_panelListboxBons.Name = "Abr_panelListboxBons";
            this.Abr_panelListboxBons.Size = new System.Drawing.Size(751, 37);
            this.Abr_panelListboxBons.TabIndex = 22;
            // 
            // Abr_labelSort_BereichNr
            // 
            this.Abr_labelSort_BereichNr.AutoSize = true;
            this.Abr_labelSort_BereichNr.Location = new System.Drawing.Point(331, 8);
            this.Abr_labelSort_BereichNr.Name = "Abr_labelSort_BereichNr";
            this.Abr_labelSort_BereichNr.Size = new System.Drawing.Size(29, 20);
            this.Abr_labelSort_BereichNr.TabIndex = 38;
            this.Abr_labelSort_BereichNr.Text = "Nr.";
            // 
            // Abr_labelSort_Bereich
            // 
            this.Abr_labelSort_Bereich.AutoSize = true;
            this.Abr_labelSort_Bereich.Location = new System.Drawing.Point(250, 8);
            this.Abr_labelSort_Bereich.Name = "Abr_labelSort_Bereich";
            this.Abr_labelSort_Bereich.Size = new System.Drawing.Size(63, 20);
            this.Abr_labelSort_Bereich.TabIndex = 37;
            this.Abr_labelSort_Bereich.Text = "Bereich";
            // 
            // Abr_labelSortBetragBon
            // 
            this.Abr_labelSortBetragBon.AutoSize = true;
            this.Abr_labelSortBetragBon.Location = new System.Drawing.Point(418, 8);
            this.Abr_labelSortBetragBon.Name = "Abr_labelSortBetragBon";
            this.Abr_labelSortBetragBon.Size = new System.Drawing.Size(57, 20);
            this.Abr_labelSortBetragBon.TabIndex = 7;
            this.Abr_labelSortBetragBon.Text = "Betrag";
            // 
            // Abr_labelSortAnzBon
            // 
            this.Abr_labelSortAnzBon.AutoSize = true;
            this.Abr_labelSortAnzBon.Location = new System.Drawing.Point(367, 8);
            this.Abr_labelSortAnzBon.Name = "Abr_labelSortAnzBon";
            this.Abr_labelSortAnzBon.Size = new System.Drawing.Size(41, 20);
            this.Abr_labelSortAnzBon.TabIndex = 6;
            this.Abr_labelSortAnzBon.Text = "Anz.";
            // 
            // Abr_labelSortBediener
            // 
            this.Abr_labelSortBediener.AutoSize = true;
            this.Abr_labelSortBediener.Location = new System.Drawing.Point(203, 8);
            this.Abr_labelSortBediener.Name = "Abr_labelSortBediener";
            this.Abr_labelSortBediener.Size = new System.Drawing.Size(42, 20);
            this.Abr_labelSortBediener.TabIndex = 8;
            this.Abr_labelSortBediener.Text = "Bed.";
            // 
            // Abr_labelSortBelegNr
            // 
            this.Abr_labelSortBelegNr.AutoSize = true;
            this.Abr_labelSortBelegNr.Location = new System.Drawing.Point(145, 8);
            this.Abr_labelSortBelegNr.Name = "Abr_labelSortBelegNr";
            this.Abr_labelSortBelegNr.Size = new System.Drawing.Size(50, 20);
            this.Abr_labelSortBelegNr.TabIndex = 5;
            this.Abr_labelSortBelegNr.Text = "Beleg";
            // 
            // Abr_labelSortDatumBon
            // 
            this.Abr_labelSortDatumBon.AutoSize = true;
            this.Abr_labelSortDatumBon.Location = new System.Drawing.Point(7, 8);
            this.Abr_labelSortDatumBon.Name = "Abr_labelSortDatumBon";
            this.Abr_labelSortDatumBon.Size = new System.Drawing.Size(116, 20);
            this.Abr_labelSortDatumBon.TabIndex = 4;
            this.Abr_labelSortDatumBon.Text = "Datum  Uhrzeit";
            // 
            // Abr_labelSort_rbAbreMon
            // 
            this.Abr_labelSort_rbAbreMon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Abr_labelSort_rbAbreMon.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_labelSort_rbAbreMon.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_labelSort_rbAbreMon.Checked = true;
            this.Abr_labelSort_rbAbreMon.Location = new System.Drawing.Point(898, 5);
            this.Abr_labelSort_rbAbreMon.Name = "Abr_labelSort_rbAbreMon";
            this.Abr_labelSort_rbAbreMon.Size = new System.Drawing.Size(81, 32);
            this.Abr_labelSort_rbAbreMon.TabIndex = 37;
            this.Abr_labelSort_rbAbreMon.TabStop = true;
            this.Abr_labelSort_rbAbreMon.Text = "Mon Abr";
            this.Abr_labelSort_rbAbreMon.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Abr_labelSort_rbAbreMon.UseVisualStyleBackColor = false;
            this.Abr_labelSort_rbAbreMon.Click += new System.EventHandler(this.Abr_labelSortAbre_Click);
            // 
            // Abr_labelSort_rbAbreTag
            // 
            this.Abr_labelSort_rbAbreTag.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Abr_labelSort_rbAbreTag.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_labelSort_rbAbreTag.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_labelSort_rbAbreTag.Checked = true;
            this.Abr_labelSort_rbAbreTag.Location = new System.Drawing.Point(815, 5);
            this.Abr_labelSort_rbAbreTag.Name = "Abr_labelSort_rbAbreTag";
            this.Abr_labelSort_rbAbreTag.Size = new System.Drawing.Size(77, 32);
            this.Abr_labelSort_rbAbreTag.TabIndex = 36;
            this.Abr_labelSort_rbAbreTag.TabStop = true;
            this.Abr_labelSort_rbAbreTag.Text = "Tag Abr";
            this.Abr_labelSort_rbAbreTag.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Abr_labelSort_rbAbreTag.UseVisualStyleBackColor = false;
            this.Abr_labelSort_rbAbreTag.Click += new System.EventHandler(this.Abr_labelSortAbre_Click);
            // 
            // Abr_labelSort_rbAlleBons
            // 
            this.Abr_labelSort_rbAlleBons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Abr_labelSort_rbAlleBons.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_labelSort_rbAlleBons.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_labelSort_rbAlleBons.Checked = true;
            this.Abr_labelSort_rbAlleBons.Location = new System.Drawing.Point(764, 5);
            this.Abr_labelSort_rbAlleBons.Name = "Abr_labelSort_rbAlleBons";
            this.Abr_labelSort_rbAlleBons.Size = new System.Drawing.Size(45, 32);
            this.Abr_labelSort_rbAlleBons.TabIndex = 35;
            this.Abr_labelSort_rbAlleBons.TabStop = true;
            this.Abr_labelSort_rbAlleBons.Text = "Alle";
            this.Abr_labelSort_rbAlleBons.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Abr_labelSort_rbAlleBons.UseVisualStyleBackColor = false;
            this.Abr_labelSort_rbAlleBons.Click += new System.EventHandler(this.Abr_labelSortAlle_Click);
            // 
            // Abr_panelListboxLager
            // 
            this.Abr_panelListboxLager.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Abr_panelListboxLager.BackColor = System.Drawing.Color.LemonChiffon;
            this.Abr_panelListboxLager.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Abr_panelListboxLager.Controls.Add(this.Abr_lagEndstand);
            this.Abr_panelListboxLager.Controls.Add(this.Abr_lagInventur);
            this.Abr_panelListboxLager.Controls.Add(this.Abr_lagAbgang);
            this.Abr_panelListboxLager.Controls.Add(this.Abr_lagZugang);
            this.Abr_panelListboxLager.Controls.Add(this.Abr_lagAnfang);
            this.Abr_panelListboxLager.Controls.Add(this.Abr_rbLagName);
            this.Abr_panelListboxLager.Controls.Add(this.Abr_rbLagPlu);
            this.Abr_panelListboxLager.Location = new System.Drawing.Point(320, 107);
            this.Abr_panelListboxLager.Name = "Abr_panelListboxLager";
            this.Abr_panelListboxLager.Size = new System.Drawing.Size(687, 37);
            this.Abr_panelListboxLager.TabIndex = 21;
            // 
            // Abr_lagEndstand
            // 
            this.Abr_lagEndstand.AutoSize = true;
            this.Abr_lagEndstand.Location = new System.Drawing.Point(430, 8);
            this.Abr_lagEndstand.Name = "Abr_lagEndstand";
            this.Abr_lagEndstand.Size = new System.Drawing.Size(78, 20);
            this.Abr_lagEndstand.TabIndex = 8;
            this.Abr_lagEndstand.Text = "Endstand";
            // 
            // Abr_lagInventur
            // 
            this.Abr_lagInventur.AutoSize = true;
            this.Abr_lagInventur.Location = new System.Drawing.Point(350, 8);
            this.Abr_lagInventur.Name = "Abr_lagInventur";
            this.Abr_lagInventur.Size = new System.Drawing.Size(74, 20);
            this.Abr_lagInventur.TabIndex = 7;
            this.Abr_lagInventur.Text = "Korrektur";
            // 
            // Abr_lagAbgang
            // 
            this.Abr_lagAbgang.AutoSize = true;
            this.Abr_lagAbgang.Location = new System.Drawing.Point(279, 8);
            this.Abr_lagAbgang.Name = "Abr_lagAbgang";
            this.Abr_lagAbgang.Size = new System.Drawing.Size(65, 20);
            this.Abr_lagAbgang.TabIndex = 7;
            this.Abr_lagAbgang.Text = "Abgang";
            // 
            // Abr_lagZugang
            // 
            this.Abr_lagZugang.AutoSize = true;
            this.Abr_lagZugang.Location = new System.Drawing.Point(212, 8);
            this.Abr_lagZugang.Name = "Abr_lagZugang";
            this.Abr_lagZugang.Size = new System.Drawing.Size(64, 20);
            this.Abr_lagZugang.TabIndex = 6;
            this.Abr_lagZugang.Text = "Zugang";
            // 
            // Abr_lagAnfang
            // 
            this.Abr_lagAnfang.AutoSize = true;
            this.Abr_lagAnfang.Location = new System.Drawing.Point(145, 8);
            this.Abr_lagAnfang.Name = "Abr_lagAnfang";
            this.Abr_lagAnfang.Size = new System.Drawing.Size(61, 20);
            this.Abr_lagAnfang.TabIndex = 5;
            this.Abr_lagAnfang.Text = "Anfang";
            // 
            // Abr_rbLagName
            // 
            this.Abr_rbLagName.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_rbLagName.AutoSize = true;
            this.Abr_rbLagName.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_rbLagName.Location = new System.Drawing.Point(77, 3);
            this.Abr_rbLagName.Name = "Abr_rbLagName";
            this.Abr_rbLagName.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Abr_rbLagName.Size = new System.Drawing.Size(61, 30);
            this.Abr_rbLagName.TabIndex = 3;
            this.Abr_rbLagName.Text = "Name";
            this.Abr_rbLagName.UseVisualStyleBackColor = false;
            // 
            // Abr_rbLagPlu
            // 
            this.Abr_rbLagPlu.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_rbLagPlu.AutoSize = true;
            this.Abr_rbLagPlu.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_rbLagPlu.Checked = true;
            this.Abr_rbLagPlu.Location = new System.Drawing.Point(3, 3);
            this.Abr_rbLagPlu.Name = "Abr_rbLagPlu";
            this.Abr_rbLagPlu.Size = new System.Drawing.Size(50, 30);
            this.Abr_rbLagPlu.TabIndex = 2;
            this.Abr_rbLagPlu.TabStop = true;
            this.Abr_rbLagPlu.Text = "PLU";
            this.Abr_rbLagPlu.UseVisualStyleBackColor = false;
            // 
            // Abr_panelListboxDetail
            // 
            this.Abr_panelListboxDetail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Abr_panelListboxDetail.BackColor = System.Drawing.Color.LemonChiffon;
            this.Abr_panelListboxDetail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Abr_panelListboxDetail.Controls.Add(this.Abr_labelSortSpa);
            this.Abr_panelListboxDetail.Controls.Add(this.Abr_labelSortPreisEbeneDet);
            this.Abr_panelListboxDetail.Controls.Add(this.Abr_labelSortPreisDet);
            this.Abr_panelListboxDetail.Controls.Add(this.Abr_radioSortSummeDet);
            this.Abr_panelListboxDetail.Controls.Add(this.Abr_radioSortMengeDet);
            this.Abr_panelListboxDetail.Controls.Add(this.Abr_radioSortNameDet);
            this.Abr_panelListboxDetail.Controls.Add(this.Abr_radioSortPLUDet);
            this.Abr_panelListboxDetail.Location = new System.Drawing.Point(320, 154);
            this.Abr_panelListboxDetail.Name = "Abr_panelListboxDetail";
            this.Abr_panelListboxDetail.Size = new System.Drawing.Size(687, 37);
            this.Abr_panelListboxDetail.TabIndex = 21;
            // 
            // Abr_labelSortSpa
            // 
            this.Abr_labelSortSpa.AutoSize = true;
            this.Abr_labelSortSpa.Location = new System.Drawing.Point(265, 8);
            this.Abr_labelSortSpa.Name = "Abr_labelSortSpa";
            this.Abr_labelSortSpa.Size = new System.Drawing.Size(38, 20);
            this.Abr_labelSortSpa.TabIndex = 6;
            this.Abr_labelSortSpa.Text = "Spa";
            // 
            // Abr_labelSortPreisEbeneDet
            // 
            this.Abr_labelSortPreisEbeneDet.AutoSize = true;
            this.Abr_labelSortPreisEbeneDet.Location = new System.Drawing.Point(386, 10);
            this.Abr_labelSortPreisEbeneDet.Name = "Abr_labelSortPreisEbeneDet";
            this.Abr_labelSortPreisEbeneDet.Size = new System.Drawing.Size(91, 20);
            this.Abr_labelSortPreisEbeneDet.TabIndex = 5;
            this.Abr_labelSortPreisEbeneDet.Text = "PreisEbene";
            // 
            // Abr_labelSortPreisDet
            // 
            this.Abr_labelSortPreisDet.AutoSize = true;
            this.Abr_labelSortPreisDet.Location = new System.Drawing.Point(213, 8);
            this.Abr_labelSortPreisDet.Name = "Abr_labelSortPreisDet";
            this.Abr_labelSortPreisDet.Size = new System.Drawing.Size(44, 20);
            this.Abr_labelSortPreisDet.TabIndex = 4;
            this.Abr_labelSortPreisDet.Text = "Preis";
            // 
            // Abr_radioSortSummeDet
            // 
            this.Abr_radioSortSummeDet.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_radioSortSummeDet.AutoSize = true;
            this.Abr_radioSortSummeDet.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_radioSortSummeDet.Location = new System.Drawing.Point(306, 4);
            this.Abr_radioSortSummeDet.Name = "Abr_radioSortSummeDet";
            this.Abr_radioSortSummeDet.Size = new System.Drawing.Size(74, 30);
            this.Abr_radioSortSummeDet.TabIndex = 3;
            this.Abr_radioSortSummeDet.Text = "Summe";
            this.Abr_radioSortSummeDet.UseVisualStyleBackColor = false;
            this.Abr_radioSortSummeDet.Click += new System.EventHandler(this.Abr_radioSortSummeDet_Click);
            // 
            // Abr_radioSortMengeDet
            // 
            this.Abr_radioSortMengeDet.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_radioSortMengeDet.AutoSize = true;
            this.Abr_radioSortMengeDet.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_radioSortMengeDet.Location = new System.Drawing.Point(149, 3);
            this.Abr_radioSortMengeDet.Name = "Abr_radioSortMengeDet";
            this.Abr_radioSortMengeDet.Size = new System.Drawing.Size(60, 30);
            this.Abr_radioSortMengeDet.TabIndex = 2;
            this.Abr_radioSortMengeDet.Text = "Stück";
            this.Abr_radioSortMengeDet.UseVisualStyleBackColor = false;
            this.Abr_radioSortMengeDet.Click += new System.EventHandler(this.Abr_radioSortMengeDet_Click);
            // 
            // Abr_radioSortNameDet
            // 
            this.Abr_radioSortNameDet.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_radioSortNameDet.AutoSize = true;
            this.Abr_radioSortNameDet.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_radioSortNameDet.Location = new System.Drawing.Point(77, 3);
            this.Abr_radioSortNameDet.Name = "Abr_radioSortNameDet";
            this.Abr_radioSortNameDet.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Abr_radioSortNameDet.Size = new System.Drawing.Size(61, 30);
            this.Abr_radioSortNameDet.TabIndex = 1;
            this.Abr_radioSortNameDet.Text = "Name";
            this.Abr_radioSortNameDet.UseVisualStyleBackColor = false;
            this.Abr_radioSortNameDet.Click += new System.EventHandler(this.Abr_radioSortNameDet_Click);
            // 
            // Abr_radioSortPLUDet
            // 
            this.Abr_radioSortPLUDet.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_radioSortPLUDet.AutoSize = true;
            this.Abr_radioSortPLUDet.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_radioSortPLUDet.Checked = true;
            this.Abr_radioSortPLUDet.Location = new System.Drawing.Point(3, 3);
            this.Abr_radioSortPLUDet.Name = "Abr_radioSortPLUDet";
            this.Abr_radioSortPLUDet.Size = new System.Drawing.Size(50, 30);
            this.Abr_radioSortPLUDet.TabIndex = 0;
            this.Abr_radioSortPLUDet.TabStop = true;
            this.Abr_radioSortPLUDet.Text = "PLU";
            this.Abr_radioSortPLUDet.UseVisualStyleBackColor = false;
            this.Abr_radioSortPLUDet.Click += new System.EventHandler(this.Abr_radioSortPLUDet_Click);
            // 
            // Abr_panelListboxSparte
            // 
            this.Abr_panelListboxSparte.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Abr_panelListboxSparte.BackColor = System.Drawing.Color.LemonChiffon;
            this.Abr_panelListboxSparte.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Abr_panelListboxSparte.Controls.Add(this.Abr_labelSortSpaBetrag);
            this.Abr_panelListboxSparte.Controls.Add(this.Abr_labelSortSpaTyp);
            this.Abr_panelListboxSparte.Controls.Add(this.Abr_labelSortSparte);
            this.Abr_panelListboxSparte.Controls.Add(this.Abr_labelSortSpaMWST);
            this.Abr_panelListboxSparte.Controls.Add(this.Abr_LabelSortSpaName);
            this.Abr_panelListboxSparte.Location = new System.Drawing.Point(320, 242);
            this.Abr_panelListboxSparte.Name = "Abr_panelListboxSparte";
            this.Abr_panelListboxSparte.Size = new System.Drawing.Size(687, 37);
            this.Abr_panelListboxSparte.TabIndex = 22;
            // 
            // Abr_labelSortSpaBetrag
            // 
            this.Abr_labelSortSpaBetrag.AutoSize = true;
            this.Abr_labelSortSpaBetrag.Location = new System.Drawing.Point(262, 8);
            this.Abr_labelSortSpaBetrag.Name = "Abr_labelSortSpaBetrag";
            this.Abr_labelSortSpaBetrag.Size = new System.Drawing.Size(57, 20);
            this.Abr_labelSortSpaBetrag.TabIndex = 8;
            this.Abr_labelSortSpaBetrag.Text = "Betrag";
            // 
            // Abr_labelSortSpaTyp
            // 
            this.Abr_labelSortSpaTyp.AutoSize = true;
            this.Abr_labelSortSpaTyp.Location = new System.Drawing.Point(222, 8);
            this.Abr_labelSortSpaTyp.Name = "Abr_labelSortSpaTyp";
            this.Abr_labelSortSpaTyp.Size = new System.Drawing.Size(34, 20);
            this.Abr_labelSortSpaTyp.TabIndex = 7;
            this.Abr_labelSortSpaTyp.Text = "Typ";
            // 
            // Abr_labelSortSparte
            // 
            this.Abr_labelSortSparte.AutoSize = true;
            this.Abr_labelSortSparte.Location = new System.Drawing.Point(36, 8);
            this.Abr_labelSortSparte.Name = "Abr_labelSortSparte";
            this.Abr_labelSortSparte.Size = new System.Drawing.Size(57, 20);
            this.Abr_labelSortSparte.TabIndex = 6;
            this.Abr_labelSortSparte.Text = "Sparte";
            // 
            // Abr_labelSortSpaMWST
            // 
            this.Abr_labelSortSpaMWST.AutoSize = true;
            this.Abr_labelSortSpaMWST.Location = new System.Drawing.Point(164, 8);
            this.Abr_labelSortSpaMWST.Name = "Abr_labelSortSpaMWST";
            this.Abr_labelSortSpaMWST.Size = new System.Drawing.Size(57, 20);
            this.Abr_labelSortSpaMWST.TabIndex = 5;
            this.Abr_labelSortSpaMWST.Text = "MWST";
            // 
            // Abr_LabelSortSpaName
            // 
            this.Abr_LabelSortSpaName.AutoSize = true;
            this.Abr_LabelSortSpaName.Location = new System.Drawing.Point(107, 8);
            this.Abr_LabelSortSpaName.Name = "Abr_LabelSortSpaName";
            this.Abr_LabelSortSpaName.Size = new System.Drawing.Size(51, 20);
            this.Abr_LabelSortSpaName.TabIndex = 4;
            this.Abr_LabelSortSpaName.Text = "Name";
            // 
            // Abr_lbTage
            // 
            this.Abr_lbTage.AutoSize = true;
            this.Abr_lbTage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Abr_lbTage.Location = new System.Drawing.Point(146, 10);
            this.Abr_lbTage.Name = "Abr_lbTage";
            this.Abr_lbTage.Size = new System.Drawing.Size(106, 22);
            this.Abr_lbTage.TabIndex = 18;
            this.Abr_lbTage.Text = "Tag Auswahl:";
            this.Abr_lbTage.Click += new System.EventHandler(this.Abr_lbTage_Click);
            // 
            // Abr_lstTage
            // 
            this.Abr_lstTage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_lstTage.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.Abr_lstTage.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lstTage.FormattingEnabled = true;
            this.Abr_lstTage.IntegralHeight = false;
            this.Abr_lstTage.ItemHeight = 20;
            this.Abr_lstTage.Location = new System.Drawing.Point(146, 84);
            this.Abr_lstTage.Name = "Abr_lstTage";
            this.Abr_lstTage.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.Abr_lstTage.Size = new System.Drawing.Size(141, 449);
            this.Abr_lstTage.TabIndex = 17;
            this.Abr_lstTage.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.Abr_lstTage_DrawItem);
            this.Abr_lstTage.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.Abr_lstTage_MeasureItem);
            this.Abr_lstTage.SelectedIndexChanged += new System.EventHandler(this.Abr_lstTage_Click);
            // 
            // Abr_butShowBon
            // 
            this.Abr_butShowBon.BackColor = System.Drawing.Color.White;
            this.Abr_butShowBon.Location = new System.Drawing.Point(25, 175);
            this.Abr_butShowBon.Name = "Abr_butShowBon";
            this.Abr_butShowBon.Size = new System.Drawing.Size(115, 35);
            this.Abr_butShowBon.TabIndex = 16;
            this.Abr_butShowBon.Text = "Bon Zeigen";
            this.Abr_butShowBon.UseVisualStyleBackColor = false;
            this.Abr_butShowBon.Click += new System.EventHandler(this.Abr_butShowBon_Click);
            // 
            // Abr_lbListHeader
            // 
            this.Abr_lbListHeader.AutoSize = true;
            this.Abr_lbListHeader.BackColor = System.Drawing.Color.Cornsilk;
            this.Abr_lbListHeader.Location = new System.Drawing.Point(437, 10);
            this.Abr_lbListHeader.Name = "Abr_lbListHeader";
            this.Abr_lbListHeader.Size = new System.Drawing.Size(91, 20);
            this.Abr_lbListHeader.TabIndex = 15;
            this.Abr_lbListHeader.Text = "List Header";
            // 
            // Abr_butEinzelBons
            // 
            this.Abr_butEinzelBons.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_butEinzelBons.Location = new System.Drawing.Point(8, 133);
            this.Abr_butEinzelBons.Name = "Abr_butEinzelBons";
            this.Abr_butEinzelBons.Size = new System.Drawing.Size(132, 36);
            this.Abr_butEinzelBons.TabIndex = 13;
            this.Abr_butEinzelBons.Text = "Einzelbons";
            this.Abr_butEinzelBons.UseVisualStyleBackColor = false;
            this.Abr_butEinzelBons.Click += new System.EventHandler(this.Abr_butEinzelBons_Click);
            // 
            // Abr_butPrint
            // 
            this.Abr_butPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_butPrint.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_butPrint.Location = new System.Drawing.Point(144, 540);
            this.Abr_butPrint.Name = "Abr_butPrint";
            this.Abr_butPrint.Size = new System.Drawing.Size(108, 40);
            this.Abr_butPrint.TabIndex = 9;
            this.Abr_butPrint.Text = "Druck";
            this.Abr_butPrint.UseVisualStyleBackColor = false;
            this.Abr_butPrint.Click += new System.EventHandler(this.Abr_butPrint_Click);
            // 
            // Abr_butDetail
            // 
            this.Abr_butDetail.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_butDetail.Location = new System.Drawing.Point(8, 340);
            this.Abr_butDetail.Name = "Abr_butDetail";
            this.Abr_butDetail.Size = new System.Drawing.Size(132, 36);
            this.Abr_butDetail.TabIndex = 8;
            this.Abr_butDetail.Text = "Detail";
            this.Abr_butDetail.UseVisualStyleBackColor = false;
            this.Abr_butDetail.Click += new System.EventHandler(this.Abr_butDetail_Click);
            // 
            // Abr_butSparte
            // 
            this.Abr_butSparte.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_butSparte.Location = new System.Drawing.Point(8, 216);
            this.Abr_butSparte.Name = "Abr_butSparte";
            this.Abr_butSparte.Size = new System.Drawing.Size(132, 36);
            this.Abr_butSparte.TabIndex = 6;
            this.Abr_butSparte.Text = "Sparte";
            this.Abr_butSparte.UseVisualStyleBackColor = false;
            this.Abr_butSparte.Click += new System.EventHandler(this.Abr_butSparte_Click);
            // 
            // Abr_cbSparteFilter
            // 
            this.Abr_cbSparteFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Abr_cbSparteFilter.FormattingEnabled = true;
            this.Abr_cbSparteFilter.Location = new System.Drawing.Point(171, 19);
            this.Abr_cbSparteFilter.Name = "Abr_cbSparteFilter";
            this.Abr_cbSparteFilter.Size = new System.Drawing.Size(155, 28);
            this.Abr_cbSparteFilter.TabIndex = 5;
            // 
            // Abr_lbFilter
            // 
            this.Abr_lbFilter.AutoSize = true;
            this.Abr_lbFilter.Location = new System.Drawing.Point(15, 22);
            this.Abr_lbFilter.Name = "Abr_lbFilter";
            this.Abr_lbFilter.Size = new System.Drawing.Size(61, 20);
            this.Abr_lbFilter.TabIndex = 4;
            this.Abr_lbFilter.Text = "Sparte:";
            // 
            // Abr_butFertig
            // 
            this.Abr_butFertig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_butFertig.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.Abr_butFertig.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_butFertig.ForeColor = System.Drawing.Color.White;
            this.Abr_butFertig.Location = new System.Drawing.Point(8, 540);
            this.Abr_butFertig.Name = "Abr_butFertig";
            this.Abr_butFertig.Size = new System.Drawing.Size(132, 40);
            this.Abr_butFertig.TabIndex = 2;
            this.Abr_butFertig.Text = "Fertig";
            this.Abr_butFertig.UseVisualStyleBackColor = false;
            this.Abr_butFertig.Click += new System.EventHandler(this.Abr_butFertig_Click);
            // 
            // Abr_lstAnzeige
            // 
            this.Abr_lstAnzeige.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Abr_lstAnzeige.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.Abr_lstAnzeige.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lstAnzeige.FormattingEnabled = true;
            this.Abr_lstAnzeige.IntegralHeight = false;
            this.Abr_lstAnzeige.ItemHeight = 20;
            this.Abr_lstAnzeige.Location = new System.Drawing.Point(293, 84);
            this.Abr_lstAnzeige.Name = "Abr_lstAnzeige";
            this.Abr_lstAnzeige.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.Abr_lstAnzeige.Size = new System.Drawing.Size(687, 442);
            this.Abr_lstAnzeige.TabIndex = 1;
            this.Abr_lstAnzeige.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.Abr_lstAnzeige_DrawItem);
            this.Abr_lstAnzeige.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.Abr_lstAnzeige_MeasureItem);
            this.Abr_lstAnzeige.SelectedIndexChanged += new System.EventHandler(this.Abr_lstAnzeige_SelectedIndexChanged);
            this.Abr_lstAnzeige.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Abr_lstAnzeige_KeyPress);
            this.Abr_lstAnzeige.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Abr_lstAnzeige_MouseDoubleClick);
            // 
            // Abr_butZeitraum
            // 
            this.Abr_butZeitraum.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_butZeitraum.Location = new System.Drawing.Point(8, 10);
            this.Abr_butZeitraum.Name = "Abr_butZeitraum";
            this.Abr_butZeitraum.Size = new System.Drawing.Size(132, 40);
            this.Abr_butZeitraum.TabIndex = 0;
            this.Abr_butZeitraum.Text = "Zeitraum";
            this.Abr_butZeitraum.UseVisualStyleBackColor = false;
            this.Abr_butZeitraum.Click += new System.EventHandler(this.Abr_butZeitraum_Click);
            // 
            // Abr_lbListSumme
            // 
            this.Abr_lbListSumme.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_lbListSumme.AutoSize = true;
            this.Abr_lbListSumme.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lbListSumme.Location = new System.Drawing.Point(12, 7);
            this.Abr_lbListSumme.Name = "Abr_lbListSumme";
            this.Abr_lbListSumme.Size = new System.Drawing.Size(68, 20);
            this.Abr_lbListSumme.TabIndex = 23;
            this.Abr_lbListSumme.Text = "Summe:";
            this.Abr_lbListSumme.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Abr_cbPreisEbene
            // 
            this.Abr_cbPreisEbene.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Abr_cbPreisEbene.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_cbPreisEbene.FormattingEnabled = true;
            this.Abr_cbPreisEbene.Items.AddRange(new object[] {
            "<alle>",
            "Preis 1",
            "Preis 2",
            "Preis 3",
            "Preis 4"});
            this.Abr_cbPreisEbene.Location = new System.Drawing.Point(171, 209);
            this.Abr_cbPreisEbene.Name = "Abr_cbPreisEbene";
            this.Abr_cbPreisEbene.Size = new System.Drawing.Size(121, 32);
            this.Abr_cbPreisEbene.TabIndex = 126;
            // 
            // Abr_lbTypPreise
            // 
            this.Abr_lbTypPreise.AutoSize = true;
            this.Abr_lbTypPreise.Location = new System.Drawing.Point(15, 215);
            this.Abr_lbTypPreise.Name = "Abr_lbTypPreise";
            this.Abr_lbTypPreise.Size = new System.Drawing.Size(95, 20);
            this.Abr_lbTypPreise.TabIndex = 34;
            this.Abr_lbTypPreise.Text = "Preis Ebene";
            // 
            // Abr_lbTypTyp
            // 
            this.Abr_lbTypTyp.AutoSize = true;
            this.Abr_lbTypTyp.Location = new System.Drawing.Point(15, 131);
            this.Abr_lbTypTyp.Name = "Abr_lbTypTyp";
            this.Abr_lbTypTyp.Size = new System.Drawing.Size(98, 20);
            this.Abr_lbTypTyp.TabIndex = 29;
            this.Abr_lbTypTyp.Text = "Zahlungsart:";
            // 
            // Abr_cbTypBar
            // 
            this.Abr_cbTypBar.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Abr_cbTypBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_cbTypBar.Location = new System.Drawing.Point(171, 125);
            this.Abr_cbTypBar.Name = "Abr_cbTypBar";
            this.Abr_cbTypBar.Size = new System.Drawing.Size(187, 32);
            this.Abr_cbTypBar.TabIndex = 36;
            // 
            // Abr_butMonAbschluss
            // 
            this.Abr_butMonAbschluss.BackColor = System.Drawing.Color.White;
            this.Abr_butMonAbschluss.Location = new System.Drawing.Point(25, 299);
            this.Abr_butMonAbschluss.Name = "Abr_butMonAbschluss";
            this.Abr_butMonAbschluss.Size = new System.Drawing.Size(115, 35);
            this.Abr_butMonAbschluss.TabIndex = 36;
            this.Abr_butMonAbschluss.Text = "Mon Abschl.";
            this.Abr_butMonAbschluss.UseVisualStyleBackColor = false;
            this.Abr_butMonAbschluss.Click += new System.EventHandler(this.Abr_butMonAbschluss_Click);
            // 
            // Abr_butTagAbschluss
            // 
            this.Abr_butTagAbschluss.BackColor = System.Drawing.Color.White;
            this.Abr_butTagAbschluss.Location = new System.Drawing.Point(25, 258);
            this.Abr_butTagAbschluss.Name = "Abr_butTagAbschluss";
            this.Abr_butTagAbschluss.Size = new System.Drawing.Size(115, 35);
            this.Abr_butTagAbschluss.TabIndex = 37;
            this.Abr_butTagAbschluss.Text = "Tag Abschl.";
            this.Abr_butTagAbschluss.UseVisualStyleBackColor = false;
            this.Abr_butTagAbschluss.Click += new System.EventHandler(this.Abr_butTagAbschluss_Click);
            // 
            // Abr_lbListSummeBetrag
            // 
            this.Abr_lbListSummeBetrag.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_lbListSummeBetrag.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lbListSummeBetrag.Location = new System.Drawing.Point(92, 7);
            this.Abr_lbListSummeBetrag.Name = "Abr_lbListSummeBetrag";
            this.Abr_lbListSummeBetrag.Size = new System.Drawing.Size(109, 20);
            this.Abr_lbListSummeBetrag.TabIndex = 38;
            this.Abr_lbListSummeBetrag.Text = "0,00";
            this.Abr_lbListSummeBetrag.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Abr_lbListHausBetrag
            // 
            this.Abr_lbListHausBetrag.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_lbListHausBetrag.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lbListHausBetrag.Location = new System.Drawing.Point(289, 7);
            this.Abr_lbListHausBetrag.Name = "Abr_lbListHausBetrag";
            this.Abr_lbListHausBetrag.Size = new System.Drawing.Size(109, 20);
            this.Abr_lbListHausBetrag.TabIndex = 40;
            this.Abr_lbListHausBetrag.Text = "0,00";
            this.Abr_lbListHausBetrag.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Abr_lbListHaus
            // 
            this.Abr_lbListHaus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_lbListHaus.AutoSize = true;
            this.Abr_lbListHaus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lbListHaus.Location = new System.Drawing.Point(214, 7);
            this.Abr_lbListHaus.Name = "Abr_lbListHaus";
            this.Abr_lbListHaus.Size = new System.Drawing.Size(51, 20);
            this.Abr_lbListHaus.TabIndex = 39;
            this.Abr_lbListHaus.Text = "Haus:";
            this.Abr_lbListHaus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Abr_lbListTrainingBetrag
            // 
            this.Abr_lbListTrainingBetrag.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_lbListTrainingBetrag.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lbListTrainingBetrag.Location = new System.Drawing.Point(289, 28);
            this.Abr_lbListTrainingBetrag.Name = "Abr_lbListTrainingBetrag";
            this.Abr_lbListTrainingBetrag.Size = new System.Drawing.Size(109, 20);
            this.Abr_lbListTrainingBetrag.TabIndex = 42;
            this.Abr_lbListTrainingBetrag.Text = "0,00";
            this.Abr_lbListTrainingBetrag.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Abr_lbListTraining
            // 
            this.Abr_lbListTraining.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_lbListTraining.AutoSize = true;
            this.Abr_lbListTraining.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lbListTraining.Location = new System.Drawing.Point(214, 28);
            this.Abr_lbListTraining.Name = "Abr_lbListTraining";
            this.Abr_lbListTraining.Size = new System.Drawing.Size(69, 20);
            this.Abr_lbListTraining.TabIndex = 41;
            this.Abr_lbListTraining.Text = "Training:";
            this.Abr_lbListTraining.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Abr_lbKelFilter
            // 
            this.Abr_lbKelFilter.AutoSize = true;
            this.Abr_lbKelFilter.Location = new System.Drawing.Point(15, 90);
            this.Abr_lbKelFilter.Name = "Abr_lbKelFilter";
            this.Abr_lbKelFilter.Size = new System.Drawing.Size(77, 20);
            this.Abr_lbKelFilter.TabIndex = 43;
            this.Abr_lbKelFilter.Text = "Bediener:";
            // 
            // Abr_cbKelFilter
            // 
            this.Abr_cbKelFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Abr_cbKelFilter.FormattingEnabled = true;
            this.Abr_cbKelFilter.Location = new System.Drawing.Point(171, 87);
            this.Abr_cbKelFilter.Name = "Abr_cbKelFilter";
            this.Abr_cbKelFilter.Size = new System.Drawing.Size(155, 28);
            this.Abr_cbKelFilter.TabIndex = 44;
            // 
            // Abr_butKelListe
            // 
            this.Abr_butKelListe.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_butKelListe.Location = new System.Drawing.Point(8, 382);
            this.Abr_butKelListe.Name = "Abr_butKelListe";
            this.Abr_butKelListe.Size = new System.Drawing.Size(132, 36);
            this.Abr_butKelListe.TabIndex = 45;
            this.Abr_butKelListe.Text = "Bediener";
            this.Abr_butKelListe.UseVisualStyleBackColor = false;
            this.Abr_butKelListe.Click += new System.EventHandler(this.Abr_butKelListe_Click);
            // 
            // Abr_panMinHeight
            // 
            this.Abr_panMinHeight.BackColor = System.Drawing.Color.Transparent;
            this.Abr_panMinHeight.Location = new System.Drawing.Point(0, 0);
            this.Abr_panMinHeight.Name = "Abr_panMinHeight";
            this.Abr_panMinHeight.Size = new System.Drawing.Size(1, 600);
            this.Abr_panMinHeight.TabIndex = 1;
            // 
            // Abr_panelTagWahl
            // 
            this.Abr_panelTagWahl.Controls.Add(this.Abr_rbTagWahlTag);
            this.Abr_panelTagWahl.Controls.Add(this.Abr_rbTagWahlAlle);
            this.Abr_panelTagWahl.Location = new System.Drawing.Point(146, 33);
            this.Abr_panelTagWahl.Name = "Abr_panelTagWahl";
            this.Abr_panelTagWahl.Size = new System.Drawing.Size(141, 45);
            this.Abr_panelTagWahl.TabIndex = 121;
            // 
            // Abr_rbTagWahlTag
            // 
            this.Abr_rbTagWahlTag.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_rbTagWahlTag.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_rbTagWahlTag.Location = new System.Drawing.Point(70, 6);
            this.Abr_rbTagWahlTag.Name = "Abr_rbTagWahlTag";
            this.Abr_rbTagWahlTag.Size = new System.Drawing.Size(55, 37);
            this.Abr_rbTagWahlTag.TabIndex = 36;
            this.Abr_rbTagWahlTag.Text = "Tage";
            this.Abr_rbTagWahlTag.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Abr_rbTagWahlTag.UseVisualStyleBackColor = false;
            this.Abr_rbTagWahlTag.Visible = false;
            this.Abr_rbTagWahlTag.Click += new System.EventHandler(this.Abr_rbTagWahlTag_Click);
            // 
            // Abr_rbTagWahlAlle
            // 
            this.Abr_rbTagWahlAlle.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_rbTagWahlAlle.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_rbTagWahlAlle.Location = new System.Drawing.Point(5, 6);
            this.Abr_rbTagWahlAlle.Name = "Abr_rbTagWahlAlle";
            this.Abr_rbTagWahlAlle.Size = new System.Drawing.Size(59, 37);
            this.Abr_rbTagWahlAlle.TabIndex = 35;
            this.Abr_rbTagWahlAlle.Text = "Alle";
            this.Abr_rbTagWahlAlle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Abr_rbTagWahlAlle.UseVisualStyleBackColor = false;
            this.Abr_rbTagWahlAlle.Click += new System.EventHandler(this.Abr_rbTagWahlAlle_Click);
            // 
            // panelFilter
            // 
            this.panelFilter.BackColor = System.Drawing.Color.Moccasin;
            this.panelFilter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelFilter.Controls.Add(this.butKeyboard);
            this.panelFilter.Controls.Add(this.Abr_edZeitBis);
            this.panelFilter.Controls.Add(this.Abr_edZeitVon);
            this.panelFilter.Controls.Add(this.Abr_lbZeitFilter);
            this.panelFilter.Controls.Add(this.Abr_edDatumBis);
            this.panelFilter.Controls.Add(this.Abr_edDatumVon);
            this.panelFilter.Controls.Add(this.Abr_lbDatumFilter);
            this.panelFilter.Controls.Add(this.Abr_edTextFilter);
            this.panelFilter.Controls.Add(this.Abr_lbTextFilter);
            this.panelFilter.Controls.Add(this.Filt_butKeinFilter);
            this.panelFilter.Controls.Add(this.Abr_butResetSparte);
            this.panelFilter.Controls.Add(this.Abr_butResetBediener);
            this.panelFilter.Controls.Add(this.Abr_butResetPLU);
            this.panelFilter.Controls.Add(this.label1);
            this.panelFilter.Controls.Add(this.Abr_rbTypVerkauf);
            this.panelFilter.Controls.Add(this.Abr_rbTypHaus);
            this.panelFilter.Controls.Add(this.Abr_rbTypTraining);
            this.panelFilter.Controls.Add(this.Abr_rbTypStorno);
            this.panelFilter.Controls.Add(this.Filt_butFilter);
            this.panelFilter.Controls.Add(this.Filt_butFix);
            this.panelFilter.Controls.Add(this.Abr_edVerkaufStelle);
            this.panelFilter.Controls.Add(this.Abr_lbVerkaufStelle);
            this.panelFilter.Controls.Add(this.Abr_edPLUFilter);
            this.panelFilter.Controls.Add(this.Abr_lbPLUFilter);
            this.panelFilter.Controls.Add(this.Abr_cbPLUFilter);
            this.panelFilter.Controls.Add(this.Abr_cbPreisEbene);
            this.panelFilter.Controls.Add(this.Abr_cbTypBar);
            this.panelFilter.Controls.Add(this.Abr_lbTypPreise);
            this.panelFilter.Controls.Add(this.Abr_lbKelFilter);
            this.panelFilter.Controls.Add(this.Abr_lbTypTyp);
            this.panelFilter.Controls.Add(this.Abr_cbKelFilter);
            this.panelFilter.Controls.Add(this.Abr_cbSparteFilter);
            this.panelFilter.Controls.Add(this.Abr_lbFilter);
            this.panelFilter.Location = new System.Drawing.Point(96, 41);
            this.panelFilter.Name = "panelFilter";
            this.panelFilter.Size = new System.Drawing.Size(397, 430);
            this.panelFilter.TabIndex = 126;
            this.panelFilter.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelFilter_MouseDown);
            this.panelFilter.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelFilter_MouseMove);
            // 
            // butKeyboard
            // 
            this.butKeyboard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.butKeyboard.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.butKeyboard.Location = new System.Drawing.Point(149, 374);
            this.butKeyboard.Name = "butKeyboard";
            this.butKeyboard.Size = new System.Drawing.Size(87, 44);
            this.butKeyboard.TabIndex = 152;
            this.butKeyboard.Text = "Tastatur";
            this.butKeyboard.UseVisualStyleBackColor = false;
            this.butKeyboard.Click += new System.EventHandler(this.butKeyboard_Click);
            // 
            // Abr_edZeitBis
            // 
            this.Abr_edZeitBis.Location = new System.Drawing.Point(268, 311);
            this.Abr_edZeitBis.Name = "Abr_edZeitBis";
            this.Abr_edZeitBis.Size = new System.Drawing.Size(90, 26);
            this.Abr_edZeitBis.TabIndex = 151;
            // 
            // Abr_edZeitVon
            // 
            this.Abr_edZeitVon.Location = new System.Drawing.Point(171, 311);
            this.Abr_edZeitVon.Name = "Abr_edZeitVon";
            this.Abr_edZeitVon.Size = new System.Drawing.Size(90, 26);
            this.Abr_edZeitVon.TabIndex = 150;
            // 
            // Abr_lbZeitFilter
            // 
            this.Abr_lbZeitFilter.AutoSize = true;
            this.Abr_lbZeitFilter.Location = new System.Drawing.Point(15, 314);
            this.Abr_lbZeitFilter.Name = "Abr_lbZeitFilter";
            this.Abr_lbZeitFilter.Size = new System.Drawing.Size(102, 20);
            this.Abr_lbZeitFilter.TabIndex = 149;
            this.Abr_lbZeitFilter.Text = "Zeit von - bis:";
            // 
            // Abr_edDatumBis
            // 
            this.Abr_edDatumBis.Location = new System.Drawing.Point(268, 344);
            this.Abr_edDatumBis.Name = "Abr_edDatumBis";
            this.Abr_edDatumBis.Size = new System.Drawing.Size(90, 26);
            this.Abr_edDatumBis.TabIndex = 148;
            // 
            // Abr_edDatumVon
            // 
            this.Abr_edDatumVon.Location = new System.Drawing.Point(171, 344);
            this.Abr_edDatumVon.Name = "Abr_edDatumVon";
            this.Abr_edDatumVon.Size = new System.Drawing.Size(90, 26);
            this.Abr_edDatumVon.TabIndex = 147;
            // 
            // Abr_lbDatumFilter
            // 
            this.Abr_lbDatumFilter.AutoSize = true;
            this.Abr_lbDatumFilter.Location = new System.Drawing.Point(15, 347);
            this.Abr_lbDatumFilter.Name = "Abr_lbDatumFilter";
            this.Abr_lbDatumFilter.Size = new System.Drawing.Size(123, 20);
            this.Abr_lbDatumFilter.TabIndex = 146;
            this.Abr_lbDatumFilter.Text = "Datum von - bis:";
            // 
            // Abr_edTextFilter
            // 
            this.Abr_edTextFilter.Location = new System.Drawing.Point(171, 279);
            this.Abr_edTextFilter.Name = "Abr_edTextFilter";
            this.Abr_edTextFilter.Size = new System.Drawing.Size(187, 26);
            this.Abr_edTextFilter.TabIndex = 145;
            // 
            // Abr_lbTextFilter
            // 
            this.Abr_lbTextFilter.AutoSize = true;
            this.Abr_lbTextFilter.Location = new System.Drawing.Point(15, 282);
            this.Abr_lbTextFilter.Name = "Abr_lbTextFilter";
            this.Abr_lbTextFilter.Size = new System.Drawing.Size(43, 20);
            this.Abr_lbTextFilter.TabIndex = 144;
            this.Abr_lbTextFilter.Text = "Text:";
            // 
            // Filt_butKeinFilter
            // 
            this.Filt_butKeinFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Filt_butKeinFilter.BackColor = System.Drawing.Color.LightGreen;
            this.Filt_butKeinFilter.Location = new System.Drawing.Point(242, 376);
            this.Filt_butKeinFilter.Name = "Filt_butKeinFilter";
            this.Filt_butKeinFilter.Size = new System.Drawing.Size(116, 40);
            this.Filt_butKeinFilter.TabIndex = 143;
            this.Filt_butKeinFilter.Text = "Kein Filter";
            this.Filt_butKeinFilter.UseVisualStyleBackColor = false;
            this.Filt_butKeinFilter.Click += new System.EventHandler(this.Filt_butKeinFilter_Click);
            // 
            // Abr_butResetSparte
            // 
            this.Abr_butResetSparte.BackColor = System.Drawing.Color.Transparent;
            this.Abr_butResetSparte.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Abr_butResetSparte.BackgroundImage")));
            this.Abr_butResetSparte.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.Abr_butResetSparte.FlatAppearance.BorderSize = 0;
            this.Abr_butResetSparte.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Moccasin;
            this.Abr_butResetSparte.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Moccasin;
            this.Abr_butResetSparte.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Abr_butResetSparte.Location = new System.Drawing.Point(327, 19);
            this.Abr_butResetSparte.Name = "Abr_butResetSparte";
            this.Abr_butResetSparte.Size = new System.Drawing.Size(32, 32);
            this.Abr_butResetSparte.TabIndex = 142;
            this.Abr_butResetSparte.UseVisualStyleBackColor = false;
            this.Abr_butResetSparte.Click += new System.EventHandler(this.Abr_butResetSparte_Click);
            // 
            // Abr_butResetBediener
            // 
            this.Abr_butResetBediener.BackColor = System.Drawing.Color.Transparent;
            this.Abr_butResetBediener.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Abr_butResetBediener.BackgroundImage")));
            this.Abr_butResetBediener.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.Abr_butResetBediener.FlatAppearance.BorderSize = 0;
            this.Abr_butResetBediener.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Moccasin;
            this.Abr_butResetBediener.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Moccasin;
            this.Abr_butResetBediener.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Abr_butResetBediener.Location = new System.Drawing.Point(327, 87);
            this.Abr_butResetBediener.Name = "Abr_butResetBediener";
            this.Abr_butResetBediener.Size = new System.Drawing.Size(32, 32);
            this.Abr_butResetBediener.TabIndex = 141;
            this.Abr_butResetBediener.UseVisualStyleBackColor = false;
            this.Abr_butResetBediener.Click += new System.EventHandler(this.Abr_butResetBediener_Click);
            // 
            // Abr_butResetPLU
            // 
            this.Abr_butResetPLU.BackColor = System.Drawing.Color.Transparent;
            this.Abr_butResetPLU.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Abr_butResetPLU.BackgroundImage")));
            this.Abr_butResetPLU.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.Abr_butResetPLU.FlatAppearance.BorderSize = 0;
            this.Abr_butResetPLU.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Moccasin;
            this.Abr_butResetPLU.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Moccasin;
            this.Abr_butResetPLU.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Abr_butResetPLU.Location = new System.Drawing.Point(327, 53);
            this.Abr_butResetPLU.Name = "Abr_butResetPLU";
            this.Abr_butResetPLU.Size = new System.Drawing.Size(32, 32);
            this.Abr_butResetPLU.TabIndex = 140;
            this.Abr_butResetPLU.UseVisualStyleBackColor = false;
            this.Abr_butResetPLU.Click += new System.EventHandler(this.Abr_butResetPLU_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 173);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 20);
            this.label1.TabIndex = 139;
            this.label1.Text = "Belegart:";
            // 
            // Abr_rbTypVerkauf
            // 
            this.Abr_rbTypVerkauf.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_rbTypVerkauf.BackColor = System.Drawing.Color.LightGreen;
            this.Abr_rbTypVerkauf.Checked = true;
            this.Abr_rbTypVerkauf.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Abr_rbTypVerkauf.Location = new System.Drawing.Point(106, 163);
            this.Abr_rbTypVerkauf.Name = "Abr_rbTypVerkauf";
            this.Abr_rbTypVerkauf.Size = new System.Drawing.Size(60, 40);
            this.Abr_rbTypVerkauf.TabIndex = 137;
            this.Abr_rbTypVerkauf.Text = "Verk";
            this.Abr_rbTypVerkauf.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Abr_rbTypVerkauf.UseVisualStyleBackColor = false;
            this.Abr_rbTypVerkauf.CheckedChanged += new System.EventHandler(this.Abr_rbTyp_CheckedChanged);
            // 
            // Abr_rbTypHaus
            // 
            this.Abr_rbTypHaus.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_rbTypHaus.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_rbTypHaus.Location = new System.Drawing.Point(299, 163);
            this.Abr_rbTypHaus.Name = "Abr_rbTypHaus";
            this.Abr_rbTypHaus.Size = new System.Drawing.Size(60, 40);
            this.Abr_rbTypHaus.TabIndex = 136;
            this.Abr_rbTypHaus.Text = "Haus";
            this.Abr_rbTypHaus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Abr_rbTypHaus.UseVisualStyleBackColor = false;
            this.Abr_rbTypHaus.CheckedChanged += new System.EventHandler(this.Abr_rbTyp_CheckedChanged);
            // 
            // Abr_rbTypTraining
            // 
            this.Abr_rbTypTraining.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_rbTypTraining.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_rbTypTraining.Location = new System.Drawing.Point(235, 163);
            this.Abr_rbTypTraining.Name = "Abr_rbTypTraining";
            this.Abr_rbTypTraining.Size = new System.Drawing.Size(60, 40);
            this.Abr_rbTypTraining.TabIndex = 135;
            this.Abr_rbTypTraining.Text = "Train";
            this.Abr_rbTypTraining.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Abr_rbTypTraining.UseVisualStyleBackColor = false;
            this.Abr_rbTypTraining.CheckedChanged += new System.EventHandler(this.Abr_rbTyp_CheckedChanged);
            // 
            // Abr_rbTypStorno
            // 
            this.Abr_rbTypStorno.Appearance = System.Windows.Forms.Appearance.Button;
            this.Abr_rbTypStorno.BackColor = System.Drawing.Color.LightGreen;
            this.Abr_rbTypStorno.Checked = true;
            this.Abr_rbTypStorno.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Abr_rbTypStorno.Location = new System.Drawing.Point(171, 163);
            this.Abr_rbTypStorno.Name = "Abr_rbTypStorno";
            this.Abr_rbTypStorno.Size = new System.Drawing.Size(60, 40);
            this.Abr_rbTypStorno.TabIndex = 134;
            this.Abr_rbTypStorno.Text = "Sto";
            this.Abr_rbTypStorno.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Abr_rbTypStorno.UseVisualStyleBackColor = false;
            this.Abr_rbTypStorno.CheckedChanged += new System.EventHandler(this.Abr_rbTyp_CheckedChanged);
            // 
            // Filt_butFilter
            // 
            this.Filt_butFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Filt_butFilter.BackColor = System.Drawing.Color.LightCoral;
            this.Filt_butFilter.Location = new System.Drawing.Point(19, 376);
            this.Filt_butFilter.Name = "Filt_butFilter";
            this.Filt_butFilter.Size = new System.Drawing.Size(123, 40);
            this.Filt_butFilter.TabIndex = 133;
            this.Filt_butFilter.Text = "Anwenden";
            this.Filt_butFilter.UseVisualStyleBackColor = false;
            this.Filt_butFilter.Click += new System.EventHandler(this.Abr_butFilter_Click);
            // 
            // Filt_butFix
            // 
            this.Filt_butFix.BackColor = System.Drawing.Color.Transparent;
            this.Filt_butFix.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.Filt_butFix.FlatAppearance.BorderSize = 0;
            this.Filt_butFix.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Moccasin;
            this.Filt_butFix.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Moccasin;
            this.Filt_butFix.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Filt_butFix.Image = ((System.Drawing.Image)(resources.GetObject("Filt_butFix.Image")));
            this.Filt_butFix.Location = new System.Drawing.Point(357, 3);
            this.Filt_butFix.Name = "Filt_butFix";
            this.Filt_butFix.Size = new System.Drawing.Size(34, 39);
            this.Filt_butFix.TabIndex = 132;
            this.Filt_butFix.UseVisualStyleBackColor = false;
            this.Filt_butFix.Click += new System.EventHandler(this.Filt_butFix_Click);
            // 
            // Abr_edVerkaufStelle
            // 
            this.Abr_edVerkaufStelle.Location = new System.Drawing.Point(171, 247);
            this.Abr_edVerkaufStelle.Name = "Abr_edVerkaufStelle";
            this.Abr_edVerkaufStelle.Size = new System.Drawing.Size(55, 26);
            this.Abr_edVerkaufStelle.TabIndex = 131;
            // 
            // Abr_lbVerkaufStelle
            // 
            this.Abr_lbVerkaufStelle.AutoSize = true;
            this.Abr_lbVerkaufStelle.Location = new System.Drawing.Point(15, 250);
            this.Abr_lbVerkaufStelle.Name = "Abr_lbVerkaufStelle";
            this.Abr_lbVerkaufStelle.Size = new System.Drawing.Size(113, 20);
            this.Abr_lbVerkaufStelle.TabIndex = 130;
            this.Abr_lbVerkaufStelle.Text = "Verkauf Stelle:";
            // 
            // Abr_edPLUFilter
            // 
            this.Abr_edPLUFilter.Location = new System.Drawing.Point(110, 55);
            this.Abr_edPLUFilter.Name = "Abr_edPLUFilter";
            this.Abr_edPLUFilter.Size = new System.Drawing.Size(55, 26);
            this.Abr_edPLUFilter.TabIndex = 129;
            this.Abr_edPLUFilter.TextChanged += new System.EventHandler(this.Abr_edPLUFilter_TextChanged);
            // 
            // Abr_lbPLUFilter
            // 
            this.Abr_lbPLUFilter.AutoSize = true;
            this.Abr_lbPLUFilter.Location = new System.Drawing.Point(15, 56);
            this.Abr_lbPLUFilter.Name = "Abr_lbPLUFilter";
            this.Abr_lbPLUFilter.Size = new System.Drawing.Size(44, 20);
            this.Abr_lbPLUFilter.TabIndex = 127;
            this.Abr_lbPLUFilter.Text = "PLU:";
            // 
            // Abr_cbPLUFilter
            // 
            this.Abr_cbPLUFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Abr_cbPLUFilter.FormattingEnabled = true;
            this.Abr_cbPLUFilter.Location = new System.Drawing.Point(171, 53);
            this.Abr_cbPLUFilter.Name = "Abr_cbPLUFilter";
            this.Abr_cbPLUFilter.Size = new System.Drawing.Size(155, 28);
            this.Abr_cbPLUFilter.TabIndex = 128;
            this.Abr_cbPLUFilter.SelectedIndexChanged += new System.EventHandler(this.Abr_cbPLUFilter_SelectedIndexChanged);
            // 
            // Abr_panelListBoxBediener
            // 
            this.Abr_panelListBoxBediener.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Abr_panelListBoxBediener.BackColor = System.Drawing.Color.LemonChiffon;
            this.Abr_panelListBoxBediener.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Abr_panelListBoxBediener.Controls.Add(this.Abr_labelSortBedBetrag);
            this.Abr_panelListBoxBediener.Controls.Add(this.Abr_labelSortBedName);
            this.Abr_panelListBoxBediener.Controls.Add(this.Abr_labelSortBedNr);
            this.Abr_panelListBoxBediener.Location = new System.Drawing.Point(293, 41);
            this.Abr_panelListBoxBediener.Name = "Abr_panelListBoxBediener";
            this.Abr_panelListBoxBediener.Size = new System.Drawing.Size(687, 37);
            this.Abr_panelListBoxBediener.TabIndex = 23;
            // 
            // Abr_labelSortBedBetrag
            // 
            this.Abr_labelSortBedBetrag.AutoSize = true;
            this.Abr_labelSortBedBetrag.Location = new System.Drawing.Point(222, 8);
            this.Abr_labelSortBedBetrag.Name = "Abr_labelSortBedBetrag";
            this.Abr_labelSortBedBetrag.Size = new System.Drawing.Size(64, 20);
            this.Abr_labelSortBedBetrag.TabIndex = 7;
            this.Abr_labelSortBedBetrag.Text = "Summe";
            // 
            // Abr_labelSortBedName
            // 
            this.Abr_labelSortBedName.AutoSize = true;
            this.Abr_labelSortBedName.Location = new System.Drawing.Point(107, 8);
            this.Abr_labelSortBedName.Name = "Abr_labelSortBedName";
            this.Abr_labelSortBedName.Size = new System.Drawing.Size(51, 20);
            this.Abr_labelSortBedName.TabIndex = 4;
            this.Abr_labelSortBedName.Text = "Name";
            // 
            // Abr_labelSortBedNr
            // 
            this.Abr_labelSortBedNr.AutoSize = true;
            this.Abr_labelSortBedNr.Location = new System.Drawing.Point(36, 8);
            this.Abr_labelSortBedNr.Name = "Abr_labelSortBedNr";
            this.Abr_labelSortBedNr.Size = new System.Drawing.Size(33, 20);
            this.Abr_labelSortBedNr.TabIndex = 6;
            this.Abr_labelSortBedNr.Text = "Nr.:";
            // 
            // Abr_butExport
            // 
            this.Abr_butExport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.Abr_butExport.Image = ((System.Drawing.Image)(resources.GetObject("Abr_butExport.Image")));
            this.Abr_butExport.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Abr_butExport.Location = new System.Drawing.Point(8, 489);
            this.Abr_butExport.Name = "Abr_butExport";
            this.Abr_butExport.Size = new System.Drawing.Size(132, 40);
            this.Abr_butExport.TabIndex = 122;
            this.Abr_butExport.Text = "Export  ";
            this.Abr_butExport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Abr_butExport.UseVisualStyleBackColor = false;
            this.Abr_butExport.Click += new System.EventHandler(this.Abr_butExport_Click);
            // 
            // Abr_lbLstAuswahlBetrag
            // 
            this.Abr_lbLstAuswahlBetrag.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_lbLstAuswahlBetrag.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lbLstAuswahlBetrag.Location = new System.Drawing.Point(92, 28);
            this.Abr_lbLstAuswahlBetrag.Name = "Abr_lbLstAuswahlBetrag";
            this.Abr_lbLstAuswahlBetrag.Size = new System.Drawing.Size(109, 20);
            this.Abr_lbLstAuswahlBetrag.TabIndex = 124;
            this.Abr_lbLstAuswahlBetrag.Text = "0,00";
            this.Abr_lbLstAuswahlBetrag.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Abr_lbLstAuswahl
            // 
            this.Abr_lbLstAuswahl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_lbLstAuswahl.AutoSize = true;
            this.Abr_lbLstAuswahl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lbLstAuswahl.Location = new System.Drawing.Point(13, 28);
            this.Abr_lbLstAuswahl.Name = "Abr_lbLstAuswahl";
            this.Abr_lbLstAuswahl.Size = new System.Drawing.Size(73, 20);
            this.Abr_lbLstAuswahl.TabIndex = 123;
            this.Abr_lbLstAuswahl.Text = "Auswahl:";
            this.Abr_lbLstAuswahl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Abr_panFooter
            // 
            this.Abr_panFooter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Abr_panFooter.Controls.Add(this.Abr_lbListSumme);
            this.Abr_panFooter.Controls.Add(this.Abr_lbListSummeBetrag);
            this.Abr_panFooter.Controls.Add(this.Abr_lbLstAuswahl);
            this.Abr_panFooter.Controls.Add(this.Abr_lbLstAuswahlBetrag);
            this.Abr_panFooter.Controls.Add(this.Abr_lbListHaus);
            this.Abr_panFooter.Controls.Add(this.Abr_lbListHausBetrag);
            this.Abr_panFooter.Controls.Add(this.Abr_lbListTraining);
            this.Abr_panFooter.Controls.Add(this.Abr_lbListTrainingBetrag);
            this.Abr_panFooter.Location = new System.Drawing.Point(336, 532);
            this.Abr_panFooter.Name = "Abr_panFooter";
            this.Abr_panFooter.Size = new System.Drawing.Size(644, 51);
            this.Abr_panFooter.TabIndex = 125;
            // 
            // Abr_butFilter
            // 
            this.Abr_butFilter.BackColor = System.Drawing.Color.LightGreen;
            this.Abr_butFilter.Location = new System.Drawing.Point(8, 56);
            this.Abr_butFilter.Name = "Abr_butFilter";
            this.Abr_butFilter.Size = new System.Drawing.Size(132, 40);
            this.Abr_butFilter.TabIndex = 127;
            this.Abr_butFilter.Text = "Filter";
            this.Abr_butFilter.UseVisualStyleBackColor = false;
            this.Abr_butFilter.Click += new System.EventHandler(this.Abr_butFilter_Click);
            // 
            // Abr_lbAbr
            // 
            this.Abr_lbAbr.AutoSize = true;
            this.Abr_lbAbr.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Abr_lbAbr.Location = new System.Drawing.Point(8, 106);
            this.Abr_lbAbr.Name = "Abr_lbAbr";
            this.Abr_lbAbr.Size = new System.Drawing.Size(120, 24);
            this.Abr_lbAbr.TabIndex = 128;
            this.Abr_lbAbr.Text = "Abrechnen:";
            // 
            // ExportLbProgress
            // 
            this.ExportLbProgress.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.ExportLbProgress.Location = new System.Drawing.Point(140, 491);
            this.ExportLbProgress.Name = "ExportLbProgress";
            this.ExportLbProgress.Size = new System.Drawing.Size(337, 37);
            this.ExportLbProgress.TabIndex = 129;
            this.ExportLbProgress.Text = "Export";
            this.ExportLbProgress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ExportLbProgress.Visible = false;
            // 
            // Abr_butLager
            // 
            this.Abr_butLager.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_butLager.Location = new System.Drawing.Point(8, 424);
            this.Abr_butLager.Name = "Abr_butLager";
            this.Abr_butLager.Size = new System.Drawing.Size(132, 36);
            this.Abr_butLager.TabIndex = 130;
            this.Abr_butLager.Text = "Lager";
            this.Abr_butLager.UseVisualStyleBackColor = false;
            this.Abr_butLager.Click += new System.EventHandler(this.Abr_butLager_Click);
            // 
            // Abr_butXML
            // 
            this.Abr_butXML.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Abr_butXML.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Abr_butXML.Location = new System.Drawing.Point(258, 540);
            this.Abr_butXML.Name = "Abr_butXML";
            this.Abr_butXML.Size = new System.Drawing.Size(70, 40);
            this.Abr_butXML.TabIndex = 131;
            this.Abr_butXML.Text = "Export";
            this.Abr_butXML.UseVisualStyleBackColor = false;
            this.Abr_butXML.Click += new System.EventHandler(this.Abr_butXML_Click);
            // 
            // panelAbr
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Cornsilk;
            this.Controls.Add(this.Abr_butXML);
            this.Controls.Add(this.ExportLbProgress);
            this.Controls.Add(this.panelFilter);
            this.Controls.Add(this.Abr_labelSort_rbAbreMon);
            this.Controls.Add(this.Abr_butZeitraum);
            this.Controls.Add(this.Abr_labelSort_rbAbreTag);
            this.Controls.Add(this.Abr_butFilter);
            this.Controls.Add(this.Abr_labelSort_rbAlleBons);
            this.Controls.Add(this.Abr_lbAbr);
            this.Controls.Add(this.Abr_butExport);
            this.Controls.Add(this.Abr_butTagAbschluss);
            this.Controls.Add(this.Abr_panelListboxLager);
            this.Controls.Add(this.Abr_panelTagWahl);
            this.Controls.Add(this.Abr_butKelListe);
            this.Controls.Add(this.Abr_butSparte);
            this.Controls.Add(this.Abr_butLager);
            this.Controls.Add(this.Abr_panelListboxDetail);
            this.Controls.Add(this.Abr_butShowBon);
            this.Controls.Add(this.Abr_butEinzelBons);
            this.Controls.Add(this.Abr_panelListboxBons);
            this.Controls.Add(this.Abr_panFooter);
            this.Controls.Add(this.Abr_butMonAbschluss);
            this.Controls.Add(this.Abr_panelListboxSparte);
            this.Controls.Add(this.Abr_lstAnzeige);
            this.Controls.Add(this.Abr_butFertig);
            this.Controls.Add(this.Abr_butDetail);
            this.Controls.Add(this.Abr_butPrint);
            this.Controls.Add(this.Abr_lbListHeader);
            this.Controls.Add(this.Abr_lstTage);
            this.Controls.Add(this.Abr_lbTage);
            this.Controls.Add(this.Abr_panMinHeight);
            this.Controls.Add(this.Abr_panelListBoxBediener);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "panelAbr";
            this.Size = new System.Drawing.Size(994, 606);
            this.Load += new System.EventHandler(this.panelAbr_Load);
            this.VisibleChanged += new System.EventHandler(this.panelAbrechnung_VisibleChanged);
            this.Abr_panelListboxBons.ResumeLayout(false);
            this.Abr_panelListboxBons.PerformLayout();
            this.Abr_panelListboxLager.ResumeLayout(false);
            this.Abr_panelListboxLager.PerformLayout();
            this.Abr_panelListboxDetail.ResumeLayout(false);
            this.Abr_panelListboxDetail.PerformLayout();
            this.Abr_panelListboxSparte.ResumeLayout(false);
            this.Abr_panelListboxSparte.PerformLayout();
            this.Abr_panelTagWahl.ResumeLayout(false);
            this.panelFilter.ResumeLayout(false);
            this.panelFilter.PerformLayout();
            this.Abr_panelListBoxBediener.ResumeLayout(false);
            this.Abr_panelListBoxBediener.PerformLayout();
            this.Abr_panFooter.ResumeLayout(false);
            this.Abr_panFooter.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
