namespace Kassa
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using System.Management;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using System.Linq;


    public partial class MainForm : Form
    {

        SplitContainer splitContainerMain;
        SplitContainer splitContainerOben;

        Label Display_lbDisplay;

        ListBox lbBonListe;

        private Button Display_butCLR;
        private Panel panelInaktiv;
        private Label Inaktiv_lbUeb;
        private Panel Info_Kontakt;
        private Label Main_Info_lbVersion;
        private Button List_butExpand;
        private Panel panelTischPlan;
        private Label labelPosition;
        private Label labelPaintPos;
        public bool Main_bBelegListe;
        public bool Main_bListeValid;
        public bool Main_bZiffMode;
        public bool Main_bTraining;
        public bool Main_bSplit;
        public int Main_nPreisEbene;
        public PreisArt Main_PreisExklusiv;
        public StammBediener Main_Kellner;
        private Label lbClose;
        private Label tischplan_lbClose;
        public ExtScreen extScreen;


        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.splitContainerOben = new System.Windows.Forms.SplitContainer();
            this.Display_butCLR = new System.Windows.Forms.Button();
            this.Display_lbDisplay = new System.Windows.Forms.Label();
            this.List_butExpand = new System.Windows.Forms.Button();
            this.lbBonListe = new System.Windows.Forms.ListBox();
            this.panelInaktiv = new System.Windows.Forms.Panel();
            this.Main_Info_lbVersion = new System.Windows.Forms.Label();
            this.lbClose = new System.Windows.Forms.Label();
            this.Info_Kontakt = new System.Windows.Forms.Panel();
            this.Inaktiv_lbUeb = new System.Windows.Forms.Label();
            this.panelTischPlan = new System.Windows.Forms.Panel();
            this.tischplan_lbClose = new System.Windows.Forms.Label();
            this.labelPosition = new System.Windows.Forms.Label();
            this.labelPaintPos = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerOben)).BeginInit();
            this.splitContainerOben.Panel1.SuspendLayout();
            this.splitContainerOben.SuspendLayout();
            this.panelInaktiv.SuspendLayout();
            this.panelTischPlan.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.BackColor = System.Drawing.Color.Cornsilk;
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.BackColor = System.Drawing.Color.Cornsilk;
            this.splitContainerMain.Panel1.Controls.Add(this.splitContainerOben);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.AllowDrop = true;
            this.splitContainerMain.Panel2.BackColor = System.Drawing.Color.Cornsilk;
            this.splitContainerMain.Panel2.DragDrop += new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragDrop);
            this.splitContainerMain.Panel2.DragOver += new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragOver);
            this.splitContainerMain.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaintTabPages);
            this.splitContainerMain.Panel2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.splitContainerMain_Panel2_MouseDown);
            this.splitContainerMain.Panel2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.splitContainerMain_Panel2_MouseMove);
            this.splitContainerMain.Panel2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Panel_MouseUp);
            this.splitContainerMain.Size = new System.Drawing.Size(932, 599);
            this.splitContainerMain.SplitterDistance = 300;
            this.splitContainerMain.TabIndex = 2;
            this.splitContainerMain.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainerMain_SplitterMoved);
            // 
            // splitContainerOben
            // 
            this.splitContainerOben.BackColor = System.Drawing.Color.Cornsilk;
            this.splitContainerOben.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerOben.Location = new System.Drawing.Point(0, 0);
            this.splitContainerOben.Name = "splitContainerOben";
            // 
            // splitContainerOben.Panel1
            // 
            this.splitContainerOben.Panel1.BackColor = System.Drawing.Color.Cornsilk;
            this.splitContainerOben.Panel1.Controls.Add(this.Display_butCLR);
            this.splitContainerOben.Panel1.Controls.Add(this.Display_lbDisplay);
            this.splitContainerOben.Panel1.Controls.Add(this.List_butExpand);
            this.splitContainerOben.Panel1.Controls.Add(this.lbBonListe);
            this.splitContainerOben.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainerOben_Panel1_Paint);
            this.splitContainerOben.Panel1.Resize += new System.EventHandler(this.splitContainerOben_Panel1_Resize);
            // 
            // splitContainerOben.Panel2
            // 
            this.splitContainerOben.Panel2.AllowDrop = true;
            this.splitContainerOben.Panel2.BackColor = System.Drawing.Color.Cornsilk;
            this.splitContainerOben.Panel2.Margin = new System.Windows.Forms.Padding(1);
            this.splitContainerOben.Panel2.Padding = new System.Windows.Forms.Padding(6);
            this.splitContainerOben.Panel2.DragDrop += new System.Windows.Forms.DragEventHandler(this.splitContainerOben_Panel2_DragDrop);
            this.splitContainerOben.Panel2.DragOver += new System.Windows.Forms.DragEventHandler(this.splitContainerOben_Panel2_DragOver);
            this.splitContainerOben.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainerOben_Panel2_Paint);
            this.splitContainerOben.Panel2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.splitContainerOben_Panel2_MouseDown);
            this.splitContainerOben.Panel2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.splitContainerOben_Panel2_MouseMove);
            this.splitContainerOben.Panel2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Panel_MouseUp);
            this.splitContainerOben.Size = new System.Drawing.Size(932, 300);
            this.splitContainerOben.SplitterDistance = 428;
            this.splitContainerOben.TabIndex = 0;
            this.splitContainerOben.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainerOben_SplitterMoved);
            // 
            // Display_butCLR
            // 
            this.Display_butCLR.CausesValidation = false;
            this.Display_butCLR.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Display_butCLR.Image = ((System.Drawing.Image)(resources.GetObject("Display_butCLR.Image")));
            this.Display_butCLR.Location = new System.Drawing.Point(6, 9);
            this.Display_butCLR.Name = "Display_butCLR";
            this.Display_butCLR.Size = new System.Drawing.Size(46, 45);
            this.Display_butCLR.TabIndex = 3;
            this.Display_butCLR.TabStop = false;
            this.Display_butCLR.UseVisualStyleBackColor = false;
            this.Display_butCLR.Click += new System.EventHandler(this.Display_butCLR_Click);
            // 
            // Display_lbDisplay
            // 
            this.Display_lbDisplay.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.Display_lbDisplay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Display_lbDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Display_lbDisplay.Location = new System.Drawing.Point(6, 8);
            this.Display_lbDisplay.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.Display_lbDisplay.Name = "Display_lbDisplay";
            this.Display_lbDisplay.Size = new System.Drawing.Size(421, 46);
            this.Display_lbDisplay.TabIndex = 1;
            this.Display_lbDisplay.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Display_lbDisplay.Click += new System.EventHandler(this.Display_lbDisplay_Click);
            this.Display_lbDisplay.Paint += new System.Windows.Forms.PaintEventHandler(this.labelDisplay_Paint);
            // 
            // List_butExpand
            // 
            this.List_butExpand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.List_butExpand.BackColor = System.Drawing.Color.White;
            this.List_butExpand.CausesValidation = false;
            this.List_butExpand.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.List_butExpand.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.List_butExpand.Location = new System.Drawing.Point(394, 259);
            this.List_butExpand.Name = "List_butExpand";
            this.List_butExpand.Size = new System.Drawing.Size(33, 38);
            this.List_butExpand.TabIndex = 4;
            this.List_butExpand.TabStop = false;
            this.List_butExpand.Text = "↕";
            this.List_butExpand.UseVisualStyleBackColor = false;
            this.List_butExpand.Click += new System.EventHandler(this.List_butExpand_Click);
            // 
            // lbBonListe
            // 
            this.lbBonListe.BorderStyle = System.Windows.Forms.BorderStyle.None;
            // Focus going to the ↕ button (no validation) leaves the list waiting for validation,
            // and Mono then fails to take it out of its split panel (NullReferenceException).
            this.lbBonListe.CausesValidation = false;
            this.lbBonListe.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.lbBonListe.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbBonListe.FormattingEnabled = true;
            this.lbBonListe.IntegralHeight = false;
            this.lbBonListe.Location = new System.Drawing.Point(6, 57);
            this.lbBonListe.Name = "lbBonListe";
            this.lbBonListe.Size = new System.Drawing.Size(421, 240);
            this.lbBonListe.TabIndex = 2;
            this.lbBonListe.Click += new System.EventHandler(this.lbBonListe_Click);
            this.lbBonListe.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lbBonListe_MouseClick);
            this.lbBonListe.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lbBons_DrawItem);
            this.lbBonListe.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.lbBons_MeasureItem);
            this.lbBonListe.DoubleClick += new System.EventHandler(this.lbBonListe_DoubleClick);
            // 
            // panelInaktiv
            // 
            this.panelInaktiv.BackColor = System.Drawing.Color.Wheat;
            this.panelInaktiv.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelInaktiv.BackgroundImage")));
            this.panelInaktiv.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.panelInaktiv.Controls.Add(this.Main_Info_lbVersion);
            this.panelInaktiv.Controls.Add(this.lbClose);
            this.panelInaktiv.Controls.Add(this.Info_Kontakt);
            this.panelInaktiv.Controls.Add(this.Inaktiv_lbUeb);
            this.panelInaktiv.Location = new System.Drawing.Point(279, 104);
            this.panelInaktiv.Name = "panelInaktiv";
            this.panelInaktiv.Size = new System.Drawing.Size(695, 305);
            this.panelInaktiv.TabIndex = 4;
            // 
            // Main_Info_lbVersion
            // 
            this.Main_Info_lbVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Main_Info_lbVersion.AutoSize = true;
            this.Main_Info_lbVersion.Location = new System.Drawing.Point(24, 279);
            this.Main_Info_lbVersion.Name = "Main_Info_lbVersion";
            this.Main_Info_lbVersion.Size = new System.Drawing.Size(35, 13);
            this.Main_Info_lbVersion.TabIndex = 14;
            this.Main_Info_lbVersion.Text = "label1";
            // 
            // lbClose
            // 
            this.lbClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbClose.BackColor = System.Drawing.Color.Transparent;
            this.lbClose.Image = ((System.Drawing.Image)(resources.GetObject("lbClose.Image")));
            this.lbClose.Location = new System.Drawing.Point(630, 5);
            this.lbClose.Name = "lbClose";
            this.lbClose.Size = new System.Drawing.Size(60, 60);
            this.lbClose.TabIndex = 0;
            this.lbClose.Click += new System.EventHandler(this.butClose_Click);
            // 
            // Info_Kontakt
            // 
            this.Info_Kontakt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Info_Kontakt.BackColor = System.Drawing.SystemColors.Window;
            this.Info_Kontakt.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Info_Kontakt.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Info_Kontakt.Location = new System.Drawing.Point(457, 172);
            this.Info_Kontakt.Name = "Info_Kontakt";
            this.Info_Kontakt.Size = new System.Drawing.Size(213, 107);
            this.Info_Kontakt.TabIndex = 12;
            this.Info_Kontakt.Paint += new System.Windows.Forms.PaintEventHandler(this.Info_Kontakt_Paint);
            this.Info_Kontakt.Layout += new System.Windows.Forms.LayoutEventHandler(this.Info_Kontakt_Layout);
            this.Info_Kontakt.Resize += new System.EventHandler(this.Info_Kontakt_Resize);
            // 
            // Inaktiv_lbUeb
            // 
            this.Inaktiv_lbUeb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Inaktiv_lbUeb.BackColor = System.Drawing.Color.Transparent;
            this.Inaktiv_lbUeb.Font = new System.Drawing.Font("Microsoft Sans Serif", 48F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Inaktiv_lbUeb.ForeColor = System.Drawing.Color.White;
            this.Inaktiv_lbUeb.Location = new System.Drawing.Point(0, 44);
            this.Inaktiv_lbUeb.Name = "Inaktiv_lbUeb";
            this.Inaktiv_lbUeb.Size = new System.Drawing.Size(695, 84);
            this.Inaktiv_lbUeb.TabIndex = 0;
            this.Inaktiv_lbUeb.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Inaktiv_lbUeb.Paint += new System.Windows.Forms.PaintEventHandler(this.Inaktiv_lbUeb_Paint);
            // 
            // panelTischPlan
            // 
            this.panelTischPlan.AllowDrop = true;
            this.panelTischPlan.Controls.Add(this.tischplan_lbClose);
            this.panelTischPlan.Controls.Add(this.labelPosition);
            this.panelTischPlan.Controls.Add(this.labelPaintPos);
            this.panelTischPlan.Location = new System.Drawing.Point(29, 57);
            this.panelTischPlan.Name = "panelTischPlan";
            this.panelTischPlan.Size = new System.Drawing.Size(359, 232);
            this.panelTischPlan.TabIndex = 5;
            this.panelTischPlan.Visible = false;
            this.panelTischPlan.DragDrop += new System.Windows.Forms.DragEventHandler(this.panelTischPlan_DragDrop);
            this.panelTischPlan.DragOver += new System.Windows.Forms.DragEventHandler(this.panelTischPlan_DragOver);
            this.panelTischPlan.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTischPlan_Paint);
            this.panelTischPlan.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelTischPlan_MouseDown);
            this.panelTischPlan.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelTischPlan_MouseMove);
            this.panelTischPlan.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Panel_MouseUp);
            // 
            // tischplan_lbClose
            // 
            this.tischplan_lbClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tischplan_lbClose.BackColor = System.Drawing.Color.Transparent;
            this.tischplan_lbClose.Image = ((System.Drawing.Image)(resources.GetObject("tischplan_lbClose.Image")));
            this.tischplan_lbClose.Location = new System.Drawing.Point(305, 0);
            this.tischplan_lbClose.Name = "tischplan_lbClose";
            this.tischplan_lbClose.Size = new System.Drawing.Size(54, 54);
            this.tischplan_lbClose.TabIndex = 16;
            this.tischplan_lbClose.Click += new System.EventHandler(this.tischplan_butClose_Click);
            // 
            // labelPosition
            // 
            this.labelPosition.AutoSize = true;
            this.labelPosition.Location = new System.Drawing.Point(0, 0);
            this.labelPosition.Name = "labelPosition";
            this.labelPosition.Size = new System.Drawing.Size(35, 13);
            this.labelPosition.TabIndex = 5;
            this.labelPosition.Text = "label1";
            this.labelPosition.Visible = false;
            // 
            // labelPaintPos
            // 
            this.labelPaintPos.AutoSize = true;
            this.labelPaintPos.Location = new System.Drawing.Point(0, 50);
            this.labelPaintPos.Name = "labelPaintPos";
            this.labelPaintPos.Size = new System.Drawing.Size(35, 13);
            this.labelPaintPos.TabIndex = 15;
            this.labelPaintPos.Text = "label1";
            this.labelPaintPos.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Cornsilk;
            this.ClientSize = new System.Drawing.Size(932, 599);
            this.Controls.Add(this.panelTischPlan);
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.panelInaktiv);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.Text = "Kassa";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.ResizeBegin += new System.EventHandler(this.MainForm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.MainForm_ResizeEnd);
            this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            this.Move += new System.EventHandler(this.MainForm_SizeChanged);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.splitContainerOben.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerOben)).EndInit();
            this.splitContainerOben.ResumeLayout(false);
            this.panelInaktiv.ResumeLayout(false);
            this.panelInaktiv.PerformLayout();
            this.panelTischPlan.ResumeLayout(false);
            this.panelTischPlan.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Aktion vor Abarbeitung in die Kasse kopieren
        /// </summary>
        //------------------------------------------------
        KassaAktion FillAktion()
        {
            AktionMutex.WaitOne();
            KassaAktion akt = new KassaAktion();

            akt.LogonOK = "";
            akt.bIsMobile = false;
            akt.bAktiv = Main_bAktiv;
            akt.KeyNum = -1;
            akt.KeyIsZiff = false;
            akt.KeyID = KEY.ID.none;
            akt.bStartSeite = false;
            akt.nStartSeite = 0;
            akt.bTraining = this.Main_bTraining;
            akt.bSplit = this.Main_bSplit;
            akt.nPreisEbene = this.Main_nPreisEbene;
            akt.strPreisEbene = this.Main_strPreisEbene;
            akt.preisArtExklusiv = this.Main_PreisExklusiv;
            akt.BedNum = this.Main_KellnerNr;
            akt.BedNam = Main_Kellner?.Display;
            akt.VK = String.Format("++V{0}", Globals.StammDaten.VK_Stelle);
            akt.bereich = new Bereich(this.Main_bereich);
            akt.bZiffMode = Main_bZiffMode;
            akt.DisplayR = Display_Text;
            akt.bakDisplay = Display_Text;
            akt.Display2R = Display_Text2right;
            akt.Display2L = Display_Text2left;
            akt.DisplayExt?.Clear();
            akt.nDispStatusIndikator = 0;
            akt.MsgBox = "";
            akt.bIsBelegListe = Main_bBelegListe;
            akt.bIsListeValid = Main_bListeValid;
            akt.SelIndex = lbBonListe.SelectedIndex;
            akt.BonList = new BonListe(lbBonListe.Items, false, false);
            lbBonListe.Items.Clear();
            akt.StoList = null;
            akt.dlgArt = KassaAktion.DialogArt.none;
            akt.strDlgResult = "";
            akt.nECR_Tip = 0;
            akt.strECR_TxId = "";
            akt.strDlgMerchant = "";
            akt.bDlgReturn = true;
            akt.strTemp = "";
            akt.StoResult = KassaAktion.StornoResult.Cancel;
            akt.mobile = null;
            return (akt);
        }
        //------------------------------------------------
        void FillFromAktion(KassaAktion akt)
        {
            try
            {
                _FillFromAktion(akt);
            }
            catch (Exception ex)
            {
                Globals.KassaLog.Error("MainForm.Function.cs FillFromAktion: - " + ex.Message);
            }
            AktionMutex.ReleaseMutex();
        }
        //------------------------------------------------
        void _FillFromAktion(KassaAktion akt)
        {
            if (akt == null)
            {
                Main_KellnerNr = 0;
                Main_bTraining = false;
                return;
            }
            Main_bAktiv = !Globals.IsPlus() || akt.bAktiv || (!Globals.StammDaten.KellPflicht && !Globals.StammDaten.SperrSchirm && Globals.StammDaten.BonPWD.Length == 0);
            DisplayWrite(akt.DisplayR, true, "", false);

            DisplayWrite2 ( akt.Display2L, akt.Display2R );

            if (akt.bStartSeite)
            {
                if (akt.nStartSeite == 0)
                {
                    SetupSeiteSaveCallback(Globals.StammDaten.StartSeite - 1);
                }
                else
                {
                    SetupSeiteSaveCallback(akt.nStartSeite - 1);
                }
                akt.bStartSeite = false;
            }
            Main_bAktiv = !Globals.IsPlus() || akt.bAktiv || (!Globals.StammDaten.KellPflicht && !Globals.StammDaten.SperrSchirm && Globals.StammDaten.BonPWD.Length == 0);
            Main_bTraining = akt.bTraining;
            Main_bSplit = akt.bSplit;
            Main_nPreisEbene = akt.nPreisEbene;
            Main_strPreisEbene = akt.strPreisEbene;
            Main_PreisExklusiv = akt.preisArtExklusiv;
            if (akt.BedNum > 0)
            {
                Main_Kellner = Globals.StammDaten.getStammKellner ( akt.BedNum, false, true );
            }
            else
            {
                Main_Kellner = null;
            }
            Main_KellnerNr = akt.BedNum;
            Main_bereich.Copy(akt.bereich);
            Main_bZiffMode = akt.bZiffMode;
            Main_bZiffMode = false;
            if (akt.DisplayExt != null)
            {
                Globals.Display?.Clear(StammDisplay.DispType.Kunden);
                for (int pos = 0; pos < akt.DisplayExt.Count(); pos++)
                {
                    Globals.Display?.WriteBonLine(StammDisplay.DispType.Kunden, pos, akt.DisplayExt[pos], "", akt.nDispStatusIndikator);
                    extScreen?.Write("", akt.DisplayExt[pos], pos == 0 ? false : true);
                }
            }
            if (akt.bIsListeValid)
            {
                Globals.Display?.WriteBonList(StammDisplay.DispType.Kunden, akt.DisplayExt?.Count() ?? 0, akt.BonList);
                extScreen?.WriteBonlist(akt.BonList);
            }
            lbBonListe.Items.Clear();
            lbBonListe.SelectedIndex = -1;
            Main_bBelegListe = akt.bIsBelegListe;
            Main_bListeValid = akt.bIsListeValid;
            if (akt.BonList != null
             && akt.BonList?.Count > 0)
            {
                akt.BonList.ForEach(delegate (Bon bon)
                {
                    lbBonListe.Items.Add(bon);
                });

                if (akt.SelIndex >= 0 && akt.SelIndex < lbBonListe.Items.Count)
                {
                    lbBonListe.SelectedIndex = akt.SelIndex;
                }
            }
            splitContainerMain.Panel1.Invalidate();
            splitContainerMain.Panel2.Invalidate();
            splitContainerOben.Panel2.Invalidate();
            Display_lbDisplay.Invalidate();
            if (!String.IsNullOrEmpty(akt.strSwitchPanel))
            {
                switchPanel(akt.strSwitchPanel);
            }

            if (!String.IsNullOrEmpty(akt.MsgBox))
            {
                MyMessageBox.Show(this, akt.MsgBox, MessageBoxButtons.OK, false);
            }
        }

        /// <summary>
        /// Kassenmodus ändern ( Training aktivieren/deaktivieren )
        /// </summary>
        //-------------------------------------------------------
        bool SetTraining(bool bTrain)
        {
            Globals.AktivLog.Write("Main", "", "TRAINING_Taste", bTrain ? "aktivieren" : "beenden", Main_KellnerNr);

            Main_bTraining = bTrain;
            StammSystem syst = Globals.StammDaten.getStammSystem(Globals.bLocal ? Main_bTraining ? StammSystem.Key.ButtonTrainL : StammSystem.Key.ButtonTechL : Main_bTraining ? StammSystem.Key.ButtonTrain : StammSystem.Key.ButtonTechn, false);
            Display_lbDisplay.BackColor = syst.ctrlColor.BackGround;
            Display_butCLR.BackColor = syst.ctrlColor.BackGround;
            Display_butCLR.FlatAppearance.BorderColor = syst.ctrlColor.Border;
            Display_lbDisplay.Invalidate();
            return Main_bTraining;
        }
        //-------------------------------------------------------
        void OnStorno_ausDlg(object sender, StornoEventArgs arg)
        {
            ListBox lbTemp = ListBoxClear();
            NummerSet(new Bereich(BereichArt.BAR, "", Stamm.BereichName(BereichArt.BAR, true)));
            BonListe SaveBons = new BonListe(arg.bonListe, false, true);
            for (int i = 0; i < SaveBons.Count; i++)
            {
                Bon item = (Bon)SaveBons.Items[i];
                if (item.ZeileArt != Bon.Zeile.BonEnde
                 && item.ZeileArt != Bon.Zeile.BonKurz
                 && item.ZeileArt != Bon.Zeile.Gegeben
                 && item.ZeileArt != Bon.Zeile.CashBack
                 && item.ZeileArt != Bon.Zeile.ZahlArt
                 && item.Text != "Sicherheitseinrichtung ausgefallen")
                {
                    item.BelegNummer = 0;
                    if (Main_bereich.nNum == 0
                    && item.bereich.nNum != 0)
                    {
                        NummerSet(item.bereich);
                    }
                    if (item.ZeileArt == Bon.Zeile.BonEinzel)
                    {
                        item.ZeileArt = Bon.Zeile.BonZeile;
                    }
                    lbTemp.Items.Add(item);
                }
            }
            if (Globals.StammDaten.KellPflicht && StammBediener.IsNullOrEmpty(Main_Kellner))
            {
                DisplayWrite("Kein Bediener", true, "", true);

                Main_bListeValid = false;
                lbTemp.Items.Clear();
                return;
            }
            Main_bListeValid = true;

            Main_bZiffMode = false;
            ShowDisplaySumme(true, true);
        }


        //-------------------------------------------------------
        public bool TASTE_Backup(KEY.ID KeyID, int nValue)
        {
            if (!ListBoxClear(true))
            {
                return false;
            }
            Globals.AktivLog.Write("Main", "", "TASTE_Backup", "", Main_KellnerNr);
            string Path = ( nValue == 2 ) ? (String.IsNullOrEmpty(Globals.iniVar.BackupPathZip) ? "" : Globals.iniVar.BackupPathZip) :
                          (nValue == 1) ? (String.IsNullOrEmpty(Globals.iniVar.BackupPathMon) ? "BAK_MON" : Globals.iniVar.BackupPathMon) : 
                          (nValue == 0) ? (String.IsNullOrEmpty(Globals.iniVar.BackupPath) ? "BAK_TAG" : Globals.iniVar.BackupPath) : 
                          (String.IsNullOrEmpty(Globals.iniVar.BackupOneDrive) ? "" : Globals.iniVar.BackupOneDrive);

            if (Path.Length == 0)
            {
                DisplayWrite("Ungültiger Pfad", true, "", true);
                return false;
            }
            DisplayWrite("Sicherung " + (nValue == 1 ? "Monat" : nValue == 0 ? "Tag" : "EinzelTag") + "...", true, "", true);
            string strErrorPath;
            if (DatenSicherung.CheckBackupPath(this, Path, true, out strErrorPath))
            {
                if (nValue == 0
                 || nValue == 1
                 || nValue == 3)
                {
                    int cnt = DatenSicherung.BackupAll(Globals.ActualStammPath, strErrorPath);
                    DisplayWrite(String.Format("Fertig: {0} Dateien kopiert", cnt), true, "", true);
                }
                else
                {
                    string Basis = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
                    string strZipCmd = System.IO.Path.Combine(Basis, "ZipBackup.cmd");
                    string strZipEXE = System.IO.Path.Combine(Basis, "7za.exe");
                    if (System.IO.File.Exists(strZipCmd)
                     && System.IO.File.Exists(strZipEXE)
                     && !String.IsNullOrEmpty(Globals.iniVar.BackupPathZip)
                     && DatenSicherung.CheckBackupPath(this, Globals.iniVar.BackupPathZip, true, out strErrorPath))
                    {
                        try
                        {
                            Process.Start(strZipCmd, "\"" + strErrorPath + "\",\"" + Globals.ActualStammPath + "\",Taste");
                        }
                        catch (Exception ex)
                        {

                            Globals.KassaLog.ErrorFormat("Taste - Backup ZIP: {0}", ex.Message);
                            DisplayWrite("Sichern: " + ex.Message, true, "", true);
                        }
                    }
                }
            }
            else
            {
                DisplayWrite("Abbuch", true, "", true);
                return false;
            }
            return true;
        }
        //-------------------------------------------------------
    }
}
