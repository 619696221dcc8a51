/*
 * Runs the main cash-register screen: which keys may be pressed, how the page tabs and button
 * captions are drawn, key sounds, and mouse handling on the button panel. It also covers the
 * numeric display above the receipt list and switching between the main view and full-size panels.
 * Mouse handlers read and change the current page index (m_nAktuelleSeite with its setup and
 * previous-page copies) and route button hits to the setup dialog, the price dialog or
 * Taste_Click. The display keeps the real text in Display_Text and a copy in Display_TextRight
 * that may be masked with '*'; Main_bZiffMode decides whether a new digit is appended or replaces
 * the text. labelDisplay_Paint draws these fields, so every writer ends by invalidating the label.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Management;
using System.Media;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using static Kassa.MainForm;

namespace Kassa
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Decides whether a key is enabled, and the order of the checks matters: early returns
        /// give open dialogs, an expired key and the billing rights priority over the final
        /// active-mode rule.
        /// </summary>
        private bool IsAktiv(StammTaste taste)
        {
            #region Buttons die leicht zu öffnen sind  
            // While the setup or price dialog is open, every key counts as enabled so that any
            // button can be picked there.
            if (SetupDlgIsVisible() || IsPluPreisDialog())
                return true;
            #endregion

            #region  Chefbediener Taste ?
            // Without a logged-in waiter the null-coalescing yields false, so keys reserved for
            // the head waiter stay locked until one logs in.
            if (taste.NUR_CHEF_BEDIENER)
                if (!(Main_Kellner?.KB_OBER ?? false))
                    return false;
            #endregion

            #region  Berechtigung Prog,Import,Export ?
            if (taste.KeyID == KEY.ID.PROG
             || taste.KeyID == KEY.ID.IMPORT
             || taste.KeyID == KEY.ID.EXPORT)
            {
                // With an expired key, programming, import and export stay reachable, and this
                // return comes before both the rights check and the expired-key lockdown further
                // down.
                if (Globals.IsKeyExpired)
                    return true;
                // When no waiter is logged in there is no rights check here, and the result comes
                // from the final active-mode rule.
                if (Main_Kellner != null && !Main_Kellner.KB_PROG)
                    return false;
            }
            #endregion

            #region Berechtigung Abrechnung
            if (taste.KeyID == KEY.ID.ABR)
            {
                if (Globals.IsKeyExpired)
                    return true;
                // A missing waiter counts as having KB_LAGD (the ?? true), so the KelSpa billing
                // mode is allowed then, as it is for any waiter with that flag.
                if ((Main_Kellner?.KB_LAGD ?? true) && taste.Mode == (int)TagMonatAbre.ABR.KelSpa)
                    return true;
                if (Main_Kellner != null)
                {
                    TagMonatAbre.ABR Mode = (TagMonatAbre.ABR)taste.Mode;
                    // The waiter's billing right narrows the modes: Aus blocks all billing,
                    // NurEigene allows only the three waiter reports, and Tag blocks the monthly
                    // report; any other right falls through to the final rule.
                    switch (Main_Kellner.AbrMode)
                    {
                        case StammBediener.ABR.Aus: return false;
                        case StammBediener.ABR.NurEigene:
                            if (Mode != TagMonatAbre.ABR.KelSpa
                             && Mode != TagMonatAbre.ABR.KelDet
                             && Mode != TagMonatAbre.ABR.Kel)
                                return false;
                            break;
                        case StammBediener.ABR.Tag:
                            if (Mode == TagMonatAbre.ABR.Monat)
                                return false;
                            break;
                    }
                }
            }
            #endregion

            // Past the earlier special cases, an expired key locks everything except the exit key,
            // including login and digit keys.
            if (Globals.IsKeyExpired)
                return taste.KeyID == KEY.ID.ENDE;

            // In inactive mode (no waiter yet) only login keys, digits and exit work; when active,
            // every key that reaches this point is enabled.
            return Main_bAktiv 
                || taste.KeyID == KEY.ID.BEDIENER
                || taste.KeyID == KEY.ID.FIX_BEDIENER   // jeden Bediener Buttons ist moeglich auch wenn nicht aktiv
                || taste.KeyID == KEY.ID.VAR_BEDIENER   // jeden Bediener Buttons ist moeglich auch wenn nicht aktiv
                || taste.KeyID == KEY.ID.ZIFF   // zuerst Ziffer dann Taste
                || taste.KeyID == KEY.ID.ENDE;   // Programm beenden geht auch im inaktiven Modus !              
        }


        #region Tabs und Buttons zeichnen
        /// <summary>
        /// Builds the outline polygon of one tab, for tabs along the top (bTabLinks false) or down
        /// the left side (true), with 5-pixel cut corners on the tab.
        /// </summary>
        Point[] calcTabPoints(Rectangle rect, Size tabSize, int nIndex, bool bActive, int maxPages, bool bTabLinks)
        {  
            Point[] thePoints;
            // An index past the tab count, or no tab height, gives only the 4-point content
            // rectangle below (or to the right of) the tab strip, with no tab shape.
            if (nIndex >= maxPages || tabSize.Height <= 0)
            {
                if(!bTabLinks)
                thePoints = new Point[4] {
                    new Point(rect.Right , rect.Top + tabSize.Height),
                    new Point(rect.Right , rect.Bottom),
                    new Point(rect.Left, rect.Bottom),
                    new Point(rect.Left , rect.Top + tabSize.Height)
                 };
                else
                    thePoints = new Point[4] {
                    new Point(rect.Left + tabSize.Width, rect.Top),
                    new Point(rect.Right , rect.Top ),
                    new Point(rect.Right , rect.Bottom),
                    new Point(rect.Left + tabSize.Width , rect.Bottom)
                 };
            }
            else
            {
                // Tab number nIndex sits at nIndex * tab size. For example, top tabs of 100x30 at
                // rect 0,0 with nIndex 2 give x from 200 to 300, corners cut at 205 and 295, and
                // the base line at y 30.
                if (!bTabLinks)
                    thePoints = new Point[6] {
                        new Point(rect.Left + (tabSize.Width * nIndex), rect.Top + tabSize.Height),
                        new Point(rect.Left + (tabSize.Width * nIndex), rect.Top +5),
                        new Point(rect.Left + (tabSize.Width * nIndex) + 5, rect.Top),
                        new Point(rect.Left + (tabSize.Width * (nIndex+1)) - 5, rect.Top),
                        new Point(rect.Left + (tabSize.Width * (nIndex+1)), rect.Top +5),
                        new Point(rect.Left + (tabSize.Width * (nIndex+1)), rect.Top + tabSize.Height)
                    };
                else
                    thePoints = new Point[6] {
                        new Point(rect.Left + tabSize.Width, rect.Top + (tabSize.Height * nIndex)),
                        new Point(rect.Left +5, rect.Top + (tabSize.Height * nIndex)),
                        new Point(rect.Left, rect.Top +5 + (tabSize.Height * nIndex)),
                        new Point(rect.Left, rect.Top-5 + (tabSize.Height * (nIndex+1))),
                        new Point(rect.Left +5, rect.Top + (tabSize.Height * (nIndex+1))),
                        new Point(rect.Left + tabSize.Width, rect.Top + (tabSize.Height * (nIndex+1)))
                    };
            }

            // For the active tab the content rectangle is appended to the tab shape, so tab and
            // page form one closed outline without a line under the tab; the 4-point fallback is
            // never extended.
            if (bActive && thePoints.Length == 6)
            {
                // Array.Resize keeps the six tab points and adds room for the four rectangle
                // corners at indices 6 to 9.
                Array.Resize(ref thePoints, 10);
                if (!bTabLinks)
                {
                    thePoints[6] = new Point(rect.Right, rect.Top + tabSize.Height);
                    thePoints[7] = new Point(rect.Right, rect.Bottom);
                    thePoints[8] = new Point(rect.Left, rect.Bottom);
                    thePoints[9] = new Point(rect.Left, rect.Top + tabSize.Height);
                }
                else
                {
                    thePoints[6] = new Point(rect.Left + tabSize.Width, rect.Bottom);
                    thePoints[7] = new Point(rect.Right, rect.Bottom);
                    thePoints[8] = new Point(rect.Right, rect.Top);
                    thePoints[9] = new Point(rect.Left + tabSize.Width , rect.Top );
                }
            }
            return thePoints;
        }

        /// <summary>
        /// Finds where to wrap strInp so the first part fits nSize pixels, breaking only at spaces.
        /// It returns the break index with the first part in strErster, or the full length when no
        /// break is needed or possible.
        /// </summary>
        int split(Graphics g, Font font, int nSize, string strInp, out string strErster)
        {
            int nLast = strInp.Length;
            char cSearch = ' ';
            int n =0;
            strErster = strInp;
            // If the whole text fits, the full length tells the caller not to split.
            if ((int)(g.MeasureString(strInp, font)).Width <= nSize)
                return strInp.Length;
            // A text with no space (-1) or with a space at index 0 skips the loop and returns its
            // full length, so such a line is never wrapped.
            n = strInp.IndexOf(cSearch, n);
            while (n > 0)
            {
                strErster = strInp.Substring(0,n);
                // Even a first word that is too wide is returned as the first part, so it is drawn
                // over-wide and cut by the clip.
                if ((int)(g.MeasureString(strErster, font)).Width > nSize)
                    return n;
                nLast = n;
                int n2 = strInp.IndexOf(cSearch, n + 1);
                // No further space: the prefix up to the current space fits, so break there.
                // Example: for "Cola Zero Light" where "Cola Zero" fits, this returns 9 with
                // strErster "Cola Zero".
                if (n2 < 0)
                    return n;
                string s = strInp.Substring(0, n2);
                // Look one word ahead: if adding it overflows, the break stays at the current
                // space.
                if ((int)(g.MeasureString(s, font)).Width > nSize)
                    return n;
                nLast = n = n2;
            }
            return nLast;
        }

        /// <summary>
        /// Splits a caption into lines. '?' and the two-character sequence backslash-n are explicit
        /// breaks, empty pieces are dropped, and each piece is then wrapped at spaces to the
        /// rectangle width.
        /// </summary>
        List<string> paintMehrZeilen(string strText, Graphics g, Rectangle rc, Font font)
        {
            List<string> listText = strText.Split(new string[] { "?", "\\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            for (int i=0; i<listText.Count; i++)
            {
                string s = listText[i];
                string theLine = "";
                int n=0;
                while (n < s.Length && n >= 0)
                {
                    // split returns the length when the rest fits, which ends the loop; a smaller
                    // index means the text is wrapped there.
                    n = split(g, font, rc.Width, s, out theLine);
                    if (n < s.Length)
                    {
                        // Inserts the fitting first part before the current entry and moves i to
                        // the remainder, which has its space dropped (n + 1). The for-loop then
                        // continues after the pieces already wrapped.
                        listText.Insert(i++, theLine);
                        s = s.Substring(n + 1);
                        listText[i] = s;
                    }
                }
            }
            return listText;
        }

        /// <summary>
        /// Draws the wrapped lines centred horizontally, spaced by font height + 1 and clipped to
        /// rc. With bNrLinks, the first word of the first line (such as a number) is drawn
        /// left-aligned on its own.
        /// </summary>
        void paintMehrZeilen(string strText, PaintEventArgs e, Rectangle rc, Font font,Brush color, bool bEnable, bool bNrLinks=false)
        {
            List<string> listText = paintMehrZeilen(strText, e.Graphics, rc, font);
            e.Graphics.Clip = new Region(rc);
            for (int i=0; i<listText.Count; i++)
            {
                if (i == 0 && bNrLinks)
                {
                    int n = listText[i].IndexOf(' ');
                    if (n > 0)
                    {
                        string sLinks = listText[i].Substring(0, n);
                        listText[i] = listText[i].Substring(n + 1);
                        e.Graphics.DrawString(sLinks, font, (bEnable ? color : SystemBrushes.GrayText), rc.Left + 5
                                             , rc.Top + rc.Height / (1 + listText.Count) - (font.Height - 1) / 2 - 1 + i * (font.Height + 1));
                    }
                }

                SizeF sz = e.Graphics.MeasureString(listText[i], font);
                e.Graphics.DrawString(listText[i], font, (bEnable ? color : SystemBrushes.GrayText), rc.Left + (rc.Width - (float)sz.Width) / 2
                                     , rc.Top + rc.Height / (1 + listText.Count) - (font.Height - 1) / 2 - 1 + i * (font.Height + 1));
            }
            // Sets the clip back to the paint area so later drawing in the same paint call is not
            // confined to this button.
            e.Graphics.Clip = new Region(e.ClipRectangle);
        }

        /// <summary>
        /// Paint handler for the button panel: draws the page tabs with hover state, then the
        /// button grid of the current page. Errors are logged and not rethrown, so a bad page
        /// layout does not break painting.
        /// </summary>
        void onPaintTabPages(object sender, PaintEventArgs e)
        {
            try
            {
                int nAnzahl = Globals.StammDaten.SeitenAnzahl;
                StammSeite seite = Globals.StammDaten.getStammSeite(m_nAktuelleSeite, true);

                Rectangle rect = rectTabSeite((sender as SplitterPanel).ClientRectangle);  // der ganze Bereich  Platz rechts oben
                Point p = (sender as Control).PointToClient(Cursor.Position);
                bool bTabLinks = Globals.StammDaten.SeiteTabLinks;

                // Only top tabs are scaled by form height relative to 900 pixels. For example,
                // TabHoehe 40 on a 1080-pixel form gives 48; left tabs keep their set width.
                int nTabHeight = (Globals.StammDaten.SeitenAnzahl == 0 ? 0 : Globals.StammDaten.TabHoehe);
                if (!bTabLinks)
                    nTabHeight = (int)((float)nTabHeight * this.Height / 900);  // vorher basiere auf 900 Höhe
                Size tabSize = new Size(0, 0);
                if (nTabHeight > 0 && nAnzahl > 0)
                {
                    if (!bTabLinks)
                        tabSize = new Size(rect.Width / nAnzahl, nTabHeight);
                    else
                        tabSize = new Size(nTabHeight, rect.Height / nAnzahl);
                    for (int n = 0; n < nAnzahl; n++)
                    {
                        bool bHover = false;
                        // Hover highlight is applied only to tabs other than the current one, and
                        // only when the cursor position found above is over that tab.
                        if (n != m_nAktuelleSeite)
                            if (PointInTab(rect, p) == n)
                                bHover = true;
                        paintTab(e, rect, tabSize, n, bHover, (n == m_nAktuelleSeite), true, nAnzahl, bTabLinks);
                    }
                }
                // When there is no tab strip, or the current page index lies beyond the page
                // count, the current page is drawn once more on its own so its frame still
                // appears.
                if (nTabHeight <= 0 || m_nAktuelleSeite >= nAnzahl)
                    paintTab(e, rect, tabSize, m_nAktuelleSeite, true, true, true, nAnzahl, bTabLinks);

                // The button grid is painted only if at least 100 pixels remain in both directions
                // beside the tab strip, which avoids drawing into a collapsed panel.
                if ((!bTabLinks && rect.Height - nTabHeight >= 100 && rect.Width >= 100) ||
                    (bTabLinks && rect.Width - nTabHeight >= 100 && rect.Height >= 100))
                {
                    Rectangle buttons = ButArrayRect(rect);
                    paintButtons(e, p, seite, buttons);
                }
            }
            catch (Exception ex)
            {
                Globals.KassaLog.ErrorFormat("MainForm:onPaintTabPages {0} - {1}", ex.GetType().ToString(), ex.Message);
            }
        }
        #endregion


        private void PlayTab()
        {
            if (!Globals.StammDaten.TastenTon)
                return;

            Play(Properties.Resources.beep29);
        }
        private void PlayFix()
        {
            if (!Globals.StammDaten.TastenTon)
                return;
            Play(Properties.Resources.beep29);
        }
        private void PlayErr()
        {
            if (!Globals.StammDaten.TastenTon)
                return;
            Play(Properties.Resources.but10_Err);
        }
        /// <summary>
        /// Plays the key sound only for a key that exists and is enabled, and only when key sounds
        /// are switched on in the master data.
        /// </summary>
        private void Play(StammTaste taste)
        {
            if (!Globals.StammDaten.TastenTon)
                return;

            if (taste == null)
                return;
            if (!taste.Exist || !taste.Enable)
                return;
            try
            {
                Play(Properties.Resources.beep29);
            }
            catch (Exception ex)
            {
                Globals.KassaLog.ErrorFormat("playerTaste.Play: {0}\n{1}", ex.Message, ex.StackTrace);
                // On failure, a null playerTaste switches key sounds off in the master data;
                // otherwise playerTaste is cleared, so a later failure turns sounds off.
                if (playerTaste == null)
                    Globals.StammDaten.TastenTon = false;
                else
                    playerTaste = null;
            }
        }
        /// <summary>
        /// A new SoundPlayer is made for each sound and kept in the player field. The stream is
        /// rewound because the same resource stream is reused, and playback does not block. Errors
        /// are logged only.
        /// </summary>
        private void Play(Stream sTon)
        {
            try
            {
                player = new SoundPlayer(sTon);
                player.Stream.Position = 0;
                player.Play();
            }
            catch (Exception ex)
            {
                Globals.KassaLog.ErrorFormat("Fehler bei Tastenton {0}: {1}\n{2}", sTon.ToString(), ex.Message, ex.StackTrace);
            }
        }

        private void splitContainerMain_Panel2_DragOver(object sender, DragEventArgs e)
        {
            // Any drag over the button panel is accepted as a copy, so DragDrop can then place the
            // dropped data.
            e.Effect = DragDropEffects.Copy;
        }
        private void splitContainerMain_Panel2_DragDrop(object sender, DragEventArgs e)
        {
            // A page that does not exist yields null (the false argument), and the drop is
            // ignored.
            StammSeite stamSeite = Globals.StammDaten.getStammSeite(m_nAktuelleSeite, false);
            if (stamSeite == null)
                return;

            Rectangle rect = rectTabSeite((sender as SplitterPanel).ClientRectangle);
            // DragEventArgs carries screen coordinates, which are converted to panel coordinates
            // before the button hit test.
            Point p = (sender as Control).PointToClient(new Point(e.X, e.Y));
            DropButton(p, stamSeite, ButArrayRect(rect), e);
        }

        
        /// <summary>
        /// Places the receipt list below the display and the expand button in its lower-right
        /// corner. With bTopMost, the list takes the parent's height minus 80; in layout type 1 it
        /// is also shifted right past the splitter.
        /// </summary>
        void SizeBonListe(bool bTopMost=false)
        {
            Rectangle rcBut = rectTabSeite(this.splitContainerOben.Panel1.ClientRectangle);
            int border = 0;
            // The 10-pixel border matches the form padding that switchPanel sets under the same
            // kiosk, full-screen and Plus conditions.
            if (!Globals.iniVar.KioskMode)
                if (Globals.iniVar.FullScreen || !Globals.IsPlus())
                    border = 10;
            // Layout type 1 swaps the list and the button area, so the list is one pixel narrower
            // instead of one wider, which avoids overlapping the splitter.
            int nOffsets = Globals.StammDaten.LayoutType == 1 ? -1 : 1;  // lbBonliste und Anzeige nebeneinander vertauschen 
            int nLeft = Globals.StammDaten.LayoutType == 1 & bTopMost ? splitContainerMain.SplitterDistance + 1 : 0;
            int nMySize = bTopMost ? lbBonListe.Parent.Height - 80 : rcBut.Height;

            lbBonListe.Left = rcBut.Left + nLeft;
            lbBonListe.Width = rcBut.Width + nOffsets ;
            // The list starts 5 pixels below the display. Example: top 0, height 600, border 10,
            // display height 60: top = 75 and height = 600 - 60 - 9 = 531.
            lbBonListe.Top = rcBut.Top + border + Display_lbDisplay.Height + 5;
            lbBonListe.Height = nMySize - Display_lbDisplay.Height - 4 - 5;
            lbBonListe.Invalidate();
            this.splitContainerOben.Panel1.Invalidate();

            if (Globals.IsPlus())
            {
                List_butExpand.Parent = lbBonListe.Parent;
                List_butExpand.Top = lbBonListe.Top + lbBonListe.Height - List_butExpand.Height - 2;
                List_butExpand.Left = lbBonListe.Left + lbBonListe.Width - List_butExpand.Width - 1;
            }
            else
            {
                // Without Plus the expand button is only hidden and not positioned.
                List_butExpand.Visible = false;
            }
        }

        /// <summary>
        /// Lays out the display row: DisplayHoehe sets the display height and the size of a square
        /// clear button at the left edge, with the display taking the rest of the width. Example:
        /// width 400 and DisplayHoehe 60 give the display x 60 and width 340 plus the layout
        /// offset.
        /// </summary>
        private void splitContainerOben_Panel1_Resize(object sender, EventArgs e)
        {
            Rectangle rcBut = rectTabSeite((sender as SplitterPanel).ClientRectangle);
            int border = 0;
            if (!Globals.iniVar.KioskMode)
                if (Globals.iniVar.FullScreen || !Globals.IsPlus())
                    border = 10;
            int nOffsets = Globals.StammDaten.LayoutType == 1 ? -1 : 1;  // lbBonliste und Anzeige nebeneinander vertauschen
            int nDispWidth = Globals.StammDaten.DisplayHoehe;

            Display_lbDisplay.Top = rcBut.Top + border;
            Display_lbDisplay.Left = rcBut.Left + nDispWidth;
            Display_lbDisplay.Width = rcBut.Width - nDispWidth + nOffsets ;
            Display_lbDisplay.Height = nDispWidth;
            Display_butCLR.Top = rcBut.Top + border;
            Display_butCLR.Left = rcBut.Left;
            Display_butCLR.Width = nDispWidth;
            Display_butCLR.Height = nDispWidth;
            lbBonListe.Width = rcBut.Width + nOffsets;
        }
        
        private void Panel_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the mouse ends any free button move that MouseDown started.
            movingBut = null;
        }

        /// <summary>
        /// Mouse move on the button panel drives free moving, tab hover, button hover and raster
        /// dragging. Repaints happen only when the hovered tab or button changes, which keeps the
        /// panel from redrawing on every move.
        /// </summary>
        private void splitContainerMain_Panel2_MouseMove(object sender, MouseEventArgs e)
        {
            Rectangle rectBut;
            StammTaste tasteLast;
            StammSeite stamSeite = Globals.StammDaten.getStammSeite(m_nAktuelleSeite, true);
            Rectangle rect = rectTabSeite((sender as SplitterPanel).ClientRectangle);
            Rectangle buttons = ButArrayRect(rect);
            // In free-move setup mode, a held left button moves the grabbed button and ends here;
            // without it, the cursor shows that a button can be grabbed.
            if(SetupDlgMoveTyp() == TastMove.FREI)
            {
                if (e.Button == MouseButtons.Left)
                {
                    MoveButton((sender as Panel), stamSeite, buttons);
                    return;
                }
                else
                {
                    int theBut = PointInBut(buttons, e.Location, stamSeite, true, out rectBut, out tasteLast, false);
                    if (theBut >= 0)
                        setMovingCursor(rectBut, e);
                }
            }

            #region  TabPages am Seitenanfang oder rechts
            // The tab strip is checked before the buttons. m_nLastMouseTab keeps the last hovered
            // tab so the panel repaints only when the tab under the cursor changes.
            int theTab = PointInTab(rect, e.Location);
            if (theTab >= 0)
            {
                if (theTab != m_nLastMouseTab)
                    (sender as SplitterPanel).Invalidate(false);
                m_nLastMouseTab = theTab;
                return;
            }
            #endregion

            int theButton = PointInBut(buttons, e.Location, stamSeite, true, out rectBut, out tasteLast);
            if (nLastBut != theButton)
                (sender as SplitterPanel).Invalidate(false);
            nLastBut = theButton;

            if (theButton < 0)
                return;

            // In raster setup mode, dragging with the left button starts drag-and-drop of the key,
            // which the DragDrop handler completes.
            if (e.Button == MouseButtons.Left)
                if (SetupDlgMoveTyp() == TastMove.RASTER)
                    DragButton(e, tasteLast);
        }

        /// <summary>
        /// Mouse down on the button panel first handles tab clicks, then free moving, the
        /// right-click menu, and finally a button press. A press goes to the setup dialog, the
        /// price dialog, or normal key handling, in that order of priority.
        /// </summary>
        private void splitContainerMain_Panel2_MouseDown(object sender, MouseEventArgs e)
        {
            // The press position is kept in Mouse_X and Mouse_Y.
            Mouse_X = e.X;
            Mouse_Y = e.Y;
            StammSeite stamSeite;
            Rectangle rect = rectTabSeite((sender as SplitterPanel).ClientRectangle);  // der ganze Bereich Platz rechts oben

            #region Tabs am Rand
            int nTheTab = PointInTab(rect, e.Location);
            if (nTheTab >= 0 && e.Button == MouseButtons.Left )
            {
                // With the setup dialog open, a tab click only selects the page for setup;
                // disabled and table-plan pages are not checked then.
                if (SetupDlgIsVisible())
                {
                    m_nAktuelleSeiteSetup = nTheTab;
                    SetupDlg.SetupHaveSeite(m_nAktuelleSeiteSetup);
                }
                else
                {
                    stamSeite = Globals.StammDaten.getStammSeite(nTheTab, false);
                    if (stamSeite == null)
                        return;
                    if (!stamSeite.Enable)  // Seite deaktiviert ?
                        return;
                    // A full-screen page is not switched to here; tischplanShow opens it, and the
                    // current page stays unchanged.
                    if (stamSeite.FullScreen) // Tischplan nur im Fullscreen-Mode
                    {
                        PlayTab();
                        m_nAktuelleSeiteSetup = nTheTab;
                        tischplanShow(stamSeite);
                        return;
                    }
                }
                PlayTab();
                // The previous page is kept so that pages with TastClose can return to it after a
                // key press.
                m_nAktuelleSeiteLast = m_nAktuelleSeite;
                m_nAktuelleSeiteSetup = m_nAktuelleSeite = nTheTab;
                (sender as SplitterPanel).Invalidate(false);
                return;
            }
            #endregion

            StammSeite stamTmp = Globals.StammDaten.getStammSeite(m_nAktuelleSeite,true);
            Rectangle buttons = ButArrayRect(rect);

            #region  Buttons verschieben
            // In free-move mode a left press on a button starts the move; the tab check above has
            // already run, so tabs are never moved.
            if(e.Button == MouseButtons.Left && SetupDlgMoveTyp() == TastMove.FREI)
            {
                Rectangle rectBut;
                StammTaste tasteLast;
                int theButton = PointInBut(buttons, e.Location, stamTmp, true, out rectBut, out tasteLast, false);
                if(theButton >= 0)
                {
                    InitMoving((sender as Panel), theButton, rectBut, tasteLast, e);
                    (sender as SplitterPanel).Invalidate(false);
                    return;
                }
            }
            #endregion
            
            if (e.Button == MouseButtons.Right && !SetupDlgIsVisible())
            {
                ShowContext((sender as Control), e.Location, stamTmp);
                return;
            }
            
            // The fourth argument is true only outside the setup and price dialogs, so hit testing
            // in those dialogs uses the other mode.
            int theBut = PointInBut(buttons, e.Location, stamTmp, !SetupDlgIsVisible() && !IsPluPreisDialog(), out Rectangle rectBut1, out StammTaste taste);
            if (theBut >= 0)
            {
                (sender as SplitterPanel).Invalidate(false);
                if (SetupDlgIsVisible())
                {
                    PlayFix();
                    // The setup dialog receives the button index as a new Taste together with
                    // whether Ctrl is held.
                    SetupDlg.SetupHaveButton(new Taste(theBut, false), (ModifierKeys & Keys.Control) == Keys.Control, false );
                }
                else if(IsPluPreisDialog())
                {
                    PlayFix();
                    // Without a key assigned to the spot, a new StammTaste built from the index is
                    // passed, so empty spots can be chosen in the price dialog.
                    StammTaste s = taste ?? new StammTaste(theBut, false);
                    PluPreisDialog.PluPreisHaveButton(s);
                }
                else if(taste != null)
                { 
                    Taste_Click(taste);
                    // A page-change key has just set the page itself, so the
                    // return-to-previous-page step must not undo it.
                    if (taste.KeyID == KEY.ID.SEITE)
                        return;
                    if (!stamTmp.FullScreen && !stamTmp.Liste)
                    {
                        // A TastClose page is a pop-up page: after one key press the view returns
                        // to the page that was active before.
                        if (stamTmp.TastClose)
                        {
                            if (m_nAktuelleSeite != m_nAktuelleSeiteLast)
                            {
                                m_nAktuelleSeiteSetup = m_nAktuelleSeite = m_nAktuelleSeiteLast;
                                stamTmp = Globals.StammDaten.getStammSeite(m_nAktuelleSeite, false);
                                if (stamTmp == null)
                                    return;
                                if (!stamTmp.Enable)  // Seite deaktiviert ?
                                    return;
                                if (stamTmp.FullScreen) // Tischplan nur im Fullscreen-Mode
                                {
                                    PlayTab();
                                    m_nAktuelleSeiteSetup = nTheTab;
                                    tischplanShow(stamTmp);
                                    return;
                                }
                                (sender as SplitterPanel).Invalidate(false);
                            }                            
                        }
                    }                
                }
            }
            else if(IsPluPreisDialog())
            {
                theBut = PointInBut(buttons, e.Location, stamTmp, false, out rectBut1, out taste);
                if (theBut >= 0)
                {
                    StammTaste s = new StammTaste(theBut, false);
                    PluPreisDialog.PluPreisHaveButton(s);
                }
            }
        }
        #region ShowDisplay
        /// <summary>
        /// Shows the current receipt total on the display, computed from the list items as a cash
        /// payment. With a discount, the first line holds the discount percent with the amount and
        /// the second line the gross amount.
        /// </summary>
        public string ShowDisplaySumme(bool bClear = true, bool bShowExt = true)
        {
            string s = "";
            BonListe l = new BonListe(lbBonListe.Items, false, true);
            Int64 nSumme = l.CalcSumme(false, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);

            int nRabatt = 0;

            // The discount is read only while the receipt list is valid; otherwise it stays 0 and
            // the plain total is shown.
            if (Main_bListeValid)
                nRabatt = l.Rabatt();
            if (nRabatt > 0)
            {
                // The tab separates the left text from the amount: labelDisplayPaintLeftRight
                // draws the part before it at the left edge and the amount right-aligned.
                DisplayWrite(string.Format("{0}{1}\t{2}", nRabatt, "% Rabatt", helper.Ziff2Komm(nSumme)), bClear, "", bShowExt);
                DisplayWrite2("", "Betrag Brutto: " + helper.Ziff2Komm(l.CalcSumme(true, ZahlArt.BAR, true, Globals.StammDaten.sysNetto)));
            }
            else
            {
                DisplayWrite("Summe:\t" + helper.Ziff2Komm(nSumme), bClear, "", bShowExt);
                DisplayWrite2("", "");
            }

            // Without clearing, digit entry ends and the waiter's price level is restored, except
            // when an exclusive price type is active.
            if (!bClear)
            {
                Main_bZiffMode = false;
                if (Main_PreisExklusiv != PreisArt.exclusiv && Main_PreisExklusiv != PreisArt.fixexclusiv)
                    setKelPreis();
            }
            return s;
        }

        /// <summary>
        /// Sets the first display line. bClear first resets all display fields, digit mode, the
        /// price level and, when bDispExt is set, the customer displays. A null s only clears, and
        /// the label is repainted in every case.
        /// </summary>
        public void DisplayWrite(string s, bool bClear, string strDisp1="", bool bDispExt = true)
        {
            // Only real text written without clearing is logged, so clearing produces no log
            // entry.
            if (s != null && s.Length > 0 && !bClear)
                Globals.AktivLog.Write("Main", "", "DisplayWrite", (bClear ? "Clear" : ""), null, "", null, "", "", "\"" + s + "\"");
            if (bClear)
            {
                Display_Text = "";
                Display_TextRight = "";
                Display_Text2left = "" ;
                Display_Text2right = "";
                Display_lbDisplay.Text = "";
                Main_bZiffMode = false;
                setKelPreis();
                if (bDispExt)
                {
                    Globals.Display.Clear(StammDisplay.DispType.Kunden);
                    extScreen?.Clear(false);
                }
            }
            if (s != null)
            {
                Display_Text = s;
                Display_Text2left = "";
                Display_Text2right = "";

                string s1 = s;
                // Display_Text keeps the real digits for DisplayParse, while the visible copy
                // masks them. Example: "1234" in inactive mode shows "****", as does any text that
                // starts with '*'.
                if (!Main_bAktiv || s.StartsWith("*")) // Preiseingabe im inaktiven Modus nur Sterne anzeigen
                    s1 = (new Regex("\\d")).Replace(s, "*");    // alle Ziffern durch * ersetzen
                Display_TextRight = s1;

                // Nothing goes to the customer displays in inactive mode, so masked entries never
                // reach the customer.
                if (bDispExt && Main_bAktiv)
                {
                    extScreen?.Write(strDisp1, s);
                    Globals.Display.WriteBonLine(StammDisplay.DispType.Kunden, 0, strDisp1, s);
                }
            }
            Display_lbDisplay.Invalidate();
        }

        public void DisplayWrite2(string strLeft, string strRight)
        {
            if (!string.IsNullOrEmpty(strLeft) || !string.IsNullOrEmpty(strRight))
                Globals.AktivLog.Write("Main", "", "DisplayWrite2", "2. Zeile", null, "", null, "", "", "\"" + strLeft + " - " + strRight + "\"");
            Display_Text2left = strLeft;
            Display_Text2right = strRight;
            Display_lbDisplay.Invalidate();
        }

        /// <summary>
        /// Adds a typed character to the display. In digit mode it is appended; otherwise it
        /// replaces the previous text. Either way digit mode is switched on afterwards.
        /// </summary>
        private void DisplayAdd(string s)
        {
            string s1 = s;
            // The mask test looks at the text before appending, so an entry started with '*' keeps
            // masking each further digit. The letters A to F are masked too.
            if (!Main_bAktiv || Display_Text.StartsWith("*")) // Preiseingabe im inaktiven Modus nur Sterne anzeigen     
            {
                s1 = (new Regex("\\d")).Replace(s, "*");    // alle Ziffern durch * ersetzen
                s1 = s1.Replace('A', '*').Replace('B', '*').Replace('C', '*').Replace('D', '*').Replace('E', '*').Replace('F', '*');
            }
            if (Main_bZiffMode)
            {
                Display_Text += s;
                Display_TextRight += s1;
                // Focus goes to the display label so that further keystrokes reach its key
                // handler.
                Display_lbDisplay.Focus();
            }
            else
            {
                Display_Text = s;
                Display_TextRight = s1;
            }
            Main_bZiffMode = true;
            Display_lbDisplay.Invalidate();
        }

        /// <summary>
        /// Returns the raw entry text trimmed and in lower case; this is the unmasked value, not
        /// the starred copy.
        /// </summary>
        public string Display
        {
            get
            {
                return Display_Text.Trim().ToLower();
            }
        }

        /// <summary>
        /// Eingabe von Ziffern Artikelnummer oder Preis
        /// </summary>
        /// <returns>Ziffer if eingelesen</returns>
        public Int64 DisplayParse()
        {
            // 0 is returned outside digit mode and for any text that is not a plain whole number,
            // so 0 also means no usable entry.
            Int64 nZiff = 0;
            if (!Main_bZiffMode)
                return 0;
            if (!Int64.TryParse(Display, out nZiff))
                return 0;
            return nZiff;
        }


        private void Display_butCLR_Click(object sender, EventArgs e)
        {
            Globals.AktivLog.Write("Main", "", "Display", "Button Clear");
            // The clear button empties the receipt list only when no digits are being entered and
            // the list is not valid; during digit entry it clears just the entry.
            if (!Main_bZiffMode && !Main_bListeValid)
                ListBoxClear();
            DisplayWrite("", true);
            Main_bZiffMode = false;
            ShowDisplaySumme();
        }
        #endregion

        #region Display Painting
        /// <summary>
        /// Builds the info text for the display: the waiter number and display name when a waiter
        /// is set, the area name unless it is the bar, and the price level without '?'. Parts are
        /// joined with single spaces.
        /// </summary>
        private string createStringLeft()
        {
            string sTmp = "";
            if (Main_KellnerNr > 0)
                sTmp += (sTmp.Length > 0 ? " " : "") + Main_KellnerNr.ToString() + " " + Globals.StammDaten.getStammKellnerDisplay(Main_KellnerNr);
            if (!Main_bereich.IsBar)
                sTmp += (sTmp.Length > 0 ? " " : "") + Main_bereich.Name;
            sTmp += (sTmp.Length > 0 ? " " : "") + Main_strPreisEbene.Replace("?", "");  // Anzeige der Preisebene im Display

            return sTmp;
        }

        /// <summary>
        /// Draws one display line: strRight is drawn right-aligned. If it contains a tab, the part
        /// before the tab goes to the left edge instead of strLeft, and strLeft is drawn only when
        /// there is no such part.
        /// </summary>
        private void labelDisplayPaintLeftRight(Font font, Brush br, float top, string strLeft, string strRight,
                                                object sender, PaintEventArgs e)
        {
            string strWidth = "";
            int n = strRight.IndexOf('\t');
            if (n >= 0)
            {
                strWidth = strRight.Substring(0, n);
                SizeF szWidth = e.Graphics.MeasureString(strWidth, font);
                strRight = strRight.Substring(n + 1);
            }
            SizeF szRight = e.Graphics.MeasureString(strRight, font);
            SizeF szLeft = e.Graphics.MeasureString(strLeft, font);

            float rightBorder = e.ClipRectangle.Right - szRight.Width;


            if (strWidth.Length > 0)
                e.Graphics.DrawString(strWidth, font, br, e.ClipRectangle.Left, top);
            if (strRight.Length > 0)
                e.Graphics.DrawString(strRight, font, br, rightBorder, top);
            if (strLeft.Length > 0 && strWidth.Length == 0)
            {
                // In single-line display mode, the left text is clipped to the width left beside
                // the right text so the two cannot overlap.
                if (Globals.StammDaten.DisplayZeilen == 0)
                {
                    Rectangle rcLeft = new Rectangle(e.ClipRectangle.Left, e.ClipRectangle.Top,
                                                e.ClipRectangle.Width - (int)szRight.Width, e.ClipRectangle.Height);
                    e.Graphics.Clip = new Region(rcLeft);
                }
                e.Graphics.DrawString(strLeft, font, br, e.ClipRectangle.Left + 10, top);
                e.Graphics.Clip = new Region(e.ClipRectangle);
            }
        }

        /// <summary>
        /// Paints the display label in the colors of the local or online system entry, with a
        /// separate entry for training mode. It draws one centred line, or two lines when a
        /// second-line text exists. Errors are logged and painting stops.
        /// </summary>
        private void labelDisplay_Paint(object sender, PaintEventArgs e)
        {
            float margin = e.Graphics.ClipBounds.Top;
            try
            {
                StammSystem ss = Globals.StammDaten.getStammSystem(Globals.bLocal ? (Main_bTraining ? StammSystem.Key.DISPLAY_TRAINING : StammSystem.Key.DISPLAY)
                                                                                  : (Main_bTraining ? StammSystem.Key.DISPLAY_ONLINE_TRAINING : StammSystem.Key.DISPLAY_ONLINE));

                Label l = (sender as Label);
                ControlPaint.DrawBorder(e.Graphics, l.DisplayRectangle, ss.ctrlColor.Border, ButtonBorderStyle.Solid);

                Font font = Globals.StammDaten.getStammFont(ss.ctrlColor.nFont, false, 900);
                Brush br = new SolidBrush(ss.ctrlColor.ForeGround);

                string strLeft = createStringLeft();

                //zweite Zeile ?
                string allDisp = Display_Text2left;
                int iLine = Globals.StammDaten.DisplayZeilen;
                // With extra display lines set and no explicit second-line text, the waiter and
                // area info moves to the second line. In two-line mode this always happens;
                // otherwise only when the first line shows an entry.
                if (iLine > 0 && allDisp.Length == 0)
                {
                    if (iLine == 2 || Display_TextRight.Length > 0)
                    {
                        allDisp = strLeft;
                        strLeft = "";
                    }
                }
                float leftBorder;

                SizeF szLeft = e.Graphics.MeasureString("Xy", font);
                if (allDisp.Length == 0 && Display_Text2right.Length == 0)
                {
                    // One line is centred using the height of "Xy". Example: clip height 80 and
                    // line height 30 give top = 40 - 15 = 25.
                    leftBorder = margin + (e.Graphics.ClipBounds.Height / 2f - szLeft.Height / 2F);
                    labelDisplayPaintLeftRight(font, br, leftBorder, strLeft, Display_TextRight, sender, (e));
                }
                else
                {
                    Font font2 = Globals.StammDaten.getStammFont(StammFont.Key.NORMAL, false, 900);
                    SizeF szLeft2 = e.Graphics.MeasureString("Xy", font2);
                    // Two lines are centred as a block: the first line moves up by half the second
                    // line's height. Example: 80, 30 and 16 give 17 for the first line and 47 for
                    // the second.
                    leftBorder = margin + (e.Graphics.ClipBounds.Height / 2f - szLeft.Height / 2F - szLeft2.Height / 2F );

                    labelDisplayPaintLeftRight(font, br, leftBorder, strLeft, Display_TextRight, sender, (e));
                    leftBorder += szLeft.Height;
                    labelDisplayPaintLeftRight(font2, br, leftBorder, allDisp, Display_Text2right,  
                                                sender, (e));
                }
            }
            catch(Exception ex)
            {
                Globals.KassaLog.ErrorFormat("MainForm:labelDisplay_Paint {0} - {1}", ex.GetType().ToString(), ex.Message);
            }
        }
        #endregion

        #region Panel Switch
        /// <summary>
        /// Returns the first visible panel of panelList, or null when the main view is showing.
        /// </summary>
        private UserControl panelVisible()
        {
                foreach (UserControl panel in panelList)
                {
                    if (panel.Visible)
                        return panel;       
                }
            return null;
        }


        /// <summary>
        /// Shows the named panel over the whole form and hides the main view and every other panel.
        /// If no panel has that name, all of them end up hidden.
        /// </summary>
        public void switchPanel(string strName)
        {
            if (!Globals.iniVar.KioskMode)
                if (Globals.iniVar.FullScreen || !Globals.IsPlus())
                    this.Padding = new Padding(10);   // rechts muss Platz gelassen werden
            Globals.AktivLog.Write("Main", "", "switchPanel", strName, Main_KellnerNr);

            splitContainerMain.Visible = false;

            foreach (UserControl panel in panelList)
            {
                panel.Visible = panel.Name == strName;
                if (panel.Visible)
                {
                    panel.Dock = DockStyle.Fill;
                    // Mono lays out no children of an AutoSize form, so the new Dock is laid out here.
                    LayoutEngine.Layout(this, new LayoutEventArgs(panel, "Dock"));
                    panel.BringToFront();
                    panelInaktiv.Visible = false;
                }
            }
        }

        /// <summary>
        /// Returns from a panel to the main view. State is reset and master data and ini are saved
        /// before anything is shown again, so changes made in the panel are saved before the view
        /// returns.
        /// </summary>
        public void switchBack()
        {
            Globals.AktivLog.Write("Main", "", "switchBack");
            ClearAll();         // State-Variablen der Start-Batzeige herstellen
            Globals.StammDaten.Save("NoLayout");
            Globals.SaveIni();

            foreach (UserControl panel in panelList)
                panel.Visible = false;
            this.Padding = new Padding(0);

            // With the setup dialog still open, only the main view comes back; the setup callback,
            // waiter reset, active state and start page are skipped.
            if(SetupDlg?.Visible ?? false)
            {
                splitContainerMain.Visible = true;
                SizeBonListe();
                return;
            }

            SetupFertigCallback();

            if (!Globals.StammDaten.SperrSchirm)
                if (!SetDefKellner())           // nach dem Beenden von einem Verwaltungsprogramm den aktuellen Kellner anzeigen
                    DisplayWrite("", true, "");           // Anzige der letzten Summem loeschen               

            
            // bei normalen Kellnersystem der Kellner ist nicht ausgewählt
            Main_bAktiv = (!Globals.IsPlus() || Main_KellnerNr != 0 || (!Globals.StammDaten.KellPflicht && !Globals.StammDaten.SperrSchirm ));     // bei TastaturEventHandler werden die Tastenereignisse abgefangen

            // StartSeite is 1-based in the master data, while pages are indexed from 0 here.
            SetupSeiteSaveCallback(Globals.StammDaten.StartSeite - 1);// 0 based

            splitContainerMain.Visible = true;
            SizeBonListe();

            Display_lbDisplay.Focus();      // für KeyDown                  
        }
        #endregion

        /// <summary>
        /// Tischplan Beschriftung aus dem StammDaten holen, wird im SetupMode und nach VerwaltungsDialog aufgerufen!
        /// </summary>
        public void ReLoad_Tische()
        {
            // Invoke runs the reload on the UI thread and waits for it, so callers on other
            // threads get the same effect.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => ReLoad_Tische()));
                return;
            }
            // bReLoading skips a reload requested while one is already running.
            if (bReLoading)
                return;
            bReLoading = true;
            try
            {
                // If reading the areas fails, the error is logged and the repaint still runs with
                // the previous Bereiche.
                Bereiche = Globals.OffeneBons.getAllBereichNum();
            }
            catch (Exception ex)
            {
                Globals.KassaLog.ErrorFormat("MainForm.ReLoad_Tische: {0} {1}\n{2}", ex.GetType().ToString(), ex.Message, ex.StackTrace);
            }
            RePaint();
            bReLoading = false;
        }

        /// <summary>
        /// Buttons und Beschriftung aus den StammDaten holen !
        /// </summary>
        public void ReLoad_from_Stamm()
        {
            // Like ReLoad_Tische, the call is moved to the UI thread before the overload does the
            // work.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => ReLoad_from_Stamm()));
                return;
            }
            ReLoad_from_Stamm(true);
        }
    }
}
