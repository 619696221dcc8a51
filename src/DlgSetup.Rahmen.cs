namespace Kassa
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    //---------------------------------
    //  class DlgSetup: buttons of the dialog frame, page copy, splitters, colour and font tabs
    public partial class DlgSetup : Form
    {
        //  butMinMax_Click
        /// <summary>
        /// "Min" folds the dialog down to its button row, so the keys behind it can be reached;
        /// "Max" brings back the height kept in nHeight.
        /// </summary>
        private void butMinMax_Click(object sender, EventArgs e)
        {
            if (nHeight == 0)
            {
                nHeight = Height;
                tabProg.Visible = false;
                Height -= tabProg.Height;
                butMinMax.Text = "Max";
            }
            else
            {
                Height = nHeight;
                nHeight = 0;
                tabProg.Visible = true;
                butMinMax.Text = "Min";
            }
        }

        //  Prog_butKeyboard_Click
        private void Prog_butKeyboard_Click(object sender, EventArgs e)
        {
            OnScreenKeyboard.Toggle();
        }

        //  butProgr_Click
        private void butProgr_Click(object sender, EventArgs e)
        {
            SetupToProg?.Invoke();
        }

        //  Seite_butKopierenAus_Click
        /// <summary>
        /// Copies the page typed (1-based) in Seite_edKopieVon onto the current page: the page data
        /// (the page keeps its own first key number TastOff) and its 10 x 12 keys. A key missing on
        /// the source page removes the key on this page.
        /// </summary>
        private void Seite_butKopierenAus_Click(object sender, EventArgs e)
        {
            int nVon;
            if (!int.TryParse(Seite_edKopieVon.Text, out nVon)) return;
            nVon--;
            if (nVon < 0 || nVon >= Stamm.MAXPAGE + Stamm.EXTRAPAGE || nVon == nSeite || nSeite < 0) return;
            StammSeite von = Globals.StammDaten.getStammSeite(nVon);
            if (von == null)
            {
                MyMessageBox.Show(this, String.Format("Die Seite {0} existiert nicht", nVon + 1));
                return;
            }
            if (MyMessageBox.Show(this, String.Format("Seite {0} auf Seite {1} kopieren?", nVon + 1, nSeite + 1), MessageBoxButtons.YesNo, false) != DialogResult.Yes) return;

            StammSeite nach = Globals.StammDaten.getStammSeite(nSeite, true);
            int nTastOff = nach.TastOff;
            nach.Copy(von);
            nach.Index = nSeite;
            nach.TastOff = nTastOff;
            for (int m = 0; m < Stamm.PLUVERTICAL; m++)
                for (int j = 0; j < Stamm.PLUHORIZONTAL; j++)
                {
                    StammTaste tasteVon = Globals.StammDaten.getStammTaste(j, m, nVon, false);
                    bool bVon = (tasteVon != null) && tasteVon.Exist;
                    StammTaste tasteNach = Globals.StammDaten.getStammTaste(j, m, nSeite, bVon);
                    if (tasteNach == null) continue;
                    if (bVon)
                        tasteNach.Copy(tasteVon, false);
                    else
                    {
                        tasteNach.Exist = false;
                        tasteNach.Enable = false;
                    }
                }
            SeiteWriteToDlg(nSeite);
            SetupFertig(false);
        }

        //  Split_but*_Click: move the splitters of the main window
        private void Split_butUp_Click(object sender, EventArgs e)
        {
            mainForm.MainSplitUpDown(true);
        }
        private void Split_butDown_Click(object sender, EventArgs e)
        {
            mainForm.MainSplitUpDown(false);
        }
        private void Split_butLeft_Click(object sender, EventArgs e)
        {
            mainForm.MainSplitLeftRight(true);
        }
        private void Split_butRight_Click(object sender, EventArgs e)
        {
            mainForm.MainSplitLeftRight(false);
        }

        //  Farbe_RadioChanged
        /// <summary>
        /// The radio buttons also change by keyboard; the colour panel then follows the checked
        /// component as it does on a click.
        /// </summary>
        private void Farbe_RadioChanged(object sender, EventArgs e)
        {
            if (!((RadioButton)sender).Checked) return;
            Farbe_RadioWahl(sender, e);
        }

        //  ButColWahl_Click
        /// <summary>
        /// "Mehr ...": a colour outside the palette goes into the custom panel and from there, like a
        /// palette click, to the component chosen by the radio buttons.
        /// </summary>
        private void ButColWahl_Click(object sender, EventArgs e)
        {
            MyColorDialog dlg = new MyColorDialog(false);
            dlg.selBackColor = panel_Custom.BackColor;
            dlg.SetColorBut();
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            panel_Custom.BackColor = dlg.selBackColor;
            Farbe_click(panel_Custom, e);
        }

        //  lstFonts_MouseClick
        /// <summary>
        /// The clicked font slot goes to the selected keys or to the page, whichever was chosen
        /// last.
        /// </summary>
        private void lstFonts_MouseClick(object sender, MouseEventArgs e)
        {
            int nFont = lstFonts.SelectedIndex;
            if (nFont < 0) return;
            if (lastSelect == LastSelect.Taste)
            {
                helper.RW_ctrlFont(true, Taste_butSchrift, nFont, Globals.StammDaten.getStammFont(nFont));
                Taste_AlleSelected(TasteAendernTyp.SCHRIFT, setTyp.undef);
            }
            if (lastSelect == LastSelect.Seite)
            {
                helper.RW_2ctrlFont(true, Seite_lbFont, Seite_lbFarbe, nFont, Globals.StammDaten.getStammFont(nFont, false));
                SeiteReadFromDlg();
                SetupFertig(false);
            }
        }

        //  Font_lstAuswahl_Click
        /// <summary>
        /// Stores the slot being edited, then shows the chosen one; FontWriteToDlg sets the index
        /// back to 0, so it is set again afterwards.
        /// </summary>
        private void Font_lstAuswahl_Click(object sender, EventArgs e)
        {
            if (Font_lstAuswahl.SelectedIndex < 0) return;
            FontReadFromDlg();
            nLastFontIndex = Font_lstAuswahl.SelectedIndex;
            FontWriteToDlg();
            nLastFontIndex = Font_lstAuswahl.SelectedIndex;
            SetupFertig(false);
        }

        //  Font_lstAuswahl_DrawItem
        private void Font_lstAuswahl_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0) return;
            e.DrawBackground();
            Font ft = Globals.StammDaten.getStammFont(e.Index, Globals.bMobile);
            Brush br = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? SystemBrushes.HighlightText : SystemBrushes.WindowText;
            e.Graphics.DrawString(FontListboxString(e.Index), ft, br, e.Bounds.Left + 5, e.Bounds.Top + 5);
        }

        //  Font_cbName_DrawItem
        private void Font_cbName_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0) return;
            e.DrawBackground();
            Font ft = (Font)Font_cbName.Items[e.Index];
            Brush br = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? SystemBrushes.HighlightText : SystemBrushes.WindowText;
            e.Graphics.DrawString(ft.Name, ft, br, e.Bounds.Left + 2, e.Bounds.Top);
        }

        //  ReadOrWriteDlg
        /// <summary>
        /// Name, size (pt) and style of a font slot.
        /// </summary>
        private void ReadOrWriteDlg(bool bWrite, StammFont f)
        {
            f.FontName = helper.RW_cbFontName(bWrite, Font_cbName, f.FontName);
            f.FontSize = helper.RW_edFloat(bWrite, Font_edSize, f.FontSize);
            f.FontStyle = helper.RW_cbEnum(bWrite, Font_cbStyle, f.FontStyle);
        }
    }
}
