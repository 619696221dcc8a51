/*
 * Edits the properties of the selected keyboard keys in the setup dialog. The properties are type,
 * mode, text, value, size, position, colours, style and flags. The dialog's controls read and
 * write StammTaste records from Globals.StammDaten. The first entry of selTasten drives the
 * controls, and TasteWriteToDlg fills them through TasteReadWrite(true). Most change handlers go
 * through Taste_AlleSelected or Taste_GanzeSeite, which apply one TasteAendernTyp via
 * Taste_Aendern to every selected key or to a whole page, then redisplay the first key. The shared
 * flag bNumChange is set while controls are filled so that handlers fired by those assignments
 * return early instead of writing back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Kassa
{
    public partial class DlgSetup : Form
    {


        #region Taste
        /// <summary>
        /// Fills and shows the mode list for key type kID and preselects nMode; if the type has no
        /// KeyCnv or no Modes, the list stays empty and hidden.
        /// </summary>
        void Taste_setModeListbox(KEY.ID kID, int nMode)
        {
            Taste_lbMode.Items.Clear();
            Taste_lbMode.Visible = false;

            // BAR keys list only payment types that are both enabled and existing, so list
            // positions differ from StammZahlArt indices; iFirst maps nMode to its display
            // position, e.g. types 0,1,2 with 1 disabled and nMode 2 give position 1, and -1 (no
            // selection) if nMode is not listed.
            if (kID == KEY.ID.BAR)
            {
                int iFirst = -1;
                int i = 0;
                Taste_lbMode.Visible = true;
                foreach (StammZahlArt s in Globals.StammDaten.getProgListElement("ZahlArt").Daten)
                {
                    if (!(s.Enable && s.Exist)) continue;
                    if (s.Index == nMode) iFirst = i;
                    Taste_lbMode.Items.Add(s.ValDisplay);
                    i++;
                }
                Taste_lbMode.SelectedIndex = iFirst;
                return;
            }

            KeyCnv key = KEY.KeyCnvFromID(kID);
            if (key != null && key.Modes != null)
            {
                List<string> list = new List<string>(key.Modes);
                switch (kID)
                {
                    // Area keys show the MAXBEREICH area names instead of the type's own Modes, so
                    // the mode is an area position.
                    case KEY.ID.BEREICH:
                    case KEY.ID.FIX_BEREICH:
                        for (int j = 0; j < Stamm.MAXBEREICH; j++)
                            Taste_lbMode.Items.Add(Stamm.BereichName(Stamm.arrBereich[j], false));
                        break;
                    default:
                        Taste_lbMode.Items.AddRange(list.ToArray());
                        break;
                }

                Taste_lbMode.Visible = true;
                // Clamps the stored mode into the list, e.g. nMode 7 with 3 items selects 2; with
                // no items the result is -1, which clears the selection.
                if (nMode < 0) nMode = 0;
                if (nMode >= Taste_lbMode.Items.Count) nMode = Taste_lbMode.Items.Count - 1;
                Taste_lbMode.SelectedIndex = nMode;
            }
        }


        /// <summary>
        /// Copies between the first selected key and the controls: bWrite true fills the controls
        /// from the key, false reads the controls back into the key; each RW_ call serves both
        /// directions with the same control and field.
        /// </summary>
        private void TasteReadWrite(bool bWrite)
        {
            if ((selTasten == null) || (selTasten?.Count == 0)) return;

            StammTaste taste = Globals.StammDaten.getStammTaste(selTasten[0].nTaste, selTasten[0].bZiff, true);
            {
                taste.Exist = helper.RW_chBool(bWrite, Taste_chExist, taste.Exist);
                taste.Enable = helper.RW_chBool(bWrite, Taste_chEnable, taste.Enable);

                taste.nFont = helper.RW_ctrlFont(bWrite, Taste_butSchrift, taste.nFont, Globals.StammDaten.getStammFont(taste.nFont));
                taste.BackColor = helper.RW_ctrlColorBK(bWrite, Taste_butSchrift, taste.BackColor);
                taste.ForeColor = helper.RW_ctrlColorFG(bWrite, Taste_butSchrift, taste.ForeColor);
                taste.BorderColor = helper.RW_ctrlColorBorder(bWrite, Taste_butSchrift, taste.BorderColor);

                // When the text is taken from the PLU the edit box holds derived text, so it is
                // read back only for keys with their own text; when writing, the box always shows
                // Taste_Text's result.
                if (!bWrite && !taste.TEXT_UEBERNAHME)
                    taste.Text = helper.RW_edString(bWrite, Taste_edText, taste.Text);
                if (bWrite)
                    Taste_edText.Text = Globals.StammDaten.Taste_Text(taste, false, out _, false);

                // The value is shown 1-based and stored 0-based: stored 0 appears as "1", and
                // typing "5" stores 4.
                taste.Value = helper.RW_edInt(bWrite, Taste_edValue, taste.Value + 1) - 1;
                taste.KeyID = helper.RW_cbEnum(bWrite, Taste_lstTyp, taste.KeyID);
                taste.SizeX = helper.RW_edInt(bWrite, Taste_edSize_X, taste.SizeX);
                taste.SizeY = helper.RW_edInt(bWrite, Taste_edSize_Y, taste.SizeY);
                taste.PosX = helper.RW_edInt(bWrite, Taste_edOffsetX, taste.PosX);
                taste.PosY = helper.RW_edInt(bWrite, Taste_edOffsetY, taste.PosY);
                taste.NUR_CHEF_BEDIENER = helper.RW_chBool(bWrite, Taste_chNurChef, taste.NUR_CHEF_BEDIENER);
                taste.TEXT_UEBERNAHME = helper.RW_chBool(bWrite, Taste_chPLUText, taste.TEXT_UEBERNAHME);
                taste.FREITEXT = helper.RW_chBool(bWrite, Taste_chFreitext, taste.FREITEXT);
                taste.TRANSPARENT = helper.RW_chBool(bWrite, Col_chTransparent, taste.TRANSPARENT);
                taste.KEIN_RAND = helper.RW_chBool(bWrite , Taste_chRand, taste.KEIN_RAND);
                taste.ABRUNDUNG = helper.RW_chBool(bWrite, Taste_chAbrundung, taste.ABRUNDUNG);
                taste.RUND = helper.RW_chBool(bWrite, Taste_chRund, taste.RUND);
                // The checkbox means "show price" while the field stores the opposite, so both
                // directions are negated.
                taste.KEIN_PREIS = !helper.RW_chBool(bWrite, Taste_chPreisBetrag, !taste.KEIN_PREIS);
                taste.KUNDENTEXT = helper.RW_chBool(bWrite, Taste_chKUNDENTEXT, taste.KUNDENTEXT);
                taste.BEREICH_LISTE = helper.RW_chBool(bWrite, Taste_chBEREICH_LISTE, taste.BEREICH_LISTE);
                taste.NR_LINKS = helper.RW_chBool(bWrite, Taste_chNR_LINKS, taste.NR_LINKS);

                // Only BAR modes are read here, because their list position must be turned into a
                // payment-type value through StammZahlArt.Val; other types get Mode set by
                // Taste_Aendern for MODE.
                if (!bWrite && Taste_lbMode.SelectedIndex >= 0 && taste.KeyID == KEY.ID.BAR)
                {
                    var oMode = Taste_lbMode.SelectedItem.ToString();
                    taste.Mode = StammZahlArt.Val(oMode, Taste_lbMode.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// Saves the controls into the first selected key, but only after TasteWriteToDlg has
        /// filled the dialog once (bTastenValid), and for digit keys only if the index is inside
        /// both the digit grid and MAXTASTE.
        /// </summary>
        private void TasteReadFromDlg()
        {
            if (!bTastenValid) return;
            if ((selTasten == null) || (selTasten?.Count == 0)) return;

            if (selTasten[0].bZiff)
            {
                if (selTasten[0].nTaste >= Stamm.KEYHORIZONTAL * Stamm.KEYVERTICAL) return;
                if (selTasten[0].nTaste >= Stamm.MAXTASTE) return;
            }

            TasteReadWrite(false);
        }

        /// <summary>
        /// Shows key sel in the controls; a null sel disables the editing controls and leaves their
        /// contents as they are.
        /// </summary>
        private void TasteWriteToDlg(Taste sel)
        {
            Taste_panelZeitHelper.Visible = false;

            radioFarbeRahmen.Enabled = (sel != null);
            radioFarbeSchrift.Enabled = (sel != null);
            Taste_chExist.Enabled = (sel != null);
            Taste_chEnable.Enabled = (sel != null);
            Taste_butSchrift.Enabled = (sel != null);
            Taste_edText.Enabled = (sel != null);
            Taste_chPLUText.Enabled = (sel != null);

            Taste_lstTyp.Enabled = (sel != null);
            Taste_edSize_X.Enabled = (sel != null);
            Taste_edSize_Y.Enabled = (sel != null);
            Taste_lbMode.Enabled = (sel != null);

            Taste_butGanzeSeite.Enabled = (sel != null);
            Taste_butReset.Enabled = (sel != null);

            if (sel == null) return;

            // Suppresses change handlers that check bNumChange while controls are assigned, so
            // filling them does not write back into the keys.
            bNumChange = true;

            Taste_chZiff.Checked = sel.bZiff;
            StammTaste taste = Globals.StammDaten.getStammTaste(sel.nTaste, sel.bZiff, true);
            {
                // Adopts the record's own Index into the selection; the number box shows it
                // 1-based.
                sel.nTaste = taste.Index;
                Taste_edNummer.Text = (sel.nTaste + 1).ToString();
            }

            TasteReadWrite(true);

            Farbe_Uebernehmen(Taste_butSchrift);

            // The mode list is filled after the general fields and before Taste_EnaControls, which
            // reads its selected index.
            Taste_setModeListbox(taste.KeyID, taste.Mode);

            Taste_EnaControls(taste);

            bNumChange = false;

            // From here on TasteReadFromDlg may write the controls back into keys.
            bTastenValid = true;
        }

        /// <summary>
        /// Enables each optional flag only if the key's type allows it, and unticks a disabled box
        /// so a hidden flag is not carried over.
        /// </summary>
        private void Taste_EnaCheck(StammTaste taste)
        {
            Taste_chFreitext.Enabled = taste.canFREITEXT;
            if (!Taste_chFreitext.Enabled) Taste_chFreitext.Checked = false;

            Taste_chKUNDENTEXT.Enabled = taste.canKUNDENTEXT;
            if (!Taste_chKUNDENTEXT.Enabled) Taste_chKUNDENTEXT.Checked = false;

            Taste_chPreisBetrag.Enabled = taste.canPREIS;
            if (!Taste_chPreisBetrag.Enabled) Taste_chPreisBetrag.Checked = false;

            Taste_chBEREICH_LISTE.Enabled = taste.canBEREICH_LISTE;
            if (!Taste_chBEREICH_LISTE.Enabled) Taste_chBEREICH_LISTE.Checked = false;
        }
        private void Taste_EnaControls(StammTaste taste)
        {
            // The time helper panel is shown only for a LEER key whose mode list is at position 1.
            Taste_panelZeitHelper.Visible = ((taste.KeyID == KEY.ID.LEER) && (Taste_lbMode.SelectedIndex == 1));

            bool bIsPLUText;
            // With PLU text adopted, the text box is read-only and shows the derived text.
            Taste_edText.Enabled = !taste.TEXT_UEBERNAHME;
            Taste_edText.Text = Globals.StammDaten.Taste_Text(taste, false, out bIsPLUText, false);

            Taste_EnaCheck(taste);
        }

        /// <summary>
        /// Switching to key sel: edits still in the controls are saved first into the previously
        /// shown key, then sel is displayed; reversing the order would overwrite those edits.
        /// </summary>
        private void TasteReadWrite(Taste sel)
        {
            TasteReadFromDlg();
            TasteWriteToDlg(sel);
            SetupFertig(false);
        }


        /// <summary>
        /// Ignored while the dialog fills the box itself; a user edit is stored straight into the
        /// key.
        /// </summary>
        private void Taste_edText_TextChanged(object sender, EventArgs e)
        {
            if (bNumChange) return;
            TasteReadFromDlg();
            SetupFertig(false);
        }
        private void Taste_butSchrift_Click(object sender, EventArgs e)
        {
            tabProg.SelectTab(tabSchrift);
        }


        private void Taste_butGanzeSeiteStil_Click(object sender, EventArgs e)
        {
            Taste_GanzeSeite(TasteAendernTyp.STIL, setTyp.undef);
        }

        private void Taste_butGanzeSeiteCol_Click(object sender, EventArgs e)
        {
            Taste_GanzeSeite(TasteAendernTyp.FARBE, setTyp.undef);
        }

        private void Taste_butGanzeSeiteLoeschen_Click(object sender, EventArgs e)
        {
            Taste_GanzeSeite(TasteAendernTyp.LOESCHEN, setTyp.undef);
        }

        private void Taste_butReset_Click(object sender, EventArgs e)
        {
            Taste_GanzeSeite(TasteAendernTyp.RESET, setTyp.undef);
        }

        /// <summary>
        /// Yes gives the chosen type to every key in scope; No, via setTyp.none, gives it only to
        /// keys that are still LEER (see Taste_Aendern). Because typ is not undef, Taste_GanzeSeite
        /// asks no page question.
        /// </summary>
        private void Taste_butTyp_Click(object sender, EventArgs e)
        {
            if ((selTasten == null) || (selTasten?.Count == 0)) return;
            DialogResult r = MyMessageBox.Show(this, "Wollen sie den Typ zuweisen für:\n  Alle Tasten [Ja]\n  Nicht zugeordnet [Nein]", MessageBoxButtons.YesNoCancel);
            if (r == DialogResult.Yes) Taste_GanzeSeite(TasteAendernTyp.none, setTyp.alle);
            if (r == DialogResult.No) Taste_GanzeSeite(TasteAendernTyp.none, setTyp.none);
        }

        /// <summary>
        /// Right-click renumbers the selection consecutively from the first key's value: three keys
        /// with a first value of 5 become 5, 6, 7.
        /// </summary>
        private void Taste_edValue_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            if (bNumChange) return;

            if ((selTasten?.Count ?? 0) == 0)
            {
                MyMessageBox.Show(this, "Keine Taste gewählt");
                return;
            }

            if (MyMessageBox.Show(this, "Wollen sie die ganze Auswahl ändern?", MessageBoxButtons.OKCancel) != DialogResult.OK) return;

            StammTaste st = Globals.StammDaten.getStammTaste(selTasten[0].nTaste, selTasten[0].bZiff, true);
            int nVal = st.Value;
            if ((selTasten?.Count ?? 0) == 0) return;

            selTasten.ForEach(t =>
            {
                StammTaste taste = Globals.StammDaten.getStammTaste(t.nTaste, t.bZiff);
                if(taste!=null)
                    taste.Value = nVal;
                // The counter advances even when a key record is missing, so that key's number is
                // skipped.
                nVal++;
            });

            TasteWriteToDlg(selTasten[0]);
            SetupFertig(false);
        }

        /// <summary>
        /// Right-click on a style or flag control applies that single property from the controls to
        /// the whole page, or to all selected keys when several are selected.
        /// </summary>
        private void Taste_chNurChef_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.NUR_CHEF, setTyp.undef);
        }
        private void Taste_chAbrundung_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.ABRUNDUNG, setTyp.undef);
        }
        private void Taste_chRund_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.RUND, setTyp.undef);
        }
        private void Taste_chRand_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.KEIN_RAND, setTyp.undef);
        }
        private void Taste_chPLUText_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.TEXT_UEBERNAHME, setTyp.undef);
        }
        private void Taste_chFreitext_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.FREITEXT, setTyp.undef);
        }
        private void Taste_chKUNDENTEXT_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.KUNDENTEXT, setTyp.undef);
        }
        private void Taste_chPreisBetrag_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.BETRAG, setTyp.undef);
        }
        private void Taste_chBEREICH_LISTE_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.BEREICH_LISTE, setTyp.undef);
        }
        private void Taste_chNR_LINKS_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.NR_LINKS, setTyp.undef);
        }
        private void Taste_lbMode_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.MODE, setTyp.undef);
        }
        private void Taste_butSchrift_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            Taste_GanzeSeite(TasteAendernTyp.SCHRIFT, setTyp.undef);
        }

        /// <summary>
        /// FunctionMapper, ändert die gewählten Taste
        /// </summary>
        /// <param name="taste">StammTaste</param>
        /// <param name="changeTyp">Art der Änderung</param>
        /// <param name="typ">Kennung für Taste -> KeyID setzen</param>
        private void Taste_Aendern(StammTaste taste, TasteAendernTyp changeTyp, setTyp typ)
        {
            // STIL, FARBE and RESET are handled before the typ check and run whatever typ is; once
            // typ is set, only the type is assigned and every later change kind is ignored.
            if (taste == null) return;

            if (changeTyp == TasteAendernTyp.STIL)
            {
                taste.KEIN_RAND = Taste_chRand.Checked;
                taste.ABRUNDUNG = Taste_chAbrundung.Checked;
                taste.RUND = Taste_chRund.Checked;
                taste.BorderColor = Taste_butSchrift.FlatAppearance.BorderColor;
                return;
            }
            if (changeTyp == TasteAendernTyp.FARBE)
            {
                taste.BackColor = Taste_butSchrift.BackColor;
                taste.ForeColor = Taste_butSchrift.ForeColor;
                taste.TRANSPARENT = Col_chTransparent.Checked;
                return;
            }
            // Moves the key back to its grid cell; a width of 1 or 2 is kept and any other becomes
            // 1 (3 becomes 1), and the height always becomes 1.
            if (changeTyp == TasteAendernTyp.RESET)
            {
                taste.PosX = 0;
                taste.PosY = 0;
                if ((taste.SizeX > 2) || (taste.SizeX < 1)) taste.SizeX = 1;
                taste.SizeY = 1;
                return;
            }

            if (typ != setTyp.undef)
            {
                // Assigns the type chosen in the type list only if one is chosen, and only to LEER
                // keys unless typ is alle; the raw mode list position becomes the mode, and the
                // key is made existing and enabled.
                if ((Taste_lstTyp.SelectedIndex >= 0) && ((taste.KeyID == KEY.ID.LEER) || (typ == setTyp.alle)))
                {
                    taste.KeyID = helper.RW_cbEnum(false, Taste_lstTyp, taste.KeyID);
                    taste.Mode = Taste_lbMode.SelectedIndex;

                    taste.Exist = true;
                    taste.Enable = true;
                    Taste_EnaControls(taste);
                }
                return;
            }

            // TasteAendernTyp
            if (changeTyp == TasteAendernTyp.SCHRIFT)
            {
                taste.nFont = helper.RW_ctrlFont(false, Taste_butSchrift, taste.nFont);
                return;
            }
            // Deleting also sets ABRUNDUNG to true, besides clearing Exist and Enable.
            if (changeTyp == TasteAendernTyp.LOESCHEN)
            {
                taste.Enable = false;
                taste.Exist = false;
                taste.ABRUNDUNG = true;
                return;
            }
            if (changeTyp == TasteAendernTyp.ENABLE)
            {
                taste.Enable = Taste_chEnable.Checked;
                return;
            }
            if (changeTyp == TasteAendernTyp.EXIST)
            {
                taste.Exist = Taste_chExist.Checked;
                // A key that no longer exists cannot stay enabled, so clearing Exist also clears
                // Enable.
                if (!Taste_chExist.Checked)
                    taste.Enable = false;
                return;
            }
            if (changeTyp == TasteAendernTyp.TEXT_UEBERNAHME)
            {
                taste.TEXT_UEBERNAHME = Taste_chPLUText.Checked;
                return;
            }
            if (changeTyp == TasteAendernTyp.FREITEXT)
            {
                // The optional flags follow the checkbox only where the type allows them;
                // otherwise FREITEXT, KUNDENTEXT and BEREICH_LISTE are forced off.
                taste.FREITEXT = taste.canFREITEXT ? Taste_chFreitext.Checked : false;
                return;
            }
            if (changeTyp == TasteAendernTyp.TRANSPARENT)
            {
                taste.TRANSPARENT = Col_chTransparent.Checked;
                return;
            }
            if (changeTyp == TasteAendernTyp.KEIN_RAND)
            {
                taste.KEIN_RAND = Taste_chRand.Checked;
                return;
            }
            if (changeTyp == TasteAendernTyp.ABRUNDUNG)
            {
                taste.ABRUNDUNG = Taste_chAbrundung.Checked;
                return;
            }
            if (changeTyp == TasteAendernTyp.RUND)
            {
                taste.RUND = Taste_chRund.Checked;
                return;
            }
            if (changeTyp == TasteAendernTyp.BETRAG)
            {
                // For types without a price, KEIN_PREIS is forced true whatever the box shows.
                taste.KEIN_PREIS = taste.canPREIS ? !Taste_chPreisBetrag.Checked : true;
                return;
            }
            if (changeTyp == TasteAendernTyp.NUR_CHEF)
            {
                taste.NUR_CHEF_BEDIENER = Taste_chNurChef.Checked;
                return;
            }
            if (changeTyp == TasteAendernTyp.BEREICH_LISTE)
            {
                taste.BEREICH_LISTE = taste.canBEREICH_LISTE ? Taste_chBEREICH_LISTE.Checked : false;
                return;
            }
            if (changeTyp == TasteAendernTyp.NR_LINKS)
            {
                taste.NR_LINKS = Taste_chNR_LINKS.Checked;
                return;
            }

            if (changeTyp == TasteAendernTyp.KUNDENTEXT)
            {
                taste.KUNDENTEXT = taste.canKUNDENTEXT ? Taste_chKUNDENTEXT.Checked : false;
                return;
            }

            if (changeTyp == TasteAendernTyp.MODE)
            {
                // The mode position only means something for the type whose list is shown, so it
                // is copied only to keys of that same type; keys of other types keep their mode.
                KEY.ID keyModeChanged = helper.RW_cbEnum(false, Taste_lstTyp, taste.KeyID);
                if (taste.KeyID == keyModeChanged)
                    taste.Mode = Taste_lbMode.SelectedIndex;
                return;
            }
            if (changeTyp == TasteAendernTyp.SIZE)
            {
                taste.SizeX = helper.RW_edInt(false, Taste_edSize_X, taste.SizeX);
                taste.SizeY = helper.RW_edInt(false, Taste_edSize_Y, taste.SizeY);
                return;
            }
            if (changeTyp == TasteAendernTyp.POSITION)
            {
                taste.PosX = helper.RW_edInt(false, Taste_edOffsetX, taste.PosX);
                taste.PosY = helper.RW_edInt(false, Taste_edOffsetY, taste.PosY);
                return;
            }
        }

        /// <summary>
        /// Applies one change to the whole page of the first selected key. With several keys
        /// selected it goes to those keys only, without asking. Without a key it shows a message.
        /// </summary>
        private void Taste_GanzeSeite(TasteAendernTyp changeTyp, setTyp typ)
        {
            if ((selTasten?.Count ?? 0) == 0)
            {
                MyMessageBox.Show(this, "Keine Taste gewählt");
                return;
            }
            if ((selTasten?.Count ?? 0) > 1)
            {
                Taste_AlleSelected(changeTyp, typ);
                return;
            }

            // The page confirmation is asked only for property changes; type assignment (typ set)
            // goes ahead without it.
            if ((typ == setTyp.undef) && (MyMessageBox.Show(this, "Wollen sie die ganze Seite ändern?", MessageBoxButtons.OKCancel) != DialogResult.OK)) return;

            selTastenInit(selTasten[0], true);
            // The digit grid spans AnzZiff_Y by AnzZiff_X positions; PLU keys are addressed on
            // page nSeite with indexes 0–9 and 0–11, 120 calls in all.
            if (selTasten[0].bZiff)
            {
                for (int n = 0; n < Globals.StammDaten.AnzZiff_Y; n++)
                    for (int i = 0; i < Globals.StammDaten.AnzZiff_X; i++)
                    {
                        StammTaste taste = Globals.StammDaten.getStammTaste(i, n, -1, typ != setTyp.undef);
                        Taste_Aendern(taste, changeTyp, typ);
                    }

                TasteWriteToDlg(selTasten[0]);
            }
            else
            {
                // With no current page (nSeite below 0) no PLU key is changed, yet
                // SetupFertig(false) still runs.
                if (nSeite >= 0)
                {
                    for (int m = 0; m < 12; m++)
                        for (int j = 0; j < 10; j++)
                        {
                            StammTaste taste = Globals.StammDaten.getStammTaste(j, m, nSeite, typ != setTyp.undef);
                            Taste_Aendern(taste, changeTyp, typ);
                        }

                    TasteWriteToDlg(selTasten[0]);
                }
            }

            SetupFertig(false);
        }

        /// <summary>
        /// Applies one change to every selected key and redisplays the first key; it does nothing
        /// while bNumChange is set, so control updates made during TasteWriteToDlg do not feed back
        /// into the keys.
        /// </summary>
        private void Taste_AlleSelected(TasteAendernTyp changeTyp, setTyp typ)
        {
            if (bNumChange) return;
            if ((selTasten?.Count ?? 0) == 0) return;

            selTasten.ForEach(t =>
            {
                StammTaste taste = Globals.StammDaten.getStammTaste(t.nTaste, t.bZiff, typ != setTyp.undef);
                Taste_Aendern(taste, changeTyp, typ);
            });

            TasteWriteToDlg(selTasten[0]);

            SetupFertig(false);
        }

        private void Taste_chEnable_CheckedChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.ENABLE, setTyp.undef);
        }

        private void Taste_chAktiv_CheckedChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.EXIST, setTyp.undef);
        }

        /// <summary>
        /// Ticks Exist and Enable under bNumChange so those assignments do not trigger their own
        /// whole-selection updates; then the new type is given to all selected keys, whatever their
        /// current type.
        /// </summary>
        private void Taste_cbTasteTyp_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (bNumChange) return;
            bNumChange = true;
            Taste_chExist.Checked = true;
            Taste_chEnable.Checked = true;
            bNumChange = false;
            Taste_AlleSelected(TasteAendernTyp.none, setTyp.alle);
        }


        private void Taste_chTextUebername_CheckedChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.TEXT_UEBERNAHME, setTyp.undef);
        }

        private void Taste_Gerundet(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.ABRUNDUNG, setTyp.undef);
        }

        private void Taste_Rund(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.RUND, setTyp.undef);
        }

        private void Taste_KeinRandChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.KEIN_RAND, setTyp.undef);
        }

        private void Taste_TransparentChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.TRANSPARENT, setTyp.undef);
        }

        private void Taste_lbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.MODE, setTyp.undef);
        }

        private void Taste_edSizeChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.SIZE, setTyp.undef);
        }

        private void Taste_edPositionChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.POSITION, setTyp.undef);
        }

        private void Taste_chNurChef_CheckedChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.NUR_CHEF, setTyp.undef);
        }

        private void Taste_chFreitext_CheckedChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.FREITEXT, setTyp.undef);
        }
        private void Taste_chKUNDENTEXT_CheckedChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.KUNDENTEXT, setTyp.undef);
        }

        private void Taste_chPreisBetrag_CheckedChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.BETRAG, setTyp.undef);
        }
        private void Taste_chBEREICH_LISTE_CheckedChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.BEREICH_LISTE, setTyp.undef);
        }
        private void Taste_chNR_LINKS_CheckedChanged(object sender, EventArgs e)
        {
            Taste_AlleSelected(TasteAendernTyp.NR_LINKS, setTyp.undef);
        }
        #endregion

        private void Taste_butExport_Click(object sender, EventArgs e)
        {
            // The import/export dialog takes the page 1-based; after OK the key, the page and the
            // key tab are redisplayed, and the record count and message are shown.
            var dlg = new dlgTastenImpExport() { nSeite = nSeite + 1 };
            if (dlg.ShowDialog(this) == DialogResult.OK) {
                TasteWriteToDlg(selTasten.Count == 0 ? null : selTasten[0]);
                SeiteWriteToDlg(nSeite);
                tabTaste_Enter(sender, e);
                SetupFertig(false);

                MyMessageBox.Show(this ,$"{dlg.Anzahl} Datensätze\n{dlg.strReturnMsg}");
            }
        }

        /// <summary>
        /// Moves the single selection by nS keys and returns it; a multiple selection is first
        /// reduced to its first key, and an empty one starts at digit key 0.
        /// </summary>
        private Taste TasteChangeToNext(int nS, bool bForce)
        {
            if ((selTasten == null) || (selTasten?.Count == 0))
                selTastenInit(new Taste(0, true), true);
            if (selTasten.Count > 1)
                selTastenInit(new Taste(selTasten[0].nTaste, selTasten[0].bZiff), true);

            int nA = selTasten[0].nTaste + nS;
            int nMax = 1;
            int nMin = 0;
            int nEnd = 0;
            if (selTasten[0].bZiff)
            {
                nMax = Stamm.KEYHORIZONTAL * Stamm.KEYVERTICAL;
                nEnd = nMax - 1;
            }
            else
            {
                // PLU keys stay on the current page: with a page size of 20, key 45 lies on page
                // 2, so nMin is 40 and nEnd is 60.
                nMax = Stamm.PLUHORIZONTAL * Stamm.PLUVERTICAL;
                int nPage = selTasten[0].nTaste / nMax;
                nMin = nMax * nPage;
                nEnd = nMin + nMax;
            }

            // Stepping past either bound wraps to the other end. Forced moves take the result as
            // is. Otherwise the walk continues in steps of nS until it finds an existing key, and
            // stops when it is back at the start key, so with no other existing key the selection
            // stays put.
            if (bForce)
            {
                if (nA < nMin) nA = nEnd - 1;
                if (nA >= nEnd) nA = nMin;
            }
            else
            {
                while (nA != selTasten[0].nTaste)
                {
                    if (nA < nMin) nA = nEnd - 1;
                    if (nA >= nEnd) nA = nMin;
                    if (Globals.StammDaten.StammTasteExist(nA, selTasten[0].bZiff))
                        break;
                    nA += nS;
                }
            }

            selTasten[0].nTaste = nA;
            return selTasten[0];
        }

        /// <summary>
        /// Owner-draws the type list in two columns: text before the first " - " at the left, the
        /// rest at an x offset equal to the width of "DRUCK_LISTE " in the item font, e.g. "ABC -
        /// text" draws "ABC" and "text" aligned. A separator at position 0 is not split.
        /// </summary>
        private void Taste_cbTyp_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (e.Index < 0 || e.Index >= cb.Items.Count) return;

            e.DrawBackground();

            // Selected items use the system highlight text colour, others the item's foreground
            // colour.
            Brush textBrush = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? SystemBrushes.HighlightText : new SolidBrush(e.ForeColor);

            var txt = cb.Items[e.Index].ToString();
            var txtValue = "";
            var ndxDiv = txt.IndexOf(" - ");
            var width1 = e.Graphics.MeasureString("DRUCK_LISTE ", e.Font).Width;
            if (ndxDiv > 0)
            {
                txtValue = txt.Substring(ndxDiv + 3);
                txt = txt.Substring(0, ndxDiv);
            }
            e.Graphics.DrawString(txt, e.Font, textBrush, e.Bounds.Left + 1, e.Bounds.Top + 1);
            e.Graphics.DrawString(txtValue, e.Font, textBrush, e.Bounds.Left + width1, e.Bounds.Top + 1);
        }

        private void Taste_edValue_TextChanged(object sender, EventArgs e)
        {
            if (bNumChange) return;
            // A null selection counts as empty here and returns.
            if ((selTasten?.Count ?? 0) <= 0) return;
            // bNumChange stays set while the key is saved and the text box refreshed, so that
            // assignment does not run Taste_edText_TextChanged.
            bNumChange = true;
            TasteReadFromDlg();

            StammTaste taste = Globals.StammDaten.getStammTaste(selTasten[0].nTaste, selTasten[0].bZiff, true);
            bool bIsPLUtext = true;
            // A key with adopted PLU text gets its text recomputed after the value change and
            // shown; keys with their own text keep the box unchanged.
            if (taste.TEXT_UEBERNAHME)
                Taste_edText.Text = Globals.StammDaten.Taste_Text(taste, false, out bIsPLUtext, false);
            bNumChange = false;
            SetupFertig(false);
        }
    }
}
