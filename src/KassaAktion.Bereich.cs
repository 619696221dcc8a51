/*
 * Handles the till keys for choosing or changing the service area of the current bill, printing
 * the list as single receipts, opening the cash drawer, booking stock entries and inventory, and
 * showing or reprinting the last receipt. Each handler reads its key record through getStammTaste
 * and works on shared instance state: DisplayR, BonList, bereich, SelIndex and the flags
 * bIsListeValid, bIsBelegListe and bSplit. Most failure paths put a short text in DisplayR or
 * MsgBox, log through Globals.AktivLog and return false. A dialog is requested by setting dlgArt
 * and returning false. Taste_Lager relies on being called a second time after its number dialog,
 * when dlgArt is still Nummer.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.IO;


namespace Kassa
{
	/// <summary>
	/// Summary description for KassaAktion.
	/// </summary>
	internal partial class KassaAktion
	{
		#region AKTION Bereich
		/// <summary>
		/// hier wird aufDruck bzw. Kel oder anhand von Taste festgestellt,
		/// welcher Bereich aufgerufen bzw. weitergepflegt wird.
		/// </summary>
		public bool Taste_Bereich(bool bFromTaste, int nMode = 0)
		{
			// Set from the key's KUNDENTEXT flag, and only in Gastro mode; when true, the end of
			// the non-split path asks for the customer dialog if BonList has no customer line.
			bool bIsInit = false;
			// Only used as an argument to ShowListen in the auto-number branch; a key overwrites
			// it with its BEREICH_LISTE flag.
			bool bBestehendeBonsHaben = true; // hier wird unterschieden, ob Nummer gültig ensteht oder nur zur Übernahme dient
            Display2L = "";
            Display2R = "";
            string label = "Taste_Bereich";

            #region vorabchecks
            // ein bisschen ziehen wir das schon mal vor
            StammBereich sbereich = null;
            string err = "";
            // TestBediener writes its error text into err, which becomes the display text if the
            // lookup fails.
            StammBediener kellner = TestBediener(BedNum, ref err);
            // Only a nonzero operator number that cannot be resolved aborts here; with BedNum 0
            // the method goes on, and later uses of kellner are null-conditional.
            if (BedNum > 0 && StammBediener.IsNullOrEmpty(kellner))
            {
                DisplayR = err;
                Globals.AktivLog.Write(logPlatz,VK,label, logTaste, $"{BedNum} bediener = null", bereich.Name, null, "", logDisp, DisplayR);
                return false;
            }
            if (this.bZiffMode == false || helper.IsStrNull(DisplayR)) ClearDisplay(""); // ZiffMode &&  DisplayR übernimmt Zahl aus Display

            // The display may carry "number*table": "12*4" gives number 12 and tisch 4, while "12"
            // gives number 12 and tisch 0; a failed TryParse also leaves 0.
            string strNumber = DisplayR;
            string strTisch = "";
            string[] param = DisplayR.Split('*');
            if (param.Length > 1)
            {
                strNumber = param[0];
                strTisch = param[1];
            }
            int number;
            Int32.TryParse(strNumber, out number);
            int tisch;
            Int32.TryParse(strTisch, out tisch);

            StammTaste stamm = null;
            // From a key, the mode and the flags come from the key record; otherwise the nMode
            // argument decides the area type.
            if (bFromTaste)
            {
                stamm = getStammTaste();
                if (stamm == null)
                {
                    // A permission message already on the display is kept rather than replaced
                    // with the generic text.
                    if(DisplayR != strKeineBerechtigung) DisplayR = "Ungültige Taste";
                    Globals.AktivLog.Write(logPlatz,VK,label, logTaste + " = null", BedNum, bereich.Name, null, "", logDisp, DisplayR);
                    return false;
                }
                nMode = stamm.Mode;
                bBestehendeBonsHaben = stamm.BEREICH_LISTE;	// unterscheidet Taste Bereich oder Taste Bereich-Liste
                if (Globals.IsGastro())
                {
                    bIsInit = stamm.KUNDENTEXT;
                }
            }
            string log1 = logTaste;
            if (stamm != null) log1 += $" {((BereichArt)stamm.Mode)} Value: {stamm.Value}";
            #endregion vorabchecks

            BereichList listAlt	= new BereichList();
            BereichList listneu	= new BereichList();
            // Default target built from the mode and the raw number text; the KeyID branches below
            // may replace it.
            Bereich bereichNew = new Bereich((BereichArt)nMode, strNumber);
            // Closing requires a current area; with none, nothing is saved or switched.
            if (KeyID == KEY.ID.ABSCHLUSS)
			{
                if (bereich.IsEmpty)
                {
                    DisplayR = "kein Bereich";
                    return false;
                }
			}
			else if (KeyID == KEY.ID.FIX_BEREICH)
			{
				if (null != stamm)
				{ 
					// A fixed-area key numbers its area as key Value + 1 (Value 4 gives area 5),
					// and a typed number becomes the Platz rather than the area number.
					bereichNew = new Bereich((BereichArt)stamm.Mode, stamm.Value + 1,Globals.StammDaten.Taste_BereichText(stamm));
				}
                if (number > 0)
                {
                    bereichNew.Platz = number;
                }
			}
			else if (KeyID == KEY.ID.BEREICH)
			{
                if (bIsListeValid)
                {
                    // Changing to another area type without a typed number only works if that
                    // type's master record has AUTO_NUMMER; a fresh receipt number is then drawn
                    // and used as the area number.
                    if (number == 0 && bereich.art != bereichNew.art)
                    {
                        sbereich = Globals.StammDaten.getStammBereich(bereichNew.art, false);
                        if(!(sbereich?.AUTO_NUMMER == true))
                        {
                            DisplayR = "Bereich Nummer?";
                            Globals.AktivLog.Write(logPlatz, VK, label, log1, BedNum, bereich.Name, null,"", logDisp,DisplayR);
                            return false;
                        }
                        number = (int)FileBon.NeueBelegNummer(bereichNew.art);
                        strNumber = number.ToString();
                        bereichNew = new Bereich((BereichArt)stamm.Mode, strNumber);
                    }
                }
                // Without auto-numbering, the area name is built from the key text with '?' turned
                // into a space and double spaces collapsed, then the number is appended: key text
                // "Tisch" and number 12 give "Tisch 12". With TEXT_UEBERNAHME the standard name of
                // the area type is used instead.
                if ((null != stamm) && !(sbereich?.AUTO_NUMMER == true)) // Der Neubeleg hat eine Nummer, wird vorn zusammengebaut
                {
                    bereichNew = null;
                    string text = stamm.Text.Replace('?', ' ').Replace("  ", " ");
                    if(stamm.TEXT_UEBERNAHME)
                    {
                        text = Stamm.BereichName((BereichArt)stamm.Mode, false);
                    }
                    bereichNew = new Bereich((BereichArt)stamm.Mode, number, $"{text} {number}");
                    // The table part after '*' becomes the Platz, so "12*4" opens area 12 with
                    // Platz 4.
                    if(tisch > 0)
                    {
                        bereichNew.Platz = tisch;
                    }
                }
			}
            else if (KeyID == KEY.ID.SEL_BEREICH)
			{
                // Selecting from the area list takes over the current area as the target, and
                // bereich is emptied.
                bereichNew.Copy(bereich);
                bereich.Clear(); // beim Aufruf der Bereichsliste wird Bereich immer geleert
            }

            // Looked up again for the final target type; bar areas and types with BEDIENER_EXTRA
            // record the operator, except when selecting from the list.
            sbereich = Globals.StammDaten.getStammBereich(bereichNew.art);
            if ((bereichNew.IsBar || sbereich?.BEDIENER_EXTRA == true) && KeyID != KEY.ID.SEL_BEREICH)
            {
                bereichNew.Kel = BedNum;
            }

            // Outside a split, any valid list is first saved under the current area before the
            // switch goes on.
            if (!bSplit)
			{
                // BEREICH key with no number typed: take the area from the selected list entry,
                // leave the area, or ask for a number.
                if (KeyID == KEY.ID.BEREICH && String.IsNullOrEmpty(strNumber))
                {
                    if (!bIsBelegListe && !bIsListeValid) // Taste == BEREICH && nummer == 0 
                    {
                        // When a list entry is selected, its area becomes the target, and the
                        // current area and list are cleared so the area is loaded fresh below.
                        if (BonList.Count > 0 && SelIndex >= 0)
                        {
                            bereichNew.Copy(this.BonList[SelIndex].bereich); // Übernahme Bereich für gelesenen ListBeleg
                            strNumber = bereichNew.num;
                            if(!darfBediener(listneu.liste,kellner,bereichNew.art))
                            {
                                ExitBereich(stamm,"Nicht erlaubt", kellner);
                                Globals.AktivLog.Write(logPlatz, VK, label, log1, BedNum, bereich.Name, null,"", logDisp,DisplayR);
                                return false;
                            }
                            bereich.Clear();
                            BonList.Bons.Clear();
                        }
                        else
                        {
                            // Nothing selectable, so the key acts as leaving the area.
                            Globals.AktivLog.Write(logPlatz, VK, label, log1, BedNum, bereich.Name, null,"", logDisp,"ExitBereich");
                            return ExitBereich(stamm, "", kellner);
                        }
                    }
                    else if (bIsListeValid && helper.IsStrNull(bereich.num))
                    {
                        if (BonList.Count == 0)
                        {
                            Globals.AktivLog.Write(logPlatz, VK, label, log1, BedNum, bereich.Name, null, "", logDisp, "ExitBereich");
                            return ExitBereich(stamm, "", kellner);
                        }
                        else
                        {
                            DisplayR = "Bereich Nummer?";
                            Globals.AktivLog.Write(logPlatz, VK, label, log1, BedNum, bereich.Name, null,"", logDisp,DisplayR);
                            return false;
                        }
                    }
                }
                if (KeyID == KEY.ID.ABSCHLUSS && !bIsListeValid)
                {
                    Globals.AktivLog.Write(logPlatz, VK, label, log1, BedNum, bereich.Name, null,"", logDisp,"ExitBereich");
                    return ExitBereich(stamm, "", kellner);
                }
                // Saving the list: copy BonList, tag it with the current area, ensure a customer
                // line if needed, move bar lines to the new area, write, then either leave or
                // switch.
                if (bIsListeValid)
                {
                    listneu.liste.Copy(BonList);
                    listneu.setBereich(bereich, true);
                    listneu.bValid = true;
                    // A customer line is taken from the stored open receipts of the target area;
                    // if there is none, the customer dialog is requested and the save waits until
                    // the key comes again.
                    if (Globals.IsGastro() && stamm?.KUNDENTEXT == true)
                    {
                        if ((bereich.art == BereichArt.BAR) || bereich.Equals(bereichNew, false)) // Bereich gleich oder Barverkauf
                        {
                            if (!listneu.hasZeile(Bon.Zeile.Kunde))
                            {
                                BonListe dummy = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereichNew));
                                Bon BonUser = dummy.Find(l => { return l.ZeileArt == Bon.Zeile.Kunde; } );
                                if (BonUser == null)
                                {
                                    dlgArt = DialogArt.Kunde;
                                    bDlgReturn = true;
                                    Globals.AktivLog.Write(logPlatz,VK,label, log1, BedNum, bereich.Name, null,"", logDisp,"Kundentext Dialog");
                                    return false;
                                }
                                // The customer line goes to the front of the list to be saved.
                                listneu.liste.Insert(0, BonUser);
                            }
                        }
                    }

                    // Computed before a bar area is replaced, so saving from a bar area always
                    // ends in ExitBereich below.
                    bool bIsEqual = bereich.art == BereichArt.BAR || bereichNew.Equals(bereich, true);

                    // Lines typed in the bar area are moved: the bar area's open entries are
                    // fetched with Remove, and the list is retagged with the new area before
                    // saving.
                    if (bereich.art == BereichArt.BAR && !bereich.Equals(bereichNew, false))
                    {
                        Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Remove, bereich);
                        bereich.Copy(bereichNew);
                        listneu.setBereich(bereich, true);
                    }
                    // BonList is replaced by the prepared copy so that SaveBereich writes the
                    // tagged lines.
                    BonList.Bons.Clear();
                    BonList.Copy(listneu.liste);
                    // An unknown operator counts as not having KB_SCHANK_BURSCH.
                    SaveBereich(kellner?.KB_SCHANK_BURSCH ?? false);
                    // Reset after saving, so the non-split path below clears the saved list before
                    // loading the new area.
                    bIsListeValid = false;
                    if ((KeyID == KEY.ID.ABSCHLUSS) || bIsEqual)
                    {
                        Globals.AktivLog.Write(logPlatz, VK, label, log1, BedNum, bereich.Name, null,"", logDisp,"ExitBereich");
                        ExitBereich(stamm, "", kellner);
                        return true;
                    }
                    else
                    {
                        // Switching to a different area goes on to the non-split block with the
                        // operator's price level set.
                        SetPreisebene(kellner, false);
                    }
			    }
            }
            // In split mode the lines already divided are moved to bereichNew instead of switching
            // the till's area.
            if (bSplit) // bereichNew ist der Split-Zielbereich
			{
                Globals.AktivLog.Write(logPlatz, VK, label, log1, BedNum, bereich.Name, null,"", logDisp);
                if (KeyID == KEY.ID.ABSCHLUSS)
                {
                    return false;
                }
                SplitMode splitMode = Globals.StammDaten.splitMode;
                // nurBar allows splitting only for operators with KB_OBER; an unknown operator is
                // let through by the ?? true.
                if (splitMode == SplitMode.nurBar)
				{
                    if (!(kellner?.KB_OBER ?? true))
					{
						SplitCancel(false);
						DisplayR = "Ungültige Eingabe";
                        Globals.AktivLog.Write(logPlatz, VK, label, "Ungültig: SplitMode = " + Enum.GetName(typeof(SplitMode), splitMode), BedNum, "", null, "", "", DisplayR);
                        return false;
					}
				}
                // Splitting into the same area is rejected; in nurBar mode the split is kept open
                // for another target.
                if (bereich.Equals(bereichNew, false))
                {
                    if (splitMode != SplitMode.nurBar)
                    {
                        SplitCancel(false);
                    }
                    DisplayR = "Ungültige Eingabe";	
                    Globals.AktivLog.Write(logPlatz, VK, label, "Ungültig: " + bereichNew.Name + " == " + bereich.Name, BedNum, "", null, "", "", DisplayR);
                    return false;
                }
                // fremdBereich mode needs KB_OBER for a target of the same area type as the
                // source.
                if ((splitMode == SplitMode.fremdBereich) && (bereich.art == bereichNew.art))
                {
                    if (!(kellner?.KB_OBER ?? true))
                    {
                        SplitCancel(false);
                        DisplayR = "Ungültige Eingabe";
                        Globals.AktivLog.Write(logPlatz, VK, label, $"Ungültig: SplitMode = {splitMode}: {bereichNew.art} == {bereich.art}", BedNum, "", null, "", "", DisplayR);
                        return false;
                    }
                }
                // Compares the stored open lines of the area with BonList, ignoring head lines:
                // cntListe counts the stored lines, cntVorh counts BonList, and cntBereich counts
                // stored lines that have a BonList line comparing equal with the same Stk. Three
                // stored items against three in BonList, with one quantity changed, give 3, 3 and
                // 2, so the split is cancelled with "Bereich geändert".
                int cntBereich = 0;
				int cntListe = 0;
				BonListe listBereich = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereich, BonList.Bons));
				listBereich.ForEach(
                    delegate(Bon b)
					{
						if (b.ZeileArt != Bon.Zeile.Head) cntListe++;
						Bon bon2 = BonList.Find(
                            delegate(Bon bb) { return bb.CompareTo(b) == 0 && bb.Stk == b.Stk; } );
						if (bon2 != null)
						{
							if (bon2.ZeileArt != Bon.Zeile.Head)
								cntBereich++;
						}
					}
				);
                int cntVorh = 0;
                BonList.ForEach(
                    delegate (Bon b)
                    {
                    if (b.ZeileArt != Bon.Zeile.Head) cntVorh++;
                }
                );
                if ((cntListe != cntVorh) || (cntListe != cntBereich) || (cntVorh != cntBereich))
				{
                    Globals.AktivLog.Write(logPlatz,VK,label, log1, BedNum, bereich.Name, null, "", logDisp + " bSplit",DisplayR);
					SplitCancel(true);
					DisplayR = "Bereich geändert";
					return false;
				}
                // A numbered target is checked for availability; AskBereich may return the
                // occupying operator in kel and a count in cnt, which feed the message.
                if (!bereichNew.IsEmpty)
                {
                    int kel = BedNum;
                    long cnt = 0;
                    FileBon.TischAntwort tiant = FileBon.TischAntwort.TIA_NOTISCH;
                    tiant = Globals.OffeneBons.AskBereich(bereichNew, ref kel, out cnt);
                    if (!FileBon.IsTiAnt_OK(tiant))
                    {
                        DisplayR = FileBon.getTiantMessage(tiant, bereichNew, kel, cnt);
                        Globals.AktivLog.Write(logPlatz,VK,label, $"SplitMode = {splitMode}: TiAnt: {DisplayR}", BedNum, "", null,"", "", "");
                        return false;
                    }
                }
                // Moves the split lines to the target, then reloads the operator's area state.
                SplitFertig(bereich, bereichNew, false);
				Bediener_ladeBereich();
			}
            else // Nicht Split
			{
				// Commits the target into bereich and tags listAlt with it for the permission and
				// availability checks below.
				if (KeyID == KEY.ID.BEREICH)
				{
                    // A key press with no number leaves the area instead of opening an empty one.
                    if (helper.IsStrNull(strNumber) && bFromTaste)
                    {
                        return ExitBereich(stamm, "", kellner);
                    }
					bereich.Copy(bereichNew);
                    listAlt.setBereich(bereich, false);
                }
				else if (KeyID == KEY.ID.FIX_BEREICH)
				{
					bereich = new Bereich(bereichNew.art, (stamm.Value) + 1, Globals.StammDaten.Taste_BereichText((stamm)));
                    if (number > 0)
                    {
                        bereich.Platz = number;
                    }
                    listAlt.setBereich(bereich, false);
                }
				else if (KeyID == KEY.ID.SEL_BEREICH)
				{
					bereich.Copy(bereichNew);
                    listAlt.setBereich(bereich, false);
                }

                // Areas other than bar are only available in Gastro mode.
                if (!(listAlt.bereich.IsBar || Globals.IsGastro()))
				{
					Globals.AktivLog.Write(logPlatz, VK, label, log1, BedNum, bereich.Name, null, "", logDisp, "keine Lizenz");
					MsgBox = listAlt.bereich.strArt + " nicht in dieses Lizenz";
					return false;
				}
                if (!darfBediener(listAlt.liste,kellner,listAlt.bereich.art))
                {
                    DisplayR = listAlt.bereich.strArt + " nicht erlaubt";
                    Globals.AktivLog.Write(logPlatz,VK,label, log1, BedNum, bereich.Name, null,"", logDisp,DisplayR);
                    return false;
                }
                sbereich = Globals.StammDaten.getStammBereich(listAlt.bereich.art);
                // The save branch above resets bIsListeValid, so a just-saved list is cleared here
                // as well.
                if (bIsBelegListe || !bIsListeValid)
				{
					bIsBelegListe = false;
					bIsListeValid = false;
					BonList.Items.Clear();
				}

                // With nothing typed and an auto-numbered area type, the operator's receipt lists
                // are shown instead of opening a new area.
                if (KeyID != KEY.ID.SEL_BEREICH)
                {
                    if (bZiffMode == false || helper.IsStrNull(DisplayR))
                    {
                        if (listAlt.bereich.IsBar == false && sbereich?.AUTO_NUMMER == true)
                        {
                            if (bIsListeValid == false || BonList.Count == 0)
                            {
                                Globals.AktivLog.Write(logPlatz,VK,label, log1, BedNum, $"{((bereich.IsEmpty == false) ? $" ALT:{bereich.Name} " : "")} NEU: {listAlt.bereich.Name} keine Bons", null,"", logDisp, "");
                                ShowListen(BedNum, bereich.art, false, bBestehendeBonsHaben, ZahlArt.none);
                                return true;
                            }
                            else
                            {
                                FileBon.NeueBelegNummer(listAlt.bereich.art);
                            }
                        }
                    }
                    // Bar areas and BEDIENER_EXTRA types get the current operator if they carry
                    // none yet.
                    if ((listAlt.bereich.IsBar || sbereich?.BEDIENER_EXTRA == true) && !(listAlt.bereich.HasKel))
                    {
                        listAlt.bereich.Kel = BedNum;
                    }
                }
                // askBereich decides whether the area may be opened and leaves the reason in
                // strTiant; if the rejected area is the current one, the current area is cleared.
                if (!listAlt.askBereich(BedNum))
                {
                    DisplayR = listAlt.strTiant;

                    Globals.AktivLog.Write(logPlatz,VK,label, log1, BedNum, $"{bereich.Name} --> neu:{listAlt.bereich.Name}", null,"", logDisp,DisplayR);
                    if (bereich.Equals(listAlt.bereich, false))
                    {
                        bereich.Clear();
                    }
                    return false;
                }
                // Only after every check passes does the till take over the area and reload its
                // data.
                bereich.Copy(listAlt.bereich);
				Bediener_ladeBereich();
                Globals.AktivLog.Write(logPlatz,VK,label, log1, BedNum, "Neu: " + bereich.Name, null,"", logDisp,DisplayR);

          		#region Kundendialog
				// For a key with KUNDENTEXT in Gastro mode, a missing customer line requests the
				// customer dialog; unlike the save path, bDlgReturn is set to false.
				if (bIsInit)
				{
					if (BonList.Find(l => { return l.ZeileArt == Bon.Zeile.Kunde; } ) == null)
					{
						dlgArt = DialogArt.Kunde;
						bDlgReturn = false;
                        return false;
					}
				}
				#endregion
			}
			return true;
		}
		#endregion

		#region AKTION Druck Liste
		/// <summary>
		/// Prints the current list, or the selected side of a split, as single receipts; a valid
		/// area list prints one receipt, while a receipt list prints a sorted list printout.
		/// </summary>
		public bool Taste_DruckListe()
		{
			string label = "Taste_DruckListe";
            StammTaste taste = getStammTaste();
			if (taste == null)
			{
                if (DisplayR != strKeineBerechtigung) DisplayR = "Ungültige Taste";
				Globals.AktivLog.Write(logPlatz,VK,label, DisplayR + " taste == null", BedNum, "", null, "", "", "", "");
                return false;
			}
			if (BonList.Items.Count <= 0)
			{
                bIsBelegListe = false;
                bIsListeValid = false;
                DisplayR = "Keine Daten";
                Globals.AktivLog.Write(logPlatz,VK,label, logTaste, BedNum,bereich.Name, null,"", logDisp,DisplayR);
				return false;
			}
            Globals.AktivLog.Write(logPlatz,VK,label, $"{logTaste} Value: {taste.Value}", BedNum, bereich.Name, null,"", logDisp);
			// In split mode SplitRechtsLinks(true) supplies the lines to print instead of BonList.
			BonListe listDruck = BonList;
			if (bSplit)
			{
				listDruck = SplitRechtsLinks(true);
			}
			if (listDruck.Count > 0)
			{
				// The first line is kept before PrepareDruck so that the new head can copy its
				// receipt type and area.
				Bon bonTmp = listDruck[0];
			    listDruck.PrepareDruck();

                // Read after PrepareDruck so that the head line gets the list's print flag.
                bool bPlBon = listDruck.PL_BON;
				if (bIsBelegListe == false || bIsListeValid)
				{
					if (bIsListeValid) // normaler Druck
					{
                        // Only lines with PL_NURSCHL are printed; if none remain, nothing is
                        // printed, and a head line "Einzelbon" stamped with the current time is
                        // put in front.
                        listDruck = listDruck.FindAll(b => b.PL_NURSCHL == true);
						if (listDruck.Count == 0)
						{
							DisplayR = "Keine Daten";
							return false;
						}
                        Bon bonHead = new Bon(bonTmp.bonArt, Bon.Zeile.List, "Einzelbon") { BelegDatumUhrzeit = DateTime.Now };
						bonHead.PL_BON = bPlBon;
						bonHead.bereich.Copy(bonTmp.bereich);
						listDruck.Insert(0, bonHead);
					}
					if (listDruck.Count > 0)
					{
						BonListe listTmp = new BonListe(listDruck, true, true);
						listTmp.PL_BON = true;
						listTmp.PL_NURSCHL = true;
                        // A mobile device is numbered as index + 1, with a missing device counting
                        // as index 0; the till itself uses 0.
                        if (bIsMobile)
                            listTmp.MobileNr = (mobile?.Index ?? 0) + 1;
                        else
                            listTmp.MobileNr = 0;
                        Globals.bonDruck.DruckBon(listTmp.Items, true);
						Globals.AktivLog.Write(logPlatz,VK,label, "", BedNum, bereich.Name, null, "", "", "");
					}
				}
				else // ausgewählter Beleg bSplit oder Liste
				{
					// A receipt list is sorted by receipt number and printed with a head
					// "Einzelbon Liste".
					BonListe listTmp2 = new BonListe(listDruck, true, true);
					listTmp2.SortBelegNr();
					listTmp2.PL_NURSCHL = true;
					listTmp2.PL_BON = true;
					Bon bonHead2 = new Bon(bonTmp.bonArt, Bon.Zeile.Head, "Einzelbon Liste");
                    
                    if (BedNum > 0)
                    {
                        // TestBediener writes its error straight into DisplayR; operators limited
                        // to NurEigene have their number put on the head line.
                        StammBediener kellner = TestBediener(BedNum, ref DisplayR);
                        if (StammBediener.IsNullOrEmpty(kellner))
                        {
                            return false;
                        }
						if (kellner.AbrMode == StammBediener.ABR.NurEigene)
							bonHead2.Bediener = BedNum;
                    }
					listTmp2.Items.Insert(0, bonHead2);
					Globals.bonDruck.DruckListeBon(listTmp2.Items, true);
					Globals.AktivLog.Write(logPlatz,VK,label, "Einzelbon Liste", BedNum, "", null, "", "", "");
				}
			}
            // The total display is refreshed after any print, and also when listDruck turned out
            // empty.
            DisplaySumme(true);
            return true;
		}
		#endregion

		#region AKTION Lade öffnen
		/// <summary>
		/// Opening the drawer draws a number from the "Lade" counter of the bar area and prints a
		/// one-line text receipt stating it, tagged with the operator.
		/// </summary>
		public bool Taste_Lade()
		{
            string label = "Taste_Lade";
            StammTaste taste = getStammTaste();
			if (taste == null)
			{
                if (DisplayR != strKeineBerechtigung) DisplayR = "Ungültige Taste";
				Globals.AktivLog.Write(logPlatz,VK,label, DisplayR + " taste == null", BedNum, "", null, "", "", "", "");
				return false;
			}
            Globals.AktivLog.Write(logPlatz,VK,label, $"{logTaste} Value: {taste.Value}", BedNum, bereich.Name, null,"", logDisp);
			long kassennummer = FileBon.NeueBelegNummer(BereichArt.BAR, "Lade");
			Bon bon = new Bon(Bon.BonArt.Text, Bon.Zeile.BonEinzel, $"Lade öffnen: {kassennummer}");
			bon.Bediener = BedNum;
			bon.PL_BON = true;
            DisplayR = "Lade öffnen";
			BonListe bonListe = new BonListe(bon);
			Globals.bonDruck.DruckBon(bonListe, true);
            return true;
		}
		#endregion

		#region AKTION Lager
		/// <summary>
		/// Turns the area's open lines into a stock document: key Mode 0 books a receipt, 1 an
		/// inventory count and 2 an opening stock; the result is stored under a new number and
		/// printed if configured.
		/// </summary>
		public bool Taste_Lager(bool bFromTaste = true)
		{
			// Stock booking is refused while a split is in progress.
			if (bSplit) return false;
			string label = "Taste_Lager(" + Enum.GetName( typeof(KEY.ID), KeyID) + ")";
			if (Globals.IsLager() != LagerArt.menge && Globals.IsLager() != LagerArt.summe)
			{
                DisplayR = "nicht erlaubt";
                Globals.AktivLog.Write(logPlatz,VK,label + " Kein Lager lizensiert", DisplayR, BedNum, bereich.Name, null,"", logDisp,DisplayR);
				return false;
			}
			StammTaste taste = getStammTaste();
			if (taste == null)
			{
                DisplayR = "nicht möglich";
                Globals.AktivLog.Write(logPlatz,VK,label + " Taste = null", DisplayR, BedNum, bereich.Name, null,"", logDisp,DisplayR);
                return false;
            }
           // Mode 0 gives "LagerEingang", 1 gives "LagerInventur", and any other value gives
           // "LagerAnfang".
           string bonTitel = taste.Mode == 0 ? "LagerEingang" : (taste.Mode == 1 ? "LagerInventur" : "LagerAnfang");

            long manuelleLagerNr = 0;
            // Digits typed before the key are kept as a manual document number, since the display
            // is cleared next.
            if (bZiffMode && DisplayR.Length > 0)
                Int64.TryParse(DisplayR, out manuelleLagerNr);

            ClearDisplay("");
            DisplayExtClear();
			// A missing operator only blocks when operator entry is compulsory; a known operator
			// needs KB_LAGER.
			StammBediener kellner = TestBediener(BedNum, ref DisplayR);
			if (StammBediener.IsNullOrEmpty(kellner))
			{
				if (Globals.StammDaten.KellPflicht)
				{
                    DisplayR = "Kein Bediener";
                    Globals.AktivLog.Write(logPlatz,VK, label, DisplayR, BedNum, bereich.Name, null,"", logDisp,DisplayR + " (Bedienerpflicht)");
                    return false;
				}
			}
			else
			{
				if (!kellner.KB_LAGER)
				{
					DisplayR = "nicht erlaubt";
                    Globals.AktivLog.Write(logPlatz,VK, label, DisplayR, BedNum, bereich.Name, null, "", logDisp,"Kellner Lager " + DisplayR);
                    return false;
				}
			}
			// In a receipt list with nothing selected, the list is cleared and the key ends
			// without an error.
			if (bIsBelegListe)
			{
				if (BonList.Count == 0 || SelIndex < 0 || SelIndex >= BonList.Count)
				{
					BonList.Items.Clear();
					return true;
				}
			}
			// Without a valid list, the open lines of the selected entry's area are loaded and
			// that area becomes current; if the area has no open lines, the call ends quietly.
			if (!bIsListeValid)
			{
				if (SelIndex < 0 || SelIndex >= BonList.Count)
				{
                    DisplayR = "Kein Eintrag Markiert";
                    Globals.AktivLog.Write(logPlatz,VK,label, DisplayR, BedNum, bereich.Name, null,"", logDisp,DisplayR);
					return false;
				}
				Bon bonSel = BonList[SelIndex];

                BonListe list = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bonSel.bereich));
					
				Globals.AktivLog.Write(logPlatz, VK, label, $"OffeneBons.getByBereichNum(Block,{bereich.Name}) {list.Count} Einträge", BedNum, bereich.Name, null, "", logDisp, "");
				bIsBelegListe = false;
				if (list.Count == 0)
				{
					return true;
				}
				BonList = list;
				bereich.Copy(bonSel.bereich);
				bIsListeValid = true;
			}
			if (!bIsListeValid)
			{
				Globals.AktivLog.Write(logPlatz, VK, label, "Keine gültigen Positionen", BedNum, bereich.Name, null, "", logDisp, "");
				BonList.Items.Clear();
				return false;
			}
			// Entries recorded as removed for the area are merged into BonList before the lines
			// are converted.
			BonListe bonRemoveList = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Remove, bereich));
			Globals.AktivLog.Write(logPlatz,VK,label, $"OffeneBons.getByBereichNum(Remove,{bereich.Name}) {bonRemoveList.Count} Einträge - löschen", BedNum, bereich.Name, null,"", "", logDisp);
			if (bonRemoveList.Count > 0)
			{
				bonRemoveList.MergeInto(ref BonList, bereich, true);
			}
			List<LagerItem> listLager = null;
			// For an inventory, this month's stock list is read so the counted quantities can be
			// turned into differences.
			if (taste.Mode == 1)	// nur Inventur kehrwert
			{
				bool rc = false;
				string tagAbrMonat = Globals.BonDaten.MonatFileName(Globals.StammDaten.TagEnde, Globals.StammDaten.TagEnde24h, DateTime.Now);
				AbrFilter dummy2 = new AbrFilter();
				dummy2.abrTyp = AbrTyp.LAGER;
				dummy2.strMonate = new string[] { tagAbrMonat };
				listLager = FileBon.getLagerList(dummy2, ref rc);
			}
			BonListe ListBeleg = new BonListe();
			BonList.ForEach(delegate(Bon b)
			{
                // Address, info, customer and text lines are copied as they are; item lines count
                // only if the item is enabled for stock receipts. Lines typed at the till are Bar.
                if (b.bonArt == Bon.BonArt.Bar || b.bonArt == Bon.BonArt.Rechnung || b.bonArt == Bon.BonArt.Lager)
				{
					if (b.ZeileArt == Bon.Zeile.Adresse || b.ZeileArt == Bon.Zeile.Info || b.ZeileArt == Bon.Zeile.Kunde || b.ZeileArt == Bon.Zeile.Text)
					{
						ListBeleg.Add(new Bon(b));
						return;
					}
					// Only item lines are converted, and only for items whose master record has
					// both PL_LAGER_EIN and PL_ENA.
					if (b.TPLU_RC == true)
					{
						bool ok = true;
                        StammPLU StammItem = Globals.StammDaten.getStammPLU(b.Plu);
                        if (StammItem != null && StammItem.PL_LAGER_EIN && StammItem.PL_ENA)
						{
							Bon BonTmp = new Bon(b);
							if (taste.Mode == 0)
							{
								BonTmp.ZeileArt = Bon.Zeile.LagEin;
							}
							else
							{
								if (taste.Mode == 2)
								{
									BonTmp.ZeileArt = Bon.Zeile.LagUeb;
								}
								else
								{
									// Inventory lines are only kept when the stock list could be
									// read. LagInventur holds the counted quantity and Stk becomes
									// counted minus end stock, adjusted by 1000 when exactly one
									// side uses PL_STK3KOM/STK3KOM. A line with STK3KOM and Stk
									// 5000 against a plain Endstand of 3 gives 5000 - 3000 = 2000.
									ok = false;
									BonTmp.ZeileArt = Bon.Zeile.LagInventur;
									BonTmp.LagInventur = BonTmp.Stk;
									if (listLager != null)
									{
										LagerItem item = listLager.Find(delegate(LagerItem ll)
										{
											return ll.PluNummer == b.Plu;
										});
										if (item != null)
										{
											// Kehrwert, Wert negativ
											if (BonTmp.PL_STK3KOM == item.STK3KOM)
											{
												BonTmp.Stk -= (int)item.Endstand;
											}
											else
											{
												if (BonTmp.PL_STK3KOM && item.STK3KOM == false)
												{
													BonTmp.Stk -= (int)(item.Endstand * 1000);
												}
												else
												{
													if (BonTmp.PL_STK3KOM == false && item.STK3KOM)
													{
														BonTmp.Stk -= (int)(item.Endstand / 1000);
													}
												}
											}
										}
										ok = true;
									}
								}
							}
							// Cleared on the working copy; the final loop sets PL_NURSCHL back to
							// true on every kept line.
							BonTmp.PL_NURSCHL = false;
							if (ok)
							{
								ListBeleg.Add(BonTmp);
							}
						}
					}
				}
			});
			if (ListBeleg.Count == 0)
			{
				DisplayR = "keine Lager Positionen";
				return false;
			}
			long nLagerNr = 0;
			// The document gets a new bar area titled after the mode, which replaces the till's
			// current area.
			bereich = new Bereich(BereichArt.BAR, "", bonTitel);
			ListBeleg.setNummer(bereich, false);
			// Without automatic numbering, a stock receipt needs a number: a typed one, or a
			// dialog round trip. The first call sets dlgArt to Nummer and returns false; the
			// repeat call sees Nummer, resets it and reads strDlgResult. "4711" gives 4711, while
			// "abc" or an empty result gives 0 and the prompt "BelegNummer eingabe!".
			if (Globals.StammDaten.LagerBelegAuto == false && taste.Mode == 0)
			{
                if (manuelleLagerNr > 0)
                {
                    nLagerNr = manuelleLagerNr;
                }
                else
                {
                    if (dlgArt != DialogArt.Nummer)
                    {
                        dlgArt = DialogArt.Nummer;
                        strDlgResult = "";
                        nECR_Tip = 0;
                        strECR_TxId = "";
                        return false;
                    }
                    else
                    {
                        dlgArt = DialogArt.none;
                    }
                    if (DlgResult != DialogResult.OK)
                    {
                        return false;
                    }
                    if (strDlgResult.Length > 0 && !Int64.TryParse(strDlgResult, out nLagerNr))
                    {
                        nLagerNr = 0;
                    }
                    if (nLagerNr == 0)
                    {
                        DisplayR = "BelegNummer eingabe!";
                        return false;
                    }
                }
			}

            ClearDisplay("");
            DisplayExtClear();

            StammMobile mobileTmp = this.mobile;

			// Otherwise the number comes from the counter named after the document title.
			if (nLagerNr == 0)
			{
				nLagerNr = FileBon.NeueBelegNummer(BereichArt.BAR, bonTitel);
			}
			// Stock lines carry no prices: unit price and amounts are cleared, and every line gets
			// the same number, the operator and cash as payment type.
			ListBeleg.ForEach(delegate(Bon b)
			{
				b.bonArt = Bon.BonArt.Lager;
				b.ReNummer = (int)nLagerNr;
				b.BelegKreis = 0;
				b.zahlArt = ZahlArt.BAR;
				b.Bediener = BedNum;
				b.PL_NURSCHL = true;
				b.PL_DRUCK_FL = 0;
				b.PL_BON = Globals.StammDaten.LagerDruck;
				b.EPreis = 0;
				b.betragArr.Clear();
			});
            // A mobile device's own printer, if set, overrides the stock printer; MobileNr holds
            // the printer as a negative number, so printer 3 gives -3.
            int drucker = Globals.StammDaten.LagerDrucker;
            if (bIsMobile && mobileTmp != null)
            {
                if (mobileTmp.Drucker > 0) drucker = mobileTmp.Drucker;
            }
            ListBeleg.MobileNr = 0 - drucker;
 
            // If storing fails, the list and the flags stay as they are, so the booking can be
            // repeated.
            SignaturRet error = Globals.BonDaten.AddListe(ListBeleg, FileBon.BonArt.NoSumm, false);
			if (!error.success)
			{
				MsgBox = "Fehler beim Eintragen des Bons:\n" + error.ShortMessage;
				return false;
			}
			if (Globals.StammDaten.LagerDruck && drucker > 0)
			{
				Globals.bonDruck.DruckBon(ListBeleg, true);
			}
			// Only after a successful store is the working list discarded and the price mode
			// reset.
			BonList.Items.Clear();
			bIsListeValid = false;
			bIsBelegListe = false;
			preisArtExklusiv = PreisArt.normal;
			return true;
		}
		#endregion

		#region AKTION LastBon
		/// <summary>
		/// Finds the last receipt number, kept per machine or per operator, reads that receipt from
		/// the current month file and either opens the single-receipt dialog (Mode 1) or prints a
		/// copy.
		/// </summary>
		public bool Taste_LastBon()
		{
			string label = "Taste_LastBon";
            StammTaste taste = getStammTaste();
			if (taste == null)
			{
                if (DisplayR != strKeineBerechtigung) DisplayR = "Ungültige Taste";
				Globals.AktivLog.Write(logPlatz,VK,label, DisplayR + " taste == null", BedNum, "", null, "", "", "", "");
				return false;
			}
            Globals.AktivLog.Write(logPlatz,VK,label, $"{logTaste} Value: {taste.Value}", BedNum, bereich.Name, null,"", logDisp);

            long nBNr = 0;
			if (BedNum == 0)
			{
				nBNr = FileBon.GetBelegNummer(BereichArt.BAR, $"LastBeleg-{Globals.AbrMachineName}");
			}
			else
			{
				nBNr = FileBon.GetBelegNummer(BereichArt.BAR, $"LastBeleg-Bed {BedNum}");
			}
			
			StammBediener k = null;
			if (BedNum > 0)
			{
				k = Globals.StammDaten.getStammKellner(BedNum, false, true);
			}
			
			string strFile = Globals.BonDaten.MonatFileName(Globals.StammDaten.TagEnde, Globals.StammDaten.TagEnde24h, DateTime.Now);
			// Without a file for the current month, or when the receipt is not found, the key ends
			// with false and no message.
			if (File.Exists(strFile) == false)
			{
				return false;
			}
			List<Bon> bonList = new List<Bon>();
			
			AbrFilter filter = new AbrFilter();
			filter.Beleg = nBNr;
			filter.abrTyp = AbrTyp.EINZELBON;
			FileBon.readBonFile(strFile, ref bonList, filter);
			if (bonList.Count == 0)
			{
				return false;
			}
			if (taste.Mode == 1)
			{
				// Cancelling is allowed from the STORNO key, when there is no operator, or for an
				// operator with KB_STOR.
				bool bStorno = KeyID == KEY.ID.STORNO || (k == null || k.KB_STOR);
				
				dlgEinzelBon dlgAbrBonsEinzel = new dlgEinzelBon(Globals.bonDruck, Globals.BonDaten);
				dlgAbrBonsEinzel.kel = k;
				dlgAbrBonsEinzel.bStornoErlaubt = bStorno;
				dlgAbrBonsEinzel.bonListe = new BonListe(bonList);
				dlgAbrBonsEinzel.ShowDialog(null);
			}
			else
			{
				BonListe listTmp = new BonListe(bonList);
				// A copy marker line is added only if the receipt does not already contain one;
				// the comparison ignores case.
				Bon bonCopy = bonList.Find((Bon b) => string.Equals(b.Text, dlgEinzelBon.strBelegKopie, StringComparison.InvariantCultureIgnoreCase));
				if (bonCopy == null)
				{
					// The marker is cloned from the first line, with its RC flags cleared and its
					// type set to Info, so it carries the receipt's other fields but only the copy
					// text.
					Bon bonTmp = new Bon(listTmp[0]);
					bonTmp.TBEI_RC = false;
					bonTmp.TPLU_RC = false;
					bonTmp.TSPA_RC = false;
					bonTmp.TENDER_RC = false;
					bonTmp.ZeileArt = Bon.Zeile.Info;
					bonTmp.Text = dlgEinzelBon.strBelegKopie;
					listTmp.Insert(0, bonTmp);
				}
				listTmp.PL_NURSCHL = true;
				listTmp.PL_BON = true;
				Globals.bonDruck.DruckBon(listTmp, true);
			}
			return true;
		}
		#endregion
    }
}
