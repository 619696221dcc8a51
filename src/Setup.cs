/*
 * Runs the key-programming setup dialog. On load the user can pick which machine's key layout to
 * edit, or a Global or Mobile section, and that layout master data is reloaded. The user selects
 * keys through callbacks that the main layout invokes, and the selection is kept in selTasten,
 * whose first entry feeds the dialog fields. Dialog edits are written back into the master data
 * before the selection or page changes, and drag or resize gestures are turned from pixels into
 * percentages of a reference button rectangle. Apply and close both write every tab back, and
 * close also saves the layout section and reloads the local one.
 */
#pragma warning disable IDE0073
//------------------------------------------------------------------------------
using System;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Kassa
{
    //------------------------------------------------------------------------------
    public partial class DlgSetup : Form
    {
        #region public bool bZiffTaste

        /// <summary>
        /// Reflects the checkbox directly, so it changes as soon as the user toggles it. Together
        /// with a key number it identifies a key, as in new Taste(nTaste - 1, bZiffTaste).
        /// </summary>
        public bool bZiffTaste
        {
            get { return Taste_chZiff.Checked; }
        }
        #endregion // public bool bZiffTaste

        #region TabPage System Paint

        /// <summary>
        /// Owner-draw handler for the tab headers. It paints the strip below the last tab rectangle
        /// in the parent's background, then fills the current tab and draws its caption centred in
        /// the tab rectangle.
        /// </summary>
        private void tabProg_DrawItem(object sender, DrawItemEventArgs e)
        {
            System.Drawing.Graphics g = e.Graphics;
            System.Drawing.Brush textBrush;

            var tc = (TabControl)sender;
            // Takes the colour set from the local system entry when Globals.bLocal is set and from
            // the layout entry otherwise, for the mobile or desktop variant. It may be null, in
            // which case system colours are used below.
            StammSystem sys = Globals.StammDaten.getStammSystem((StammSystem.Key)(Globals.bLocal ? StammSystem.Key.eLocal : StammSystem.Key.eLayout), Globals.bMobile);

            SolidBrush bgBrush = new System.Drawing.SolidBrush(tc.Parent.BackColor);
            // The strip starts at the bottom of the last tab and reaches the control's bottom,
            // with the tab's width, so the area under the tab row takes the parent's background
            // instead of the default.
            Rectangle lastTabRect = tc.GetTabRect(tc.TabPages.Count - 1);
            Rectangle restTabRect = new Rectangle { Location = new Point(lastTabRect.Left, lastTabRect.Bottom), Size = new Size(lastTabRect.Width, tc.Bottom - lastTabRect.Bottom) };

            e.Graphics.FillRectangle(bgBrush, restTabRect);

            System.Windows.Forms.TabPage tabPage = tc.TabPages[e.Index];
            Rectangle tabRect = tc.GetTabRect(e.Index);

            // The comparison is an exact match on the state value, so only a state of Selected
            // with no other flags takes this branch and uses the page's own colours.
            if (e.State == DrawItemState.Selected)
            {
                g.FillRectangle(new System.Drawing.SolidBrush(tabPage.BackColor), e.Bounds);
                textBrush = new System.Drawing.SolidBrush(tabPage.ForeColor);
            }
            else
            {
                // Unselected tabs use the configured control colours, or ControlLight and the
                // event's foreground colour when no system entry exists.
                g.FillRectangle(new System.Drawing.SolidBrush((sys != null) ? sys.ctrlColor.BackGround : System.Drawing.SystemColors.ControlLight), e.Bounds);
                textBrush = new System.Drawing.SolidBrush((sys != null) ? sys.ctrlColor.ForeGround : e.ForeColor);
            }

            System.Drawing.Font tabFont = e.Font;
            System.Drawing.StringFormat stringFlags = new System.Drawing.StringFormat();
            stringFlags.Alignment = System.Drawing.StringAlignment.Center;
            stringFlags.LineAlignment = System.Drawing.StringAlignment.Center;

            // Drawing into the tab rectangle with both alignments set to Center puts the caption
            // in the middle of the header, whatever the tab's size.
            g.DrawString(tabPage.Text, tabFont, textBrush, tabRect, new System.Drawing.StringFormat(stringFlags));
        }
        #endregion // TabPage System Paint

        #region KeyPress nur alle Ziffern und Komma/Punkt

        /// <summary>
        /// Swallows every key except digits, control characters such as Backspace, comma, period
        /// and minus, so bound text boxes only receive numeric input. Pasted text does not pass
        /// through this filter.
        /// </summary>
        private void edZiffOnly_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = !char.IsDigit(e.KeyChar)
                     && !char.IsControl(e.KeyChar)
                     && (e.KeyChar != ',')
                     && (e.KeyChar != '.')
                     && (e.KeyChar != '-');
        }
        #endregion // KeyPress nur alle Ziffern und Komma/Punkt

        #region private fields

        /// <summary>
        /// Stays none until a key has been picked. tabTasteTyp_Enter refreshes the key fields only
        /// once this has been set to Taste.
        /// </summary>
        public LastSelect lastSelect = LastSelect.none;
        private System.Windows.Forms.Button lastDispSelect;
        private System.Drawing.Color colRand = System.Drawing.SystemColors.WindowFrame;
        /// <summary>
        /// The article selection window is created once and then shown again. Its Gewaehlt event is
        /// subscribed only at creation, so reuse adds no duplicate handlers.
        /// </summary>
        private dlgPluWahl fw;

        public MainForm mainForm;
        /// <summary>
        /// Callbacks the layout side invokes. The constructor binds the button, size, page and
        /// display-list delegates to private handlers here. SetupSaveSeite, SetupFertig and
        /// SetupToProg are not bound here, and SetupSaveSeite and SetupFertig are called without a
        /// null check in Load, VisibleChanged and FormClosed, so the creator has to assign them
        /// before showing the dialog.
        /// </summary>
        public SetupHaveButton SetupHaveButton;
        public SetupHaveButtonSize SetupHaveButtonSize;
        public SetupInitButtonSize SetupInitButtonSize;
        public SetupHaveSeite SetupHaveSeite;
        public SetupSaveSeite SetupSaveSeite;
        public SetupHaveDispList SetupHaveDispList;
        public SetupFertig SetupFertig;
        public SetupToProg SetupToProg;

        private bool bTastenValid;
        private ArtikelArt artikelArt;
        private bool bLayoutValid;
        private bool bSeiteValid;
        private bool bDisplayValid;
        private bool bFontValid;
        private int nHeight;
        #endregion

        #region CONSTRUCTOR Dlg

        public List<Taste> selTasten;
        private int nLastFontIndex = -1;
        public int nSeite;
        private int nSystem;
        /// <summary>
        /// While this flag is true, Taste_edNummer_TextChanged ignores text changes, so
        /// programmatic writes to the number field do not change the selection.
        /// </summary>
        private bool bNumChange;

        /// <summary>
        /// Starts with an empty selection list and a page and system index of -1, meaning none
        /// chosen yet. It then wires the delegates the owner uses to report clicks, size changes,
        /// pages and display lists back into this dialog.
        /// </summary>
        public DlgSetup()
        {
            InitializeComponent();
            selTastenInit(null, true);
            nSeite = -1;
            nSystem = -1;

            SetupHaveButton = new SetupHaveButton(TasteCallback);
            SetupInitButtonSize = new SetupInitButtonSize(TasteInitSizeCallback);
            SetupHaveButtonSize = new SetupHaveButtonSize(TasteSizeCallback);
            SetupHaveSeite = new SetupHaveSeite(SeiteCallback);
            SetupHaveDispList = new SetupHaveDispList(DispListCallback);
        }
        #endregion // CONSTRUCTOR Dlg


        #region Move Dialog

        /// <summary>
        /// Windows hit-test message and return codes used by WndProc below.
        /// </summary>
        private const int WM_NCHITTEST = 0x0084;
        private const int HT_CLIENT = 0x1;
        private const int HT_CAPTION = 0x2;

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern IntPtr PostMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

        /// <summary>
        /// Lets the default handling run first, then turns every non-client hit test on the form
        /// into a caption hit. Any part of the form's own surface, borders included, then drags the
        /// window like a title bar. Child controls get their own hit tests and are unaffected.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == WM_NCHITTEST)
            {
                m.Result = (IntPtr)HT_CAPTION;
                return;
            }
        }
        #endregion // Move Dialog

        #region private void setColors()

        /// <summary>
        /// Applies the master-data dialog colour to the form and to each tab page, and gives the
        /// action buttons the master-data button style. It runs again after Apply, so colour edits
        /// show at once.
        /// </summary>
        private void setColors()
        {
            this.BackColor = Globals.StammDaten.DlgBackGroundColor;
            var anz = tabProg.TabPages.Count;
            for (int i = 0; i < anz; i++)
            {
                tabProg.TabPages[i].BackColor = this.BackColor;
            }

            Globals.StammDaten.DlgButtonColor(butAnwenden);
            Globals.StammDaten.DlgButtonColor(butKeyboard);
            Globals.StammDaten.DlgButtonColor(butProgr);
            Globals.StammDaten.DlgButtonColor(butMinMax);
            Globals.StammDaten.DlgButtonColor(butExport);

            Globals.StammDaten.DlgButtonColor(Taste_butPluWahl1);
            Globals.StammDaten.DlgButtonColor(Taste_butPluWahl);
            // The arrow buttons only take the form's background rather than the full button
            // styling.
            Taste_butPrev.BackColor = this.BackColor;
            Taste_butNext.BackColor = this.BackColor;

            Globals.StammDaten.DlgButtonColor(Taste_radioRaster);
            Globals.StammDaten.DlgButtonColor(Taste_radioFrei);
            Globals.StammDaten.DlgButtonColor(Taste_butTyp);
            Globals.StammDaten.DlgButtonColor(Taste_butGanzeSeiteFarbe);
            Globals.StammDaten.DlgButtonColor(Taste_butGanzeSeite);
            Globals.StammDaten.DlgButtonColor(Taste_butGanzeSeiteLoeschen);
            Globals.StammDaten.DlgButtonColor(Taste_butReset);

            Seite_butPrev.BackColor = this.BackColor;
            Seite_butNext.BackColor = this.BackColor;
            Seite_butMovePrev.BackColor = this.BackColor;
            Seite_butMoveBack.BackColor = this.BackColor;
            Globals.StammDaten.DlgButtonColor(Seite_butKopierenAus);

            Globals.StammDaten.DlgButtonColor(Split_butLeft);
            Globals.StammDaten.DlgButtonColor(Split_butRight);
            Globals.StammDaten.DlgButtonColor(Split_butUp);
            Globals.StammDaten.DlgButtonColor(Split_butDown);

            Globals.StammDaten.DlgButtonColor(ButColWahl);
            Globals.StammDaten.DlgButtonColor(Col_chTransparent);
        }
        #endregion // private void setColors()

        #region DlgSetup Load/Show/Closed

        #region Dlg Load

        /// <summary>
        /// Places the dialog 100 pixels right and down from its owner, if there is one, and clears
        /// the validity flags. It fills the font list, then lets the user pick which layout section
        /// to edit when there is more than one choice.
        /// </summary>
        private void DlgSetup_Load(object sender, EventArgs e)
        {
            if (Owner != null)
            {
                Top = Owner.Top + 100;
                Left = Owner.Left + 100;
            }

            bDisplayValid = false;
            bLayoutValid = false;
            bTastenValid = false;
            bSeiteValid = false;

            lstFonts.Items.Clear();
            // Eight font slots, listed as "1. Schrift" to "8. Schrift". lstFonts.SelectedIndex is
            // later set directly from a key's nFont value.
            for (int i = 0; i < 8; i++)
            {
                lstFonts.Items.Add((i + 1).ToString() + ". Schrift");
            }

            var listLocal = Globals.StammDaten.FindLocals();

            // With mobile devices configured, Global and Mobile are added to the front when not
            // already present (case-insensitive). Both are inserted at index 0, so Mobile ends up
            // first and Global second.
            if (Globals.anzMobile > 0)
            {
                if (null == listLocal.Find(s => s.Equals("Global", System.StringComparison.InvariantCultureIgnoreCase)))
                    listLocal.Insert(0, "Global");
            }
            if (Globals.anzMobile > 0)
            {
                if (null == listLocal.Find(s => s.Equals("Mobile", System.StringComparison.InvariantCultureIgnoreCase)))
                    listLocal.Insert(0, "Mobile");
            }

            // A choice is offered only with two or more entries. Cancelling that choice closes the
            // setup dialog with DialogResult.Cancel before anything is reloaded.
            if (listLocal.Count > 1)
            {
                var dlg = new dlgMachineName();
                dlg.lstWahl = listLocal;
                if (DialogResult.OK != dlg.ShowDialog(this))
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }
                if ((dlg.sel != null) && (dlg.sel.Length > 0))
                {
                    Globals.MachineNameTaste = dlg.sel.ToUpper();
                    // Only the Global section switches key data to non-local. Any machine name, or
                    // Mobile, keeps it local. The selection is upper-cased first, and the
                    // comparison ignores case.
                    Globals.StammDaten.TastLocal = !Globals.MachineNameTaste.Equals("Global", System.StringComparison.InvariantCultureIgnoreCase);
                    Globals.StammDaten.Load(Globals.bMobile ? "LayoutMobile" : "Layout");

                    // The stored start page counts from 1 while pages are indexed from 0, so a
                    // StartSeite of 1 selects page 0.
                    SetupSaveSeite(Globals.StammDaten.StartSeite - 1);
                    Font_NeuInit();
                }
            }
            // Runs last, so colours from a freshly loaded layout are applied as well.
            setColors();
        }
        #endregion // Dlg Load

        #region Dlg Show

        /// <summary>
        /// Acts only when the dialog becomes visible. It shows the edited machine in the title,
        /// clears the key selection and fills the system, page and display fields from the master
        /// data.
        /// </summary>
        private void DlgSetup_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
                return;

            this.Text = "Tasten Programmierung - " + Globals.MachineNameTaste;

            // Resetting with null empties selTasten, so the key tab opens with no key until the
            // layout reports one.
            selTastenInit(null, true);
            SystemWriteToDlg();
            SeiteWriteToDlg(nSeite);
            DisplayWriteToDlg();
            SetupFertig(false);
            OnScreenKeyboard.Close();
        }
        #endregion // Dlg Show

        #region Dlg Closed

        /// <summary>
        /// Uses the same write-back sequence as Apply, so closing, including with Escape, keeps the
        /// edits rather than discarding them.
        /// </summary>
        private void DlgSetup_FormClosed(object sender, FormClosedEventArgs e)
        {
            // System in System übernehmen
            TasteReadFromDlg();
            SystemReadFromDlg();
            DisplayReadFromDlg();
            SeiteReadFromDlg();
            FontReadFromDlg();
            Globals.AktivLog.Write("", "", "Setup", "Close " + Globals.MachineNameTaste);

            // Saves to the mobile or desktop layout section. It then clears the machine name,
            // reloads the local section to restore TastLocal from sysTastLocal and sets the
            // machine name to the PC's name when local. Finally it reloads the plain Layout
            // section for normal use.
            Globals.StammDaten.Save(Globals.bMobile ? "LayoutMobile" : "Layout");
            Globals.MachineNameTaste = "";
            Globals.StammDaten.Load(StammSystem.strSectionLocal);
            Globals.StammDaten.TastLocal = Globals.StammDaten.sysTastLocal;
            Globals.MachineNameTaste = Globals.StammDaten.TastLocal ? Globals.MachinePC : "";
            Globals.StammDaten.Load("Layout");

            // die params neu laden
            SetupFertig(true);
            // SetupFertig(true) tells the owner editing is finished. The start page is then
            // reselected, converted from 1-based to 0-based.
            SetupSaveSeite(Globals.StammDaten.StartSeite - 1);
            OnScreenKeyboard.Close();
        }
        #endregion // Dlg Closed

        #endregion // DlgSetup Show/Closed

        #region DlgPrevNext

        /// <summary>
        /// Im Tab Seite wird die akt. Seite, im Tab Taste die akt. Taste zurück/vor gezählt.
        /// </summary>
        private void DlgPrevNext(bool bPrev, bool bForce)
        {
            // On the page tab, SeiteChangeToNext moves nSeite and returns an offset that
            // SeiteReadWrite uses. bForce comes from Shift or Ctrl with PageUp/PageDown, while the
            // arrow buttons always pass false.
            if (tabProg.SelectedTab == tabSeite)
            {
                // Seiten change of nSeite und SeiteWriteToDlg
                int nOff = SeiteChangeToNext(bPrev ? -1 : 1, bForce);
                SeiteReadWrite(nOff);
            }


            if (tabProg.SelectedTab == tabTaste)
            {
                // The current key's fields are stored first, so its edits are kept before
                // TasteChangeToNext picks the neighbouring key.
                TasteReadFromDlg();

                // Tasten change of selTasten[0] und TasteWriteToDlg
                Taste neExTaste = TasteChangeToNext(bPrev ? -1 : 1, bForce);
                TasteWriteToDlg(neExTaste);
                SetupFertig(false);
            }

            // The type check is exact, so only a plain TextBox gets its text selected. Typing then
            // replaces the shown value after the step.
            if (ActiveControl.GetType() == typeof(TextBox))
                ((TextBox)ActiveControl).SelectAll();
        }


        private void Dlg_butPrev_Click(object sender, EventArgs e)
        {
            DlgPrevNext(true, false);
        }

        private void Dlg_butNext_Click(object sender, EventArgs e)
        {
            DlgPrevNext(false, false);
        }

        /// <summary>
        /// Escape closes the dialog, and PageUp and PageDown step backwards and forwards. Holding
        /// Shift or Control passes the force flag. Every other key is left unhandled so controls
        /// still receive it.
        /// </summary>
        private void DlgSetup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.PageUp)
            {
                DlgPrevNext(true, e.Shift || e.Control);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.PageDown)
            {
                DlgPrevNext(false, e.Shift || e.Control);
                e.Handled = true;
            }
            else
                e.Handled = false;
        }
        #endregion // DlgPrevNext

        #region Button System Anwenden/Fertig

        private void System_butAnwenden_Click(object sender, EventArgs e)
        {
            // System in System übernehmen
            TasteReadFromDlg();
            // Same write-back order as closing (key, system, display, page, font), but nothing is
            // saved to the layout section. SetupFertig(false) signals that editing is still in
            // progress.
            SystemReadFromDlg();
            DisplayReadFromDlg();
            SeiteReadFromDlg();
            FontReadFromDlg();
            SetupFertig(false);

            setColors();
        }

        private void butFertig_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion // Button System Anwenden/Fertig

        #region MyMethod  && Taste_isRaster() && Taste_isFrei()

        /// <summary>
        /// With bReset, it replaces the list with sel alone, or empties it when sel is null.
        /// Without bReset, a sel that is not yet selected replaces the whole list, an already
        /// selected sel leaves it unchanged, and null only makes sure the list exists.
        /// </summary>
        private void selTastenInit(Taste sel, bool bReset)
        {
            if (selTasten == null)
                selTasten = new List<Taste>();
            if (bReset)
            {
                selTasten.Clear();
                if (sel != null)
                    selTasten.Add(sel);
            }
            else
            {
                if (sel != null)
                {
                    // Membership is tested with Taste.IsEqual. A multi-selection survives a call
                    // only when sel is one of its keys.
                    if (selTasten.Find(t => t.IsEqual(sel)) == null)
                    {
                        selTasten.Clear();
                        selTasten.Add(sel);
                    }
                }
            }

        }
        public bool Taste_isRaster() { return Taste_radioRaster.Checked; }
        public bool Taste_isFrei() { return Taste_radioFrei.Checked; }
        #endregion

        #region DlgSetup Enter, Teste löschen Leerfelder

        /// <summary>
        /// Marks a key as the last selection, fills the key-type list on first entry only and shows
        /// the first selected key, or empty fields when none is selected. It also hides the time
        /// helper panel.
        /// </summary>
        private void tabTaste_Enter(object sender, EventArgs e)
        {
            radioFarbeRahmen.Enabled = true;
            radioFarbeSchrift.Enabled = true;
            lastSelect = LastSelect.Taste;

            // KEY.EnumBezeichnung supplies the entries once. Later entries find the list filled
            // and skip this.
            if (Taste_lstTyp.Items.Count == 0)
                Taste_lstTyp.Items.AddRange(KEY.EnumBezeichnung().ToArray());

            selTastenInit(null, false);
            TasteWriteToDlg((selTasten.Count == 0) ? null : selTasten[0]);
            if (selTasten.Count == 0)
                Farbe_Uebernehmen(Taste_butSchrift);

            Taste_panelZeitHelper.Visible = false;
        }

        /// <summary>
        /// Entering the type tab refreshes the key fields only after a key has been selected.
        /// </summary>
        private void tabTasteTyp_Enter(object sender, EventArgs e)
        {
            if (LastSelect.none != lastSelect)
                tabTaste_Enter(sender, e);
        }
        #endregion

        #region private void TasteCallback()

        /// <summary>
        /// Called when a key is clicked in the layout. It switches to the key tab unless a
        /// key-related tab (colours, font, type or key) is already open. Unless bNoSave is set, it
        /// stores the edits of the current selection before changing it.
        /// </summary>
        private void TasteCallback(Taste sel, bool bAddList, bool bNoSave = false)
        {
            lastSelect = LastSelect.Taste;
            if ((tabProg.SelectedTab != tabFarben) && (tabProg.SelectedTab != tabSchrift) && (tabProg.SelectedTab != tabTasteTyp) && (tabProg.SelectedTab != tabTaste))
            {
                tabProg.SelectedTab = tabTaste;
            }

            selTastenInit(null, false);
            if (!bNoSave && (selTasten.Count > 0)) TasteReadFromDlg();
            if (!bAddList)
            {
                selTastenInit(sel, true);
            }
            else
            {
                // Keys match on number and bZiff together. A clicked key that is not yet selected
                // is added. An already selected one is removed again, but only when more than one
                // key is selected and free positioning is off, so the list never becomes empty
                // here.
                var foundSel = selTasten.Find(t => (t.nTaste == sel.nTaste) && (t.bZiff == sel.bZiff));
                if (foundSel == null)
                    selTasten.Add(sel);
                else  // clear
                    if ((selTasten.Count > 1) && !Taste_isFrei())
                    selTasten.Remove(foundSel);
            }
            // The first selected key drives the dialog and the font list. getStammTaste with false
            // may return null, which clears the font list selection.
            TasteWriteToDlg(selTasten[0]);
            Farbe_Uebernehmen(Taste_butSchrift);
            StammTaste st = Globals.StammDaten.getStammTaste(selTasten[0].nTaste, selTasten[0].bZiff, false);
            if (st != null)
                lstFonts.SelectedIndex = st.nFont;
            else
                lstFonts.SelectedIndex = -1;
        }
        #endregion // private void TasteCallback()

        #region private void TasteSizeCallback()

        /// <summary>
        /// Turns a percentage of referenzPixel into pixels, adds the pixel delta and converts back,
        /// using integer division throughout. For example, 50% of 200 px is 100, plus 20 gives 120,
        /// and 120 * 100 / 200 gives 60. A non-positive reference is clamped to 1 to avoid dividing
        /// by zero.
        /// </summary>
        private int SizePerCent(int altProzent, int deltaPixel, int referenzPixel)
        {
            if (referenzPixel <= 0) referenzPixel = 1;
            return ((((altProzent * referenzPixel) / 100) + deltaPixel) * 100) / referenzPixel;
        }

        /// <summary>
        /// Copies position and size from the master data into each selected key object.
        /// TasteSizeCallback reads these copies as the starting geometry and writes results only to
        /// the master data, so this has to run before the size callbacks of a drag.
        /// </summary>
        private void TasteInitSizeCallback()
        {
            selTastenInit(null, false);
            selTasten.ForEach(t =>
            {
                StammTaste stammTaste = Globals.StammDaten.getStammTaste(t.nTaste, t.bZiff, true);
                t.PosX = stammTaste.PosX;
                t.PosY = stammTaste.PosY;
                t.SizeX = stammTaste.SizeX;
                t.SizeY = stammTaste.SizeY;
            });
        }

        /// <summary>
        /// Applies a drag or resize to every selected key. The pixel deltas are converted against
        /// the reference rectangle's width and height. The right and bottom flags grow with a
        /// positive delta, while the left and top flags use the negated delta.
        /// </summary>
        private void TasteSizeCallback(Rectangle butSollRect, bool bSizeH_R, bool bSizeH_L, bool bSizeV_U, bool bSizeV_O, int nDeltaLeft, int nDeltaTop)
        {
            if ((tabProg.SelectedTab != tabFarben) && (tabProg.SelectedTab != tabSchrift) && (tabProg.SelectedTab != tabTasteTyp) && (tabProg.SelectedTab != tabTaste))
            {
                tabProg.SelectedTab = tabTaste;
            }

            selTasten.ForEach(t =>
            {
                StammTaste stammTaste = Globals.StammDaten.getStammTaste(t.nTaste, t.bZiff, true);


                if (bSizeH_R && (nDeltaLeft != 0))
                {
                    // A stored size below 5 is multiplied by 100 first, so a value of 2 enters the
                    // calculation as 200.
                    stammTaste.SizeX = SizePerCent((t.SizeX < 5) ? t.SizeX * 100 : t.SizeX, nDeltaLeft, butSollRect.Width);
                }
                if (bSizeH_L && (nDeltaLeft != 0))
                {
                    stammTaste.SizeX = SizePerCent((t.SizeX < 5) ? t.SizeX * 100 : t.SizeX, -nDeltaLeft, butSollRect.Width);
                }
                if (bSizeV_U && (nDeltaTop != 0))
                {
                    stammTaste.SizeY = SizePerCent((t.SizeY < 5) ? t.SizeY * 100 : t.SizeY, nDeltaTop, butSollRect.Height);
                }
                if (bSizeV_O && (nDeltaTop != 0))
                {
                    stammTaste.SizeY = SizePerCent((t.SizeY < 5) ? t.SizeY * 100 : t.SizeY, -nDeltaTop, butSollRect.Height);
                }
                // Position changes only when neither the right nor the bottom edge is resized.
                // With the left or top edge, the position shifts by the same delta by which the
                // size shrinks, so the opposite edge stays in place.
                if (!bSizeH_R && !bSizeV_U)  // ziehen
                {
                    if ((nDeltaLeft != 0) || (nDeltaTop != 0))
                    {
                        if (nDeltaLeft != 0)
                        {
                            // X moves for a left-edge resize or a plain drag, where no left or top
                            // flag is set. A top-only resize leaves X untouched, and Y follows the
                            // same rule below.
                            if (bSizeH_L || (!bSizeH_L && !bSizeV_O))
                            {
                                stammTaste.PosX = SizePerCent(t.PosX, nDeltaLeft, butSollRect.Width);
                            }
                        }
                        if (nDeltaTop != 0)
                        {
                            if (bSizeV_O || (!bSizeH_L && !bSizeV_O))
                            {
                                stammTaste.PosY = SizePerCent(t.PosY, nDeltaTop, butSollRect.Height);
                            }
                        }
                    }
                }
            });

            // Refreshes the fields from the first selected key. The callback assumes at least one
            // key is selected.
            TasteWriteToDlg(selTasten[0]);
        }
        #endregion // private void TasteSizeCallback()

        #region Taste_edNummer_TextChanged

        /// <summary>
        /// Parses the typed key number and, on success, stores the current key, selects the new one
        /// and shows it. Text that is not a number is ignored, so the selection stays as it was.
        /// </summary>
        private void Taste_edNummer_TextChanged(object sender, EventArgs e)
        {
            if (bNumChange)
                return;
            int nTaste;
            if (Int32.TryParse(Taste_edNummer.Text, out nTaste))
            {
                TasteReadFromDlg();
                // The field shows numbers counting from 1 and keys are indexed from 0, so typing 5
                // selects key 4 of the number or normal keypad, depending on bZiffTaste.
                selTastenInit(new Taste(nTaste - 1, bZiffTaste), true);
                TasteWriteToDlg(selTasten[0]);
                SetupFertig(false);
            }
        }

        #endregion // Taste_edNummer_TextChanged

        #region Taste_butPluWahl_Click

        /// <summary>
        /// Opens the article selection window with the first selected key's stored value, or -1
        /// when no key is selected.
        /// </summary>
        private void Taste_butPluWahl_Click(object sender, EventArgs e)
        {
            int nWert = -1;
            if (selTasten != null)
            {
                // getStammTaste is called with true wherever its result is used directly. With
                // false, as in TasteCallback, the result can be null and is checked.
                if (selTasten?.Count > 0) nWert = Globals.StammDaten.getStammTaste(selTasten[0].nTaste, selTasten[0].bZiff, true).Value;
            }
            // A closed window is disposed, so a new one is created. Otherwise the existing window
            // only gets the current article type and value and is made visible again.
            if ((fw == null) || fw.IsDisposed)
            {
                fw = new dlgPluWahl();
                fw.Gewaehlt += Taste_butPluWahl_Selected;
                fw.wahlArt = artikelArt;
                fw.nValue = nWert;
                fw.Show(this);
            }
            else
            {
                fw.wahlArt = artikelArt;
                fw.nValue = nWert;
                fw.Visible = true;
            }
        }
        #endregion // Taste_butPluWahl_Click

        #region Taste_butPluWahl_Selected

        /// <summary>
        /// Receives the article picked in the selection window and assigns it to the first selected
        /// key only. The key becomes enabled and existing, of type FIX_ARTIKEL with the article
        /// index as value and the chosen selection type as mode, and TEXT_UEBERNAHME is set.
        /// </summary>
        private void Taste_butPluWahl_Selected(IStamm stamm, ArtikelWahlEventArgs we)
        {
            if ((tabProg.SelectedTab != tabFarben) && (tabProg.SelectedTab != tabSchrift) && (tabProg.SelectedTab != tabTasteTyp) && (tabProg.SelectedTab != tabTaste))
            {
                tabProg.SelectedTab = tabTaste;
            }

            if ((selTasten == null) || (selTasten?.Count == 0))
                return;

            // Only selTasten[0] is changed, even when several keys are selected. If nothing is
            // selected, the method returns above before touching master data.
            StammTaste st = Globals.StammDaten.getStammTaste(selTasten[0].nTaste, selTasten[0].bZiff, true);
            st.Enable = true;
            st.Exist = true;
            st.Value = we.stamm.Index;
            st.Mode = (int)we.wahlArt;
            st.KeyID = KEY.ID.FIX_ARTIKEL;
            st.TEXT_UEBERNAHME = true;

            TasteWriteToDlg(selTasten[0]);
            SetupFertig(false);
        }
        #endregion // Taste_butPluWahl_Selected

        #region Controls

        /// <summary>
        /// Control fields created by InitializeComponent in the constructor. lstFonts gets its
        /// eight entries in Load, Taste_lstTyp is filled the first time the key tab is entered, and
        /// Taste_chZiff backs bZiffTaste.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabProg;
        private MyTabPage tabTaste;
        private System.Windows.Forms.Button butFertig;
        private MyTabPage tabSeite;
        private System.Windows.Forms.Button butAnwenden;
        private MyTabPage tabSystem;
        private System.Windows.Forms.Label Taste_lbUeberschrift;
        private System.Windows.Forms.Button Seite_butNext;
        private System.Windows.Forms.Button Seite_butPrev;
        private System.Windows.Forms.Label Seite_lbUeberschrift;
        private System.Windows.Forms.Label Seite_lbSpalten;
        private System.Windows.Forms.TextBox Seite_edSpalten;
        private System.Windows.Forms.Label Seite_lbZeilen;
        private System.Windows.Forms.TextBox Seite_edZeilen;
        private System.Windows.Forms.TextBox Seite_edText;
        private System.Windows.Forms.Label Seite_lbText;
        private System.Windows.Forms.CheckBox Taste_chZiff;
        private System.Windows.Forms.Button Taste_butSchrift;
        private System.Windows.Forms.Label Taste_lbAnsicht;
        private System.Windows.Forms.CheckBox Taste_chEnable;
        private System.Windows.Forms.TextBox Taste_edNummer;
        private System.Windows.Forms.Button Taste_butNext;
        private System.Windows.Forms.Button Taste_butPrev;
        private System.Windows.Forms.Label Seite_lbSpaltenMax;
        private System.Windows.Forms.Label Seite_lbZeilenMax;
        private System.Windows.Forms.Button Taste_butGanzeSeite;
        private System.Windows.Forms.CheckBox Seite_chExist;
        private System.Windows.Forms.CheckBox Seite_chEnable;
        private System.Windows.Forms.CheckBox Taste_chExist;
        private System.Windows.Forms.TextBox Sys_edTabHoehe;
        private System.Windows.Forms.Label Sys_lbUebTabSeiten;
        private System.Windows.Forms.Label Sys_lbAnzSeiten;
        private System.Windows.Forms.TextBox Sys_edAnzSeiten;
        private System.Windows.Forms.Label Sys_lbAnzMaxSeiten;
        private System.Windows.Forms.Label Sys_lbTabHoehe;
        private System.Windows.Forms.TextBox Seite_edNummer;
        private System.Windows.Forms.Button Seite_butMoveBack;
        private System.Windows.Forms.Button Seite_butMovePrev;
        private System.Windows.Forms.Label Seite_lbMove;
        private System.Windows.Forms.TextBox Seite_edOffset;
        private System.Windows.Forms.TextBox Taste_edSize_X;
        private System.Windows.Forms.Label Taste_lbSize_X;
        private System.Windows.Forms.TextBox Taste_edSize_Y;
        private System.Windows.Forms.Label Taste_lbSize_Y;
        private System.Windows.Forms.Label Ziff_lbUeberschrift;
        private System.Windows.Forms.Label Ziff_lbSpalten;
        private System.Windows.Forms.TextBox Ziff_edSpalten;
        private System.Windows.Forms.Label Ziff_lbZeilen;
        private System.Windows.Forms.TextBox Ziff_edZeilen;
        private System.Windows.Forms.Label Ziff_lbMaxZeilen;
        private System.Windows.Forms.Label Ziff_lbMaxSpalten;
        private System.Windows.Forms.CheckBox Seite_chTastClose;
        private System.Windows.Forms.Label Seite_lbBK;
        private System.Windows.Forms.TextBox Seite_edBK;
        private System.Windows.Forms.Button Seite_butBK;
        private System.Windows.Forms.CheckBox Seite_chFullScreen;
        private System.Windows.Forms.TextBox Taste_edOffsetY;
        private System.Windows.Forms.Label Taste_lbOffsetY;
        private System.Windows.Forms.TextBox Taste_edOffsetX;
        private System.Windows.Forms.Label Taste_lbOffsetX;
        private System.Windows.Forms.Button Taste_butReset;
        private MyTabPage tabFarben;
        private System.Windows.Forms.RadioButton radioFarbeSchrift;
        private System.Windows.Forms.RadioButton radioFarbeHintergrund;
        private MyTabPage tabSchrift;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel Color_07;
        private System.Windows.Forms.Panel Color_03;
        private System.Windows.Forms.Panel Color_06;
        private System.Windows.Forms.Panel Color_02;
        private System.Windows.Forms.Panel Color_05;
        private System.Windows.Forms.Panel Color_01;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel Color_08;
        private System.Windows.Forms.Panel Color_04;
        private System.Windows.Forms.Panel panel13;
        private System.Windows.Forms.Panel panel14;
        private System.Windows.Forms.Panel panel15;
        private System.Windows.Forms.Panel panel16;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.Panel panel11;
        private System.Windows.Forms.Panel panel12;
        private System.Windows.Forms.Panel panel21;
        private System.Windows.Forms.Panel panel22;
        private System.Windows.Forms.Panel panel23;
        private System.Windows.Forms.Panel panel24;
        private System.Windows.Forms.Panel panel17;
        private System.Windows.Forms.Panel panel18;
        private System.Windows.Forms.Panel panel19;
        private System.Windows.Forms.Panel panel20;
        private System.Windows.Forms.Panel panel_Custom;
        private System.Windows.Forms.Button ButColWahl;
        private System.Windows.Forms.Label lbSchriftUeb;
        /// <summary>
        /// Its index equals a key's nFont value. TasteCallback selects it from the first selected
        /// key, and -1 clears the selection.
        /// </summary>
        private System.Windows.Forms.ListBox lstFonts;
        private System.Windows.Forms.CheckBox Col_chTransparent;
        private System.Windows.Forms.CheckBox Taste_chAbrundung;
        private System.Windows.Forms.CheckBox Taste_chRund;
        private System.Windows.Forms.CheckBox Taste_chRand;
        private MyTabPage tabTasteTyp;
        private System.Windows.Forms.ListBox Taste_lstTyp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox Taste_lbMode;
        private System.Windows.Forms.TextBox Taste_edValue;
        private System.Windows.Forms.Button Taste_butPluWahl;
        private System.Windows.Forms.CheckBox Taste_chPLUText;
        private System.Windows.Forms.Label Taste_lbText;
        private System.Windows.Forms.TextBox Taste_edText;
        private System.Windows.Forms.RadioButton Taste_radioFixiert;
        private System.Windows.Forms.Label Taste_lbVerschieben;
        private System.Windows.Forms.RadioButton Taste_radioFrei;
        private System.Windows.Forms.RadioButton Taste_radioRaster;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton radioFarbeRahmen;
        private System.Windows.Forms.Label Taste_lbGanzeSeite;
        private System.Windows.Forms.Label Seite_lbFont;
        private System.Windows.Forms.CheckBox Seite_chMobile;
        private System.Windows.Forms.Panel Color_panelRand;
        private System.Windows.Forms.Button Taste_butGanzeSeiteFarbe;
        private System.Windows.Forms.Label Prog_lbKassa;
        private MyTabPage tabDisplay;
        private System.Windows.Forms.Label Display_lbSchrift1;
        private System.Windows.Forms.Button Disp_butBonListSelFarbe;
        private System.Windows.Forms.Button Disp_butBonListFarbe;
        private System.Windows.Forms.Label BonListe_lbSchrift1;
        private System.Windows.Forms.Button Disp_butTrainingFarbe;
        private System.Windows.Forms.Button Disp_butDisplayFarbe;
        private System.Windows.Forms.Label SysLocal_lbBonListHoehe;
        private System.Windows.Forms.TextBox SysLocal_edBonlistHoehe;
        private System.Windows.Forms.Button Disp_butDlgButton;
        private System.Windows.Forms.Button Disp_butDlgBackground;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button Prog_butKassaFarbe;
        private System.Windows.Forms.ComboBox SysLocal_cbLayout;
        private System.Windows.Forms.Label SysLocal_lbLayout;
        private System.Windows.Forms.CheckBox SysLocal_chSeiteTabVorh;
        private System.Windows.Forms.Label Display_lbSchrift;
        private System.Windows.Forms.Label BonListe_lbSchrift;
        private System.Windows.Forms.Button Disp_butBonListFarbeFertig;
        private System.Windows.Forms.Button butMinMax;
        private System.Windows.Forms.Label Display_lbHoehe;
        private System.Windows.Forms.TextBox Display_edHoehe;
        private System.Windows.Forms.ComboBox Display_cbZeilen;
        private System.Windows.Forms.ComboBox SysLocal_cbBonListZeilen;
        private System.Windows.Forms.Button Seite_lbFarbe;
        private System.Windows.Forms.Button Taste_butTyp;
        private System.Windows.Forms.Button butExport;
        private System.Windows.Forms.Button Seite_butKopierenAus;
        private System.Windows.Forms.TextBox Seite_edKopieVon;
        private System.Windows.Forms.CheckBox SysLocal_chSeiteTabLinks;
        private System.Windows.Forms.CheckBox Seite_chListe;
        private System.Windows.Forms.Button butKeyboard;
        private System.Windows.Forms.CheckBox SysLocal_chEinzelpreis;
        private System.Windows.Forms.Panel panel26;
        private System.Windows.Forms.Panel Display_panSchrift;
        private System.Windows.Forms.CheckBox Taste_chNurChef;
        private MyTabPage tabFonts;
        private System.Windows.Forms.Label Font_lbName;
        private System.Windows.Forms.ComboBox Font_cbName;
        private System.Windows.Forms.Label Font_lbSize;
        private System.Windows.Forms.TextBox Font_edSize;
        private System.Windows.Forms.Label Font_lbSizePoints;
        private System.Windows.Forms.Label Font_lbStyle;
        private System.Windows.Forms.ComboBox Font_cbStyle;
        private System.Windows.Forms.ListBox Font_lstAuswahl;
        private System.Windows.Forms.Label SysLocal_lbStartPage;
        private System.Windows.Forms.TextBox SysLocal_edStartPage;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button Split_butDown;
        private System.Windows.Forms.Button Split_butUp;
        private System.Windows.Forms.Button Split_butRight;
        private System.Windows.Forms.Button Split_butLeft;
        private System.Windows.Forms.Button butProgr;
        private System.Windows.Forms.Panel Taste_panelZeitHelper;
        private System.Windows.Forms.ListBox Taste_panelZeit_lb;
        private System.Windows.Forms.CheckBox Taste_chPreisBetrag;
        private System.Windows.Forms.CheckBox Taste_chFreitext;
        private System.Windows.Forms.Button Taste_butPluWahl1;
        private System.Windows.Forms.Button Taste_butGanzeSeiteLoeschen;
        private System.Windows.Forms.CheckBox Taste_chKUNDENTEXT;
        private System.Windows.Forms.CheckBox Taste_chBEREICH_LISTE;
        private System.Windows.Forms.CheckBox Taste_chNR_LINKS;
        #endregion // Controls

    }//G class DlgSetup
}
