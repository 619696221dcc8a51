/*
 * Handles the article and subtotal keys of the register. Taste_Artikel turns the typed entry in
 * DisplayR and the pressed key into receipt lines: PLU articles with their follow-up chain, side
 * dishes attached to a selected article, or department amounts. Taste_ZwSumme inserts a subtotal
 * line at the selected row. Both refuse in split mode and check the key, the operator and the
 * area, and each rejection clears the display with a message and writes an AktivLog entry before
 * returning false. Input that needs the operator's help takes two passes: the method sets dlgArt
 * and a preset in strDlgResult and returns false, and on the next call it reads DlgResult and
 * strDlgResult for that dialog type. A successful call adds rows through ListAdd, refreshes the
 * totals and returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

namespace Kassa
{
    partial class KassaAktion
    {
        //----------------------------------------------------------------------
        public Boolean Taste_Artikel(Boolean bFromTaste = true)
        {
            // Returns true only when at least one row was added to BonList; every rejection and
            // every dialog request returns false. With bFromTaste false the key lookup is skipped,
            // so the type stays PLU and the number must come from DisplayR.
            const String meth = "Taste_Artikel";
            String msg = this.logTaste;
            String strAnzeige = "";

            // Split mode blocks new entries until it is ended.
            if (bSplit)
            {
                ClearDisplay("Splitmode beenden");
                Globals.AktivLog.Write(logPlatz, VK, meth, "nicht erlaubt", BedNum, "",null, "", "", this.DisplayR, "", "");
                return false;
            }
            ArtikelArt nType = ArtikelArt.PLU;
            int nPluNum = -1;
            Boolean bPreisEbene = true;
            Boolean bPlAuto = false;
            StammBediener bediener;

            if (bFromTaste)
            {
                StammTaste key = getStammTaste();
                if (key == null)
                {
                    // A missing key is reported as an invalid key, except when DisplayR already
                    // holds the no-permission text, which is kept so the operator sees the real
                    // reason.
                    if (DisplayR != strKeineBerechtigung)
                    {
                        DisplayR = "Ungültige Taste";
                    }
                    ClearDisplay(DisplayR);
                    Globals.AktivLog.Write(logPlatz, VK, meth, logTaste + " == null", BedNum, "", null, "", "", this.DisplayR, "", "");
                    return false;
                }
                msg = String.Format(" Value: {0}", key.Value);
                int nPluVorher = 0;
                // DisplayR holds the typed entry with '*' between its parts, e.g. "2*123" gives
                // ["2","123"]; empty parts are dropped, so "3*" gives ["3"].
                List<String> displayParts = DisplayR.Split(new[] { '*' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // One part plus a '*' while the PLU dialog is pending means a quantity was typed
                // before the dialog opened, e.g. "3*"; nPluVorher becomes 3, so the chosen number
                // is appended instead of replacing it.
                if (DisplayR.Length > 0 && dlgArt == DialogArt.PluWahl && DisplayR.IndexOf('*') >= 0 && displayParts.Count == 1)
                {
                    // jetzt ist die Nummer zuerst eingegeben worden
                    int.TryParse(displayParts[0], out nPluVorher);
                }
                if (key.KeyID == KEY.ID.ARTIKEL)
                {
                    // Second pass of the PLU selection dialog. A cancelled or empty result ends
                    // the entry; otherwise the chosen number goes into DisplayR, e.g. "3*" plus
                    // "123" gives "3*123", which is parsed below like a typed entry.
                    if (dlgArt == DialogArt.PluWahl) // Result
                    {
                        dlgArt = DialogArt.none;
                        if (!String.IsNullOrEmpty(strDlgResult) && DlgResult == DialogResult.OK)
                        {
                            bZiffMode = true;
                            if (nPluVorher > 0)
                                DisplayR += strDlgResult;
                            else
                                DisplayR = strDlgResult;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (!bIsMobile && key.Mode == 0)
                    {

                        // For a plain article key on a non-mobile register, the typed text is
                        // checked first. A number of up to five characters that names a PLU counts
                        // as one hit; otherwise the PLU display names that start with the text,
                        // ignoring case, are counted.
                        String strPlu = "";
                        int nPluAnz = 0;
                        if (bZiffMode)
                        {
                            // When a quantity comes first, e.g. "2*Cola", the second part is the
                            // search text; outside ziff mode strPlu stays empty.
                            if (displayParts.Count > 1)
                            {
                                strPlu = displayParts[1];
                            }
                            else if (displayParts.Count == 1)
                            {
                                strPlu = displayParts[0];
                            }
                        }

                        int nPluWahl = 0;
                        StammPLU WahlArtikel = null;
                        int.TryParse(strPlu, out nPluWahl);
                        if (nPluWahl > 0 && strPlu.Length <= 5)
                        {
                            WahlArtikel = Globals.StammDaten.getStammPLU(nPluWahl, false, true);
                            if (WahlArtikel != null) nPluAnz = 1;
                        }

                        if (WahlArtikel == null && !String.IsNullOrEmpty(strPlu))
                        {
                            ProgListElement pEl = Globals.StammDaten.getProgListElement("PLU");
                            if (pEl != null)
                            {
                                pEl.Daten.ForEach(px =>
                                {
                                    if (((StammPLU)px).Display.StartsWith(strPlu, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        nPluAnz++;
                                    }
                                });
                            }
                        }
                        // No hit, which includes an empty entry, or several hits open the PLU
                        // selection dialog with the text as preset. Exactly one hit carries on
                        // with the typed entry.
                        if (nPluAnz != 1)
                        {
                            dlgArt = DialogArt.PluWahl;
                            strDlgResult = strPlu;
                            Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, this.bereich.Name, 0, "", "PLU über Dialog anfordern", this.DisplayR, "", "");
                            return false;
                        }
                    }
                }
                // After the dialog handling, an article or enter key still needs typed digits.
                if (key.KeyID == KEY.ID.ARTIKEL || this.KeyID==KEY.ID.ENTER)
                {
                    if (!bZiffMode)
                    {
                        ClearDisplay("Keine Nummer");
                        Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, "", null, "", "", this.DisplayR, "", "");
                        return false;
                    }
                }

                // key.Mode selects the article type, so a key can stand for a PLU, a side dish, a
                // department or a drink.
                nType = (ArtikelArt)key.Mode;
                // A fixed article key carries its own number in key.Value, so DisplayR then holds
                // only a quantity or a price.
                if (KeyID == KEY.ID.FIX_ARTIKEL)
                {
                    if (nType == ArtikelArt.PLU)
                    {
                        StammPLU TastenArtikel = Globals.StammDaten.getStammPLU(key.Value, false, false);
                        if (TastenArtikel == null)
                        {
                            ClearDisplay(String.Format("Ungültige Artikel-Taste ({0})", key.Value));
                            Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, "", null, "", "", this.DisplayR, "", "");
                            Globals.KassaLog.Error(String.Format("{0} - Ungültige Artikel Tastenzuordnung: {1} (Taste:{2},IsZiff:{3}", meth, key.Value, key.Index, key.IsZiff));
                            return false;
                        }
                        // The article's free-price flag and thousandths flag decide below whether
                        // a decimal entry is read as a price or as a quantity.
                        nPluNum = TastenArtikel.Value;
                        bPreisEbene = TastenArtikel.PL_FPR;
                        bPlAuto = TastenArtikel.PL_STK3KOM;
                        strAnzeige = String.Format("PLU: {0} - {1}", TastenArtikel.Value, TastenArtikel.Display);
                    }
                    else
                    {
                        // For the other types key.Value is zero-based and nPluNum is one-based: a
                        // Value of 4 gives 5, and the lookups below use nPluNum - 1 to get back to
                        // 4.
                        nPluNum = key.Value + 1;
                    }
                    if (nType == ArtikelArt.BEILAGE)
                    {
                        strAnzeige = String.Format("BEI: {0}", nPluNum);
                        // Side dishes have no price of their own, so a decimal entry for them is
                        // read as a quantity.
                        bPreisEbene = false;
                    }
                    if (nType == ArtikelArt.SPARTE)
                    {
                        strAnzeige = String.Format("SPA: {0}", nPluNum);
                    }
                    if (nType == ArtikelArt.GETRAENK)
                    {
                        strAnzeige = String.Format("GETR: {0}", nPluNum);
                    }
                }
            }
            // TestBediener can write a message into DisplayR through the ref argument. Without an
            // operator the entry is refused only when an operator is mandatory. An operator
            // flagged KB_TIZW also needs an area to be chosen.
            bediener = TestBediener(BedNum, ref DisplayR);
            if (StammBediener.IsNullOrEmpty(bediener))
            {
                if (Globals.StammDaten.KellPflicht)
                {
                    ClearDisplay("Bediener?");
                    Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, "", strAnzeige, "", "", DisplayR, "", "");
                    return false;
                }
            }
            else if (bediener.KB_TIZW && this.bereich.IsEmpty)
            {
                ClearDisplay("Bereich Wahl?");
                Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, "", strAnzeige, "", "", DisplayR, "", "");
                return false;
            }

            // A stale list or a displayed receipt list is discarded, so the article starts a fresh
            // sale. Leaving a receipt list also clears the area that came with it.
            if (!bIsListeValid || this.bIsBelegListe)
            {
                if (this.bIsBelegListe)
                {
                    this.bereich.Clear();
                }
                this.bIsListeValid = false;
                this.bIsBelegListe = false;
                this.BonList?.Items.Clear();
            }
            DisplayExtClear();

            long nVkPreis = 0;
            Boolean pFreiaddnPreis = false;
            Boolean pAutomat = false;
            int Stk = 0;
            // The typed entry is parsed only in ziff mode. Otherwise Stk stays 0 and the article's
            // default quantity applies later.
            if (DisplayR.Length > 0 && bZiffMode)
            {
                List<String> Ziff = DisplayR.Split(new[] { '*' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                // For keys that are not fixed, the last part is the article number and the rest is
                // quantity and price: "2*3,50*123" leaves Ziff ["2","3,50"] and the number 123.
                // For fixed keys nothing is removed, so "5,50" on a department key is its amount.
                if (KeyID != KEY.ID.FIX_ARTIKEL)
                {
                    // Nummer muss eingegeben werden.
                    Stk = 1;
                    if (!Ziff.Any())
                    {
                        ClearDisplay("Keine Artikelnummer");
                        Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", DisplayR, "", "");
                        return false;
                    }
                    String strPLU = Ziff[Ziff.Count() - 1];
                    Ziff.RemoveAt(Ziff.Count() - 1);
                    long lPluEingabe = -1;
                    long.TryParse(strPLU, out lPluEingabe);
                    // Text or zero in place of a number opens the PLU dialog with that text as
                    // preset on the first pass. If a dialog was already under way, the entry fails
                    // instead of asking again.
                    if (lPluEingabe <= 0)
                    {
                        if (this.dlgArt == DialogArt.none)
                        {
                            this.dlgArt = DialogArt.PluWahl;
                            this.strDlgResult = strPLU;
                            Globals.AktivLog.Write(
                                logPlatz, VK, meth, msg, BedNum, bereich.Name, 0, "", "PLU über Dialog anfordern", this.DisplayR + String.Format(" (KeyID:{0})", this.KeyID), "", "");
                            return false;
                        }

                        this.dlgArt = DialogArt.none;
                        ClearDisplay("ungültige Nummer: " + strPLU);
                        Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", DisplayR, "", "");
                        return false;
                    }

                    // PLU numbers above 10000 are treated as barcodes: the article barcode table
                    // is tried first, then the scale label layout of scanner setup 1. Numbers up
                    // to 10000 are used directly as the PLU number.
                    if (nType == ArtikelArt.PLU && lPluEingabe > 10000)
                    {
                        nPluNum = Globals.StammDaten.getPluFromBarcode(strPLU);
                        if (nPluNum <= 0)
                        {
                            Boolean bOke = false;
                            ScannerSetup scannerSetup = Globals.StammDaten.getStammSystem(StammSystem.Key.Scanner1).scanner;
                            int nPluNumW;
                            int nStkW;
                            int nWzwFlag;
                            int nNettoFst;
                            // FromBarcode splits a scale label into a PLU, a quantity, a
                            // department flag and an amount.
                            if (Waage.FromBarcode(scannerSetup, strPLU, out nPluNumW, out nWzwFlag, out nStkW, out nNettoFst))
                            {
                                // Waage oke
                                if (nWzwFlag > 0)
                                {
                                    // Auto Wzw Artikel
                                    nType = ArtikelArt.SPARTE;
                                    // A set flag turns the label into a department entry. The flag
                                    // becomes the department number, and the amount, reformatted
                                    // as a decimal string, replaces Ziff so that the department
                                    // branch below parses it as the price.
                                    nPluNum = nWzwFlag;
                                    Ziff = new List<string>();
                                    Ziff.Add(helper.Ziff2Komm(nNettoFst, ','));
                                }
                                else
                                {
                                    // Otherwise the label names a PLU and its quantity.
                                    nPluNum = nPluNumW;
                                    Stk = nStkW;
                                }

                                // The label amount becomes the price. Later it is kept only for an
                                // article that allows free prices; other articles take the price
                                // of their level.
                                if (nNettoFst > 0)
                                {
                                    nVkPreis = nNettoFst;
                                    // With a price-only scale setup, the amount is put back into
                                    // DisplayR in ziff mode and nothing is booked, so the next key
                                    // press uses it as a typed amount.
                                    if (Waage.NurPreis(scannerSetup))
                                    {
                                        this.DisplayR = helper.Ziff2Komm(nNettoFst, ',');
                                        bZiffMode = true;
                                        return false;
                                    }
                                }
                                if (nPluNum > 0)
                                {
                                    bOke = true;
                                }

                            }

                            // The entry matched neither an article barcode nor a usable scale
                            // label.
                            if (!bOke)
                            {
                                ClearDisplay("ungültiger Barcode: " + strPLU);
                                Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", DisplayR, "", "");
                                return false;
                            }
                        }
                    }
                    else
                    {
                        nPluNum =  (int)lPluEingabe;
                    }
                }
                // A department entry must always have an amount part.
                if (nType == ArtikelArt.SPARTE && !Ziff.Any())
                {
                    ClearDisplay("Kein Spartenbetrag");
                    Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", DisplayR, "", "");
                    return false;
                }

                // With one part left, a department reads it as the amount. For other types, a
                // decimal is a quantity or a price, and a whole number is a quantity.
                if (Ziff.Count == 1)
                {
                    if (nType == ArtikelArt.SPARTE)
                    {  // Betrag
                        // Amounts are in cents: "5,50" parses with two decimals to 550, and "5" is
                        // multiplied to 500.
                        if (Ziff[0].IndexOfAny(new char[] { '.', ',' }) >= 0)
                        {
                            pFreiaddnPreis = helper.tryZiff2Komm(Ziff[0], out nVkPreis, 2);
                        }
                        else
                        {
                            pFreiaddnPreis = long.TryParse(Ziff[0], out nVkPreis);
                            nVkPreis *= 100;
                        }
                    }
                    else
                    {
                        if (Ziff[0].IndexOfAny(new char[] { '.', ',' }) >= 0)
                        {
                            // A decimal is read as a quantity in thousandths ("1,5" gives 1500)
                            // when the entry ends with '*', the article has no free price, or it
                            // counts in thousandths; otherwise it is a free price. For typed
                            // numbers bPreisEbene stays true and bPlAuto stays false, so "2,5*123"
                            // books article 123 at 2,50.
                            if ((DisplayR.EndsWith("*") || !bPreisEbene) | bPlAuto)
                            {
                                pAutomat = helper.tryZiff2Komm(Ziff[0], out Stk, 3);
                            }
                            else
                            {
                                pFreiaddnPreis = helper.tryZiff2Komm(Ziff[0], out nVkPreis, 2);
                            }
                        }
                        else
                        {
                            // A whole number is a piece count. Articles that count in thousandths
                            // scale it, so 2 becomes 2000.
                            int.TryParse(Ziff[0], out Stk);
                            if (bPlAuto)
                            {
                                Stk *= 1000;
                                pAutomat = true;
                            }
                        }
                    }
                }
                else if (Ziff.Count > 1)
                {
                    // With two or more parts, the first is the quantity and the second is the
                    // price: "2*3,50" gives Stk 2 and 350 cents. Further parts are ignored.
                    if (Ziff[0].IndexOfAny(new char[] { '.', ',' }) >= 0)
                    {
                        pAutomat = helper.tryZiff2Komm(Ziff[0], out Stk, 3);
                    }
                    else
                    {
                        int.TryParse(Ziff[0], out Stk);
                        if (bPlAuto)
                        {
                            Stk *= 1000;
                            pAutomat = true;
                        }
                    }

                    if (Ziff[1].IndexOfAny(new char[] { '.', ',' }) >= 0)
                    {
                        pFreiaddnPreis = helper.tryZiff2Komm(Ziff[1], out nVkPreis, 2);
                    }
                    else
                    {
                        pFreiaddnPreis = long.TryParse(Ziff[1], out nVkPreis);
                        nVkPreis *= 100;
                    }

                }
            }

            // Prüfen ob Plunummer vorhanden 
            if (nPluNum <= 0)
            {
                // This is also reached with bFromTaste false and no entry, because nPluNum then
                // keeps its -1.
                ClearDisplay("Keine gültige PLU übergeben");
                Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", DisplayR + String.Format(" (dlgArt.{0})", this.dlgArt), "", "");
                this.dlgArt = DialogArt.none;
                return false;
            }

            IStamm Artikel = null;
            // Departments and side dishes are looked up by zero-based index, PLUs by their number.
            if (nType == ArtikelArt.SPARTE)
            {
                Artikel = Globals.StammDaten.getStammSparte(nPluNum - 1);
            }
            if (nType == ArtikelArt.BEILAGE)
            {
                Artikel = Globals.StammDaten.getStammBeilage(nPluNum - 1);
            }
            if (nType == ArtikelArt.PLU)
            {
                Artikel = Globals.StammDaten.getStammPLU(nPluNum, false, true);
            }

            // A missing PLU opens the selection dialog once, with the number as preset. On the
            // next pass, or for the other types, the not-present text is written straight into
            // DisplayR. A returned dialog result is put back into DisplayR first.
            if (Artikel == null || !Artikel.Exist)
            {
                if (!String.IsNullOrEmpty(strDlgResult) && DlgResult == DialogResult.OK)
                {
                    bZiffMode = true;
                    DisplayR = strDlgResult;
                }

                if (nType == ArtikelArt.PLU)
                {
                    if (this.dlgArt == DialogArt.none)
                    {
                        this.dlgArt = DialogArt.PluWahl;
                        this.strDlgResult = nPluNum.ToString();
                        Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, 0, "", "PLU über Dialog anfordern", this.DisplayR, "", "");
                        return false;
                    }
                    this.dlgArt = DialogArt.none;
                }
                this.DisplayR = String.Format("Artikel {0} nicht vorhanden", nPluNum);
                Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", this.DisplayR, "", "");

                return false;
            }
            // A disabled entry is named by its display text in the message.
            if (!Artikel.Enable)
            {
                String s = "Artikel " + nPluNum.ToString();
                if (nType == ArtikelArt.SPARTE)
                {
                    s = ((StammSparte)Artikel).Display;
                }
                if (nType == ArtikelArt.BEILAGE)
                {
                    s = ((StammBeilage)Artikel).Display;
                }
                if (nType == ArtikelArt.PLU)
                {
                    s = ((StammPLU)Artikel).Display;
                }

                ClearDisplay(s + " gesperrt");
                Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", DisplayR, "", "");

                return false;
            }

            String strPluText = "";
            if (nType == ArtikelArt.SPARTE)
            {
                // A department amount that parsed to zero is refused as well.
                if (nVkPreis == 0)
                {
                    ClearDisplay("Preis?");
                    Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", DisplayR, "", "");
                    return false;
                }
            }

            Bon BonPeinzel = null;
            if (nType == ArtikelArt.PLU)
            {
                StammPLU Artikelx = (StammPLU)Artikel;
                if (nVkPreis > 0 & pFreiaddnPreis && !Artikelx.PL_FPR)
                {
                    pAutomat = true;
                }

                // A typed free price needs an article that allows free prices and, when an
                // operator is logged in, an operator with KB_FREI.
                if (pFreiaddnPreis)
                {
                    if (!Artikelx.PL_FPR ||
                        !StammBediener.IsNullOrEmpty(bediener) && !bediener.KB_FREI)
                    {
                        ClearDisplay("FreiPreis gesperrt");
                        Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", DisplayR, "", "");
                        return false;
                    }
                }

                // Articles flagged PL_BetragZWANG can only be booked with an amount.
                if (nVkPreis == 0 && Artikelx.PL_BetragZWANG)
                {
                    ClearDisplay("Betrag?");
                    Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", DisplayR, "", "");
                    return false;
                }


                // With no quantity entered (also a price label), the article's default quantity is
                // used. If that is zero too, the fallback is 1, or 1000 in thousandths mode.
                if (!bZiffMode || pFreiaddnPreis || Stk == 0)
                {
                    // keine Menge eingegeben
                    if (Stk == 0)
                    {
                        Stk = Artikelx.DefMenge;
                    }
                    if (Stk == 0)
                    {
                        Stk = (Artikelx.PL_STK3KOM | pAutomat) ? 1000 : 1;
                    }
                }

                // preisebene_set decides whether the price level label is appended to the text. At
                // level 0, and only when the price type is not exclusive, SetPreisebene is asked
                // for a schedule; if it returns one, the schedule's display text sets
                // preisebene_set and its percent serves as a discount below.
                Boolean preisebene_set = !String.IsNullOrEmpty(strPreisEbene);
                StammSchedule Rabatt = null;
                if (nPreisEbene == 0 && preisArtExklusiv != PreisArt.exclusiv && preisArtExklusiv != PreisArt.fixexclusiv)
                {
                    Rabatt = SetPreisebene(bediener);
                    if (Rabatt != null)
                    {
                        preisebene_set = !String.IsNullOrEmpty(Rabatt.Display);
                    }
                }

                // TryPreisEbene returns the level at which the article can be priced. With an
                // exclusive price type, a differing level refuses the entry, and the message shows
                // the level one-based.
                int nTestPreisEbene = Artikelx.TryPreisEbene(nPreisEbene);
                if (preisArtExklusiv == PreisArt.exclusiv || preisArtExklusiv == PreisArt.fixexclusiv)
                {
                    if (nPreisEbene != nTestPreisEbene)
                    {
                        ClearDisplay(String.Format("Preisebene {0} ungültig", nPreisEbene + 1));
                        Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", "", DisplayR, "", "");
                        return false;
                    }
                }

                // The loop books the article and then follows nPluNachfolge. It stops when the
                // chain ends, when it comes back to the starting article, or after 10 rows.
                int nStartPluIndex = Artikelx.Value;
                int nCnt = 0;
                do
                {
                    // strTemp holds a free text from an earlier pass; it is used once and then
                    // cleared.
                    if (!String.IsNullOrEmpty(strTemp))
                    {
                        strPluText = strTemp;
                        strTemp = "";
                    }
                    else
                    {
                        strPluText = Artikelx.Display;
                    }

                    // A free price typed for a free-price article, or a label amount for one, is
                    // kept. Otherwise the price comes from the current level.
                    if (!(Artikelx.PL_FPR && (nVkPreis != 0 || pFreiaddnPreis)))
                    {
                        // keine freie Preiseingabe
                        {
                            nTestPreisEbene = Artikelx.TryPreisEbene(nPreisEbene);
                            // If the article has no price at this level, its first price is used,
                            // that level becomes current for the rest of the entry, and the level
                            // label is left off.
                            if (nPreisEbene != nTestPreisEbene)
                            {
                                nVkPreis = Artikelx.getFirstPreis(out nTestPreisEbene);
                                if (nTestPreisEbene >= 0)
                                {
                                    nPreisEbene = nTestPreisEbene;
                                }
                                preisebene_set = false;
                            }
                            else
                            {
                                nVkPreis = Artikelx.getPreis(nPreisEbene);
                            }
                        }

                        // This return value is logged as an invalid level and ends the entry
                        // without clearing the display.
                        if (nVkPreis == -9999999)
                        {
                            Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, Artikelx.Index, String.Format("Preisebene {0} ungültig", nTestPreisEbene), "", DisplayR, "", "");
                            return false;
                        }
                    }

                    // PL_PRSNEG negates the price. PL_STKNEG negates only the quantity written to
                    // the row; Stk keeps its sign for the amount computed below.
                    if (Artikelx.PL_PRSNEG)
                    {
                        nVkPreis = 0 - nVkPreis;
                    }

                    int nStkNegativ = Stk;
                    if (Artikelx.PL_STKNEG)
                    {
                        nStkNegativ = 0 - Stk;
                    }

                    // The department is looked up by nSparte as stored, without the -1 used for
                    // department keys.
                    StammSparte sparte = Globals.StammDaten.getStammSparte(Artikelx.nSparte);
                    if (sparte == null)
                    {
                        ClearDisplay(String.Format("SPARTE: {0} nicht vorhanden", Artikelx.nSparte));
                        Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, Artikelx.Index, "", "", this.DisplayR, "", "");

                        return false;
                    }
                    strAnzeige += " - " + sparte.Display;

                    if (!sparte.Enable)
                    {
                        ClearDisplay("SPARTE: " + sparte.Display + " gesperrt");
                        Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, Artikelx.Index, "", "", this.DisplayR, "", "");

                        return false;
                    }
                    // Free-text articles ask for the row text in two passes: only on Plus, only
                    // for the first article of the chain, and not during a number or voucher
                    // dialog. A cancel clears the display and ends the entry.
                    if (Globals.IsPlus() && Artikelx.PL_FREITXT && nCnt == 0 && dlgArt!=DialogArt.Nummer && dlgArt != DialogArt.BelegNr)
                    {
                        if (dlgArt == DialogArt.FreiText)
                        {
                            dlgArt = DialogArt.none;
                            if (this.DlgResult != DialogResult.OK)
                            {
                                ClearDisplay("");
                                // Abbruch
                                return false;
                            }
                            strPluText = this.strDlgResult;
                            // The text is also kept in strTemp. When the voucher number dialog
                            // below makes this method return and be called again, the text is
                            // taken from strTemp at the top of the loop, while the free-text step
                            // is skipped in the BelegNr state.
                            strTemp = this.strDlgResult;
                            Globals.AktivLog.Write(logPlatz, VK, meth, msg, this.BedNum, bereich.Name, Artikelx.Index, "", "Freitext Result: \"Text\"", this.DisplayR, "", "");
                        }
                        else
                        {
                            this.dlgArt = DialogArt.FreiText;
                            this.strDlgResult = strPluText;
                            Globals.AktivLog.Write(logPlatz, VK, meth, msg, this.BedNum, bereich.Name, Artikelx.Index, "", "Freitext über Dialog anfordern", this.DisplayR, "", "");
                            return false;
                        }
                    }
                    // Departments flagged SP_Nummern append a number and the gross amount to the
                    // text in angle brackets. Gross is price times quantity, divided by 1000 for
                    // thousandths: 500 cents at Stk 1500 gives 750.
                    if (Globals.IsPlus() && sparte.SP_Nummern && nCnt == 0 && !bIsMobile)
                    {
                        long nNum = -1;
                        long nBrutto = nVkPreis * Stk;
                        if (Artikelx.PL_STK3KOM | pAutomat)
                        {
                            nBrutto = nBrutto / 1000;
                        }

                        // SP_AutoNum draws the next receipt number. Otherwise the number is asked
                        // for through the BelegNr dialog, and an empty answer adds nothing.
                        if (sparte.SP_AutoNum)
                        {
                            nNum = FileBon.NeueBelegNummer(BereichArt.BAR, sparte.Display, false);
                            strPluText += String.Format(" <{0}/{1}>", nNum, helper.Ziff2Komm(nBrutto, ','));
                        }
                        else
                        {
                            if (this.dlgArt == DialogArt.BelegNr)
                            {
                                this.dlgArt = DialogArt.none;
                                if (this.DlgResult != DialogResult.OK)
                                {
                                    ClearDisplay("");
                                    // Abbruch
                                    return false;
                                }
                                if (this.strDlgResult.Length > 0)
                                {
                                    strPluText = strPluText + " <" + strDlgResult + "/" + helper.Ziff2Komm(nBrutto, ',')+">";
                                }
                            }
                            else
                            {
                                this.dlgArt = DialogArt.BelegNr;
                                this.strDlgResult = "";
                                this.strECR_TxId = "";
                                Globals.AktivLog.Write(logPlatz, VK, meth, msg, this.BedNum, bereich.Name, Artikelx.Index, "", "GUTSCHEIN (" + strPluText + ") Nummer über Dialog anfordern", this.DisplayR, "", "");
                                return false;
                            }
                        }

                    }

                    // A level label that starts with '+' is appended without the '+', but only
                    // when the level is actually in use.
                    if (strPreisEbene.StartsWith("+") & preisebene_set)
                    {
                        strPluText = strPluText + " " + strPreisEbene.Substring(1);
                    }

                    BonPeinzel = new Bon(nPluNum, nStkNegativ, Artikelx.PL_STK3KOM | pAutomat, (int)nVkPreis, sparte.mwstTyp, strPluText);
                    BonPeinzel.PL_NETTO = Artikelx.PL_NETTO;
                    BonPeinzel.PL_EINZELN = Artikelx.PL_EINZELN;
                    BonPeinzel.TENDER_RC = Artikelx.PL_TENDER;
                    if (sparte.SP_BARTYP == StammSparte.BarTyp.GUTSCHEIN)
                        BonPeinzel.ZeileArt = Bon.Zeile.Gutschein;
                    if (sparte.SP_BARTYP == StammSparte.BarTyp.KASSA)
                        BonPeinzel.ZeileArt = Bon.Zeile.Kassa;

                    BonPeinzel.Sparte = Artikelx.nSparte;
                    BonPeinzel.TPLU_RC = true;
                    BonPeinzel.TRAIN_RC = bTraining;
                    BonPeinzel.THAUS_RC = bediener?.KB_HAUS ?? false;
                    BonPeinzel.TSCHANK = (Globals.IsNurKomplett()) ? Artikelx.PL_SCHANK : false;

                    BonPeinzel.TSPAR_RC = true;
                    BonPeinzel.TCRED_RC = Artikelx.IsCredit;
                    if (Artikelx.Einheit.Length > 0 && Globals.IsPlus())
                    {
                        BonPeinzel.TEINHEIT_RC = true;
                        BonPeinzel.Einheit = Artikelx.Einheit;
                    }

                    BonPeinzel.PL_RAB = Artikelx.PL_RAB;
                    BonPeinzel.PL_STK3KOM = Artikelx.PL_STK3KOM | pAutomat;
                    BonPeinzel.MWST = sparte.nMWST;
                    BonPeinzel.PreisEbene = nPreisEbene;
                    BonPeinzel.bereich.Copy(bereich);
                    BonPeinzel.Bediener = BedNum;
                    BonPeinzel.BedienerBon = this.BedNum;
                    BonPeinzel.PL_BON = Artikelx.PL_BON;
                    BonPeinzel.PL_DRUCK_FL = Artikelx.PL_DRUCK_FL;
                    BonPeinzel.PL_NACHFOLGE = nCnt > 0;
                    BonPeinzel.PL_EINZELN = Artikelx.PL_EINZELN;
                    BonPeinzel.TENDER_RC = Artikelx.PL_TENDER;
                    BonPeinzel.Barcode = Artikelx.Barcode;
                    // The schedule's percent is applied only to discountable rows that do not
                    // already carry a single discount, and it marks them so it is applied once.
                    if (BonPeinzel.EINZEL_RABATT == false && BonPeinzel.PL_RAB)
                    {
                        if (Rabatt?.Prozent > 0)
                        {
                            BonPeinzel.setRabatt(Rabatt.Prozent, Globals.StammDaten.RabattRundung, true, Globals.StammDaten.sysNetto);
                            BonPeinzel.EINZEL_RABATT = true;
                        }
                    }

                    // The row is inserted relative to the selection. The last argument is true
                    // only when the article has no follow-up.
                    ListAdd(BonPeinzel, this.SelIndex, Artikelx.nPluNachfolge == 0);

                    // The unit price is formatted net or gross according to the system setting,
                    // for the log only.
                    String strAdd = helper.Ziff2Komm(Globals.StammDaten.sysNetto ? BonPeinzel.Netto(BonPeinzel.EPreis) : BonPeinzel.Brutto(BonPeinzel.EPreis), ',');

                    Globals.AktivLog.Write(logPlatz, VK, meth, logTaste + " ListBoxAdd", BedNum, this.bereich.Name, BonPeinzel.Plu, BonPeinzel.strStk, strPluText, this.DisplayR, BonPeinzel.Display, strAdd);
                    // A follow-up is looked up by nPluNachfolge - 1, with different lookup flags
                    // than the first article; if it is missing, the chain ends.
                    nPluNum = Artikelx.nPluNachfolge;
                    if (nPluNum > 0)
                    {
                        Artikelx = Globals.StammDaten.getStammPLU(nPluNum - 1, true, false);
                        if (Artikelx == null)
                        {
                            nPluNum = 0;
                        }
                    }
                    // The entered price applies only to the first article; the follow-ups work out
                    // their own price.
                    nVkPreis = 0;
                    // After the first row, the page jump is read from Artikelx. By now that is the
                    // follow-up article when one was found, and still the entered article
                    // otherwise.
                    if (nCnt == 0 && Artikelx != null && Artikelx.nSeiteNachfolge > 0)
                    {
                        bStartSeite = true;
                        nStartSeite = Artikelx.nSeiteNachfolge;
                    }
                    strTemp = "";
                    nCnt++;
                } while (nPluNum > 0 && nPluNum != nStartPluIndex && nCnt < 10);

            }

            if (nType == ArtikelArt.BEILAGE)
            {                
                // A side dish attaches to an article already on the receipt, so the list must not
                // be empty and a row must be selected.
                if (BonList.Count == 0)
                {
                    ClearDisplay("Kein Artikel vorhanden");
                    Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", strPluText, DisplayR, "", "");
                    return false;
                }


                if (SelIndex < 0 || SelIndex >= BonList.Count)
                {
                    ClearDisplay("Kein Artikel markiert");
                    Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", strPluText, DisplayR, "", "");
                    return false;
                }

                int nPos = SelIndex;

                Bon oSelectedPlu = BonList[SelIndex];
                // Rows flagged PL_NURSCHL take no side dishes.
                if (oSelectedPlu.PL_NURSCHL)
                {
                    ClearDisplay("nicht möglich");
                    Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", strPluText, DisplayR, "", "");
                    return false;
                }
                // From the selection, the walk goes back over side dish rows to the article they
                // belong to, stopping at an article, at a subtotal or at the first row. With
                // [Schnitzel, Pommes, Salat] and Salat selected, it lands on Schnitzel.
                while (nPos > 0 && (oSelectedPlu.ZeileArt != Bon.Zeile.ZwSumme && !oSelectedPlu.TPLU_RC))
                {
                    nPos--;
                    oSelectedPlu = BonList[nPos];
                }

                // Stopping on a subtotal or on a plain row refuses the entry, so a side dish
                // cannot be attached across a subtotal.
                if (!oSelectedPlu.TPLU_RC && !oSelectedPlu.TBEI_RC)
                {
                    ClearDisplay("Kein Artikel markiert");
                    Globals.AktivLog.Write(logPlatz, VK, meth, msg, BedNum, bereich.Name, strAnzeige, "", strPluText, DisplayR, "", "");
                    return false;
                }

                if (Stk == 0)
                {
                    Stk = 1;
                }
                StammBeilage Artikelx = (StammBeilage)Artikel;
                strPluText = Artikelx.Display;
                // This is the same two-pass free-text dialog as for articles; an empty answer
                // keeps the side dish's name.
                if (Globals.IsPlus() && Artikelx.PL_FREITEXT && dlgArt!= DialogArt.Nummer && dlgArt != DialogArt.BelegNr)
                {
                    strTemp = "";
                    if (dlgArt == DialogArt.FreiText)
                    {
                        dlgArt = DialogArt.none;
                        if (this.DlgResult != DialogResult.OK)
                        {
                            ClearDisplay("");
                            // Abbruch
                            return false;
                        }
                        if (strDlgResult.Length > 0)
                        {
                            strPluText = strDlgResult;
                            Globals.AktivLog.Write(logPlatz, VK, meth, msg, this.BedNum, bereich.Name, strAnzeige, "", "Freitext Result: \"Text\"", this.DisplayR, "", "");
                        }
                    }
                    else
                    {
                        this.dlgArt = DialogArt.FreiText;
                        this.strDlgResult = strPluText;
                        Globals.AktivLog.Write(logPlatz, VK, meth, msg, this.BedNum, bereich.Name, strAnzeige, "", "Freitext über Dialog anfordern", this.DisplayR, "", "");
                        return false;
                    }
                }

                // A side dish row has price 0 and normal VAT and takes its house, tap, department
                // and print flags from the parent article. A '?' in the text becomes a space.
                BonPeinzel = new Bon(nPluNum, Stk, false, 0, MwstTyp.Normal, strPluText.Replace('?', ' '));
                BonPeinzel.TRAIN_RC = bTraining;
                BonPeinzel.TBEI_RC = true;
                BonPeinzel.THAUS_RC = oSelectedPlu.THAUS_RC;
                BonPeinzel.bereich.Copy(bereich);
                BonPeinzel.Bediener = BedNum;
                BonPeinzel.BedienerBon = this.BedNum;
                BonPeinzel.TSCHANK = oSelectedPlu.TSCHANK;
                BonPeinzel.Sparte = oSelectedPlu.Sparte;
                BonPeinzel.PL_DRUCK_FL = oSelectedPlu.PL_DRUCK_FL;
                // PL_NICHT_AUFRECHNUNG keeps the parent's PL_BON off the side dish.
                if (!Artikelx.PL_NICHT_AUFRECHNUNG)
                {
                    BonPeinzel.PL_BON = oSelectedPlu.PL_BON;
                }
                BonPeinzel.PL_EINZELN = Artikelx.PL_EINZELN;

                ListAdd(BonPeinzel, SelIndex, true);
                // The parent article row is marked PL_EINZELN once it has a side dish.
                if (oSelectedPlu.TPLU_RC)
                {
                    oSelectedPlu.PL_EINZELN = true;
                }
                if (!bIsMobile)
                {
                    DisplayExt?.Add(BonPeinzel.strStk + " * " + BonPeinzel.Display);
                }
                Globals.AktivLog.Write(logPlatz, VK, meth, "ListBoxAdd", BedNum, bereich.Name, String.Format("BEI: {0}", BonPeinzel.Plu), BonPeinzel.strStk, strPluText, DisplayR, BonPeinzel.Display, "");
            }
            if (nType == ArtikelArt.SPARTE)
            {
                StammSparte Artikelx = (StammSparte)Artikel;

                // A department books the typed amount. SP_BETRAG_NEG turns it into a deduction,
                // and a zero quantity books 1.
                if (Artikelx.SP_BETRAG_NEG)
                {
                    nVkPreis = 0 - nVkPreis;
                }
                BonPeinzel = new Bon(nPluNum, Stk == 0 ? 1 : Stk, false, (int)nVkPreis, Artikelx.mwstTyp, Artikelx.Display);
                BonPeinzel.PL_NETTO = Artikelx.SP_NETTO;
                if (Artikelx.SP_BARTYP == StammSparte.BarTyp.GUTSCHEIN)
                    BonPeinzel.ZeileArt = Bon.Zeile.Gutschein;
                if (Artikelx.SP_BARTYP == StammSparte.BarTyp.KASSA)
                    BonPeinzel.ZeileArt = Bon.Zeile.Kassa;

                BonPeinzel.TSPA_RC = true;
                BonPeinzel.TSPAR_RC = true;
                BonPeinzel.TRAIN_RC = this.bTraining;
                BonPeinzel.THAUS_RC = bediener?.KB_HAUS ?? false;
                BonPeinzel.PL_EINZELN = true;
                // Sparte is stored zero-based, matching the lookup with nPluNum - 1.
                BonPeinzel.Sparte = nPluNum - 1;
                BonPeinzel.bereich.Copy(bereich);
                BonPeinzel.Bediener = BedNum;
                BonPeinzel.BedienerBon = this.BedNum;
                BonPeinzel.MWST = Artikelx.nMWST;
                BonPeinzel.PL_BON = Artikelx.SP_BON;
                BonPeinzel.PL_DRUCK_FL = Artikelx.SP_DRUCK_FL;
                Globals.AktivLog.Write(logPlatz, VK, meth, "ListBoxAdd", BedNum.ToString(), bereich.Name, string.Format("SPA:{0}", BonPeinzel.Plu), BonPeinzel.strStk, strPluText, DisplayR, BonPeinzel.Display, BonPeinzel.strBetrag(Globals.StammDaten.sysNetto));
                ListAdd(BonPeinzel, SelIndex, true);
            }

            // Only the paths that added a row reach this point; both displays and the totals are
            // refreshed.
            ClearDisplay("");
            SetPreisebene(bediener, true);
            DisplaySumme(true);
            DisplaySummeExt(null);
            return true;
        }
        //----------------------------------------------------------------------
        public Boolean Taste_ZwSumme()
        {
            // Inserts a subtotal row at the selected row. It needs an existing sale: a valid list
            // that is not a receipt list, with at least one row and a valid selection.
            const String meth = "Taste_ZwSumme";
            if (bSplit)
            {
                ClearDisplay("Splitmode beenden");
                Globals.AktivLog.Write(logPlatz, VK, meth, logTaste, BedNum, bereich.Name, null, "", "", DisplayR, "", "");
                return false;
            }
            StammTaste key = getStammTaste();
            if (key == null)
            {
                if (DisplayR != strKeineBerechtigung)
                {
                    ClearDisplay("Ungültige Taste");
                }
                Globals.AktivLog.Write(logPlatz, VK, meth, logTaste + " == null", BedNum, bereich.Name, null, "", "", DisplayR, "", "");
                return false;
            }

            Globals.AktivLog.Write(logPlatz, VK, meth, String.Format("{0} Value: {1}", logTaste, key.Value), BedNum, bereich.Name, "", logDisp, DisplayR, "", "", "");

            // Without an operator the key is refused only when an operator is mandatory. The area
            // check here tests nNum == 0 instead of IsEmpty.
            StammBediener bediener = TestBediener(BedNum, ref DisplayR);
            if (StammBediener.IsNullOrEmpty(bediener))
            {
                if (Globals.StammDaten.KellPflicht)
                {
                    ClearDisplay("Bediener?");
                    return false;
                }
            }
            else if (bediener.KB_TIZW && this.bereich.nNum == 0)
            {
                ClearDisplay("Bereich Wahl?");
                Globals.AktivLog.Write(logPlatz, VK, meth, "Kein Bereich aber Bereichzwang", BedNum, "", null, "", "", "", "", "");
                return false;
            }

            // A stale list or a receipt list is refused here, not discarded as in Taste_Artikel.
            if (!bIsListeValid || bIsBelegListe)
            {
                ClearDisplay("Keine Positionen");
                Globals.AktivLog.Write(logPlatz, VK, meth, logTaste, BedNum, "", null, "", "", DisplayR, "", "");
                return false;
            }
            this.ClearDisplay("");
            DisplayExtClear();

            // Typed digits are dropped, because the subtotal uses none.
            bZiffMode = false;
            if (BonList.Count == 0)
            {
                ClearDisplay("Keine Positionen");
                Globals.AktivLog.Write(logPlatz, VK, meth, logTaste, BedNum , "", null, "", "", DisplayR, "", "");
                return false;
            }

            if (SelIndex < 0 || SelIndex >= BonList.Count)
            {
                ClearDisplay("Kein Artikel markiert");
                Globals.AktivLog.Write(logPlatz, VK, meth,  logTaste, BedNum, "", null, "", "", DisplayR, "", "");
                return false;
            }

            Bon oSelectedPlu = BonList[SelIndex]; // als Vorlage
            // Voucher rows and cash rows cannot carry a subtotal.
            if (oSelectedPlu.ZeileArt == Bon.Zeile.Gutschein || oSelectedPlu.ZeileArt == Bon.Zeile.Kassa)
            {
                ClearDisplay("Nicht erlaubt");
                Globals.AktivLog.Write(logPlatz, VK, meth, logTaste, BedNum, "", null, "", "", DisplayR, "", "");
                return false;
            }
            Boolean ok;
            // The row text comes from the key's configured text. The print flags are copied from
            // the selected row, so the subtotal is printed along with it.
            var bonPos = new Bon(Bon.BonArt.Bar, Bon.Zeile.ZwSumme, Globals.StammDaten.Taste_Text(key, false, out ok), 0);
            bonPos.TRAIN_RC = bTraining;
            bonPos.bereich.Copy(bereich);
            bonPos.Bediener = BedNum;
            bonPos.BedienerBon = this.BedNum;
            bonPos.PL_BON = oSelectedPlu.PL_BON;
            bonPos.PL_DRUCK_FL = oSelectedPlu.PL_DRUCK_FL;
            bonPos.PL_EINZELN = true;
            ListAdd(bonPos, this.SelIndex, true);
            if (!bIsMobile)
            {
                DisplayExt?.Add(bonPos.strStk + " * " + bonPos.Display);
            }
            // DisplaySumme returns the running total, which is also shown on the external display.
            long nSumme = DisplaySumme(true);
            DisplaySummeExt(helper.Ziff2Komm(nSumme, ','));
            return true;
        }
    }
}
