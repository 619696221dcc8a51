/*
 * Builds receipt and settlement printouts as XML text in plain strings, ending each output line
 * with a carriage return. SpartenAbr2XML turns the Bon rows of a department settlement into a
 * spartenabrechnung document, or one chunk of it, and uses SpartenZeile and SpartenSummeXML for
 * repeated blocks. GenerateBonXML turns the Bon rows of one receipt into an einzelbon document
 * with a header and a beleg section. It takes visibility and labels from the StammDrucker settings
 * and totals from a Beleg built from the same rows. Many text values pass through repl or
 * SecurityElement.Escape before they are written, while some values are inserted as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Kassa {
   /// <summary>
   /// Has only static members and no fields, so each call builds a new string from its arguments
   /// and from values read through Globals.
   /// </summary>
   public class BonDruckXML {
      /// <summary>
      /// Removes CR and LF so a value stays on one line, and escapes '&amp;', '&lt;' and '&gt;'. Other
      /// characters are written unchanged.
      /// </summary>
      private static string repl(string s) {
         return s.Replace("\n", "").Replace("\r", "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
      }
      /// <summary>
      /// Writes one sparten-summe block for the first row that is a SpaSum or AbrSum line whose
      /// Sparte equals the numeric value of typ. If no row matches, it returns an empty string, so
      /// the block is simply absent from the output.
      /// </summary>
      private static string SpartenSummeXML(BonListe bonList, Stamm.SPA typ) {
         string strRet = "";
         Bon b = bonList.Find((Bon b1) => {
            return
               (b1.ZeileArt == Bon.Zeile.SpaSum || b1.ZeileArt == Bon.Zeile.AbrSum) && 
               b1.Sparte == (int)typ;
         });
         if (b != null) {
            strRet += "\t<sparten-summe>\r";
            strRet += "\t\t<typ>" + Enum.GetName(typeof(Stamm.SPA), (int)typ) + "</typ>\r";
            strRet += "\t\t<betrag>" + helper.Ziff2Komm(b.BetragGesamt, ',') + "</betrag>\r";
            strRet += "\t</sparten-summe>\r";
         }
         return strRet;
      }
      /// <summary>
      /// Writes one department row under the caller's tag name. The number is Sparte + 1, so Sparte
      /// 0 appears as nummer 1. The amounts go through helper.Ziff2Komm with ',' and the text
      /// through repl.
      /// </summary>
      private static string SpartenZeile(string strTag, Bon b) {
         return 
            "\t<" + strTag + ">\r" +
            string.Format("\t\t<nummer>{0}</nummer>\r", (b.Sparte + 1)) +
            "\t\t<text>" + repl(b.Text) + "</text>\r" +
            "\t\t<mwst>" + helper.Ziff2Komm(b.MWST, ',') + "</mwst>\r" +
            "\t\t<mwst-typ>" + Enum.GetName(typeof(MwstTyp), b.mwstTyp) + "</mwst-typ>\r" +
            "\t\t<betrag>" + helper.Ziff2Komm(b.BetragGesamt, ',') + "</betrag>\r" +
            "\t</" + strTag + ">\r";
      }
      /// <summary>
      /// nNext decides which frame is written around the beleg element: 0 writes the XML prolog,
      /// header and closing root tag, 1 writes only the prolog and header, 3 writes only the
      /// closing root tag, and any other value writes neither. Chunks from calls with 1, then
      /// others, then 3 can be concatenated into one document.
      /// </summary>
      public static string SpartenAbr2XML(BonListe bonList, string strZeitraum, string strBelegDatum, int nNext) {
         string              strRet = "";

         if (nNext == 0 || nNext == 1) {
            strRet =                "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>\r";
            strRet +=               "<spartenabrechnung>\r";
            strRet +=               "<header>\r";
            strRet += "\t<erstellungs-datum>" + string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now) + "</erstellungs-datum>\r";
            strRet += "\t<erstellungs-zeitraum>" + strZeitraum + "</erstellungs-zeitraum>\r";
            // Empty or null print header lines are skipped, so only filled lines become ueb
            // elements.
            foreach (string s in Globals.DruHead) {
               if (!string.IsNullOrEmpty(s)) {
                  strRet += "\t<ueb>" + repl(s) + "</ueb>\r";
               }
            }

            // A missing UID or till ID still produces an empty element, so the element is present
            // in every header.
            if (string.IsNullOrEmpty(Globals.StammDaten.UID_Nummer))
               strRet += "\t<uid />\r";
            else
               strRet += "\t<uid>" + Globals.StammDaten.UID_Nummer + "</uid>\r";

            if (string.IsNullOrEmpty(Globals.StammDaten.KassenID))
               strRet += "\t<kassa-id />\r";
            else
               strRet += "\t<kassa-id>" + Globals.StammDaten.KassenID + "</kassa-id>\r";

            strRet +=               "</header>\r";
         }
         // The datum attribute is added only when the caller passes a date text; that text is
         // inserted without escaping.
         if (string.IsNullOrEmpty(strBelegDatum)) {
            strRet +=               "<beleg>\r";
         }
         else {
            strRet +=               "<beleg datum=\"" + strBelegDatum + "\">\r";
         }

         // beleg-datum comes from the first BonEnde row and is left out entirely when the list has
         // none.
         Bon b = bonList.Find((Bon b1) => {
            return b1.ZeileArt == Bon.Zeile.BonEnde;
         });
         if (b != null) {
            strRet += "\t<beleg-datum>" + string.Format("{0:dd.MM.yyyy HH:mm}", b != null ? b.BelegDatumUhrzeit : DateTime.Now) + "</beleg-datum>\r";
         }

         // The ?. guards against FindAll returning null; info rows with empty text are skipped.
         bonList.FindAll((Bon b1) => {
            return b1.ZeileArt == Bon.Zeile.Info;
         })?.ForEach((Bon bo) => {
            if (!string.IsNullOrEmpty(bo.Text))
               strRet += "\t<info>" + repl(bo.Text) + "</info>\r";
         });
         bonList.FindAll((Bon b1) => {
            return b1.ZeileArt == Bon.Zeile.Head;
         })?.ForEach((Bon bo) => {
            strRet +=            "\t<head>\r";
            strRet += "\t\t<text>" + repl(bo.Text) + "</text>\r";
            strRet += string.Format("\t\t<beleg>{0}</beleg>\r", bo.BelegNummer);
            strRet += string.Format("\t\t<bediener>{0}</bediener>\r", bo.Bediener);
            strRet +=            "\t</head>\r";
         });
         bonList.FindAll((Bon b1) => {
            return b1.ZeileArt == Bon.Zeile.Filter;
         })?.ForEach((Bon bo) => {
            // Because && binds tighter than ||, a filter row is written when its text is non-empty
            // and Bediener is 0 or less, or when its text does not contain "Bediener".
            if (!string.IsNullOrEmpty(bo.Text) && bo.Bediener <= 0 || !bo.Text.Contains("Bediener")) {
               strRet += "\t<filter>" + repl(bo.Text) + "</filter>\r";
            }
         });
         bonList.FindAll((Bon b1) => {
            return b1.ZeileArt == Bon.Zeile.Text;
         })?.ForEach((Bon bo) => {
            if (!string.IsNullOrEmpty(bo.Text)) 
               strRet += "\t<text>" + repl(bo.Text) + "</text>\r";
         });
         // Fills the tax, payment and voucher lists from the same rows; these three outputs feed
         // the steuer-item, zahlart and gutschein blocks further down.
         AbrSparte.prepareDruckZahlarten(bonList, true, out SteuerItemList tmpSteuerList, out ZahlArtItemList tmpZahlArtList, out ZahlArtItemList tmpGutscheinList);

         // Only SpaZeile rows with a Sparte from 0 up to but not including Stamm.MAXSPARTE are
         // listed. OrderBy is stable, so rows with the same Sparte keep their list order.
         BonListe bonSparten = bonList.FindAll((Bon b1) => {
            return b1.Sparte >= 0 && b1.Sparte < Stamm.MAXSPARTE && b1.ZeileArt == Bon.Zeile.SpaZeile;
         });
         if (bonSparten != null)
            bonSparten.Bons.OrderBy((Bon b1) => b1.Sparte).ToList().ForEach((b1) => {
               strRet += SpartenZeile("sparte", b1);
            });

         BonListe bonKasse = bonList.FindAll((Bon b1) => {
            return b1.Sparte >= 0 && b1.Sparte < Stamm.MAXSPARTE && b1.ZeileArt == Bon.Zeile.SpaKassa;
         });
         if (bonKasse != null)
            bonKasse.Bons.OrderBy((Bon b1) => b1.Sparte).ToList().ForEach((b1) => {
               strRet += SpartenZeile("sparte-sonstige", b1);
            });

         // Tax items are ordered by type first and then by rate, independent of the order
         // prepareDruckZahlarten produced.
         tmpSteuerList.OrderBy((b1) => b1.Typ).ThenBy((b1) => b1.MWST).ToList().ForEach((ste) => {
            strRet += "\t<steuer-item art=\"" + ste.strBarTyp + "\">\r";
            strRet += "\t\t<mwst>" + helper.Ziff2Komm(ste.MWST, ',') + "</mwst>\r";
            strRet += "\t\t<mwst-typ>" + Enum.GetName(typeof(MwstTyp), ste.Typ) + "</mwst-typ>\r";
            strRet += "\t\t<steuer>" + helper.Ziff2Komm(ste.Steuer, ',') + "</steuer>\r";
            strRet += "\t\t<netto>" + helper.Ziff2Komm(ste.Netto, ',') + "</netto>\r";
            strRet += "\t\t<brutto>" + helper.Ziff2Komm(ste.Brutto, ',') + "</brutto>\r";
            strRet += "\t</steuer-item>\r";
         });

         // The summary blocks always appear in this fixed order; each one is omitted when no
         // matching sum row exists.
         strRet += SpartenSummeXML(bonList, Stamm.SPA.SUMVERKAUF);
         strRet += SpartenSummeXML(bonList, Stamm.SPA.SUMKASS);
         strRet += SpartenSummeXML(bonList, Stamm.SPA.ENDSUM);
         strRet += SpartenSummeXML(bonList, Stamm.SPA.STORNO);
         strRet += SpartenSummeXML(bonList, Stamm.SPA.HAUS);
         strRet += SpartenSummeXML(bonList, Stamm.SPA.TRAINING);

         // The payment items are added one by one to a new list through AddItem(z, true), and that
         // list, not tmpZahlArtList, is what gets written.
         ZahlArtItemList zaHlp = new ZahlArtItemList();
         tmpZahlArtList.ForEach((z) => zaHlp.AddItem(z, true));
         zaHlp.ForEach((ZahlArtItem zi) => {
            strRet +=                  "\t<zahlart>\r";
            strRet += "\t\t<text>" + repl(zi.Text) + "</text>\r";
            strRet += "\t\t<typ>" + Enum.GetName(typeof(ZahlArt), zi.zahlArt) + "</typ>\r";
            strRet += "\t\t<betrag>" + helper.Ziff2Komm(zi.Betrag, ',') + "</betrag>\r";
            strRet +=                  "\t</zahlart>\r";
         });

         bonList.FindAll((Bon b1) => {
             return b1.ZeileArt == Bon.Zeile.TextMono;
         })?.ForEach((Bon bo) => {
             // splitProt gives a left and a right part. The loop pads with spaces to 60
             // characters: parts of 20 and 8 characters get 32 spaces. When both parts together
             // already reach 60 characters, no space is added. The text is not passed through
             // repl.
             ECR_Base.splitProt(bo.Text, out string strP1, out string strP2);
             string strZeile = strP1;
             for (int n = 0; n < (60 - strP1.Length - strP2.Length); n++)
                 strZeile += " ";
             strZeile += strP2;
             strRet += "\t<zeile typ=\"ECR\">" + strZeile + "</zeile>\r";
         });

         tmpGutscheinList.ForEach((ZahlArtItem zi) => {
            strRet +=                "\t<gutschein>\r";
            strRet += "\t\t<text>" + repl(zi.Text) + "</text>\r";
            strRet += "\t\t<betrag>" + helper.Ziff2Komm(zi.Betrag, ',') + "</betrag>\r";
            strRet +=                "\t</gutschein>\r";
         });
         string strQR = "";
         Bon bonEnde = bonList.Find((Bon b1) => {
            return b1.ZeileArt == Bon.Zeile.BonEnde;
         });
         // The ?. makes the comparison false when there is no BonEnde row, so a QR code is
         // produced only for an end row with a positive receipt number.
         if (bonEnde?.BelegNummer > 0) {
            strQR = bonEnde.QR(CODIERUNG.Base64);
         }
         if (!string.IsNullOrEmpty(strQR))
            strRet += "\t<qr-code>" + strQR + "</qr-code>\r";
         else
            strRet += "\t<qr-code />\r";

         strRet +=               "</beleg>\r";

         // Closes the root only for a single-call document (0) or for the final chunk (3).
         if (nNext == 0 || nNext == 3) {
            strRet +=            "</spartenabrechnung>\r";
         }
         return strRet;
      }
      /// <summary>
      /// Returns an empty string for visible elements and a visible="false" attribute otherwise, so
      /// hidden values are still present in the XML.
      /// </summary>
      private static string     strVis(bool bVis) {
         return bVis ? "" : " visible = \"false\"";
      }
      /// <summary>
      /// Writes a generic zeile element. The zeile attribute appears only for nZeile above 0 and
      /// typ only for a non-empty strTyp. Label and values are escaped with SecurityElement.Escape.
      /// </summary>
      private static string     strZeile(string strTabs, bool bVis, int nZeile, string strTyp, string strLabel, string strWert) {
         string strRet = strTabs + "<zeile" + 
            strVis(bVis) + 
            (nZeile > 0 ? " zeile=\"" + nZeile.ToString() + "\"" : "") + 
            (strTyp.Length > 0 ? " typ=\"" + strTyp + "\"" : "") + ">\r";

         // The separators are "/@" and the two characters backslash and n, not a newline. A value
         // such as "A/@B" gives two wert elements, and empty pieces are dropped.
         string[] astrWert = strWert.Split(new string[] {   "/@", "\\n" },
                                            StringSplitOptions.RemoveEmptyEntries);

         if (!string.IsNullOrEmpty(strLabel)) {
            strRet +=   strTabs + "\t<label>" + System.Security.SecurityElement.Escape(strLabel) + "</label>\r";
         }
         else {
            strRet +=   strTabs + "\t<label />\r";
         }

         // A non-empty value made only of separators yields no pieces, so neither wert nor the
         // empty wert element is written.
         if (!string.IsNullOrEmpty(strWert)) {
            foreach(string s in astrWert) 
               strRet +=   strTabs + "\t<wert>" + System.Security.SecurityElement.Escape(s) + "</wert>\r";
         }
         else {
            strRet +=   strTabs + "\t<wert />\r";
         }
         strRet += "</zeile>\r";
         return strRet;
      }
      /// <summary>
      /// Writes the header first and then returns early in four cases: a single text-only row, rows
      /// with no printable data, null or start receipts, and list receipts. Only ordinary sales
      /// receipts reach the positions, sums, payments, QR and footer part.
      /// </summary>
      public static string GenerateBonXML(BonListe bonList, StammDrucker dru) {
         string strRet           = "";
         // With the short print setting, position rows and the summen block are left out, but
         // positions are still counted for the later checks.
         bool   bKeinBody        = dru.DRUCK_BON_KURZ;
         bool   bNetto           = Globals.StammDaten.sysNetto;
         // One counter numbers the bonkopf lines and the following numbered header lines in
         // sequence, starting at 1.
         int    nZeile           = 1;

         bool bNurText = bonList.Find((Bon b1) => {
            return b1.bonArt == Bon.BonArt.Text;
         }) != null;
         bool bMultiBon = false;
         bool bBonListe = false;
         // A Liste row marks the receipt as both a list and a multi-receipt; a List line alone
         // marks only a multi-receipt. Either one suppresses receipt number, taxes, payments, QR
         // and footer.
         if (bonList.Find((b) => b.bonArt == Bon.BonArt.Liste) != null)
            bMultiBon = bBonListe = true;
         if (bonList.Find((Bon b1) => {
            return b1.ZeileArt == Bon.Zeile.List;
         }) != null)
            bMultiBon = true;
         // The Beleg is built from all rows and supplies headBon, endBon, the sums, the tax list,
         // the payment list and the given or cash-back amounts used below.
         Beleg bon = new Beleg (-2, Globals.StammDaten.sysNetto);
         bon.Add (bonList.Bons, ZahlArt.none, true);

         strRet +=               "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>\r";
         strRet +=               "<einzelbon>\r";

         //HEADER   ---------------------------------------------------------------
         strRet +=                  "\t<header>\r";
         strRet += strZeile(        "\t\t", true, 0, "erstellungs-datum", "Datum", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now));
         string strCenter = dru.KopfCenter ? " align = \"center\" " : "";
         strRet +=               "\t\t<bonkopf" + strVis(dru.BonKopf) + strCenter + ">\r";
         foreach (string s in Globals.DruHead) {
            if (!string.IsNullOrEmpty(s)) {
               strRet +=         string.Format("\t\t<ueb zeile=\"{0}\">{1}</ueb>\r", nZeile++, repl(s));
            }
         }
         if (dru.HeadLine1.Length > 0) {
            // "?" in a head line is turned into the two characters backslash and n. Here it goes
            // through repl, so it stays literal inside one ueb element and is not split.
            strRet +=            string.Format("\t\t<ueb zeile=\"{0}\">{1}</ueb>\r", nZeile++, repl(dru.HeadLine1.Replace("?", "\\n")));
         }
         if (dru.HeadLine2.Length > 0) {
            strRet +=            string.Format("\t\t<ueb zeile=\"{0}\">{1}</ueb>\r", nZeile++, repl(dru.HeadLine2.Replace("?", "\\n")));
         }
         // UID and till ID are always written, but they are hidden when empty.
         strRet += strZeile(        "\t\t", !string.IsNullOrEmpty(Globals.StammDaten.UID_Nummer),
                                    nZeile++, "uid", "UID Nr.", Globals.StammDaten.UID_Nummer);
         strRet += strZeile(        "\t\t", !string.IsNullOrEmpty(Globals.StammDaten.KassenID),
                                    nZeile++, "kassaid", "Kassa ID", Globals.StammDaten.KassenID);
         strRet +=                  "\t\t</bonkopf>";
         // A receipt consisting of exactly one text row ends after its text; no beleg section is
         // written.
         if (bNurText && bonList.Count == 1) {
            Bon bonText = bonList[0];
            if (!string.IsNullOrEmpty(bonText.Text)) {
               strRet +=            "\t<text>" + repl(bonText.Text) + "</text>\r";
            }
            strRet +=               "</header>\r";
            strRet +=               "</einzelbon>\r";
            return strRet;
         }
         // When no row is a PLU, Sparte, start, null or text row, the document contains only the
         // header and "Keine Daten".
         if (bonList.Find((b) => {
            return b.TPLU_RC || b.TSPA_RC || b.bonArt == Bon.BonArt.Start || b.bonArt == Bon.BonArt.Null || b.bonArt == Bon.BonArt.Text;
         }) == null) {
            strRet +=            "\t<text>Keine Daten</text>\r";
            strRet +=               "</header>\r";
            strRet +=               "</einzelbon>\r";
            return strRet;
         }
         if (bon.headBon.Bediener > 0) {
            // Shows the operator number and the display name looked up for it, joined as "number -
            // name"; the line is written only for a number above 0.
            strRet += strZeile(  "\t", true, nZeile++, "bediener", "Bediener",
               string.Format("{0} - {1}", bon.headBon.Bediener, Globals.StammDaten.getStammKellnerDisplay(bon.headBon.Bediener)));
         }

         if (!bon.headBon.bereich.IsEmpty) {
            strRet += strZeile(        "\t", dru.BereichNr, nZeile++,
               "bereich", bon.headBon.bereich.strArt, bon.headBon.bereich.Name);
         }
         if (bonList.Find((b) => { return b.TRAIN_RC; }) != null) {
            strRet +=            "\t<training>" + BonDruck.strTraining + "</training>\r";
         }
         else {
            strRet +=            "\t<training />\r";
         }
         if (bonList.Find((b) => { return b.TSTOR_RC; }) != null) {
            strRet +=             "\t<storno>" + BonDruck.strStorno + "</storno>\r";
         }
         else {
            strRet +=             "\t<storno />\r";
         }
         strRet += strZeile(        "\t", dru.BonDatum, nZeile++,
            "datum", "Datum", string.Format("{0:dd.MM.yyyy HH:mm}", bon.headBon.BelegDatumUhrzeit));
         if (!bMultiBon) {
            // The receipt number appears only on single receipts that have a receipt or invoice
            // number above 0.
            if (bon.headBon.BelegNummer > 0 || bon.headBon.ReNummer > 0) {
               if (!bBonListe) {
                  strRet += strZeile("\t", dru.BonNummer, nZeile++,
                     "belegnr", bon.headBon.strBelegTxt, bon.headBon.strBelegNum);
               }
            }
         }
         if (bBonListe) {
            strRet +=                  "\t<text>" + repl(bon.headBon.bereich.Name) + " Liste</text>\r";
         }
         int nInfo = 1;
         // Null entries are skipped; rows of any kind other than these five produce nothing here.
         bonList.HeadBons().ForEach((bonHead) => {
            if (bonHead == null) return;
            if (bonHead.ZeileArt == Bon.Zeile.Head) {
               strRet +=         "\t<text>" + repl(bonHead.Text) + "</text>\r";
            }
            else if (bonHead.ZeileArt == Bon.Zeile.Info) {
               // "Referenz:" is written as a line of its own. Substring(10) also skips the
               // character after the colon, so "Referenz: 123" gives "123"; "Referenz:" alone gives
               // an empty line.
               if (bonHead.Text.StartsWith("Referenz:", StringComparison.InvariantCultureIgnoreCase)) {
                  // A Referenz line uses two info numbers: if it comes first, the label gets zeile
                  // 1, the value zeile 2, and the next info line zeile 3.
                  strRet += string.Format("\t<info zeile=\"{0}\">Referenz:</info>\r", nInfo);
                  nInfo++;
                  strRet += string.Format("\t<info zeile=\"{0}\">{1}</info>\r", nInfo, repl(bonHead.Text.Substring(Math.Min(10, bonHead.Text.Length))));
               }
               else {
                  strRet += string.Format("\t<info zeile=\"{0}\">{1}</info>\r", nInfo, repl(bonHead.Text));
               }
               nInfo++;
            }
            else if (bonHead.ZeileArt == Bon.Zeile.Adresse) {
               strRet+= strZeile("\t", true, 0, "adr", "Adresse", bonHead.Text);
            }
            else if (bonHead.ZeileArt == Bon.Zeile.Termin) {
               strRet += strZeile("\t", true, 0, "termin", "Termin", bonHead.Text);
            }
            else if (bonHead.ZeileArt == Bon.Zeile.Kunde) {
               // Unlike address and appointment lines, a customer line with empty text is left
               // out.
               if (bonHead.Text.Length > 0)
                  strRet += strZeile("\t", true, 0, "kunde", "Kunde", bonHead.Text);
            }
         });
         strRet +=               "</header>\r";

         // Beleg -------------------------------------------------------
         strRet +=               "<beleg>\r";
         // Unlike the settlement output, text rows here are written even when their text is empty.
         bonList.FindAll((Bon b1) => {
            return b1.ZeileArt == Bon.Zeile.Text;
         })?.ForEach((Bon bo) => {
            strRet += "\t<text>" + repl(bo.Text) + "</text>\r";
         });
         bool bNullbon = false;
         // Null and start receipts get a fixed text line. Any such row ends the document after
         // this loop, before positions or sums.
         bonList.FindAll((Bon b1) => {
            return b1.bonArt == Bon.BonArt.Null || b1.bonArt == Bon.BonArt.Start;
         })?.ForEach((Bon bo) => {
            bNullbon = true;
            if (bo.bonArt == Bon.BonArt.Null) {
               strRet +=            "\t<text>" + bo.NullBonText() + "</text>\r";
            }
            else {
               strRet +=            "\t<text>Start - Beleg</text>\r";
            }
            string str = bo.Text;
            // A QR block is written only for non-empty text that does not begin with "_R1-AT". The
            // backslash-n pairs in it are turned into "?".
            if (str.Length > 0 && !str.StartsWith("_R1-AT") && str.Length > 0) {
               strRet +=         "\t<QR-code" + strVis(dru.QR_Code) + " >\r" +
                                 "\t\t<QR>" + str.Replace("\\n", "?") + "</QR>\r";
               strRet += strZeile(  "\t\t", true, 0, "kassaid", "Kassa ID", bo.KassenID);
               strRet +=         "\t\t</QR-code>\r";
            }
         });
         if (bNullbon) {
            strRet +=            "</beleg>\r";
            strRet +=            "</einzelbon>\r";
            return strRet;
         }
         // Running total of the listed receipt amounts, net or gross according to bNetto; it is
         // formatted as the Summe line.
         long nSum = 0;
         if (bBonListe) {
            bonList.FindAll((Bon b1) => {
               return b1.bonArt == Bon.BonArt.Liste;
            })?.ForEach((Bon bo) => {
               string str = "";
               // A closed receipt shows its number. An open one shows its area name, prefixed with
               // "*" when the area has Kel, is not a bar and its master record sets
               // BEDIENER_EXTRA.
               if (!bo.TOFFEN_RC) {
                  str = bo.BelegNummer.ToString();
               }
               else {
                  if (bo.bereich.HasKel && !bo.bereich.IsBar) {
                     if (Globals.StammDaten.getStammBereich(bo.bereich.art)?.BEDIENER_EXTRA == true)
                        str = "*" + bo.bereich.Name;
                  }
                  if (string.IsNullOrEmpty(str)) {
                     str = bo.bereich.Name;
                  }
               }
               // The label pads the row text on the right to 10 characters, so "Tisch" becomes
               // "Tisch" plus five spaces, followed by a space and the number or name.
               strRet += strZeile("\t", true, 0,
                  "", string.Format("{0,-10} {1}", bo.Text, str), bo.strBetrag(bNetto));
               nSum += bo.Betrag(bNetto);
            });
            strRet += strZeile("\t", true, 0,
               "sum", "Summe", helper.Ziff2Komm(nSum, ','));
            strRet +=            "</beleg>\r";
            strRet +=            "</einzelbon>\r";
            return strRet;
         } 
         else {
            int nPositionen = 0;
            // Positions are PLU, Sparte or Beilage rows that are neither voucher nor till lines
            // and not marked KEIN_RKSV; those rows are written later in their own block.
            bonList.FindAll((Bon b1) => {
               return b1.ZeileArt != Bon.Zeile.Gutschein  && b1.ZeileArt != Bon.Zeile.Kassa && !b1.KEIN_RKSV_RC && (b1.TPLU_RC || b1.TSPA_RC || b1.TBEI_RC);
            })?.ForEach((Bon bo) => {
               // The count is kept even with the short print setting, because the total, signature
               // and QR checks below depend on it.
               nPositionen++;
               if (!bKeinBody) {
                  string strStk = "";
                  string strEIN = "";
                  // Quantity and unit are filled only for PLU and Beilage rows, and the unit falls
                  // back to "*" when the row carries none.
                  if (bo.TPLU_RC || bo.TBEI_RC) {
                     strStk = bo.strStk;
                     strEIN = bo.TEINHEIT_RC ? bo.Einheit : "*";
                  }
                  // nummer holds the raw Sparte value here, without the +1 that SpartenZeile adds.
                  strRet +=   "\t<zeile typ=\"position\">\r" +
                              "\t\t<typ>" + (bo.TPLU_RC ? "PLU" :
                                             (bo.TSPA_RC ? "SPARTE" :
                                             (bo.TBEI_RC ? "BEILAGE" : ""))) + "</typ>\r" +
                              "\t\t<nummer>" + (bo.TPLU_RC ? bo.Plu.ToString() : (bo.TSPA_RC ? bo.Sparte.ToString() : "")) +  "</nummer>\r" +
                              "\t\t<menge>" + (strStk) + "</menge>\r" +
                              "\t\t<einheit>" + strEIN + "</einheit>\r" +
                              "\t\t<mwst>\r" +
                              "\t\t\t<typ>" + Enum.GetName(typeof(MwstTyp), bo.mwstTyp) + "</typ>\r" +
                              "\t\t\t<steuer>" + helper.Ziff2Komm(bo.MWST, ',') + "</steuer>\r" +
                              "\t\t\t<betrag>" + helper.Ziff2Komm(bo.BetragMwst, ',') + "</betrag>\r" +
                              "\t\t</mwst>\r" +
                              "\t\t<text>" + repl(bo.Text) + "</text>\r" +
                              "\t\t<einzelpreis>" + (bo.TPLU_RC ? helper.Ziff2Komm(bo.VollEPreis, ',') : "") + "</einzelpreis>\r";
                  // The discount block appears only for single-item discounts above 0. The
                  // percentage is shown with a decimal comma only when RABATT_KOMMA is set.
                  if (bo.EINZEL_RABATT && bo.Rabatt > 0) {
                     strRet +=   "\t\t<rabatt>\r" +
                                 "\t\t\t<prozent>" + (bo.RABATT_KOMMA ? helper.Ziff2Komm(bo.Rabatt, ',') : bo.Rabatt.ToString()) + "</prozent>\r" +
                                 "\t\t\t<betrag>" + bo.strRabattBetrag(bNetto) + "</betrag>\r" +
                                 "\t\t</rabatt>";
                  }
                  // A discounted position shows its full amount, with the discount listed
                  // separately above; other positions show their plain amount.
                  strRet +=      "\t\t<betrag>" + helper.Ziff2Komm(bo.Rabatt > 0 ? bo.BetragVoll(bNetto) : bo.Betrag(bNetto), ',') + "</betrag>\r" +
                              "\t</zeile>\r";
               }
            });
            // ECR text rows are padded the same way as in the settlement and are written even with
            // the short print setting.
            bonList.FindAll((Bon b1) => {
               return b1.ZeileArt == Bon.Zeile.TextMono;
            })?.ForEach((Bon bo) => {
               ECR_Base.splitProt(bo.Text, out string strP1, out string strP2);
               string strZeile = strP1;
               for (int n = 0; n < (60 - strP1.Length - strP2.Length); n++)
                  strZeile += " ";
               strZeile += strP2;
               strRet += "\t<zeile typ=\"ECR\">" + strZeile + "</zeile>\r";
            });
            if (!bKeinBody) {
               // These rows are excluded from the positions above. Voucher and till rows become
               // label and amount lines here, and text rows are handled below.
               bonList.FindAll((b) => {
                  return b.KEIN_RKSV_RC || b.ZeileArt == Bon.Zeile.Gutschein || b.ZeileArt == Bon.Zeile.Kassa;
               })?.ForEach((b) => {
                  if (b.TPLU_RC || b.TSPA_RC) {
                     if (b.ZeileArt == Bon.Zeile.Gutschein || b.ZeileArt == Bon.Zeile.Kassa) {
                        string strText = "";
                        // For text like "Gutschein <A12>", the text becomes "Gutschein", dropping
                        // the character just before '<', and "<A12>" becomes a separate Nummer
                        // line. A '<' at the very start is not split.
                        if (b.Text.IndexOf('<') > 0 && b.Text.IndexOf('>') > b.Text.IndexOf('<')) {
                           strText = b.Text.Substring(0, b.Text.IndexOf('<') - 1);
                           string strNummer = b.Text.Substring(b.Text.IndexOf('<'));
                           strRet += strZeile("\t", true, 0,
                              b.ZeileArt == Bon.Zeile.Gutschein ? "gutschein" : "kassa", "Nummer", strNummer);
                        }
                        else {
                           strText = b.Text;
                        }
                        // A quantity above 1 is put in front of the text, as in "2 * Gutschein".
                        if (b.Stk > 1)
                           strText = b.strStk + " * " + strText;
                        strRet += strZeile("\t", true, 0,
                           b.ZeileArt == Bon.Zeile.Gutschein ? "gutschein" : "kassa", "", strText);
                        strRet += strZeile("\t", true, 0,
                           b.ZeileArt == Bon.Zeile.Gutschein ? "gutschein" : "kassa",
                           "Betrag",  b.strBetrag(bNetto));
                     }
                  }
                  // The filter above admits a text row only when it is marked KEIN_RKSV.
                  if (b.ZeileArt == Bon.Zeile.Text) {
                     strRet += strZeile("\t", true, 0, "text", "", b.Text);
                  }
               });
               strRet +=         "\t<summen>\r";
               // Both sum lines carry the label "Summe" and share the BonSumme visibility; one
               // holds the total and one the in-house sum.
               strRet +=          strZeile("\t\t", dru.BonSumme, 0, "sumtotal", "Summe", helper.Ziff2Komm(bon.SumRKSV.nSumTotal, ','));
               strRet +=          strZeile("\t\t", dru.BonSumme, 0, "sumhaus", "Summe", helper.Ziff2Komm(bon.SumRKSV.nSumHaus, ','));
               strRet +=         "\t\t<steuern " + strVis(dru.BonSteuern) + ">\r";
               // The steuern element is always written, but it gets tax rows only on single
               // receipts. SteuernBar is sorted in place first.
               if ((!bMultiBon && !bBonListe)) {
                  if (bon.SteuernBar.Count > 0) {
                     bon.SteuernBar.Sort();
                     bon.SteuernBar.ForEach((SteuerItem s) => {
                        // The label puts the tax type in a left-aligned 10-character field and the
                        // rate with "%" in a right-aligned 6-character field. Items with a
                        // negative rate get a blank label.
                        string strText = string.Format("{0,-10} {1,6}",
                           s.MWST >= 0 ? Enum.GetName(typeof(MwstTyp), s.Typ) : "",
                           s.MWST >= 0 ? helper.Ziff2Komm(s.MWST, ',') + "%" : "");
                        strRet +=   "\t\t\t<zeile typ=\"steuer\">\r" +
                                    "\t\t\t\t<label>" + strText + "</label>\r" +
                                    "\t\t\t\t<netto>" + helper.Ziff2Komm(s.Netto, ',') + "</netto>\r" +
                                    "\t\t\t\t<steuer>" + helper.Ziff2Komm(s.Steuer, ',') + "</steuer>\r" +
                                    "\t\t\t\t<brutto>" + helper.Ziff2Komm(s.Brutto, ',') + "</brutto>\r" +
                                    "\t\t\t</zeile>\r";
                     });
                  }
               }
               strRet +=         "\t\t</steuern>\r";
               strRet +=         "\t</summen>\r";
            }
            // A separate total is shown only when there are positions and voucher sales differ
            // from 0.
            if (nPositionen > 0 && bon.nSumGutscheinVK != 0) {
               strRet += strZeile("\t", dru.BonSumme, 0,
                  "sumtotal", "Summe Total", helper.Ziff2Komm(bon.nSumTotal, ','));
            }
            // Payment types are listed only for single receipts that are not printed as Einzel and
            // are not invoices.
            if (bon.ZahlArten?.Count > 0 && !dru.Einzel && !bMultiBon && bon.headBon.bonArt != Bon.BonArt.Rechnung) {
               strRet +=         "\t<zahlungsarten " + strVis(dru.Zahlungart) + ">\r";
               bon.ZahlArten.ForEach((ZahlArtItem z) => {
                  strRet += strZeile("\t\t", true, 0,
                     "zahlart", z.Text, helper.Ziff2Komm(z.Betrag, ','));
               });
               strRet +=         "\t</zahlungsarten>\r";
            }
            if (bon.nGegeben != 0 || bon.nCashBack != 0) {
               if (!dru.Einzel && !bMultiBon) {
                  // A cash-back amount takes the place of the given and change lines.
                  if (bon.nCashBack != 0) {
                     strRet += strZeile("\t", true, 0,
                        "rueckgabe", "Restwert", helper.Ziff2Komm(bon.nCashBack, ','));
                  } else {
                     strRet += strZeile("\t", true, 0,
                        "gegeben", "Gegeben", helper.Ziff2Komm(bon.nGegeben, ','));
                     // In this branch nCashBack is 0, so change is given minus total plus
                     // nSumZahlArt: given 5000, total 3270 and nSumZahlArt 0 give 1730.
                     strRet += strZeile("\t", true, 0,
                        "retour", "Retour", helper.Ziff2Komm(bon.nGegeben + bon.nCashBack - bon.nSumTotal + bon.nSumZahlArt, ','));
                  }
               }
            }
            if (nPositionen > 0 && bon.endBon != null && !bBonListe && !bMultiBon) {
               // The signature is Base64 text decoded as UTF-8; a value that is not valid Base64
               // makes Convert.FromBase64String throw. A text starting with "Sicher" is shown as
               // its own line.
               string str = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(bon.endBon.Base64Signatur));
               if (str.StartsWith("Sicher")) {
                  strRet += strZeile("\t", dru.QR_Code, 0,
                     "qr", "", str);
               }
               if (str.Length > 0) {
                  // The QR content is requested in Reg coding when the printer's QR font setting
                  // equals StammDrucker.QR, and in Base64 coding otherwise.
                  string strQR = bon.endBon.QR(dru.QR_Font == StammDrucker.QR ? CODIERUNG.Reg : CODIERUNG.Base64);
                  if (strQR.Length > 0 && !strQR.StartsWith("_R1-AT") && strQR.Length > 0) {
                     strRet +=   "\t<QR-code" + strVis(dru.QR_Code) + " >\r" +
                                 "\t\t<QR>" + strQR.Replace("\\n", "?") + "</QR>\r";
                     strRet += strZeile("\t\t", true, 0, "kassaid", "Kassa ID", bon.endBon.KassenID);
                     strRet +=   "\t</QR-code>\r";
                  }
               }
            }

            // The reason line is written only when the setting is on and voucher sales are not 0,
            // so it is never hidden when present.
            if (bon.nSumGutscheinVK != 0 && dru.Zeile_Begruendung) {
               strRet += strZeile("\t", dru.Zeile_Begruendung, 0,
                  "grund", "Begründung", "");
            }
            // Multi-receipts and receipts with voucher sales get a signature line, shown or hidden
            // by the printer setting.
            if (bMultiBon || bon.nSumGutscheinVK != 0) {
               strRet += strZeile("\t", dru.Zeile_Unterschrift, 0,
                  "sig", "Unterschrift", "");
            }
            // Footer lines are numbered from 1, separate from the header counter. "?" becomes
            // backslash-n, which strZeile splits, so "Danke?Bis bald" yields two wert elements.
            if (!bMultiBon) {
               int n = 1;
               if (dru.FootLine1.Length > 0) {
                  strRet += strZeile("\t", true, n++,
                     "fuss", "", dru.FootLine1.Replace("?", "\\n"));
               }
               if (dru.FootLine2.Length > 0) {
                  strRet += strZeile("\t", true, n++,
                     "fuss", "", dru.FootLine2.Replace("?", "\\n"));
               }
               if (dru.FootLine3.Length > 0) {
                  strRet += strZeile("\t", true, n++,
                      "fuss", "", dru.FootLine3.Replace("?", "\\n"));
               }
            }

            strRet +=            "</beleg>\r";
            strRet +=            "</einzelbon>\r";
            return strRet;
         }
      }
   }
}
