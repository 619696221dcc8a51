/*
 * Handles four cash-register keys: null receipt, price level, discount and immediate cancel of a
 * line. Each handler reads the pressed key through getStammTaste, writes an AktivLog entry and,
 * when it refuses, puts a message into DisplayR and returns false. They share the shown list
 * BonList, the selection SelIndex, and digits typed before the key (bZiffMode with the text in
 * DisplayR). After a change to the list, subtotals and totals are refreshed. Lines already stored
 * in an area's open receipts (PL_NURSCHL) are also written back through getByBereichNum with
 * Replace.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;


namespace Kassa
{
    partial class KassaAktion
    {
        #region Variables

        /// <summary>
        /// Area whose name goes into every log entry; the whole-receipt discount also uses it to
        /// look up the stored open receipts.
        /// </summary>
        public Bereich bereich = new Bereich();
        #endregion

        #region Taste Nullbon

        /// <summary>
        /// Stores a zero receipt as a Beleg and prints it. Monthly and yearly receipts also get a
        /// FinanzOnline XML.
        /// </summary>
        public bool Taste_NullBon()
        { 
            string METH = "Taste_NullBon";

            // Die angeschlagene Taste holen
            StammTaste stammTaste = getStammTaste();
            if (stammTaste == null)
            {
                // A no-permission text already in DisplayR is kept; any other text is replaced by
                // the invalid-key message.
                if(DisplayR != strKeineBerechtigung)
                    DisplayR = "Ungültige Taste";
                Globals.AktivLog.Write(logPlatz, VK, METH, logTaste + " taste == null",
                    BedNum, bereich.Name, null, "", "", DisplayR, "", "");
                return false;
            }

            // Log: Nullbon angewählt
            Globals.AktivLog.Write(logPlatz, VK, METH, String.Format("{0} Value: {1}", logTaste, stammTaste.Value),
                BedNum, bereich.Name, null, "", logDisp, "", "", "");
            SignaturRet ret;

            //Bondaten für Null-Beleg speichern
            var fileKassa = new DatenKassaFO(Globals.StammDaten, null);
            // The signature card is checked only when the register's workstation is this host;
            // other workstations go straight to the requirement check.
            if (FileBon.IsLocalHost(fileKassa.Workstation))
            {
                 ret = SignaturStatus.GetSignatur(CHECKSIG.registriert);
                 if (!ret.success)
                 {
                     MsgBox = "Karten Fehler:\n" + ret.ShortMessage;
                     Globals.KassaLog.Error("TASTE NullBon Fehler: " + ret.Message);
                     return false;
                 }
            }

            // Check returns an error text; any non-empty text aborts and stays in MsgBox for
            // display.
            MsgBox = CheckKassaRequirement.Check(fileKassa);
            if (!String.IsNullOrEmpty(MsgBox)) return false;

            // Monats- oder Jahresbeleg adden.
            Bon _bon = new Bon(Bon.BonArt.Null, Bon.Zeile.BonEinzel, stammTaste.Mode == 2 ? "Jahresbeleg" : stammTaste.Mode == 1 ? "Monatsbeleg" : "Nullbon", 0);
            _bon.PL_BON = true;
            DisplayR = "NULL - Bon";
            // RKSV: PL_BON erlaubt kommentiertes Drucken


            BonListe _billList = new BonListe(_bon);
            // Stores the single line as a Beleg. The result says whether storing worked and
            // whether the line could be signed and was signed.
            ret = Globals.BonDaten.AddListe(_billList, FileBon.BonArt.Beleg, false, "", false);

            if (!ret.success)
            {
                MsgBox = "Fehler beim Eintragen des Bons:\n" + ret.ShortMessage;
                return false;
            }
            // The line is already stored at this point. A receipt that could be signed but was not
            // still returns false before any export or printing.
            if (ret.cansign && !ret.signiert)
            {
                MsgBox = "Signatureinheit Ausgefallen:";
                return false;
            }



            //Im Finanzonline vermekren
            if (stammTaste.Mode == 1 || stammTaste.Mode == 2)
            {
                // The signature record is looked up by the certificate serial that the stored line
                // now carries; without it, no XML is built.
                StammSignatur pStammSign = Globals.StammDaten.getStammSignatur(_billList[0].CertSerial);
                if (pStammSign != null)
                {
                    int wURL = 0;
                    StammKassaFO.Key stammDatk = 0;
                    if (stammTaste.Mode == 1)
                    {
                        wURL = 9; //Monats
                        stammDatk = StammKassaFO.Key.MonatsbelegErstellt;
                    }
                    else
                    {
                        wURL = 10; //Jahres
                        stammDatk = StammKassaFO.Key.JahresbelegErstellt;
                    }
                    string RetVon;
                    var finOnlineClient = new FinanzOnlineXML(((FinanzOnline.ART)wURL), pStammSign, fileKassa);
                    // The current packet number goes into the XML and is advanced only when XML
                    // was produced: packet 41 is used, and 42 is saved for the next monthly or
                    // yearly receipt.
                    UInt64 paketNummer = fileKassa.PAKET_Nummer;
                    var xml = finOnlineClient.ErstelleXML(paketNummer, _billList[0].QR(CODIERUNG.Base64), Globals.StammDaten.KassenID, out RetVon);
                    if (!String.IsNullOrEmpty(xml))
                    {
                        // Creation date and new packet number are saved together; empty XML
                        // changes neither.
                        fileKassa.setDate(stammDatk, DateTime.Now);
                        fileKassa.PAKET_Nummer = paketNummer + 1;
                        Globals.StammDaten.Save("KassaFinanz");
                    }
                }
            }

            // Nullbon drucken

            Globals.bonDruck.DruckBon(_billList);

            // Printing happens for every stored null receipt, whether or not an XML was built.
            return true;
        }
        #endregion

        #region Taste Preiseebene

        /// <summary>
        /// Setzt die Preisebene abhaegig vom Bediener
        /// </summary>
        /// <param name="bediener">Der neue Bediener</param>
        /// <returns>Zeitgesteuerte Preisebene (null wenn nicht vorhanden).</returns>
        private StammSchedule SetPreisebene(StammBediener bediener, bool bHalten = false)
        {
            // With bHalten set, an operator flagged KB_PREIS_BEHALTEN leaves level, text and price
            // kind unchanged.
            if (bHalten && !StammBediener.IsNullOrEmpty(bediener) && bediener.KB_PREIS_BEHALTEN)
                return null;

            // Resets to level 0 first, so having no operator and no schedule both end at the
            // normal level.
            nPreisEbene = 0;
            strPreisEbene = "";
            preisArtExklusiv = PreisArt.normal;

            //Bediener Preisebene
            bool bHaus = false;
            if (!StammBediener.IsNullOrEmpty(bediener))
            {
                bHaus = bediener.KB_HAUS;

                nPreisEbene = bediener.PreisEbene;
                // The shown text counts from 1: stored level 2 shows as "Pr. 3", and level 0 shows
                // nothing.
                strPreisEbene = bediener.PreisEbene > 0 ? "Pr. " + (bediener.PreisEbene + 1) : "";
                preisArtExklusiv = bediener.KB_PREIS_EXKLUSIV ? PreisArt.fixexclusiv : PreisArt.fixiert;

                // A fixed operator level ends here, without looking at the time schedule.
                if (bediener.KB_PREISEBENE_FIX)
                    return null;
            }
            // Zeitgesteuerte Preisebbene
            if ((nPreisEbene > 0) | bHaus) return null;
            // The schedule from the master data, if any, supplies level, text and exclusivity and
            // is returned. Null leaves the normal level.
            StammSchedule sch = StammSchedule.Preis(Globals.StammDaten);
            if (sch == null)
            {
                return null;
            }
            nPreisEbene = sch.PreisEbene;
            strPreisEbene = sch.Display;
            preisArtExklusiv = sch.Exklusiv ? PreisArt.exclusiv : PreisArt.normal;
            return sch;

        }

        /// <summary>
        /// Schaltet die Preisebene der Taste ein bzw. wieder aus.
        /// </summary>
        public bool Taste_PreisEbene()
        {
            string METH = "Taste_PreisEbene";

            // Die angeschlagene Taste holen
            StammTaste stammTaste = getStammTaste();
            if (stammTaste == null)
            {
                if (DisplayR != strKeineBerechtigung)
                    DisplayR = "Ungültige Taste";
                Globals.AktivLog.Write(logPlatz, VK, METH, logTaste + " == null",
                    BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                return false;
            }

            // Price-level changes are refused while a split is in progress.
            if (bSplit)
            {
                DisplayR = "nicht erlaubt";
                Globals.AktivLog.Write(logPlatz, VK, METH, String.Format("{0} Value: {1}", logTaste, stammTaste.Value),
                    BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                return false;
            }

            // A key with a different level or text switches to it as fixed-exclusive. Pressing the
            // same key again turns it off and recomputes the level from the current operator.
            // Example: level 3 is active and the key has Mode 3 with the same text, so the else
            // branch runs.
            if (nPreisEbene != stammTaste.Mode || strPreisEbene != stammTaste.Text)
            {
                nPreisEbene = stammTaste.Mode;
                strPreisEbene = stammTaste.Text;
                preisArtExklusiv = PreisArt.fixexclusiv;
            }
            else
            {
                preisArtExklusiv = PreisArt.normal;
                // bHalten is false, so the operator's keep flag is ignored and the level is always
                // recomputed. The returned schedule is not used here.
                SetPreisebene(TestBediener(BedNum, ref DisplayR));
            }

            Globals.AktivLog.Write(logPlatz, VK, METH, String.Format("{0} Value: {1} Preisebene: {2} - {3} {4}", logTaste, stammTaste.Value, nPreisEbene, strPreisEbene, preisArtExklusiv),
                BedNum, bereich.Name, null, "", logDisp, "", "", "");
            return true;
        }

        #endregion

        #region Taste Rabatt

        /// <summary>
        /// Zuschl. Gesamt-Rabatt vom gesamten Bon
        /// </summary>
        public bool Taste_Rabatt()
        {
            string METH = "Taste_Rabatt";

            // Die angeschlagene Taste holen
            StammTaste tischTaste = getStammTaste();
            if (tischTaste == null)
            {
                if (DisplayR != strKeineBerechtigung)
                    DisplayR = "Ungültige Taste";
                Globals.AktivLog.Write(logPlatz, VK, METH, logTaste + " == null",
                    BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                return false;
            }

            string log =
                string.Format("{0} Value: {1} Mode: {2} - {3}", logTaste, tischTaste.Value, tischTaste.Mode,
                    tischTaste.Mode == 0 ? "Bon Gesammt" : "Einzel Zeile");

            // Without Globals.IsPlus() no discount is possible at all.
            if (!Globals.IsPlus())
            {
                DisplayR = "Rabatt nicht aktiviert";
                Globals.AktivLog.Write(logPlatz, VK, METH, log,
                    BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                return false;
            }

            // Needs at least one line and a valid list; split mode is refused next.
            if (BonList.Count == 0 || !bIsListeValid)
            {
                DisplayR = "Keine Daten";
                Globals.AktivLog.Write(logPlatz, VK, METH, log,
                    BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                return false;
            }

            if (bSplit)
            {
                DisplayR = "Nicht erlaubt";
                Globals.AktivLog.Write(logPlatz, VK, METH, log,
                    BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                return false;
            }

            // The key's Value is zero based, so Value 9 gives 10 %. Typed digits below replace
            // this default.
            int wValue = tischTaste.Value + 1;
            bool bFZ = false;
            bool bOk = true;
            if (bZiffMode)
            {
                // Combine Input
                if (DisplayR.IndexOfAny(new char[] { '.', ',' }) >= 0)
                {
                    // With a separator the text is read with two decimals, i.e. scaled by 100.
                    // "15,00" becomes 1500 and is divided back to 15. "12,50" stays 1250 and sets
                    // bFZ, so setRabatt receives hundredths.
                    bOk = helper.tryZiff2Komm(DisplayR, out wValue, 2);
                    // Max 2 Stellen DEZ
                    if ((wValue % 100) > 0)
                        bFZ = true;
                    else
                        wValue /= 100;
                }
                else
                    bOk = Int32.TryParse(DisplayR, out wValue);
                // This entry is written only when the typed text is no number.
                if (!bOk)
                    Globals.AktivLog.Write(logPlatz, VK, METH, log + " TryParse(" + DisplayR + ") Fehler",
                    BedNum, bereich.Name, null, "", logDisp, "", "", "");

                // Reset Input flag
                bZiffMode = false;
                // Input mode and display are cleared whether or not parsing worked. A failed
                // whole-number parse leaves wValue at 0.
                ClearDisplay();
            }
            // The current discount is scaled down by 100 when it divides evenly, to compare with
            // wValue: a stored 1000 compares as 10.
            int nCurRab = BonList.Rabatt();
            if ((nCurRab % 100) == 0) nCurRab /= 100;

            // Mode 0 discounts the whole receipt; any other mode discounts only the selected line.
            if (tischTaste.Mode == 0)
            {
                Globals.AktivLog.Write(logPlatz, VK, METH,
                    String.Format("{0} {1} {2}% ", log, nCurRab == wValue ? "Loesche Rabatt " : "Set Rabatt", wValue),
                    BedNum, bereich.Name, null, "", logDisp, "", "", "");

                // Pressing the same percentage again clears it. With current 10 and key 10 the
                // result is 0; with current 10 and key 15 it is 15.
                nCurRab = nCurRab == wValue ? 0 : wValue;

                BonList.setRabatt(nCurRab, Globals.StammDaten.RabattRundung, bFZ, Globals.StammDaten.sysNetto);
                // The area's stored open receipts get the same discount and replace the stored
                // list. An empty stored list is left untouched.
                BonListe bonCopy = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereich, null), false, true);
                if (bonCopy.Count > 0)
                {
                    bonCopy.setRabatt(nCurRab, Globals.StammDaten.RabattRundung, bFZ, Globals.StammDaten.sysNetto);
                    Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, bereich, bonCopy.Bons);
                }

            }

            else
            {
                // Single-line mode needs a selected row that is exactly Bon, not a subtype. The
                // row must be Bar or ReLs and have TPLU_RC or TSPA_RC. Otherwise it returns false
                // without a message.
                if (SelIndex < 0 || SelIndex >= BonList.Count)
                    return false;
                if (BonList[SelIndex].GetType() != typeof(Bon))
                    return false;
                Bon selbon = BonList[SelIndex];
                if (!(selbon.Bar || selbon.ReLs) || !(selbon.TPLU_RC || selbon.TSPA_RC))
                    return false;
                if (!selbon.PL_RAB)
                {
                    DisplayR = "Rabatt nicht erlaubt";
                    Globals.AktivLog.Write(logPlatz, VK, METH, log,
                        BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    return false;
                }
                // Giving the line's current discount again removes it.
                if (selbon.Rabatt == wValue)
                    wValue = 0;

                // ++ IN1-1295 ++
                if (selbon.PL_NURSCHL && selbon.bereich.nNum != 0)
                {
                    BonListe bonn = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, selbon.bereich, null), false, true);
                    if (bonn != null)
                    {
                        var _selB = bonn.Find(delegate(Bon b) { return b.IsEqualList(selbon, true); });

                        if (_selB != null)
                        {
                            ((Bon)_selB).setRabatt(wValue, Globals.StammDaten.RabattRundung, bFZ, Globals.StammDaten.sysNetto);
                            ((Bon)_selB).EINZEL_RABATT = wValue != 0 ? true : false;
                            Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, selbon.bereich, bonn.Bons);
                        }
                    }
                }
                // ++ IN1-1295 ++ ENDE

                selbon.setRabatt(wValue, Globals.StammDaten.RabattRundung, bFZ, Globals.StammDaten.sysNetto);
                //Qualifizierung einzelner Rabatte
                selbon.EINZEL_RABATT = wValue != 0 ? true : false;

                Globals.AktivLog.Write(logPlatz, VK, METH,
                    String.Format("{0} {1} {2}% ", log, wValue == 0 ? "Loesche Rabatt " : "Set Rabatt", wValue),
                    BedNum, bereich.Name, null, "", logDisp, "", "", "");
            }
            // Both modes end by recomputing subtotals from the selected row and redrawing the
            // totals.
            ReCalcZwSummen(SelIndex);
            DisplaySumme(true);
            DisplaySummeExt();

            return true;

        }
        #endregion

        #region Taste Sofortstorno

        /// <summary>
        /// Storniert den markierten Artikel
        /// auch unmittelbar( kein Storniergrund) möglich (1103J )
        /// </summary>
        public bool Taste_SofortStorno(bool bFromTaste)
        {
            // Without a key, bListe and wStorno keep these defaults: list view and no preset
            // quantity.
            bool bListe = true;
            int wStorno = 0;
            StammBediener bediener = null;
            string METH = "SofortStorno";

            // Aufruf über StornoTaste
            if (bFromTaste)
            {
                // Die angeschlagene Taste holen
                StammTaste tischTaste = getStammTaste();
                if (tischTaste == null)
                {
                    if (DisplayR != strKeineBerechtigung)
                        DisplayR = "Ungültige Taste";
                    Globals.AktivLog.Write(logPlatz, VK, METH, logTaste + " = null",
                        BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    return false;
                }
                //Wird anschluesend bereinigt.
                bListe = tischTaste.BEREICH_LISTE;
                // Zero-based key value: Value 0 presets one piece. It is used only when no digits
                // were typed.
                wStorno = tischTaste.Value + 1;
            }


            // Wenn nichts da ist ausblenden
            if (BonList.Count == 0)
            {
                DisplayR = "Keine Daten";
                Globals.AktivLog.Write(logPlatz, VK, METH, logTaste,
                    BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");

                return false;
            }

            //IN2299 
            if (SelIndex < 0 || SelIndex >= BonList.Count)
            {
                DisplayR = "Kein Eintrag markiert";
                Globals.AktivLog.Write(logPlatz, VK, METH, logTaste,
                BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                // An out-of-range selection is reset to -1, so later handlers see no selection.
                SelIndex = -1;
                return false;

            }

            // Alter Bon ist nicht gedruckt - Tischlöschen erlaubt.

            //Modifikation soll überprüft werden.
            if (!bIsListeValid)
            {
                // With an invalid list only one case is allowed: deleting an empty area. The
                // selected row must be a single list line with BelegNummer 0, and the area's
                // stored open receipts must hold exactly one line of kind Leer.
                Bon _bTmp = BonList.Bons[SelIndex];
                if ((_bTmp.bonArt != Bon.BonArt.Liste) || (_bTmp.ZeileArt != Bon.Zeile.BonEinzel)
                  || (_bTmp.BelegNummer != 0))
                {
                    DisplayR = "nicht erlaubt";
                    Globals.AktivLog.Write(logPlatz, VK, METH, logTaste,
                    BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    return false;
                }

                //BonList ist sauber
                List<Bon> bonCopy = Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, _bTmp.bereich);
                if (bonCopy.Count != 1)
                {
                    DisplayR = "nicht leer";
                    Globals.AktivLog.Write(logPlatz, VK, METH, logTaste,
                        BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    return false;
                }
                _bTmp = bonCopy[0];  //man weiß noch nich ob des leschte is.
                if (_bTmp.bonArt != Bon.BonArt.Leer)
                {
                    DisplayR = "nicht leer";
                    Globals.AktivLog.Write(logPlatz, VK, METH, logTaste,
                        BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    return false;
                }

                //BediennerBon
                bediener = TestBediener(BedNum, ref DisplayR);
                // An operator number that does not resolve aborts; TestBediener gets DisplayR by
                // reference for its message.
                if ((BedNum > 0) && StammBediener.IsNullOrEmpty(bediener))
                {
                    return false;
                }
                // Loeschen Bereiche ist unberechtigt
                if (bediener?.KB_NURVORH_TISCH ?? true)
                {
                    DisplayR = "nicht erlaubt";
                    Globals.AktivLog.Write(logPlatz, VK, METH, logTaste,
                        BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    return false;
                }

                Globals.AktivLog.Write(logPlatz, VK, METH, logTaste,
                    BedNum, bereich.Name, "", logDisp, "", "", "", "");
                WriteSofortStorno("direkt", "leer Bereich",
                    BedNum, _bTmp.BonDatum, _bTmp.BedienerBon, _bTmp.bereich.Name, 0, 0, "", "", "");

                // Removes the area from the open receipts and redraws the lists for the area's
                // kind.
                Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Remove, _bTmp.bereich);
                ShowListen(BedNum, _bTmp.bereich.art, false, bListe, ZahlArt.none);
                return true;
            }

            // Werte Vorbereiten                        
            var wBon = BonList.Bons[SelIndex];
            // Lines without PL_NURSCHL are cancelled directly, and the log method name says so.
            if (!wBon.PL_NURSCHL)
                METH += " Direkt";

            string s = String.Format("{0} BonArt:{1} Zeile:{2}{3}", logTaste,
                wBon.bonArt, wBon.ZeileArt, bSplit ? " Split" : "");

            // Storno von Ziff. oder spezieller Taste wurde gesetzt
            int wStk0 = -1;
            // Typed digits give the count to cancel; a non-number leaves -1, which later means the
            // full quantity. Otherwise the key preset is used, if any.
            if (bZiffMode)
            {
                if (!int.TryParse(DisplayR, out wStk0))
                {
                    wStk0 = -1;
                    Globals.AktivLog.Write(logPlatz, VK, METH, logTaste + " TryParse(" + DisplayR + ") Fehler",
                        BedNum, bereich.Name, null, "", logDisp, "", "", "");
                }
                bZiffMode = false;
            }
            else if (wStorno > 0)
            {
                wStk0 = wStorno;
            }

            if (bSplit)
            {
                if (BonList.Bons[SelIndex].GetType() != typeof(Splitbon))
                    return false;
                // In split mode no line is removed. The split's first part is reset to the full
                // quantity and the second to 0, with no operator check.
                Splitbon wSplitbon = (Splitbon)BonList.Bons[SelIndex];
                // Split kann immer ohne Bediener storniert werden (noch weitere Split vorhanden) !!!!!
                Globals.AktivLog.Write(logPlatz, VK, METH, s + " Split schließen",
                    BedNum, bereich.Name, null, "", logDisp, "", "", "");

                WriteSofortStorno("direkt", "Split rückgängig", BedNum, wSplitbon.BonDatum, wSplitbon.BedienerBon, wSplitbon.bereich.strArt, wSplitbon.Plu,
                    wSplitbon.Sparte, wSplitbon.Display, "", "");

                wSplitbon.Stk1 = wSplitbon.Stk;
                wSplitbon.Stk2 = 0;
                return true;
            }

            // RefBon ist vorhanden
            if (BonList.Bons[SelIndex].GetType() != typeof(Bon))
                return false;

            // leer Zeile loeschen ist unberechtigt
            if (!wBon.Bar && !wBon.ReLs)
            {

                // A line that is neither Bar nor ReLs may only go when it is the only row and of
                // kind Leer.
                if (wBon.bonArt != Bon.BonArt.Leer || BonList.Count > 1)
                {
                    DisplayR = "Nicht Leer";
                    Globals.AktivLog.Write(logPlatz, VK, METH, s,
                        BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                    return false;
                }
            }

            // A stored side-dish line cannot be cancelled on its own; the loop below takes side
            // dishes along with the line before them.
            if (wBon.PL_NURSCHL && wBon.TBEI_RC)
            {
                DisplayR = "Nicht erlaubt";
                Globals.AktivLog.Write(logPlatz, VK, METH, s,
                    BedNum, bereich.Name, null, "", logDisp, "\"Beilage " + DisplayR + "\"", "", "");
                return false;
            }

            string strPrice = "";
            // Unit-price text for the log, net or gross by the system setting.
            if (wBon.TPLU_RC)
            {
                //Brutto Preis muss bevor geändert wird ausgelesen werden.
                strPrice = helper.Ziff2Komm(Globals.StammDaten.sysNetto ? wBon.Netto(wBon.EPreis) : wBon.Brutto(wBon.EPreis), ',');
            }
            // With an operator logged in, stored lines and Leer lines need KB_SOFORTSTORNO, while
            // direct lines only need a valid operator. BedNum 0 skips this check.
            if (BedNum > 0)
            {
                bediener = TestBediener(BedNum, ref DisplayR);
                if (StammBediener.IsNullOrEmpty(bediener))
                {
                    Globals.AktivLog.Write(logPlatz, VK, METH, s,
                        BedNum, bereich.Name, null, "", logDisp, string.Format("Ungültiger Bediener: {0}", BedNum), "", "");
                    return false;
                }
                if (wBon.PL_NURSCHL || wBon.bonArt == Bon.BonArt.Leer)
                {
                    if (!bediener.KB_SOFORTSTORNO)
                    {
                        DisplayR = "Nicht erlaubt";
                        Globals.AktivLog.Write(logPlatz, VK, METH, s,
                            BedNum, bereich.Name, wBon.Plu, "", logDisp, DisplayR, wBon.Display, strPrice);
                        return false;
                    }
                }
            }

            //bon ist leer und bereich wird gelöscht.
            if (wBon.bonArt == Bon.BonArt.Leer)
            {

                // Loeschen von leeren Tagesumsätzen ist unberechtigt
                if (bediener?.KB_NURVORH_TISCH == true)
                { 
                    // Only an operator flagged KB_NURVORH_TISCH is refused here. Unlike the
                    // invalid-list path, a missing operator does not block deletion.
                    DisplayR = "nicht erlaubt";
                    Globals.AktivLog.Write(logPlatz, VK, METH, s,
                        BedNum, bereich.Name, null, "", logDisp, DisplayR, wBon.Display, strPrice);
                    return false;
                }

                if (BonList.Count > 1)
                {
                    DisplayR = "nicht leer";
                    Globals.AktivLog.Write(logPlatz, VK, METH, s,
                        BedNum, bereich.Name, null, "", logDisp, DisplayR, wBon.Display, strPrice);
                    return false;
                }

                Globals.AktivLog.Write(logPlatz, VK, METH, s,
                    BedNum, bereich.Name, null, "", logDisp, "Bereich löschen", wBon.Display, "");

                Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Remove, wBon.bereich);
                ShowListen(BedNum, wBon.bereich.art, false, bListe, ZahlArt.none);

                return true;
            }

            // Zwischensumme wird gelöscht
            if (wBon.ZeileArt == Bon.Zeile.ZwSumme)
            {
                // A subtotal row is simply removed. The selection moves to the new last row when
                // it pointed past the end, or to -1 when the list is now empty.
                BonList.RemoveAt(SelIndex);
                if (SelIndex >= BonList.Count)
                {
                    SelIndex = BonList.Count - 1;
                }
                ReCalcZwSummen(SelIndex);
                if (wBon.PL_NURSCHL)
                {
                    // Stored lists are written back without the removed subtotal.
                    Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, wBon.bereich, BonList.Bons);
                }

                DisplaySumme(true);
                DisplaySummeExt();

                Globals.AktivLog.Write(logPlatz, VK, METH + " kompletten Bereich löschen", s,
                    BedNum, bereich.Name, null, "", logDisp, DisplayR, wBon.Display, "");


                return true;
            }

            // bSofort marks direct cancellation. Stored lines additionally produce cancel copies
            // for output devices below.
            bool bSofort = !wBon.PL_NURSCHL;
            // Only TPLU_RC or TSPA_RC lines carry an amount; other lines log 0.
            long wBetrag = wBon.TPLU_RC || wBon.TSPA_RC ? wBon.Betrag(Globals.StammDaten.sysNetto) : 0;

            // PL_STK3KOM lines are always cancelled in full, overriding typed or preset counts.
            if (wBon.PL_STK3KOM)
                wStk0 = wBon.Stk;

            string strStk0 = "";
            string strBetrag = helper.Ziff2Komm(wBetrag, ',');
            // A positive requested count wins; otherwise the line's own non-zero quantity is used,
            // so -1 becomes the full quantity.
            if (wStk0 > 0)
            {
                strStk0 = wStk0.ToString();
            }
            else if (wBon.Stk != 0)
            {
                wStk0 = wBon.Stk;
                strStk0 = wBon.strStk;
            }


            if (wBon.TPLU_RC || wBon.TSPA_RC)
            {
                //Preis muss angepasst werden wenn andere Stk als vorhanden stornoert werden sollen
                if (wStk0 != 0 && wBon.Stk != 0 && wStk0 != wBon.Stk && wBetrag != 0)
                {
                    // A partial cancel scales the amount: 3 of 5 pieces at 1500 gives 1500 * 3 / 5
                    // = 900. Integer division drops any remainder.
                    wBetrag = (wBetrag * wStk0) / wBon.Stk;
                    strBetrag = helper.Ziff2Komm(wBetrag, ',');
                }
            }

            //Eine Zeile ist zu löschen - FREITEXT soll auch möglich sein
            BonListe _SchankList = new BonListe();   //Schankbond
            BonListe _bonList = new BonListe(); //Bon
            Globals.AktivLog.Write(logPlatz, VK, METH, s,
                BedNum, bereich.Name, wBon.Plu, strStk0, logDisp, DisplayR, wBon.Display, strPrice);
            // Cancels the selected row, then repeats while the row now at SelIndex is a side dish
            // (TBEI_RC) or TENDER_RC. This way add-ons go with their line.
            do
            {

                if (wBon.TPLU_RC)
                {
                    // For departments with automatic numbering, the number in the line text is
                    // passed to FileBon.SetBelegNummer for the BAR area. The number is taken
                    // inside the angle-bracket markers, before the slash; text without a number
                    // gives 0.
                    StammSparte _sparte = Globals.StammDaten.getStammSparte(wBon.Sparte, false);
                    if (_sparte?.SP_AutoNum == true)
                    {
                        string _s = helper.strBetween(helper.strBetween(wBon.Text, "<>", helper.BETWEEN.Inner), "/",
                            helper.BETWEEN.Left); //6000;143;<>2p00419/0</>;
                        long _i = 0;
                        Int64.TryParse(_s, out _i);
                        FileBon.SetBelegNummer(BereichArt.BAR, _sparte.Display, false, _i);
                    }
                }


                //Beilage wird auch storniert - IN13841-2296
                if (wBon.TBEI_RC)
                {
                    // Side dishes are logged with amount 0.
                    wBetrag = 0;
                    strBetrag = strBetrag = helper.Ziff2Komm(wBetrag, ',');
                }

                WriteSofortStorno(bSofort ? "direkt" : "      ", (wBon.THAUS_RC ? "HAUS " : "") + (wBon.TRAIN_RC ? "TRA" : ""),
                    BedNum, wBon.BonDatum, wBon.BedienerBon, wBon.bereich.Name, wBon.Plu,
                    wBon.Sparte, wBon.Display, strStk0, strBetrag);

                if (wBon.PL_NURSCHL)
                {
                    // Stored lines get a copy with the cancelled count and the cancel flag. It
                    // goes to the TSCHANK list when Globals.IsNurKomplett() holds. It also goes to
                    // the print list when the line has a print count and is not a voucher.
                    Bon wBonCop = new Bon(wBon);
                    wBonCop.setStk(wStk0 > 0 ? wStk0 : wBon.Stk);
                   
                    //Storno an Bongeraete senden
                    wBonCop.TSTOR_RC = true;
                    //Ausgabe im Schank-Bon
                    if (Globals.IsNurKomplett() && wBon.TSCHANK)
                    {
                        // TGAST_RC is set only for table areas that have a number.
                        wBonCop.TGAST_RC = wBonCop.bereich.art == BereichArt.Tisch && !helper.IsStrNull(wBonCop.bereich.num);
                        _SchankList.Add(new Bon(wBonCop));
                    }
                    //Archive muessen aktualisiert werden findDruk
                    if (wBon.PL_DRUCK_FL > 0 && wBon.ZeileArt != Bon.Zeile.Gutschein)
                    {
                        wBonCop.PL_NURSCHL = false;
                        wBonCop.PL_BON = false;
                        _bonList.Add(new Bon(wBonCop));
                    }
                }
                // The quantity drops by the cancelled count: 5 pieces minus 2 leaves 3 and the row
                // stays; minus 5 or more removes the row.
                wBon.Add(0 - (wStk0 > 0 ? wStk0 : wBon.Stk));
                if (wBon.Stk <= 0)
                {
                    // When the removed row was the last one, the selection moves up and the loop
                    // ends, since no following row exists.
                    BonList.RemoveAt(SelIndex);
                    if (SelIndex >= BonList.Count)
                    {
                        SelIndex = BonList.Count - 1;
                        break;
                    }
                }
                // After a removal this is the row that moved up. After a partial cancel it is the
                // same line again.
                wBon = BonList.Bons[SelIndex];
            } while ((wBon?.TBEI_RC ?? false) || (wBon?.TENDER_RC ?? false)); // Wenn die nächste zeile eine Beilage ist kommt sie mit dazu! Muss auch gelöscht werden.

            // For stored lines, all remaining stored rows replace the area's open receipts. Then
            // the TSCHANK receipt and the print copies are sent.
            if (!bSofort)
            {
                //Schankbond nach Abruf drucken
                BonListe _bon = BonList.FindAll(b => b.PL_NURSCHL);
                Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, wBon.bereich, _bon.Bons);

                sendSchankBon(_SchankList);
                Globals.bonDruck.DruckBon(_bonList, true);
            }

            // All cancel paths that change lines end with recomputed subtotals and redrawn totals.
            ReCalcZwSummen(SelIndex);
            DisplaySumme(true);
            DisplaySummeExt();
            return true;
        }
        #endregion

        #region KassaAktion Enums
        /// <summary>
        /// Kinds of dialog. Each value is numbered explicitly, so adding members does not shift
        /// existing numbers.
        /// </summary>
        public enum DialogArt
        {
            none = 0,
            BonAnsicht = 1,
            Storno = 2,
            StornoYesNo = 3,
            FreiText = 4,
            Nummer = 5,
            BelegNr = 6,
            Kunde = 7,
            Adresse = 8,
            ECR = 9,
            PluWahl = 10,
            StornoBeleg = 11,

        }
        /// <summary>
        /// Outcomes of a cancel dialog, also numbered explicitly.
        /// </summary>
        public enum StornoResult
        {
            Cancel = 0,
            Storno = 1,
            StoBearbeiten = 2,
            StoYes = 3,
            XMLExport = 4,
            Druck = 5,
        };

        #endregion
    }
}
