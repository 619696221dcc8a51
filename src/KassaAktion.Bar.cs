/*
 * Handles the payment keys of the register: cash, storno, ECR return, house and enter, plus calls
 * made without a key. It checks the key, the operator and the payment type, and can read a typed
 * amount or voucher data from the display. It then does one of three things: shows a list for
 * selection, starts a dialog step, or books the current bill. A dialog step sets dlgArt and
 * returns false, and a later call that finds dlgArt at that value and reads DlgResult and
 * strDlgResult carries on. Booking builds ListBeleg from BonList, stores it through
 * Globals.BonDaten.AddListe, prints it and removes the area's open positions. All steps share the
 * KassaAktion fields BonList, bereich, DisplayR, bZiffMode, bIsListeValid and bIsBelegListe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Kassa
{
    /// <summary>
    /// Ausführung Bediener-, Bon- und Bereichstastenfunktionen der Kassa..
    /// </summary>
    partial class KassaAktion
    {
        #region Funktionen Ausführen Tasten

        /// <summary>
        /// Ausführen Funktionen der Bar/Numerischen- und Bereichtasten
        /// </summary>
        /// <param name="bFromTaste">
        /// Taste in numTAB ist true, sonst false.
        /// </param>
        public bool Taste_Bar(bool bFromTaste = true)
        {
            // Passed to ShowListen when a list has to be shown. It stays true for calls without a
            // key and is otherwise taken from the key's BEREICH_LISTE.
            bool
                bBereichListe   = true;

            // strTaste begins as the plain key label and is extended with mode, payment type name
            // and value once the key record is found, so every later log line carries them.
            string
                strFunktion     = $"Taste_Bar(,bTaste:{bFromTaste})",
                strTaste        = logTaste;

            int
                nMode           = 0; // = 0 ist BAR sonst eine Zahlart Nummer

            // Stays null when the method is not called from a key, so the key-based checks below
            // are skipped.
            StammTaste
                stammTaste = null;

            if (bFromTaste)
            {
                stammTaste = getStammTaste();
                var strZahlArt = "";

                // Only these three keys take a payment type from the key's Mode. Every other key
                // leaves nMode at 0, the cash type.
                if (KeyID == KEY.ID.BAR || KeyID == KEY.ID.STORNO || KeyID == KEY.ID.ECR_RETURN)
                {
                    nMode       = stammTaste != null ? stammTaste.Mode    : 0;
                    // When no payment type exists for the mode, the log label falls back to the
                    // number, e.g. Mode 7 gives "ZahlArt 7".
                    strZahlArt  = Globals.StammDaten.getStammZahlArt(nMode)?.Display ?? $"ZahlArt {nMode}";


                    // A cash key with mode 0 and one of these Values acts as a fixed-amount key,
                    // but only while no digits are being entered.
                    if (KeyID == KEY.ID.BAR && nMode == 0 && !bZiffMode && stammTaste != null)
                    {
                        // Value + 1 goes into the display and digit mode is switched on, so the
                        // amount block below parses it like a typed amount. For example, Value 49
                        // puts "50" in the display.
                        if (stammTaste.Value == 4 || stammTaste.Value == 9 || stammTaste.Value == 19 || stammTaste.Value == 49 || stammTaste.Value == 99 || stammTaste.Value == 199)
                        {
                            bZiffMode      = true;
                            DisplayR       = (stammTaste.Value + 1).ToString();
                        }
                    }
                }

                // The HAUS key's Mode is kept as a price level. Later it is used as nPreisEbene -
                // 1 when above 0, so Mode 0 leaves prices as they are and Mode 1 selects level 0.
                if (KeyID == KEY.ID.HAUS)
                {
                    nPreisEbene = stammTaste != null ? stammTaste.Mode : 0;
                }

                // A key without a master record is logged and refused. strZahlArt is only filled
                // for BAR, STORNO and ECR_RETURN keys.
                if (stammTaste == null)
                {
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, $"{logTaste}" + "  = null Mode: " + strZahlArt, BedNum, bereich.Name, null, "", logDisp, "", "", "");
                    return false;
                }
                
                strTaste       = $"{logTaste} Mode: {stammTaste.Mode} - {strZahlArt} Value: {stammTaste.Value}";
                bBereichListe  = stammTaste.BEREICH_LISTE;

                // Operator 0 skips the permission check. For others, the operator record is looked
                // up at index BedNum - 1.
                if (KeyID == KEY.ID.STORNO && BedNum > 0)
                {
                    // A missing record gives null, and null ?? true refuses the storno. A record
                    // with KB_STOR true gives !true = false and allows it.
                    if (!Globals.StammDaten.getStammKellner(BedNum-1)?.KB_STOR ?? true)
                    {
                        Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, "Storno nicht erlaubt");
                        DisplayR = "Nicht erlaubt";
                        return false;
                    }
                }
            }


            // Resolves the payment type for the mode. Calls without a key always resolve mode 0.
            var za = Globals.StammDaten.getStammZahlArt(nMode);

            if (za == null)
            {
                Globals.KassaLog.Error($"{strFunktion}\nZahlart:{nMode} nicht gefunden");
                Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, $"Zahlart:{nMode} nicht gefunden");
                DisplayR = "Zahlart Fehler";
                return false;
            }

            // A storno is never allowed on a payment type that goes through the card terminal.
            if (KeyID == KEY.ID.STORNO && za.ECR_TERMINAL)
            {
                Globals.KassaLog.Error($"{strFunktion}\nECR - STORNO:{nMode} nicht erlaubt");
                Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, $"ECR - STORNO:{nMode} nicht erlaubt");
                DisplayR = "nicht erlaubt";
                return false;
            }

            // Tendered amount as parsed by tryZiff2Komm with two decimals. A value of 0 means no
            // amount was entered, which later selects the plain total display instead of change.
            long   nBarUmsatze = 0;
            // Document number, filled from voucher data or from the number dialog. A value of 0
            // means none is known yet.
            long   nBelegNummer = 0;
            var    strZahlArtDisplay = za.Display;

            // In digit mode the display holds either voucher data inside angle brackets or a plain
            // amount.
            if (bZiffMode && DisplayR.Length > 0)
            {
                var get = helper.strBetween(DisplayR, "<>", helper.BETWEEN.Inner);
                
                if (!string.IsNullOrEmpty(get))
                {
                    // Gutschein Daten z.B. 1234567/12,34
                    var s = helper.strBetween(get, "/", helper.BETWEEN.Left);
                    // The part left of the "/" is the document number. A failed parse leaves it at
                    // 0.
                    Int64.TryParse(s, out nBelegNummer);
                    s = helper.strBetween(get, "/", helper.BETWEEN.Right);
                    // The part right of the "/" is read as the amount, with two decimals.
                    helper.tryZiff2Komm(s, out nBarUmsatze, 2);
                    
                    // The text outside the brackets names the payment type. An unknown name falls
                    // back to the voucher type, and when that is missing too the payment is
                    // refused.
                    var g = helper.strBetween(DisplayR, "<>", helper.BETWEEN.Outside).Trim();
                    var zz = Globals.StammDaten.getStammZahlArt(g);
                    
                    if (zz == null)
                        zz = Globals.StammDaten.getStammZahlArt(ZahlArt.GUTSCHEIN);
                    
                    if (zz == null)
                    {
                        DisplayR = "Kein Gutschein";
                        return false;
                    }
                    
                    // The flag goes on a copy of the payment type; later payments of the type keep
                    // the setting of the master data.
                    za                  = new StammZahlArt();
                    za.Copy(zz);
                    za.GUTSCHEIN_CSV    = true;
                    // From here on the mode is the voucher type's index. The whole display text
                    // becomes the payment label, so the voucher data appears on the bill line.
                    nMode               = za.Index;
                    strZahlArtDisplay   = DisplayR;
                }
                else
                {
                    // No brackets in the display means the display holds a plain typed amount.
                    helper.tryZiff2Komm(DisplayR, out nBarUmsatze, 2);
                }
            }

            // Payment types with BETRAG_PFLICHT need a typed amount, but this is only checked for
            // the cash key.
            if(nBarUmsatze == 0 && KeyID == KEY.ID.BAR && za.BETRAG_PFLICHT)
            {
                DisplayR = "Kein Betrag";
                Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR + " - Betrag Pflicht");
                return false;
            }

            // Terminal payment types cannot be booked on house.
            if (za.ECR_TERMINAL && KeyID == KEY.ID.HAUS)
            {
                DisplayR = "Haus nicht erlaubt";
                Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                return false;
            }

            ClearDisplay();
            DisplayExtClear();

            // TestBediener can write a message into DisplayR through the ref parameter. DisplayR
            // has just been cleared, so only its message shows.
            var stammBediener = TestBediener(BedNum, ref DisplayR);

            // KellPflicht in the master data makes an operator mandatory for every payment.
            if (StammBediener.IsNullOrEmpty(stammBediener) && Globals.StammDaten.KellPflicht)
            {
                DisplayR = "Kein Bediener";
                Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                return false;
            }

            // A storno needs either a shown document list, which allows a storno of a stored
            // receipt, or a valid open bill, whose lines are then marked as storno further down.
            if (!bIsBelegListe && !bIsListeValid && KeyID == KEY.ID.STORNO)
            {
                DisplayR = "kein Storno möglich";
                Globals.AktivLog.Write(logPlatz, VK, strFunktion, $"{strTaste} bIsBelegListe:{bIsBelegListe}, bIsListeValid:{bIsListeValid}", BedNum, bereich.Name, null, "", logDisp, DisplayR);
                return false;
            }

            // With no bill and no positions, a terminal type that allows overpayment is treated as
            // a valid bill, so the terminal payment can go ahead without items.
            if (!bIsListeValid && BonList.Count == 0 && za.UEBERZAHLUNG && za.ECR_TERMINAL)
            {
                bIsListeValid  = true;
                bIsBelegListe  = false;
            }
            
            // In list mode with nothing selected, the list is shown again filtered by the payment
            // type, and true is returned without booking anything.
            if (bIsBelegListe || !bIsListeValid)
            {
                if (BonList.Count == 0 || SelIndex < 0 || SelIndex >= BonList.Count)
                {
                    ShowListen(BedNum, bereich.art, true, bBereichListe, nMode == 0 ? ZahlArt.none : (ZahlArt)nMode);
                    return true;
                }
            }

            // In the document list, the selected stored receipt is loaded into StoList. The storno
            // dialog is only flagged when that receipt has lines, and false is returned in both
            // cases.
            if (bIsBelegListe)
            {
                if (SelIndex < 0 || SelIndex >= BonList.Count)
                {
                    DisplayR = "Kein Eintrag Markiert";
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                    return false;
                }

                var bRef = BonList[SelIndex];

                StoList = new BonListe(Globals.BonDaten.getEinzelnenBon(bRef), true, true);
                dlgArt = StoList.Count > 0 ? DialogArt.StornoBeleg : DialogArt.none;

                return false;
            }

            // In the list of open areas, the selected row's area is opened and becomes the bill
            // being paid.
            if (!bIsListeValid)
            {
                if (!darfBediener(stammBediener))
                {
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                    return false;
                }

                if (SelIndex < 0 || SelIndex >= BonList.Count) 
                {
                    DisplayR = "Kein Eintrag Markiert";
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                    return false;
                }

                var bRef = BonList[SelIndex];
                // Loads the positions stored for the selected row's area.
                var bl = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bRef.bereich), false, true);

                bIsBelegListe = false;

                // For table areas with a table number, FileSchank.TischLoeschenAnlegen is called
                // with List status before the bill is taken over.
                if (bereich.art == BereichArt.Tisch)
                {
                    var tischnr = bl.TischNummer;

                    if (tischnr > 0)
                    {
                        FileSchank.TischLoeschenAnlegen(tischnr, 0, FileBon.BereichStatus.List);
                    }
                }

                // An area without stored positions returns true. bIsBelegListe is already cleared,
                // but the current bill stays unchanged.
                if (bl.Count == 0)
                    return true;

                // The selected area becomes current: its positions replace BonList, its data is
                // copied into bereich, and the bill is marked valid.
                BonList = bl;
                bereich.Copy(bRef.bereich);
                bIsListeValid = true;
            }

            // The operator permission is checked on every path that reaches booking, including the
            // area just opened above.
            if (!darfBediener(stammBediener))
            {
                Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                return false;
            }

            bool
                sComp = false;

            // Split mode pays only part of the area's positions, which is why only the cash and
            // house keys may finish it.
            if (bSplit)
            {
                if (KeyID != KEY.ID.BAR && KeyID != KEY.ID.HAUS)
                {
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp + " bSplit", DisplayR, "", "");
                    SplitCancel(true);
                    DisplayR = "keine BAR Taste";
                    return false;
                }

                int
                    cntBereich = 0,
                    cntListe = 0;

                // Before the split is finished, the stored positions of the area are compared with
                // BonList by counting their non-head lines.
                BonListe splitListe = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereich, BonList.Bons), false, true);

                splitListe.ForEach(_ =>
                    {
                        Bon nr;

                        if (_.ZeileArt != Bon.Zeile.Head)
                            ++cntListe;

                        // A stored line counts as present only when BonList has a line that
                        // compares equal and has the same quantity.
                        nr = BonList.Find(bb =>
                        {
                            return bb.CompareTo(_) == 0 && (bb.Stk == _.Stk); ;
                        }
                        );

                        if(nr != null && (nr.ZeileArt != Bon.Zeile.Head))
                            ++cntBereich;
                    }
                );

                int
                    cntVorh = 0;

                BonList.ForEach(_ =>
                {
                    if(_.ZeileArt != Bon.Zeile.Head)
                        ++cntVorh;
                } );

                // All three counts must agree. For example, 3 stored lines and 3 bill lines where
                // one quantity differs give cntBereich 2, so the split is cancelled with "Bereich
                // geändert".
                if (cntListe != cntVorh || cntListe != cntBereich || cntVorh != cntBereich)
                {
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp + " bSplit", DisplayR, "", "");
                    SplitCancel(true);
                    DisplayR = "Bereich geändert";
                    return false;
                }

                var bOld = new Bereich(bereich);
                
                // SplitFertig returning false means no positions were selected for the paid part.
                if (!SplitFertig(bereich, new Bereich(), false))
                {
                    DisplayR = "keine Positionen";
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    return false;
                }

                // SplitFertig may change bereich, so the saved copy is restored and marked with an
                // "s" suffix so the paid part is stored under its own area (number and name) and the
                // rest stays on the area.
                bereich = bOld;
                bereich.nam = bereich.nam + "s";
                bereich.num = bereich.num + "s";
                
                // The paid part is renumbered to the suffixed area and stored under it with
                // Replace status.
                BonList.setNummer(bereich, true);

                Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, bereich, BonList.Bons);

            }
            else if (bIsListeValid)
            {
                // Without an operator the area's operator is set to 0. A cash area gets the
                // current operator's number, and other areas keep the operator they had.
                if(stammBediener == null)
                    bereich.Kel = 0;
                else if(bereich.IsBar)
                    bereich.Kel = stammBediener.Value;

                // Only stored lines flagged PL_NURSCHL are merged into a copy of the current bill,
                // and the merged copy becomes BonList.
                var bl = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereich, BonList.Bons), false, true);
                var bneu = new BonListe(BonList, true, false);

                bl.Bons.RemoveAll(b => !b.PL_NURSCHL);

                bl.MergeInto(ref bneu, bereich, false, true);
                BonList = new BonListe(bneu, true, false);

            }

            if (!bIsListeValid)
            {
                Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, "Keine gültigen Positionen");
                BonList.Items.Clear();
            }

            // bHAUS starts from the key but can be forced on by the operator's permissions below.
            var bHAUS = KeyID == KEY.ID.HAUS;

            if (!StammBediener.IsNullOrEmpty(stammBediener))
            {
                // Operators with KB_HAUS book every bill on house, using their own price level,
                // whatever key was pressed.
                if (stammBediener.KB_HAUS)
                {
                    BonList.setPreisEbene(stammBediener.PreisEbene);
                    BonList.HAUS = true;
                    bHAUS = true;
                }
                else if (KeyID == KEY.ID.HAUS)
                {
                    // With KB_HAUSENA the operator may use the HAUS key, and the price level comes
                    // from the key's Mode minus one.
                    if (stammBediener.KB_HAUSENA)
                    {
                        Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, "Beleg auf Haus");

                        if (nPreisEbene > 0)
                            BonList.setPreisEbene(nPreisEbene - 1);

                        BonList.HAUS = true;
                        bHAUS = true;
                    }
                    else
                    {
                        DisplayR = "Haus nicht erlaubt";
                        Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                        return false;
                    }
                }
            }
            else if (KeyID == KEY.ID.HAUS)
            {
                if (nPreisEbene > 0)
                    BonList.setPreisEbene(nPreisEbene - 1);

                BonList.HAUS    = true;
                bHAUS           = true;
            }

            // A bill holding a Kassa line can neither go on house nor be paid with a non-cash
            // type. With cash, the typed amount is set to 0, so no partial payment or change is
            // computed.
            if (BonList.Find(_ => _.ZeileArt == Bon.Zeile.Kassa) != null)
            {
                if (bHAUS)
                {
                    DisplayR = "Kassa: Haus";
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                    return false;
                }
                else if (nMode != 0)
                {
                    DisplayR = "Kassa: BAR";
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                    return false;
                }
                else
                {
                    nBarUmsatze = 0;
                }
            }

            // A payment type can mark the bill as house by itself through its HAUS flag.
            if (!bHAUS)
                bHAUS = za.HAUS;

            if (String.IsNullOrEmpty(strZahlArtDisplay))
            {
                strZahlArtDisplay = za.Display;
            }

            // RKSV prüfen
            bool bCmpRKSV = za.KEINE_RKSV;
            // bCmpRKSV takes the flag of any payment type already on the bill that differs from
            // za. For example, za without KEINE_RKSV and a bill holding a type with KEINE_RKSV
            // gives a conflict, so payment types with and without it are never mixed.
            zahlArtFromList(BonList).ForEach(z =>
            {
                if (z.KEINE_RKSV != za.KEINE_RKSV)
                    bCmpRKSV = z.KEINE_RKSV;
            });

            if (za.KEINE_RKSV != bCmpRKSV)
            {
                DisplayR = "Nicht möglich - RKSV Konflikt";
                Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                return false;
            }

            // vorhandene Zahlarten prüfen
            if (bHAUS)
            {
                // House bills refuse terminal, card, delivery note and invoice payment types.
                if (za.ECR_TERMINAL || za.zahlArt == ZahlArt.BANKCARD || za.zahlArt == ZahlArt.CREDITCARD || za.zahlArt == ZahlArt.KARTE
                    || za.zahlArt == ZahlArt.LIEFERSCHEIN || za.zahlArt == ZahlArt.RECHNUNG)
                {
                    DisplayR = "Haus - Nicht erlaubt";
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                    return false;
                }
            }

            // Payment types with NUMMER_PFLICHT need a document number and get it in two calls.
            // The first call opens the number dialog, and the second reads its result.
            if (!za.ECR_TERMINAL && za.NUMMER_PFLICHT)
            {
                if (nBelegNummer == 0 && dlgArt == DialogArt.none)
                {
                    strDlgResult = "";
                    strECR_TxId = "";
                    dlgArt = DialogArt.Nummer;

                    // The typed amount is put back into the display in digit mode, so the next
                    // call parses it again.
                    if (nBarUmsatze != 0)
                    {
                        bZiffMode = true;
                        DisplayR = helper.Ziff2Komm(nBarUmsatze);
                    }

                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste + " - " + za.Display + " Nummer über Dialog anfordern", BedNum, bereich.Name, null, "", logDisp, "");
                    return false;

                }
                else if (dlgArt == DialogArt.Nummer)
                {
                    // The dialog step is reset first, so a refusal below does not leave the method
                    // waiting for the dialog.
                    dlgArt = DialogArt.none;

                    if (DlgResult != DialogResult.OK)
                    {
                        ClearDisplay();
                        return false;
                    }

                    // A non-numeric entry leaves the number at 0, which is then refused with
                    // "Beleg Nummer?".
                    if (strDlgResult.Length > 0 && !Int64.TryParse(strDlgResult, out nBelegNummer))
                    {
                        nBelegNummer = 0;
                    }
                }

                if (nBelegNummer == 0)
                {
                    ClearDisplay("Beleg Nummer?");
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                    return false;
                }
            }

            // Total of the current bill. For a typed amount it is recomputed below including the
            // area's stored positions.
            long nSumme = BonList.CalcSumme(false, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);

            if (KeyID == KEY.ID.BAR || KeyID == KEY.ID.ENTER)
            {
                if (nBarUmsatze > 0)
                {
                    // Works on a copy, so merging the stored positions in only affects the total
                    // and not BonList.
                    var cList = new BonListe(BonList, true, false);

                    if (!bereich.IsEmpty && !sComp)
                    {
                        var lo = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereich), false, true);

                        lo.Bons.RemoveAll(b => !b.PL_NURSCHL);

                        if (lo.Count > 0)
                        {
                            lo.setNummer(bereich, true);
                            lo.MergeInto(ref cList, bereich, true, true); // nicht den Status für den Bereich ändern, auch die Liste nicht ändern
                        }

                        cList.setNummer(bereich, true);
                    }

                    nSumme = cList.CalcSumme(false, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);

                    // Terminal types without overpayment cannot take less than the total.
                    if (nBarUmsatze < nSumme && za.ECR_TERMINAL && !za.UEBERZAHLUNG)
                    {
                        ClearDisplay("Teilbetrag nicht möglich");
                        Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR, "");
                        return false;
                    }

                    // A smaller cash or other non-terminal amount is booked as a payment line. The
                    // bill stays open, is stored back under its area, and true is returned.
                    if (nBarUmsatze < nSumme && !za.ECR_TERMINAL)
                    {
                        // Teilbetrag einfügen
                        Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste + " - Teilbetrag: " + helper.Ziff2Komm(nBarUmsatze) + " einfügen",
                            BedNum, bereich.Name, null, "", logDisp, "");

                        if (String.IsNullOrEmpty(strZahlArtDisplay))
                            strZahlArtDisplay = za?.Display ?? "";

                        // The document number is added in angle brackets unless the label already
                        // holds a "<", as a voucher label taken from the display does. For
                        // example, a label "Karte" with number 1234 becomes "Karte<1234>".
                        var strDisplay = nBelegNummer != 0 && strZahlArtDisplay.IndexOf('<') < 0 ? $"{strZahlArtDisplay}<{nBelegNummer}>" : strZahlArtDisplay;
                        var bTeil = new Bon(Bon.BonArt.Bar, Bon.Zeile.ZahlArt, strDisplay)
                        {
                          zahlArt   = za.zahlArt,
                          PL_BON    = true,
                          Umsatz    = nBarUmsatze,
                          BedienerBon = BedNum,
                          Bediener  = BonList.Count > 0 ? BonList.Bediener : BedNum
                        };

                        bTeil.bereich.Set(bereich, true);

                        BonList.Add(bTeil);

                        var nS = BonList.CalcSumme(false, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);

                        DisplayR = "Summe:\t" + helper.Ziff2Komm(nS);
                        DisplayExt = new List<string> { DisplayR };

                        // An empty area has nowhere to store the bill, so the partial payment is
                        // kept only in BonList.
                        if (!bereich.IsEmpty)
                        {
                            BonList.setNummer(bereich, true);
                            Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, bereich, BonList.Bons);
                        }
                        Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                        return true;
                    }
                }
            }

            // Terminal payments also take two calls. The first checks the amount and the terminal
            // and requests the terminal dialog, and the second, with dlgArt ECR, books its result.
            if (za.ECR_TERMINAL && KeyID == KEY.ID.BAR)
            {
                
                // The terminal is charged the typed amount if one was given, otherwise the full
                // total. For example, a total of 45,00 with 20,00 typed charges 20,00.
                long nBetrag = nBarUmsatze > 0 ? nBarUmsatze : nSumme;

                if (dlgArt != DialogArt.ECR)
                {
                    if (nBetrag == 0)
                    {
                        DisplayR = "Kein Betrag";
                        return false;
                    }

                    var strMsg = "";

                    if (!StammECR.Test(stammTaste.Value, out strMsg))
                    {
                        ClearDisplay(strMsg);
                        return false;
                    }

                    dlgArt          = DialogArt.ECR;

                    // strDlgResult muss "" sein für dlgPOSSelect Abbruch
                    strDlgResult    = "";
                    strECR_TxId     = "";
                    nECR_Tip        = 0;
                    // nDlgParam hands the amount to the terminal dialog.
                    nDlgParam       = nBetrag;

                    // The typed amount goes back into the display, so the second call reads the
                    // same amount again.
                    if (nBarUmsatze > 0)
                    {
                        DisplayR    = helper.Ziff2Komm(nBarUmsatze);
                        bZiffMode   = true;
                    }

                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste + " - " + strZahlArtDisplay + " ECR-Terminal anfordern", BedNum, bereich.Name, null, "", logDisp, "");
                    return false;
                }

                // The terminal record is read from the key's value and used for the tip PLU.
                var st = Globals.StammDaten.getStammECR(stammTaste?.Value ?? 0);

                dlgArt = DialogArt.none;

                // A cancelled or failed terminal dialog leaves the bill unchanged and shows its
                // open total again.
                if (DlgResult != DialogResult.OK)
                {
                    long nSu = BonList.CalcSumme(false, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);
                    DisplayR = "Summe:\t" + helper.Ziff2Komm(nSu);
                    return false;
                }

                // Terminal lines get a block number one above the highest one on the bill, so they
                // form their own group. An empty bill uses block 1.
                int nBlock = 1;
                if (BonList.Bons.Count > 0)
                    nBlock = BonList.Bons.Max(b => b.Block) + 1;

                if (nECR_Tip != 0)
                {
                    AddTip(st.TIP_Plu, (int)nECR_Tip, "ECR-Zahlung", ref BonList);
                }

                if (!string.IsNullOrEmpty(strDlgResult))
                {
                    // The terminal response is split on real newlines and on the literal text
                    // "\n", and carriage returns are removed. Empty lines become a single space so
                    // they are kept as lines.
                    foreach (var fstr in strDlgResult.Split(new string[] { "\n", "\\n" }, StringSplitOptions.None))
                    {
                        var _ = fstr.Replace("\r", String.Empty);

                        BonList.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.TextMono, string.IsNullOrEmpty(_) ? " " : _)
                        {
                            PL_BON = true,
                            Block = nBlock
                        });
                    }
                }

                // The transaction id line carries the charged amount including the tip.
                if (!string.IsNullOrEmpty(strECR_TxId))
                    BonList.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.ECR_TxId, strECR_TxId)
                    {
                        PL_BON = true,
                        Block = nBlock,
                        Umsatz = nBarUmsatze > 0 ? nBarUmsatze + nECR_Tip : nSumme + nECR_Tip
                    });

                if (nBarUmsatze > 0)
                {
                    // A terminal payment below the total, or above it when overpayment is allowed,
                    // becomes a payment line and the bill stays open. An exact payment falls
                    // through to booking.
                    if (nBarUmsatze < nSumme || (nBarUmsatze > nSumme && za.UEBERZAHLUNG))
                    {
                        // Teilbetrag einfügen
                        Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste + " - Teilbetrag: " + helper.Ziff2Komm(nBarUmsatze) + " einfügen ECR Zahlung",
                            BedNum, bereich.Name, null, "", logDisp, "");

                        string strDisplay;

                        if (nBelegNummer != 0)
                        {
                            strDisplay = $"{strZahlArtDisplay}<{nBelegNummer}>";
                        }
                        else
                        {
                            strDisplay = strZahlArtDisplay;
                        }

                        var bTeil = new Bon(Bon.BonArt.Bar, Bon.Zeile.ZahlArt, strDisplay)
                        {
                            zahlArt = za.zahlArt,
                            PL_BON = true,
                            Block = nBlock,
                            Umsatz = nBarUmsatze,
                            BedienerBon = BedNum,
                            Bediener = BonList.Count > 0 ? BonList.Bediener : BedNum
                        };

                        bTeil.bereich.Set(bereich, true);

                        BonList.Add(bTeil);

                        long nS = BonList.CalcSumme(false, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);

                        DisplayR = "Summe:\t" + helper.Ziff2Komm(nS);
                        DisplayExt = new List<string> { DisplayR };

                        if (!bereich.IsEmpty)
                        {
                            BonList.setNummer(bereich, true);

                            Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, bereich, BonList.Bons);
                        }

                        Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                        return true;
                    }
                }
            }

            // RKSV Punkt Beträge nicht auf RKSV relevant setzen
            // PLU oder SO-Sparte prüfen
            var bListe = new List<Bon>();
            
            // PLU lines whose PLU record has PL_NichtAufRechnung are dropped. Unknown PLUs are
            // dropped too, because null ?? true is negated to false. Lines that are not PLU lines
            // are always kept.
            BonList.Bons.ForEach(b =>
            {
                if (b.TPLU_RC)
                {
                    if (!(Globals.StammDaten.getStammPLU(b.Plu)?.PL_NichtAufRechnung ?? true))
                        bListe.Add(b);
                }
                else
                {
                    bListe.Add(b);
                }
            });

            BonList = new BonListe(bListe, false, false);

            // Without overpayment, the bill must hold at least one cash or invoice/delivery line
            // of default kind, or a GutKas line, before it can be booked.
            if (!za.UEBERZAHLUNG)
            {
                var bnNetto = BonList.Find(
                    _ => (_.Bar || _.ReLs)
                    && (_.ZeileArt == default(Bon.Zeile) || _.GutKas)
                );

                if (bnNetto == null)
                {
                    var bnLeer = BonList.Find(
                    _ => (_.bonArt == Bon.BonArt.Leer)
                );

                    // A single remaining line that is not an empty line means the area holds
                    // nothing bookable, so the area's stored entry is removed.
                    if (BonList.Count == 1 && bnLeer == null)
                        Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Remove, BonList[0].bereich);

                    if (BonList.Count == 0)
                        DisplayR = "keine Bons";
                    else
                        DisplayR = "keine Artikel";

                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
                    // The bill is emptied in memory after the refusal.
                    BonList.Bons.Clear();
                    return false;
                }
            }

            if (KeyID == KEY.ID.BAR || KeyID == KEY.ID.ENTER)
            {
                if (!bHAUS)
                    bHAUS = za.HAUS;

                    // nMode becomes the actual type's index, e.g. the voucher type chosen above. A
                    // value other than 0 later selects "Restwert" instead of "Retour".
                    nMode = za.Index;

                if (String.IsNullOrEmpty(strZahlArtDisplay))
                {
                    strZahlArtDisplay = za.Display;
                }

                // Here the number is appended with a space, " <n>", unlike the partial payment
                // lines.
                if (nBelegNummer > 0 && strZahlArtDisplay.IndexOf('<') < 0)
                    strZahlArtDisplay += $" <{nBelegNummer}>";
            }
            else if (KeyID == KEY.ID.STORNO)
            {
                // A storno asks for confirmation first. StoResult is reset to Cancel on both
                // calls, so every storno asks again.
                if (StoResult != StornoResult.StoYes)
                {
                    StoResult = StornoResult.Cancel;
                    dlgArt = DialogArt.StornoYesNo;
                    return false;
                }

                StoResult = StornoResult.Cancel;
            }

            // Listen in den Kopf Bereich verschieben
            var ListBeleg = new BonListe();

            sendSchankBon();

            // Copy of the area that gets the automatic number, so bereich itself keeps its number
            // and its stored data can still be removed.
            var bO = new Bereich(bereich);
            bool bKassaNummer = false;

            // Types with AUTO_NUMMER draw a new number for a quick sale with no area, or for an
            // area owned by the current operator.
            if( za.AUTO_NUMMER)
            {
                if (bereich.IsEmpty)
                    bKassaNummer = true;
                else if (stammBediener != null && bereich.HasKel && stammBediener.Value == bereich.Kel)
                    bKassaNummer = true;
            }

            if (!sComp)
            {
                if(bKassaNummer)
                {
                    // The drawn number becomes both the area number and the name "Nr. n".
                    var nnr = FileBon.FileBelegNummer("BAR Auto");
                    bO.num = nnr.ToString();
                    bO.nam = $"Nr. {nnr}";

                    // BereichStatus bleibt Köpfe

                    BonList.setNummer(bO, true);

                }
                else
                {
                    BonList.setNummer(bereich, true);
                }

                // Printed before the stored positions are merged in, so only the current bill's
                // own lines are passed. KEIN_KUECHENBON of the payment type is handed on.
                DruckBons(BonList, za.KEIN_KUECHENBON, true);
                                
                var ls = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereich), false, true);

                Globals.AktivLog.Write(logPlatz, VK, strFunktion, $"{strTaste} - {ls.Count} Einträge - löschen" , BedNum, bereich.Name, null, "", logDisp, "");

                ls.Bons.RemoveAll(b => !b.PL_NURSCHL);


                // Stored positions are only merged for a named area without an automatic number.
                if(ls.Count > 0 && !bereich.IsEmpty && !bKassaNummer)
                {
                    ls.setNummer(bereich, true);
                    ls.MergeInto(ref BonList, bereich, true, false); // nicht den Status für den Bereich ändern, auch die Liste nicht ändern
                }
                
                if(bKassaNummer)
                {
                    BonList.setNummer(bO, true);
                }
                else
                {
                    BonList.setNummer(bereich, true);
                }

                // The area's stored positions are removed, since the bill is now being booked.
                Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Remove, bereich);
            }

            

            BonList.HAUS        = bHAUS;
            BonList.TRAINING    = bTraining;

            // For a storno every line of the bill is marked as storno.
            if (KeyID == KEY.ID.STORNO)
            {
                BonList.ForEach(b => b.setStorno(true));
            }

            Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Remove, bereich);
            BonList.PL_NURSCHL = true;

            // Both sums come from the same call, differing only in the first argument. nNetto
            // drives change and tip, and nMWSt is what the display shows.
            long nNetto     = BonList.CalcSumme(false, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);
            long nMWSt      = BonList.CalcSumme(true, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);

            long nSonstigeSumme = 0;

            // umwandeln in Gutscheine, Kasse, Sonstige
            BonList.ForEach(b =>
            {
                // PLU and product group lines whose group has a BarTyp are copied without RKSV
                // relevance and with Umsatz = BetragGesamt, negated when SP_BETRAG_NEG is set. For
                // example, a 50,00 voucher group with SP_BETRAG_NEG adds -50,00.
                if (b.TPLU_RC || b.TSPA_RC)
                {
                    var par = Globals.StammDaten.getStammSparte(b.Sparte);

                    if (par != null)
                    {
                        if(par.SP_BARTYP != 0)
                        {
                            var bp = new Bon(b);

                            bp.KEIN_RKSV_RC = true;
                            bp.Umsatz = b.BetragGesamt;

                            if (par.SP_BETRAG_NEG)
                                bp.Umsatz = 0 - bp.Umsatz;

                            if (par.SP_BARTYP == StammSparte.BarTyp.GUTSCHEIN)
                            {
                                bp.ZeileArt = Bon.Zeile.Gutschein;
                                ListBeleg.Add(bp);
                                nSonstigeSumme += bp.Umsatz;
                            }

                            if (par.SP_BARTYP == StammSparte.BarTyp.KASSA) 
                            {
                                bp.ZeileArt = Bon.Zeile.Kassa;
                                ListBeleg.Add(bp);
                                nSonstigeSumme += bp.Umsatz;
                            }
                        }
                        else
                        {
                            // Groups without a BarTyp keep their line as a plain copy.
                            ListBeleg.Add(new Bon(b));
                        }
                    }
                }
                else
                {
                    ListBeleg.Add(new Bon(b));
                }
            });

            // Only a positive total of voucher and Kassa lines gets a matching payment line of
            // type SONSTIGE.
            if (nSonstigeSumme > 0)
            {
                // Barzahler mit der Sonstigen Summe
                var bar = new Bon(Bon.BonArt.Bar, Bon.Zeile.ZahlArt, strZahlArtDisplay)
                {
                    zahlArt     = za.zahlArt,
                    barTyp      = BarTyp.SONSTIGE,
                    PL_BON      = true,
                    PL_NURSCHL  = true,
                    Umsatz      = nSonstigeSumme
                };

                bar.bereich.Copy(bereich);

                ListBeleg.Add(bar);
            }

            // Change is only computed when more was tendered than nNetto, the key is not storno,
            // and the type does not allow overpayment. For example, 20,00 given on 18,50 gives
            // "Retour: 1,50".
            if (nBarUmsatze > 0)
            {
                
                if (KeyID != KEY.ID.STORNO && nBarUmsatze > nNetto && !za.UEBERZAHLUNG)
                {
                    var str = BonList.HAUS ? "HAUS" : strZahlArtDisplay;

                    DisplayR = str + "\t" + helper.Ziff2Komm(nMWSt);
                    Display2L = "Gegeben: " + helper.Ziff2Komm(nBarUmsatze);

                    if (!bIsMobile) // nie kein Kundenanzeiger
                    {
                        // The status indicator is 0 for house bills and 2 otherwise.
                        nDispStatusIndikator = BonList.HAUS ? 0 : 2;
                        DisplayExt = new List<string> { DisplayR };
                    }

                    if (za.TipPLU != 0)
                    {
                        Display2R = "TIP: " + helper.Ziff2Komm(nBarUmsatze - nNetto);

                        if (!bIsMobile)
                            DisplayExt.Add("Gegeben: " + helper.Ziff2Komm(nBarUmsatze)
                            + "\\tTIP:\\t " + helper.Ziff2Komm(nBarUmsatze - nNetto));
                    }
                    else if (nMode == 0)
                    {
                        Display2R = "Retour: " + helper.Ziff2Komm(nBarUmsatze - nNetto);

                        if (!bIsMobile)
                            DisplayExt.Add("Gegeben: " + helper.Ziff2Komm(nBarUmsatze)
                            + "\\tRetour:\\t " + helper.Ziff2Komm(nBarUmsatze - nNetto));
                    }
                    else
                    {
                        Display2R = "Restwert: " + helper.Ziff2Komm(nBarUmsatze - nNetto);

                        if (!bIsMobile)
                            DisplayExt.Add("Gegeben: " + helper.Ziff2Komm(nBarUmsatze)
                            + "\\tRestwert:\\t " + helper.Ziff2Komm(nBarUmsatze - nNetto));
                    }

                    // b stays null in the tip case, because AddTip adds its line to ListBeleg
                    // itself.
                    Bon b = null;

                    if (za.TipPLU != 0)
                    {
                        AddTip(za.TipPLU, (int)(nBarUmsatze - nNetto), "Trinkgeld", ref ListBeleg);
                    }
                    else if(nMode == 0)
                    {
                        // For cash, the Gegeben line carries the full tendered amount. For other
                        // types, the Restwert line carries only the difference.
                        b = new Bon(Bon.BonArt.Bar, Bon.Zeile.Gegeben, "Gegeben")
                        {
                            THAUS_RC    = bHAUS,
                            PL_BON      = true,
                            PL_NURSCHL  = true,
                            Umsatz      = nBarUmsatze
                        };
                    }
                    else
                    {
                        b = new Bon(Bon.BonArt.Bar, Bon.Zeile.CashBack, "Restwert")
                        {
                            THAUS_RC    = bHAUS,
                            PL_BON      = true,
                            PL_NURSCHL  = true,
                            Umsatz      = nBarUmsatze - nNetto
                        };
                    }

                    if (b != null)
                        ListBeleg.Add(b);
                }
            }
            else
            {
                // Without a typed amount, the display shows the label, or "HAUS", with the bill
                // total.
                var str = BonList.HAUS ? "HAUS" : strZahlArtDisplay;

                DisplayR = str + "\t" + helper.Ziff2Komm(nNetto);

                if (!bIsMobile)
                {
                    nDispStatusIndikator = BonList.HAUS ? 0 : 2;
                    DisplayExt = new List<string> { DisplayR };
                }
            }

            // If the payment type, or any type already on the receipt, is marked EU, every PLU and
            // group line is moved to the zero VAT slot.
            bool bEU = za.EU;

            zahlArtFromList(ListBeleg).ForEach(z => { if (z.EU) bEU = true; });

            if(bEU)
            {
                ListBeleg.ForEach(b =>
                {
                    long nNull = 0;
                    if (b.TPLU_RC || b.TSPA_RC)
                    {
                        // Betrag(true) is kept as the zero-rate amount, the unit price is replaced
                        // by Netto of it, and all other VAT slots are set to 0.
                        nNull = b.Betrag(true);
                        b.EPreis = (int)b.Netto(b.EPreis);
                        
                        b.betragArr.Item(MwstTyp.Null, nNull);
                        b.betragArr.Item(MwstTyp.Normal, 0);
                        b.betragArr.Item(MwstTyp.Erm1, 0);
                        b.betragArr.Item(MwstTyp.Erm2, 0);
                        b.betragArr.Item(MwstTyp.Besonders, 0);

                        b.MWST          = 0;
                        b.mwstTyp       = MwstTyp.Null;
                    }
                });
            }


            string strZahlArtText = strZahlArtDisplay;

            // A label that is a known payment type name, or "BAR", prints no extra payment text,
            // unless the receipt holds a voucher line.
            if ((parseEnum.zahlArt(strZahlArtDisplay) != 0 || strZahlArtDisplay == "BAR")
                && ListBeleg.Find(_ => _.ZeileArt == Bon.Zeile.Gutschein) == null)
            {
                strZahlArtText = "";
            }
            else
            {
                // Otherwise a payment line covers whatever the existing payment lines leave open.
                // For example, a receipt sum of 40,00 with 10,00 in payment lines adds a line of
                // 30,00, and with no payment lines the whole sum.
                long sumZa = 0;
                ListBeleg.FindAll(b => b.ZeileArt == Bon.Zeile.ZahlArt)?.ForEach(b => sumZa += b.BetragGesamt);
                long sum = ListBeleg.getSumme(true).Sum;

                if (sumZa == 0 || sumZa != sum)
                {
                    var bSum = new Bon(Bon.BonArt.Bar, Bon.Zeile.ZahlArt, strZahlArtDisplay)
                    {
                        zahlArt       = za.zahlArt,
                        PL_BON      = true,
                        PL_NURSCHL  = true,
                        Umsatz      = (sum - sumZa)
                    };

                    bSum.bereich.Copy(bereich);

                    ListBeleg.Add(bSum);
                }
            }
                
            ListBeleg.AddEndbon(BedNum, -1, za.zahlArt, strZahlArtText);
            
            // For non-cash payments, the end lines carry the payment type.
            if (nMode != 0)
            {
                ListBeleg.ForEach(b =>
                {
                    if (b.ZeileArt == Bon.Zeile.BonEinzel || b.ZeileArt == Bon.Zeile.BonEnde || b.ZeileArt == Bon.Zeile.BonKurz)
                        b.zahlArt = za.zahlArt;
                });
            }

            ListBeleg.setNummer(bereich, false);
            // The line kind follows the payment type: invoice, delivery note, or normal for every
            // other type. The RKSV flag of every line follows the type as well.
            ListBeleg.ForEach(b => {
                b.bonArt = za.zahlArt == ZahlArt.RECHNUNG ? Bon.BonArt.Rechnung
                         : za.zahlArt == ZahlArt.LIEFERSCHEIN ? Bon.BonArt.Lieferschein
                         : Bon.BonArt.Normal;
                b.KEIN_RKSV_RC = za.KEINE_RKSV;
                  });


            // The house flag is read back from the receipt, after all its lines have been added.
            bHAUS = ListBeleg.HAUS;

            // House receipts and types without RKSV draw numbers from their own counters: house,
            // invoice and delivery note counters, or a counter named after the label and the
            // number circle.
            if (nBelegNummer == 0)
            {
                if (bHAUS || za.KEINE_RKSV)
                {
                    // Haus oder Gastro
                    if (bHAUS)
                    {
                        nBelegNummer = FileBon.NeueBelegNummer(BereichArt.BAR, "HausBon-0");
                    }
                    else if (za.zahlArt == ZahlArt.RECHNUNG)
                    {
                        nBelegNummer = FileBon.NeueBelegNummer(BereichArt.BAR, $"Rechnung-{za.BelegKreis}");
                    }
                    else if (za.zahlArt == ZahlArt.LIEFERSCHEIN)
                    {
                        nBelegNummer = FileBon.NeueBelegNummer(BereichArt.BAR, $"Lieferschein-{za.BelegKreis}");
                    }
                    else
                    {
                        nBelegNummer = FileBon.NeueBelegNummer(BereichArt.BAR, $"{(bHAUS ? "HausBon" : strZahlArtDisplay)}-{za.BelegKreis}");
                    }

                    ListBeleg.ForEach(b =>
                    {
                        // Every line gets the number. House lines are forced to the cash type with
                        // circle 0.
                        b.ReNummer      = (int)nBelegNummer;
                        b.BelegKreis    = bHAUS ? 0 : za.BelegKreis;
                        b.zahlArt       = bHAUS ? ZahlArt.BAR : za.zahlArt;
                        b.THAUS_RC      = bHAUS;
                    });
                }
            }

            if (bKassaNummer)
            {
                ListBeleg.setNummer(bO, true);
            }

            ListBeleg.Bediener = BedNum;

            bool
                bSignatur = false;

            int
                nBonDrucker,
                nMobileDrucker;

            // zahlArtList reports whether a signature is needed and which receipt and mobile
            // printers to use.
            ListBeleg.zahlArtList(out bSignatur, out nBonDrucker, out nMobileDrucker);

            if (bIsMobile)
            {
                // On a mobile device without a receipt printer, the mobile's own printer is used.
                // Other stations clear MobileNr.
                if (mobile != null && nBonDrucker == 0)
                    nBonDrucker = mobile.Drucker;
            }
            else
            {
                ListBeleg.MobileNr  = 0;
            }

            // House receipts and types without RKSV are stored as house documents, everything else
            // as an invoice.
            var rChk = Globals.BonDaten.AddListe(ListBeleg, ListBeleg.HAUS || za.KEINE_RKSV ? FileBon.BonArt.Haus : FileBon.BonArt.Rechnung);

            if (!rChk.success)
            {
                // If storing fails, the open bill is written back to the area so nothing is lost.
                // An empty area has nothing to restore.
                if (!bereich.IsEmpty)
                {
                    Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, bereich, BonList.Bons);
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, $"{strTaste} - {BonList.Count} Replace Fehler beim Eintragen in die tbl", BedNum, bereich.Name, null, "", logDisp, "");
                }

                // The message carries the short reason returned by the store.
                MsgBox = "Fehler beim Eintragen des Bons:\n" + rChk.ShortMessage;

                return false;
            }

            // When the receipt could be signed but was not, and outage reporting is on in the
            // master data, the outage message is shown.
            if (rChk.cansign && !rChk.signiert && Globals.StammDaten.sysAusfallMeldung)
            {
                // Ausfallmeldung
                var msg = StammSignatur.AusfallMeldung(rChk.sig, Globals.StammDaten);
                MsgBox = msg;
            }

            // The last document number is kept per machine for operator 0, otherwise per operator.
            if (rChk.bon != null && rChk.bon.BelegNummer > 0)
            {
                if (BedNum == 0)
                {
                    FileBon.SetBelegNummer(BereichArt.BAR, "LastBeleg-" + Globals.AbrMachineName, false, rChk.bon.BelegNummer);
                }
                else
                {
                    FileBon.SetBelegNummer(BereichArt.BAR, $"LastBeleg-Bed {BedNum}", false, rChk.bon.BelegNummer); ;
                }
            }

            // Without a printer from the payment types, the closing printer from the master data
            // is used.
            if (nBonDrucker == 0)
                nBonDrucker = Globals.StammDaten.SchlossDrucker;

            if (nBonDrucker != 0)
            {
                // The printer number is passed to DruckBon as a negative MobileNr.
                ListBeleg.MobileNr  = 0 - nBonDrucker;
                Globals.bonDruck.DruckBon(ListBeleg);

                // A signed receipt gets a second print with a copy header, unless a line with the
                // copy text is already on it.
                if (ListBeleg.Find(b => string.Equals(b.Text, dlgEinzelBon.strBelegKopie, StringComparison.InvariantCultureIgnoreCase)) == null
                    && bSignatur)
                {
                    // The header is a copy of the first line with all item flags cleared, turned
                    // into an info line carrying the copy text.
                    var belegkopie  = new Bon(ListBeleg[0]);

                    belegkopie.TBEI_RC  = false;
                    belegkopie.TPLU_RC  = false;
                    belegkopie.TSPA_RC  = false;
                    belegkopie.TENDER_RC= false;
                    belegkopie.ZeileArt = Bon.Zeile.Info;
                    belegkopie.Text     = dlgEinzelBon.strBelegKopie;

                    var bnl = new BonListe(ListBeleg, true, true);

                    bnl.Insert(0, belegkopie);
                    bnl.PL_NURSCHL      = true;
                    bnl.PL_BON          = true;
                    Globals.bonDruck.DruckBon(bnl);
                }
            }

            // A mobile printer gets its own print, again with its number passed as a negative
            // MobileNr.
            if(nMobileDrucker > 0)
            {
                var bnl = new BonListe(ListBeleg, true, true);

                bnl.PL_NURSCHL      = true;
                bnl.PL_BON          = true;
                bnl.MobileNr        = 0 - nMobileDrucker;
                Globals.bonDruck.DruckBon(bnl);
            }

            // Voucher data is written only for the cash and enter keys, not for storno or house.
            if (KeyID == KEY.ID.BAR || KeyID == KEY.ID.ENTER)
            {
                Gutschein.Write(ListBeleg);
            }

            // NurKomplett 
            if (Globals.IsNurKomplett() && BonList.Count > 0)
            {
                // A table area's table entry is removed with Remove status once the bill is fully
                // paid.
                int nTischNr = BonList.TischNummer;

                if (bereich.art == BereichArt.Tisch && nTischNr > 0)
                {
                    Globals.AktivLog.Write(logPlatz, VK, strFunktion, $"{strTaste} - Schank: Tisch löschen", BedNum, bereich.Name, null, "", logDisp, "");

                    FileSchank.TischLoeschenAnlegen(nTischNr, 0, FileBon.BereichStatus.Remove);
                }
            }

            Globals.AktivLog.Write(logPlatz, VK, strFunktion, strTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR);
            // After booking the list view is shown again, without the area list and unfiltered by
            // payment type.
            ShowListen(BedNum, bereich.art, true, false, ZahlArt.none);
            return true;
        }

        #endregion

    }
}
