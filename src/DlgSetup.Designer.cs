namespace Kassa
{
partial class DlgSetup
	{
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgSetup));
			this.butAnwenden = new System.Windows.Forms.Button();
			this.butExport = new System.Windows.Forms.Button();
			this.butFertig = new System.Windows.Forms.Button();
			this.butMinMax = new System.Windows.Forms.Button();
			this.butKeyboard = new System.Windows.Forms.Button();
			this.butProgr = new System.Windows.Forms.Button();
			this.tabProg = new System.Windows.Forms.TabControl();
			this.tabTaste = new Kassa.MyTabPage();
			this.Taste_butGanzeSeiteLoeschen = new System.Windows.Forms.Button();
			this.Taste_butPluWahl1 = new System.Windows.Forms.Button();
			this.Taste_chNurChef = new System.Windows.Forms.CheckBox();
			this.Taste_butTyp = new System.Windows.Forms.Button();
			this.Taste_butGanzeSeiteFarbe = new System.Windows.Forms.Button();
			this.Taste_chAbrundung = new System.Windows.Forms.CheckBox();
			this.Taste_chRund = new System.Windows.Forms.CheckBox();
			this.Taste_lbGanzeSeite = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.Taste_chRand = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.Taste_lbVerschieben = new System.Windows.Forms.Label();
			this.Taste_radioFrei = new System.Windows.Forms.RadioButton();
			this.Taste_radioRaster = new System.Windows.Forms.RadioButton();
			this.Taste_radioFixiert = new System.Windows.Forms.RadioButton();
			this.Taste_butReset = new System.Windows.Forms.Button();
			this.Taste_edOffsetY = new System.Windows.Forms.TextBox();
			this.Taste_lbOffsetY = new System.Windows.Forms.Label();
			this.Taste_edOffsetX = new System.Windows.Forms.TextBox();
			this.Taste_lbOffsetX = new System.Windows.Forms.Label();
			this.Taste_edSize_Y = new System.Windows.Forms.TextBox();
			this.Taste_lbSize_Y = new System.Windows.Forms.Label();
			this.Taste_edSize_X = new System.Windows.Forms.TextBox();
			this.Taste_lbSize_X = new System.Windows.Forms.Label();
			this.Taste_chExist = new System.Windows.Forms.CheckBox();
			this.Taste_lbUeberschrift = new System.Windows.Forms.Label();
			this.Taste_chZiff = new System.Windows.Forms.CheckBox();
			this.Taste_edNummer = new System.Windows.Forms.TextBox();
			this.Taste_butPrev = new System.Windows.Forms.Button();
			this.Taste_butNext = new System.Windows.Forms.Button();
			this.Taste_chEnable = new System.Windows.Forms.CheckBox();
			this.Taste_lbAnsicht = new System.Windows.Forms.Label();
			this.Taste_butSchrift = new System.Windows.Forms.Button();
			this.Taste_butGanzeSeite = new System.Windows.Forms.Button();
			this.tabTasteTyp = new Kassa.MyTabPage();
			this.Taste_chNR_LINKS = new System.Windows.Forms.CheckBox();
			this.Taste_chBEREICH_LISTE = new System.Windows.Forms.CheckBox();
			this.Taste_chKUNDENTEXT = new System.Windows.Forms.CheckBox();
			this.Taste_panelZeitHelper = new System.Windows.Forms.Panel();
			this.Taste_panelZeit_lb = new System.Windows.Forms.ListBox();
			this.Taste_chPreisBetrag = new System.Windows.Forms.CheckBox();
			this.Taste_chFreitext = new System.Windows.Forms.CheckBox();
			this.Taste_chPLUText = new System.Windows.Forms.CheckBox();
			this.Taste_lbText = new System.Windows.Forms.Label();
			this.Taste_edText = new System.Windows.Forms.TextBox();
			this.Taste_lstTyp = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.Taste_lbMode = new System.Windows.Forms.ComboBox();
			this.Taste_edValue = new System.Windows.Forms.TextBox();
			this.Taste_butPluWahl = new System.Windows.Forms.Button();
			this.tabSeite = new Kassa.MyTabPage();
			this.Seite_chListe = new System.Windows.Forms.CheckBox();
			this.Seite_edKopieVon = new System.Windows.Forms.TextBox();
			this.Seite_butKopierenAus = new System.Windows.Forms.Button();
			this.Seite_lbFarbe = new System.Windows.Forms.Button();
			this.Seite_chMobile = new System.Windows.Forms.CheckBox();
			this.Seite_lbFont = new System.Windows.Forms.Label();
			this.Seite_chFullScreen = new System.Windows.Forms.CheckBox();
			this.Seite_butBK = new System.Windows.Forms.Button();
			this.Seite_lbBK = new System.Windows.Forms.Label();
			this.Seite_edBK = new System.Windows.Forms.TextBox();
			this.Seite_chTastClose = new System.Windows.Forms.CheckBox();
			this.Seite_edOffset = new System.Windows.Forms.TextBox();
			this.Seite_edNummer = new System.Windows.Forms.TextBox();
			this.Seite_butMoveBack = new System.Windows.Forms.Button();
			this.Seite_butMovePrev = new System.Windows.Forms.Button();
			this.Seite_lbMove = new System.Windows.Forms.Label();
			this.Seite_lbUeberschrift = new System.Windows.Forms.Label();
			this.Seite_chExist = new System.Windows.Forms.CheckBox();
			this.Seite_chEnable = new System.Windows.Forms.CheckBox();
			this.Seite_butPrev = new System.Windows.Forms.Button();
			this.Seite_butNext = new System.Windows.Forms.Button();
			this.Seite_lbSpalten = new System.Windows.Forms.Label();
			this.Seite_edSpalten = new System.Windows.Forms.TextBox();
			this.Seite_lbSpaltenMax = new System.Windows.Forms.Label();
			this.Seite_lbZeilen = new System.Windows.Forms.Label();
			this.Seite_edZeilen = new System.Windows.Forms.TextBox();
			this.Seite_lbZeilenMax = new System.Windows.Forms.Label();
			this.Seite_lbText = new System.Windows.Forms.Label();
			this.Seite_edText = new System.Windows.Forms.TextBox();
			this.tabSystem = new Kassa.MyTabPage();
			this.label5 = new System.Windows.Forms.Label();
			this.Split_butDown = new System.Windows.Forms.Button();
			this.Split_butUp = new System.Windows.Forms.Button();
			this.Split_butRight = new System.Windows.Forms.Button();
			this.Split_butLeft = new System.Windows.Forms.Button();
			this.SysLocal_lbStartPage = new System.Windows.Forms.Label();
			this.SysLocal_edStartPage = new System.Windows.Forms.TextBox();
			this.SysLocal_chSeiteTabLinks = new System.Windows.Forms.CheckBox();
			this.SysLocal_cbLayout = new System.Windows.Forms.ComboBox();
			this.SysLocal_lbLayout = new System.Windows.Forms.Label();
			this.SysLocal_chSeiteTabVorh = new System.Windows.Forms.CheckBox();
			this.Prog_butKassaFarbe = new System.Windows.Forms.Button();
			this.Prog_lbKassa = new System.Windows.Forms.Label();
			this.Ziff_lbMaxZeilen = new System.Windows.Forms.Label();
			this.Ziff_lbMaxSpalten = new System.Windows.Forms.Label();
			this.Ziff_lbSpalten = new System.Windows.Forms.Label();
			this.Ziff_edSpalten = new System.Windows.Forms.TextBox();
			this.Ziff_lbZeilen = new System.Windows.Forms.Label();
			this.Ziff_edZeilen = new System.Windows.Forms.TextBox();
			this.Ziff_lbUeberschrift = new System.Windows.Forms.Label();
			this.Sys_lbUebTabSeiten = new System.Windows.Forms.Label();
			this.Sys_lbAnzSeiten = new System.Windows.Forms.Label();
			this.Sys_edAnzSeiten = new System.Windows.Forms.TextBox();
			this.Sys_lbAnzMaxSeiten = new System.Windows.Forms.Label();
			this.Sys_edTabHoehe = new System.Windows.Forms.TextBox();
			this.Sys_lbTabHoehe = new System.Windows.Forms.Label();
			this.tabDisplay = new Kassa.MyTabPage();
			this.panel26 = new System.Windows.Forms.Panel();
			this.BonListe_lbSchrift1 = new System.Windows.Forms.Label();
			this.BonListe_lbSchrift = new System.Windows.Forms.Label();
			this.Display_panSchrift = new System.Windows.Forms.Panel();
			this.Display_lbSchrift1 = new System.Windows.Forms.Label();
			this.Display_lbSchrift = new System.Windows.Forms.Label();
			this.SysLocal_chEinzelpreis = new System.Windows.Forms.CheckBox();
			this.SysLocal_cbBonListZeilen = new System.Windows.Forms.ComboBox();
			this.Display_cbZeilen = new System.Windows.Forms.ComboBox();
			this.Display_lbHoehe = new System.Windows.Forms.Label();
			this.Display_edHoehe = new System.Windows.Forms.TextBox();
			this.Disp_butBonListFarbeFertig = new System.Windows.Forms.Button();
			this.Disp_butDlgButton = new System.Windows.Forms.Button();
			this.Disp_butDlgBackground = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.SysLocal_lbBonListHoehe = new System.Windows.Forms.Label();
			this.SysLocal_edBonlistHoehe = new System.Windows.Forms.TextBox();
			this.Disp_butBonListSelFarbe = new System.Windows.Forms.Button();
			this.Disp_butBonListFarbe = new System.Windows.Forms.Button();
			this.Disp_butTrainingFarbe = new System.Windows.Forms.Button();
			this.Disp_butDisplayFarbe = new System.Windows.Forms.Button();
			this.tabFarben = new Kassa.MyTabPage();
			this.Color_panelRand = new System.Windows.Forms.Panel();
			this.radioFarbeRahmen = new System.Windows.Forms.RadioButton();
			this.radioFarbeSchrift = new System.Windows.Forms.RadioButton();
			this.radioFarbeHintergrund = new System.Windows.Forms.RadioButton();
			this.Col_chTransparent = new System.Windows.Forms.CheckBox();
			this.ButColWahl = new System.Windows.Forms.Button();
			this.panel_Custom = new System.Windows.Forms.Panel();
			this.panel21 = new System.Windows.Forms.Panel();
			this.panel22 = new System.Windows.Forms.Panel();
			this.panel23 = new System.Windows.Forms.Panel();
			this.panel24 = new System.Windows.Forms.Panel();
			this.panel17 = new System.Windows.Forms.Panel();
			this.panel18 = new System.Windows.Forms.Panel();
			this.panel19 = new System.Windows.Forms.Panel();
			this.panel20 = new System.Windows.Forms.Panel();
			this.panel13 = new System.Windows.Forms.Panel();
			this.panel14 = new System.Windows.Forms.Panel();
			this.panel15 = new System.Windows.Forms.Panel();
			this.panel16 = new System.Windows.Forms.Panel();
			this.panel9 = new System.Windows.Forms.Panel();
			this.panel10 = new System.Windows.Forms.Panel();
			this.panel11 = new System.Windows.Forms.Panel();
			this.panel12 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.Color_08 = new System.Windows.Forms.Panel();
			this.Color_04 = new System.Windows.Forms.Panel();
			this.panel6 = new System.Windows.Forms.Panel();
			this.panel7 = new System.Windows.Forms.Panel();
			this.panel8 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.Color_07 = new System.Windows.Forms.Panel();
			this.Color_03 = new System.Windows.Forms.Panel();
			this.Color_06 = new System.Windows.Forms.Panel();
			this.Color_02 = new System.Windows.Forms.Panel();
			this.Color_05 = new System.Windows.Forms.Panel();
			this.Color_01 = new System.Windows.Forms.Panel();
			this.tabSchrift = new Kassa.MyTabPage();
			this.lbSchriftUeb = new System.Windows.Forms.Label();
			this.lstFonts = new System.Windows.Forms.ListBox();
			this.tabFonts = new Kassa.MyTabPage();
			this.Font_lstAuswahl = new System.Windows.Forms.ListBox();
			this.Font_lbName = new System.Windows.Forms.Label();
			this.Font_cbName = new System.Windows.Forms.ComboBox();
			this.Font_lbSize = new System.Windows.Forms.Label();
			this.Font_edSize = new System.Windows.Forms.TextBox();
			this.Font_lbSizePoints = new System.Windows.Forms.Label();
			this.Font_lbStyle = new System.Windows.Forms.Label();
			this.Font_cbStyle = new System.Windows.Forms.ComboBox();
			this.tabProg.SuspendLayout();
			this.tabTaste.SuspendLayout();
			this.tabTasteTyp.SuspendLayout();
			this.Taste_panelZeitHelper.SuspendLayout();
			this.tabSeite.SuspendLayout();
			this.tabSystem.SuspendLayout();
			this.tabDisplay.SuspendLayout();
			this.panel26.SuspendLayout();
			this.Display_panSchrift.SuspendLayout();
			this.tabFarben.SuspendLayout();
			this.Color_panelRand.SuspendLayout();
			this.tabSchrift.SuspendLayout();
			this.tabFonts.SuspendLayout();
			this.SuspendLayout();
			// 
			// butAnwenden
			// 
			this.butAnwenden.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.butAnwenden.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.butAnwenden.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.butAnwenden.Location = new System.Drawing.Point(113, 309);
			this.butAnwenden.Margin = new System.Windows.Forms.Padding(2);
			this.butAnwenden.Name = "butAnwenden";
			this.butAnwenden.Size = new System.Drawing.Size(98, 44);
			this.butAnwenden.TabIndex = 15;
			this.butAnwenden.Text = "Anwenden";
			this.butAnwenden.UseVisualStyleBackColor = false;
			this.butAnwenden.Click += new System.EventHandler(this.System_butAnwenden_Click);
			//
			// butExport
			//
			this.butExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butExport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.butExport.Location = new System.Drawing.Point(413, 309);
			this.butExport.Margin = new System.Windows.Forms.Padding(2);
			this.butExport.Name = "butExport";
			this.butExport.Size = new System.Drawing.Size(83, 44);
			this.butExport.TabIndex = 62;
			this.butExport.Text = "Imp / Exp";
			this.butExport.UseVisualStyleBackColor = false;
			this.butExport.Click += new System.EventHandler(this.Taste_butExport_Click);
			//
			// butFertig
			//
			this.butFertig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.butFertig.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.butFertig.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.butFertig.ForeColor = System.Drawing.Color.White;
			this.butFertig.Location = new System.Drawing.Point(11, 308);
			this.butFertig.Margin = new System.Windows.Forms.Padding(2);
			this.butFertig.Name = "butFertig";
			this.butFertig.Size = new System.Drawing.Size(98, 44);
			this.butFertig.TabIndex = 1;
			this.butFertig.Text = "Fertig";
			this.butFertig.UseVisualStyleBackColor = false;
			this.butFertig.Click += new System.EventHandler(this.butFertig_Click);
			// 
			// butMinMax
			// 
			this.butMinMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butMinMax.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.butMinMax.Location = new System.Drawing.Point(501, 309);
			this.butMinMax.Name = "butMinMax";
			this.butMinMax.Size = new System.Drawing.Size(47, 44);
			this.butMinMax.TabIndex = 2;
			this.butMinMax.Text = "Min";
			this.butMinMax.UseVisualStyleBackColor = false;
			this.butMinMax.Click += new System.EventHandler(this.butMinMax_Click);
			// 
			// butKeyboard
			// 
			this.butKeyboard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butKeyboard.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.butKeyboard.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("butKeyboard.BackgroundImage")));
			this.butKeyboard.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.butKeyboard.Location = new System.Drawing.Point(326, 309);
			this.butKeyboard.Name = "butKeyboard";
			this.butKeyboard.Size = new System.Drawing.Size(82, 44);
			this.butKeyboard.TabIndex = 63;
			this.butKeyboard.UseVisualStyleBackColor = false;
			this.butKeyboard.Click += new System.EventHandler(this.Prog_butKeyboard_Click);
			// 
			// butProgr
			// 
			this.butProgr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butProgr.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.butProgr.Location = new System.Drawing.Point(216, 309);
			this.butProgr.Name = "butProgr";
			this.butProgr.Size = new System.Drawing.Size(76, 44);
			this.butProgr.TabIndex = 64;
			this.butProgr.Text = "Progr.";
			this.butProgr.UseVisualStyleBackColor = false;
			this.butProgr.Click += new System.EventHandler(this.butProgr_Click);
			//
			// tabProg
			//
			this.tabProg.Alignment = System.Windows.Forms.TabAlignment.Left;
			this.tabProg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tabProg.Controls.Add(this.tabTaste);
			this.tabProg.Controls.Add(this.tabTasteTyp);
			this.tabProg.Controls.Add(this.tabSeite);
			this.tabProg.Controls.Add(this.tabSystem);
			this.tabProg.Controls.Add(this.tabDisplay);
			this.tabProg.Controls.Add(this.tabFarben);
			this.tabProg.Controls.Add(this.tabSchrift);
			this.tabProg.Controls.Add(this.tabFonts);
			this.tabProg.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
			this.tabProg.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabProg.ItemSize = new System.Drawing.Size(37, 100);
			this.tabProg.Location = new System.Drawing.Point(-3, 2);
			this.tabProg.Margin = new System.Windows.Forms.Padding(2);
			this.tabProg.Multiline = true;
			this.tabProg.Name = "tabProg";
			this.tabProg.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.tabProg.SelectedIndex = 0;
			this.tabProg.Size = new System.Drawing.Size(551, 302);
			this.tabProg.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.tabProg.TabIndex = 0;
			this.tabProg.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.tabProg_DrawItem);
			// 
			// tabTaste
			// 
			this.tabTaste.BackColor = System.Drawing.Color.Cornsilk;
			this.tabTaste.Controls.Add(this.Taste_butGanzeSeiteLoeschen);
			this.tabTaste.Controls.Add(this.Taste_butPluWahl1);
			this.tabTaste.Controls.Add(this.Taste_chNurChef);
			this.tabTaste.Controls.Add(this.Taste_butTyp);
			this.tabTaste.Controls.Add(this.Taste_butGanzeSeiteFarbe);
			this.tabTaste.Controls.Add(this.Taste_chAbrundung);
			this.tabTaste.Controls.Add(this.Taste_chRund);
			this.tabTaste.Controls.Add(this.Taste_lbGanzeSeite);
			this.tabTaste.Controls.Add(this.label2);
			this.tabTaste.Controls.Add(this.Taste_chRand);
			this.tabTaste.Controls.Add(this.label3);
			this.tabTaste.Controls.Add(this.Taste_lbVerschieben);
			this.tabTaste.Controls.Add(this.Taste_radioFrei);
			this.tabTaste.Controls.Add(this.Taste_radioRaster);
			this.tabTaste.Controls.Add(this.Taste_radioFixiert);
			this.tabTaste.Controls.Add(this.Taste_butReset);
			this.tabTaste.Controls.Add(this.Taste_edOffsetY);
			this.tabTaste.Controls.Add(this.Taste_lbOffsetY);
			this.tabTaste.Controls.Add(this.Taste_edOffsetX);
			this.tabTaste.Controls.Add(this.Taste_lbOffsetX);
			this.tabTaste.Controls.Add(this.Taste_edSize_Y);
			this.tabTaste.Controls.Add(this.Taste_lbSize_Y);
			this.tabTaste.Controls.Add(this.Taste_edSize_X);
			this.tabTaste.Controls.Add(this.Taste_lbSize_X);
			this.tabTaste.Controls.Add(this.Taste_chExist);
			this.tabTaste.Controls.Add(this.Taste_lbUeberschrift);
			this.tabTaste.Controls.Add(this.Taste_chZiff);
			this.tabTaste.Controls.Add(this.Taste_edNummer);
			this.tabTaste.Controls.Add(this.Taste_butPrev);
			this.tabTaste.Controls.Add(this.Taste_butNext);
			this.tabTaste.Controls.Add(this.Taste_chEnable);
			this.tabTaste.Controls.Add(this.Taste_lbAnsicht);
			this.tabTaste.Controls.Add(this.Taste_butSchrift);
			this.tabTaste.Controls.Add(this.Taste_butGanzeSeite);
			this.tabTaste.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabTaste.Location = new System.Drawing.Point(104, 4);
			this.tabTaste.Margin = new System.Windows.Forms.Padding(2);
			this.tabTaste.Name = "tabTaste";
			this.tabTaste.Padding = new System.Windows.Forms.Padding(2);
			this.tabTaste.Size = new System.Drawing.Size(443, 294);
			this.tabTaste.TabIndex = 1;
			this.tabTaste.Text = "Taste";
			this.tabTaste.Enter += new System.EventHandler(this.tabTaste_Enter);
			//
			// Taste_butGanzeSeiteLoeschen
			//
			this.Taste_butGanzeSeiteLoeschen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_butGanzeSeiteLoeschen.Location = new System.Drawing.Point(209, 248);
			this.Taste_butGanzeSeiteLoeschen.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_butGanzeSeiteLoeschen.Name = "Taste_butGanzeSeiteLoeschen";
			this.Taste_butGanzeSeiteLoeschen.Size = new System.Drawing.Size(65, 35);
			this.Taste_butGanzeSeiteLoeschen.TabIndex = 64;
			this.Taste_butGanzeSeiteLoeschen.Text = "Lösch";
			this.Taste_butGanzeSeiteLoeschen.UseVisualStyleBackColor = false;
			this.Taste_butGanzeSeiteLoeschen.Click += new System.EventHandler(this.Taste_butGanzeSeiteLoeschen_Click);
			//
			// Taste_butPluWahl1
			//
			this.Taste_butPluWahl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_butPluWahl1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Taste_butPluWahl1.Location = new System.Drawing.Point(351, 248);
			this.Taste_butPluWahl1.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_butPluWahl1.Name = "Taste_butPluWahl1";
			this.Taste_butPluWahl1.Size = new System.Drawing.Size(88, 40);
			this.Taste_butPluWahl1.TabIndex = 63;
			this.Taste_butPluWahl1.Text = "PLU Wahl ↓";
			this.Taste_butPluWahl1.UseVisualStyleBackColor = false;
			this.Taste_butPluWahl1.Click += new System.EventHandler(this.Taste_butPluWahl_Click);
			//
			// Taste_chNurChef
			//
			this.Taste_chNurChef.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chNurChef.Location = new System.Drawing.Point(299, 65);
			this.Taste_chNurChef.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_chNurChef.Name = "Taste_chNurChef";
			this.Taste_chNurChef.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Taste_chNurChef.Size = new System.Drawing.Size(117, 26);
			this.Taste_chNurChef.TabIndex = 62;
			this.Taste_chNurChef.Text = "Nur Chef";
			this.Taste_chNurChef.UseVisualStyleBackColor = true;
			this.Taste_chNurChef.CheckedChanged += new System.EventHandler(this.Taste_chNurChef_CheckedChanged);
			this.Taste_chNurChef.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_chNurChef_MouseDown);
			//
			// Taste_butTyp
			//
			this.Taste_butTyp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_butTyp.Location = new System.Drawing.Point(138, 209);
			this.Taste_butTyp.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_butTyp.Name = "Taste_butTyp";
			this.Taste_butTyp.Size = new System.Drawing.Size(65, 35);
			this.Taste_butTyp.TabIndex = 60;
			this.Taste_butTyp.Text = "Typ";
			this.Taste_butTyp.UseVisualStyleBackColor = false;
			this.Taste_butTyp.Click += new System.EventHandler(this.Taste_butTyp_Click);
			//
			// Taste_butGanzeSeiteFarbe
			//
			this.Taste_butGanzeSeiteFarbe.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_butGanzeSeiteFarbe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Taste_butGanzeSeiteFarbe.Location = new System.Drawing.Point(209, 209);
			this.Taste_butGanzeSeiteFarbe.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_butGanzeSeiteFarbe.Name = "Taste_butGanzeSeiteFarbe";
			this.Taste_butGanzeSeiteFarbe.Size = new System.Drawing.Size(65, 35);
			this.Taste_butGanzeSeiteFarbe.TabIndex = 59;
			this.Taste_butGanzeSeiteFarbe.Text = "Farbe";
			this.Taste_butGanzeSeiteFarbe.UseVisualStyleBackColor = false;
			this.Taste_butGanzeSeiteFarbe.Click += new System.EventHandler(this.Taste_butGanzeSeiteCol_Click);
			//
			// Taste_chAbrundung
			//
			this.Taste_chAbrundung.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chAbrundung.Location = new System.Drawing.Point(301, 127);
			this.Taste_chAbrundung.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_chAbrundung.Name = "Taste_chAbrundung";
			this.Taste_chAbrundung.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Taste_chAbrundung.Size = new System.Drawing.Size(116, 22);
			this.Taste_chAbrundung.TabIndex = 53;
			this.Taste_chAbrundung.Text = "Gerundet";
			this.Taste_chAbrundung.UseVisualStyleBackColor = true;
			this.Taste_chAbrundung.CheckedChanged += new System.EventHandler(this.Taste_Gerundet);
			this.Taste_chAbrundung.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_chAbrundung_MouseDown);
			//
			// Taste_chRund
			//
			this.Taste_chRund.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chRund.Location = new System.Drawing.Point(301, 153);
			this.Taste_chRund.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_chRund.Name = "Taste_chRund";
			this.Taste_chRund.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Taste_chRund.Size = new System.Drawing.Size(116, 22);
			this.Taste_chRund.TabIndex = 52;
			this.Taste_chRund.Text = "Rund";
			this.Taste_chRund.UseVisualStyleBackColor = true;
			this.Taste_chRund.CheckedChanged += new System.EventHandler(this.Taste_Rund);
			this.Taste_chRund.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_chRund_MouseDown);
			//
			// Taste_lbGanzeSeite
			//
			this.Taste_lbGanzeSeite.AutoSize = true;
			this.Taste_lbGanzeSeite.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Taste_lbGanzeSeite.Location = new System.Drawing.Point(10, 214);
			this.Taste_lbGanzeSeite.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Taste_lbGanzeSeite.Name = "Taste_lbGanzeSeite";
			this.Taste_lbGanzeSeite.Size = new System.Drawing.Size(111, 36);
			this.Taste_lbGanzeSeite.TabIndex = 58;
			this.Taste_lbGanzeSeite.Text = "Ganze \r\nSeite/Auswahl:";
			//
			// label2
			//
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(108, 179);
			this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(23, 18);
			this.label2.TabIndex = 57;
			this.label2.Text = "X:";
			//
			// Taste_chRand
			//
			this.Taste_chRand.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chRand.Location = new System.Drawing.Point(301, 179);
			this.Taste_chRand.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_chRand.Name = "Taste_chRand";
			this.Taste_chRand.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Taste_chRand.Size = new System.Drawing.Size(116, 22);
			this.Taste_chRand.TabIndex = 51;
			this.Taste_chRand.Text = "Kein Rand";
			this.Taste_chRand.UseVisualStyleBackColor = true;
			this.Taste_chRand.CheckedChanged += new System.EventHandler(this.Taste_KeinRandChanged);
			this.Taste_chRand.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_chRand_MouseDown);
			//
			// label3
			//
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(108, 147);
			this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(23, 18);
			this.label3.TabIndex = 56;
			this.label3.Text = "X:";
			//
			// Taste_lbVerschieben
			//
			this.Taste_lbVerschieben.AutoSize = true;
			this.Taste_lbVerschieben.Location = new System.Drawing.Point(11, 108);
			this.Taste_lbVerschieben.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Taste_lbVerschieben.Name = "Taste_lbVerschieben";
			this.Taste_lbVerschieben.Size = new System.Drawing.Size(99, 18);
			this.Taste_lbVerschieben.TabIndex = 55;
			this.Taste_lbVerschieben.Text = "Verschieben:";
			//
			// Taste_radioFrei
			//
			this.Taste_radioFrei.Appearance = System.Windows.Forms.Appearance.Button;
			this.Taste_radioFrei.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_radioFrei.Location = new System.Drawing.Point(209, 97);
			this.Taste_radioFrei.Name = "Taste_radioFrei";
			this.Taste_radioFrei.Size = new System.Drawing.Size(65, 35);
			this.Taste_radioFrei.TabIndex = 54;
			this.Taste_radioFrei.TabStop = true;
			this.Taste_radioFrei.Text = "Frei";
			this.Taste_radioFrei.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.Taste_radioFrei.UseVisualStyleBackColor = false;
			//
			// Taste_radioRaster
			//
			this.Taste_radioRaster.Appearance = System.Windows.Forms.Appearance.Button;
			this.Taste_radioRaster.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_radioRaster.Location = new System.Drawing.Point(138, 97);
			this.Taste_radioRaster.Name = "Taste_radioRaster";
			this.Taste_radioRaster.Size = new System.Drawing.Size(65, 35);
			this.Taste_radioRaster.TabIndex = 53;
			this.Taste_radioRaster.TabStop = true;
			this.Taste_radioRaster.Text = "Raster";
			this.Taste_radioRaster.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.Taste_radioRaster.UseVisualStyleBackColor = false;
			//
			// Taste_radioFixiert
			//
			this.Taste_radioFixiert.Appearance = System.Windows.Forms.Appearance.Button;
			this.Taste_radioFixiert.Checked = true;
			this.Taste_radioFixiert.Location = new System.Drawing.Point(138, 97);
			this.Taste_radioFixiert.Name = "Taste_radioFixiert";
			this.Taste_radioFixiert.Size = new System.Drawing.Size(65, 35);
			this.Taste_radioFixiert.TabIndex = 52;
			this.Taste_radioFixiert.TabStop = true;
			this.Taste_radioFixiert.Text = "Fixiert";
			this.Taste_radioFixiert.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.Taste_radioFixiert.UseVisualStyleBackColor = true;
			//
			// Taste_butReset
			//
			this.Taste_butReset.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_butReset.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Taste_butReset.Location = new System.Drawing.Point(278, 210);
			this.Taste_butReset.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_butReset.Name = "Taste_butReset";
			this.Taste_butReset.Size = new System.Drawing.Size(65, 50);
			this.Taste_butReset.TabIndex = 51;
			this.Taste_butReset.Text = "Reset\r\nPos.";
			this.Taste_butReset.UseVisualStyleBackColor = false;
			this.Taste_butReset.Click += new System.EventHandler(this.Taste_butReset_Click);
			//
			// Taste_edOffsetY
			//
			this.Taste_edOffsetY.Location = new System.Drawing.Point(218, 176);
			this.Taste_edOffsetY.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_edOffsetY.Name = "Taste_edOffsetY";
			this.Taste_edOffsetY.Size = new System.Drawing.Size(54, 26);
			this.Taste_edOffsetY.TabIndex = 49;
			this.Taste_edOffsetY.TextChanged += new System.EventHandler(this.Taste_edPositionChanged);
			//
			// Taste_lbOffsetY
			//
			this.Taste_lbOffsetY.AutoSize = true;
			this.Taste_lbOffsetY.Location = new System.Drawing.Point(195, 180);
			this.Taste_lbOffsetY.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Taste_lbOffsetY.Name = "Taste_lbOffsetY";
			this.Taste_lbOffsetY.Size = new System.Drawing.Size(20, 18);
			this.Taste_lbOffsetY.TabIndex = 48;
			this.Taste_lbOffsetY.Text = "Y:";
			//
			// Taste_edOffsetX
			//
			this.Taste_edOffsetX.Location = new System.Drawing.Point(138, 176);
			this.Taste_edOffsetX.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_edOffsetX.Name = "Taste_edOffsetX";
			this.Taste_edOffsetX.Size = new System.Drawing.Size(53, 26);
			this.Taste_edOffsetX.TabIndex = 47;
			this.Taste_edOffsetX.TextChanged += new System.EventHandler(this.Taste_edPositionChanged);
			//
			// Taste_lbOffsetX
			//
			this.Taste_lbOffsetX.AutoSize = true;
			this.Taste_lbOffsetX.Location = new System.Drawing.Point(11, 180);
			this.Taste_lbOffsetX.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Taste_lbOffsetX.Name = "Taste_lbOffsetX";
			this.Taste_lbOffsetX.Size = new System.Drawing.Size(64, 18);
			this.Taste_lbOffsetX.TabIndex = 46;
			this.Taste_lbOffsetX.Text = "Versatz:";
			//
			// Taste_edSize_Y
			//
			this.Taste_edSize_Y.Location = new System.Drawing.Point(218, 144);
			this.Taste_edSize_Y.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_edSize_Y.Name = "Taste_edSize_Y";
			this.Taste_edSize_Y.Size = new System.Drawing.Size(54, 26);
			this.Taste_edSize_Y.TabIndex = 36;
			this.Taste_edSize_Y.TextChanged += new System.EventHandler(this.Taste_edSizeChanged);
			this.Taste_edSize_Y.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			//
			// Taste_lbSize_Y
			//
			this.Taste_lbSize_Y.AutoSize = true;
			this.Taste_lbSize_Y.Location = new System.Drawing.Point(195, 148);
			this.Taste_lbSize_Y.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Taste_lbSize_Y.Name = "Taste_lbSize_Y";
			this.Taste_lbSize_Y.Size = new System.Drawing.Size(20, 18);
			this.Taste_lbSize_Y.TabIndex = 35;
			this.Taste_lbSize_Y.Text = "Y:";
			//
			// Taste_edSize_X
			//
			this.Taste_edSize_X.Location = new System.Drawing.Point(138, 144);
			this.Taste_edSize_X.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_edSize_X.Name = "Taste_edSize_X";
			this.Taste_edSize_X.Size = new System.Drawing.Size(53, 26);
			this.Taste_edSize_X.TabIndex = 34;
			this.Taste_edSize_X.TextChanged += new System.EventHandler(this.Taste_edSizeChanged);
			this.Taste_edSize_X.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			//
			// Taste_lbSize_X
			//
			this.Taste_lbSize_X.AutoSize = true;
			this.Taste_lbSize_X.Location = new System.Drawing.Point(11, 148);
			this.Taste_lbSize_X.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Taste_lbSize_X.Name = "Taste_lbSize_X";
			this.Taste_lbSize_X.Size = new System.Drawing.Size(56, 18);
			this.Taste_lbSize_X.TabIndex = 33;
			this.Taste_lbSize_X.Text = "Größe:";
			//
			// Taste_chExist
			//
			this.Taste_chExist.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chExist.Location = new System.Drawing.Point(300, 14);
			this.Taste_chExist.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_chExist.Name = "Taste_chExist";
			this.Taste_chExist.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Taste_chExist.Size = new System.Drawing.Size(117, 29);
			this.Taste_chExist.TabIndex = 32;
			this.Taste_chExist.Text = "Vorhanden";
			this.Taste_chExist.UseVisualStyleBackColor = true;
			this.Taste_chExist.CheckedChanged += new System.EventHandler(this.Taste_chAktiv_CheckedChanged);
			//
			// Taste_lbUeberschrift
			//
			this.Taste_lbUeberschrift.AutoSize = true;
			this.Taste_lbUeberschrift.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Taste_lbUeberschrift.Location = new System.Drawing.Point(15, 15);
			this.Taste_lbUeberschrift.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Taste_lbUeberschrift.Name = "Taste_lbUeberschrift";
			this.Taste_lbUeberschrift.Size = new System.Drawing.Size(71, 22);
			this.Taste_lbUeberschrift.TabIndex = 3;
			this.Taste_lbUeberschrift.Text = "Tasten:";
			//
			// Taste_chZiff
			//
			this.Taste_chZiff.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chZiff.Enabled = false;
			this.Taste_chZiff.Location = new System.Drawing.Point(299, 97);
			this.Taste_chZiff.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_chZiff.Name = "Taste_chZiff";
			this.Taste_chZiff.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Taste_chZiff.Size = new System.Drawing.Size(117, 22);
			this.Taste_chZiff.TabIndex = 4;
			this.Taste_chZiff.Text = "Ziffern Block";
			this.Taste_chZiff.UseVisualStyleBackColor = true;
			//
			// Taste_edNummer
			//
			this.Taste_edNummer.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Taste_edNummer.Location = new System.Drawing.Point(89, 15);
			this.Taste_edNummer.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_edNummer.Name = "Taste_edNummer";
			this.Taste_edNummer.Size = new System.Drawing.Size(45, 26);
			this.Taste_edNummer.TabIndex = 22;
			this.Taste_edNummer.TextChanged += new System.EventHandler(this.Taste_edNummer_TextChanged);
			this.Taste_edNummer.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			//
			// Taste_butPrev
			//
			this.Taste_butPrev.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_butPrev.Image = ((System.Drawing.Image)(resources.GetObject("Taste_butPrev.Image")));
			this.Taste_butPrev.Location = new System.Drawing.Point(138, 10);
			this.Taste_butPrev.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_butPrev.Name = "Taste_butPrev";
			this.Taste_butPrev.Size = new System.Drawing.Size(65, 35);
			this.Taste_butPrev.TabIndex = 20;
			this.Taste_butPrev.UseVisualStyleBackColor = false;
			this.Taste_butPrev.Click += new System.EventHandler(this.Dlg_butPrev_Click);
			//
			// Taste_butNext
			//
			this.Taste_butNext.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_butNext.Image = ((System.Drawing.Image)(resources.GetObject("Taste_butNext.Image")));
			this.Taste_butNext.Location = new System.Drawing.Point(207, 10);
			this.Taste_butNext.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_butNext.Name = "Taste_butNext";
			this.Taste_butNext.Size = new System.Drawing.Size(65, 35);
			this.Taste_butNext.TabIndex = 21;
			this.Taste_butNext.UseVisualStyleBackColor = false;
			this.Taste_butNext.Click += new System.EventHandler(this.Dlg_butNext_Click);
			//
			// Taste_chEnable
			//
			this.Taste_chEnable.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chEnable.Location = new System.Drawing.Point(299, 40);
			this.Taste_chEnable.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_chEnable.Name = "Taste_chEnable";
			this.Taste_chEnable.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Taste_chEnable.Size = new System.Drawing.Size(117, 26);
			this.Taste_chEnable.TabIndex = 9;
			this.Taste_chEnable.Text = "Aktiv";
			this.Taste_chEnable.UseVisualStyleBackColor = true;
			this.Taste_chEnable.CheckedChanged += new System.EventHandler(this.Taste_chEnable_CheckedChanged);
			//
			// Taste_lbAnsicht
			//
			this.Taste_lbAnsicht.AutoSize = true;
			this.Taste_lbAnsicht.Location = new System.Drawing.Point(16, 65);
			this.Taste_lbAnsicht.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Taste_lbAnsicht.Name = "Taste_lbAnsicht";
			this.Taste_lbAnsicht.Size = new System.Drawing.Size(63, 18);
			this.Taste_lbAnsicht.TabIndex = 6;
			this.Taste_lbAnsicht.Text = "Ansicht:";
			//
			// Taste_butSchrift
			//
			this.Taste_butSchrift.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Taste_butSchrift.FlatAppearance.BorderColor = System.Drawing.Color.Black;

			this.Taste_butSchrift.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Taste_butSchrift.Location = new System.Drawing.Point(138, 54);
			this.Taste_butSchrift.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_butSchrift.Name = "Taste_butSchrift";
			this.Taste_butSchrift.Size = new System.Drawing.Size(136, 35);
			this.Taste_butSchrift.TabIndex = 8;
			this.Taste_butSchrift.Text = "Schrift";
			this.Taste_butSchrift.UseVisualStyleBackColor = false;
			this.Taste_butSchrift.Click += new System.EventHandler(this.Taste_butSchrift_Click);
			this.Taste_butSchrift.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_butSchrift_MouseDown);
			//
			// Taste_butGanzeSeite
			//
			this.Taste_butGanzeSeite.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_butGanzeSeite.Location = new System.Drawing.Point(138, 248);
			this.Taste_butGanzeSeite.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_butGanzeSeite.Name = "Taste_butGanzeSeite";
			this.Taste_butGanzeSeite.Size = new System.Drawing.Size(65, 35);
			this.Taste_butGanzeSeite.TabIndex = 27;
			this.Taste_butGanzeSeite.Text = "Stil";
			this.Taste_butGanzeSeite.UseVisualStyleBackColor = false;
			this.Taste_butGanzeSeite.Click += new System.EventHandler(this.Taste_butGanzeSeiteStil_Click);
			// 
			// tabTasteTyp
			// 
			this.tabTasteTyp.BackColor = System.Drawing.Color.Cornsilk;
			this.tabTasteTyp.Controls.Add(this.Taste_chNR_LINKS);
			this.tabTasteTyp.Controls.Add(this.Taste_chBEREICH_LISTE);
			this.tabTasteTyp.Controls.Add(this.Taste_chKUNDENTEXT);
			this.tabTasteTyp.Controls.Add(this.Taste_panelZeitHelper);
			this.tabTasteTyp.Controls.Add(this.Taste_chPreisBetrag);
			this.tabTasteTyp.Controls.Add(this.Taste_chFreitext);
			this.tabTasteTyp.Controls.Add(this.Taste_chPLUText);
			this.tabTasteTyp.Controls.Add(this.Taste_lbText);
			this.tabTasteTyp.Controls.Add(this.Taste_edText);
			this.tabTasteTyp.Controls.Add(this.Taste_lstTyp);
			this.tabTasteTyp.Controls.Add(this.label1);
			this.tabTasteTyp.Controls.Add(this.Taste_lbMode);
			this.tabTasteTyp.Controls.Add(this.Taste_edValue);
			this.tabTasteTyp.Controls.Add(this.Taste_butPluWahl);
			this.tabTasteTyp.Location = new System.Drawing.Point(104, 4);
			this.tabTasteTyp.Name = "tabTasteTyp";
			this.tabTasteTyp.Size = new System.Drawing.Size(443, 294);
			this.tabTasteTyp.TabIndex = 6;
			this.tabTasteTyp.Text = "Taste Typ";
			this.tabTasteTyp.Enter += new System.EventHandler(this.tabTasteTyp_Enter);
			//
			// Taste_chNR_LINKS
			//
			this.Taste_chNR_LINKS.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chNR_LINKS.Location = new System.Drawing.Point(306, 218);
			this.Taste_chNR_LINKS.Name = "Taste_chNR_LINKS";
			this.Taste_chNR_LINKS.Size = new System.Drawing.Size(120, 22);
			this.Taste_chNR_LINKS.TabIndex = 58;
			this.Taste_chNR_LINKS.Text = "Bez. Links";
			this.Taste_chNR_LINKS.UseVisualStyleBackColor = true;
			this.Taste_chNR_LINKS.CheckedChanged += new System.EventHandler(this.Taste_chNR_LINKS_CheckedChanged);
			this.Taste_chNR_LINKS.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_chNR_LINKS_MouseDown);
			//
			// Taste_chBEREICH_LISTE
			//
			this.Taste_chBEREICH_LISTE.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chBEREICH_LISTE.Location = new System.Drawing.Point(307, 190);
			this.Taste_chBEREICH_LISTE.Name = "Taste_chBEREICH_LISTE";
			this.Taste_chBEREICH_LISTE.Size = new System.Drawing.Size(120, 22);
			this.Taste_chBEREICH_LISTE.TabIndex = 57;
			this.Taste_chBEREICH_LISTE.Text = "Bereich Liste";
			this.Taste_chBEREICH_LISTE.UseVisualStyleBackColor = true;
			this.Taste_chBEREICH_LISTE.CheckedChanged += new System.EventHandler(this.Taste_chBEREICH_LISTE_CheckedChanged);
			this.Taste_chBEREICH_LISTE.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_chBEREICH_LISTE_MouseDown);
			//
			// Taste_chKUNDENTEXT
			//
			this.Taste_chKUNDENTEXT.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chKUNDENTEXT.Location = new System.Drawing.Point(307, 134);
			this.Taste_chKUNDENTEXT.Name = "Taste_chKUNDENTEXT";
			this.Taste_chKUNDENTEXT.Size = new System.Drawing.Size(120, 22);
			this.Taste_chKUNDENTEXT.TabIndex = 56;
			this.Taste_chKUNDENTEXT.Text = "Kunde Anzeige";
			this.Taste_chKUNDENTEXT.UseVisualStyleBackColor = true;
			this.Taste_chKUNDENTEXT.CheckedChanged += new System.EventHandler(this.Taste_chKUNDENTEXT_CheckedChanged);
			this.Taste_chKUNDENTEXT.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_chKUNDENTEXT_MouseDown);
			//
			// Taste_panelZeitHelper
			//
			this.Taste_panelZeitHelper.BackColor = System.Drawing.Color.Yellow;
			this.Taste_panelZeitHelper.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Taste_panelZeitHelper.Controls.Add(this.Taste_panelZeit_lb);
			this.Taste_panelZeitHelper.Location = new System.Drawing.Point(45, 42);
			this.Taste_panelZeitHelper.Name = "Taste_panelZeitHelper";
			this.Taste_panelZeitHelper.Size = new System.Drawing.Size(255, 88);
			this.Taste_panelZeitHelper.TabIndex = 55;
			//
			// Taste_panelZeit_lb
			//
			this.Taste_panelZeit_lb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.Taste_panelZeit_lb.BackColor = System.Drawing.Color.Yellow;
			this.Taste_panelZeit_lb.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Taste_panelZeit_lb.FormattingEnabled = true;
			this.Taste_panelZeit_lb.ItemHeight = 16;
			this.Taste_panelZeit_lb.Items.AddRange(new object[] {
									"Datum: {0:dd.MM.yyyy}",
									"Zeit: {0:HH:mm:ss} ",
									"Datum-Zeit: {0:dd.MM.yyyy HH:mm:ss}"});
			this.Taste_panelZeit_lb.Location = new System.Drawing.Point(13, 12);
			this.Taste_panelZeit_lb.Name = "Taste_panelZeit_lb";
			this.Taste_panelZeit_lb.Size = new System.Drawing.Size(225, 48);
			this.Taste_panelZeit_lb.TabIndex = 0;
			this.Taste_panelZeit_lb.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Taste_panelZeit_lb_MouseClick);
			//
			// Taste_chPreisBetrag
			//
			this.Taste_chPreisBetrag.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chPreisBetrag.Location = new System.Drawing.Point(307, 162);
			this.Taste_chPreisBetrag.Name = "Taste_chPreisBetrag";
			this.Taste_chPreisBetrag.Size = new System.Drawing.Size(120, 22);
			this.Taste_chPreisBetrag.TabIndex = 54;
			this.Taste_chPreisBetrag.Text = "Betrag Anzeige";
			this.Taste_chPreisBetrag.UseVisualStyleBackColor = true;
			this.Taste_chPreisBetrag.CheckedChanged += new System.EventHandler(this.Taste_chPreisBetrag_CheckedChanged);
			this.Taste_chPreisBetrag.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_chPreisBetrag_MouseDown);
			//
			// Taste_chFreitext
			//
			this.Taste_chFreitext.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chFreitext.Location = new System.Drawing.Point(307, 106);
			this.Taste_chFreitext.Name = "Taste_chFreitext";
			this.Taste_chFreitext.Size = new System.Drawing.Size(120, 22);
			this.Taste_chFreitext.TabIndex = 48;
			this.Taste_chFreitext.Text = "Text - Eingabe";
			this.Taste_chFreitext.UseVisualStyleBackColor = true;
			this.Taste_chFreitext.CheckedChanged += new System.EventHandler(this.Taste_chFreitext_CheckedChanged);
			this.Taste_chFreitext.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_chFreitext_MouseDown);
			//
			// Taste_chPLUText
			//
			this.Taste_chPLUText.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Taste_chPLUText.Location = new System.Drawing.Point(307, 78);
			this.Taste_chPLUText.Name = "Taste_chPLUText";
			this.Taste_chPLUText.Size = new System.Drawing.Size(120, 22);
			this.Taste_chPLUText.TabIndex = 52;
			this.Taste_chPLUText.Text = "Text - Übern.";
			this.Taste_chPLUText.UseVisualStyleBackColor = true;
			this.Taste_chPLUText.CheckedChanged += new System.EventHandler(this.Taste_chTextUebername_CheckedChanged);
			this.Taste_chPLUText.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_chPLUText_MouseDown);
			//
			// Taste_lbText
			//
			this.Taste_lbText.AutoSize = true;
			this.Taste_lbText.Location = new System.Drawing.Point(9, 14);
			this.Taste_lbText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Taste_lbText.Name = "Taste_lbText";
			this.Taste_lbText.Size = new System.Drawing.Size(32, 16);
			this.Taste_lbText.TabIndex = 50;
			this.Taste_lbText.Text = "Text";
			//
			// Taste_edText
			//
			this.Taste_edText.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Taste_edText.Location = new System.Drawing.Point(45, 11);
			this.Taste_edText.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_edText.Name = "Taste_edText";
			this.Taste_edText.Size = new System.Drawing.Size(255, 26);
			this.Taste_edText.TabIndex = 51;
			this.Taste_edText.TextChanged += new System.EventHandler(this.Taste_edText_TextChanged);
			//
			// Taste_lstTyp
			//
			this.Taste_lstTyp.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
			this.Taste_lstTyp.FormattingEnabled = true;
			this.Taste_lstTyp.IntegralHeight = false;
			this.Taste_lstTyp.ItemHeight = 16;
			this.Taste_lstTyp.Location = new System.Drawing.Point(12, 47);
			this.Taste_lstTyp.Name = "Taste_lstTyp";
			this.Taste_lstTyp.Size = new System.Drawing.Size(288, 233);
			this.Taste_lstTyp.TabIndex = 49;
			this.Taste_lstTyp.SelectedIndexChanged += new System.EventHandler(this.Taste_cbTasteTyp_SelectedIndexChanged);
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(314, 52);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(36, 16);
			this.label1.TabIndex = 47;
			this.label1.Text = "Wert";
			//
			// Taste_lbMode
			//
			this.Taste_lbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Taste_lbMode.FormattingEnabled = true;
			this.Taste_lbMode.Location = new System.Drawing.Point(307, 11);
			this.Taste_lbMode.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_lbMode.Name = "Taste_lbMode";
			this.Taste_lbMode.Size = new System.Drawing.Size(132, 24);
			this.Taste_lbMode.TabIndex = 46;
			this.Taste_lbMode.SelectedIndexChanged += new System.EventHandler(this.Taste_lbMode_SelectedIndexChanged);
			this.Taste_lbMode.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_lbMode_MouseDown);
			//
			// Taste_edValue
			//
			this.Taste_edValue.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Taste_edValue.Location = new System.Drawing.Point(355, 47);
			this.Taste_edValue.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_edValue.Name = "Taste_edValue";
			this.Taste_edValue.Size = new System.Drawing.Size(72, 26);
			this.Taste_edValue.TabIndex = 45;
			this.Taste_edValue.TextChanged += new System.EventHandler(this.Taste_edValue_TextChanged);
			this.Taste_edValue.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Taste_edValue_MouseDown);
			//
			// Taste_butPluWahl
			//
			this.Taste_butPluWahl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Taste_butPluWahl.Location = new System.Drawing.Point(330, 249);
			this.Taste_butPluWahl.Margin = new System.Windows.Forms.Padding(2);
			this.Taste_butPluWahl.Name = "Taste_butPluWahl";
			this.Taste_butPluWahl.Size = new System.Drawing.Size(97, 39);
			this.Taste_butPluWahl.TabIndex = 44;
			this.Taste_butPluWahl.Text = "PLU - Wahl ↓";
			this.Taste_butPluWahl.UseVisualStyleBackColor = false;
			this.Taste_butPluWahl.Click += new System.EventHandler(this.Taste_butPluWahl_Click);
			//
			// tabSeite
			//
			this.tabSeite.BackColor = System.Drawing.Color.Cornsilk;
			this.tabSeite.Controls.Add(this.Seite_chListe);
			this.tabSeite.Controls.Add(this.Seite_edKopieVon);
			this.tabSeite.Controls.Add(this.Seite_butKopierenAus);
			this.tabSeite.Controls.Add(this.Seite_lbFarbe);
			this.tabSeite.Controls.Add(this.Seite_chMobile);
			this.tabSeite.Controls.Add(this.Seite_lbFont);
			this.tabSeite.Controls.Add(this.Seite_chFullScreen);
			this.tabSeite.Controls.Add(this.Seite_butBK);
			this.tabSeite.Controls.Add(this.Seite_lbBK);
			this.tabSeite.Controls.Add(this.Seite_edBK);
			this.tabSeite.Controls.Add(this.Seite_chTastClose);
			this.tabSeite.Controls.Add(this.Seite_edOffset);
			this.tabSeite.Controls.Add(this.Seite_edNummer);
			this.tabSeite.Controls.Add(this.Seite_butMoveBack);
			this.tabSeite.Controls.Add(this.Seite_butMovePrev);
			this.tabSeite.Controls.Add(this.Seite_lbMove);
			this.tabSeite.Controls.Add(this.Seite_lbUeberschrift);
			this.tabSeite.Controls.Add(this.Seite_chExist);
			this.tabSeite.Controls.Add(this.Seite_chEnable);
			this.tabSeite.Controls.Add(this.Seite_butPrev);
			this.tabSeite.Controls.Add(this.Seite_butNext);
			this.tabSeite.Controls.Add(this.Seite_lbSpalten);
			this.tabSeite.Controls.Add(this.Seite_edSpalten);
			this.tabSeite.Controls.Add(this.Seite_lbSpaltenMax);
			this.tabSeite.Controls.Add(this.Seite_lbZeilen);
			this.tabSeite.Controls.Add(this.Seite_edZeilen);
			this.tabSeite.Controls.Add(this.Seite_lbZeilenMax);
			this.tabSeite.Controls.Add(this.Seite_lbText);
			this.tabSeite.Controls.Add(this.Seite_edText);
			this.tabSeite.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabSeite.Location = new System.Drawing.Point(104, 4);
			this.tabSeite.Margin = new System.Windows.Forms.Padding(2);
			this.tabSeite.Name = "tabSeite";
			this.tabSeite.Size = new System.Drawing.Size(443, 294);
			this.tabSeite.TabIndex = 2;
			this.tabSeite.Text = "Seite";
			this.tabSeite.Enter += new System.EventHandler(this.tabSeite_Enter);
			//
			// Seite_chListe
			//
			this.Seite_chListe.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Seite_chListe.Location = new System.Drawing.Point(308, 63);
			this.Seite_chListe.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_chListe.Name = "Seite_chListe";
			this.Seite_chListe.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Seite_chListe.Size = new System.Drawing.Size(118, 20);
			this.Seite_chListe.TabIndex = 56;
			this.Seite_chListe.Text = "Liste";
			this.Seite_chListe.UseVisualStyleBackColor = true;
			//
			// Seite_edKopieVon
			//
			this.Seite_edKopieVon.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Seite_edKopieVon.Location = new System.Drawing.Point(373, 257);
			this.Seite_edKopieVon.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_edKopieVon.Name = "Seite_edKopieVon";
			this.Seite_edKopieVon.Size = new System.Drawing.Size(53, 26);
			this.Seite_edKopieVon.TabIndex = 55;
			//
			// Seite_butKopierenAus
			//
			this.Seite_butKopierenAus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Seite_butKopierenAus.Location = new System.Drawing.Point(249, 252);
			this.Seite_butKopierenAus.Name = "Seite_butKopierenAus";
			this.Seite_butKopierenAus.Size = new System.Drawing.Size(119, 35);
			this.Seite_butKopierenAus.TabIndex = 54;
			this.Seite_butKopierenAus.Text = "Kopieren von:";
			this.Seite_butKopierenAus.UseVisualStyleBackColor = false;
			this.Seite_butKopierenAus.Click += new System.EventHandler(this.Seite_butKopierenAus_Click);
			//
			// Seite_lbFarbe
			//
			this.Seite_lbFarbe.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Seite_lbFarbe.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.Seite_lbFarbe.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Seite_lbFarbe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Seite_lbFarbe.Location = new System.Drawing.Point(119, 102);
			this.Seite_lbFarbe.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_lbFarbe.Name = "Seite_lbFarbe";
			this.Seite_lbFarbe.Size = new System.Drawing.Size(100, 35);
			this.Seite_lbFarbe.TabIndex = 53;
			this.Seite_lbFarbe.Text = "Farbe";
			this.Seite_lbFarbe.UseVisualStyleBackColor = false;
			this.Seite_lbFarbe.Click += new System.EventHandler(this.Seite_lbFarbe_Click);
			//
			// Seite_chMobile
			//
			this.Seite_chMobile.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Seite_chMobile.Location = new System.Drawing.Point(291, 135);
			this.Seite_chMobile.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_chMobile.Name = "Seite_chMobile";
			this.Seite_chMobile.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Seite_chMobile.Size = new System.Drawing.Size(135, 20);
			this.Seite_chMobile.TabIndex = 41;
			this.Seite_chMobile.Text = "Mobile Device";
			this.Seite_chMobile.UseVisualStyleBackColor = true;
			//
			// Seite_lbFont
			//
			this.Seite_lbFont.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Seite_lbFont.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Seite_lbFont.Location = new System.Drawing.Point(18, 102);
			this.Seite_lbFont.Name = "Seite_lbFont";
			this.Seite_lbFont.Size = new System.Drawing.Size(93, 35);
			this.Seite_lbFont.TabIndex = 40;
			this.Seite_lbFont.Text = "Schrift";
			this.Seite_lbFont.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.Seite_lbFont.Click += new System.EventHandler(this.Seite_lbFont_Click);
			//
			// Seite_chFullScreen
			//
			this.Seite_chFullScreen.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Seite_chFullScreen.Location = new System.Drawing.Point(308, 87);
			this.Seite_chFullScreen.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_chFullScreen.Name = "Seite_chFullScreen";
			this.Seite_chFullScreen.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Seite_chFullScreen.Size = new System.Drawing.Size(118, 20);
			this.Seite_chFullScreen.TabIndex = 39;
			this.Seite_chFullScreen.Text = "Ganze Seite";
			this.Seite_chFullScreen.UseVisualStyleBackColor = true;
			this.Seite_chFullScreen.CheckedChanged += new System.EventHandler(this.Seite_chFullScreen_CheckedChanged);
			//
			// Seite_butBK
			//
			this.Seite_butBK.FlatAppearance.BorderSize = 0;
			this.Seite_butBK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Seite_butBK.Image = global::Kassa.Properties.Resources.FileOpen24;
			this.Seite_butBK.Location = new System.Drawing.Point(402, 169);
			this.Seite_butBK.Name = "Seite_butBK";
			this.Seite_butBK.Size = new System.Drawing.Size(32, 32);
			this.Seite_butBK.TabIndex = 38;
			this.Seite_butBK.UseVisualStyleBackColor = true;
			this.Seite_butBK.Click += new System.EventHandler(this.Seite_butBK_Click);
			//
			// Seite_lbBK
			//
			this.Seite_lbBK.AutoSize = true;
			this.Seite_lbBK.Location = new System.Drawing.Point(15, 146);
			this.Seite_lbBK.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Seite_lbBK.Name = "Seite_lbBK";
			this.Seite_lbBK.Size = new System.Drawing.Size(39, 18);
			this.Seite_lbBK.TabIndex = 36;
			this.Seite_lbBK.Text = "Bild:";
			//
			// Seite_edBK
			//
			this.Seite_edBK.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Seite_edBK.Location = new System.Drawing.Point(18, 173);
			this.Seite_edBK.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_edBK.Name = "Seite_edBK";
			this.Seite_edBK.Size = new System.Drawing.Size(381, 26);
			this.Seite_edBK.TabIndex = 37;
			//
			// Seite_chTastClose
			//
			this.Seite_chTastClose.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Seite_chTastClose.Location = new System.Drawing.Point(253, 111);
			this.Seite_chTastClose.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_chTastClose.Name = "Seite_chTastClose";
			this.Seite_chTastClose.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Seite_chTastClose.Size = new System.Drawing.Size(173, 20);
			this.Seite_chTastClose.TabIndex = 35;
			this.Seite_chTastClose.Text = "Taste schließt Seite";
			this.Seite_chTastClose.UseVisualStyleBackColor = true;
			//
			// Seite_edOffset
			//
			this.Seite_edOffset.Enabled = false;
			this.Seite_edOffset.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Seite_edOffset.Location = new System.Drawing.Point(249, 257);
			this.Seite_edOffset.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_edOffset.Name = "Seite_edOffset";
			this.Seite_edOffset.Size = new System.Drawing.Size(53, 26);
			this.Seite_edOffset.TabIndex = 33;
			this.Seite_edOffset.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			//
			// Seite_edNummer
			//
			this.Seite_edNummer.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Seite_edNummer.Location = new System.Drawing.Point(89, 15);
			this.Seite_edNummer.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_edNummer.Name = "Seite_edNummer";
			this.Seite_edNummer.Size = new System.Drawing.Size(38, 26);
			this.Seite_edNummer.TabIndex = 31;
			this.Seite_edNummer.TextChanged += new System.EventHandler(this.Seite_edNummer_TextChanged);
			this.Seite_edNummer.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			//
			// Seite_butMoveBack
			//
			this.Seite_butMoveBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Seite_butMoveBack.Enabled = false;
			this.Seite_butMoveBack.Image = ((System.Drawing.Image)(resources.GetObject("Seite_butMoveBack.Image")));
			this.Seite_butMoveBack.Location = new System.Drawing.Point(169, 252);
			this.Seite_butMoveBack.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_butMoveBack.Name = "Seite_butMoveBack";
			this.Seite_butMoveBack.Size = new System.Drawing.Size(50, 35);
			this.Seite_butMoveBack.TabIndex = 29;
			this.Seite_butMoveBack.UseVisualStyleBackColor = false;
			this.Seite_butMoveBack.Click += new System.EventHandler(this.Seite_butMoveBack_Click);
			//
			// Seite_butMovePrev
			//
			this.Seite_butMovePrev.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Seite_butMovePrev.Enabled = false;
			this.Seite_butMovePrev.Image = ((System.Drawing.Image)(resources.GetObject("Seite_butMovePrev.Image")));
			this.Seite_butMovePrev.Location = new System.Drawing.Point(115, 252);
			this.Seite_butMovePrev.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_butMovePrev.Name = "Seite_butMovePrev";
			this.Seite_butMovePrev.Size = new System.Drawing.Size(50, 35);
			this.Seite_butMovePrev.TabIndex = 28;
			this.Seite_butMovePrev.UseVisualStyleBackColor = false;
			this.Seite_butMovePrev.Click += new System.EventHandler(this.Seite_butMovePrev_Click);
			//
			// Seite_lbMove
			//
			this.Seite_lbMove.AutoSize = true;
			this.Seite_lbMove.Enabled = false;
			this.Seite_lbMove.Location = new System.Drawing.Point(16, 260);
			this.Seite_lbMove.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Seite_lbMove.Name = "Seite_lbMove";
			this.Seite_lbMove.Size = new System.Drawing.Size(95, 18);
			this.Seite_lbMove.TabIndex = 27;
			this.Seite_lbMove.Text = "Verschieben";
			this.Seite_lbMove.Visible = false;
			//
			// Seite_lbUeberschrift
			//
			this.Seite_lbUeberschrift.AutoSize = true;
			this.Seite_lbUeberschrift.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Seite_lbUeberschrift.Location = new System.Drawing.Point(16, 16);
			this.Seite_lbUeberschrift.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Seite_lbUeberschrift.Name = "Seite_lbUeberschrift";
			this.Seite_lbUeberschrift.Size = new System.Drawing.Size(59, 22);
			this.Seite_lbUeberschrift.TabIndex = 15;
			this.Seite_lbUeberschrift.Text = "Seite:";
			//
			// Seite_chExist
			//
			this.Seite_chExist.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Seite_chExist.Location = new System.Drawing.Point(308, 16);
			this.Seite_chExist.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_chExist.Name = "Seite_chExist";
			this.Seite_chExist.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Seite_chExist.Size = new System.Drawing.Size(118, 20);
			this.Seite_chExist.TabIndex = 24;
			this.Seite_chExist.Text = "Vorhanden";
			this.Seite_chExist.UseVisualStyleBackColor = true;
			this.Seite_chExist.Click += new System.EventHandler(this.Seite_edDiverse_TextChanged);
			//
			// Seite_chEnable
			//
			this.Seite_chEnable.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Seite_chEnable.Location = new System.Drawing.Point(308, 40);
			this.Seite_chEnable.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_chEnable.Name = "Seite_chEnable";
			this.Seite_chEnable.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Seite_chEnable.Size = new System.Drawing.Size(118, 20);
			this.Seite_chEnable.TabIndex = 23;
			this.Seite_chEnable.Text = "Aktiv";
			this.Seite_chEnable.UseVisualStyleBackColor = true;
			this.Seite_chEnable.Click += new System.EventHandler(this.Seite_edDiverse_TextChanged);
			//
			// Seite_butPrev
			//
			this.Seite_butPrev.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Seite_butPrev.Image = ((System.Drawing.Image)(resources.GetObject("Seite_butPrev.Image")));
			this.Seite_butPrev.Location = new System.Drawing.Point(169, 10);
			this.Seite_butPrev.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_butPrev.Name = "Seite_butPrev";
			this.Seite_butPrev.Size = new System.Drawing.Size(50, 35);
			this.Seite_butPrev.TabIndex = 16;
			this.Seite_butPrev.UseVisualStyleBackColor = false;
			this.Seite_butPrev.Click += new System.EventHandler(this.Dlg_butPrev_Click);
			//
			// Seite_butNext
			//
			this.Seite_butNext.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Seite_butNext.Image = ((System.Drawing.Image)(resources.GetObject("Seite_butNext.Image")));
			this.Seite_butNext.Location = new System.Drawing.Point(223, 10);
			this.Seite_butNext.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_butNext.Name = "Seite_butNext";
			this.Seite_butNext.Size = new System.Drawing.Size(50, 35);
			this.Seite_butNext.TabIndex = 17;
			this.Seite_butNext.UseVisualStyleBackColor = false;
			this.Seite_butNext.Click += new System.EventHandler(this.Dlg_butNext_Click);
			//
			// Seite_lbSpalten
			//
			this.Seite_lbSpalten.AutoSize = true;
			this.Seite_lbSpalten.Location = new System.Drawing.Point(15, 206);
			this.Seite_lbSpalten.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Seite_lbSpalten.Name = "Seite_lbSpalten";
			this.Seite_lbSpalten.Size = new System.Drawing.Size(65, 18);
			this.Seite_lbSpalten.TabIndex = 7;
			this.Seite_lbSpalten.Text = "Spalten:";
			//
			// Seite_edSpalten
			//
			this.Seite_edSpalten.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Seite_edSpalten.Location = new System.Drawing.Point(89, 203);
			this.Seite_edSpalten.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_edSpalten.Name = "Seite_edSpalten";
			this.Seite_edSpalten.Size = new System.Drawing.Size(38, 26);
			this.Seite_edSpalten.TabIndex = 10;
			this.Seite_edSpalten.TextChanged += new System.EventHandler(this.Seite_edDiverse_TextChanged);
			this.Seite_edSpalten.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			//
			// Seite_lbSpaltenMax
			//
			this.Seite_lbSpaltenMax.AutoSize = true;
			this.Seite_lbSpaltenMax.Location = new System.Drawing.Point(131, 206);
			this.Seite_lbSpaltenMax.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Seite_lbSpaltenMax.Name = "Seite_lbSpaltenMax";
			this.Seite_lbSpaltenMax.Size = new System.Drawing.Size(59, 18);
			this.Seite_lbSpaltenMax.TabIndex = 19;
			this.Seite_lbSpaltenMax.Text = "max 10";
			//
			// Seite_lbZeilen
			//
			this.Seite_lbZeilen.AutoSize = true;
			this.Seite_lbZeilen.Location = new System.Drawing.Point(208, 206);
			this.Seite_lbZeilen.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Seite_lbZeilen.Name = "Seite_lbZeilen";
			this.Seite_lbZeilen.Size = new System.Drawing.Size(50, 18);
			this.Seite_lbZeilen.TabIndex = 8;
			this.Seite_lbZeilen.Text = "Zeilen";
			//
			// Seite_edZeilen
			//
			this.Seite_edZeilen.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Seite_edZeilen.Location = new System.Drawing.Point(262, 203);
			this.Seite_edZeilen.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_edZeilen.Name = "Seite_edZeilen";
			this.Seite_edZeilen.Size = new System.Drawing.Size(38, 26);
			this.Seite_edZeilen.TabIndex = 11;
			this.Seite_edZeilen.TextChanged += new System.EventHandler(this.Seite_edDiverse_TextChanged);
			this.Seite_edZeilen.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			//
			// Seite_lbZeilenMax
			//
			this.Seite_lbZeilenMax.AutoSize = true;
			this.Seite_lbZeilenMax.Location = new System.Drawing.Point(305, 206);
			this.Seite_lbZeilenMax.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Seite_lbZeilenMax.Name = "Seite_lbZeilenMax";
			this.Seite_lbZeilenMax.Size = new System.Drawing.Size(50, 18);
			this.Seite_lbZeilenMax.TabIndex = 20;
			this.Seite_lbZeilenMax.Text = "max 6";
			//
			// Seite_lbText
			//
			this.Seite_lbText.AutoSize = true;
			this.Seite_lbText.Location = new System.Drawing.Point(15, 65);
			this.Seite_lbText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Seite_lbText.Name = "Seite_lbText";
			this.Seite_lbText.Size = new System.Drawing.Size(98, 18);
			this.Seite_lbText.TabIndex = 6;
			this.Seite_lbText.Text = "Beschriftung:";
			this.Seite_lbText.Click += new System.EventHandler(this.Seite_lbFont_Click);
			//
			// Seite_edText
			//
			this.Seite_edText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Seite_edText.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Seite_edText.Location = new System.Drawing.Point(119, 63);
			this.Seite_edText.Margin = new System.Windows.Forms.Padding(2);
			this.Seite_edText.Multiline = true;
			this.Seite_edText.Name = "Seite_edText";
			this.Seite_edText.Size = new System.Drawing.Size(181, 27);
			this.Seite_edText.TabIndex = 9;
			this.Seite_edText.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.Seite_edText.TextChanged += new System.EventHandler(this.Seite_edDiverse_TextChanged);
			// 
			// tabSystem
			// 
			this.tabSystem.BackColor = System.Drawing.Color.Cornsilk;
			this.tabSystem.Controls.Add(this.label5);
			this.tabSystem.Controls.Add(this.Split_butDown);
			this.tabSystem.Controls.Add(this.Split_butUp);
			this.tabSystem.Controls.Add(this.Split_butRight);
			this.tabSystem.Controls.Add(this.Split_butLeft);
			this.tabSystem.Controls.Add(this.SysLocal_lbStartPage);
			this.tabSystem.Controls.Add(this.SysLocal_edStartPage);
			this.tabSystem.Controls.Add(this.SysLocal_chSeiteTabLinks);
			this.tabSystem.Controls.Add(this.SysLocal_cbLayout);
			this.tabSystem.Controls.Add(this.SysLocal_lbLayout);
			this.tabSystem.Controls.Add(this.SysLocal_chSeiteTabVorh);
			this.tabSystem.Controls.Add(this.Prog_butKassaFarbe);
			this.tabSystem.Controls.Add(this.Prog_lbKassa);
			this.tabSystem.Controls.Add(this.Ziff_lbMaxZeilen);
			this.tabSystem.Controls.Add(this.Ziff_lbMaxSpalten);
			this.tabSystem.Controls.Add(this.Ziff_lbSpalten);
			this.tabSystem.Controls.Add(this.Ziff_edSpalten);
			this.tabSystem.Controls.Add(this.Ziff_lbZeilen);
			this.tabSystem.Controls.Add(this.Ziff_edZeilen);
			this.tabSystem.Controls.Add(this.Ziff_lbUeberschrift);
			this.tabSystem.Controls.Add(this.Sys_lbUebTabSeiten);
			this.tabSystem.Controls.Add(this.Sys_lbAnzSeiten);
			this.tabSystem.Controls.Add(this.Sys_edAnzSeiten);
			this.tabSystem.Controls.Add(this.Sys_lbAnzMaxSeiten);
			this.tabSystem.Controls.Add(this.Sys_edTabHoehe);
			this.tabSystem.Controls.Add(this.Sys_lbTabHoehe);
			this.tabSystem.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabSystem.Location = new System.Drawing.Point(104, 4);
			this.tabSystem.Margin = new System.Windows.Forms.Padding(2);
			this.tabSystem.Name = "tabSystem";
			this.tabSystem.Size = new System.Drawing.Size(443, 294);
			this.tabSystem.TabIndex = 3;
			this.tabSystem.Text = "Seiten";
			this.tabSystem.Enter += new System.EventHandler(this.tabSystem_Enter);
			//
			// label5
			//
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label5.Location = new System.Drawing.Point(218, 260);
			this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(52, 22);
			this.label5.TabIndex = 143;
			this.label5.Text = "Split:";
			//
			// Split_butDown
			//
			this.Split_butDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Split_butDown.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Split_butDown.Location = new System.Drawing.Point(400, 252);
			this.Split_butDown.Name = "Split_butDown";
			this.Split_butDown.Size = new System.Drawing.Size(35, 35);
			this.Split_butDown.TabIndex = 142;
			this.Split_butDown.Text = "v";
			this.Split_butDown.UseVisualStyleBackColor = false;
			this.Split_butDown.Click += new System.EventHandler(this.Split_butDown_Click);
			//
			// Split_butUp
			//
			this.Split_butUp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Split_butUp.Location = new System.Drawing.Point(359, 252);
			this.Split_butUp.Name = "Split_butUp";
			this.Split_butUp.Size = new System.Drawing.Size(35, 35);
			this.Split_butUp.TabIndex = 141;
			this.Split_butUp.Text = "^";
			this.Split_butUp.UseVisualStyleBackColor = false;
			this.Split_butUp.Click += new System.EventHandler(this.Split_butUp_Click);
			//
			// Split_butRight
			//
			this.Split_butRight.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Split_butRight.Location = new System.Drawing.Point(318, 252);
			this.Split_butRight.Name = "Split_butRight";
			this.Split_butRight.Size = new System.Drawing.Size(35, 35);
			this.Split_butRight.TabIndex = 140;
			this.Split_butRight.Text = ">";
			this.Split_butRight.UseVisualStyleBackColor = false;
			this.Split_butRight.Click += new System.EventHandler(this.Split_butRight_Click);
			//
			// Split_butLeft
			//
			this.Split_butLeft.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Split_butLeft.Location = new System.Drawing.Point(277, 252);
			this.Split_butLeft.Name = "Split_butLeft";
			this.Split_butLeft.Size = new System.Drawing.Size(35, 35);
			this.Split_butLeft.TabIndex = 139;
			this.Split_butLeft.Text = "<";
			this.Split_butLeft.UseVisualStyleBackColor = false;
			this.Split_butLeft.Click += new System.EventHandler(this.Split_butLeft_Click);
			//
			// SysLocal_lbStartPage
			//
			this.SysLocal_lbStartPage.AutoSize = true;
			this.SysLocal_lbStartPage.Location = new System.Drawing.Point(15, 178);
			this.SysLocal_lbStartPage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.SysLocal_lbStartPage.Name = "SysLocal_lbStartPage";
			this.SysLocal_lbStartPage.Size = new System.Drawing.Size(124, 18);
			this.SysLocal_lbStartPage.TabIndex = 137;
			this.SysLocal_lbStartPage.Text = "Start Tab - Seite:";
			//
			// SysLocal_edStartPage
			//
			this.SysLocal_edStartPage.Location = new System.Drawing.Point(146, 175);
			this.SysLocal_edStartPage.MaxLength = 2;
			this.SysLocal_edStartPage.Name = "SysLocal_edStartPage";
			this.SysLocal_edStartPage.Size = new System.Drawing.Size(42, 26);
			this.SysLocal_edStartPage.TabIndex = 138;
			//
			// SysLocal_chSeiteTabLinks
			//
			this.SysLocal_chSeiteTabLinks.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.SysLocal_chSeiteTabLinks.Location = new System.Drawing.Point(273, 221);
			this.SysLocal_chSeiteTabLinks.Name = "SysLocal_chSeiteTabLinks";
			this.SysLocal_chSeiteTabLinks.Size = new System.Drawing.Size(143, 25);
			this.SysLocal_chSeiteTabLinks.TabIndex = 136;
			this.SysLocal_chSeiteTabLinks.Text = "Tabs Links";
			this.SysLocal_chSeiteTabLinks.UseVisualStyleBackColor = true;
			//
			// SysLocal_cbLayout
			//
			this.SysLocal_cbLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SysLocal_cbLayout.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SysLocal_cbLayout.FormattingEnabled = true;
			this.SysLocal_cbLayout.Items.AddRange(new object[] {
									"Normal",
									"Senkrecht 1",
									"Senkrecht 2"});
			this.SysLocal_cbLayout.Location = new System.Drawing.Point(105, 219);
			this.SysLocal_cbLayout.Name = "SysLocal_cbLayout";
			this.SysLocal_cbLayout.Size = new System.Drawing.Size(162, 28);
			this.SysLocal_cbLayout.TabIndex = 135;
			//
			// SysLocal_lbLayout
			//
			this.SysLocal_lbLayout.AutoSize = true;
			this.SysLocal_lbLayout.Location = new System.Drawing.Point(16, 223);
			this.SysLocal_lbLayout.Name = "SysLocal_lbLayout";
			this.SysLocal_lbLayout.Size = new System.Drawing.Size(58, 18);
			this.SysLocal_lbLayout.TabIndex = 134;
			this.SysLocal_lbLayout.Text = "Layout:";
			//
			// SysLocal_chSeiteTabVorh
			//
			this.SysLocal_chSeiteTabVorh.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.SysLocal_chSeiteTabVorh.Location = new System.Drawing.Point(15, 112);
			this.SysLocal_chSeiteTabVorh.Name = "SysLocal_chSeiteTabVorh";
			this.SysLocal_chSeiteTabVorh.Size = new System.Drawing.Size(199, 25);
			this.SysLocal_chSeiteTabVorh.TabIndex = 133;
			this.SysLocal_chSeiteTabVorh.Text = "Tab Seiten vorhanden";
			this.SysLocal_chSeiteTabVorh.UseVisualStyleBackColor = true;

            //
            // Prog_butKassaFarbe
            //
            this.Prog_butKassaFarbe.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Prog_butKassaFarbe.Location = new System.Drawing.Point(105, 253);
            this.Prog_butKassaFarbe.Name = "Prog_butKassaFarbe";
            this.Prog_butKassaFarbe.Size = new System.Drawing.Size(104, 38);
            this.Prog_butKassaFarbe.TabIndex = 46;
            this.Prog_butKassaFarbe.Text = "Hintergrund";
            this.Prog_butKassaFarbe.UseVisualStyleBackColor = true;
            this.Prog_butKassaFarbe.Click += new System.EventHandler(this.Prog_butKassaFarbe_Click);
            //
            // Prog_lbKassa
            //
            this.Prog_lbKassa.AutoSize = true;
            this.Prog_lbKassa.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Prog_lbKassa.Location = new System.Drawing.Point(15, 260);
			this.Prog_lbKassa.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.Prog_lbKassa.Name = "Prog_lbKassa";
			this.Prog_lbKassa.Size = new System.Drawing.Size(68, 22);
			this.Prog_lbKassa.TabIndex = 45;
			this.Prog_lbKassa.Text = "Kassa:";
			//
			// Ziff_lbMaxZeilen
			//
			this.Ziff_lbMaxZeilen.AutoSize = true;
			this.Ziff_lbMaxZeilen.Location = new System.Drawing.Point(372, 44);
			this.Ziff_lbMaxZeilen.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Ziff_lbMaxZeilen.Name = "Ziff_lbMaxZeilen";
			this.Ziff_lbMaxZeilen.Size = new System.Drawing.Size(44, 18);
			this.Ziff_lbMaxZeilen.TabIndex = 43;
			this.Ziff_lbMaxZeilen.Text = "<=20";
			//
			// Ziff_lbMaxSpalten
			//
			this.Ziff_lbMaxSpalten.AutoSize = true;
			this.Ziff_lbMaxSpalten.Location = new System.Drawing.Point(188, 44);
			this.Ziff_lbMaxSpalten.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Ziff_lbMaxSpalten.Name = "Ziff_lbMaxSpalten";
			this.Ziff_lbMaxSpalten.Size = new System.Drawing.Size(44, 18);
			this.Ziff_lbMaxSpalten.TabIndex = 42;
			this.Ziff_lbMaxSpalten.Text = "<=10";
			//
			// Ziff_lbSpalten
			//
			this.Ziff_lbSpalten.AutoSize = true;
			this.Ziff_lbSpalten.Location = new System.Drawing.Point(15, 44);
			this.Ziff_lbSpalten.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Ziff_lbSpalten.Name = "Ziff_lbSpalten";
			this.Ziff_lbSpalten.Size = new System.Drawing.Size(65, 18);
			this.Ziff_lbSpalten.TabIndex = 38;
			this.Ziff_lbSpalten.Text = "Spalten:";
			//
			// Ziff_edSpalten
			//
			this.Ziff_edSpalten.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Ziff_edSpalten.Location = new System.Drawing.Point(146, 41);
			this.Ziff_edSpalten.Margin = new System.Windows.Forms.Padding(2);
			this.Ziff_edSpalten.Name = "Ziff_edSpalten";
			this.Ziff_edSpalten.Size = new System.Drawing.Size(38, 26);
			this.Ziff_edSpalten.TabIndex = 40;
			this.Ziff_edSpalten.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			//
			// Ziff_lbZeilen
			//
			this.Ziff_lbZeilen.AutoSize = true;
			this.Ziff_lbZeilen.Location = new System.Drawing.Point(248, 44);
			this.Ziff_lbZeilen.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Ziff_lbZeilen.Name = "Ziff_lbZeilen";
			this.Ziff_lbZeilen.Size = new System.Drawing.Size(54, 18);
			this.Ziff_lbZeilen.TabIndex = 39;
			this.Ziff_lbZeilen.Text = "Zeilen:";
			//
			// Ziff_edZeilen
			//
			this.Ziff_edZeilen.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Ziff_edZeilen.Location = new System.Drawing.Point(330, 41);
			this.Ziff_edZeilen.Margin = new System.Windows.Forms.Padding(2);
			this.Ziff_edZeilen.Name = "Ziff_edZeilen";
			this.Ziff_edZeilen.Size = new System.Drawing.Size(38, 26);
			this.Ziff_edZeilen.TabIndex = 41;
			this.Ziff_edZeilen.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			//
			// Ziff_lbUeberschrift
			//
			this.Ziff_lbUeberschrift.AutoSize = true;
			this.Ziff_lbUeberschrift.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Ziff_lbUeberschrift.Location = new System.Drawing.Point(15, 10);
			this.Ziff_lbUeberschrift.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Ziff_lbUeberschrift.Name = "Ziff_lbUeberschrift";
			this.Ziff_lbUeberschrift.Size = new System.Drawing.Size(255, 22);
			this.Ziff_lbUeberschrift.TabIndex = 37;
			this.Ziff_lbUeberschrift.Text = "ZiffernTasten - Einstellungen:";
			//
			// Sys_lbUebTabSeiten
			//
			this.Sys_lbUebTabSeiten.AutoSize = true;
			this.Sys_lbUebTabSeiten.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Sys_lbUebTabSeiten.Location = new System.Drawing.Point(15, 87);
			this.Sys_lbUebTabSeiten.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Sys_lbUebTabSeiten.Name = "Sys_lbUebTabSeiten";
			this.Sys_lbUebTabSeiten.Size = new System.Drawing.Size(175, 22);
			this.Sys_lbUebTabSeiten.TabIndex = 36;
			this.Sys_lbUebTabSeiten.Text = "Tab - Einstellungen:";
			//
			// Sys_lbAnzSeiten
			//
			this.Sys_lbAnzSeiten.AutoSize = true;
			this.Sys_lbAnzSeiten.Location = new System.Drawing.Point(15, 145);
			this.Sys_lbAnzSeiten.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Sys_lbAnzSeiten.Name = "Sys_lbAnzSeiten";
			this.Sys_lbAnzSeiten.Size = new System.Drawing.Size(86, 18);
			this.Sys_lbAnzSeiten.TabIndex = 33;
			this.Sys_lbAnzSeiten.Text = "Tab Anzahl:";
			//
			// Sys_edAnzSeiten
			//
			this.Sys_edAnzSeiten.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Sys_edAnzSeiten.Location = new System.Drawing.Point(146, 142);
			this.Sys_edAnzSeiten.Margin = new System.Windows.Forms.Padding(2);
			this.Sys_edAnzSeiten.MaxLength = 3;
			this.Sys_edAnzSeiten.Name = "Sys_edAnzSeiten";
			this.Sys_edAnzSeiten.Size = new System.Drawing.Size(42, 26);
			this.Sys_edAnzSeiten.TabIndex = 34;
			//
			// Sys_lbAnzMaxSeiten
			//
			this.Sys_lbAnzMaxSeiten.AutoSize = true;
			this.Sys_lbAnzMaxSeiten.Location = new System.Drawing.Point(192, 145);
			this.Sys_lbAnzMaxSeiten.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Sys_lbAnzMaxSeiten.Name = "Sys_lbAnzMaxSeiten";
			this.Sys_lbAnzMaxSeiten.Size = new System.Drawing.Size(44, 18);
			this.Sys_lbAnzMaxSeiten.TabIndex = 35;
			this.Sys_lbAnzMaxSeiten.Text = "<=15";
			//
			// Sys_edTabHoehe
			//
			this.Sys_edTabHoehe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Sys_edTabHoehe.Location = new System.Drawing.Point(330, 142);
			this.Sys_edTabHoehe.Margin = new System.Windows.Forms.Padding(2);
			this.Sys_edTabHoehe.MaxLength = 3;
			this.Sys_edTabHoehe.Name = "Sys_edTabHoehe";
			this.Sys_edTabHoehe.Size = new System.Drawing.Size(42, 26);
			this.Sys_edTabHoehe.TabIndex = 26;
			//
			// Sys_lbTabHoehe
			//
			this.Sys_lbTabHoehe.AutoSize = true;
			this.Sys_lbTabHoehe.Location = new System.Drawing.Point(248, 145);
			this.Sys_lbTabHoehe.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.Sys_lbTabHoehe.Name = "Sys_lbTabHoehe";
			this.Sys_lbTabHoehe.Size = new System.Drawing.Size(78, 18);
			this.Sys_lbTabHoehe.TabIndex = 32;
			this.Sys_lbTabHoehe.Text = "Tab Höhe:";
			// 
			// tabDisplay
			// 
			this.tabDisplay.BackColor = System.Drawing.Color.Cornsilk;
			this.tabDisplay.Controls.Add(this.panel26);
			this.tabDisplay.Controls.Add(this.Display_panSchrift);
			this.tabDisplay.Controls.Add(this.SysLocal_chEinzelpreis);
			this.tabDisplay.Controls.Add(this.SysLocal_cbBonListZeilen);
			this.tabDisplay.Controls.Add(this.Display_cbZeilen);
			this.tabDisplay.Controls.Add(this.Display_lbHoehe);
			this.tabDisplay.Controls.Add(this.Display_edHoehe);
			this.tabDisplay.Controls.Add(this.Disp_butBonListFarbeFertig);
			this.tabDisplay.Controls.Add(this.Disp_butDlgButton);
			this.tabDisplay.Controls.Add(this.Disp_butDlgBackground);
			this.tabDisplay.Controls.Add(this.label10);
			this.tabDisplay.Controls.Add(this.SysLocal_lbBonListHoehe);
			this.tabDisplay.Controls.Add(this.SysLocal_edBonlistHoehe);
			this.tabDisplay.Controls.Add(this.Disp_butBonListSelFarbe);
			this.tabDisplay.Controls.Add(this.Disp_butBonListFarbe);
			this.tabDisplay.Controls.Add(this.Disp_butTrainingFarbe);
			this.tabDisplay.Controls.Add(this.Disp_butDisplayFarbe);
			this.tabDisplay.Location = new System.Drawing.Point(104, 4);
			this.tabDisplay.Name = "tabDisplay";
			this.tabDisplay.Size = new System.Drawing.Size(443, 294);
			this.tabDisplay.TabIndex = 7;
			this.tabDisplay.Text = "Display";
			this.tabDisplay.Enter += new System.EventHandler(this.tabDisplay_Enter);
			// 
			// panel26
			// 
			this.panel26.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel26.Controls.Add(this.BonListe_lbSchrift1);
			this.panel26.Controls.Add(this.BonListe_lbSchrift);
			this.panel26.Location = new System.Drawing.Point(17, 117);
			this.panel26.Name = "panel26";
			this.panel26.Size = new System.Drawing.Size(92, 42);
			this.panel26.TabIndex = 73;
			this.panel26.Click += new System.EventHandler(this.Disp_butDisplaySchrift_Click);
			// 
			// BonListe_lbSchrift1
			// 
			this.BonListe_lbSchrift1.AutoSize = true;
			this.BonListe_lbSchrift1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.BonListe_lbSchrift1.Location = new System.Drawing.Point(5, 4);
			this.BonListe_lbSchrift1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.BonListe_lbSchrift1.Name = "BonListe_lbSchrift1";
			this.BonListe_lbSchrift1.Size = new System.Drawing.Size(52, 19);
			this.BonListe_lbSchrift1.TabIndex = 51;
			this.BonListe_lbSchrift1.Text = "Liste:";
			this.BonListe_lbSchrift1.Click += new System.EventHandler(this.Disp_butDisplaySchrift_Click);
			// 
			// BonListe_lbSchrift
			// 
			this.BonListe_lbSchrift.AutoSize = true;
			this.BonListe_lbSchrift.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.BonListe_lbSchrift.Location = new System.Drawing.Point(6, 23);
			this.BonListe_lbSchrift.Name = "BonListe_lbSchrift";
			this.BonListe_lbSchrift.Size = new System.Drawing.Size(39, 14);
			this.BonListe_lbSchrift.TabIndex = 64;
			this.BonListe_lbSchrift.Text = "Schrift";
			this.BonListe_lbSchrift.Click += new System.EventHandler(this.Disp_butDisplaySchrift_Click);
			// 
			// Display_panSchrift
			// 
			this.Display_panSchrift.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Display_panSchrift.Controls.Add(this.Display_lbSchrift1);
			this.Display_panSchrift.Controls.Add(this.Display_lbSchrift);
			this.Display_panSchrift.Location = new System.Drawing.Point(17, 28);
			this.Display_panSchrift.Name = "Display_panSchrift";
			this.Display_panSchrift.Size = new System.Drawing.Size(92, 42);
			this.Display_panSchrift.TabIndex = 72;
			this.Display_panSchrift.Click += new System.EventHandler(this.Disp_butDisplaySchrift_Click);
			// 
			// Display_lbSchrift1
			// 
			this.Display_lbSchrift1.AutoSize = true;
			this.Display_lbSchrift1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Display_lbSchrift1.Location = new System.Drawing.Point(5, 4);
			this.Display_lbSchrift1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.Display_lbSchrift1.Name = "Display_lbSchrift1";
			this.Display_lbSchrift1.Size = new System.Drawing.Size(72, 19);
			this.Display_lbSchrift1.TabIndex = 47;
			this.Display_lbSchrift1.Text = "Display:";
			this.Display_lbSchrift1.Click += new System.EventHandler(this.Disp_butDisplaySchrift_Click);
			// 
			// Display_lbSchrift
			// 
			this.Display_lbSchrift.AutoSize = true;
			this.Display_lbSchrift.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Display_lbSchrift.Location = new System.Drawing.Point(7, 23);
			this.Display_lbSchrift.Name = "Display_lbSchrift";
			this.Display_lbSchrift.Size = new System.Drawing.Size(39, 14);
			this.Display_lbSchrift.TabIndex = 63;
			this.Display_lbSchrift.Text = "Schrift";
			this.Display_lbSchrift.Click += new System.EventHandler(this.Disp_butDisplaySchrift_Click);
			// 
			// SysLocal_chEinzelpreis
			// 
			this.SysLocal_chEinzelpreis.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.SysLocal_chEinzelpreis.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SysLocal_chEinzelpreis.Location = new System.Drawing.Point(17, 202);
			this.SysLocal_chEinzelpreis.Margin = new System.Windows.Forms.Padding(2);
			this.SysLocal_chEinzelpreis.Name = "SysLocal_chEinzelpreis";
			this.SysLocal_chEinzelpreis.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.SysLocal_chEinzelpreis.Size = new System.Drawing.Size(200, 22);
			this.SysLocal_chEinzelpreis.TabIndex = 71;
			this.SysLocal_chEinzelpreis.Text = "Einzelpreis Anzeige:";
			this.SysLocal_chEinzelpreis.UseVisualStyleBackColor = true;
			// 
			// SysLocal_cbBonListZeilen
			// 
			this.SysLocal_cbBonListZeilen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SysLocal_cbBonListZeilen.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SysLocal_cbBonListZeilen.FormattingEnabled = true;
			this.SysLocal_cbBonListZeilen.Items.AddRange(new object[] {
									"1 zeilig",
									"2 zeilig"});
			this.SysLocal_cbBonListZeilen.Location = new System.Drawing.Point(227, 171);
			this.SysLocal_cbBonListZeilen.Name = "SysLocal_cbBonListZeilen";
			this.SysLocal_cbBonListZeilen.Size = new System.Drawing.Size(115, 26);
			this.SysLocal_cbBonListZeilen.TabIndex = 70;
			// 
			// Display_cbZeilen
			// 
			this.Display_cbZeilen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Display_cbZeilen.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Display_cbZeilen.FormattingEnabled = true;
			this.Display_cbZeilen.Items.AddRange(new object[] {
									"1 zeilig",
									"2 zeilig autom.",
									"2 zeilig"});
			this.Display_cbZeilen.Location = new System.Drawing.Point(227, 79);
			this.Display_cbZeilen.Name = "Display_cbZeilen";
			this.Display_cbZeilen.Size = new System.Drawing.Size(115, 26);
			this.Display_cbZeilen.TabIndex = 69;
			// 
			// Display_lbHoehe
			// 
			this.Display_lbHoehe.AutoSize = true;
			this.Display_lbHoehe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Display_lbHoehe.Location = new System.Drawing.Point(17, 82);
			this.Display_lbHoehe.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.Display_lbHoehe.Name = "Display_lbHoehe";
			this.Display_lbHoehe.Size = new System.Drawing.Size(105, 18);
			this.Display_lbHoehe.TabIndex = 66;
			this.Display_lbHoehe.Text = "Höhe Display:";
			// 
			// Display_edHoehe
			// 
			this.Display_edHoehe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Display_edHoehe.Location = new System.Drawing.Point(175, 79);
			this.Display_edHoehe.MaxLength = 2;
			this.Display_edHoehe.Name = "Display_edHoehe";
			this.Display_edHoehe.Size = new System.Drawing.Size(42, 26);
			this.Display_edHoehe.TabIndex = 67;
			this.Display_edHoehe.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			// 
			// Disp_butBonListFarbeFertig
			// 
			this.Disp_butBonListFarbeFertig.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Disp_butBonListFarbeFertig.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.Disp_butBonListFarbeFertig.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Disp_butBonListFarbeFertig.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Disp_butBonListFarbeFertig.Location = new System.Drawing.Point(227, 117);
			this.Disp_butBonListFarbeFertig.Margin = new System.Windows.Forms.Padding(2);
			this.Disp_butBonListFarbeFertig.Name = "Disp_butBonListFarbeFertig";
			this.Disp_butBonListFarbeFertig.Size = new System.Drawing.Size(100, 42);
			this.Disp_butBonListFarbeFertig.TabIndex = 65;
			this.Disp_butBonListFarbeFertig.Text = "2. Farbe";
			this.Disp_butBonListFarbeFertig.UseVisualStyleBackColor = false;
			this.Disp_butBonListFarbeFertig.Click += new System.EventHandler(this.Disp_butDisplayFarbe_Click);
			// 
			// Disp_butDlgButton
			// 
			this.Disp_butDlgButton.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Disp_butDlgButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.Disp_butDlgButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Disp_butDlgButton.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Disp_butDlgButton.Location = new System.Drawing.Point(227, 246);
			this.Disp_butDlgButton.Margin = new System.Windows.Forms.Padding(2);
			this.Disp_butDlgButton.Name = "Disp_butDlgButton";
			this.Disp_butDlgButton.Size = new System.Drawing.Size(100, 35);
			this.Disp_butDlgButton.TabIndex = 61;
			this.Disp_butDlgButton.Text = "Button";
			this.Disp_butDlgButton.UseVisualStyleBackColor = false;
			this.Disp_butDlgButton.Click += new System.EventHandler(this.Disp_butDialogeFarbe_Click);
			// 
			// Disp_butDlgBackground
			// 
			this.Disp_butDlgBackground.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Disp_butDlgBackground.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.Disp_butDlgBackground.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Disp_butDlgBackground.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Disp_butDlgBackground.Location = new System.Drawing.Point(117, 246);
			this.Disp_butDlgBackground.Margin = new System.Windows.Forms.Padding(2);
			this.Disp_butDlgBackground.Name = "Disp_butDlgBackground";
			this.Disp_butDlgBackground.Size = new System.Drawing.Size(100, 35);
			this.Disp_butDlgBackground.TabIndex = 60;
			this.Disp_butDlgBackground.Text = "Farbe";
			this.Disp_butDlgBackground.UseVisualStyleBackColor = false;
			this.Disp_butDlgBackground.Click += new System.EventHandler(this.Disp_butDialogeFarbe_Click);
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label10.Location = new System.Drawing.Point(16, 251);
			this.label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(80, 22);
			this.label10.TabIndex = 59;
			this.label10.Text = "Dialoge:";
			// 
			// SysLocal_lbBonListHoehe
			// 
			this.SysLocal_lbBonListHoehe.AutoSize = true;
			this.SysLocal_lbBonListHoehe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SysLocal_lbBonListHoehe.Location = new System.Drawing.Point(17, 174);
			this.SysLocal_lbBonListHoehe.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.SysLocal_lbBonListHoehe.Name = "SysLocal_lbBonListHoehe";
			this.SysLocal_lbBonListHoehe.Size = new System.Drawing.Size(120, 18);
			this.SysLocal_lbBonListHoehe.TabIndex = 57;
			this.SysLocal_lbBonListHoehe.Text = "Höhe Bon-Zeile:";
			// 
			// SysLocal_edBonlistHoehe
			// 
			this.SysLocal_edBonlistHoehe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SysLocal_edBonlistHoehe.Location = new System.Drawing.Point(175, 171);
			this.SysLocal_edBonlistHoehe.MaxLength = 2;
			this.SysLocal_edBonlistHoehe.Name = "SysLocal_edBonlistHoehe";
			this.SysLocal_edBonlistHoehe.Size = new System.Drawing.Size(42, 26);
			this.SysLocal_edBonlistHoehe.TabIndex = 58;
			this.SysLocal_edBonlistHoehe.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edZiffOnly_KeyPress);
			// 
			// Disp_butBonListSelFarbe
			// 
			this.Disp_butBonListSelFarbe.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Disp_butBonListSelFarbe.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.Disp_butBonListSelFarbe.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Disp_butBonListSelFarbe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Disp_butBonListSelFarbe.Location = new System.Drawing.Point(331, 117);
			this.Disp_butBonListSelFarbe.Margin = new System.Windows.Forms.Padding(2);
			this.Disp_butBonListSelFarbe.Name = "Disp_butBonListSelFarbe";
			this.Disp_butBonListSelFarbe.Size = new System.Drawing.Size(100, 42);
			this.Disp_butBonListSelFarbe.TabIndex = 54;
			this.Disp_butBonListSelFarbe.Text = "Auswahl";
			this.Disp_butBonListSelFarbe.UseVisualStyleBackColor = false;
			this.Disp_butBonListSelFarbe.Click += new System.EventHandler(this.Disp_butDisplayFarbe_Click);
			// 
			// Disp_butBonListFarbe
			// 
			this.Disp_butBonListFarbe.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Disp_butBonListFarbe.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.Disp_butBonListFarbe.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Disp_butBonListFarbe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Disp_butBonListFarbe.Location = new System.Drawing.Point(117, 117);
			this.Disp_butBonListFarbe.Margin = new System.Windows.Forms.Padding(2);
			this.Disp_butBonListFarbe.Name = "Disp_butBonListFarbe";
			this.Disp_butBonListFarbe.Size = new System.Drawing.Size(100, 42);
			this.Disp_butBonListFarbe.TabIndex = 52;
			this.Disp_butBonListFarbe.Text = "Farbe";
			this.Disp_butBonListFarbe.UseVisualStyleBackColor = false;
			this.Disp_butBonListFarbe.Click += new System.EventHandler(this.Disp_butDisplayFarbe_Click);
			// 
			// Disp_butTrainingFarbe
			// 
			this.Disp_butTrainingFarbe.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Disp_butTrainingFarbe.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.Disp_butTrainingFarbe.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Disp_butTrainingFarbe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Disp_butTrainingFarbe.Location = new System.Drawing.Point(227, 28);
			this.Disp_butTrainingFarbe.Margin = new System.Windows.Forms.Padding(2);
			this.Disp_butTrainingFarbe.Name = "Disp_butTrainingFarbe";
			this.Disp_butTrainingFarbe.Size = new System.Drawing.Size(100, 42);
			this.Disp_butTrainingFarbe.TabIndex = 50;
			this.Disp_butTrainingFarbe.Text = "Training";
			this.Disp_butTrainingFarbe.UseVisualStyleBackColor = false;
			this.Disp_butTrainingFarbe.Click += new System.EventHandler(this.Disp_butDisplayFarbe_Click);
			// 
			// Disp_butDisplayFarbe
			// 
			this.Disp_butDisplayFarbe.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Disp_butDisplayFarbe.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this.Disp_butDisplayFarbe.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Disp_butDisplayFarbe.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Disp_butDisplayFarbe.Location = new System.Drawing.Point(117, 28);
			this.Disp_butDisplayFarbe.Margin = new System.Windows.Forms.Padding(2);
			this.Disp_butDisplayFarbe.Name = "Disp_butDisplayFarbe";
			this.Disp_butDisplayFarbe.Size = new System.Drawing.Size(100, 42);
			this.Disp_butDisplayFarbe.TabIndex = 48;
			this.Disp_butDisplayFarbe.Text = "Farbe";
			this.Disp_butDisplayFarbe.UseVisualStyleBackColor = false;
			this.Disp_butDisplayFarbe.Click += new System.EventHandler(this.Disp_butDisplayFarbe_Click);
			// 
			// tabFarben
			// 
			this.tabFarben.BackColor = System.Drawing.Color.Cornsilk;
			this.tabFarben.Controls.Add(this.Color_panelRand);
			this.tabFarben.Controls.Add(this.Col_chTransparent);
			this.tabFarben.Controls.Add(this.ButColWahl);
			this.tabFarben.Controls.Add(this.panel_Custom);
			this.tabFarben.Controls.Add(this.panel21);
			this.tabFarben.Controls.Add(this.panel22);
			this.tabFarben.Controls.Add(this.panel23);
			this.tabFarben.Controls.Add(this.panel24);
			this.tabFarben.Controls.Add(this.panel17);
			this.tabFarben.Controls.Add(this.panel18);
			this.tabFarben.Controls.Add(this.panel19);
			this.tabFarben.Controls.Add(this.panel20);
			this.tabFarben.Controls.Add(this.panel13);
			this.tabFarben.Controls.Add(this.panel14);
			this.tabFarben.Controls.Add(this.panel15);
			this.tabFarben.Controls.Add(this.panel16);
			this.tabFarben.Controls.Add(this.panel9);
			this.tabFarben.Controls.Add(this.panel10);
			this.tabFarben.Controls.Add(this.panel11);
			this.tabFarben.Controls.Add(this.panel12);
			this.tabFarben.Controls.Add(this.panel5);
			this.tabFarben.Controls.Add(this.panel1);
			this.tabFarben.Controls.Add(this.Color_08);
			this.tabFarben.Controls.Add(this.Color_04);
			this.tabFarben.Controls.Add(this.panel6);
			this.tabFarben.Controls.Add(this.panel7);
			this.tabFarben.Controls.Add(this.panel8);
			this.tabFarben.Controls.Add(this.panel2);
			this.tabFarben.Controls.Add(this.panel3);
			this.tabFarben.Controls.Add(this.panel4);
			this.tabFarben.Controls.Add(this.Color_07);
			this.tabFarben.Controls.Add(this.Color_03);
			this.tabFarben.Controls.Add(this.Color_06);
			this.tabFarben.Controls.Add(this.Color_02);
			this.tabFarben.Controls.Add(this.Color_05);
			this.tabFarben.Controls.Add(this.Color_01);
			this.tabFarben.Location = new System.Drawing.Point(104, 4);
			this.tabFarben.Name = "tabFarben";
			this.tabFarben.Size = new System.Drawing.Size(443, 294);
			this.tabFarben.TabIndex = 4;
			this.tabFarben.Text = "Farben";
			// 
			// Color_panelRand
			// 
			this.Color_panelRand.Controls.Add(this.radioFarbeRahmen);
			this.Color_panelRand.Controls.Add(this.radioFarbeSchrift);
			this.Color_panelRand.Controls.Add(this.radioFarbeHintergrund);
			this.Color_panelRand.Location = new System.Drawing.Point(11, 7);
			this.Color_panelRand.Name = "Color_panelRand";
			this.Color_panelRand.Size = new System.Drawing.Size(187, 42);
			this.Color_panelRand.TabIndex = 2;
			this.Color_panelRand.Paint += new System.Windows.Forms.PaintEventHandler(this.Color_panelRand_Paint);
			//
			// radioFarbeRahmen
			//
			this.radioFarbeRahmen.Appearance = System.Windows.Forms.Appearance.Button;
			this.radioFarbeRahmen.BackColor = System.Drawing.Color.Transparent;
			this.radioFarbeRahmen.FlatAppearance.BorderSize = 0;
			this.radioFarbeRahmen.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
			this.radioFarbeRahmen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioFarbeRahmen.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioFarbeRahmen.Location = new System.Drawing.Point(126, 2);
			this.radioFarbeRahmen.Name = "radioFarbeRahmen";
			this.radioFarbeRahmen.Size = new System.Drawing.Size(59, 37);
			this.radioFarbeRahmen.TabIndex = 50;
			this.radioFarbeRahmen.Text = "Rand";
			this.radioFarbeRahmen.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.radioFarbeRahmen.UseVisualStyleBackColor = false;
			this.radioFarbeRahmen.CheckedChanged += new System.EventHandler(this.Farbe_RadioChanged);
			this.radioFarbeRahmen.Click += new System.EventHandler(this.Farbe_RadioWahl);
			//
			// radioFarbeSchrift
			//
			this.radioFarbeSchrift.Appearance = System.Windows.Forms.Appearance.Button;
			this.radioFarbeSchrift.BackColor = System.Drawing.Color.Transparent;
			this.radioFarbeSchrift.FlatAppearance.BorderSize = 0;
			this.radioFarbeSchrift.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
			this.radioFarbeSchrift.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioFarbeSchrift.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioFarbeSchrift.Location = new System.Drawing.Point(67, 2);
			this.radioFarbeSchrift.Name = "radioFarbeSchrift";
			this.radioFarbeSchrift.Size = new System.Drawing.Size(59, 37);
			this.radioFarbeSchrift.TabIndex = 1;
			this.radioFarbeSchrift.Text = "Schrift";
			this.radioFarbeSchrift.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.radioFarbeSchrift.UseVisualStyleBackColor = false;
			this.radioFarbeSchrift.CheckedChanged += new System.EventHandler(this.Farbe_RadioChanged);
			this.radioFarbeSchrift.Click += new System.EventHandler(this.Farbe_RadioWahl);
			//
			// radioFarbeHintergrund
			//
			this.radioFarbeHintergrund.Appearance = System.Windows.Forms.Appearance.Button;
			this.radioFarbeHintergrund.BackColor = System.Drawing.Color.Transparent;
			this.radioFarbeHintergrund.Checked = true;
			this.radioFarbeHintergrund.FlatAppearance.BorderSize = 0;
			this.radioFarbeHintergrund.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
			this.radioFarbeHintergrund.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioFarbeHintergrund.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.radioFarbeHintergrund.Location = new System.Drawing.Point(3, 2);
			this.radioFarbeHintergrund.Name = "radioFarbeHintergrund";
			this.radioFarbeHintergrund.Size = new System.Drawing.Size(64, 37);
			this.radioFarbeHintergrund.TabIndex = 0;
			this.radioFarbeHintergrund.TabStop = true;
			this.radioFarbeHintergrund.Text = "Hinter grund";
			this.radioFarbeHintergrund.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.radioFarbeHintergrund.UseVisualStyleBackColor = false;
			this.radioFarbeHintergrund.CheckedChanged += new System.EventHandler(this.Farbe_RadioChanged);
			this.radioFarbeHintergrund.Click += new System.EventHandler(this.Farbe_RadioWahl);
			//
			// Col_chTransparent
			//
			this.Col_chTransparent.Appearance = System.Windows.Forms.Appearance.Button;
			this.Col_chTransparent.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.Col_chTransparent.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Col_chTransparent.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Col_chTransparent.Location = new System.Drawing.Point(268, 7);
			this.Col_chTransparent.Margin = new System.Windows.Forms.Padding(2);
			this.Col_chTransparent.Name = "Col_chTransparent";
			this.Col_chTransparent.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Col_chTransparent.Size = new System.Drawing.Size(69, 42);
			this.Col_chTransparent.TabIndex = 49;
			this.Col_chTransparent.Text = "Trans- parent";
			this.Col_chTransparent.UseVisualStyleBackColor = false;
			this.Col_chTransparent.CheckedChanged += new System.EventHandler(this.Taste_TransparentChanged);
			//
			// ButColWahl
			//
			this.ButColWahl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			this.ButColWahl.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ButColWahl.Location = new System.Drawing.Point(343, 7);
			this.ButColWahl.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.ButColWahl.Name = "ButColWahl";
			this.ButColWahl.Size = new System.Drawing.Size(81, 42);
			this.ButColWahl.TabIndex = 48;
			this.ButColWahl.Text = "Mehr ...";
			this.ButColWahl.UseVisualStyleBackColor = false;
			this.ButColWahl.Click += new System.EventHandler(this.ButColWahl_Click);
			// 
			// panel_Custom
			// 
			this.panel_Custom.BackColor = System.Drawing.Color.White;
			this.panel_Custom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_Custom.Location = new System.Drawing.Point(201, 7);
			this.panel_Custom.Name = "panel_Custom";
			this.panel_Custom.Size = new System.Drawing.Size(61, 42);
			this.panel_Custom.TabIndex = 47;
			this.panel_Custom.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel21
			// 
			this.panel21.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
			this.panel21.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel21.Location = new System.Drawing.Point(370, 234);
			this.panel21.Name = "panel21";
			this.panel21.Size = new System.Drawing.Size(45, 50);
			this.panel21.TabIndex = 45;
			this.panel21.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel22
			// 
			this.panel22.BackColor = System.Drawing.Color.Purple;
			this.panel22.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel22.Location = new System.Drawing.Point(370, 178);
			this.panel22.Name = "panel22";
			this.panel22.Size = new System.Drawing.Size(45, 50);
			this.panel22.TabIndex = 46;
			this.panel22.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel23
			// 
			this.panel23.BackColor = System.Drawing.Color.Fuchsia;
			this.panel23.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel23.Location = new System.Drawing.Point(370, 122);
			this.panel23.Name = "panel23";
			this.panel23.Size = new System.Drawing.Size(45, 50);
			this.panel23.TabIndex = 44;
			this.panel23.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel24
			// 
			this.panel24.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
			this.panel24.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel24.Location = new System.Drawing.Point(370, 66);
			this.panel24.Name = "panel24";
			this.panel24.Size = new System.Drawing.Size(45, 50);
			this.panel24.TabIndex = 43;
			this.panel24.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel17
			// 
			this.panel17.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
			this.panel17.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel17.Location = new System.Drawing.Point(319, 234);
			this.panel17.Name = "panel17";
			this.panel17.Size = new System.Drawing.Size(45, 50);
			this.panel17.TabIndex = 41;
			this.panel17.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel18
			// 
			this.panel18.BackColor = System.Drawing.Color.Navy;
			this.panel18.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel18.Location = new System.Drawing.Point(319, 178);
			this.panel18.Name = "panel18";
			this.panel18.Size = new System.Drawing.Size(45, 50);
			this.panel18.TabIndex = 42;
			this.panel18.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel19
			// 
			this.panel19.BackColor = System.Drawing.Color.Blue;
			this.panel19.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel19.Location = new System.Drawing.Point(319, 122);
			this.panel19.Name = "panel19";
			this.panel19.Size = new System.Drawing.Size(45, 50);
			this.panel19.TabIndex = 40;
			this.panel19.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel20
			// 
			this.panel20.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
			this.panel20.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel20.Location = new System.Drawing.Point(319, 66);
			this.panel20.Name = "panel20";
			this.panel20.Size = new System.Drawing.Size(45, 50);
			this.panel20.TabIndex = 39;
			this.panel20.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel13
			// 
			this.panel13.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.panel13.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel13.Location = new System.Drawing.Point(268, 234);
			this.panel13.Name = "panel13";
			this.panel13.Size = new System.Drawing.Size(45, 50);
			this.panel13.TabIndex = 37;
			this.panel13.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel14
			// 
			this.panel14.BackColor = System.Drawing.Color.Teal;
			this.panel14.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel14.Location = new System.Drawing.Point(268, 178);
			this.panel14.Name = "panel14";
			this.panel14.Size = new System.Drawing.Size(45, 50);
			this.panel14.TabIndex = 38;
			this.panel14.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel15
			// 
			this.panel15.BackColor = System.Drawing.Color.Cyan;
			this.panel15.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel15.Location = new System.Drawing.Point(268, 122);
			this.panel15.Name = "panel15";
			this.panel15.Size = new System.Drawing.Size(45, 50);
			this.panel15.TabIndex = 36;
			this.panel15.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel16
			// 
			this.panel16.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.panel16.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel16.Location = new System.Drawing.Point(268, 66);
			this.panel16.Name = "panel16";
			this.panel16.Size = new System.Drawing.Size(45, 50);
			this.panel16.TabIndex = 35;
			this.panel16.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel9
			// 
			this.panel9.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
			this.panel9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel9.Location = new System.Drawing.Point(217, 234);
			this.panel9.Name = "panel9";
			this.panel9.Size = new System.Drawing.Size(45, 50);
			this.panel9.TabIndex = 33;
			this.panel9.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel10
			// 
			this.panel10.BackColor = System.Drawing.Color.Green;
			this.panel10.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel10.Location = new System.Drawing.Point(217, 178);
			this.panel10.Name = "panel10";
			this.panel10.Size = new System.Drawing.Size(45, 50);
			this.panel10.TabIndex = 34;
			this.panel10.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel11
			// 
			this.panel11.BackColor = System.Drawing.Color.Lime;
			this.panel11.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel11.Location = new System.Drawing.Point(217, 122);
			this.panel11.Name = "panel11";
			this.panel11.Size = new System.Drawing.Size(45, 50);
			this.panel11.TabIndex = 32;
			this.panel11.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel12
			// 
			this.panel12.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
			this.panel12.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel12.Location = new System.Drawing.Point(217, 66);
			this.panel12.Name = "panel12";
			this.panel12.Size = new System.Drawing.Size(45, 50);
			this.panel12.TabIndex = 31;
			this.panel12.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel5
			// 
			this.panel5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
			this.panel5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel5.Location = new System.Drawing.Point(166, 234);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(45, 50);
			this.panel5.TabIndex = 30;
			this.panel5.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Location = new System.Drawing.Point(115, 234);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(45, 50);
			this.panel1.TabIndex = 29;
			this.panel1.Click += new System.EventHandler(this.Farbe_click);
			// 
			// Color_08
			// 
			this.Color_08.BackColor = System.Drawing.Color.Maroon;
			this.Color_08.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Color_08.Location = new System.Drawing.Point(64, 234);
			this.Color_08.Name = "Color_08";
			this.Color_08.Size = new System.Drawing.Size(45, 50);
			this.Color_08.TabIndex = 28;
			this.Color_08.Click += new System.EventHandler(this.Farbe_click);
			// 
			// Color_04
			// 
			this.Color_04.BackColor = System.Drawing.Color.Black;
			this.Color_04.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Color_04.Location = new System.Drawing.Point(13, 234);
			this.Color_04.Name = "Color_04";
			this.Color_04.Size = new System.Drawing.Size(45, 50);
			this.Color_04.TabIndex = 27;
			this.Color_04.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel6
			// 
			this.panel6.BackColor = System.Drawing.Color.Olive;
			this.panel6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel6.Location = new System.Drawing.Point(166, 178);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(45, 50);
			this.panel6.TabIndex = 26;
			this.panel6.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel7
			// 
			this.panel7.BackColor = System.Drawing.Color.Yellow;
			this.panel7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel7.Location = new System.Drawing.Point(166, 122);
			this.panel7.Name = "panel7";
			this.panel7.Size = new System.Drawing.Size(45, 50);
			this.panel7.TabIndex = 25;
			this.panel7.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel8
			// 
			this.panel8.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
			this.panel8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel8.Location = new System.Drawing.Point(166, 66);
			this.panel8.Name = "panel8";
			this.panel8.Size = new System.Drawing.Size(45, 50);
			this.panel8.TabIndex = 24;
			this.panel8.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Location = new System.Drawing.Point(115, 178);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(45, 50);
			this.panel2.TabIndex = 23;
			this.panel2.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
			this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel3.Location = new System.Drawing.Point(115, 122);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(45, 50);
			this.panel3.TabIndex = 22;
			this.panel3.Click += new System.EventHandler(this.Farbe_click);
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
			this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel4.Location = new System.Drawing.Point(115, 66);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(45, 50);
			this.panel4.TabIndex = 21;
			this.panel4.Click += new System.EventHandler(this.Farbe_click);
			// 
			// Color_07
			// 
			this.Color_07.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.Color_07.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Color_07.Location = new System.Drawing.Point(64, 178);
			this.Color_07.Name = "Color_07";
			this.Color_07.Size = new System.Drawing.Size(45, 50);
			this.Color_07.TabIndex = 20;
			this.Color_07.Click += new System.EventHandler(this.Farbe_click);
			// 
			// Color_03
			// 
			this.Color_03.BackColor = System.Drawing.Color.Gray;
			this.Color_03.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Color_03.Location = new System.Drawing.Point(13, 178);
			this.Color_03.Name = "Color_03";
			this.Color_03.Size = new System.Drawing.Size(45, 50);
			this.Color_03.TabIndex = 17;
			this.Color_03.Click += new System.EventHandler(this.Farbe_click);
			// 
			// Color_06
			// 
			this.Color_06.BackColor = System.Drawing.Color.Red;
			this.Color_06.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Color_06.Location = new System.Drawing.Point(64, 122);
			this.Color_06.Name = "Color_06";
			this.Color_06.Size = new System.Drawing.Size(45, 50);
			this.Color_06.TabIndex = 19;
			this.Color_06.Click += new System.EventHandler(this.Farbe_click);
			// 
			// Color_02
			// 
			this.Color_02.BackColor = System.Drawing.Color.Silver;
			this.Color_02.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Color_02.Location = new System.Drawing.Point(13, 122);
			this.Color_02.Name = "Color_02";
			this.Color_02.Size = new System.Drawing.Size(45, 50);
			this.Color_02.TabIndex = 16;
			this.Color_02.Click += new System.EventHandler(this.Farbe_click);
			// 
			// Color_05
			// 
			this.Color_05.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
			this.Color_05.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Color_05.Location = new System.Drawing.Point(64, 66);
			this.Color_05.Name = "Color_05";
			this.Color_05.Size = new System.Drawing.Size(45, 50);
			this.Color_05.TabIndex = 18;
			this.Color_05.Click += new System.EventHandler(this.Farbe_click);
			// 
			// Color_01
			// 
			this.Color_01.BackColor = System.Drawing.Color.White;
			this.Color_01.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Color_01.Location = new System.Drawing.Point(13, 66);
			this.Color_01.Name = "Color_01";
			this.Color_01.Size = new System.Drawing.Size(45, 50);
			this.Color_01.TabIndex = 15;
			this.Color_01.Click += new System.EventHandler(this.Farbe_click);
			// 
			// tabSchrift
			// 
			this.tabSchrift.BackColor = System.Drawing.Color.Cornsilk;
			this.tabSchrift.Controls.Add(this.lbSchriftUeb);
			this.tabSchrift.Controls.Add(this.lstFonts);
			this.tabSchrift.Location = new System.Drawing.Point(104, 4);
			this.tabSchrift.Name = "tabSchrift";
			this.tabSchrift.Size = new System.Drawing.Size(443, 294);
			this.tabSchrift.TabIndex = 5;
			this.tabSchrift.Text = "Schrift";
			// 
			// lbSchriftUeb
			// 
			this.lbSchriftUeb.AutoSize = true;
			this.lbSchriftUeb.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbSchriftUeb.Location = new System.Drawing.Point(13, 9);
			this.lbSchriftUeb.Name = "lbSchriftUeb";
			this.lbSchriftUeb.Size = new System.Drawing.Size(238, 18);
			this.lbSchriftUeb.TabIndex = 4;
			this.lbSchriftUeb.Text = "Tasten- und Seitenschrift Auswahl";
			// 
			// lstFonts
			// 
			this.lstFonts.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.lstFonts.FormattingEnabled = true;
			this.lstFonts.Location = new System.Drawing.Point(16, 40);
			this.lstFonts.Name = "lstFonts";
			this.lstFonts.Size = new System.Drawing.Size(414, 238);
			this.lstFonts.TabIndex = 3;
			this.lstFonts.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstFonts_MouseClick);
			this.lstFonts.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstFonts_DrawItem);
			this.lstFonts.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.lstFonts_MeasureItem);
			// 
			// tabFonts
			// 
			this.tabFonts.BackColor = System.Drawing.Color.Cornsilk;
			this.tabFonts.Controls.Add(this.Font_lstAuswahl);
			this.tabFonts.Controls.Add(this.Font_lbName);
			this.tabFonts.Controls.Add(this.Font_cbName);
			this.tabFonts.Controls.Add(this.Font_lbSize);
			this.tabFonts.Controls.Add(this.Font_edSize);
			this.tabFonts.Controls.Add(this.Font_lbSizePoints);
			this.tabFonts.Controls.Add(this.Font_lbStyle);
			this.tabFonts.Controls.Add(this.Font_cbStyle);
			this.tabFonts.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabFonts.Location = new System.Drawing.Point(104, 4);
			this.tabFonts.Name = "tabFonts";
			this.tabFonts.Size = new System.Drawing.Size(443, 294);
			this.tabFonts.TabIndex = 8;
			this.tabFonts.Text = "Schriften";
			this.tabFonts.Enter += new System.EventHandler(this.tabFonts_Enter);
			// 
			// Font_lstAuswahl
			// 
			this.Font_lstAuswahl.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left));
			this.Font_lstAuswahl.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.Font_lstAuswahl.Font = new System.Drawing.Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
			this.Font_lstAuswahl.FormattingEnabled = true;
			this.Font_lstAuswahl.Location = new System.Drawing.Point(5, 6);
			this.Font_lstAuswahl.Name = "Font_lstAuswahl";
			this.Font_lstAuswahl.Size = new System.Drawing.Size(180, 282);
			this.Font_lstAuswahl.TabIndex = 40;
			this.Font_lstAuswahl.Click += new System.EventHandler(this.Font_lstAuswahl_Click);
			this.Font_lstAuswahl.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.Font_lstAuswahl_DrawItem);
			this.Font_lstAuswahl.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.Font_lstAuswahl_MeasureItem);
			this.Font_lstAuswahl.SelectedIndexChanged += new System.EventHandler(this.Font_lstAuswahl_Click);
			// 
			// Font_lbName
			// 
			this.Font_lbName.AutoSize = true;
			this.Font_lbName.Location = new System.Drawing.Point(191, 21);
			this.Font_lbName.Name = "Font_lbName";
			this.Font_lbName.Size = new System.Drawing.Size(56, 18);
			this.Font_lbName.TabIndex = 33;
			this.Font_lbName.Text = "Schrift:";
			// 
			// Font_cbName
			// 
			this.Font_cbName.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.Font_cbName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Font_cbName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Font_cbName.FormattingEnabled = true;
			this.Font_cbName.Location = new System.Drawing.Point(261, 15);
			this.Font_cbName.Name = "Font_cbName";
			this.Font_cbName.Size = new System.Drawing.Size(167, 27);
			this.Font_cbName.TabIndex = 34;
			this.Font_cbName.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.Font_cbName_DrawItem);
			// 
			// Font_lbSize
			// 
			this.Font_lbSize.AutoSize = true;
			this.Font_lbSize.Location = new System.Drawing.Point(191, 55);
			this.Font_lbSize.Name = "Font_lbSize";
			this.Font_lbSize.Size = new System.Drawing.Size(56, 18);
			this.Font_lbSize.TabIndex = 35;
			this.Font_lbSize.Text = "Größe:";
			// 
			// Font_edSize
			// 
			this.Font_edSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Font_edSize.Location = new System.Drawing.Point(261, 49);
			this.Font_edSize.Name = "Font_edSize";
			this.Font_edSize.Size = new System.Drawing.Size(56, 26);
			this.Font_edSize.TabIndex = 36;
			// 
			// Font_lbSizePoints
			// 
			this.Font_lbSizePoints.AutoSize = true;
			this.Font_lbSizePoints.Location = new System.Drawing.Point(323, 52);
			this.Font_lbSizePoints.Name = "Font_lbSizePoints";
			this.Font_lbSizePoints.Size = new System.Drawing.Size(23, 18);
			this.Font_lbSizePoints.TabIndex = 37;
			this.Font_lbSizePoints.Text = "Pt";
			// 
			// Font_lbStyle
			// 
			this.Font_lbStyle.AutoSize = true;
			this.Font_lbStyle.Location = new System.Drawing.Point(191, 87);
			this.Font_lbStyle.Name = "Font_lbStyle";
			this.Font_lbStyle.Size = new System.Drawing.Size(34, 18);
			this.Font_lbStyle.TabIndex = 38;
			this.Font_lbStyle.Text = "Stil:";
			// 
			// Font_cbStyle
			// 
			this.Font_cbStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Font_cbStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Font_cbStyle.FormattingEnabled = true;
			this.Font_cbStyle.Location = new System.Drawing.Point(261, 81);
			this.Font_cbStyle.Name = "Font_cbStyle";
			this.Font_cbStyle.Size = new System.Drawing.Size(142, 28);
			this.Font_cbStyle.TabIndex = 39;
			// 
			// DlgSetup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Cornsilk;
			this.ClientSize = new System.Drawing.Size(554, 358);
			this.ControlBox = false;
			this.Controls.Add(this.butProgr);
			this.Controls.Add(this.butKeyboard);
			this.Controls.Add(this.butExport);
			this.Controls.Add(this.butMinMax);
			this.Controls.Add(this.tabProg);
			this.Controls.Add(this.butFertig);
			this.Controls.Add(this.butAnwenden);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgSetup";
			this.ShowIcon = false;
			this.Text = "Tasten Programmierung";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DlgSetup_FormClosed);
			this.Load += new System.EventHandler(this.DlgSetup_Load);
			this.VisibleChanged += new System.EventHandler(this.DlgSetup_VisibleChanged);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DlgSetup_KeyDown);
			this.tabProg.ResumeLayout(false);
			this.tabTaste.ResumeLayout(false);
			this.tabTaste.PerformLayout();
			this.tabTasteTyp.ResumeLayout(false);
			this.tabTasteTyp.PerformLayout();
			this.Taste_panelZeitHelper.ResumeLayout(false);
			this.tabSeite.ResumeLayout(false);
			this.tabSeite.PerformLayout();
			this.tabSystem.ResumeLayout(false);
			this.tabSystem.PerformLayout();
			this.tabDisplay.ResumeLayout(false);
			this.tabDisplay.PerformLayout();
			this.panel26.ResumeLayout(false);
			this.panel26.PerformLayout();
			this.Display_panSchrift.ResumeLayout(false);
			this.Display_panSchrift.PerformLayout();
			this.tabFarben.ResumeLayout(false);
			this.Color_panelRand.ResumeLayout(false);
			this.tabSchrift.ResumeLayout(false);
			this.tabSchrift.PerformLayout();
			this.tabFonts.ResumeLayout(false);
			this.tabFonts.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
