/*
 * Moves setup values between the dialog's controls and the global Globals.StammDaten store. Paired
 * ReadWrite(bool bWrite) methods do the copying: WriteToDlg wrappers pass true to fill the
 * controls, and ReadFromDlg wrappers pass false to copy control values back. Each ReadFromDlg
 * wrapper does nothing until its own valid flag (bLayoutValid, bSeiteValid, bDisplayValid,
 * bFontValid) has been set by a first WriteToDlg. While controls are being filled, bNumChange is
 * set so that change handlers return early. nSeite (0 to 59) holds the page being edited. One
 * colour panel, made of three radio buttons, panel_Custom and Color_panelRand, previews the
 * current target, and Farbe_click sends a clicked colour to the key, page or system/display target
 * chosen by lastSelect.
 */
namespace Kassa
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Windows.Forms;
    using System.IO;
    using Kassa.Dialoge;

    //---------------------------------
    //  class DlgSetup
    public partial class DlgSetup : Form {
        /// <summary>
        /// Click handler of the time-format list; see the comment below for when the key text
        /// changes.
        /// </summary>
        private void Taste_panelZeit_lb_MouseClick(Object sender, MouseEventArgs e) {
            // Only the part from the first '{' onward is copied to the key text; nothing is copied
            // when no item is selected or the item has no '{'.
            var item = Taste_panelZeit_lb.SelectedItem?.ToString();
            if (!String.IsNullOrEmpty(item)) {
                var ind = item.IndexOf('{');
                if (ind < 0) return;
                // Example: a selected item "A 12 {x}" has its first '{' at index 5, so "{x}" is
                // copied into Taste_edText.
                item = item.Substring(ind);
                Taste_edText.Text = item;
            }
        }
        /// <summary>
        /// System Tab
        /// ----------
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        //  tabSystem_Enter
        private void tabSystem_Enter(Object sender, EventArgs e) {
            // lastSelect tells Farbe_click where a clicked palette colour goes; System shares the
            // lastDispSelect branch with Display.
            lastSelect = LastSelect.System;

            Ziff_lbMaxSpalten.Text = "max " + 10.ToString();
            Ziff_lbMaxZeilen.Text = "max " + 20.ToString();
            // SystemReadFromDlg clamps the stored page count to this same 60.
            Sys_lbAnzMaxSeiten.Text = "max " + 60.ToString();

            radioFarbeRahmen.Enabled = false;   // nur für Nullpunkte erlaubt !!!
            radioFarbeSchrift.Enabled = false;

            // Making the program colour button the current target lets a palette click recolour it
            // before it has been clicked, and Farbe_Uebernehmen shows its colours in the radio
            // buttons.
            lastDispSelect = Prog_butKassaFarbe;
            Farbe_Uebernehmen(Prog_butKassaFarbe);
        }

        //  SystemReadWrite
        private void SystemReadWrite(bool bWrite) {
            // ZiffernTastatur
            Globals.StammDaten.AnzZiff_X = helper.RW_edInt(bWrite, Ziff_edSpalten, Globals.StammDaten.AnzZiff_X);
            // SystemWriteToDlg passes true and SystemReadFromDlg passes false, and every helper
            // result is assigned back to the stored field, so this one list of calls moves each
            // value in either direction.
            Globals.StammDaten.AnzZiff_Y = helper.RW_edInt(bWrite, Ziff_edZeilen, Globals.StammDaten.AnzZiff_Y);

            // Seiten

            Globals.StammDaten.SeitenAnzahl = helper.RW_edInt(bWrite, Sys_edAnzSeiten, Globals.StammDaten.SeitenAnzahl);
            Globals.StammDaten.TabHoehe = helper.RW_edInt(bWrite, Sys_edTabHoehe, Globals.StammDaten.TabHoehe);

            Globals.StammDaten.StartSeite = helper.RW_edInt(bWrite, SysLocal_edStartPage, Globals.StammDaten.StartSeite);
            Globals.StammDaten.SeiteTabVorh = helper.RW_chBool(bWrite, SysLocal_chSeiteTabVorh, Globals.StammDaten.SeiteTabVorh);
            Globals.StammDaten.SeiteTabLinks = helper.RW_chBool(bWrite, SysLocal_chSeiteTabLinks, Globals.StammDaten.SeiteTabLinks);
            Globals.StammDaten.LayoutType = helper.RW_cbIntVal(bWrite, SysLocal_cbLayout, Globals.StammDaten.LayoutType);

            // Farbe
            StammSystem ss = Globals.StammDaten.getStammSystem(Globals.bLocal ?
                StammSystem.Key.Gesamt : StammSystem.Key.Remote, Globals.bMobile);
            // The colour record comes from Globals.bLocal (Gesamt or Remote) and Globals.bMobile,
            // so the same button edits a different stored record depending on those flags;
            // background, text and border colour all live on the one button.
            ss.ctrlColor.BackGround = helper.RW_ctrlColorBK(bWrite, Prog_butKassaFarbe, ss.ctrlColor.BackGround);
            ss.ctrlColor.ForeGround = helper.RW_ctrlColorFG(bWrite, Prog_butKassaFarbe, ss.ctrlColor.ForeGround);
            ss.ctrlColor.Border = helper.RW_ctrlColorBorder(bWrite, Prog_butKassaFarbe, ss.ctrlColor.Border);
        }

        //  SystemReadFromDlg
        private void SystemReadFromDlg() {
            // Until SystemWriteToDlg has run (it sets nSystem to 0 and bLayoutValid), the controls
            // have never been filled, so nothing is read back into the store.
            if (!bLayoutValid) return;
            if (nSystem < 0) return;
            SystemReadWrite(false);

            // Example: an entered page count of 75 is stored as 60.
            if (Globals.StammDaten.SeitenAnzahl > 60)
                Globals.StammDaten.SeitenAnzahl = 60;        // Max bearbeitbar
        }

        //  SystemWriteToDlg
        private void SystemWriteToDlg() {
            // While bNumChange is true, handlers that test it return early, so filling the
            // controls does not trigger a read-back of half-filled values.
            bNumChange = true;
            SystemReadWrite(true);
            bNumChange = false;

            // These are the two conditions SystemReadFromDlg checks before it reads anything.
            nSystem = 0;
            bLayoutValid = true;
        }
        /// <summary>
        ///  Display Tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        ///
        //  Prog_butKassaFarbe_Click
        private void Prog_butKassaFarbe_Click(Object sender, EventArgs e) {
            lastSelect = LastSelect.System;
            // The check is for the exact type, so only a plain Button, which carries the colours
            // SelectFarbe edits, goes on; any other sender is ignored.
            if (sender.GetType() != typeof(Button)) return;
            radioFarbeSchrift.Enabled = false;   // nur für Nullpunkte erlaubt!
            radioFarbeRahmen.Enabled = false;
            SelectFarbe(sender);
        }
        //  tabSeite_Enter
        private void tabSeite_Enter(Object sender, EventArgs e) {
            lastSelect = LastSelect.Seite;
            Seite_lbSpaltenMax.Text = "(max " + 10.ToString() + ")";
            Seite_lbZeilenMax.Text = "(max " + 12.ToString() + ")";
            radioFarbeRahmen.Enabled = false;   // nur für Nullpunkte erlaubt !!!
            // Pages take background and text colour but no border, which matches SeiteReadWrite,
            // where only BackColor and ForeColor are stored.
            radioFarbeSchrift.Enabled = true;
            Farbe_Uebernehmen(Seite_lbFarbe);
        }
        //  Seite_butBK_Click
        private void Seite_butBK_Click(Object sender, EventArgs e) {
            Globals.checkPaths();
            string pathName = "";
            // The dialog starts from the current image entry resolved to a full path, or from
            // ActualStammPath when the box is empty.
            if (!String.IsNullOrEmpty(Seite_edBK.Text))
                pathName = Path.GetFullPath(Seite_edBK.Text);
            if (String.IsNullOrEmpty(pathName))
                pathName = Globals.ActualStammPath;

            OpenFileDialog dlg = new OpenFileDialog {
                DefaultExt = "jpg",
                Filter = "Bild (*.jpg, *.png, *.gif) | *.jpg; *.gif; *.png",
                InitialDirectory = pathName,
                FileName = (!String.IsNullOrEmpty(Seite_edBK.Text) ? Seite_edBK.Text : "")
            };
            DialogResult dr = dlg.ShowDialog(this);
            if (dr != DialogResult.OK) return;
            // Files under ActualStammPath are kept as relative paths. Example: with
            // ActualStammPath "C:\K\" and the file "C:\K\bild\a.jpg", the box gets ".\bild\a.jpg".
            // Files elsewhere keep their absolute path.
            if (dlg.FileName.StartsWith(Globals.ActualStammPath))
                Seite_edBK.Text = dlg.FileName.Replace(Globals.ActualStammPath, "." + Path.DirectorySeparatorChar);
            else
                Seite_edBK.Text = dlg.FileName;
            // Copies the new path into the current page's record straight away.
            SeiteReadFromDlg();
            SetupFertig(false);
        }
        //  SeiteReadWrite
        private void SeiteReadWrite(int n) {
            // The page being shown is saved before the controls are refilled with page n; in the
            // reverse order its edits would be lost.
            SeiteReadFromDlg();
            SeiteWriteToDlg(n);
            nSeite = n;
            SetupSaveSeite(nSeite);
        }
        //  SeiteChangeToNext
        private int SeiteChangeToNext(int nS, bool bForce) {
            // nS is the step. With bForce the result wraps once: nSeite 59 with step +1 gives 0.
            // Without bForce the method steps on until a page exists or it is back at nSeite.
            // Example: with nSeite 3, step -1 and only page 3 existing, it goes 2, 1, 0, 59 and
            // down to 4, then returns 3. A step of 0 returns nSeite at once.
            int n = nSeite + nS;
            if (bForce) {
                if (n < 0) n = 59;
                if (n >= 60) n = 0;
                return n;
            }
            while (n != nSeite) {
                if (n < 0) n = 59;
                if (n >= 60) n = 0;
                if (Globals.StammDaten.IStammExist(n, StammSeite.strSection)) break;
                n += nS;
            }
            return n;
        }
        //  Seite_edNummer_TextChanged
        private void Seite_edNummer_TextChanged(object sender, EventArgs e) {
            // Seite_edNummer is set in code by SeiteWriteToDlg while bNumChange is true, and that
            // must not switch pages.
            if (bNumChange) return;
            // The edits on the page being left are saved before the number is read.
            SeiteReadFromDlg();
            int n;
            if (!int.TryParse(Seite_edNummer.Text, out n))
                return;
            // The box shows a 1-based number: "5" selects index 4. Text that is not a number
            // leaves the current page unchanged.
            n--;
            // For a page that does not exist, the user is asked whether to create it; any answer
            // but Yes keeps nSeite as it was.
            if (!Globals.StammDaten.IStammExist(n, StammSeite.strSection) &&
                MyMessageBox.Show(this, String.Format("Die Seite {0} existiert nicht\nAnlegen?", n + 1), MessageBoxButtons.YesNo, false) != DialogResult.Yes)
                return;
            SeiteWriteToDlg(n);
            nSeite = n;
            SetupSaveSeite(nSeite);
        }
        //  SeiteCallback
        private void SeiteCallback(int n) {
            lastSelect = LastSelect.Seite;
            // A page picked from elsewhere switches to the page tab, unless the colour, font or
            // page tab is already open, so those tabs can stay in view while the page changes.
            if (tabProg.SelectedTab != tabFarben && tabProg.SelectedTab != tabSchrift && tabProg.SelectedTab != tabSeite)
                tabProg.SelectedTab = tabSeite;
            SeiteReadWrite(n);
        }
        //  SeiteReadWrite
        private void SeiteReadWrite(bool bWrite) {
            // Indices outside 0 to 59 are ignored; this is the same 60-page range used by
            // SeiteChangeToNext and the move buttons.
            if (nSeite < 0 || nSeite >= 60) return;
            StammSeite ss = Globals.StammDaten.getStammSeite(nSeite, true);
            ss.Exist = helper.RW_chBool(bWrite, Seite_chExist, ss.Exist);
            ss.Enable = helper.RW_chBool(bWrite, Seite_chEnable, ss.Enable);
            ss.Size.Width = helper.RW_edInt(bWrite, Seite_edSpalten, ss.Size.Width);
            ss.Size.Height = helper.RW_edInt(bWrite, Seite_edZeilen, ss.Size.Height);
            ss.Text = helper.RW_edString(bWrite, Seite_edText, ss.Text);
            ss.TastOff = helper.RW_edInt(bWrite, Seite_edOffset, ss.TastOff);

            ss.BackColor = helper.RW_ctrlColorBK(bWrite, Seite_lbFarbe, ss.BackColor);
            ss.ForeColor = helper.RW_ctrlColorFG(bWrite, Seite_lbFarbe, ss.ForeColor);
            // The page font is tied to two controls, the font label and the colour label, and the
            // returned font number is stored in ss.nFont.
            ss.nFont = helper.RW_2ctrlFont(bWrite, Seite_lbFont, Seite_lbFarbe, ss.nFont, Globals.StammDaten.getStammFont(ss.nFont, false));

            ss.TastClose = helper.RW_chBool(bWrite, Seite_chTastClose, ss.TastClose);
            ss.BKImage = helper.RW_edString(bWrite, Seite_edBK, ss.BKImage);
            ss.FullScreen = helper.RW_chBool(bWrite, Seite_chFullScreen, ss.FullScreen);

            ss.Mobile = helper.RW_chBool(bWrite, Seite_chMobile, ss.Mobile);
            ss.Liste = helper.RW_chBool(bWrite, Seite_chListe, ss.Liste);
        }

        //  SeiteReadFromDlg
        private void SeiteReadFromDlg() {
            // bSeiteValid is first set by SeiteWriteToDlg, so nothing is read back before the page
            // controls have been filled once.
            if (!bSeiteValid) return;
            if (nSeite < 0 || nSeite >= 60) return;
            SeiteReadWrite(false);
        }
        //  SeiteWriteToDlg
        private void SeiteWriteToDlg(int n) {
            // An out-of-range nSeite is reset to 0 first, but nSeite is then set again from the
            // loaded record's Index.
            if (nSeite < 0 || nSeite >= 60) {
                nSeite = 0;
                SetupSaveSeite(nSeite);
            }
            bSeiteValid = true;
            bNumChange = true;
            StammSeite ss = Globals.StammDaten.getStammSeite(n, true);
            nSeite = ss.Index;
            // The 1-based number is written while bNumChange is true, so
            // Seite_edNummer_TextChanged ignores it.
            Seite_edNummer.Text = (ss.Index + 1).ToString();
            SeiteReadWrite(true);
            radioFarbeRahmen.Enabled = false;   // nur für Nullpunkte erlaubt !!!
            radioFarbeSchrift.Enabled = true;
            Farbe_Uebernehmen(Seite_lbFarbe);
            // The font list shows the page's font slot as selected.
            lstFonts.SelectedIndex = ss.nFont;

            // Letzte ausgewählte Taste auf dieser Seite initialisieren
            selTastenInit(null, true);
            // Reset only after all controls, including the key selection, have been filled.
            bNumChange = false;
        }

        // Page Nach vorne schieben
        private void Seite_butMovePrev_Click(object sender, EventArgs e) {
            // The current page swaps places with the one before it. Example: with nSeite 4, the
            // page at 3 gets Index 4 and the current page gets Index 3, then the section list is
            // sorted. If there is no page at 3, the current page just moves into that slot.
            if (nSeite <= 0) return;

            StammSeite seiteOld = Globals.StammDaten.getStammSeite(nSeite - 1);
            StammSeite seiteAct = Globals.StammDaten.getStammSeite(nSeite, true);
            if (seiteOld != null)
                seiteOld.Index = nSeite;
            nSeite--;
            seiteAct.Index = nSeite;

            Globals.StammDaten.getProgListElement(StammSeite.strSection).Daten.Sort();
            SetupSaveSeite(nSeite);
            SeiteWriteToDlg(nSeite);
        }
        // Page Nach hinten schieben
        private void Seite_butMoveBack_Click(object sender, EventArgs e) {
            // Same as moving forward, but with the page after; 59 is the last index, so moving
            // stops there.
            if (nSeite >= 59) return;

            StammSeite seiteOld = Globals.StammDaten.getStammSeite(nSeite + 1);
            StammSeite seiteAct = Globals.StammDaten.getStammSeite(nSeite, true);
            if (seiteOld != null)
                seiteOld.Index = nSeite;
            nSeite++;
            seiteAct.Index = nSeite;

            Globals.StammDaten.getProgListElement(StammSeite.strSection).Daten.Sort();
            SetupSaveSeite(nSeite);
            SeiteWriteToDlg(nSeite);
        }
        // Vollbild Änderung
        private void Seite_chFullScreen_CheckedChanged(object sender, EventArgs e) {
            // Unlike the other page fields, the full-screen box calls SetupSaveSeite rather than
            // SetupFertig(false).
            if (bNumChange) return;
            SeiteReadFromDlg();
            SetupSaveSeite(nSeite);
        }
        // Alles andere
        private void Seite_edDiverse_TextChanged(object sender, EventArgs e) {
            // Shared handler for the remaining page fields; it is skipped while controls are
            // filled in code.
            if (bNumChange) return;
            SeiteReadFromDlg();
            SetupFertig(false);
        }
        //  Seite_lbFont_Click
        private void Seite_lbFont_Click(object sender, EventArgs e) {
            lastSelect = LastSelect.Seite;
            dlgFontWahl fontWahl = new dlgFontWahl();
            StammSeite ss = Globals.StammDaten.getStammSeite(nSeite);
            // Without a page record there is no font to preselect, so the dialog is not shown.
            if (ss == null) return;
            fontWahl.nFont = ss.nFont;

            if (fontWahl.ShowDialog(this) == DialogResult.OK) {
                // The chosen font is first put on the labels, then SeiteReadFromDlg reads it from
                // them into ss.nFont, and only then does lstFonts show that value, so this order
                // must be kept.
                helper.RW_2ctrlFont(true, Seite_lbFont, Seite_lbFarbe, fontWahl.nFont, Globals.StammDaten.getStammFont(fontWahl.nFont, false));
                SeiteReadFromDlg();
                lstFonts.SelectedIndex = ss.nFont;
                SetupFertig(false);
            }
        }

        //  Seite_lbFarbe_Click
        private void Seite_lbFarbe_Click(Object sender, EventArgs e) {
            lastSelect = LastSelect.Seite;
            if (sender.GetType() != typeof(Button)) return;
            SelectFarbe(sender);

            SeiteReadFromDlg();
            StammSeite ss = Globals.StammDaten.getStammSeite(nSeite);
            SetupFertig(false);
        }
        //  rw_crtlColor
        private void rw_crtlColor(bool bWrite, StammSystem.Key key, Button but, Control butSchrift = null, bool bReplace = true) {
            StammSystem ss = Globals.StammDaten.getStammSystem(key, Globals.bMobile);
            // The font number goes through butSchrift when one is given, and through the colour
            // button itself otherwise; bReplace is passed on to the helper unchanged.
            ss.ctrlColor.nFont = helper.RW_ctrlFont(bWrite, butSchrift == null ? but : butSchrift, ss.ctrlColor.nFont, null, bReplace);
            ss.ctrlColor.BackGround = helper.RW_ctrlColorBK(bWrite, but, ss.ctrlColor.BackGround);
            ss.ctrlColor.ForeGround = helper.RW_ctrlColorFG(bWrite, but, ss.ctrlColor.ForeGround);
            ss.ctrlColor.Border = helper.RW_ctrlColorBorder(bWrite, but, ss.ctrlColor.Border);
            // When filling the controls with bReplace true, the colour button also takes the
            // stored Font so it previews the real typeface; a separate font label is then
            // refreshed with replace set to false.
            if (bWrite) {
                if (bReplace)
                    but.Font = Globals.StammDaten.getStammFont(ss.ctrlColor.nFont, false);
                if (butSchrift != null)
                    helper.RW_ctrlFont(bWrite, butSchrift, ss.ctrlColor.nFont, null, false);
            }
        }
        //  DisplayReadWrite
        private void DisplayReadWrite(bool bWrite) {
            Globals.StammDaten.DisplayHoehe = helper.RW_edInt(bWrite, Display_edHoehe, Globals.StammDaten.DisplayHoehe);
            Globals.StammDaten.DisplayZeilen = helper.RW_cbIntVal(bWrite, Display_cbZeilen, Globals.StammDaten.DisplayZeilen);
            // Each record is chosen by Globals.bLocal as a local or remote key. Display and
            // Training share Display_lbSchrift, and the three list buttons share
            // BonListe_lbSchrift.
            rw_crtlColor(bWrite, Globals.bLocal ? StammSystem.Key.Display : StammSystem.Key.DisplayRemote, Disp_butDisplayFarbe, Display_lbSchrift, true);
            rw_crtlColor(bWrite, Globals.bLocal ? StammSystem.Key.Training : StammSystem.Key.TrainingRemote, Disp_butTrainingFarbe, Display_lbSchrift, true);

            rw_crtlColor(bWrite, Globals.bLocal ? StammSystem.Key.Liste : StammSystem.Key.ListeRemote, Disp_butBonListFarbe, BonListe_lbSchrift, true);
            rw_crtlColor(bWrite, Globals.bLocal ? StammSystem.Key.ListeFertig : StammSystem.Key.ListeFertigRemote, Disp_butBonListFarbeFertig, BonListe_lbSchrift, true);
            rw_crtlColor(bWrite, Globals.bLocal ? StammSystem.Key.ListeSel : StammSystem.Key.ListeRemoteSel, Disp_butBonListSelFarbe, BonListe_lbSchrift, true);

            Globals.StammDaten.BonListHoehe = helper.RW_edInt(bWrite, SysLocal_edBonlistHoehe, Globals.StammDaten.BonListHoehe);
            Globals.StammDaten.BonListZeilen = helper.RW_cbIntVal(bWrite, SysLocal_cbBonListZeilen, Globals.StammDaten.BonListZeilen);
            Globals.StammDaten.BonListEinzelPreis = helper.RW_chBool(bWrite, SysLocal_chEinzelpreis, Globals.StammDaten.BonListEinzelPreis);

            // Only a background colour is stored for the dialog background, not a full colour
            // record.
            Globals.StammDaten.DlgBackGroundColor = helper.RW_ctrlColorBK(bWrite, Disp_butDlgBackground, Globals.StammDaten.DlgBackGroundColor);
            // The dialog button has no font label and passes bReplace false, so its font goes
            // through the button itself and its Font is not replaced when filling.
            rw_crtlColor(bWrite, Globals.bLocal ? StammSystem.Key.ButtonDialog : StammSystem.Key.ButtonDialogRemote, Disp_butDlgButton, null, false);
        }
        //  DisplayReadFromDlg
        private void DisplayReadFromDlg() {
            // bDisplayValid is set by DisplayWriteToDlg, so nothing is read back before the
            // display controls have been filled once.
            if (!bDisplayValid) return;
            DisplayReadWrite(false);
        }
        //  DisplayWriteToDlg
        private void DisplayWriteToDlg() {
            bNumChange = true;
            DisplayReadWrite(true);
            bNumChange = false;
            bDisplayValid = true;
        }
        //  Disp_butDisplaySchrift_Click
        private void Disp_butDisplaySchrift_Click(Object sender, EventArgs e) {
            Label lb = sender as Label ?? null;
            if (lb == null) return;
            StammSystem.Key key;
            // The two display labels and the panel (matched by Name) choose the display record;
            // any other label chooses the list record. The dialog opens with that record's font.
            if (lb == Display_lbSchrift || lb == Display_lbSchrift1 || lb.Name == Display_panSchrift.Name)
                key = Globals.bLocal ? StammSystem.Key.Display : StammSystem.Key.DisplayRemote;
            else
                key = Globals.bLocal ? StammSystem.Key.Liste : StammSystem.Key.ListeRemote;
            StammSystem ss = Globals.StammDaten.getStammSystem(key, Globals.bMobile);
            if (ss == null) return;
            dlgFontWahl fontWahl = new dlgFontWahl();
            fontWahl.nFont = ss.ctrlColor.nFont;
            if (fontWahl.ShowDialog(this) == DialogResult.OK) {
                if (lb == Display_lbSchrift || lb == Display_lbSchrift1 || lb.Name == Display_panSchrift.Name) {
                    // The chosen font goes onto the label and every colour button that belongs to
                    // the group: Training gets the display font, and the finished and selected
                    // list buttons get the list font.
                    helper.RW_2ctrlFont(true, Display_lbSchrift, Disp_butDisplayFarbe, fontWahl.nFont, Globals.StammDaten.getStammFont(fontWahl.nFont, false));
                    helper.RW_2ctrlFont(true, null, Disp_butTrainingFarbe, fontWahl.nFont, Globals.StammDaten.getStammFont(fontWahl.nFont, false));
                } else {
                    helper.RW_2ctrlFont(true, BonListe_lbSchrift, Disp_butBonListFarbe, fontWahl.nFont, Globals.StammDaten.getStammFont(fontWahl.nFont, false));
                    helper.RW_2ctrlFont(true, null, Disp_butBonListFarbeFertig, fontWahl.nFont, Globals.StammDaten.getStammFont(fontWahl.nFont, false));
                    helper.RW_2ctrlFont(true, null, Disp_butBonListSelFarbe, fontWahl.nFont, Globals.StammDaten.getStammFont(fontWahl.nFont, false));
                }
            }
        }
        //  Disp_butDisplayFarbe_Click
        private void Disp_butDisplayFarbe_Click(Object sender, EventArgs e) {
            lastSelect = LastSelect.Display;
            if (sender.GetType() != typeof(Button)) return;
            radioFarbeSchrift.Enabled = true;
            // Display colours may use text and border colour, so both radio buttons are enabled.
            radioFarbeRahmen.Enabled = true;
            SelectFarbe(sender);
        }
        //  Disp_butDialogeFarbe_Click
        private void Disp_butDialogeFarbe_Click(Object sender, EventArgs e) {
            lastSelect = LastSelect.Display;
            if (sender.GetType() != typeof(Button)) return;
            // Only the text radio is enabled here; the border radio keeps whatever state it had.
            radioFarbeSchrift.Enabled = true;
            SelectFarbe(sender);
        }
        //SelectFarbe
        private void SelectFarbe(Object sender) {
            // The original three colours are saved first so they can be restored if the dialog is
            // cancelled.
            lastDispSelect = sender as Button;

            Color col = lastDispSelect.BackColor;
            Color fCol = lastDispSelect.ForeColor;
            Color bCol = lastDispSelect.FlatAppearance.BorderColor;

            bool bRound = true;
            // The dialog background button is the only one created with bRound false.
            if (lastDispSelect == Disp_butDlgBackground)
                bRound = false;

            MyColorDialog dlg = new MyColorDialog(bRound);
            dlg.selBackColor = lastDispSelect.BackColor;
            dlg.selForeColor = lastDispSelect.ForeColor;
            dlg.selBorderColor = lastDispSelect.FlatAppearance.BorderColor;
            dlg.SetColorBut();
            // ColorHandler is attached to each new dialog and recolours the button live while the
            // user picks.
            dlg.Gewaehlt += ColorHandler;
            DialogResult dr = dlg.ShowDialog(this);
            // On OK the colours are already on the button and were read into the stores by
            // ColorHandler, so only the preview is refreshed.
            if (dr == DialogResult.OK) {
                Farbe_Uebernehmen(lastDispSelect);
                return;
            }
            // On any other result the saved colours come back; text and border are restored only
            // when the dialog reports b3Col. They are then read back so they replace the values
            // ColorHandler had stored.
            lastDispSelect.BackColor = col;
            if (dlg.b3Col) {
                lastDispSelect.ForeColor = fCol;
                lastDispSelect.FlatAppearance.BorderColor = bCol;
            }

            Farbe_Uebernehmen(lastDispSelect);
            SystemReadFromDlg();
            DisplayReadFromDlg();
            SetupFertig(false);
        }
        //  ColorHandler
        private void ColorHandler(ColorWahlEventArgs we) {
            // nSel 0 is background, 1 is text and 2 is border; any other value changes no colour
            // but still runs the read-back below.
            if (we.nSel == 0)
                lastDispSelect.BackColor = we.color;
            if (we.nSel == 1)
                lastDispSelect.ForeColor = we.color;
            if (we.nSel == 2)
                lastDispSelect.FlatAppearance.BorderColor = we.color;

            Farbe_Uebernehmen(lastDispSelect);
            // Both system and display are read back because lastDispSelect may sit on either tab;
            // each read-back is gated by its own valid flag.
            SystemReadFromDlg();
            DisplayReadFromDlg();
            SetupFertig(false);
        }
        //  tabDisplay_Enter
        private void tabDisplay_Enter(Object sender, EventArgs e) {
            lastSelect = LastSelect.Display;
            radioFarbeRahmen.Enabled = true;
            radioFarbeSchrift.Enabled = true;
            lastDispSelect = Disp_butDisplayFarbe;
            Farbe_Uebernehmen(Disp_butDisplayFarbe);
        }
        //  DispListCallback
        private void DispListCallback(bool bDisp) {
            // bDisp true makes the display button the colour target, false the bon list button.
            if (tabProg.SelectedTab != tabFarben && tabProg.SelectedTab != tabDisplay)
                tabProg.SelectedTab = tabDisplay;
            lastSelect = LastSelect.Display;
            radioFarbeRahmen.Enabled = true;
            radioFarbeSchrift.Enabled = true;
            lastDispSelect = bDisp ? Disp_butDisplayFarbe : Disp_butBonListFarbe;
            Farbe_Uebernehmen(lastDispSelect);
        }

        //  Farbe_click
        private void Farbe_click(Object sender, EventArgs e) {
            // The palette swatch's BackColor is the colour. Which target gets it depends on
            // lastSelect and on the radio button that is checked.
            Control ctrl = sender as Control;
            Color col = ctrl.BackColor;
            if (lastSelect == LastSelect.Taste) {
                if (selTasten == null) return;
                if (selTasten.Count <= 0) return;
                if (radioFarbeHintergrund.Checked)
                    Taste_butSchrift.BackColor = col;
                else if (radioFarbeSchrift.Checked)
                    Taste_butSchrift.ForeColor = col;
                else if (radioFarbeRahmen.Checked) {
                    Taste_butSchrift.FlatAppearance.BorderColor = col;
                    Farbe_Rand(col);
                }
                Farbe_Uebernehmen(Taste_butSchrift);
                TasteReadFromDlg();

                // std is the first selected key's record, which TasteReadFromDlg has just filled.
                // Its colour for the checked channel is copied to every selected key. Example:
                // with three keys selected and the text radio checked, all three get std.ForeColor
                // and keep their other colours.
                StammTaste std = Globals.StammDaten.getStammTaste(selTasten[0].nTaste, selTasten[0].bZiff, true);

                selTasten.ForEach(t => {
                    StammTaste ast = Globals.StammDaten.getStammTaste(t.nTaste, t.bZiff, true);
                    if (radioFarbeHintergrund.Checked) {
                        ast.BackColor = std.BackColor;
                    } else if (radioFarbeSchrift.Checked) {
                        ast.ForeColor = std.ForeColor;
                    } else if (radioFarbeRahmen.Checked) {
                        ast.BorderColor = std.BorderColor;
                    }
                });

                SetupFertig(false);
            }

            // Pages have no border colour, so the border preview is reset to WindowFrame.
            if (lastSelect == LastSelect.Seite) {
                if (radioFarbeHintergrund.Checked)
                    Seite_lbFarbe.BackColor = col;
                else if (radioFarbeSchrift.Checked)
                    Seite_lbFarbe.ForeColor = col;
                Farbe_Rand(SystemColors.WindowFrame);
                Farbe_Uebernehmen(Seite_lbFarbe);

                SeiteReadFromDlg();
                SetupFertig(false);
            }
            if (lastSelect == LastSelect.System || lastSelect == LastSelect.Display) {
                // A null lastDispSelect also fails this check, so nothing is changed.
                if (lastDispSelect?.GetType() != typeof(Button))
                    return;
                if (radioFarbeHintergrund.Checked)
                    lastDispSelect.BackColor = col;
                else if (radioFarbeSchrift.Checked)
                    lastDispSelect.ForeColor = col;
                else if (radioFarbeRahmen.Checked) {
                    lastDispSelect.FlatAppearance.BorderColor = col;
                    Farbe_Rand(col);
                }
                Farbe_Uebernehmen(lastDispSelect);

                SystemReadFromDlg();
                DisplayReadFromDlg();
                SetupFertig(false);
            }
        }

        //  Farbe_RadioWahl
        private void Farbe_RadioWahl(Object sender, EventArgs e) {
            // panel_Custom shows the colour of the checked channel: background, text colour, or
            // colRand for the border.
            Color col = colRand;
            if (radioFarbeHintergrund.Checked) {
                Farbe_Uebernehmen(radioFarbeSchrift);
                panel_Custom.BackColor = radioFarbeHintergrund.BackColor;
            } else if (radioFarbeSchrift.Checked) {
                Farbe_Uebernehmen(radioFarbeHintergrund);
                panel_Custom.BackColor = radioFarbeHintergrund.ForeColor;
            } else {
                Farbe_Uebernehmen(radioFarbeHintergrund);
                panel_Custom.BackColor = col;
            }
            Farbe_Rand(col);
        }
        //  Farbe_Uebernehmen
        private void Farbe_Uebernehmen(Control ctrl) {
            // The three radio buttons take the target's colours so they act as previews. Text
            // colour is shown only while the matching radio is enabled; otherwise WindowText is
            // used so the label stays readable.
            radioFarbeHintergrund.BackColor = ctrl.BackColor;
            radioFarbeHintergrund.FlatAppearance.CheckedBackColor = ctrl.BackColor;
            radioFarbeHintergrund.ForeColor = radioFarbeSchrift.Enabled ? ctrl.ForeColor : SystemColors.WindowText;
            radioFarbeSchrift.BackColor = ctrl.BackColor;
            radioFarbeSchrift.FlatAppearance.CheckedBackColor = ctrl.BackColor;
            radioFarbeSchrift.ForeColor = radioFarbeSchrift.Enabled ? ctrl.ForeColor : SystemColors.WindowText;
            radioFarbeRahmen.BackColor = ctrl.BackColor;
            radioFarbeRahmen.FlatAppearance.CheckedBackColor = ctrl.BackColor;
            radioFarbeRahmen.ForeColor = radioFarbeRahmen.Enabled ? ctrl.ForeColor : SystemColors.WindowText;

            // The border preview uses a button's border colour; any other control, such as the
            // page label, gets WindowFrame.
            if (ctrl.GetType() == typeof(Button))
                Farbe_Rand(((Button)ctrl).FlatAppearance.BorderColor);
            else
                Farbe_Rand(SystemColors.WindowFrame);

            // The swatch panel is not set from itself; otherwise it shows the colour of the
            // checked channel.
            if (ctrl != panel_Custom) {
                panel_Custom.BackColor = radioFarbeSchrift.Checked ? radioFarbeHintergrund.ForeColor :
                    radioFarbeRahmen.Checked ? colRand : radioFarbeHintergrund.BackColor;
            }

        }

        //  Farbe_Rand
        private void Farbe_Rand(Color col) {
            // Invalidating the panel makes Color_panelRand_Paint draw the frame again with the new
            // colRand.
            colRand = col;
            Color_panelRand.Invalidate();
        }

        //  Color_panelRand_Paint
        private void Color_panelRand_Paint(Object sender, PaintEventArgs e) {
            // Drawing two frames, the second one inset by 1 pixel, gives a 2-pixel border.
            // Example: on a 40x20 area the inner frame is 38x18, starting at 1,1.
            ControlPaint.DrawBorder(e.Graphics, Color_panelRand.DisplayRectangle, colRand, ButtonBorderStyle.Solid);
            var newRect = Rectangle.Inflate(Color_panelRand.DisplayRectangle, -1, -1);
            ControlPaint.DrawBorder(e.Graphics, newRect, colRand, ButtonBorderStyle.Solid);
        }

        private void lstFonts_MeasureItem(object sender, MeasureItemEventArgs e) {
            // List entry i is measured with stored font i from the mobile or desktop set, plus 6
            // pixels of height.
            Font ft = Globals.StammDaten.getStammFont(e.Index, Globals.bMobile);
            e.ItemHeight = ft.Height + 6;
        }
        private void lstFonts_DrawItem(object sender, DrawItemEventArgs e) {
            // Each entry is drawn in its own stored font, 10 pixels in and 5 pixels down. Selected
            // entries use the highlight text colour; others use a brush that is disposed after
            // drawing.
            string str = (string)(sender as ListBox).Items[e.Index];
            e.DrawBackground();

            Font ft = Globals.StammDaten.getStammFont(e.Index, Globals.bMobile);

            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected) {
                e.Graphics.DrawString(str, ft, SystemBrushes.HighlightText, e.Bounds.Left + 10, e.Bounds.Top + 5);
            } else {
                using (SolidBrush brushForeground = new SolidBrush(e.ForeColor)) {
                    e.Graphics.DrawString(str, ft, brushForeground, e.Bounds.Left + 10, e.Bounds.Top + 5);
                }
            }

        }

        private void FontReadFromDlg() {
            if (!bFontValid) return;
            if (nLastFontIndex < 0) return;
            // The section name depends on Globals.bMobile; the read-back is gated by bFontValid
            // and a non-negative slot index.
            StammFont ftCopy = (StammFont)Globals.StammDaten.getIStammElement(Globals.bMobile ? StammFont.strSectionMobile : "Font", nLastFontIndex, true, false);
            ReadOrWriteDlg(false, ftCopy);


        }

        private void FontWriteToDlg() {
            bNumChange = true;
            StammFont ftCopy = (StammFont)Globals.StammDaten.getIStammElement(Globals.bMobile ? StammFont.strSectionMobile : "Font", nLastFontIndex, true, false);
            ReadOrWriteDlg(true, ftCopy);
            bNumChange = false;
            // After filling, the slot index goes back to 0 and bFontValid allows FontReadFromDlg
            // to run.
            nLastFontIndex = 0;
            bFontValid = true;
        }

        private void Font_NeuInit() {
        }
        /// <summary>
        /// Number of font slots listed in Font_lstAuswahl.
        /// </summary>
        const int mx = 8;

        private string FontListboxString(int nIndex) {
            // The label is the 1-based slot number: index 0 gives "1. Schrift  ", followed by four
            // fixed characters built from character codes.
            return (nIndex + 1).ToString() + ". Schrift  " + ((char)8592).ToString() + ((char)8593) + ((char)8595) + ((char)8596);
        }

        //  tabFonts_Enter
        private void tabFonts_Enter(Object sender, EventArgs e) {
            // The installed fonts are listed only once, each as a 12-point Font; families for
            // which the Font constructor throws are skipped without a message.
            if (Font_cbName.Items.Count == 0) {
                InstalledFontCollection fmCollection = new InstalledFontCollection();
                foreach (FontFamily ft in fmCollection.Families) {
                    try {
                        Font neu = new Font(ft.Name, 12);
                        Font_cbName.Items.Add(neu);
                    } catch (Exception) { }
                }
            }
            if (Font_cbStyle.Items.Count == 0) {
                // Adds the FontStyle enum names, such as Regular and Bold.
                Font_cbStyle.Items.AddRange(Enum.GetNames(typeof(FontStyle)));
            }
            // The slot list is filled only once, with mx entries.
            if (Font_lstAuswahl.Items.Count == 0) {
                Font_lstAuswahl.Items.Clear();
                for (int i = 0; i < mx; i++) {
                    Font_lstAuswahl.Items.Add(FontListboxString(i));

                }
            }
            // When no slot is selected, the first one is selected and nLastFontIndex is kept in
            // step with it.
            if (Font_lstAuswahl.SelectedIndex == -1) {
                Font_lstAuswahl.SelectedIndex = 0;
                nLastFontIndex = 0;
            }
        }




        private void Font_lstAuswahl_MeasureItem(object sender, MeasureItemEventArgs e) {
            // Each slot entry is as tall as its stored font plus 10 pixels.
            Font ft = Globals.StammDaten.getStammFont(e.Index, Globals.bMobile);
            e.ItemHeight = ft.Height + 10;
        }
    }

}
