/*
 * Draws and edits the register's touch keypad: key and tab rectangles are derived from the
 * configured grid, and each key is painted with its text, price or amount, colours and shape. A
 * context request on a key opens the PLU price dialog. In setup mode, dragging a key moves or
 * resizes it. ShowContext stores the hit key and slot in tasteContext and tasteNrContext, and
 * menueContextPreis_click reads them back. InitMoving records the start point, the key and the
 * edge flags (through setMovingCursor), and MoveButton reads them on each later mouse move.
 * paintButtons walks the grid and calls paintBut per slot, which relies on rectBut for geometry.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using System.Media;
using Kassa.Properties;
using System.Diagnostics;

namespace Kassa
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Menu holding a single "Preis" entry, built by InitContext; ShowContext calls the entry's
        /// handler directly rather than popping this menu up.
        /// </summary>
        ContextMenu menueContext;
        /// <summary>
        /// Key found under the pointer by ShowContext; stays null when the hit slot has no
        /// configured key, which sends the Preis handler into its empty-slot branch.
        /// </summary>
        StammTaste tasteContext;
        /// <summary>
        /// Control the context request came from, set on every ShowContext call before any early
        /// return.
        /// </summary>
        Control ctrlContext;

        #region mouse

        /// <summary>
        /// Together with ButArrPadding this makes a 5-pixel band inside each key edge; a press
        /// inside that band counts as grabbing that edge in setMovingCursor.
        /// </summary>
        const int ButKlickMargin = 3;
        /// <summary>
        /// Pixels removed from every side of a key in rectBut when inflating, so two adjacent keys
        /// are separated by a 4-pixel gap.
        /// </summary>
        const int ButMargin = 2;
        /// <summary>
        /// Fixed insets applied by rectTabSeite around the page area; left and right get the extra
        /// iCorr there, top does not.
        /// </summary>
        const int MarginTop = 4;
        const int MarginRight = 2;
        const int MarginBottom = 4;
        const int MarginLeft = 2;
        const int ButArrPadding = 2;

        int Mouse_X;
        int Mouse_Y;

        /// <summary>
        /// Pointer position in panel client coordinates when the drag began; MoveButton measures
        /// the drag distance from this point.
        /// </summary>
        Point movingButStartPos;
        Rectangle movingButRect;
        /// <summary>
        /// Key being dragged; while null MoveButton does nothing, so InitMoving must have run
        /// first.
        /// </summary>
        StammTaste movingBut;

        /// <summary>
        /// Edge-grab flags from setMovingCursor: R is the right edge, L the left, U the bottom
        /// (compared against Bottom) and O the top; MoveButton forwards all four to the setup
        /// dialog.
        /// </summary>
        bool bSizeH_R = false;
        bool bSizeH_L = false;
        bool bSizeV_U = false;
        bool bSizeV_O = false;


        #endregion



        #region InitContext
        /// <summary>
        /// Must run before menueContext is used; it wires the single Preis entry to
        /// menueContextPreis_click.
        /// </summary>
        void InitContext()
        {
            menueContext = new ContextMenu();
            menueContext.MenuItems.Add(new MenuItem("Preis", new System.EventHandler(this.menueContextPreis_click)));

        }

        /// <summary>
        /// When a key is known, its Value is looked up as a PLU and the price dialog opens only if
        /// that PLU exists. With no key, the dialog is opened with null, and a StammTaste for slot
        /// tasteNrContext is then handed to the already open dialog. Sender and args are not read,
        /// which is why ShowContext can call it with nulls.
        /// </summary>
        void menueContextPreis_click(object sender, EventArgs e)
        {
            if (tasteContext != null)
            {
                StammPLU curSPLU = Globals.StammDaten.getStammPLU(tasteContext.Value, false, false);
                // A key whose Value names no PLU ends silently, with no message.
                if (curSPLU == null)
                    return;

                ShowPluPreisDialog(tasteContext);

            }
            else
            {
                // ctx menue call for nonset key
                StammTaste dummy = new StammTaste(this.tasteNrContext, false);
                // The dialog is opened first because the next call works on the dialog instance.
                ShowPluPreisDialog(null);
                PluPreisDialog.PluPreisHaveButton(dummy);

            }

        }

        /// <summary>
        /// Hit-tests the pointer against the key grid and, for a plain PLU article key or an empty
        /// slot, goes straight to the price dialog. It returns silently when the main screen is
        /// inactive, when the logged-in Kellner lacks KB_TAST_KONTEXT, or when no slot is hit.
        /// Other key types get a message box instead.
        /// </summary>
        void ShowContext(Control ctl, Point pos, StammSeite seite)
        {
            tasteContext = null;
            ctrlContext = ctl;

            Rectangle butArrayRect = ctl.ClientRectangle;
            if (!this.Main_bAktiv) return;
            // With no Kellner the ?? yields true and the context is allowed; only an existing
            // Kellner with the flag false blocks it.
            if (!(Main_Kellner?.KB_TAST_KONTEXT ?? true)) return;

            // First hit test runs with the flag set to true; only when it finds no slot (negative
            // result) is the second test, with false, tried.
            int nBut = PointInBut(ButArrayRect(butArrayRect, -1), pos, seite, true, out Rectangle outRect, out tasteContext);
            if (nBut < 0)
                nBut = PointInBut(ButArrayRect(butArrayRect, -1), pos, seite, false, out outRect, out tasteContext);
            if (nBut < 0)
                return;
            // Slot number kept for the empty-slot branch of the Preis handler.
            tasteNrContext = nBut;
            if (tasteContext != null)
            {
                if (tasteContext.KeyID != KEY.ID.FIX_ARTIKEL)
                {
                    MyMessageBox.Show(ctl, "Keine Artikel Taste", MessageBoxButtons.OK);
                    return;
                }
                // Only Mode 0 article keys map their Value to a PLU, the same rule paintBut uses
                // before showing a price.
                if (tasteContext.Mode != 0)
                {
                    MyMessageBox.Show(ctl, "Keine PLU Taste", MessageBoxButtons.OK);
                    return;
                }
            }
            // Opens the price dialog directly; tasteContext is still set here, or null for an
            // empty slot.
            menueContextPreis_click(null, null);
        }
        #endregion


        #region paint
        /// <summary>
        /// Hovered items get their colour passed through helper.SetColorCorrection with factor 0.6;
        /// other items keep the colour unchanged.
        /// </summary>
        Color SetMouseColorCorrection(bool bMouse, Color color)
        {
            if (!bMouse) return color;

            return helper.SetColorCorrection(color, 0.6F);
        }
        /// <summary>
        /// Inset page area. Outside kiosk mode, in full screen or when IsPlus is false, iCorr adds
        /// 10 on left and right and trims 10 from the bottom. Example: rect (0,0,800,600) with
        /// iCorr 10 gives (12,4,776,582); width loses 2+2+20 and height loses 4+4+10.
        /// </summary>
        Rectangle rectTabSeite(Rectangle rect)
        {

            int iCorr = 0;
            if (!Globals.iniVar.KioskMode)
            {
                if (Globals.iniVar.FullScreen || !Globals.IsPlus())
                    iCorr = 10;
            }

            return new Rectangle(
                        rect.Left + MarginLeft + iCorr,
                        rect.Top + MarginTop,
                        rect.Width - MarginLeft - MarginRight - 2 * iCorr,
                        rect.Height - MarginTop - MarginBottom - iCorr);
        }



        /// <summary>
        /// Grid cell nX,nY scaled by the key's size percentages and shifted by its position
        /// percentages, both relative to one cell. A null key counts as 100% with no offset.
        /// Example: cell 80x60, SizeX 2, SizeY 100, PosX 50, nX 1, rect.Left 10 gives left
        /// 10+80+2+40=132, width 160-4=156, height 56.
        /// </summary>
        Rectangle rectBut(StammTaste taste, Rectangle rect, Size butSize, int nX, int nY, bool bInflate = true)
        {
            int butOff = bInflate ? ButMargin : 0;

            int sx = butSize.Width;
            int sy = butSize.Height;
            int nTsx = taste != null ? taste.SizeX : 100;
            int nTsy = taste != null ? taste.SizeY : 100;

            // Values up to 5 are read as whole-cell multiples, so 2 becomes 200%; zero and
            // negatives also land here and turn into 0 or less.
            if (nTsx <= 5) nTsx *= 100;
            if (nTsy <= 5) nTsy *= 100;

            // Floor of 20% of a cell, which also catches sizes that were zero or negative.
            if (nTsx < 20) nTsx = 20;
            if (nTsy < 20) nTsy = 20;

            sx = (sx * nTsx) / 100;
            sy = (sy * nTsy) / 100;

            int offBut_X = 0;
            if (taste != null)
                offBut_X = (taste.PosX * butSize.Width) / 100;

            int offBut_Y = 0;
            if (taste != null)
                offBut_Y = (taste.PosY * butSize.Height) / 100;

            return new Rectangle(
                rect.Left + butSize.Width * nX + butOff + offBut_X,
                rect.Top + butSize.Height  * nY + butOff + offBut_Y,
                sx - butOff * 2,
                sy - butOff * 2
            );
        }

        /// <summary>
        /// Paints one grid slot. An empty slot is only outlined and numbered in setup or price
        /// dialog mode. Outside those dialogs, non-existent keys, keys with KeyID 0 and disabled
        /// global keys are skipped. Otherwise text, price or amount and PLU number are gathered
        /// first, then background, frame, text and overlays are drawn in that order. Any exception
        /// is logged so the remaining slots still paint.
        /// </summary>
        void paintBut(PaintEventArgs e, Rectangle rect, StammTaste taste, Size butSize, int nX, int nY, int nS, bool bMouse)
        {
            try
            {
                Rectangle butRect = rectBut(taste, rect, butSize, nX, nY);
                Font oDisplayfont = Globals.StammDaten.getStammFont(0, false, this.Height);
                if (taste == null)
                {
                    if (this.SetupDlgIsVisible() || this.IsPluPreisDialog())
                    {
                        int ni;
                        if (nS > 0)
                        {
                            StammSeite seite = Globals.StammDaten.getStammSeite(nS, true, false);
                            // Slots count in rows of 10, offset by the page's TastOff. Example: nX
                            // 3, nY 2, TastOff 120 gives 143, drawn as 144.
                            ni = nY * 10 + nX + seite.TastOff;
                        }
                        else
                            ni = nY * 10 + nX;
                        e.Graphics.DrawRectangle(SystemPens.WindowFrame, butRect);
                        e.Graphics.DrawString((ni + 1).ToString(), oDisplayfont, Brushes.Black, butRect.Left + 2, butRect.Top + 2);
                    }
                    oDisplayfont.Dispose();
                    return;
                }

                if (!this.SetupDlgIsVisible() && !this.IsPluPreisDialog())
                {
                    // nS < 0 marks the global keypad (paintButtons passes -1 when no page is
                    // given); a disabled key is hidden only there, while disabled page keys still
                    // paint.
                    if (!taste.Exist || (!taste.Enable && nS < 0) || taste.KeyID == 0)
                    {
                        oDisplayfont.Dispose();
                        return;
                    }
                }

                Color butColorText = taste.ForeColor;
                Font oFont = Globals.StammDaten.getStammFont(taste.nFont, false, this.Height);

                String strText = "";
                String strBetrag = "";
                String strBereichName = "";
                String strPLUNr = "";

                bool bAktiv = true;
                if (taste.KeyID == KEY.ID.FIX_ARTIKEL )
                {
                    strText = Globals.StammDaten.Taste_Text(taste, false, out bAktiv, false);

                    // Only Mode 0 keys with a Value in 0..9999 are treated as PLU keys for price
                    // and number display.
                    if (taste.Mode == 0 && taste.Value >= 0 && taste.Value < 10000)
                    {
                        StammPLU plu = (StammPLU)Globals.StammDaten.getIStammElement("PLU", taste.Value, true, false);
                        if (plu != null)
                        {
                            if (Globals.StammDaten.TastPluNr)
                                strPLUNr = plu.Value.ToString();
                            if (bAktiv)
                            {
                                bool bNetto = Globals.StammDaten.sysNetto;
                                // Price at the current price level; when the PLU's net/gross
                                // setting differs from the system's, it is converted with the
                                // sparte's MWST rate, and a rate of 0 or a missing sparte leaves
                                // it as is.
                                int nPreis = plu.getPreis(this.Main_nPreisEbene);
                                if (bNetto != plu.PL_NETTO)
                                {
                                    StammSparte sparte = Globals.StammDaten.getStammSparte(plu.nSparte, false);
                                    if (sparte != null && sparte.nMWST != 0)
                                        nPreis = (int)(bNetto ? helper.toNetto(nPreis, sparte.nMWST) : helper.toBrutto(nPreis, sparte.nMWST));
                                }
                                // -9999999 means no price at this level. Outside the two exclusive
                                // modes the first price of any list is used instead. The key is
                                // marked inactive only if no price is found at all.
                                if (nPreis == -9999999)
                                {
                                    if (this.Main_PreisExklusiv != PreisArt.exclusiv && this.Main_PreisExklusiv != PreisArt.fixexclusiv)
                                        nPreis = plu.getFirstPreis(out int nPrLst);
                                    bAktiv = (nPreis != -9999999);
                                }

                                if (Globals.StammDaten.TastPreis && nPreis != -9999999)
                                    strBetrag = helper.Ziff2Komm(nPreis, ',');
                            }

                            // KEIN_PREIS blanks the amount even after it was computed; the PLU
                            // number in the corner is unaffected.
                            if (taste.KEIN_PREIS) // in help ueberschrieben
                                strBetrag = "";
                        }

                    }
                }
                else
                {
                    // Mode 1 empty keys use their text as a format string with the current time as
                    // {0}; a bad format is logged and the key shows no text.
                    if (taste.KeyID == KEY.ID.LEER && taste.Mode == 1)
                    {
                        try
                        {
                            strText = string.Format(Globals.StammDaten.Taste_Text(taste, false, out bAktiv, false), DateTime.Now);
                        }
                        catch (Exception Exp)
                        {
                            Globals.KassaLog.Error(string.Format(
                        "Leertaste {0} Zeitanzeige Fehler: \"{1}\" {2}", taste.Index, taste.Text, Exp.Message));
                        }
                    }
                    else
                        strText = Globals.StammDaten.Taste_Text(taste, false, out bAktiv, false);
                }

                // IsAktiv can only switch the key off here, never back on.
                if (!IsAktiv(taste)) bAktiv = false;

                if (taste.Exist)
                {
                    // Hintergrund
                    int iIndexBed = -1;
                    Color butColorBack = taste.BackColor;
                    // Colours, amount and Bereich name all come from GetBereichColors; the name
                    // replaces the key text only when it differs from the default name for the
                    // Bereich type stored in Mode.
                    if (taste.KeyID == KEY.ID.FIX_BEREICH)
                    {
                        strBetrag = StammTaste.GetBereichColors(taste, Main_KellnerNr, Bereiche, ref iIndexBed, ref butColorBack, ref butColorText, out strBereichName);

                        if (!String.IsNullOrEmpty(strBereichName) && strBereichName != Stamm.BereichName((BereichArt)taste.Mode, false))
                        {
                            strText = strBereichName;
                        }

                        if (bMouse)
                            butColorBack = helper.SetColorCorrection(butColorBack, 0.6F);
                    }
                    else if (taste.KeyID == KEY.ID.VAR_BEDIENER || taste.KeyID == KEY.ID.FIX_BEDIENER)
                    {
                        // FIX_BEDIENER keys store a zero-based number, hence the +1; VAR_BEDIENER
                        // keys use Value directly, and 0 or below skips the lookup.
                        int iBedienerNr = taste.Value;
                        if (taste.KeyID == KEY.ID.FIX_BEDIENER)
                            iBedienerNr++;
                        if (iBedienerNr > 0)
                        {
                            StammBediener kt = Globals.StammDaten.getStammKellner(iBedienerNr, false, true);
                            if (!StammBediener.IsNullOrEmpty(kt))
                            {
                                if (taste.KeyID == KEY.ID.VAR_BEDIENER)
                                    strText = kt.Display;
                                if (kt.KB_COLOR)
                                    butColorBack = kt.KelColor;
                                else
                                    butColorBack = taste.BackColor;

                                if (!taste.KEIN_PREIS)
                                {
                                    // For a Bar Bereich the Bediener number is set as Kel before
                                    // searching, so the match finds that Bediener's own entry; a
                                    // miss leaves iIndexBed at -1 and no amount.
                                    Bereich defBereich = kt.getDefaultBereich(StammBediener.DefArt.auto);
                                    if (defBereich.IsBar)
                                        defBereich.Kel = iBedienerNr;
                                    iIndexBed = Bereiche[(int)defBereich.art].FindIndex(f => f.bereich.Equals(defBereich, false));
                                    if (iIndexBed >= 0)
                                        strBetrag = Bereiche[(int)defBereich.art].ElementAt(iIndexBed).strBetrag;
                                }
                            }
                        }
                        if (bMouse)
                            butColorBack = helper.SetColorCorrection(butColorBack, 0.6F);
                    }
                    else if (bMouse)
                        butColorBack = helper.SetColorCorrection(butColorBack, 0.6F);

                    // Background only for active, enabled keys: TRANSPARENT uses alpha 120, and
                    // ABRUNDUNG (radius 15) wins over RUND, which wins over a plain rectangle.
                    if (bAktiv == true && taste.Enable)
                    {
                        SolidBrush butBrushBack = new SolidBrush(
                            Color.FromArgb(taste.TRANSPARENT ? 120 : 255, butColorBack));
                        if (taste.ABRUNDUNG)
                            this.FillRoundedRectangle(e.Graphics, butBrushBack, butRect, 15);
                        else if (taste.RUND)
                            e.Graphics.FillEllipse(butBrushBack, butRect);
                        else
                            e.Graphics.FillRectangle(butBrushBack, butRect);
                    }
                    // Frameless keys (KEIN_RAND) still get a dark gray frame whenever they are
                    // inactive or disabled, so greyed keys stay visible.
                    if (!taste.KEIN_RAND || !bAktiv || !taste.Enable)
                    {
                        Pen butPenFrame = new Pen(
                            bAktiv && taste.Enable ? taste.BorderColor : Color.DarkGray);
                        if (taste.ABRUNDUNG)
                            this.DrawRoundedRectangle(e.Graphics, butPenFrame, butRect, 15);
                        else if (taste.RUND)
                            e.Graphics.DrawEllipse(butPenFrame, butRect);
                        else
                            e.Graphics.DrawRectangle(butPenFrame, butRect);

                        // 3D bevel (2-pixel outer light/dark lines plus 1-pixel inner lines) only
                        // for rectangular, active Bereich keys whose Bereich entry was found.
                        if (taste.KeyID == KEY.ID.FIX_BEREICH && !taste.RUND && !taste.ABRUNDUNG &&
                            bAktiv && taste.Enable && iIndexBed >= 0)
                        {
                            Pen butPenLight = new Pen(SystemColors.ButtonHighlight, 2);
                            Pen butPenDark = new Pen(SystemColors.ControlDarkDark, 2);
                            e.Graphics.DrawLine(butPenLight, butRect.Left + 2, butRect.Bottom - 1,
                                                             butRect.Left + 2, butRect.Top + 2);
                            e.Graphics.DrawLine(butPenLight, butRect.Left + 2, butRect.Top + 2,
                                                             butRect.Right - 1, butRect.Top + 2);
                            e.Graphics.DrawLine(butPenDark, butRect.Right - 1, butRect.Top + 2,
                                                            butRect.Right - 1, butRect.Bottom - 1);
                            e.Graphics.DrawLine(butPenDark, butRect.Right - 1, butRect.Bottom - 1,
                                                            butRect.Left + 2, butRect.Bottom - 1);

                            butPenDark = new Pen(SystemColors.ControlDark, 1);
                            e.Graphics.DrawLine(butPenDark, butRect.Left + 3, butRect.Bottom - 3,
                                                            butRect.Left + 3, butRect.Top + 3);
                            e.Graphics.DrawLine(butPenDark, butRect.Left + 3, butRect.Top + 3,
                                                            butRect.Right - 3, butRect.Top + 3);
                            e.Graphics.DrawLine(butPenDark, butRect.Right - 3, butRect.Top + 4,
                                                            butRect.Right - 3, butRect.Bottom - 3);
                            e.Graphics.DrawLine(butPenDark, butRect.Right - 3, butRect.Bottom - 3,
                                                            butRect.Left + 3, butRect.Bottom - 3);
                            butPenLight.Dispose();
                            butPenDark.Dispose();
                        }

                        butPenFrame.Dispose();
                    }
                }
                else
                {
                    // Reached only for non-existent keys, which outside the dialogs already
                    // returned above, so this outline appears in setup or price dialog mode.
                    e.Graphics.DrawRectangle(SystemPens.WindowFrame, butRect);
                }

                SolidBrush butBrushText = new SolidBrush(butColorText);

                // Mode 2 empty keys mirror the display chosen by Value, in Consolas. The block of
                // lines is centred, and each column is taken as a fifth of the width of the
                // five-character sample. Drawing is clipped to the key, then the clip is reset to
                // the paint event's clip rectangle.
                if ((taste.KeyID == KEY.ID.LEER) && (taste.Mode == 2))
                {
                    strText = "";
                    try
                    {
                        SeriellDisplay lcdanzeige;
                        StammDisplay anzeige;

                        lcdanzeige = Globals.Display.getDisplay(taste.Value, out anzeige);
                        // Display
                        if ((lcdanzeige != null) && (anzeige != null))
                        {
                            oFont = new Font("Consolas", oFont.Size);
                            SizeF zeichengroesse = e.Graphics.MeasureString("123jw", oFont);

                            // Vertical centring. Example: key height 100, 2 lines of 20 give an
                            // offset of 30 from the top; a block taller than the key starts at the
                            // top.
                            float posy = (butRect.Height - (anzeige.Zeilen * zeichengroesse.Height)) / 2;
                            if (posy < 0) posy = 0;
                            posy = posy + butRect.Top;
                            float posx = (butRect.Width - (anzeige.Spalten * ((int)(zeichengroesse.Width / 5))))/2;
                            if (posx < 0) posx = 0;
                            posx = posx + butRect.Left;

                            // clip to area
                            e.Graphics.Clip = new Region(butRect);

                            for (int i = 0; i < lcdanzeige.strLines.Count; i++)
                            {
                                e.Graphics.DrawString(lcdanzeige.strLines[i], oFont, (bAktiv == true ? butBrushText : SystemBrushes.GrayText), posx, posy);
                                posy += zeichengroesse.Height;
                            }

                            // reset to whole area
                            e.Graphics.Clip = new Region(e.ClipRectangle);
                        }
                    }
                    catch (Exception Exp)
                    {
                        Globals.KassaLog.Error(string.Format(
                    "Leertaste {0} Display Fehler: \"{1}\" {2}", taste.Index, taste.Text, Exp.Message));
                    }
                }
                else
                {
                    // Text
                    if (strText.Length > 0)
                    {
                        if (taste.Exist)
                        {
                            int betragsizeheight = 0;
                            if (strBetrag.Length > 0)
                                betragsizeheight = (int)e.Graphics.MeasureString(strBetrag, oDisplayfont).Height;

                            // Text area loses the amount's line height so multi-line text stays
                            // above the amount drawn at the bottom.
                            Rectangle betragRect = new Rectangle(butRect.X, butRect.Y, butRect.Width, butRect.Height - betragsizeheight);
                            paintMehrZeilen(strText, e, betragRect, oFont, butBrushText, bAktiv && taste.Enable, taste.NR_LINKS);
                        }
                    }
                }

                // TastenText
                if (this.SetupDlgIsVisible())
                {
                    if (this.SetupDlg.lastSelect == DlgSetup.LastSelect.Taste)
                    {
                        // nS < 0 sits in the constructor slot where InitMoving passes
                        // taste.IsZiff, so a global key and a page key with the same index are
                        // told apart when matching the selection.
                        Taste cmpTaste = new Taste(taste.Index, nS < 0);
                        if (SetupDlg.selTasten.Find(t => t.IsEqual(cmpTaste)) != null)
                        {
                            Rectangle butSelRect = butRect;
                            // Selected keys get a 2-pixel frame grown by 2 pixels on each side,
                            // drawn outside the key rectangle.
                            butSelRect.Inflate(2, 2);
                            e.Graphics.DrawRectangle(new Pen(SystemBrushes.WindowText, 2), butSelRect);
                        }
                    }
                    oFont = Globals.StammDaten.getStammFont(0, false, this.Height);
                    e.Graphics.DrawString((taste.Index + 1).ToString(), oFont, Brushes.Black, butRect.Left + 2, butRect.Top + 2);
                    if (taste.KeyID == KEY.ID.FIX_ARTIKEL || taste.KeyID == KEY.ID.PREIS)
                    {
                        // Article and price keys also show their 1-based Value at the top right,
                        // next to the 1-based key index at the top left.
                        strText = (taste.Value + 1).ToString();
                        SizeF srect = e.Graphics.MeasureString(strText, oFont);
                        e.Graphics.DrawString(strText, oFont, Brushes.Black, butRect.Right - srect.Width - 3, butRect.Top + 2);
                    }
                }
                else
                {
                    if (strBetrag.Length > 0)
                    {
                        float betragsizewidth = e.Graphics.MeasureString(strBetrag, oDisplayfont).Width;

                        // Amount centred horizontally, its baseline 4 pixels plus one font height
                        // above the key's bottom.
                        if (taste.KeyID == KEY.ID.FIX_BEREICH || taste.Exist)
                            e.Graphics.DrawString(strBetrag, oDisplayfont,
                                                    (bAktiv == true && taste.Enable ? butBrushText : SystemBrushes.GrayText),
                                                    butRect.Left + butRect.Width / 2 - betragsizewidth / 2, butRect.Bottom - 4 - oDisplayfont.Height);
                    }

                    if (strPLUNr.Length > 0)
                        e.Graphics.DrawString(strPLUNr, oDisplayfont,
                                                    (bAktiv == true && taste.Enable ? butBrushText : SystemBrushes.GrayText),
                                                    butRect.Left + 2, butRect.Top + 2);
                }

                oFont.Dispose();
                oDisplayfont.Dispose();
                butBrushText.Dispose();
            }
            catch (Exception Exp)
            {
                // Catching per key keeps one faulty key from stopping the rest of the paint pass.
                Globals.KassaLog.ErrorFormat("paintBut: {0}\n{1}", Exp.Message, Exp.StackTrace);
            }

        }

        /// <summary>
        /// Paints one page tab as the polygon from calcTabPoints. Outside setup, tabs of missing or
        /// disabled pages are skipped entirely. The fill comes only from enabled pages, and the
        /// caption only where nIndex &lt; maxPages and tabs have height. The active tab gets light
        /// and dark edge lines that address vertices 0 to 9 of that polygon.
        /// </summary>
        void paintTab(PaintEventArgs e, Rectangle rect, Size tabSize, int nIndex, bool bMouse,
                      bool bActive, bool bEnable, int maxPages, bool bTabLinks)
        {
            bool bDlg = SetupDlgIsVisible();

            Point[] pnts = calcTabPoints(rect, tabSize, nIndex, bActive, maxPages, bTabLinks);
            StammSeite seite = Globals.StammDaten.getStammSeite(nIndex, bDlg, false);
            if (seite == null)
                return;

            if (!seite.Exist && !bDlg)
                return;

            if (!seite.Enable && !bDlg)
                return;

            if (seite.Enable)
            {
                SolidBrush seiteBrush = new SolidBrush(SetMouseColorCorrection(bMouse, seite.BackColor));
                e.Graphics.FillPolygon(seiteBrush, pnts);
            }

            // Tabs run along the top when bTabLinks is false and stack down the left side when
            // true; nIndex picks the slot in that row or column.
            if (nIndex < maxPages && tabSize.Height > 0)
            {
                Font oFont = Globals.StammDaten.getStammFont(seite.nFont, false, this.Height);
                Rectangle tabRect;
                    
                if (!bTabLinks)
                {
                    tabRect = new Rectangle(
                                rect.Left + tabSize.Width * nIndex,
                                rect.Top,
                                tabSize.Width,
                                tabSize.Height);
                }
                else
                {
                    tabRect = new Rectangle(
                                rect.Left,
                                rect.Top + tabSize.Height * nIndex,
                                tabSize.Width,
                                tabSize.Height);
                }
                paintMehrZeilen(seite.Text, e, tabRect, oFont, seite.Enable ? new SolidBrush(seite.ForeColor) : SystemBrushes.WindowText, true, false);
            }
            e.Graphics.DrawPolygon(SystemPens.WindowText, pnts);
            // The ±1 offsets on each vertex move the highlight lines one pixel inside the outline
            // just drawn; the pairing of vertices differs between top and left tabs.
            if (bActive && seite.Enable && nIndex < maxPages && tabSize.Height > 0)
            {

                Pen light = new Pen(SystemColors.ControlLight, 1);
                Pen dark = new Pen(SystemColors.ControlDarkDark, 1);
                if (!bTabLinks)
                {
                    e.Graphics.DrawLine(light, pnts[0].X + 1, pnts[0].Y + 1, pnts[1].X + 1, pnts[1].Y + 0);
                    e.Graphics.DrawLine(light, pnts[1].X + 1, pnts[1].Y + 0, pnts[2].X + 1, pnts[2].Y + 1);
                    e.Graphics.DrawLine(light, pnts[2].X + 1, pnts[2].Y + 1, pnts[3].X - 1, pnts[3].Y + 1);
                    e.Graphics.DrawLine(light, pnts[5].X + 1, pnts[5].Y + 1, pnts[6].X - 1, pnts[6].Y + 1);
                    e.Graphics.DrawLine(light, pnts[8].X + 1, pnts[8].Y - 1, pnts[9].X + 1, pnts[9].Y + 1);
                    e.Graphics.DrawLine(light, pnts[9].X + 1, pnts[9].Y + 1, pnts[0].X + 1, pnts[0].Y + 1);
                    e.Graphics.DrawLine(dark, pnts[3].X - 1, pnts[3].Y + 1, pnts[4].X - 1, pnts[4].Y + 0);
                    e.Graphics.DrawLine(dark, pnts[4].X - 1, pnts[4].Y + 0, pnts[5].X - 1, pnts[5].Y + 1);
                    e.Graphics.DrawLine(dark, pnts[6].X - 1, pnts[6].Y + 1, pnts[7].X - 1, pnts[7].Y - 1);
                    e.Graphics.DrawLine(dark, pnts[7].X - 1, pnts[7].Y - 1, pnts[8].X + 1, pnts[8].Y - 1);
                }
                else
                {
                    e.Graphics.DrawLine(light, pnts[0].X + 1, pnts[0].Y + 1, pnts[1].X + 1, pnts[1].Y + 1);
                    e.Graphics.DrawLine(light, pnts[1].X + 1, pnts[1].Y + 1, pnts[2].X + 1, pnts[2].Y + 1);
                    e.Graphics.DrawLine(light, pnts[2].X + 1, pnts[2].Y + 1, pnts[3].X + 1, pnts[3].Y + 0);
                    e.Graphics.DrawLine(dark, pnts[3].X + 1, pnts[3].Y - 1, pnts[4].X + 1, pnts[4].Y - 1);
                    e.Graphics.DrawLine(dark, pnts[4].X + 1, pnts[4].Y - 1, pnts[5].X + 1, pnts[5].Y - 1);
                    e.Graphics.DrawLine(light, pnts[5].X + 1, pnts[5].Y - 1, pnts[6].X + 1, pnts[6].Y - 1);
                    e.Graphics.DrawLine(dark, pnts[6].X + 1, pnts[6].Y - 1, pnts[7].X - 1, pnts[7].Y - 1);
                    e.Graphics.DrawLine(dark, pnts[7].X - 1, pnts[7].Y - 1, pnts[8].X - 1, pnts[8].Y + 1);
                    e.Graphics.DrawLine(light, pnts[8].X - 1, pnts[8].Y + 1, pnts[9].X + 1, pnts[9].Y + 1);
                    e.Graphics.DrawLine(light, pnts[9].X + 1, pnts[9].Y + 1, pnts[0].X + 1, pnts[0].Y + 1);
                }
            }
        }

        /// <summary>
        /// Paints the key grid, at most 10 columns wide and 20 rows for the global keypad (seite
        /// null) or 12 rows for a page, further capped by the configured counts, where a page size
        /// of 0 or less becomes 1. A page background image is drawn first, with a leading ".\"
        /// resolved against ActualStammPath. In setup or price dialog mode, placeholder slots are
        /// painted in a first pass and real keys in a second, so enlarged or shifted keys draw over
        /// the empty outlines.
        /// </summary>
        void paintButtons(PaintEventArgs e, Point pt, StammSeite seite, Rectangle butArrayRect)
        {
            int nX = 10;
            int nY = seite == null ? 20 : 12;

            int ZiffAnzX = seite == null ? Globals.StammDaten.AnzZiff_X : (seite.Size.Width <= 0 ? 1 : seite.Size.Width);
            int ZiffAnzY = seite == null ? Globals.StammDaten.AnzZiff_Y : (seite.Size.Height <= 0 ? 1 : seite.Size.Height);

            // hintergrund image
            try
            {
                if (seite != null)
                {
                    if (seite.BKImage.Length > 0)
                    {
                        String filename = "";
                        if (seite.BKImage.StartsWith(@".\"))
                            filename = Path.Combine(Globals.ActualStammPath, seite.BKImage.Replace(@".\", ""));
                        else
                            filename = seite.BKImage;

                        if (File.Exists(filename))
                        {
                            using (Bitmap image = new Bitmap(filename))
                            {
                                e.Graphics.DrawImage(image, butArrayRect);
                            }
                        }
                    }
                }
            }
            catch (Exception Exp)
            {
                Globals.KassaLog.ErrorFormat("paintButtons: {0}\n{1}", Exp.Message, Exp.StackTrace);
            }

            int nPointOnTaste = PointInBut(butArrayRect, pt, seite, true, out Rectangle butRect, out StammTaste taste);
            // Cell size by integer division; example: 805 pixels wide over 10 columns gives 80,
            // with 5 pixels left unused on the right.
            Size butSize = new Size(butArrayRect.Width / ZiffAnzX,
                                    butArrayRect.Height / ZiffAnzY);

            if (this.SetupDlgIsVisible() || this.IsPluPreisDialog())
            {
                for (int nRow = 0; nRow < nY && nRow < ZiffAnzY; nRow++)
                {
                    for (int nColumn = 0; nColumn < nX && nColumn < ZiffAnzX; nColumn++)
                    {
                        bool bMouse = false;
                        // Hover match uses the same numbering as paintBut: TastOff + row*10 +
                        // column.
                        if (seite != null && (seite.TastOff + (nRow * nX + nColumn)) == nPointOnTaste)
                            bMouse = true;
                        if (seite == null && (nRow * nX + nColumn) == nPointOnTaste)
                            bMouse = true;
                        taste = Globals.StammDaten.getStammTaste(nColumn, nRow, seite == null ? -1 : seite.Index, false);
                        if (taste == null || !(taste.Enable && taste.Exist))
                            paintBut(e, butArrayRect, taste, butSize, nColumn, nRow, seite == null ? -1 : seite.Index, bMouse);
                    }
                }
            }

            for (int nRow = 0; nRow < nY && nRow < ZiffAnzY; nRow++)
            {
                for (int nColumn = 0; nColumn < nX && nColumn < ZiffAnzX; nColumn++)
                {
                    bool bMouse = false;
                    if (seite != null && (seite.TastOff + (nRow * nX + nColumn)) == nPointOnTaste)
                        bMouse = true;
                    if (seite == null && (nRow * nX + nColumn) == nPointOnTaste)
                        bMouse = true;

                    taste = Globals.StammDaten.getStammTaste(nColumn, nRow, seite == null ? -1 : seite.Index, false);
                    if (taste != null && taste.Enable && taste.Exist)
                        paintBut(e, butArrayRect, taste, butSize, nColumn, nRow, seite == null ? -1 : seite.Index, bMouse);
                }
            }


        }
        /// <summary>
        /// Returns the column and row counts, not pixels, using the same rules as paintButtons;
        /// MoveButton divides the area by them.
        /// </summary>
        Size butArrayRectSize(StammSeite seite, Rectangle butArrayRect)
        {
            int ZiffAnzX = seite == null ? Globals.StammDaten.AnzZiff_X : (seite.Size.Width <= 0 ? 1 : seite.Size.Width);
            int ZiffAnzY = seite == null ? Globals.StammDaten.AnzZiff_Y : (seite.Size.Height <= 0 ? 1 : seite.Size.Height);
            return new Size(ZiffAnzX, ZiffAnzY);
        }

        #endregion

        #region Button-Moving
        /// <summary>
        /// Sets the edge flags from where the pointer sits within the 5-pixel bands, then picks the
        /// cursor. Example: Right 200 flags the right edge for X from 195 to 200. When several
        /// checks match, the later assignment wins, and a press away from every edge shows the move
        /// cursor.
        /// </summary>
        void setMovingCursor(Rectangle butRect, MouseEventArgs e)
        {
            bSizeH_R = false;
            bSizeH_L = false;
            bSizeV_U = false;
            bSizeV_O = false;

            bSizeH_R = (e.Location.X <= butRect.Right && !(e.Location.X < butRect.Right - ButKlickMargin - ButArrPadding));
            bSizeH_L = (e.Location.X >= butRect.Left && !(e.Location.X > butRect.Left + ButKlickMargin + ButArrPadding));

            bSizeV_U = (e.Location.Y <= butRect.Bottom && !(e.Location.Y < butRect.Bottom - ButKlickMargin - ButArrPadding));
            bSizeV_O = (e.Location.Y >= butRect.Top && !(e.Location.Y > butRect.Top + ButKlickMargin + ButArrPadding));

            if ((bSizeH_R || bSizeH_L) && !bSizeV_U && !bSizeV_O)
                Cursor.Current = Cursors.SizeWE;


            if (!bSizeH_R && !bSizeH_L && (bSizeV_U || bSizeV_O))
                Cursor.Current = Cursors.SizeNS;

            if ((bSizeH_R && bSizeV_U) || (bSizeH_L && bSizeV_O))
                Cursor.Current = Cursors.SizeNWSE;

            if ((bSizeH_R && bSizeV_O) || (bSizeH_L && bSizeV_U))
                Cursor.Current = Cursors.SizeNESW;

            if (!bSizeH_R && !bSizeV_O && !bSizeH_L && !bSizeV_U)
                Cursor.Current = Cursors.SizeAll;


        }

        /// <summary>
        /// Edge flags are only recomputed when the setup dialog's move type is FREI. The key is
        /// registered with the setup dialog, passing whether Ctrl is held, and the press point,
        /// rectangle and key are stored for MoveButton.
        /// </summary>
        void InitMoving(Panel panel, int nBut, Rectangle butRect, StammTaste taste, MouseEventArgs e)
        {
            if (this.SetupDlgMoveTyp() == TastMove.FREI)
                setMovingCursor(butRect, e);

            SetupDlg.SetupHaveButton(new Taste(nBut, taste.IsZiff), (Control.ModifierKeys.HasFlag(Keys.Control)), false);
            SetupDlg.SetupInitButtonSize();
            Point point = panel.PointToClient(Cursor.Position);
            movingButStartPos = new Point(point.X, point.Y);
            movingButRect = butRect;
            movingBut = taste;
        }

        /// <summary>
        /// Rebuilds the key's unmoved grid cell and passes the drag distance and edge flags to the
        /// setup dialog. Example: index 137, TastOff 120 gives slot 17, column 7, row 1; an 800x600
        /// area of 10x12 cells gives x 560, y 50 and size 80x50.
        /// </summary>
        void MoveButton(Panel panel, StammSeite seite, Rectangle butArrayRect)
        {

            if (movingBut == null) return;

            Size sz = butArrayRectSize(seite, butArrayRect);
            int nIndex = movingBut.Index - (seite == null ? 0 : seite.TastOff);
            Rectangle staticButRect = new Rectangle(
                    butArrayRect.Left + (nIndex % 10) * butArrayRect.Width / sz.Width,
                    butArrayRect.Top + (nIndex / 10) * butArrayRect.Height / sz.Height,
                    butArrayRect.Width / sz.Width,
                    butArrayRect.Height / sz.Height
            );

            Point point = panel.PointToClient(Cursor.Position);
            int nX = point.X - movingButStartPos.X;
            int nY = point.Y - movingButStartPos.Y;
            // No movement since the press means nothing to resize and no repaint.
            if (nY == 0 && nX == 0) return;

            this.SetupDlg.SetupHaveButtonSize(staticButRect, bSizeH_R, bSizeH_L, bSizeV_U, bSizeV_O, nX, nY);

            // false repaints only the panel itself, not its child controls.
            panel.Invalidate(false);
        }
        #endregion

    }
}
