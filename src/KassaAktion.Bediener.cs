/*
 * Handles waiter sign-on and sign-off for the till action class. Taste_Bediener and
 * Taste_VarBediener read a waiter from the typed display input, a password or the key's stored
 * value, and check it with TestBediener. The current waiter is then signed off through
 * BedienerAbmelden, which either closes the open receipt or parks it under its area.
 * BedienerAnMelden sets the waiter, area and price level, and Bediener_ladeBereich merges that
 * area's open bons into BonList. All of these methods share BedNum, bereich, BonList,
 * bIsListeValid, bZiffMode and DisplayR. Variable waiter keys keep their assigned waiter number in
 * the key's Value and save it to the layout data.
 */
using System;
using System.Collections.Generic;

namespace Kassa
{
    internal partial class KassaAktion
    {
        /// <summary>
        /// Both key handlers take this refusal path when Globals.IsPlus() is false. It shows "keine
        /// Lizenz", logs an error, clears the waiter number but leaves the till marked active. It
        /// returns false so that callers can return its result directly.
        /// </summary>
        bool keineLizenz()
        {
            DisplayR = "keine Lizenz";
            Globals.KassaLog.Error("Die Bedienerfunktion ist in dieser Lizenz nicht Aktiv");
            bAktiv = true;
            BedNum = 0;
            return false;
        }

        /// <summary>
        /// The key action is logged in both cases, together with the current DisplayR. A null key
        /// is the only failure. If the display already shows strKeineBerechtigung, that message is
        /// kept rather than being replaced with "Ungültige Taste".
        /// </summary>
        bool gueltigeTaste(StammTaste taste, string strLogAktion)
        {
            if (taste == null)
            {
                if (DisplayR != strKeineBerechtigung)
                    DisplayR = "Ungültige Taste";
                Globals.AktivLog.Write(logPlatz, VK, strLogAktion, logTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                return false;
            }
            else
            {
                Globals.AktivLog.Write(logPlatz, VK, strLogAktion, logTaste, BedNum, bereich.Name, null, "", logDisp, DisplayR, "", "");
                return true;
            }
        }

        /// <summary>
        /// Checks a waiter number against master data and returns the record, or null. The checks
        /// run in this order: the non-gastro limit, zero, the lookup, then the enable flag.
        /// Messages are written only when the caller passes a non-null string. Example: on a
        /// non-gastro till, number 4 returns null with no message; in gastro, a missing number 7
        /// gives "Bediener 7 nicht vorhanden".
        /// </summary>
        public static StammBediener TestBediener(int nBediener, ref string strDisplayR)
        {
            // Für Bedien App und FixBediener bei anderen als WF/WM ist der Limit auf 3 gesetzt. 
            if (!Globals.IsGastro() && nBediener > 3)
                return null;

            // Zero means "no waiter" and returns null silently. Negative numbers still go to the
            // lookup, but the missing-waiter message below is suppressed for them by the nBediener
            // > 0 test.
            if (nBediener == 0)
                return null;

            StammBediener stammKellner = Globals.StammDaten.getStammKellner(nBediener, false, true);

            if (StammBediener.IsNullOrEmpty(stammKellner))
            {
                if (strDisplayR != null && nBediener > 0)
                    strDisplayR = string.Format("Bediener {0} nicht vorhanden", nBediener);
                return null;
            }

            // A waiter that exists but is disabled is rejected, and the message includes the
            // waiter's display name.
            if (!stammKellner.Enable)
            {
                if (strDisplayR != null)
                    strDisplayR = string.Format("Bediener {0} {1} gesperrt", nBediener, stammKellner.Display);
                return null;
            }

            return stammKellner;
        }

        // Meldet einen Bediener an
        // hier werden Bediener/Bereich 
        // gesetzt ----
        // BedienerAnMelden

        public StammBediener BedienerAnMelden(int nBediener, bool bForceDefault)
            // bForceDefault -->  dieser Bediener ist unbedingt Default zu nehmen,
            //   da Params mit ist = default zu nehmen
            //                        kann den (vorherigen) AktBereich überschreiben z.    
            //   einem VarBediener
            //   oder WkBediener.
        {
            string strLogAktion = "Bediener anmelden";
            // TestBediener writes any rejection message straight into this.DisplayR. On failure
            // the log entry records that message, and the method returns null without touching
            // BedNum, the area or the price level.
            StammBediener stammKellner = TestBediener(nBediener, ref this.DisplayR);

            if (stammKellner == null)
            {
                Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "", nBediener, "", null, "", "", DisplayR, "", "");

                return null;
            }

            BedNum = nBediener;
            BedNam = stammKellner.Display;

            // The old area is cleared before it is replaced by the waiter's default area.
            // bForceDefault picks DefArt.defBereich; otherwise DefArt.auto is used.
            bereich.Clear();
            bereich = stammKellner.getDefaultBereich(bForceDefault ? StammBediener.DefArt.defBereich : StammBediener.DefArt.auto);
            string strBereich = "";

            // Without a forced default, only a bar area with number 0 falls back to the waiter's
            // own number as Kel; the log then tags the area "Default: ".
            if (bForceDefault || bereich.art == BereichArt.BAR)
            {
                if (bereich.nNum == 0)
                {
                    bereich.Kel = nBediener;
                    strBereich = "Default: ";
                }
            }

            // Aktuellen Bereich übersteuern
            if (!bForceDefault && stammKellner.KB_AKTBEREICH)
            {
                // Hole Bereich, falls aktiver Bereich vorhanden
                if (stammKellner.TiAkt.Length > 0)
                {
                    // When the waiter has KB_AKTBEREICH and a non-empty TiAkt, only the log prefix
                    // changes to "Aktuell: ". The area chosen above is not reloaded here.
                    strBereich = "Aktuell: ";
                }
            }

            // Marks the till active and asks for start page 0. SetPreisebene then takes the price
            // level from the waiter record, and the log entry records the resulting nPreisEbene,
            // strPreisEbene and preisArtExklusiv.
            bAktiv = true;
            bStartSeite = true;
            nStartSeite = 0;

            SetPreisebene(stammKellner, false);

            Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "", BedNum, strBereich + bereich.Name, null, "", string.Format("Preisebene: {0} {1} {2}",
                nPreisEbene, strPreisEbene, preisArtExklusiv), "", "", "");

            // The extended display is replaced with a list holding only the waiter's display name.
            this.DisplayExt = new List<string>() { stammKellner.Display };
            return stammKellner;
        }

        // Bediener abmelden:
        // ------------------
        // - Setzt Varaiblen dieser Class (KassaAktion) zurück
        public bool BedienerAbmelden(bool bSchliessen = true)
        {
            string strLogAktion = "Bediener abmelden";
            // The current waiter is looked up before any state is reset. If the lookup comes back
            // empty, the per-waiter branch below is skipped, and the area decision rests only on
            // whether bereich is empty.
            StammBediener stammKellner = Globals.StammDaten.getStammKellner(BedNum, false, true);

            // The current receipt is closed or parked only when BonList exists and holds a valid
            // receipt. Otherwise only the resets that follow this block take effect.
            if (BonList != null && bIsListeValid)
            {
                // A Liste-type bon means the list is a shown overview, not an editable receipt. It
                // is logged as an error and the valid flag is dropped, but the block still goes on
                // to save or close.
                if (BonList.Find(b => b.bonArt == Bon.BonArt.Liste) != null)
                {
                    Globals.AktivLog.Write(logPlatz, VK, strLogAktion, logTaste, BedNum, bereich.Name,
                        null, "", string.Format("Fehler: bListeValid  Belegzeilen:{0}", BonList.Count), "", "", "");
                    Globals.KassaLog.Error(string.Format("{0}, Fehler: bListeValid  Belegzeilen:{1}, {2}, {3}\"",
                        KEY.strID(KeyID), BonList.Count, BedNum, bereich.Name));
                    bIsListeValid = false;
                }

                // Splitbeleg beenden - egal welche Taste
                if (bSplit)
                    SplitCancel(true);

                // T304: sonst kommt ein Schankbeleg für den Abrechner / nur wenn Abrechner="Bediener schließen"
                bool bSchankBursch = false;
                // When no waiter-specific rule applies, the receipt is closed only if no area is
                // set.
                bool bBereichSchliessen = bereich.IsEmpty;

                if (!StammBediener.IsNullOrEmpty(stammKellner))
                {
                    bSchankBursch = stammKellner.KB_SCHANK_BURSCH;
                    // KB_BEREICH_SCHLIESSEN forces a close. KeyID is switched to HAUS or BAR
                    // first, so that Taste_Bar below books the receipt as that key.
                    if (stammKellner.KB_BEREICH_SCHLIESSEN) // "Bediener Abschluss"
                    {
                        bBereichSchliessen = true;
                        KeyID = stammKellner.KB_HAUS ? KEY.ID.HAUS : KEY.ID.BAR;		// keine Trinkgeld
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, logTaste, BedNum, bereich.Name,
                            null, "", "Beleg Abschluss aus Bediener Zuordnung", "", "", "");
                    }
                    else
                    {
                        // Otherwise the receipt is parked. An empty area falls back to the
                        // waiter's default area, and bar areas are tagged with this waiter's
                        // number in Kel, so a later load only finds that waiter's bar receipts.
                        bBereichSchliessen = false;
                        if (bereich.IsEmpty)
                            bereich = stammKellner.getDefaultBereich(StammBediener.DefArt.defBereich); // onlyDEFAULT

                        if (bereich.IsBar)      // nur Bar
                            bereich.Kel = BedNum;        // Kellner darf nur seinen eigenen finden!
                    }
                }

                // A close goes through Taste_Bar(false). A park goes through SaveBereich, which is
                // passed the waiter's KB_SCHANK_BURSCH flag.
                if (bBereichSchliessen)  // nur Bar oder kein Einkauf
                {
                    Globals.AktivLog.Write(logPlatz, VK, strLogAktion, logTaste, BedNum, bereich.Name,
                        null, "", "Beleg Abschluss da keine bereichNummer " + bereich.Name, "", "", "");
                    Taste_Bar(false);	// Schauen ob ein Belege in Liste gibt und eine Bereich nummer
                }
                else
                {
                    SaveBereich(bSchankBursch);
                }
                Globals.AktivLog.Write(logPlatz, VK, strLogAktion, logTaste, BedNum,
                    bereich.Name, null, "", string.Format("Belegzeilen:{0}",
                    BonList.Count), "", "", "");
                // The final area is stored as the waiter's active area, and the "Bediener" master
                // data is saved. A later sign-on that uses KB_AKTBEREICH relies on this.
                if (stammKellner != null)
                    stammKellner.setAktbereich(bereich);
                Globals.StammDaten.Save("Bediener");
            }
            // From here on the code runs whether or not the list was valid: the items are emptied,
            // the selection is reset to -1, and the list and split flags are cleared.
            BonList.Items.Clear();
            SelIndex = -1;

            bIsListeValid = false;
            bIsBelegListe = false;
            bSplit = false;

            // With bSchliessen false, the waiter, area and price level are kept and only the list
            // state is reset. Every call in this document passes true.
            if (bSchliessen)
            {
                // A full sign-off clears the waiter, the area (including Kel), the display and the
                // price level back to their defaults.
                BedNum = 0;
                bereich.Clear();
                bereich.Kel = 0;
                ClearDisplay("");

                // Default Daten setzen
                nPreisEbene = 0;
                strPreisEbene = "";
                preisArtExklusiv = PreisArt.normal;

                // The area has just been cleared, and it is used here to look up open List-status
                // bons. If any are found, they are loaded and the till stays active; if none are
                // found, bAktiv becomes false.
                BonListe bl = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereich), false, true);
                if (bl?.Count > 0)
                {
                    Bediener_ladeBereich();
                }
                else
                {
                    bAktiv = false;
                }
                bStartSeite = true;
                nStartSeite = 0;
            }
            return true;
        }

        /// <summary>
        /// Loads the open bons of the current area into BonList. Bar areas are searched with List
        /// status and other areas with Genl status. Results are merged into the existing BonList,
        /// which is passed by reference. If the list then has entries, the last one is selected and
        /// the totals are shown. Example: two merged receipts with no Liste bon give SelIndex 1 and
        /// bIsListeValid true.
        /// </summary>
        public void Bediener_ladeBereich()
        {
            var v = Globals.OffeneBons.getByBereichNum(bereich.IsBar ? FileBon.BereichStatus.List : FileBon.BereichStatus.Genl, bereich);
            BonListe bonList = new BonListe(v, false, false);

            // Lade derzeitige Bereich
            // T347 -Fehler mit Trinkgeld
            if (bonList.Count > 0)
            {
                bonList.MergeInto(ref BonList, bereich, false, false);
            }

            if (BonList.Count > 0)
            {
                SelIndex = BonList.Count - 1;
                DisplaySumme(true);
                DisplaySummeExt(null);
            }

            bIsListeValid = BonList.Find(b => b.bonArt == Bon.BonArt.Liste) == null && BonList.Count > 0;
        }

        // Die ist die Bediener taste "Bediener an oder abmelden"
        public bool Taste_Bediener(bool bAusTaste)
        {
            // The log action name includes the name of the key that was pressed.
            string strLogAktion = "Taste_Bediener (" + Enum.GetName(typeof(KEY.ID), KeyID) + ")";

            if (!Globals.IsPlus())
                return keineLizenz();

            DisplayExtClear();

            // If the list does not hold a valid receipt, it is emptied first, so an earlier
            // overview list is not carried into the new waiter's session.
            if (!bIsListeValid)
                BonList.Items.Clear();

            // -1 means no waiter has been chosen yet. The fixed key branch or the digit-input
            // branch below may replace it.
            int nBediener = -1;
            if (bAusTaste)
            {
                // On a fixed waiter key, Value is zero-based, so Value 2 selects waiter 3.
                // Pressing the key of the waiter who is already signed in signs that waiter off
                // and goes no further.
                if (KeyID == KEY.ID.FIX_BEDIENER)
                {
                    StammTaste stammTaste = getStammTaste();
                    if (!gueltigeTaste(stammTaste, strLogAktion))
                        return false;

                    nBediener = stammTaste.Value + 1;
                    if (BedNum == nBediener) // nur abzumelden braucht keine Nachfolge Taste
                    {
                        BedienerAbmelden(true);
                        return true;
                    }

                    StammBediener stammKellnerFix = Globals.StammDaten.getStammKellner(nBediener, false, true);
                    if (StammBediener.IsNullOrEmpty(stammKellnerFix))
                    {
                        DisplayR = "Fehler Bediener";
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "", null, "", null, "", this.logDisp, DisplayR, "", "");
                        return false;
                    }

                    // The PIN is checked only when the waiter has KB_PIN and a non-empty PIN. The
                    // PIN must have been typed in digit mode before the key was pressed, and it is
                    // compared with the display ignoring case. Without a matching PIN, "Pin?" is
                    // shown.
                    if (stammKellnerFix.KB_PIN && !string.IsNullOrEmpty(stammKellnerFix.PIN))
                    {
                        bool valid_PIN = false;
                        if (bZiffMode)
                        {
                            valid_PIN = stammKellnerFix.PIN.Equals(this.DisplayR, StringComparison.InvariantCultureIgnoreCase);
                        }
                        if (!valid_PIN)
                        {
                            this.DisplayR = "Pin?";
                            Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "", null, "", null, "", this.logDisp, DisplayR, "", "");
                            return false;
                        }
                    }
                    // Clearing digit mode stops the typed PIN from being read again as a waiter
                    // number or password below.
                    bZiffMode = false;
                }
            }

            StammBediener stammKellner = null;
            bool bForceDefault = false;
            bool kell_pin = false;
            // Typed input is read in one of two ways. With ENTER it is read as a number only. With
            // any other key it is tried as a password first, then as a number, then as the unlock
            // password.
            if (bZiffMode)
            {
                if (KeyID == KEY.ID.ENTER)
                {
                    Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("TryParse({0}) --> {1}", this.logDisp, nBediener), null, "", null, "", "", "", "", "");
                    if (!int.TryParse(DisplayR, out nBediener))
                    {
                        nBediener = -1;
                    }
                    Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("Bediener {0} - Aus Display: \"{1}\"", nBediener, this.logDisp), null, "", null, "", "", "", "", "");
                    // Zero, negative or unreadable input signs the waiter off. On a mobile device
                    // that has a default waiter, that waiter is then signed on with a forced
                    // default; otherwise the method returns false.
                    if (nBediener <= 0)
                    {
                        BedienerAbmelden(true);
                        if ((mobile?.Bediener ?? 0) == 0)
                        {
                            return false;
                        }
                        nBediener = mobile.Bediener;
                        bForceDefault = true;
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("Default Bediener {0} {1}", nBediener, this.logDisp), null, "", null, "", "", "", "", "");
                    }
                }
                else
                {
                    // A result of 0 or more means the password matched a waiter. A password
                    // identifies the waiter, so the forced default is set.
                    int nBedienLogin = Globals.StammDaten.getKellnerFromPassword(DisplayR, true, true);
                    if (nBedienLogin >= 0)
                    {
                        nBediener = nBedienLogin;
                        bForceDefault = true;
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("Bediener {0} - Aus Password", nBediener), null, "", null, "", "", "", "", "");
                    }
                    else
                    {
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("TryParse({0}) --> {1}", this.logDisp, nBediener), null, "", null, "", "", "", "", "");
                        if (!int.TryParse(DisplayR, out nBediener))
                        {
                            nBediener = -1;
                        }
                        // The unlock password BonPWD works only when it is non-empty and a waiter
                        // is not required (KellPflicht is false). It is compared ignoring case. It
                        // unlocks the till with no waiter: BedNum is 0, the till is active, and
                        // the price level comes from a null waiter.
                        if (Globals.StammDaten.BonPWD.Length > 0 && !Globals.StammDaten.KellPflicht
                            && string.Compare(DisplayR, Globals.StammDaten.BonPWD, true) == 0)
                        {
                            Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("Entsperren {0}", nBediener), null, "", null, "", "", "", "", "");

                            this.ClearDisplay("");
                            this.BedNam = "";
                            this.BedNum = 0;
                            this.bAktiv = true;
                            bStartSeite = true;
                            nStartSeite = 0;
                            this.SetPreisebene(null, false);
                            return true;
                        }
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("Bediener {0} - Aus Display {1}", nBediener, this.logDisp), null, "", null, "", "", "", "", "");
                    }
                    // Für die Mobile:
                    // Entweder KellPflicht, oder wurde das Passwort vom Kellner benutzt.

                    if (nBediener > 0)
                    {
                        // For a known waiter, its KB_PIN flag is read. On a mobile device, a
                        // forced default is set when the waiter is the device's own waiter, or
                        // when a key is required (SchlPflicht) and the waiter has no PIN. In that
                        // condition, && binds tighter than ||.
                        StammBediener sb = Globals.StammDaten.getStammKellner(nBediener, false, true);
                        if (!StammBediener.IsNullOrEmpty(sb))
                        {
                            kell_pin = sb.KB_PIN;
                            if (mobile != null)
                            {
                                if (mobile?.Bediener == nBediener || Globals.StammDaten.SchlPflicht && !kell_pin)
                                    bForceDefault = true;
                            }
                        }
                    }

                    // If a key or PIN is required and neither a password nor the mobile rule
                    // covered it, the waiter is signed off and a prompt is shown; a PIN prompt
                    // wins over a key prompt. Example: SchlPflicht is set, there is no mobile
                    // device, and "5" is typed for a waiter without a PIN. The result is
                    // "Schlüssel?" and false.
                    if ((Globals.StammDaten.SchlPflicht || kell_pin) && !bForceDefault)
                    {
                        string debug_line = Globals.StammDaten.SchlPflicht ? "SchlPflicht, ":"";
                        debug_line += kell_pin ? "Pin erforderlich, ":"";
                        debug_line += bForceDefault ? "Kein gültiges Kennwort, " : "";
                        debug_line += "Eingabe: \"" + DisplayR + "\"";
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "", debug_line, "", null, "", "", "", "", "");
                        BedienerAbmelden(true);

                        if (kell_pin) 
                            this.DisplayR = "Pin?";
                        else if (Globals.StammDaten.SchlPflicht)
                            this.DisplayR = "Schlüssel?";
                        return false;
                    }
                }
            }

            // Without typed input, the BEDIENER or ENTER key simply signs the current waiter off.
            // After a fixed key, KeyID is FIX_BEDIENER, so that path goes on past this point.
            if (!bZiffMode)
            {
                if (KeyID == KEY.ID.BEDIENER || KeyID == KEY.ID.ENTER)
                {
                    BedienerAbmelden(true);
                    return true;
                }
            }
            bZiffMode = false;
            ClearDisplay("");

            // Selecting the waiter who is already signed in only refreshes the price level and the
            // start page.
            if (BedNum == nBediener)
            {
                SetPreisebene(Globals.StammDaten.getStammKellner(nBediener, false, true), false);
                bStartSeite = true;
                nStartSeite = 0;
                return true;
            }

            // A waiter number of 0 can still arrive here from a password match, and it is treated
            // as a sign-off.
            if (nBediener == 0)
            {
                BedienerAbmelden(true);
                return true;
            }

            // An invalid waiter leaves TestBediener's message on the display. The previous waiter
            // stays signed in, because the sign-off only happens after this check.
            stammKellner = TestBediener(nBediener, ref this.DisplayR);
            if (StammBediener.IsNullOrEmpty(stammKellner))
            {
                Globals.AktivLog.Write(logPlatz, VK, strLogAktion, this.DisplayR + " - Ungültiger Bediener", stammKellner, "", null, "", "", "", "", "");

                return false;
            }

            // Only after the new waiter has been checked is the previous one signed off.
            // Billing-type and CHEF-type waiters are not signed on; strSwitchPanel names the panel
            // to switch to instead.
            BedienerAbmelden(true);
            if (stammKellner.schlTyp == StammBediener.SchlTyp.Abrechnung)
            {
                strSwitchPanel = "panelAbr";
                return true;
            }
            else if (stammKellner.schlTyp == StammBediener.SchlTyp.CHEF)
            {
                strSwitchPanel = "panelProg";
                return true;
            }

            // Normal waiters sign on without a forced default. preisArtExklusiv is saved right
            // after sign-on and put back once the area or list has been loaded.
            BedienerAnMelden(nBediener, false);

            // T300: Preisebene
            PreisArt exklusivOld = preisArtExklusiv;

            // Hole Default Bereich
            Bereich bereichDefault = stammKellner.getDefaultBereich(StammBediener.DefArt.defBereich);
            // In a bar default area, Kel is set to this waiter, so the search below only matches
            // this waiter's own bar receipts.
            if (bereichDefault.IsBar)      // nur Bar
                bereichDefault.Kel = BedNum;        // Kellner darf nur seinen eigenen finden!

            // If the default area has open List-status bons, it becomes the current area and is
            // loaded. Otherwise, KB_AKTBEREICH loads the area set during sign-on. Failing that,
            // ShowListe shows the default area, filtered to BedNum when bNurEigene holds, or to 0
            // when it does not.
            if (!bereichDefault.IsEmpty)
            {
                var search = Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereichDefault);
                var list = new BonListe(search, false, false);
                if (list.Count > 0)
                {
                    bereich = bereichDefault;
                    Bediener_ladeBereich();

                    preisArtExklusiv = exklusivOld;
                    return true;
                }
            }

            if (stammKellner.KB_AKTBEREICH)
            {
                Bediener_ladeBereich();
            }
            else
            {
                ShowListe(stammKellner.defBereich, stammKellner.bNurEigene(stammKellner.defBereich) ? BedNum : 0, false, ZahlArt.none);
            }

            preisArtExklusiv = exklusivOld;
            return true;
        }

        // --------------------------------------------------------------
        // --------------------------------------------------------------

        // variable Bediener
        private void VarBediener_setTasteValue(StammTaste taste, int nValue)
        {
            // Writes the waiter number into the key and saves that key's layout section, mobile or
            // local depending on bIsMobile. A value of 0 frees the key.
            taste.Value = nValue;
            Globals.StammDaten.Save(taste.Section(bIsMobile ? LayoutFilter.mobile : LayoutFilter.local));
        }

        // hier muss über das "BEDIENER" entschieden werden
        private bool VarBediener_testTasteVorhanden(int nBediener)
        {
            // Searches both key sections for another variable waiter key that already holds
            // nBediener. A match on the pressed key itself is ignored. In the section built with
            // true, that happens when the index equals KeyNum and KeyIsZiff is set. In the section
            // built with false, it happens when the index equals KeyNum and KeyIsZiff is not set.
            StammTaste taste = new StammTaste(0, true);
            ProgListElement pListel = Globals.StammDaten.getProgListElement(taste.Section(bIsMobile ? LayoutFilter.mobile : LayoutFilter.local));
            if (pListel != null)
                foreach (IStamm stamm in pListel.Daten)
                {
                    if (stamm.Value == nBediener && ((StammTaste)stamm).KeyID == KEY.ID.VAR_BEDIENER)
                        if (stamm.Index != this.KeyNum || ! KeyIsZiff)
                            return true;
                }

            taste = new StammTaste(0, false);
            pListel = Globals.StammDaten.getProgListElement(taste.Section(bIsMobile ? LayoutFilter.mobile : LayoutFilter.local));
            if (pListel != null)
                foreach (IStamm stamm in pListel.Daten)
                {
                    if (stamm.Value == nBediener && ((StammTaste)stamm).KeyID == KEY.ID.VAR_BEDIENER)
                        if (stamm.Index != this.KeyNum || KeyIsZiff)
                            return true;
                }

            return false;
        }

        // hier muss über das "BEDIENER" entschieden werden
        private bool VarBediener_testTasteBelegt(StammTaste taste, int nVal)
        {

            // Assigning the same waiter again is allowed. Otherwise the key's current waiter is
            // checked for open List-status bons in their default area, or in a bar area with their
            // number when no default exists. Example: the key holds waiter 4 with open bar
            // receipts, and waiter 6 is typed. The result is "Einträge vorhanden" and false. A key
            // with Value 0 passes.
            if (taste.Value > 0 && taste.Value == nVal)
                return true;

            // Aktueller Bediener
            StammBediener bediener = TestBediener(taste.Value, ref this.DisplayR);
            if (!StammBediener.IsNullOrEmpty(bediener))
            {
                Bereich bereich = bediener.getDefaultBereich(StammBediener.DefArt.defBereich); // onlyDEFAULT

                if (bereich.IsEmpty)      // nur Bar
                    bereich = new Bereich(BereichArt.BAR, bediener.Value);

                BonListe bl = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, bereich), false, true);

                if (bl.Count > 0)
                {
                    this.DisplayR = "Einträge vorhanden";
                    return false;
                }
            }
            return true;
        }

        // bereich wird offensichtlich noch nicht vorher bei dieser Variablen belegt.
        // BedNum aber schon

        void VarBediener_ladeBereich()
        {
            // Holen Bereich, wg Splitbon möglichkeit
            if (bereich.IsEmpty && BedNum > 0)
            {
                // An empty area is filled from the signed-in waiter's auto default, and an area
                // that is already set is kept. Bediener_ladeBereich then loads the bons of
                // whichever area results.
                StammBediener bediener = TestBediener(BedNum, ref this.DisplayR);
                if (!StammBediener.IsNullOrEmpty(bediener))
                {
                    bereich = bediener.getDefaultBereich(StammBediener.DefArt.auto);
                }
            }
            Bediener_ladeBereich();
        }

        public bool VarBediener_getDefault(out Bereich defBereich)
        {
            // defBereich is always set. It stays an empty Bereich and the method returns false
            // when BedNum is not a valid waiter. Taste_VarBediener ignores the return value and
            // copies the area either way.
            defBereich = new Bereich();
            StammBediener bediener = TestBediener(BedNum, ref this.DisplayR);
            if (!StammBediener.IsNullOrEmpty(bediener))
            {
                defBereich = bediener.getDefaultBereich(StammBediener.DefArt.auto);
                return true;
            }
            return false;
        }

        // Variable  Bediener:
        // Falls nichts am Display
        // Baut Taste im Mobil mit/ohne Kellner auf oder löscht Bedienertaste

        // Falls Bediener an Kasse:

        // #########  Nur der letzte(nach Kellner) an der Kasse kann die Taste neu beladen.

        // VarBediener
        public bool Taste_VarBediener()
        {
            if (!Globals.IsPlus())
                return keineLizenz();

            DisplayExtClear();

            if (!bIsListeValid)
                BonList.Items.Clear();

            string strLogAktion = "Taste_VarBediener (" + Enum.GetName(typeof(KEY.ID), KeyID) + ")";

            // Get
            StammTaste taste = getStammTaste();
            if (!gueltigeTaste(taste, strLogAktion))
                return false;

            // A valid receipt in the current list is parked first. An empty or bar area is
            // replaced by the waiter's default, with bar areas limited to BedNum. The receipt is
            // then saved and the list cleared.
            if (bIsListeValid)
            {
                if (bereich.IsEmpty || bereich.IsBar)      // nur Bar
                {
                    Bereich defBereich;
                    VarBediener_getDefault(out defBereich);

                    if (defBereich.IsBar)
                        defBereich.Kel = BedNum;        // Kellner darf nur seinen eigenen finden!

                    bereich.Copy(defBereich);
                }
                SaveBereich(false);
                BonList.Items.Clear();
                bIsListeValid = false;
            }

            int nKassKellner = -1;
            StammBediener cKellner = null;

            if (bZiffMode)
            {
                // The typed number is read first. A password match greater than 0 then replaces it
                // and sets bForce. bForce waives the PIN requirement below.
                if (!int.TryParse(DisplayR, out nKassKellner))
                {
                    nKassKellner = -1;
                }
                Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("TryParse({0}) --> {1}", DisplayR, nKassKellner), null, "", null, "", "", "", "", "");

                bool bForce = false;
                if (bZiffMode) // password suche
                {
                    int n2Bedien = Globals.StammDaten.getKellnerFromPassword(DisplayR, true, true);
                    if (n2Bedien > 0)
                    {
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, "Kellner aus Password", n2Bedien, "", null, "", "", "", "", "");
                        nKassKellner = n2Bedien;
                        bForce = true;
                    }
                }

                bZiffMode = false;
                // Feststellen ob Bediener schon zugeordnet
                ClearDisplay("");

                // Typing the number that is already on the key counts as no input (-1). Control
                // then falls through to the sign-on or sign-off based on the key value below.
                if (taste.Value > 0 && nKassKellner > 0 && taste.Value == nKassKellner)
                    nKassKellner = -1;

                // To assign a new waiter, all of these must hold: the waiter is valid, no other
                // key holds them, the key's current waiter has no open receipts, and any PIN was
                // given through a password. Then a different signed-in waiter is signed off, the
                // key is stored, and the new waiter signs on with a forced default and their area.
                if (nKassKellner > 0) // Neue Zest einlesen
                {
                    cKellner = TestBediener(nKassKellner, ref this.DisplayR);
                    if (StammBediener.IsNullOrEmpty(cKellner))
                    {
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, this.DisplayR + " Ungültiger Bediener", cKellner, "", null, "", "", "", "", "");
                        return false;
                    }

                    if (VarBediener_testTasteVorhanden(nKassKellner))
                    {
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("{0}Taste: {1} - {2} es gibt bereits eine Zuordnung ", KeyIsZiff ? "Ziff" : "", KeyNum, taste.Value), nKassKellner, "", null, "", "", "", "", "");
                        this.DisplayR = "Zuordnung bereits vorhanden";
                        return false;
                    }

                    if (!VarBediener_testTasteBelegt(taste, nKassKellner))
                        return false;

                    if (cKellner.KB_PIN && !bForce)
                    {
                        Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("{0}Taste: {1} - {2} Bediener braucht einen Pin ", KeyIsZiff ? "Ziff" : "", KeyNum, taste.Value), nKassKellner, "", null, "", "", "", "", "");
                        this.DisplayR = "Pin?";
                        return false;
                    }

                    if (BedNum > 0 && BedNum != nKassKellner)
                    {
                        BedienerAbmelden(true);
                    }

                    VarBediener_setTasteValue(taste, nKassKellner);
                    BedienerAnMelden(nKassKellner, true);
                    VarBediener_ladeBereich();
                    return true;
                }
                else if (nKassKellner == 0)  // Register auf Mobil freigegeben
                {
                    // Typing 0 releases the key, but only if the key is assigned and its waiter
                    // has no open receipts. The key value is then saved as 0 and the current
                    // waiter is signed off.
                    if (taste.Value == 0)
                        return true;

                    if (!VarBediener_testTasteBelegt(taste, nKassKellner))
                        return false;
                    this.DisplayR = "Taste frei gegeben";
                    Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("{0}Taste: {1} - {2} Zuordnung loeschen ", KeyIsZiff ? "Ziff" : "", KeyNum, taste.Value), nKassKellner, "", null, "", "", "", "", "");
                    VarBediener_setTasteValue(taste, nKassKellner);

                    BedienerAbmelden(true);
                    return true;
                }
            }

            // An unassigned key pressed without input binds to the waiter who is signed in, unless
            // that waiter already has another key. With no waiter signed in, it returns false.
            // After binding, BedNum equals the key value, so the next step signs that waiter off.
            if (taste.Value == 0)
            {
                if (BedNum == 0)
                    return false;

                if (VarBediener_testTasteVorhanden(BedNum))
                {
                    Globals.AktivLog.Write(logPlatz, VK, strLogAktion, string.Format("{0}Taste: {1} - {2} es gibt bereits eine Zuordnung ", KeyIsZiff ? "Ziff" : "", KeyNum, taste.Value), BedNum, "", null, "", "", "", "", "");
                    this.DisplayR = "Zuordnung vorhanden";
                    return false;
                }

                VarBediener_setTasteValue(taste, BedNum);
            }

            // Wenn derzeitiger Bediener gleich wie Varibalientaste, abmeldezeit
            if (BedNum == taste.Value)
            {
                BedienerAbmelden(true);
                return true;
            }

            // Otherwise the key's waiter signs on with a forced default and their area is loaded.
            // If that gave no valid receipt, ShowListen shows the bar lists for BedNum, using the
            // key's BEREICH_LISTE flag, or true when the key is null.
            BedienerAnMelden(taste.Value, true);

            VarBediener_ladeBereich();
            if (!bIsListeValid)
            {
                ShowListen(BedNum, BereichArt.BAR, false, taste?.BEREICH_LISTE ?? true, ZahlArt.none);
            }
            return true;
        }


        /// <summary>
        /// For a valid waiter, the price level is reapplied, the current area is recorded as the
        /// waiter's active area, and the data is saved. In every case, the bar lists for BedNum are
        /// shown and a non-empty disp replaces the display text. The method always returns true.
        /// </summary>
        bool ExitBereich(StammTaste taste, string disp, StammBediener bediener)
        {
            if (!StammBediener.IsNullOrEmpty(bediener))
            {
                SetPreisebene(bediener, false);
                bediener.setAktbereich(bereich);
                Globals.StammDaten.Save("Bediener");
            }
            ShowListen(BedNum, BereichArt.BAR, false, taste?.BEREICH_LISTE ?? true, ZahlArt.none);
            if (!string.IsNullOrEmpty(disp))
                DisplayR = disp;
            return true;
        }
    }
}
