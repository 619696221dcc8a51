/*
 * Lays out receipts, section and tax summaries, receipt lists, article detail lists, stock lists
 * and operator lists on page printers or into print-to-file output through
 * System.Drawing.Printing. Each public print* method stores its data in a layout-parameter field
 * (BonParam, DetParam, LagParam or BedParam), builds a PrintDocument with newPrintDocument,
 * attaches one PrintPage handler and calls Print, logging and swallowing any exception. The
 * handlers walk their data top to bottom with a PosParam cursor; most Print* helpers draw one
 * element and return the height it used, which the caller adds to TopPos.TopPos. The list handlers
 * remember the last printed row in nLine and count pages in Seite between PrintPage calls, setting
 * ev.HasMorePages, and Dispose releases the latest document held in pd.
 */
using QRCoder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;

namespace Kassa {
    /// <summary>
    /// One PrintDocument field and four layout-parameter fields are shared between each public
    /// print* method and the PrintPage handler it attaches. A call overwrites the state left by the
    /// previous job on the same instance, and PrintDocument.Print runs the page handlers before it
    /// returns, so jobs on one instance follow each other in call order.
    /// </summary>
    public class BonDruckA4 : IDisposable {
        /// <summary>
        /// Document built by the most recent print* call; Dispose releases it.
        /// </summary>
        private PrintDocument pd;

        /// <summary>
        /// Layout and paging state for single receipts, receipt lists and section summaries. Seite
        /// and nLine inside it survive from one PrintPage call to the next, and PrintPageBon,
        /// PrintPageBonListe, PrintPageSparten and several helpers read their fonts and printer
        /// settings from here.
        /// </summary>
        private PrintBonParam BonParam;
        /// <summary>
        /// State for the article detail list; PrintDetailListe advances its Seite and nLine from
        /// page to page.
        /// </summary>
        private PrintDetParam DetParam;
        /// <summary>
        /// State for the stock list; PrintLagerListe advances its Seite and nLine from page to
        /// page.
        /// </summary>
        private PrintLagerParam LagParam;
        /// <summary>
        /// State for the operator list; PrintBedienerListe advances its Seite and nLine from page
        /// to page.
        /// </summary>
        private PrintBedParam BedParam;

        /// <summary>
        /// Set by the first Dispose so that pd is disposed at most once, however often Dispose is
        /// called.
        /// </summary>
        private bool disposedValue;

        ////////////////////////////////////////////////////////////////
        private string E(StammDrucker dru) {
            // Currency suffix appended to every printed amount. It also goes into the sample
            // strings that are measured for column widths in PrintSteTxt and DruckBonZeile, so
            // switching printEUR changes those column widths as well as the printed text.
            if (dru.printEUR) return " €"; else return ""; //EUR
        }

        private string PrFilePrefix(int nDru, string strTyp) {
            // Builds '<KassenID>_<yyyyMMdd_HHmmss>_Dru_<n>_<typ>' from the current clock. nDru is
            // zero-based, so printer index 0 gives 'Dru_1'. The timestamp has one-second
            // resolution, so two jobs of the same type for one printer within the same second get
            // the same name.
            return string.Format("{0}_{1:yyyyMMdd_HHmmss}_Dru_{2}_{3}", Globals.StammDaten.KassenID, DateTime.Now, nDru + 1, strTyp);
        }

        private PrintDocument newPrintDocument(StammDrucker dru, string strFile) {
            // Creates the document every print* method prints through: printer name, optional file
            // output, paper size, orientation and monochrome mode are all set here, so every
            // report type shares one printer configuration path.
            PrintDocument pd = new PrintDocument();
            pd.PrinterSettings.PrinterName = dru.DruName;
            string strPath = dru.FilePath;
            if (string.IsNullOrEmpty(strPath)) {
                // An empty FilePath falls back to a 'pdf' folder below ActualStammPath, already
                // ending in a separator so the file name can be appended directly.
                strPath = Path.Combine(Globals.ActualStammPath, "pdf") + Path.DirectorySeparatorChar;
            }
            // Makes sure exactly one separator sits between folder and file name whether or not
            // the configured path already ends with one.
            if (!strPath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                strPath = strPath + Path.DirectorySeparatorChar;
            }
            strPath = strPath + strFile + ".pdf";
            // Only the DATEI port prints to a file and gets the full '.pdf' path. Other ports keep
            // just the base name, which still becomes DocumentName below and so names the job in
            // the print queue.
            pd.PrinterSettings.PrintFileName = (dru.RawPort == StammDrucker.RAWPORT.DATEI) ? strPath : strFile;
            pd.PrinterSettings.PrintToFile = (dru.RawPort == StammDrucker.RAWPORT.DATEI);
            // nPapier is a one-based index into the printer's own paper list: nPapier 3 selects
            // PaperSizes[2], while 0 or a value past the end of the list keeps the printer's
            // default paper.
            if ((dru.nPapier > 0) && (dru.nPapier <= pd.PrinterSettings.PaperSizes.Count)) {
                pd.DefaultPageSettings.PaperSize = pd.PrinterSettings.PaperSizes[dru.nPapier - 1];
            }
            pd.DefaultPageSettings.Landscape = dru.Landscape;
            // Pages are requested in black and white whatever the printer's own default is.
            pd.DefaultPageSettings.Color = false; // Sw
            pd.DocumentName = pd.PrinterSettings.PrintFileName;
            // Mono's printing draws text in points but lines and images in the page unit: the unit
            // Point with the world scaled by 72/100 puts both where the layout's 1/100 inch puts them.
            if (Environment.OSVersion.Platform == PlatformID.Unix) {
                // This handler is subscribed before the caller attaches its layout handler, and
                // PrintPage invokes its handlers in subscription order, so the point unit and the
                // 0.72 scale are in place before any drawing on each page.
                pd.PrintPage += (s, e) => { e.Graphics.PageUnit = GraphicsUnit.Point; e.Graphics.Transform = new System.Drawing.Drawing2D.Matrix(0.72f, 0, 0, 0.72f, 0, 0); };
            }
            return pd;
        }
        ////////////////////////////////////////////////////////////////
        public void printEinzelBon(BonListe bonList, StammDrucker dru, int nDru) {
            // Nothing is printed unless at least one line passes CanPrint for this printer index.
            if (null == bonList.Find(b => b.CanPrint(nDru))) return; // Bon nichts vorhanden


            // When the list holds any line other than TextMono or ECR_TxId, it must also contain a
            // printable PLU or section booking, or a start, null or text receipt. Lists made only
            // of ECR lines skip this second test and are printed as ECR receipts.
            if (null != bonList.Find(b => (b.ZeileArt != Bon.Zeile.TextMono) && (b.ZeileArt != Bon.Zeile.ECR_TxId))) {
                // kein ECR-Bon
                if (null == bonList.Find((Bon b) => b.CanPrint(nDru) && (b.TPLU_RC || b.TSPA_RC || (b.bonArt == Bon.BonArt.Start) || (b.bonArt == Bon.BonArt.Null) || (b.bonArt == Bon.BonArt.Text)))) {
                    return; // Bon nichts vorhanden
                }
            }

            // Must be assigned before Print, because PrintPageBon reads the list, fonts, margins
            // and printer settings from this field.
            BonParam = new PrintBonParam(bonList, dru, nDru);
            try {
                // A list receipt or any List line makes the output a 'Liste_' document named after
                // the area of the first line.
                bool bList = (null != bonList.Find(bon => ((bon.bonArt == Bon.BonArt.Liste) || (bon.ZeileArt == Bon.Zeile.List))));
                string strFile = "";

                // Dateinamen bestimmen
                if (bList) {
                    // The checks run in priority order and only the first match sets the name, so
                    // a list that also contains a start receipt is still named as a list.
                    strFile = PrFilePrefix(dru.Index, "Liste_") + bonList[0].bereich.Name;
                }
                else if (null != bonList.Find(bon => ((bon.bonArt == Bon.BonArt.Start)))) {
                    strFile = PrFilePrefix(dru.Index, "Startbeleg");
                }
                else if (null != bonList.Find(bon => ((bon.bonArt == Bon.BonArt.RegKassa)))) {
                    strFile = PrFilePrefix(dru.Index, "KassaReg");
                }
                else if (null != bonList.Find(bon => ((bon.bonArt == Bon.BonArt.RegSig)))) {
                    strFile = PrFilePrefix(dru.Index, "Signatureinheit");
                }
                else if (null != bonList.Find(bon => ((bon.bonArt == Bon.BonArt.Null)))) {
                    // Null receipts use the receipt's own NullBonText as type part and end with
                    // the receipt number of the first line.
                    strFile = PrFilePrefix(dru.Index, bonList[0].NullBonText() + "_") + bonList[0].BelegNummer.ToString();
                }
                else {
                    // Any other receipt is named 'BON_' plus the number of the first line, e.g.
                    // number 1234 gives '<prefix>_BON_1234'.
                    strFile = PrFilePrefix(dru.Index, "BON_") + bonList[0].BelegNummer.ToString();
                }


                pd = newPrintDocument(dru, strFile);
                pd.PrintPage += new PrintPageEventHandler(PrintPageBon);
                // Print calls PrintPageBon once per page until a call leaves HasMorePages false.
                pd.Print();
            }
            catch (Exception ex) { Globals.KassaLog.FatalFormat(string.Format("printEinzelBon A4(nDru = {0}): \n{1}\n{2}", nDru, ex.Message, ex.StackTrace)); }
        }
        ////////////////////////////////////////////////////////////////
        public void printSparten(BonListe bonList, StammDrucker dru, int nDru) {
            BonParam = new PrintBonParam(bonList, dru, nDru); // Festlegung der Layoutparameter
            try {
                // The first head line supplies the day used in the file name of day lists.
                Bon kopf = bonList.Find(b => (b.ZeileArt == Bon.Zeile.Head));
                string strFile = "";
                // Month lists are tagged JAHR_ when they are also yearly and MONAT_ otherwise; a
                // day list that is not a month list gets TAG_ and, further down, its date.
                if (bonList.IsMonat) {
                    strFile += bonList.IsJahr ? "JAHR_" : "MONAT_";
                }
                else if (bonList.IsTag) {
                    strFile += "TAG_";
                }
                strFile += "Sparten";

                if (bonList.IsTag && !bonList.IsMonat) {
                    // Year, month and day come from the head line, padded as yyyy-MM-dd.
                    strFile += string.Format("_{0:d4}-{1:d2}-{2:d2}", kopf.Year, kopf.Month, kopf.Day);
                }
                // A nonzero operator filter adds a three-digit number, e.g. operator 7 gives
                // '_Bed_007'.
                if (bonList.Bediener != 0) {
                    strFile += string.Format("_Bed_{0:d3}", bonList.Bediener);
                }


                // The prefix goes in front last, giving for example
                // '<KassenID>_<timestamp>_Dru_1_TAG_Sparten_yyyy-MM-dd_Bed_007'.
                strFile = PrFilePrefix(dru.Index, strFile);

                pd = newPrintDocument(dru, strFile);
                pd.PrintPage += new PrintPageEventHandler(PrintPageSparten);
                pd.Print();
            }
            catch (Exception ex) { Globals.KassaLog.FatalFormat(string.Format("printSparten A4(nDru = {0}): \n{1}\n{2}", nDru, ex.Message, ex.StackTrace)); }
        }
        ////////////////////////////////////////////////////////////////
        public void printLagerListe(List<LagerItem> lagList, StammDrucker dru, int nDru) {
            // Stored before Print so PrintLagerListe can read the items on every page; the file
            // name is fixed apart from the prefix.
            LagParam = new PrintLagerParam(lagList, dru, nDru);
            try {
                string strFile = "";
                strFile += PrFilePrefix(dru.Index, "Lager_Liste");

                pd = newPrintDocument(dru, strFile);
                pd.PrintPage += new PrintPageEventHandler(PrintLagerListe);
                pd.Print();
            }
            catch (Exception ex) { Globals.KassaLog.FatalFormat(string.Format("printLagerListe A4(nDru = {0}): \n{1}\n{2}", nDru, ex.Message, ex.StackTrace)); }
        }
        ////////////////////////////////////////////////////////////////
        public void printKellnerListe(List<BedienerItem> List, StammDrucker dru, int nDru) {
            // Stored before Print so PrintBedienerListe can read the items on every page.
            BedParam = new PrintBedParam(List, dru, nDru);
            try {
                string strFile = "";
                BedienerItem kopf = List.Find(b => (b.typ == DetailItem.Typ.Head));
                if (null != kopf) {
                    // The head item's name decides the tag through a case-insensitive search; a
                    // name containing both 'Tag' and 'Monat' gets both prefixes, TAG_ first.
                    if (kopf.Name.IndexOf("Tag", StringComparison.InvariantCultureIgnoreCase) >= 0) {
                        strFile += "TAG_";
                    }
                    if (kopf.Name.IndexOf("Monat", StringComparison.InvariantCultureIgnoreCase) >= 0) {
                        strFile += "MONAT_";
                    }
                }
                strFile += "Bediener_Liste";

                // Only day lists carry a date, taken from the head item's AbreZeit.
                if ((null != kopf) && (kopf.Name.IndexOf("Tag", StringComparison.InvariantCultureIgnoreCase) >= 0)) {
                    strFile += string.Format("_{0:d4}-{1:d2}-{2:d2}", kopf.AbreZeit.Year, kopf.AbreZeit.Month, kopf.AbreZeit.Day);
                }

                strFile = PrFilePrefix(dru.Index, strFile);

                pd = newPrintDocument(dru, strFile);
                pd.PrintPage += new PrintPageEventHandler(PrintBedienerListe);
                pd.Print();
            }
            catch (Exception ex) { Globals.KassaLog.FatalFormat(string.Format("printKellnerListe A4(nDru = {0}): \n{1}\n{2}", nDru, ex.Message, ex.StackTrace)); }
        }
        ////////////////////////////////////////////////////////////////
        private float PrintLineX(float LeftPos, PosParam TopPos, Font font, string Text, string strWidth = null, bool bRight = false) {
            // Returns a column width rather than the drawn width, so callers can add the result to
            // their x position and keep columns aligned. With strWidth set, the width of that
            // sample string is the column; otherwise the text's own width is used.
            SizeF szCurrent = TopPos.ev.Graphics.MeasureString(Text, font);
            float szWidth = szCurrent.Width;

            if (!String.IsNullOrEmpty(strWidth)) { // gesamt Textbreite ermitteln
                szWidth = TopPos.ev.Graphics.MeasureString(strWidth, font).Width;
            }
            if (TopPos.IsDraw) {
                if (!bRight) {
                    TopPos.ev.Graphics.DrawString(Text, font, SystemBrushes.WindowText, LeftPos, TopPos.Pos);
                }
                else {
                    // Right alignment puts the text's right edge at the column end: a column 40
                    // wide and text 25 wide draw the text at LeftPos + 15.
                    TopPos.ev.Graphics.DrawString(Text, font, SystemBrushes.WindowText, LeftPos + szWidth - szCurrent.Width, TopPos.Pos);
                }
            }
            // Measuring happens even when IsDraw is false, so a measuring pass gets the same
            // widths as the drawing pass.
            return szWidth;
        }

        /// <summary>
        /// Same as above with the column width passed as a number. The return value is that width
        /// unchanged; text wider than szW and drawn right-aligned starts left of LeftPos.
        /// </summary>
        private float PrintLineX(float LeftPos, PosParam TopPos, Font font, string Text, float szW, bool bRight = false) {
            SizeF szCurrent = TopPos.ev.Graphics.MeasureString(Text, font);
            if (TopPos.IsDraw) {
                if (!bRight) {
                    TopPos.ev.Graphics.DrawString(Text, font, SystemBrushes.WindowText, LeftPos, TopPos.Pos);
                }
                else {
                    TopPos.ev.Graphics.DrawString(Text, font, SystemBrushes.WindowText, LeftPos + szW - szCurrent.Width, TopPos.Pos);
                }
            }
            return szW;
        }
        //////////////////////////////////////////////////////
        private void PrintTextClip(float LeftPos, float RightPos, PosParam TopPos, Font font, string Text) {
            // Draws nothing and returns nothing during a measuring pass; callers advance the
            // cursor themselves.
            if (TopPos.IsDraw) {
                // Clips to the box between LeftPos and RightPos, one font line high, so a long
                // name cannot run into the columns to its right; the float bounds are truncated to
                // whole units.
                TopPos.ev.Graphics.Clip = new Region(new Rectangle((int)LeftPos, (int)TopPos.Pos, (int)(RightPos - LeftPos), font.Height));
                TopPos.ev.Graphics.DrawString(Text, font, SystemBrushes.WindowText, LeftPos, TopPos.Pos);
                // The clip is cleared at once so later drawing on the page is not cut off.
                TopPos.ev.Graphics.ResetClip();
            }
        }

        //////////////////////////////////////////////////////
        private float PrintTabLine(PosParam TopPos, Font font1, string Text1, Font font2, string Text2) {
            // The label column is at least as wide as 'Zahlungsart: ', so values on consecutive
            // label lines start at the same x; a longer label only widens its own line.
            SizeF szFkss = TopPos.ev.Graphics.MeasureString("Zahlungsart: ", font1);
            SizeF sztmp = TopPos.ev.Graphics.MeasureString(Text1, font1);

            if (sztmp.Width > szFkss.Width) {
                szFkss.Width = sztmp.Width;
            }

            if (TopPos.IsDraw) {
                //Hauptüberschrift drucken
                if (!String.IsNullOrEmpty(Text1)) {
                    TopPos.ev.Graphics.DrawString(Text1, font1, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos);
                }
                //Zusatz
                if (!String.IsNullOrEmpty(Text2)) {
                    TopPos.ev.Graphics.DrawString(Text2, font2, SystemBrushes.WindowText, TopPos.Left + szFkss.Width, TopPos.Pos);
                }
            }
            // The returned height is that of the label measured in font1.
            return szFkss.Height;
        }
        //////////////////////////////////////////////////////
        private float PrintLine(PosParam TopPos, Font font, string Text, bool bCenter = false, bool bCheckPos = false) {
            // Breaks Text into page-wide pieces by character count, not at words, and returns the
            // total height of all pieces. Empty text takes no space.
            if (Text.Length == 0) return 0.0f;

            string Text1 = Text;
            string Text2 = "";

            SizeF sztmp = new SizeF();
            // Tries prefixes from the full length downward and keeps the first whose width is
            // strictly below TopPos.Width: if 'ABCDEFGH' only fits five characters, Text1 becomes
            // 'ABCDE' and Text2 'FGH'. If even one character is too wide, the loop ends at one
            // character, so every call still consumes text.
            for (int n = Text.Length; n > 0; n--) {
                Text1 = Text.Substring(0, n);
                Text2 = Text.Substring(n);
                sztmp = TopPos.ev.Graphics.MeasureString(Text1, font);
                if (sztmp.Width < TopPos.Width) {
                    break;
                }
            }

            // bCheckPos turns the call into a pure measurement that still returns the full wrapped
            // height.
            if (TopPos.IsDraw && !bCheckPos) {
                //Hauptüberschrift drucken
                if (bCenter) {
                    // Centering uses the measured width of the piece actually drawn, not of the
                    // whole text.
                    TopPos.ev.Graphics.DrawString(Text1, font, SystemBrushes.WindowText, TopPos.Left + (TopPos.Width - sztmp.Width) / 2, TopPos.Pos);
                }
                else {
                    TopPos.ev.Graphics.DrawString(Text1, font, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos);
                }
            }

            if (Text2.Length > 0) {
                // The rest is printed through a copy moved down by this piece's height, so the
                // caller's cursor stays put and the caller adds the summed height.
                PosParam param2 = new PosParam(TopPos);
                param2.TopPos += sztmp.Height;
                sztmp.Height += PrintLine(param2, font, Text2, bCenter, bCheckPos);
            }

            return sztmp.Height;
        }

        //////////////////////////////////////////////////////
        private float PrintLine(PosParam TopPos, Font font, string Left, string Right, float szRightOffset = 0.0f) {
            // Height and right alignment use Right's measurement, or Left's when Right is empty.
            // Right ends szRightOffset before the right margin, which callers use to keep the
            // tax-letter column free.
            SizeF szFkss = TopPos.ev.Graphics.MeasureString(String.IsNullOrEmpty(Right) ? Left : Right, font);
            if (TopPos.IsDraw) {
                //Hauptüberschrift drucken
                if (!String.IsNullOrEmpty(Left)) {
                    TopPos.ev.Graphics.DrawString(Left, font, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos);
                }
                //Zusatz
                if (!String.IsNullOrEmpty(Right)) {
                    TopPos.ev.Graphics.DrawString(Right, font, SystemBrushes.WindowText, TopPos.Right - szRightOffset - szFkss.Width, TopPos.Pos);
                }
            }
            return szFkss.Height;
        }

        private float PrintMidLine(PosParam TopPos, Font font, string str, float szRightOffset = 0.0f) {
            SizeF szFkss = TopPos.ev.Graphics.MeasureString(str, font);
            if (TopPos.IsDraw) {
                // Draws a centered caption with a rule on each side. szMid is half the usable
                // width and szOff the length of each rule, leaving a 10-unit gap beside the text:
                // width 600 and a caption 100 wide give szMid 300 and szOff 240, so the left rule
                // runs 0 to 240, the text 250 to 350 and the right rule 360 to 600, all relative
                // to Left.
                float szMid = ((TopPos.Right - TopPos.Left) / 2);
                float szOff = szMid - szFkss.Width / 2 - 10.0f;
                TopPos.ev.Graphics.DrawLine(new Pen(Color.Black, 1), TopPos.Left, TopPos.Pos + szFkss.Height / 2, TopPos.Left + szOff, TopPos.Pos + szFkss.Height / 2);

                //Hauptüberschrift drucken
                if (!String.IsNullOrEmpty(str)) {
                    TopPos.ev.Graphics.DrawString(str, font, SystemBrushes.WindowText, TopPos.Left + szMid - szFkss.Width / 2, TopPos.Pos);
                }
                TopPos.ev.Graphics.DrawLine(new Pen(Color.Black, 1), TopPos.Right - szOff, TopPos.Pos + szFkss.Height / 2, TopPos.Right, TopPos.Pos + szFkss.Height / 2);
            }
            return szFkss.Height;
        }

        //////////////////////////////////////////////////////
        private float PrintECR_Line(PosParam TopPos, Font font, string str) {
            // Measured only to size blank ECR lines and rules; the drawn lines use fontNorm.
            SizeF szFkss = TopPos.ev.Graphics.MeasureString(str, font);

            // extract ECR
            float nRet = 0.0f;

            string strData, strValue;
            // splitProt fills strData and strValue; when it succeeds, strData is printed centered
            // with word wrap, otherwise the shape of the line decides the output below.
            if (ECR_Base.splitProt(str, out strData, out strValue)) {
                nRet += PrintQLine(TopPos, BonParam.fontNorm, strData, true);
            }
            else if (string.IsNullOrEmpty(strData)) {
                // An empty data part stays as a blank line of the text's height.
                nRet = szFkss.Height;
            }
            else if (strData.StartsWith("---")) {
                // Dash lines: removing every '-' leaves only the caption, so '--- Summe ---'
                // leaves ' Summe ', printed centered between two rules, while a line of dashes
                // only becomes a plain rule.
                string strDash = strData.Replace("-", string.Empty);
                if (string.IsNullOrEmpty(strDash)) {
                    nRet += PrintHLine(TopPos, szFkss.Height);
                }
                else {
                    nRet += PrintMidLine(TopPos, BonParam.fontNorm, strDash, 0.0f);
                }
            }
            else if (strData.StartsWith("===")) {
                // Lines starting with '===' become a double rule.
                nRet += PrintHLine(TopPos, szFkss.Height, true);
            }
            else {
                if (!string.IsNullOrEmpty(strValue)) {
                    // Data with a value part prints as label on the left and value right-aligned;
                    // without a value the data wraps by words.
                    nRet += PrintLine(TopPos, BonParam.fontNorm, strData, strValue);
                }
                else {
                    nRet += PrintQLine(TopPos, BonParam.fontNorm, strData);
                }
            }
            return nRet;
        }

        //////////////////////////////////////////////////////
        private float PrintQLine(PosParam TopPos, Font font, string Text, bool bCenter = false) {
            float szFkss = 0.0f;
            // Null or empty text takes no space, which lets callers pass optional head and foot
            // lines without checking them first.
            if (String.IsNullOrEmpty(Text)) {
                return szFkss;
            }
            if (Text.IndexOf("/@") < 0 && Text.IndexOf("\\n") < 0 && Text.IndexOf("?") < 0) {
                SizeF sztmp = TopPos.ev.Graphics.MeasureString(Text, font);

                // Wenn Text nicht in eine Zeile passt
                if (TopPos.Width < sztmp.Width) {
                    // Word wrap: words are collected in strout until the next would pass the
                    // width, then strout is printed and a new line starts with that word.
                    float szlen = 0;
                    string[] strSplit;
                    // split the line up in to single words, so we can insert a return where need be
                    strSplit = Text.Split(new char[] { ' ' });

                    string strout = "";
                    for (int i = 0; i < strSplit.Length; i++) {
                        SizeF size;
                        // Split drops the spaces, so each word gets one back; its measured width
                        // then includes the gap before the next word.
                        strSplit[i] += " "; // Leerzeichen beim aufsplitten wieder dazu geben
                        size = TopPos.ev.Graphics.MeasureString(strSplit[i], font);

                        // If the first word alone is too wide, the flush passes an empty strout,
                        // which PrintLine returns as zero height; a single word wider than the
                        // page is then cut by characters inside PrintLine.
                        if ((szlen + size.Width) > TopPos.Width) {
                            PosParam param2 = new PosParam(TopPos);
                            // Each printed piece gets its own cursor copy, offset by the height
                            // used so far; the caller's TopPos is not moved here.
                            param2.TopPos += szFkss;
                            szFkss += PrintLine(param2, font, strout.Replace('?', ' ').Replace("  ", " "), bCenter, false);

                            szlen = 0;
                            strout = "";
                        }
                        szlen += size.Width;
                        strout += strSplit[i];
                    }

                    // Prints the words left after the last break.
                    if (strout.Length > 0) {
                        PosParam param2 = new PosParam(TopPos);
                        param2.TopPos += szFkss;
                        szFkss += PrintLine(param2, font, strout.Replace('?', ' ').Replace("  ", " "), bCenter, false);
                    }
                    return szFkss;
                }
                else {
                    PosParam param2 = new PosParam(TopPos);
                    param2.TopPos += szFkss;
                    // Text that fits is printed in one piece through PrintLine.
                    return PrintLine(param2, font, Text, bCenter, false);
                }
            }
            // altbekannter Zeilenumbruch
            string[] strlines = Text.Split(new string[] { "/@", "\\n", "?" }, StringSplitOptions.RemoveEmptyEntries);

            // Marker form: every marker starts a new line and empty pieces are dropped, so
            // 'A/@/@B' gives two lines with no blank line between them.
            foreach (String str in strlines) {
                PosParam param2 = new PosParam(TopPos);
                param2.TopPos += szFkss;
                // The two replacements collapse up to four spaces into one: four become two, then
                // one.
                szFkss += PrintLine(param2, font, str.Replace('?', ' ').Replace("  ", " ").Replace("  ", " "), bCenter, false);
            }
            return szFkss;
        }


        //////////////////////////////////////////////////////
        private float PrintHLine(PosParam TopPos, float Height, bool bDouble = false) {
            // Draws a rule through the middle of a line of the given height, plus a second one 4
            // units lower when bDouble, and returns Height even when not drawing, so measuring and
            // drawing passes advance by the same amount.
            if (TopPos.IsDraw) {
                //Horizontale Linie drucken
                TopPos.ev.Graphics.DrawLine(new Pen(Color.Black, 1), TopPos.Left, TopPos.Pos + Height / 2, TopPos.Right, TopPos.Pos + Height / 2);
                if (bDouble) {
                    TopPos.ev.Graphics.DrawLine(new Pen(Color.Black, 1), TopPos.Left, TopPos.Pos + Height / 2 + 4, TopPos.Right, TopPos.Pos + Height / 2 + 4);
                }
            }
            return Height;
        }
        //////////////////////////////////////////////////////
        private float PrintHeader(PosParam TopPos, PrintParam param, bool bSeite1 = false) {
            // Prints the shop head lines from Globals.DruHead (the first in fontBig, the rest
            // bold) and the UID number below them, returning the total height without moving
            // TopPos.
            float szAdr = 0.0f;
            float szAdrMin = 0.0f;
            if (param.dru.KopfRechts) {
                // With KopfRechts the head block is at least eight bold lines high, so an address
                // printed beside it has the same reserved height: 'Xq' measured 14 high gives a
                // minimum of 112.
                szAdrMin = TopPos.ev.Graphics.MeasureString("Xq", param.fontBold).Height * 8; // Adresse mit Mindesthöhe
            }
            for (int i = 0; i < Globals.DruHead.Length; i++) {
                PosParam param2 = new PosParam(TopPos);
                // Only on page 1 and with KopfRechts do the head lines move into the right half of
                // the page; PrintAdresse fills the left half.
                if (param.dru.KopfRechts & bSeite1) {
                    param2.MarginLeft += (int)(param2.Width / 2);
                }
                param2.TopPos += szAdr;
                // Empty head lines are skipped without taking space.
                if (Globals.DruHead[i].Length > 0) {
                    szAdr += PrintQLine(param2, (i == 0) ? param.fontBig : param.fontBold, Globals.DruHead[i], param.dru.KopfCenter);
                }
            }

            // The minimum height applies however few head lines were printed.
            if (szAdr < szAdrMin) { // ggf Adresse mit Mindesthöhe auffüllen
                szAdr = szAdrMin;
            }

            // The UID line starts at the unshifted left margin in both layouts, because its cursor
            // copy does not get the half-width offset.
            if (Globals.StammDaten.UID_Nummer.Length > 0) {
                PosParam param2 = new PosParam(TopPos);
                param2.TopPos += szAdr;
                szAdr += PrintQLine(param2, param.fontNorm, Globals.StammDaten.UID_Nummer, param.dru.KopfCenter);
            }
            return szAdr;
        }

        //////////////////////////////////////////////////////
        private float PrintAdresse(PosParam TopPos, PrintParam param, BonListe listAddr) {
            // Prints the address lines into the left half of the page, indented, each address's
            // first line bold, and returns the height used. PrintPageBon compares this with the
            // header height, because both blocks start at the same top.
            float nRet = 0.0f;
            // Without an address list no space is taken.
            if (listAddr == null) {
                return 0;
            }
            listAddr.ForEach(b => {
                PosParam param2 = new PosParam(TopPos);
                // Narrowing the usable width from the right by half keeps the address clear of a
                // header printed in the right half.
                param2.MarginRight -= (int)(param2.Width / 2);
                param2.Indent = true;
                param2.TopPos += nRet;

                string[] arrText = b.arrTextLF;
                for (int i = 0; i < arrText.Length; i++) {
                    float nAdd = PrintQLine(param2, (i == 0) ? BonParam.fontBold : BonParam.fontNorm, arrText[i], false);
                    param2.TopPos += nAdd;
                    nRet += nAdd;
                }
            });
            return nRet;
        }

        //////////////////////////////////////////////////////
        private float PrintSteHead(PosParam TopPos, PrintParam param) {
            // Heading row of a tax table, using the same column layout as PrintSteLine so headings
            // sit over their amounts.
            return PrintSteTxt(TopPos, param, param.fontBold, "MWST Summen", null, "Netto", "MWST", "Brutto");
        }

        //////////////////////////////////////////////////////
        private float PrintSteLine(PosParam TopPos, PrintParam param, SteuerItem item, bool bIndexChar) {
            // With bIndexChar the tax type appears as a letter counted from 'A' (type 0 gives 'A',
            // type 2 gives 'C'), matching the letter DruckBonZeile prints after each booking
            // amount; otherwise the enum name is printed, which makes PrintSteTxt widen the first
            // column.
            return PrintSteTxt(TopPos, param, param.fontNorm,
                                (bIndexChar) ? ((char)((ushort)('A') + (int)(item.Typ))).ToString() : System.Enum.GetName(typeof(MwstTyp), item.Typ),
                                helper.Ziff2Komm(item.MWST, ',') + " %",
                                helper.Ziff2Komm(item.Netto, ',') + E(param.dru),
                                helper.Ziff2Komm(item.Steuer, ',') + E(param.dru),
                                helper.Ziff2Komm(item.Brutto, ',') + E(param.dru)
                              );
        }

        //////////////////////////////////////////////////////
        private float PrintSteTxt(PosParam TopPos, PrintParam param, Font font, string strMwstChar, string strMwst, string strNetto, string strSteuer, string strBrutto) {
            // Lays out a tax row with fixed right-hand columns sized from sample amounts, so rows
            // line up whatever their values; returns one line height, or two when the row has to
            // break.
            float nHSty = TopPos.ev.Graphics.MeasureString("X", font).Height;

            float szMwstTyp = TopPos.ev.Graphics.MeasureString("A ", param.fontNorm).Width;
            // A first column longer than one character is sized for 'Besonders ' instead of a
            // single letter.
            if ((strMwstChar?.Length ?? 0) > 1) {
                szMwstTyp = TopPos.ev.Graphics.MeasureString("Besonders ", param.fontNorm).Width;
            }
            float szPro = TopPos.ev.Graphics.MeasureString("99,99 %", param.fontNorm).Width;
            float szBr = TopPos.ev.Graphics.MeasureString("-99.999,00" + E(param.dru), param.fontNorm).Width;
            float szSteuer = TopPos.ev.Graphics.MeasureString("-9.999,00" + E(param.dru), param.fontNorm).Width;

            float szNet = TopPos.ev.Graphics.MeasureString(strNetto, font).Width;
            float szSte = TopPos.ev.Graphics.MeasureString(strSteuer, font).Width;
            float szBru = TopPos.ev.Graphics.MeasureString(strBrutto, font).Width;

            // szRight is where the Netto text starts: the Brutto and Steuer columns are reserved
            // from the right edge and the netto text's own width before them, which right-aligns
            // it. Right 700, szBr 80, szSteuer 70 and szNet 60 give szRight 490.
            float szRight = TopPos.Right - szBr - szSteuer - szNet;

            float szMwst = 0.0f;
            if (!String.IsNullOrEmpty(strMwst)) {
                szMwst = TopPos.ev.Graphics.MeasureString(strMwst, font).Width;
            }

            if (TopPos.IsDraw) {
                if (!String.IsNullOrEmpty(strMwstChar)) {
                    TopPos.ev.Graphics.DrawString(strMwstChar, font, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos);
                }
                if (!String.IsNullOrEmpty(strMwst)) {
                    // The rate text ends at the right edge of the rate column, just after the
                    // tax-type column.
                    TopPos.ev.Graphics.DrawString(strMwst, font, SystemBrushes.WindowText, TopPos.Left + szMwstTyp + szPro - szMwst, TopPos.Pos);
                }
            }


            // When the letter and rate columns would reach into the amounts, the amounts move one
            // line down: the cursor is moved here and the returned height doubles.
            if ((szRight - szPro - szMwstTyp) < TopPos.Left) { // bei EPSON TMT20 z.B. weniger als 52 Zeichen
                TopPos.TopPos += nHSty; //vertikale Verschiebung, da Schriftgröße AUFTEILEN zu groß ist
                nHSty *= 2;
            }

            if (TopPos.IsDraw) {
                TopPos.ev.Graphics.DrawString(strNetto, font, SystemBrushes.WindowText, szRight, TopPos.Pos);
                // Steuer is right-aligned against the Brutto column, Brutto against the right
                // margin.
                TopPos.ev.Graphics.DrawString(strSteuer, font, SystemBrushes.WindowText, szRight + szNet + szSteuer - szSte, TopPos.Pos);
                TopPos.ev.Graphics.DrawString(strBrutto, font, SystemBrushes.WindowText, szRight + szNet + szSteuer + szBr - szBru, TopPos.Pos);

            }
            return nHSty;
        }

        //////////////////////////////////////////////////////
        private float PrintSeite(PosParam TopPos, PrintParam param) {
            // Page footer with the current date and time on the left and 'Seite: n' on the right,
            // 15 units below the bottom margin in a smaller font. It draws even during measuring
            // and prints nothing unless AbrSeiteNummer is set.
            if (param.dru.AbrSeiteNummer == false) {
                return 0.0f;
            }

            // A new font is built from the printer's font name at 80% of its size, e.g. 10 pt
            // becomes 8 pt.
            Font Font_8 = new Font(param.dru.FontName, (float)(param.dru.FontSize * .8), GraphicsUnit.Point);
            float nHFont8 = Font_8.Height;
            string strSeite = "Seite: " + param.Seite.ToString();

            SizeF szStrSeite = TopPos.ev.Graphics.MeasureString(strSeite, Font_8);
            float szSeite = TopPos.Bottom + 15;

            TopPos.ev.Graphics.DrawString(String.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), Font_8, SystemBrushes.WindowText, TopPos.Left, szSeite);
            TopPos.ev.Graphics.DrawString(strSeite, Font_8, SystemBrushes.WindowText, TopPos.Right - szStrSeite.Width, szSeite);
            return szStrSeite.Height;
        }

        //////////////////////////////////////////////////////
        private float PrintDruLinefeed(PosParam TopPos, PrintParam param) {
            // Draws a gray dot LineFeed lines below the current position and returns that
            // distance; without a configured line feed nothing is drawn and 0 is returned.
            float szFeed = 0.0f;
            if (param.dru.LineFeed > 0) {

                szFeed = param.fontNorm.Height * param.dru.LineFeed;
                TopPos.ev.Graphics.DrawString(".", param.fontNorm, new SolidBrush(Color.Gray), TopPos.Left, TopPos.Pos + szFeed);
            }
            return szFeed;
        }

        //////////////////////////////////////////////////////
        private void PrintSteuer(PosParam TopPos, PrintParam param, SteuerItemList steuern, string strUeb = null) {
            // Prints one tax table: heading, one letter-indexed row per rate and, with more than
            // one rate, a rule and a bold sum row, then a blank line. An empty list prints
            // nothing, not even the heading; the cursor is advanced directly instead of returning
            // a height.
            if (steuern.Count == 0) {
                return;
            }
            long nsum = 0;
            long steu = 0;
            long brut = 0;

            // Sorting fixes the row order as SteuerItemList defines it.
            steuern.Sort();
            TopPos.TopPos += PrintSteHead(TopPos, param);

            steuern.ForEach(s => {
                TopPos.TopPos += PrintSteLine(TopPos, param, s, true);
                // Sums are kept in long so the item amounts add up without rounding.
                nsum += s.Netto;
                brut += s.Brutto;
                steu += s.Steuer;
            });
            if (steuern.Count > 1) {
                TopPos.AddHLine();
                // The sum row leaves the letter column empty and puts 'Summe:' in the rate column.
                TopPos.TopPos += PrintSteTxt(TopPos, param, param.fontBold, "", "Summe:", helper.Ziff2Komm((long)nsum, ',') + E(BonParam.dru), helper.Ziff2Komm((long)steu, ',') + E(BonParam.dru), helper.Ziff2Komm((long)brut, ',') + E(BonParam.dru));
            }
            TopPos.AddNewLine();
        }

        //////////////////////////////////////////////////////
        public static Bitmap ResizeImage(Image image, int width, int height) {
            // Returns a new bitmap of the requested size drawn with high-quality bicubic
            // interpolation; the caller owns and must dispose it. The source's resolution is
            // copied so the printed size follows the new pixel count.
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage)) {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new ImageAttributes()) {
                    // Flip-tiling the source edges keeps interpolation from blending pixels
                    // outside the image into the border of the scaled result.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }
            return destImage;
        }

        //////////////////////////////////////////////////////
        private float heightQR(float nNewLine, string strQR, int nQRSize) {
            // Computes the height PrintQR would use for the same content and size setting without
            // drawing, so callers can check the space left first; its formula has to stay
            // identical to PrintQR's.
            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCoder.QRCode qrCode = new QRCoder.QRCode(qrGenerator.CreateQrCode(strQR, QRCodeGenerator.ECCLevel.M));
            System.Drawing.Bitmap bmp = qrCode.GetModuleBitmap();

            // The last digit of nQRSize sets the scale, with 0 treated as 2, and after subtracting
            // 1 the module bitmap grows by a third per step in integer arithmetic. A bitmap 29
            // wide gives 29 for nQRSize 1, 38 for nQRSize 10 and 58 for nQRSize 4.
            int sz = (nQRSize % 10);
            if (sz == 0) sz = 2;
            sz--;
            int size = bmp.Width + (bmp.Width * sz / 3);

            // One blank line above and one below the code are included.
            return size + 2 * nNewLine;
        }

        //////////////////////////////////////////////////////
        private float PrintQR(PosParam TopPos, float nNewLine, string strQR, int nQRSize, bool bCheckPos) {
            // Draws a QR code centered horizontally one line below the cursor and returns its size
            // plus a line above and below; empty content returns 0.
            if (string.IsNullOrEmpty(strQR)) {
                return 0;
            }

            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCoder.QRCode qrCode = new QRCoder.QRCode(qrGenerator.CreateQrCode(strQR, QRCodeGenerator.ECCLevel.M));
            System.Drawing.Bitmap bmp = qrCode.GetModuleBitmap();

            int sz = nQRSize % 10;
            if (sz == 0) {
                sz = 2;
            }
            sz--;
            int size = bmp.Width + bmp.Width * sz / 3;

            // QR nicht zerschneiden
            int nOv = TopPos.ev.PageBounds.Height;
            // The page height is made positive before the fit test.
            if (nOv < 0) nOv = 0 - nOv;
            // The code is drawn only if it plus three lines fits below the cursor within TopAbs
            // plus the page height; otherwise nothing is drawn but the same height is still
            // returned.
            if (TopPos.IsDraw && !bCheckPos && TopPos.TopPos < TopPos.TopAbs + nOv - 3 * nNewLine - size) {
                TopPos.ev.Graphics.DrawImage(bmp, TopPos.Left + (TopPos.Width - size) / 2, TopPos.Pos + nNewLine, size, size);
            }
            return size + 2 * nNewLine;
        }

        //////////////////////////////////////////////////////
        private float PrintImage(PosParam TopPos, float nNewLine, string strImg) {
            // Prints the logo file at its native pixel size, centered, with a line above and
            // below, under the same fit rule as PrintQR; an empty path or a missing file gives 0.
            if (string.IsNullOrEmpty(strImg)) {
                return 0;
            }
            if (!File.Exists(strImg)) {
                return 0;
            }

            try {
                System.Drawing.Bitmap bmp = new Bitmap(strImg);
                int size = bmp.Height; // true für Höhe


                // LOGO nicht zerschneiden
                int nOv = TopPos.ev.PageBounds.Height;
                if (nOv < 0) nOv = 0 - nOv;
                if (TopPos.IsDraw && TopPos.TopPos < TopPos.TopAbs + nOv - 3 * nNewLine - size) {
                    TopPos.ev.Graphics.DrawImage(bmp, TopPos.Left + (TopPos.Width - bmp.Width) / 2, TopPos.Pos + nNewLine, bmp.Width, bmp.Height);
                }
                // The bitmap is disposed before returning, which also releases the file it was
                // loaded from.
                bmp.Dispose();
                return size + 2 * nNewLine;
            }
            catch (Exception ex) {
                // A file that exists but cannot be loaded is logged and replaced by the bold text
                // 'LOGO Dateifehler' while drawing; a measuring pass returns 0 in that case.
                Globals.KassaLog.FatalFormat("printLogo A4:" + strImg + " \n" + ex.Message + "\n" + ex.StackTrace);

                SizeF szTxt = TopPos.ev.Graphics.MeasureString(" A", BonParam.fontBold);
                if (TopPos.IsDraw) {
                    TopPos.ev.Graphics.DrawString("LOGO Dateifehler", BonParam.fontBold, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos);
                    return szTxt.Height;
                }
            }
            return 0.0f;
        }

        //////////////////////////////////////////////////////
        private float PrintZwSumme(PosParam TopPos, string strText, long zwSum) {
            // Prints a rule, then the label (default 'Zw Summe:') with the amount right-aligned
            // one ' A' width before the margin, then a blank line: three lines in all, 45 units
            // with 15-unit lines. The measuring branch returns the same three lines so both passes
            // advance alike.
            float szFkss = 0.0f;
            SizeF szTxt = TopPos.ev.Graphics.MeasureString(" A", BonParam.fontBold);
            float fHeight = szTxt.Height;

            if (TopPos.IsDraw) {
                float fWidth = szTxt.Width;

                //1/2 Linie drucken
                TopPos.ev.Graphics.DrawLine(new Pen(Color.Black, 1), TopPos.Left, TopPos.Pos + fHeight / 2, TopPos.Right, TopPos.Pos + fHeight / 2);

                szFkss += fHeight;
                if (String.IsNullOrEmpty(strText)) {
                    strText = "Zw Summe:";
                }
                string strTmp = helper.Ziff2Komm(zwSum, ',') + E(BonParam.dru);
                szTxt = TopPos.ev.Graphics.MeasureString(strTmp, BonParam.fontBold);

                TopPos.ev.Graphics.DrawString(strText, BonParam.fontBold, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos + szFkss);
                TopPos.ev.Graphics.DrawString(strTmp, BonParam.fontBold, SystemBrushes.WindowText, TopPos.Right - fWidth - szTxt.Width, TopPos.Pos + szFkss);

                szFkss += fHeight;
                szFkss += fHeight;
            }
            else {
                szFkss = fHeight * 3;
            }
            return szFkss;
        }

        //////////////////////////////////////////////////////
        private float PrintZwText(PosParam TopPos, string strText) {
            // Same layout as PrintZwSumme without an amount; an empty label also becomes 'Zw
            // Summe:'.
            float szFkss = 0.0f;
            SizeF szTxt = TopPos.ev.Graphics.MeasureString(" A", BonParam.fontBold);
            float fHeight = szTxt.Height;

            if (TopPos.IsDraw) {
                float fWidth = szTxt.Width;

                //1/2 Linie drucken
                TopPos.ev.Graphics.DrawLine(new Pen(Color.Black, 1), TopPos.Left, TopPos.Pos + fHeight / 2, TopPos.Right, TopPos.Pos + fHeight / 2);

                szFkss += fHeight;
                if (String.IsNullOrEmpty(strText)) {
                    strText = "Zw Summe:";
                }
                TopPos.ev.Graphics.DrawString(strText, BonParam.fontBold, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos + szFkss);

                szFkss += fHeight;
                szFkss += fHeight;
            }
            else {
                szFkss = fHeight * 3;
            }
            return szFkss;
        }

        //////////////////////////////////////////////////////
        private float PrintBelegSumme(PosParam TopPos, BelegSumme sum, bool bTraining, bool bHaus) {
            // Prints the receipt total block and returns its height: a rule, an optional subtotal
            // and discount pair, the bold total and a blank line. The measuring branch counts
            // three lines, plus two when a discount applies, matching the drawing branch.
            Font font = BonParam.fontNorm;
            float szFkss = 0.0f;
            SizeF szTxt = TopPos.ev.Graphics.MeasureString(" A", font);
            float fHeight = szTxt.Height;
            float fWidth = szTxt.Width;
            string str = "";

            if (TopPos.IsDraw) {
                //1/2 Linie drucken
                TopPos.ev.Graphics.DrawLine(new Pen(Color.Black, 1), TopPos.Left, TopPos.Pos + fHeight / 2, TopPos.Right, TopPos.Pos + fHeight / 2);

                szFkss += fHeight;
                // With a discount the full-price subtotal and the discount come first; subtracting
                // from 0L makes the discount print as a negative amount.
                if (sum.nRabatt > 0) {
                    str = helper.Ziff2Komm(sum.nSumVollPreis, ',') + E(BonParam.dru);
                    szTxt = TopPos.ev.Graphics.MeasureString(str, font);

                    TopPos.ev.Graphics.DrawString("Zw. Summe", font, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos + szFkss);
                    TopPos.ev.Graphics.DrawString(str, font, SystemBrushes.WindowText, TopPos.Right - fWidth - szTxt.Width, TopPos.Pos + szFkss);

                    szFkss += fHeight;
                    str = helper.Ziff2Komm(0L - sum.nSumRabatt, ',') + E(BonParam.dru);
                    szTxt = TopPos.ev.Graphics.MeasureString(str, font);

                    TopPos.ev.Graphics.DrawString(sum.strRabatt + "% Rabatt", font, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos + szFkss);
                    TopPos.ev.Graphics.DrawString(str, font, SystemBrushes.WindowText, TopPos.Right - fWidth - szTxt.Width, TopPos.Pos + szFkss);

                    szFkss += fHeight;
                }
                // Training receipts show their training sum and house receipts their house sum
                // instead of the normal total; training wins when both flags are set.
                str = helper.Ziff2Komm(bTraining ? sum.nSumTraining : bHaus ? sum.nSumHaus : sum.nSumTotal, ',') + E(BonParam.dru);
                szTxt = TopPos.ev.Graphics.MeasureString(str, BonParam.fontBold);

                // The label gains 'Netto' when the system stores net prices.
                TopPos.ev.Graphics.DrawString("Beleg Summe " + (Globals.StammDaten.sysNetto ? "Netto" : "") + ":", BonParam.fontBold, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos + szFkss);
                TopPos.ev.Graphics.DrawString(str, BonParam.fontBold, SystemBrushes.WindowText, TopPos.Right - fWidth - szTxt.Width, TopPos.Pos + szFkss);

                szFkss += fHeight;
                szFkss += fHeight;
            }
            else {
                szFkss += 3 * fHeight;
                if (sum.nRabatt > 0) {
                    szFkss += 2 * fHeight;
                }
            }
            return szFkss;
        }

        //////////////////////////////////////////////////////
        private void PrintPageBon(object sender, PrintPageEventArgs ev) {
            // Lays out a receipt in stages: early exits for a single text receipt and for lists
            // with nothing printable, then logo and head lines, receipt data, null and start
            // receipts, list receipts, booking lines, RKSV-free positions, ECR lines, tax tables,
            // payments, signature and QR code, and foot lines. NewLine, the height of '0', is the
            // unit for all gaps.
            float NewLine = ev.Graphics.MeasureString("0", BonParam.fontNorm).Height;
            // RightSpace reserves a ' A'-wide column at the right edge for the tax letter printed
            // after each amount.
            float RightSpace = ev.Graphics.MeasureString(" A", BonParam.fontNorm).Width;
            PosParam TopPos = new PosParam(BonParam.Seite, BonParam.MarginH, BonParam.MarginV, ev, NewLine);

            BonListe bonList = BonParam.bonList;
            long nSumBon = 0; // Gesamtsumme aller Buchungen (Zwischensummen)
            bool bPSeite1 = false;
            // The short form skips booking lines, subtotals and the RKSV-free block but still
            // prints totals and payments.
            bool bKeinBody = BonParam.dru.DRUCK_BON_KURZ;
            // Listen OHNE Rechtskopf drucken
            bool bPListe = false; // keine gruppierungszeile in eigener seite
            // List receipts set both flags, List lines only bPSeite1. bPSeite1 suppresses receipt
            // numbers, tax tables, payment details and the foot lines (except on delivery notes),
            // and makes Beleg use printer index -2.
            if (null != bonList.Find(bon => (bon.bonArt == Bon.BonArt.Liste))) {
                bPListe = true;
                bPSeite1 = true;
            }
            if (null != bonList.Find(bon => (bon.ZeileArt == Bon.Zeile.List))) {
                bPSeite1 = true;
            }
            // Text OHNE Rechtskopf drucken

            bool bPText = null != bonList.Find(bon => (bon.bonArt == Bon.BonArt.Text) && (bon.ZeileArt != Bon.Zeile.TextMono));

            // bPText, just above, marks a text receipt that is not an ECR line; bLager marks stock
            // documents, which get no area line and no amounts unless they are delivery notes with
            // LieferBetrag.
            bool bLager = (null != bonList.Find(bon => (bon.bonArt == Bon.BonArt.Lager)));
            bool bLieferschein = (null != bonList.Find(bon => (bon.bereich.art == BereichArt.Lieferschein)));

            // Restbeträge
            bool bNetto = Globals.StammDaten.sysNetto;


            // nur ECR-Zeilen
            bool bBon = (null == bonList.Find(b => (b.ZeileArt != Bon.Zeile.TextMono) && (b.ZeileArt != Bon.Zeile.ECR_TxId)));

            // bBon, just above, is true when every line is TextMono or ECR_TxId, and for an empty
            // list; such ECR receipts get no head or amount sections. A non-stock list holding a
            // single text receipt prints as a memo instead: header, optional date, operator, text
            // and the gray line-feed dot, on one page.
            if (bLager == false & bPText & (bonList.Count == 1)) {
                TopPos.TopPos += PrintHeader(TopPos, BonParam, false);
                Bon b = bonList[0];

                if (BonParam.bText || BonParam.dru.BonDatum) {
                    TopPos.TopPos += PrintTabLine(
                        TopPos,
                        BonParam.fontBold,
                        "Datum:",
                        BonParam.fontNorm,
                        String.Format("{0:dd.MM.yyyy HH:mm}", b.BelegDatumUhrzeit));
                }
                if (b.Bediener > 0) {
                    TopPos.TopPos += PrintTabLine(
                       TopPos,
                       BonParam.fontBold,
                       "Bediener:",
                       BonParam.fontNorm,
                        b.Bediener.ToString() + " " + Globals.StammDaten.getStammKellnerDisplay(b.Bediener));
                }
                TopPos.TopPos += PrintLine(
                    TopPos,
                    BonParam.fontNorm, b.Text);


                TopPos.AddNewLine(BonParam.dru.LineFeed);
                ev.Graphics.DrawString(".", BonParam.fontNorm, new SolidBrush(Color.Gray), TopPos.Left, TopPos.Pos);
                ev.HasMorePages = false;
                return;
            }

            // When nothing bookable, no start, null or text receipt is printable, a page with the
            // header, the print time and 'Keine Daten' replaces the receipt.
            if (!bBon && null == bonList.Find((Bon b) => b.CanPrint(BonParam.nDru) && (b.TPLU_RC || b.TSPA_RC || b.bonArt == Bon.BonArt.Start || (b.bonArt == Bon.BonArt.Null) || (b.bonArt == Bon.BonArt.Text)))) {
                TopPos.TopPos += PrintHeader(TopPos, BonParam, false);

                Bon b = bonList[0];
                if (BonParam.bText || BonParam.dru.BonDatum) {
                    TopPos.TopPos += PrintTabLine(
                        TopPos,
                        BonParam.fontBold,
                        "Datum:",
                        BonParam.fontNorm,
                        String.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now));
                }
                TopPos.TopPos += PrintLine(
                    TopPos,
                    BonParam.fontNorm, "Keine Daten");


                TopPos.AddNewLine(BonParam.dru.LineFeed);
                ev.Graphics.DrawString(".", BonParam.fontNorm, new SolidBrush(Color.Gray), TopPos.Left, TopPos.Pos);
                ev.HasMorePages = false;
                return;
            }


            // bonEnde is the first end-of-receipt line and bonHead the first head line, falling
            // back to the first line of the list so the head section always has a line to read.
            Bon bonEnde = bonList.Find(bon => ((bon.ZeileArt == Bon.Zeile.BonEinzel) || (bon.ZeileArt == Bon.Zeile.BonEnde) || (bon.ZeileArt == Bon.Zeile.BonKurz)));
            Bon bonHead = bonList.Find(bon => ((bon.ZeileArt == Bon.Zeile.Head)));
            if (bonHead == null) {
                bonHead = bonList[0];
            }


            bool bLine = false;
            TopPos.SeiteFilter = 1; // Kopfzeilen nur wenn seite 1

            if (!bBon) { // Rechnungskopf nicht bei reinen ECR-Bons
                // ganz oben Logo
                if (BonParam.dru.BonKopf && (!string.IsNullOrEmpty(BonParam.dru.strLogo))) {
                    // The logo moves into the right half with KopfRechts; the saved margin is
                    // restored right after so the rest of the page keeps its normal margins.
                    int marginLeft = TopPos.MarginLeft; // zwischen speichern
                    if (BonParam.dru.KopfRechts) {
                        TopPos.MarginLeft += (int)TopPos.Width / 2;
                    }

                    TopPos.TopPos += PrintImage(TopPos, NewLine, BonParam.dru.strLogo);
                    TopPos.MarginLeft = marginLeft; // restore
                }

                //Kopfzeilen
                if (BonParam.dru.BonKopf | bPText) {
                    // Header and address start at the same top, so the cursor moves by the taller
                    // of the two: a header 120 high beside an address 150 high advances 150.
                    float nRechts = PrintHeader(TopPos, BonParam, true);
                    if (BonParam.dru.KopfRechts && BonParam.dru.Adresse) {
                        BonListe listAddr = bonList.FindAll(b => (b.ZeileArt == Bon.Zeile.Adresse));
                        float nAdr = PrintAdresse(TopPos, BonParam, listAddr);
                        if (nAdr > nRechts) {
                            nRechts = nAdr;
                        }
                    }

                    TopPos.TopPos += nRechts;
                    if (!string.IsNullOrEmpty(BonParam.dru.HeadLine1) || !string.IsNullOrEmpty(BonParam.dru.HeadLine2)) { // nur falls vorhanden
                        // HeadLine1 prints in fontBig when the shop head is off (text receipts)
                        // and in fontNorm otherwise.
                        TopPos.TopPos += PrintQLine(TopPos, BonParam.dru.BonKopf ? BonParam.fontNorm : BonParam.fontBig, BonParam.dru.HeadLine1, BonParam.dru.HeadCenter);
                        TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, BonParam.dru.HeadLine2, BonParam.dru.HeadCenter);
                        TopPos.AddNewLine();
                    }
                    else {
                        TopPos.AddNewLine(); // Abstand zum Bonbetrag vergrößern
                    }

                    // bLine records that something was printed in the head section; it decides
                    // whether a separator rule closes that section.
                    bLine = true;
                }
            }
            if (null != bonList.Find(b => (b.TRAIN_RC))) {
                // Training and storno banners appear on every receipt carrying those flags, ahead
                // of the head data; the storno banner is centered in fontXL with 0.7 line extra
                // below.
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontBig, BonDruck.strTraining, false, false);
            }
            if (null != bonList.Find(b => (b.TSTOR_RC))) {
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontXL, BonDruck.strStorno, true, false) + (NewLine * 0.7f);
            }

            // zuerst kopf drucken !
            if (!bBon && bonHead != null) {
                if (bonEnde == null) {
                    // bonEnde falls back to bonHead so later code never sees it empty once a head
                    // exists.
                    bonEnde = bonHead;
                }
                if (BonParam.dru.BonDatum | bPText) {
                    // List receipts show the print time, other receipts the date of their head
                    // line.
                    TopPos.TopPos += PrintTabLine(
                        TopPos,
                        BonParam.fontBold,
                        "Datum:",
                        BonParam.fontNorm,
                        String.Format("{0:dd.MM.yyyy HH:mm}", bPListe ? DateTime.Now : bonHead.BelegDatumUhrzeit));

                    bLine = true;
                }

                if (false == bPSeite1) {
                    // Receipt number and label come from bonHead. Lists and printers with
                    // BonNummer off print the receipt type as a big headline instead.
                    if (BonParam.dru.BonNummer && !bPListe) {
                        if (!string.IsNullOrEmpty(bonHead.strBelegTxt)) {
                            TopPos.TopPos += PrintTabLine(
                             TopPos,
                             BonParam.fontBold,
                             bonHead.strBelegTxt + ":",
                             BonParam.fontNorm,
                             bonHead.strBelegNum);

                            // With both a receipt and an invoice number set, a copy of the head
                            // with BelegNummer 0 produces a second label and number pair.
                            if ((bonHead.BelegNummer > 0) && (bonHead.ReNummer > 0)) {
                                // Kundennummer auch drucken
                                Bon b = new Bon(bonHead);
                                b.BelegNummer = 0;
                                TopPos.TopPos += PrintTabLine(
                                   TopPos,
                                   BonParam.fontBold,
                                   b.strBelegTxt + ":",
                                   BonParam.fontNorm,
                                   b.strBelegNum);

                            }
                            bLine = true;
                        }
                    }
                    else {
                        TopPos.TopPos += PrintLine(TopPos, BonParam.fontBig, BonDruck.HeadBonArt(bonHead), false, false);
                    }
                }
                if (bPListe == true) {
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontBig, bonHead.bereich.strArt + " Liste");
                    bLine = true;
                }

                // Head-type lines print in list order: Head bold; Info plain, except a 'Referenz:'
                // prefix that becomes a bold label over the indented rest; address and customer
                // blocks line by line under a bold label; appointments as label and value. Address
                // lines only appear here with KopfRechts off, since they otherwise sit beside the
                // header.
                bonList.HeadBons().ForEach(b => {
                    if (null == b) {
                        return;
                    }
                    bLine = true;
                    if (b.ZeileArt == Bon.Zeile.Head) {
                        TopPos.TopPos += PrintQLine(TopPos, BonParam.fontBold, b.Text);
                    }
                    else if (b.ZeileArt == Bon.Zeile.Info) {
                        if (b.Text.StartsWith("Referenz:", StringComparison.InvariantCultureIgnoreCase))
                        {
                            TopPos.AddNewLine();
                            TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Referenz:", false, false);
                            TopPos.Indent = true;
                            TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, b.Text.Substring("Referenz:".Length), false);
                            TopPos.Indent = false;
                        }
                        else
                        {
                            TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, b.Text);
                        }
                        bLine = true;
                    }
                    else if ((b.ZeileArt == Bon.Zeile.Adresse) && BonParam.dru.Adresse && (BonParam.dru.KopfRechts == false)) {
                        string[] arrText = b.arrTextLF;
                        TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Adresse:", false, false);
                        TopPos.Indent = true;
                        for (int i = 0; i < arrText.Length; i++) {
                            TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, arrText[i]);
                        }
                        TopPos.Indent = false;
                        bLine = true;

                    }
                    else if ((b.ZeileArt == Bon.Zeile.Termin) && BonParam.dru.Termin) {
                        TopPos.TopPos += PrintTabLine(
                                TopPos,
                                BonParam.fontBold,
                                "Termin:",
                                BonParam.fontNorm,
                                b.Text);
                        bLine = true;
                    }
                    else if ((b.ZeileArt == Bon.Zeile.Kunde) && BonParam.dru.Adresse && (b.Text.Length > 0)) {
                        string[] arrText = b.arrTextLF;
                        TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Kunde:", false, false);
                        TopPos.Indent = true;
                        for (int i = 0; i < arrText.Length; i++) {
                            TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, arrText[i]);
                        }
                        TopPos.Indent = false;
                        bLine = true;
                    }
                });
                // Without any customer line, PLU_KopfPlatzKunde prints empty dotted fields for a
                // customer and an address, three lines each, to be filled in by hand.
                if (null == bonList.Find(b => (b.ZeileArt == Bon.Zeile.Kunde)) && BonParam.dru.PLU_KopfPlatzKunde && (BonParam.dru.KopfRechts == false)) {
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Kunde:", false, false);
                    TopPos.Indent = true;
                    for (int i = 0; i < 3; i++) {
                        TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, ".  .  .  .  .  .  .  .  .  .");
                    }
                    TopPos.Indent = false;
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Adr.:", false, false);
                    TopPos.Indent = true;

                    for (int i = 0; i < 3; i++) {
                        TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, ".  .  .  .  .  .  .  .  .  .");
                    }
                    TopPos.Indent = false;
                    bLine = true;
                }

                // The area line appears on sales receipts only. The inner test lets every non-bar
                // area through, but bar areas only when their number is not 0.
                if (false == bLager && false == bPListe && BonParam.dru.BereichNr && !bonHead.bereich.IsEmpty) {
                    if (!bonHead.bereich.IsBar || (bonHead.bereich.nNum != 0)) {  // Bar 0 soll gedruckt werden
                        // The large form prints the area name in fontXXL. While drawing, the
                        // cursor only moves by the 0.5 and 1.8 line gaps around it; a measuring
                        // pass adds the XXL height of 'Zahlungsart: ' between those gaps.
                        if (BonParam.dru.BereichNrGross) {
                            SizeF szFkss = ev.Graphics.MeasureString("Zahlungsart: ", BonParam.fontXXL);
                            TopPos.AddNewLine(.5f);
                            if (TopPos.IsDraw) {
                                PrintLine(TopPos, BonParam.fontXXL, bonHead.bereich.Name, false, false);
                            }
                            else {
                                TopPos.TopPos += szFkss.Height;
                            }
                            TopPos.AddNewLine(1.8f);
                        }
                        else if (!helper.IsStrNull(bonHead.bereich.Name)) {
                            TopPos.TopPos += PrintTabLine(
                                TopPos,
                                BonParam.fontNorm,
                                "Bereich:",
                                BonParam.fontBold,
                                bonHead.bereich.Name);
                        }
                        bLine = true;
                    }
                }
                if (!bPListe && BonParam.dru.BedienerNr && bonHead.Bediener > 0) {
                    // Large operator form: the bold label with the number, and the operator's
                    // display name in fontXXL starting after a gap as wide as 'Zahlungsart: ' in
                    // bold.
                    if (BonParam.dru.BedienerGross) {
                        SizeF szFkss = ev.Graphics.MeasureString("Zahlungsart: ", BonParam.fontBold);
                        TopPos.AddNewLine(.5f);
                        if (TopPos.IsDraw) {
                            PrintLine(TopPos, BonParam.fontBold, String.Format("Bediener: {0}", bonHead.Bediener), false, false);
                            PrintLineX(TopPos.Left + szFkss.Width, TopPos, BonParam.fontXXL, Globals.StammDaten.getStammKellnerDisplay(bonHead.Bediener));

                        }
                        else {
                            TopPos.TopPos += szFkss.Height;
                        }
                        TopPos.AddNewLine(1.8f);
                    }
                    else {
                        TopPos.TopPos += PrintTabLine(
                           TopPos,
                           BonParam.fontBold,
                           "Bediener: ",
                           BonParam.fontNorm,
                           bonHead.Bediener.ToString() + " " + Globals.StammDaten.getStammKellnerDisplay(bonHead.Bediener));
                    }
                    bLine = true;
                }

                // A rule closes the head section when anything was printed there, unless the short
                // form hides the body.
                if (bLine && !bKeinBody) {
                    TopPos.TopPos += PrintHLine(TopPos, NewLine);
                }
            }

            // SeiteFilter is cleared here, so the value 1 set before the head section applied to
            // that section only.
            TopPos.SeiteFilter = 0;
            bonList.FindAll(b => (b.CanPrint(BonParam.nDru) && (b.ZeileArt == Bon.Zeile.Text))).ForEach(b => {
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, b.Text);
            });
            bool bNullbon = false;
            // Freier Bon /  Leerbon
            bonList.FindAll(b => (b.CanPrint(BonParam.nDru) && ((b.bonArt == Bon.BonArt.Null) || (b.bonArt == Bon.BonArt.Start))))?.ForEach(b => {
                bNullbon = true;
                TopPos.AddNewLine(2.0f);
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontXL, b.ZusatzText(), true);
                TopPos.AddNewLine(.5f);

                string strTxt = b.Text; // leerzeile ?
                // A text starting with '_R1-AT' is not printed; it is used as the QR content
                // further down.
                if (strTxt.Length > 0 && !strTxt.StartsWith("_R1-AT")) {
                    TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, strTxt);
                }
                TopPos.AddNewLine(2.0f);


                // SIGNATUR
                string strSig = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(b.Base64Signatur));
                // The signature is stored as Base64 of UTF-8 text; only text starting with
                // 'Sicher' is printed, centered.
                if (strSig.StartsWith("Sicher")) {
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, strSig, true);
                }
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Kassen ID: " + b.KassenID, true);

                // QR - CODE
                if (strTxt.Length == 0 || !strTxt.StartsWith("_R1-AT")) {
                    // Otherwise the QR content is built from the receipt: V2_PUR when QR_Font
                    // names a text font, V2 when it is the QR image mode.
                    strTxt = b.QR(BonParam.dru.QR_Font != StammDrucker.QR ? CODIERUNG.V2_PUR : CODIERUNG.V2);
                }
                if (BonParam.dru.QR_Code && TopPos.IsDraw) {
                    // With a QR font the content prints as text in that font at QR_Size2;
                    // otherwise as a QR image scaled by QR_Size2.
                    if (BonParam.dru.QR_Font != StammDrucker.QR) {
                        Font font = new Font(BonParam.dru.QR_Font, BonParam.dru.QR_Size2);
                        TopPos.TopPos += PrintLine(TopPos, font, strTxt);
                    }
                    else {
                        TopPos.TopPos += PrintQR(TopPos, NewLine, strTxt, BonParam.dru.QR_Size2, false);
                    }
                }

                TopPos.AddNewLine(2.0f);
            });
            // Null, start and registration receipts end here on a single page, after an optional
            // gray line-feed dot.
            if (bNullbon || (null != bonList.Find(bon => ((bon.bonArt == Bon.BonArt.RegKassa) || (bon.bonArt == Bon.BonArt.RegSig))))) {
                if (BonParam.dru.LineFeed > 0) {
                    TopPos.AddNewLine(BonParam.dru.LineFeed);
                    if (TopPos.IsDraw) {
                        ev.Graphics.DrawString(".", BonParam.fontNorm, new SolidBrush(Color.Gray), TopPos.Left, TopPos.Pos);
                    }
                }
                ev.HasMorePages = false;
                return;
            }

            // Buchungen und Summe (adh Bonart)
            if (bPListe) {
                long nSum = 0;

                // Each printable list entry shows its text padded to 10 characters plus an extra:
                // closed receipts their number, open ones their area name, prefixed with '*' when
                // the area has operators, is not bar and its master data sets BEDIENER_EXTRA.
                bonList.FindAll(b => (b.CanPrint(BonParam.nDru) && (b.bonArt == Bon.BonArt.Liste))).ForEach(b => {
                    string strZusatz = "";

                    if (!b.TOFFEN_RC) {
                        strZusatz = b.BelegNummer.ToString();
                    }
                    else {
                        // Bediener ?
                        if (b.bereich.HasKel && !b.bereich.IsBar) {
                            if (Globals.StammDaten.getStammBereich(b.bereich.art, false)?.BEDIENER_EXTRA ?? false) {
                                strZusatz = "*" + b.bereich.Name;
                            }
                        }
                        if (string.IsNullOrEmpty(strZusatz)) {
                            strZusatz = b.bereich.Name; // Z.B. Tischnummer
                        }
                    }

                    TopPos.TopPos = TopPos.TopPos + PrintLine(TopPos, BonParam.fontNorm,
                        string.Format("{0,-10} {1}", b.Text, strZusatz),
                        b.strBetrag(bNetto) + E(BonParam.dru), RightSpace);
                    // The sum adds BetragGesamt of every printed entry.
                    nSum += b.BetragGesamt;
                });
                TopPos.TopPos += PrintHLine(TopPos, NewLine);
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, bNetto ? "Summe Netto:" : "Summe:", helper.Ziff2Komm(nSum, ',') + E(BonParam.dru), RightSpace);
                TopPos.AddNewLine();

                if (TopPos.IsDraw && BonParam.dru.LineFeed > 0) {
                    TopPos.AddNewLine(BonParam.dru.LineFeed);
                    ev.Graphics.DrawString(".", BonParam.fontNorm, new SolidBrush(Color.Gray), TopPos.Left, TopPos.Pos);
                }
                // More pages are requested when the content ran past the page, never for label
                // printers; the page footer only appears on multi-page output.
                ev.HasMorePages = TopPos.IsOver(0) && !BonParam.dru.Etikett;
                if (ev.HasMorePages || BonParam.Seite > 1) {
                    PrintSeite(TopPos, BonParam);
                }
                BonParam.Seite++;
                return;
            }


            ////////////////////////////////////////////////////////////////////////////////
            long sumZwSumme = 0; // Zwischensumme für BonArt.TBEI_RC

            // sumZwSumme, just above, is the running total since the last printed subtotal;
            // zwSumPrinted records whether any subtotal was printed.
            bool zwSumPrinted = false;
            int nRKSVPositionen = 0;
            // Buchungen
            bool bTrain = null != bonList.Find(b => (b.TRAIN_RC));
            bool bHaus = null != bonList.Find(b => (b.THAUS_RC));


            // RKSV bookings: printable PLU, section and side-dish lines plus subtotal markers,
            // without vouchers and RKSV-free lines. Every match is counted in nRKSVPositionen even
            // in the short form, and that count later decides whether the total and the signature
            // print.
            bonList.FindAll(b => (b.CanPrint(BonParam.nDru) && !b.GutKas && !b.KEIN_RKSV_RC && (b.TPLU_RC || b.TSPA_RC || b.TBEI_RC || (b.ZeileArt == Bon.Zeile.ZwSumme) || (b.ZeileArt == Bon.Zeile.ZwText)))).ForEach(b => {
                nRKSVPositionen++;
                if (!bKeinBody) {
                    if (b.ZeileArt != Bon.Zeile.ZwSumme && b.ZeileArt != Bon.Zeile.ZwText) {
                        DruckBonZeile(ref TopPos, NewLine, RightSpace, ref nSumBon, b);
                        sumZwSumme += b.BetragGesamt;
                    }
                    else if (b.ZeileArt == Bon.Zeile.ZwSumme) {
                        // A subtotal marker prints only if the bookings since the previous one add
                        // up to more than zero, and then restarts the running total.
                        if (sumZwSumme > 0) {
                            if (BonParam.dru.BonSumme) {
                                TopPos.TopPos += PrintZwSumme(TopPos, b.Text, sumZwSumme);
                            }
                            zwSumPrinted = true;
                            sumZwSumme = 0;
                        }
                    }
                    else if (b.ZeileArt == Bon.Zeile.ZwText) {
                        TopPos.TopPos += PrintZwText(TopPos, b.Text);
                    }

                }
            });

            // After the loop the rest is printed only if some subtotal was printed before: amounts
            // 3 and 4, a marker and then 5 print subtotals 7 and 5, while without any marker no
            // subtotal appears at all.
            if (!bKeinBody && zwSumPrinted && ((sumZwSumme > 0) && (BonParam.dru.BonSumme))) {
                TopPos.TopPos += PrintZwSumme(TopPos, "", sumZwSumme);
            }

            // Summenzeilen
            int nPositionen = 0;

            sumZwSumme = 0;
            zwSumPrinted = false;
            Beleg bel = null;
            if (!bLager) {
                // Beleg computes totals, tax tables and payments from all lines; list pages pass
                // printer index -2 instead of this printer's.
                bel = new Beleg(bPSeite1 ? -2 : BonParam.nDru, Globals.StammDaten.sysNetto);
                bel.Add(bonList.Bons, ZahlArt.none, true);

                // RKSV-free bookings and vouchers, counted over all lines without the printer
                // filter; the loop below recounts them whenever the body is printed.
                nPositionen = bonList.FindAll(b => ((b.KEIN_RKSV_RC && (b.TPLU_RC || b.TSPA_RC || b.TBEI_RC || (b.ZeileArt == Bon.Zeile.ZwSumme) || (b.ZeileArt == Bon.Zeile.ZwText))) || b.GutKas))?.Count ?? 0;
                if (nRKSVPositionen > 0) {
                    if (BonParam.dru.BonSumme) {
                        TopPos.TopPos += PrintBelegSumme(TopPos, bel.SumRKSV, bTrain, bHaus);
                    }
                }
                if (!bKeinBody) {
                    // The 'RKSV freie Positionen:' caption only appears when both kinds of
                    // positions exist.
                    if (nPositionen > 0 && nRKSVPositionen > 0 && BonParam.dru.BonSumme) {
                        TopPos.AddNewLine();
                        TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "RKSV freie Positionen:", false, false);
                        TopPos.TopPos += PrintHLine(TopPos, NewLine);
                    }
                    nPositionen = 0;
                    bonList.FindAll(b => (b.KEIN_RKSV_RC && (b.TPLU_RC || b.TSPA_RC || b.TBEI_RC || (b.ZeileArt == Bon.Zeile.ZwSumme) || (b.ZeileArt == Bon.Zeile.ZwText))) || b.GutKas).ForEach(b => {
                        nPositionen++;
                        if (b.ZeileArt == Bon.Zeile.ZwSumme) {
                            // Zwischensumme
                            if (sumZwSumme > 0) {
                                if (BonParam.dru.BonSumme) {
                                    TopPos.TopPos += PrintZwSumme(TopPos, b.Text, sumZwSumme);
                                }
                                zwSumPrinted = true;
                                sumZwSumme = 0;
                            }
                        }
                        else if (b.ZeileArt == Bon.Zeile.ZwText) {
                            TopPos.TopPos += PrintZwText(TopPos, b.Text);
                        }
                        else if (b.ZeileArt == Bon.Zeile.Text) {
                            // A text line with '<' after its first character is drawn as a QR code
                            // of its text.
                            if (b.Text.IndexOf('<') > 0) {
                                TopPos.TopPos += PrintQR(TopPos, NewLine, b.Text, BonParam.dru.QR_Size2, false);
                            }
                            else {
                                DruckBonZeile(ref TopPos, NewLine, RightSpace, ref nSumBon, b);
                            }
                        }
                        else if (b.GutKas) { // GUTSCHEIN_GROSS
                            // Large voucher form: blank lines, the title in fontXL (prefixed 'n *
                            // ' for several pieces), for texts with a '<' marker the part
                            // helper.strBetween finds inside '<>' and before '/' shown in angle
                            // brackets, then the amount in fontBig followed by '€' or ' EUR'.
                            if (BonParam.dru.GUTSCHEIN_GROSS) {
                                TopPos.AddNewLine(2.0f);
                                if (b.Text.IndexOf('<') > 0) {
                                    string strHead = helper.strBetween(b.Text, "<", helper.BETWEEN.Left);
                                    if (b.Stk > 1) strHead = b.strStk + " * " + strHead;

                                    TopPos.TopPos += PrintQLine(TopPos, BonParam.fontXL, strHead, true);
                                    strHead = helper.strBetween(b.Text, "<>", helper.BETWEEN.Inner);
                                    strHead = helper.strBetween(strHead, "/", helper.BETWEEN.Left);
                                    if (!String.IsNullOrEmpty(strHead)) {
                                        TopPos.TopPos += PrintQLine(TopPos, BonParam.fontBig, "<" + strHead + ">", true);
                                    }
                                }
                                else {
                                    string strHead = b.Text;
                                    if (b.Stk > 1) strHead = b.strStk + " * " + strHead;

                                    TopPos.TopPos += PrintQLine(TopPos, BonParam.fontXL, strHead, true);
                                    TopPos.AddNewLine();
                                }
                                TopPos.TopPos += PrintQLine(TopPos, BonParam.fontBig, helper.Ziff2Komm(b.BetragGesamt, ',') + (BonParam.dru.printEUR ? "€" : " EUR"), true);
                            }
                            else {
                                DruckBonZeile(ref TopPos, NewLine, RightSpace, ref nSumBon, b);
                            }
                            sumZwSumme += b.BetragGesamt;

                            // A voucher text with a '<' marker also gets its QR code in both forms
                            // when GUTSCHEIN_QR is set.
                            if (BonParam.dru.GUTSCHEIN_QR && (b.Text.IndexOf('<') > 0)) {
                                TopPos.TopPos += PrintQR(TopPos, NewLine, b.Text, BonParam.dru.QR_Size2, false);
                            }
                        }
                        else {
                            DruckBonZeile(ref TopPos, NewLine, RightSpace, ref nSumBon, b);
                            sumZwSumme += b.BetragGesamt;
                        }
                    });

                    // Same trailing-subtotal rule as for the RKSV bookings.
                    if (zwSumPrinted && (sumZwSumme > 0) && BonParam.dru.BonSumme) {
                        TopPos.TopPos += PrintZwSumme(TopPos, "", sumZwSumme);
                    }
                }


                // The RKSV-free total adds the non-cash and the other sums of the Beleg.
                if (nPositionen > 0) {
                    if (BonParam.dru.BonSumme) {
                        BelegSumme steuer = new BelegSumme(bel.SumUnBar);
                        steuer.Add(bel.SumSonstige);


                        TopPos.TopPos += PrintBelegSumme(TopPos, steuer, bTrain, bHaus);
                    }
                }
            }
            // ECR text lines are framed by a blank line above and below.
            if (bonList.FindAll(b => (b.CanPrint(BonParam.nDru) && (b.ZeileArt == Bon.Zeile.TextMono)))?.Count > 0) {
                TopPos.TopPos += NewLine;
            }
            bonList.FindAll(b => (b.CanPrint(BonParam.nDru) && (b.ZeileArt == Bon.Zeile.TextMono))).ForEach(b => {

                TopPos.TopPos += PrintECR_Line(TopPos, BonParam.fontNorm, b.Text);
            });
            if (bonList.FindAll(b => (b.CanPrint(BonParam.nDru) && (b.ZeileArt == Bon.Zeile.TextMono)))?.Count > 0) {
                TopPos.TopPos += NewLine;
            }

            // Amount sections run for non-ECR receipts that are not stock documents, and for
            // delivery notes when LieferBetrag asks for amounts.
            if (!bBon && (!bLager || (bLieferschein && BonParam.dru.LieferBetrag))) { // kein Lager oder LS-Betrag !
                if (bel == null) {
                    bel = new Beleg(bPSeite1 ? -2 : BonParam.nDru, Globals.StammDaten.sysNetto);
                    bel.Add(bonList.Bons, ZahlArt.none, true);
                }
                // Bar-Umsatz anzeigen
                if (!bPSeite1 && !bPListe) {
                    // Cash, invoice and other taxes each print their own table; empty ones print
                    // nothing.
                    if (BonParam.dru.BonSteuern) {
                        PrintSteuer(TopPos, BonParam, bel.SteuernBar);
                        PrintSteuer(TopPos, BonParam, bel.SteuernRechnung);
                        PrintSteuer(TopPos, BonParam, bel.SteuernSonstige);
                    }
                }

                // When an RKSV receipt also sells vouchers, the overall gross total is shown
                // before the payments.
                if (BonParam.dru.BonSumme || BonParam.dru.Zahlungart) {
                    // SUMME
                    if (nRKSVPositionen > 0 && bel.nSumGutscheinVK != 0) {
                        // Gutscheine von Gesamt_Summe abziehen
                        TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Summe gesamt", helper.Ziff2Komm(bel.nSumTotal, ',') + E(BonParam.dru), RightSpace);
                        TopPos.AddNewLine();
                    }
                }
                // Payment types appear on normal receipts only: a caption when there are several,
                // nonzero amounts in fontXL and zero amounts in bold.
                if (BonParam.dru.Zahlungart) {
                    if (bel.ZahlArten?.Count > 0)  // kein Lagerlieferschein 
                        if (!BonParam.dru.Einzel && !bPSeite1) {
                            if (bel.ZahlArten.Count > 1) {
                                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Zahlungsarten", false, false);
                            }
                            bel.ZahlArten.ForEach(z => {
                                TopPos.TopPos += PrintLine(TopPos, z.Betrag != 0 ? BonParam.fontXL : BonParam.fontBold, z.Text, helper.Ziff2Komm(z.Betrag, ',') + E(BonParam.dru), 0.0f);
                            });
                            TopPos.AddNewLine();
                        }
                }
                if (BonParam.dru.BonSumme) {
                    // Given amount, cash back and change lines, only on normal receipts with a
                    // given amount or cash back.
                    if (bel.nGegeben != 0 || bel.nCashBack != 0) {
                        if (!BonParam.dru.Einzel && !bPSeite1) {
                            if (bel.nCashBack != 0) {
                                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Restwert:", helper.Ziff2Komm(bel.nCashBack, ',') + E(BonParam.dru), 0.0f);
                            }
                            if (bel.nGegeben != 0) {
                                long sumOhneBar = 0;
                                bel.ZahlArten.ForEach(z => {
                                    if (z.zahlArt != ZahlArt.BAR) {
                                        sumOhneBar += z.Betrag;
                                    }
                                });

                                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Gegeben:", helper.Ziff2Komm(bel.nGegeben, ',') + E(BonParam.dru), 0.0f);
                                // Retour is given plus cash back minus total plus non-cash
                                // payments: total 2000, card payment 500 and 5000 given in cash
                                // give 5000 - 2000 + 500 = 3500.
                                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Retour:", helper.Ziff2Komm(bel.nGegeben + bel.nCashBack - bel.nSumTotal + sumOhneBar, ',') + E(BonParam.dru), 0.0f);
                            }
                            TopPos.AddNewLine();
                        }
                    }
                }


                // Signature and QR code for RKSV receipts when QR output is on. bLast is the first
                // end line carrying a receipt number, while the signature text comes from the
                // Beleg's end receipt.
                if (nRKSVPositionen > 0 && bonEnde != null && !bPSeite1 && !bPListe && BonParam.dru.QR_Code) {
                    // SIGNATUR
                    // jeder RKSV-Bon hat z.Z. EIGENE Signatur, ansonsten könnte man sie hier auch am Ende anzeigen
                    // bestimme letzten Bon mit Belegnummer
                    Bon bLast = bonList.Find(b => (b.BelegNummer != 0) && ((b.ZeileArt == Bon.Zeile.BonEinzel) || (b.ZeileArt == Bon.Zeile.BonEnde) || (b.ZeileArt == Bon.Zeile.BonKurz)));
                    if (bLast != null) {
                        string strSig = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(bel.endBon.Base64Signatur));
                        // Only a signature starting with 'Sicher' is printed as text; any
                        // non-empty signature allows the QR code.
                        if (strSig.StartsWith("Sicher")) {
                            TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, strSig, true, false);
                        }
                        if (strSig.Length > 0) {
                            // QR - CODE
                            string strQR = bLast.QR(BonParam.dru.QR_Font == StammDrucker.QR ? CODIERUNG.V2 : CODIERUNG.V2_PUR);
                            if (BonParam.dru.QR_Font != StammDrucker.QR) {
                                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Kassen ID: " + bLast.KassenID, true, false);
                                Font font = new Font(BonParam.dru.QR_Font, BonParam.dru.QR_Size);
                                TopPos.TopPos += PrintLine(TopPos, font, strQR);
                            }
                            else {
                                // Image mode measures first: one line plus the QR height. The ID
                                // and code are drawn only when IsDrawOff accepts that height,
                                // after moving the cursor to at least one line below TopAbs; the
                                // cursor advances by the measured height either way.
                                float szQRneu = NewLine + heightQR(NewLine, strQR, BonParam.dru.QR_Size);
                                if (TopPos.IsDrawOff(szQRneu)) {
                                    if (TopPos.TopPos < TopPos.TopAbs) {
                                        TopPos.TopPos = TopPos.TopAbs + NewLine;
                                    }
                                    float tmp = PrintLine(TopPos, BonParam.fontNorm, "Kassen ID: " + bLast.KassenID, true, false);
                                    PrintQR(TopPos, NewLine, strQR, BonParam.dru.QR_Size, false);
                                }
                                TopPos.TopPos += szQRneu;
                            }
                        }
                        else {
                            // An empty signature prints 'Keine Signatur' instead of a code.
                            TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Keine Signatur", false, false);
                        }
                    }
                }

                // Receipts that sell vouchers can add a 'Begründung:' field followed by three
                // blank lines.
                if (bel.nSumGutscheinVK != 0 && BonParam.dru.Zeile_Begruendung) {
                    TopPos.AddNewLine();
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Begründung:", false, false);
                    TopPos.AddNewLine(3);
                }
                // The signature field appears for voucher sales when Zeile_Unterschrift is set,
                // and on every receipt when Unterschrift is set.
                if ((bel.nSumGutscheinVK != 0 && BonParam.dru.Zeile_Unterschrift) || BonParam.dru.Unterschrift) {
                    TopPos.AddNewLine(3);
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Unterschrift:", false, false);
                    TopPos.TopPos += PrintHLine(TopPos, NewLine);
                }
            }

            // Foot lines print on normal receipts and on delivery notes, not on list pages or ECR
            // receipts; empty foot lines take no space.
            if (!bBon && (!bPSeite1 || bLieferschein)) {
                // Text am Ende ausgeben
                TopPos.AddNewLine();
                TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, BonParam.dru.FootLine1, BonParam.dru.FootCenter);
                TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, BonParam.dru.FootLine2, BonParam.dru.FootCenter);
                TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, BonParam.dru.FootLine3, BonParam.dru.FootCenter);
            }

            if (TopPos.IsDraw && (BonParam.dru.LineFeed > 0)) {
                TopPos.TopPos += NewLine * BonParam.dru.LineFeed;
                ev.Graphics.DrawString(".", BonParam.fontNorm, new SolidBrush(Color.Gray), TopPos.Left, TopPos.Pos);
            }
            // Label printers stop after one page whatever the content height.
            ev.HasMorePages = TopPos.IsOver(0) && !BonParam.dru.Etikett;
            if (ev.HasMorePages || BonParam.Seite > 1) {
                PrintSeite(TopPos, BonParam);
            }

            // Seite counts pages across the PrintPage calls of this document.
            BonParam.Seite++;
        }

        /// <summary>
        /// Prints one booking line in a one-row or two-row form and adds its printed amount to
        /// nSumBon when the amount column is shown; the cursor is advanced through ref.
        /// </summary>
        private void DruckBonZeile(ref PosParam TopPos, float NewLine, float RightSpace, ref long nSumBon, Bon bon) {
            bool bNetto = Globals.StammDaten.sysNetto;
            // BonDruck.IsEprs and IsSum decide per printer and booking whether the unit price and
            // the line amount appear.
            bool bEinzPreis = BonDruck.IsEprs(BonParam.dru, bon);
            bool bSumme = BonDruck.IsSum(BonParam.dru, bon);
            bool bZLin = BonParam.dru.print2zeilen;
            bool bPluBig = false;
            bool bOnlyBez = false;

            if (bon.TPLU_RC) {
                // Large-name flags come from the PLU, section or side-dish master data; side
                // dishes are looked up at index Plu - 1, and their PL_KEIN_STK hides the quantity.
                bPluBig = Globals.StammDaten.getStammPLU(bon.Plu, false, true)?.PL_NAME_GROSS ?? false;
            }
            if (bon.TSPA_RC) {
                bPluBig = Globals.StammDaten.getStammSparte(bon.Sparte, false)?.SP_NAME_GROSS ?? false;
            }
            if (bon.TBEI_RC) {
                bPluBig = Globals.StammDaten.getStammBeilage(bon.Plu - 1, false)?.PL_NAME_GROSS ?? false;
                bOnlyBez = Globals.StammDaten.getStammBeilage(bon.Plu - 1, false)?.PL_KEIN_STK ?? false;
            }
            float szNum = GraphicHelper.szNum(TopPos.ev.Graphics, BonParam.fontNorm);


            // The number column shows the PLU for articles and side dishes, the section number for
            // section bookings and nothing otherwise.
            string strPLU = BonParam.dru.BonPluNummer ? ((bon.TPLU_RC || bon.TBEI_RC) ? bon.Plu.ToString() : (bon.TSPA_RC ? bon.Sparte.ToString() : "")) : "";
            string[] arrBonTxt = bon.arrText;
            // PLU_ersteZeile keeps only the first line of the booking text.
            if (BonParam.dru.PLU_ersteZeile) {
                string[] arrTmp = helper.Split(bon.Text, true);
                arrBonTxt = new string[] { arrTmp[0] };
            }

            // Barcode bei PLU-Übernahme in den Bontext einfügen
            if (BonParam.dru.AddBarcode && !string.IsNullOrEmpty(bon.Barcode)) {
                List<string> arrTmp = arrBonTxt.ToList();
                arrTmp.Add(bon.Barcode);
                arrBonTxt = arrTmp.ToArray();
            }

            string strStk = "";
            if (!bOnlyBez) {
                // A quantity shows for articles and side dishes unless single-piece printing per
                // piece is active.
                if (!BonParam.dru.Einzel || (BonParam.dru.Einzel && !BonParam.dru.EinzelPerStk)) {
                    if (bon.TPLU_RC || bon.TBEI_RC) {
                        strStk = bon.strStk;
                    }
                }
            }
            float szStk = GraphicHelper.szMenge(TopPos.ev.Graphics, BonParam.dru.BonNameBreit ? BonParam.fontBold : BonParam.fontNorm);
            // Menge kleiner Drucken !
            if ((!bon.PL_STK3KOM && bon.Stk < 1000 && bon.Stk > -100)) {
                // Quantities above -100 and below 1000 without three decimals use the narrow
                // quantity column.
                szStk = GraphicHelper.szMengeKlein(TopPos.ev.Graphics, BonParam.dru.BonNameBreit ? BonParam.fontBold : BonParam.fontNorm);
            }

            // The unit text between quantity and name is the booking's own unit when TEINHEIT_RC
            // is set and ' x ' otherwise; without a quantity it is empty.
            string Einheit = ((bon.TPLU_RC || bon.TBEI_RC) && !String.IsNullOrEmpty(strStk)) ? (bon.TEINHEIT_RC ? " " + bon.Einheit + " " : " x ") : "";
            float szEinheit = TopPos.ev.Graphics.MeasureString(Einheit, BonParam.dru.BonNameBreit ? BonParam.fontBold : BonParam.fontNorm).Width;

            string sEPreis = "";
            float szEPreis = GraphicHelper.szPreis(TopPos.ev.Graphics, BonParam.fontNorm) + TopPos.ev.Graphics.MeasureString(E(BonParam.dru), BonParam.fontNorm).Width;
            if (bEinzPreis) {
                sEPreis = bon.TPLU_RC ? helper.Ziff2Komm(bNetto ? bon.Netto(bon.VollEPreis) : bon.Brutto(bon.VollEPreis), ',') + E(BonParam.dru) : "";
            }

            string sBetrag = "";
            if (bSumme) { //gegebenenfalls Brutto- und Nettowert vertauschen 
                // Discounted lines print their full price here, the discount follows as its own
                // row; the printed amount is also the one added to nSumBon.
                long bt = bon.Rabatt > 0 ? bon.BetragVoll(bNetto) : bon.Betrag(bNetto);
                sBetrag = helper.Ziff2Komm(bt, ',') + E(BonParam.dru); //Summe positionsbezogen
                nSumBon = nSumBon + bt; // Gesamtsumme dokumentieren, gegebenenfalls Brutto- und Nettowert vertauschen 
            }

            float szBetrag = TopPos.ev.Graphics.MeasureString(" " + sBetrag, BonParam.fontNorm).Width;
            // szRabatt, the width of ' 123.456,00', is kept free for the amount when a unit price
            // stands before it.
            float szRabatt = TopPos.ev.Graphics.MeasureString(" 123.456,00", BonParam.fontNorm).Width;

            // Total width of everything right of the name: quantity and unit, number, unit price,
            // amount and the tax-letter column. For 30 + 10 + 0 + 50 + 60 + 15 = 165 on a page 500
            // wide, EZleft leaves 335 for the name.
            float szRight = ((BonParam.dru.Einzel && BonParam.dru.EinzelPerStk) ? 0 : (szStk + szEinheit)) +
                                (BonParam.dru.BonPluNummer ? szNum : 0) + (bEinzPreis ? szEPreis : 0) + (bSumme ? szBetrag + RightSpace : 0);
            // Texts with several lines always take the two-row form.
            if (arrBonTxt.Length > 1) {
                bZLin = true; // mehrzeilige Bontexte müssen mit 2Zeilen drucken
            }
            float width = TopPos.ev.Graphics.MeasureString(arrBonTxt[0], BonParam.dru.BonNameBreit ? BonParam.fontBold : BonParam.fontNorm).Width;
            float EZleft = TopPos.Width - szRight;

            // A name wider than EZleft switches to two rows when print2zeilenAuto is set, or
            // whenever less than the bold width of '12345' is left.
            if ((EZleft < width) && (BonParam.dru.print2zeilenAuto || EZleft < TopPos.ev.Graphics.MeasureString("12345", BonParam.fontBold).Width)) {
                bZLin = true;
            }

            float xLeft = TopPos.Left;

            // Two-row form: quantity, number and name on top, with the name re-split to the
            // remaining width and continuation lines indented; then a row with quantity, unit
            // price and amount.
            if (bZLin) { // nix passt...     
                Font font = BonParam.dru.BonNameBreit || bon.TBEI_RC || bon.TENDER_RC ? BonParam.fontBold : BonParam.fontNorm;
                float height = TopPos.ev.Graphics.MeasureString("Äy", font).Height;
                float hZeile = 0.0f;
                float newpos = 0.0f;
                // Without a unit price quantity and unit go on the first row and continuation
                // lines start after them; with a unit price they move to the price row.
                if (!bEinzPreis) { // EPreis ist rechtsbündig = soll rechte Position einhalten
                    xLeft += PrintLineX(xLeft, TopPos, BonParam.dru.BonNameBreit ? BonParam.fontBold : BonParam.fontNorm, strStk, szStk, true);
                    xLeft += PrintLineX(xLeft, TopPos, BonParam.dru.BonNameBreit ? BonParam.fontBold : BonParam.fontNorm, Einheit);
                    hZeile = xLeft;
                }

                if (BonParam.dru.BonPluNummer) { // PLU-Nummer
                    xLeft += PrintLineX(xLeft, TopPos, font, strPLU, szNum, true);
                    xLeft += PrintLineX(xLeft, TopPos, font, " - ");
                }
                newpos = xLeft;

                if (bEinzPreis) { // bestimme H-Pos für Zeile 2
                    hZeile = xLeft;
                }

                // reSplit fits the text lines into the width right of the number column.
                arrBonTxt = GraphicHelper.reSplit(TopPos.ev.Graphics, font, arrBonTxt, TopPos.Width - (xLeft));

                for (int i = 0; i < arrBonTxt.Length; i++) {
                    PrintLineX(i == 0 ? newpos : hZeile, TopPos, font, arrBonTxt[i]);
                    TopPos.TopPos += height; // soll immer 2 zeilig sein... 
                }

                // Side dishes print no price row.
                if (!bon.TBEI_RC && (bEinzPreis | bSumme)) { //Einzelpreis und Summe
                    xLeft = TopPos.Left;

                    if (bEinzPreis) { // EPreis ist rechtsbündig = soll rechte Position einhalten
                        xLeft += PrintLineX(xLeft, TopPos, BonParam.dru.BonNameBreit ? BonParam.fontBold : BonParam.fontNorm, strStk, szStk, true);
                        xLeft += PrintLineX(xLeft, TopPos, BonParam.dru.BonNameBreit ? BonParam.fontBold : BonParam.fontNorm, Einheit);
                        xLeft += PrintLineX(xLeft, TopPos, BonParam.fontNorm, sEPreis, szEPreis, true);
                    }

                    if (bSumme) {
                        // The tax letter is 'A' plus the tax type (type 1 gives 'B') when the
                        // printer prints tax tables, and a space otherwise.
                        char cMwst = (char)((ushort)((BonParam.dru.BonSteuern) ? ((ushort)'A') + (int)(bon.mwstTyp) : ' ')); //Mwst.-Bezeichnung anfügen

                        xLeft = TopPos.Right - szBetrag - RightSpace;
                        PrintLineX(xLeft, TopPos, BonParam.fontNorm, sBetrag, szBetrag, true);
                        PrintLineX(xLeft + szBetrag, TopPos, BonParam.fontNorm, cMwst.ToString(), RightSpace, true);
                    }
                    TopPos.TopPos += NewLine; //mit 2 Zeilen belegt, erhalten Summe und Einzelpreis neue .TopPos
                    // A per-line discount adds a row with the rate, comma-formatted when
                    // RABATT_KOMMA is set, and the discount amount.
                    if (bSumme && bon.EINZEL_RABATT && bon.Rabatt > 0) {
                        string strRabatt = bon.RABATT_KOMMA ? helper.Ziff2Komm(bon.Rabatt, ',') : bon.Rabatt.ToString();
                        TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, strRabatt + "% Rabatt", bon.strRabattBetrag(bNetto) + E(BonParam.dru), RightSpace);

                    }
                }
            }
            else {
                // One-row form: quantity, number and clipped name from the left, unit price and
                // amount at fixed positions from the right.
                if (szStk > 0) {
                    xLeft += PrintLineX(xLeft, TopPos, BonParam.dru.BonNameBreit ? BonParam.fontBold : BonParam.fontNorm, strStk, szStk, true);
                    xLeft += PrintLineX(xLeft, TopPos, BonParam.dru.BonNameBreit ? BonParam.fontBold : BonParam.fontNorm, Einheit);
                }

                if (BonParam.dru.BonPluNummer) { // PLU-Nummer
                    xLeft += PrintLineX(xLeft, TopPos, BonParam.fontNorm, strPLU, szNum, true);
                    xLeft += PrintLineX(xLeft, TopPos, BonParam.fontNorm, " - ");
                }

                float xRight = TopPos.Right;
                if (bSumme) {
                    xRight = TopPos.Right - szBetrag - RightSpace;
                }
                // With a unit price the name ends before both price columns, at Right - RightSpace
                // - szRabatt - szEPreis.
                if (sEPreis.Length > 0) {
                    xRight = TopPos.Right - RightSpace - szRabatt - szEPreis;
                }

                Font font = BonParam.dru.BonNameBreit || bon.TBEI_RC || bon.TENDER_RC ? BonParam.fontBold : BonParam.fontNorm;
                if (bPluBig) {
                    // Large names use 1.5 times the font size, 10 pt becoming 15 pt; the row
                    // height below is measured with this font.
                    font = new Font(font.FontFamily, (font.Size * 1.5f));  // Name groß drucken 50%
                }
                float nHeight = TopPos.ev.Graphics.MeasureString("Äy", font).Height;
                PrintTextClip(xLeft, xRight, TopPos, font, arrBonTxt[0]);

                if (!bon.TBEI_RC) {
                    if (bEinzPreis) {
                        // After the unit price xRight moves on to the amount column.
                        PrintLineX(xRight, TopPos, BonParam.fontNorm, sEPreis, szEPreis, true);
                        xRight = TopPos.Right - szBetrag - RightSpace;
                    }

                    if (bSumme) {
                        char cMwst = (char)((ushort)((BonParam.dru.BonSteuern) ? ((ushort)'A') + (int)(bon.mwstTyp) : ' ')); //Mwst.-Bezeichnung anfügen
                        PrintLineX(xRight, TopPos, BonParam.fontNorm, sBetrag, szBetrag, true);
                        PrintLineX(xRight + szBetrag, TopPos, BonParam.fontNorm, cMwst.ToString(), RightSpace, true);
                    }
                }
                TopPos.TopPos += nHeight;


                if (bSumme && bon.EINZEL_RABATT && bon.Rabatt > 0) {
                    string strRabatt = bon.RABATT_KOMMA ? helper.Ziff2Komm(bon.Rabatt, ',') : bon.Rabatt.ToString();

                    // The discount row is indented by eight spaces.
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "        " + strRabatt + "% Rabatt", bon.strRabattBetrag(bNetto) + E(BonParam.dru), RightSpace);
                }

            }
        }

        //////////////////////////////////////////////////////
        public void printBonListe(BonListe bonList, StammDrucker dru, int nDru) {
            // Stored before Print so PrintPageBonListe can read the list on every page.
            BonParam = new PrintBonParam(bonList, dru, nDru); // Festlegung der Layoutparameter
            try {
                pd = newPrintDocument(dru, PrFilePrefix(dru.Index, "BON_Liste"));
                pd.PrintPage += new PrintPageEventHandler(PrintPageBonListe);
                pd.Print();
            }
            catch (Exception ex) { Globals.KassaLog.FatalFormat(string.Format("printBonListe A4(nDru = {0}): \n{1}\n{2}", nDru, ex.Message, ex.StackTrace)); }
        }

        //////////////////////////////////////////////////////
        private void PrintBonListTabHead(ref PosParam TopPos) {
            // Title from the first list line, the operator when set, a blank line, the column
            // headings and a rule.
            float nHFont = BonParam.fontNorm.Height;

            Bon b = BonParam.bon(0);
            TopPos.TopPos += PrintLine(TopPos, BonParam.fontBig, b.Text.Replace('?', ' ').Replace("  ", " "), false, false);
            if (b.Bediener > 0) {
                TopPos.TopPos += PrintLine(
                    TopPos,
                    BonParam.fontBold,
                    $"Bediener: {b.Bediener}", false, false);
            }
            TopPos.TopPos += nHFont;
            // A default DateTime makes PrintBonListZeile print the headings 'Datum' and 'Zeit'
            // instead of values.
            TopPos.TopPos += PrintBonListZeile(TopPos, BonParam, BonParam.fontBold, new DateTime(), "Beleg", "Bereich", "Summe", "");
            TopPos.TopPos += PrintHLine(TopPos, nHFont);
        }

        /// <summary>
        /// Prints one list row and returns its height: date at the left margin, time right-aligned
        /// at the end of its column, receipt number right-aligned after it (at the right margin in
        /// the short size), text beside or below, amount right-aligned 2 units before the right
        /// space and flags inside that space. It draws even when measuring.
        /// </summary>
        private float PrintBonListZeile(PosParam TopPos, PrintBonParam param, Font font, DateTime BelegDatum, string strBeleg, string strText, string strBetrag, string strZusatz) {
            SizeF szCurrent = TopPos.ev.Graphics.MeasureString("X", font);

            string strDate = "Datum";
            if (BelegDatum != new DateTime()) {
                strDate = BelegDatum.ToString("dd.MM.yyyy");
            }
            string strTime = "Zeit";
            if (BelegDatum != new DateTime()) {
                strTime = BelegDatum.ToString("HH:mm");
            }

            // Datum
            float ldatum = TopPos.Left;
            float topdatum = TopPos.Pos;
            TopPos.ev.Graphics.DrawString(strDate, font, SystemBrushes.WindowText, ldatum, topdatum);
            ldatum += param.szDatum;
            // Uhrzeit
            ldatum += param.szUhr;
            TopPos.ev.Graphics.DrawString(strTime, font, SystemBrushes.WindowText, ldatum - TopPos.ev.Graphics.MeasureString(strTime, font).Width, topdatum);
            // belegNr
            ldatum += param.szBeleg;
            if (param.printSize == PrintSize.kurz) {
                ldatum = TopPos.Right;
            }

            if (strBeleg.Length > 0) {
                TopPos.ev.Graphics.DrawString(strBeleg, font, SystemBrushes.WindowText, ldatum - TopPos.ev.Graphics.MeasureString(strBeleg, font).Width, topdatum);
            }

            // Text
            float sz = TopPos.ev.Graphics.MeasureString(strText, font).Width;
            // In the short size, or when the text would pass the right margin, the text goes to a
            // second row, which the returned height includes.
            if (param.printSize == PrintSize.kurz || (ldatum + sz) > TopPos.Right) { // zwei Zeilen
                ldatum = TopPos.Left;
                topdatum += szCurrent.Height;
            }
            else {
                ldatum += 5; // Folgebreiten anpassen
            }


            if (strText.Length > 0) {
                TopPos.ev.Graphics.DrawString(strText, font, SystemBrushes.WindowText, ldatum, topdatum);
            }

            // szRightSpace einhalten
            ldatum = TopPos.Right - param.szRightSpace - 2;
            TopPos.ev.Graphics.DrawString(strBetrag, font, SystemBrushes.WindowText, ldatum - TopPos.ev.Graphics.MeasureString(strBetrag, font).Width, topdatum);

            ldatum += 2;
            if (strZusatz.Length > 0) {
                TopPos.ev.Graphics.DrawString(strZusatz, font, SystemBrushes.WindowText, ldatum, topdatum);
            }
            // The height is one row, or two when the text moved down.
            return (topdatum - TopPos.Pos + szCurrent.Height);
        }

        /// <summary>
        /// Prints one page of the receipt list. Every call walks all rows from the start, drawing
        /// only rows after BonParam.nLine but summing all of them, so sumBar already holds the
        /// carry-over at the top of a new page.
        /// </summary>
        private void PrintPageBonListe(object sender, PrintPageEventArgs ev) {
            float nHFont = BonParam.fontNorm.Height;
            PosParam TopPos = new PosParam(BonParam.Seite, BonParam.MarginH, BonParam.MarginV, ev, nHFont);
            // Column widths are computed from this page's Graphics before any row is drawn.
            BonParam.SetBonListBreiten(ev);
            bool bHead = false;

            // Summenzeilen
            long sumBar = 0;
            long sumHaus = 0;
            long sumAusgabe = 0;
            long innTraining = 0;
            long sumOhneBar = 0;
            long sumEingabe = 0;
            long sumGutscheine = 0;

            // Rows start at the top margin on every page.
            TopPos.TopPos = TopPos.TopAbs;

            // Shop header, head lines, register ID and print time appear on page 1 only.
            if (BonParam.Seite == 1) {
                TopPos.TopPos += PrintHeader(TopPos, BonParam, false);
                TopPos.TopPos += nHFont;

                if (!string.IsNullOrEmpty(BonParam.dru.HeadLine1) || !string.IsNullOrEmpty(BonParam.dru.HeadLine2)) {
                    TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, BonParam.dru.HeadLine1, BonParam.dru.HeadCenter);
                    TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, BonParam.dru.HeadLine2, BonParam.dru.HeadCenter);
                    TopPos.TopPos += nHFont;
                }

                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, $"Kassen ID: {Globals.StammDaten.KassenID}");
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Datum: " + String.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now));

            }


            ZahlArt zaFilter = ZahlArt.none;
            // Filter lines print on every page; one carrying a payment type makes the amount
            // column show each receipt's share of that type.
            BonParam.bonList.FindAll(b => (b.ZeileArt == Bon.Zeile.Filter)).ForEach(b => {
                TopPos.TopPos += PrintLine(
                                TopPos,
                                BonParam.fontNorm, b.Display);
                if (b.zahlArt != ZahlArt.none) {
                    zaFilter = b.zahlArt;
                }
            });

            PrintBonListTabHead(ref TopPos); // 3 pos, 1 line , Header

            for (int n = 0; n < BonParam.Count; n++) {
                Bon bon = BonParam.bon(n);

                if (bon.ZeileArt != Bon.Zeile.Filter && bon.ZeileArt != Bon.Zeile.Head && bon.ZeileArt != Bon.Zeile.Info) {
                    //Buchungen drucken
                    if (n > BonParam.nLine) {
                        // Rows up to nLine were printed on earlier pages; on later pages the first
                        // new row is preceded by 'Übertrag:' with the running cash sum.
                        if (!bHead) {
                            if (BonParam.Seite > 1) {
                                TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Übertrag:", helper.Ziff2Komm(sumBar, ',') + E(BonParam.dru), BonParam.szRightSpace);
                            }
                        }
                        bHead = true;

                        string sTxt = "";
                        bool bAus = false;
                        // Flag text: a failed signature gives ' Ausfall' or 'Aus', then training,
                        // storno and house follow as words in the long size or as letters
                        // otherwise, letters also after 'Aus'. Day and month closings replace all
                        // flags.
                        if (bon.Base64Signatur == Bon.AusgefallenB64) {
                            sTxt = BonParam.printSize == PrintSize.lang ? " Ausfall" : "Aus";
                            bAus = true;
                        }

                        if (bon.TRAIN_RC) {
                            sTxt += (!bAus && BonParam.printSize == PrintSize.lang) ? " Training" : "T";
                        }
                        if (bon.TSTOR_RC) {
                            sTxt += (!bAus && BonParam.printSize == PrintSize.lang) ? " Storno" : "S";
                        }
                        if (bon.THAUS_RC) {
                            sTxt += (!bAus && BonParam.printSize == PrintSize.lang) ? " Haus" : "H";
                        }
                        if (bon.bonArtTag) {
                            sTxt = ((!bAus && BonParam.printSize == PrintSize.lang) ? " Tag" : "Tag");
                        }
                        if (bon.bonArtMon) {
                            sTxt = ((!bAus && BonParam.printSize == PrintSize.lang) ? " Monat" : "Mon");
                        }
                        // RKSV-free lines show their text; stock entries show no amount.
                        if (bon.KEIN_RKSV_RC) {
                            string strTxt = bon.Text;
                            strTxt = strTxt.Replace('?', ' ');
                            strTxt = strTxt.Replace("  ", " ");

                            TopPos.TopPos += PrintBonListZeile(TopPos,
                                          BonParam,
                                          BonParam.fontBold,
                                          bon.BelegDatumUhrzeit,
                                          bon.strBelegNum,
                                          strTxt,
                                          bon.Lagein ? "" : helper.Ziff2Komm(bon.BetragGesamt, ',') + E(BonParam.dru),
                                          sTxt);
                        }
                        else if (bon.bonArt == Bon.BonArt.Start || bon.bonArt == Bon.BonArt.Null) {
                            TopPos.TopPos += PrintBonListZeile(TopPos,
                                          BonParam,
                                          BonParam.fontBold,
                                          bon.BelegDatumUhrzeit,
                                          bon.strBelegNum,
                                          bon.Display,
                                          "",
                                          sTxt);

                        }
                        else if (bon.bonArtAbr) {
                            // Closings show the operator number and period, or 'Tag Abschluß'/'Mon
                            // Abschluß' for register-wide ones, with the amount in brackets; a
                            // negative operator number prints as positive.
                            string abr;

                            if (bon.Bediener > 0) {
                                abr = $"Bed: {bon.Bediener} - " + (bon.bonArtTag ? "Tag" : "Monat");
                            }
                            else if (bon.Bediener < 0) {
                                abr = $"Bed: {0 - bon.Bediener} - " + (bon.bonArtTag ? "Tag" : "Monat");
                            }
                            else {
                                abr = bon.bonArtTag ? "Tag Abschluß" : "Mon Abschluß";
                            }
                            TopPos.TopPos += PrintBonListZeile(TopPos,
                                          BonParam,
                                          BonParam.fontBold,
                                          bon.BelegDatumUhrzeit,
                                          bon.strBelegNum,
                                          abr,
                                          "(" + helper.Ziff2Komm(bon.BetragGesamt, ',') + E(BonParam.dru) + ")",
                                          sTxt);
                        }
                        else {
                            // Cash, invoice or delivery and list receipts print in the normal
                            // font, all others bold.
                            Font font = (bon.Bar || bon.ReLs || (bon.bonArt == Bon.BonArt.Liste)) ? BonParam.fontNorm : BonParam.fontBold;

                            string sBetrag = helper.Ziff2Komm((zaFilter == ZahlArt.none) ? bon.BetragGesamt : bon.BetragZahlArt(zaFilter), ',');

                            TopPos.TopPos += PrintBonListZeile(TopPos,
                                          BonParam,
                                          font,
                                          bon.BelegDatumUhrzeit,
                                          bon.strBelegNum,
                                          bon.bereich.Name,
                                          sBetrag + E(BonParam.dru),
                                          sTxt);
                        }
                    }

                    // Only cash, invoice or delivery and list receipts count: training and house
                    // amounts go into their own sums, everything else into sumBar, with storno
                    // amounts also collected in sumAusgabe.
                    if (bon.Bar || bon.ReLs || (bon.bonArt == Bon.BonArt.Liste)) {
                        if (bon.TRAIN_RC) {
                            innTraining += bon.BetragGesamt;
                        }
                        else if (bon.THAUS_RC) {
                            sumHaus += bon.BetragGesamt;
                        }
                        else {
                            if (bon.TSTOR_RC) {
                                sumAusgabe += bon.BetragGesamt;
                            }
                            sumBar += bon.BetragGesamt;
                        }
                    }
                }

                // Page break when IsOver is true for a reserve of three lines and a third: 15-unit
                // lines reserve 45 + 5 = 50, while 14.6 is truncated by the int casts to 42 + 4 =
                // 46. The optional subtotal and the footer print, and nLine keeps this row so the
                // next page continues after it.
                if (TopPos.IsOver((3 * (int)nHFont) + ((int)nHFont / 3))) {
                    if (BonParam.dru.BonZeileSumme) {
                        TopPos.TopPos += PrintHLine(TopPos, nHFont);
                        TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Zwischensumme:", helper.Ziff2Komm(sumBar, ',') + E(BonParam.dru), BonParam.szRightSpace);
                    }

                    TopPos.TopPos += PrintSeite(TopPos, BonParam);
                    PrintDruLinefeed(TopPos, BonParam);

                    ev.HasMorePages = !BonParam.dru.Etikett;
                    BonParam.nLine = n;
                    BonParam.Seite++;
                    return; // gehe wieder hier rein
                }
            }

            // falls oberhalb nicht gedruckt wird....
            if (TopPos.Pos > (TopPos.Bottom - (7 * nHFont))) {
                // When the rows end within seven lines of the bottom, the summary moves to a new
                // page; nLine = Count makes that page print headings, the carry and the summary
                // but no rows.
                if (BonParam.dru.BonZeileSumme) {
                    TopPos.TopPos += PrintHLine(TopPos, nHFont);
                    PrintLine(TopPos, BonParam.fontBold, "Zwischensumme:", helper.Ziff2Komm(sumBar, ',') + E(BonParam.dru), BonParam.szRightSpace);
                }

                PrintSeite(TopPos, BonParam);
                BonParam.nLine = BonParam.Count;
                BonParam.Seite++;
                ev.HasMorePages = !BonParam.dru.Etikett;

                return; // gehe wieder hier rein
            }

            // Summenzeilen drucken
            if (!bHead) {
                if (BonParam.Seite > 1) {
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Übertrag:", helper.Ziff2Komm(sumBar, ',') + E(BonParam.dru), BonParam.szRightSpace);
                }
            }

            TopPos.TopPos += PrintHLine(TopPos, nHFont);
            // Summary: cash total, storno as a negative amount, house and training only when
            // positive.
            TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Summe:", helper.Ziff2Komm(sumBar, ',') + E(BonParam.dru), BonParam.szRightSpace);

            if ((sumOhneBar != 0) || (sumEingabe != 0) || (sumGutscheine != 0)) {
                TopPos.TopPos += nHFont;
                if (sumEingabe != 0) {
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Kassa-Eingang:", helper.Ziff2Komm(sumEingabe, ','), BonParam.szRightSpace);
                }
                if (sumOhneBar != 0) { // Entnahmen / Gutscheine
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Kassa-Ausgang:", helper.Ziff2Komm(sumOhneBar, ','), BonParam.szRightSpace);
                }
                if (sumGutscheine != 0) { // Entnahmen / Gutscheine
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Gutscheine:", helper.Ziff2Komm(sumGutscheine, ','), BonParam.szRightSpace);

                }

                TopPos.TopPos += PrintHLine(TopPos, nHFont);
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Kassa-Umsatz:", helper.Ziff2Komm(sumBar + sumGutscheine + sumEingabe + sumOhneBar, ','), BonParam.szRightSpace);
                TopPos.TopPos += nHFont;
            }

            TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Storno:", helper.Ziff2Komm(0 - sumAusgabe, ',') + E(BonParam.dru), BonParam.szRightSpace);
            if (sumHaus > 0) {
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Haus:", helper.Ziff2Komm(sumHaus, ',') + E(BonParam.dru), BonParam.szRightSpace);
            }
            if (innTraining > 0) {
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Training:", helper.Ziff2Komm(innTraining, ',') + E(BonParam.dru), BonParam.szRightSpace);
            }
            // Multi-page lists get the page footer, then the line feed, and this is the last page.
            if (ev.HasMorePages || BonParam.Seite > 1) {
                TopPos.TopPos += PrintSeite(TopPos, BonParam);
            }

            PrintDruLinefeed(TopPos, BonParam);
            ev.HasMorePages = false;
        }

        /// <summary>
        /// Heading row of the section table plus a rule; the cursor is copied, so the caller adds
        /// the returned height.
        /// </summary>
        private float PrintSpartenHead(PosParam TopPos, PrintBonParam param) {
            float szKpfMax = 0.0f;
            PosParam param2 = new PosParam(TopPos);
            szKpfMax += PrintSpartenZeileX(param2, param, BonParam.fontBold, "Spa", "Name", "MWST  ", "Typ", "Netto", "MWST", Globals.StammDaten.sysNetto ? "Netto" : "Betrag");
            param2.TopPos = TopPos.TopPos + szKpfMax;
            szKpfMax += PrintHLine(param2, BonParam.fontNorm.Height);
            return szKpfMax;
        }

        private float PrintSpartenZeile(PosParam TopPos, PrintBonParam param, Bon b) {
            // The tax comes from the line total through helper.MWST with the rate and PL_NETTO
            // flag, and the net column shows total minus that tax. Sections print one-based,
            // section 0 as 1.
            long mwst = helper.MWST((long)b.BetragGesamt, b.MWST, b.PL_NETTO);

            return PrintSpartenZeileX(TopPos,
                                      param,
                                      BonParam.fontNorm,
                                      (b.Sparte + 1).ToString(),
                                      b.Text.Replace('?', ' ').Replace("  ", " "),
                                      helper.Ziff2Komm(b.MWST, ',') + " %",
                                      System.Enum.GetName(typeof(MwstTyp), b.mwstTyp),
                                      helper.Ziff2Komm(b.BetragGesamt - mwst, ',') + E(BonParam.dru),
                                      helper.Ziff2Komm(mwst, ',') + E(BonParam.dru),
                                      helper.Ziff2Komm(b.BetragGesamt, ',') + E(BonParam.dru)
                                    );
        }

        /// <summary>
        /// Lays out a section row from the right edge inward: the Betrag column always, the
        /// strMwstBetrag slot (callers put the net amount there) for medium and long sizes, and
        /// strNetto (the tax amount) plus the tax type for the long size, each column after a gap
        /// one '0' wide. The rate sits left of them; returns one line height, or two when the row
        /// moved down.
        /// </summary>
        private float PrintSpartenZeileX(PosParam TopPos, PrintBonParam param, Font font, string strSpa, string strName, string strMwst, string strMwstTyp, string strMwstBetrag, string strNetto, string strBetrag) {
            SizeF szTat = TopPos.ev.Graphics.MeasureString("0", param.fontNorm);
            float lleft = TopPos.Left + param.szNum;

            if (TopPos.IsDraw && strSpa.Length > 0) {
                // The section number is right-aligned at the end of the number column but never
                // starts left of the margin.
                float t42 = lleft - TopPos.ev.Graphics.MeasureString(strSpa, font).Width;
                if (t42 < TopPos.Left) { // für Buchungen like HAUS als " 232" kommt es zum Überlauf
                    t42 = TopPos.Left;
                }
                TopPos.ev.Graphics.DrawString(strSpa, font, SystemBrushes.WindowText, t42, TopPos.Pos);
            }

            float left = 0.0f;
            if (strName.Length > 0) {
                if (TopPos.IsDraw) {
                    TopPos.ev.Graphics.DrawString(strName, font, SystemBrushes.WindowText, lleft, TopPos.Pos);
                }
                left = TopPos.ev.Graphics.MeasureString(strName, font).Width;
            }

            lleft = TopPos.Right;
            lleft -= szTat.Width + param.szBetrag; // Betrag
            if (param.printSize == PrintSize.lang) {
                lleft -= szTat.Width + param.szBetrag; // Netto
            }
            if (param.printSize != PrintSize.kurz) {
                lleft -= szTat.Width + param.szMwstBetrag; // Mwst-Betrag
            }
            if (param.printSize == PrintSize.lang) {
                lleft -= szTat.Width + param.szMwstTyp; // Mwst-Typ
            }

            float width = TopPos.ev.Graphics.MeasureString(strMwst, font).Width;
            // When the rate would come within 5 units of the name, the cursor moves one line down
            // before drawing and the returned height doubles.
            if ((lleft - width - 5) < TopPos.Left + param.szNum + left) { // zu klein
                TopPos.TopPos += szTat.Height; //vertikale Verschiebung, da Schriftgröße zu groß ist
                szTat.Height *= 2;
            }

            if (TopPos.IsDraw) {
                TopPos.ev.Graphics.DrawString(strMwst, font, SystemBrushes.WindowText, lleft - width, TopPos.Pos);
            }
            if (param.printSize == PrintSize.lang) {
                lleft += szTat.Width;
                if (TopPos.IsDraw) {
                    TopPos.ev.Graphics.DrawString(strMwstTyp, font, SystemBrushes.WindowText, lleft, TopPos.Pos);
                }
                lleft += param.szMwstTyp;
            }
            if (param.printSize != PrintSize.kurz) {
                lleft += szTat.Width + param.szMwstBetrag;
                if (TopPos.IsDraw) {
                    TopPos.ev.Graphics.DrawString(strMwstBetrag, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strMwstBetrag, font).Width, TopPos.Pos);
                }
            }
            if (param.printSize == PrintSize.lang) {
                lleft += szTat.Width + param.szBetrag;
                if (TopPos.IsDraw) {
                    TopPos.ev.Graphics.DrawString(strNetto, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strNetto, font).Width, TopPos.Pos);
                }
            }
            lleft += szTat.Width + param.szBetrag;
            if (TopPos.IsDraw) {
                TopPos.ev.Graphics.DrawString(strBetrag, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strBetrag, font).Width, TopPos.Pos);
            }

            return szTat.Height;
        }

        //////////////////////////////////////////////////////
        private float PrintSparteSumme(
            PosParam TopPos,
            PrintBonParam param,
            BonListe bonList,
            Stamm.SPA sumFilter,
            bool bSeperator,
            bool bFett) {
            // Prints the total line of the given SPA kind if the list has a SpaSum or AbrSum line
            // for it, with an optional rule above and bold text on request; returns 0 when there
            // is none.
            float szoff = 0.0f;
            Bon item = bonList.Find(b => ((b.ZeileArt == Bon.Zeile.SpaSum || b.ZeileArt == Bon.Zeile.AbrSum) && b.Sparte == (int)sumFilter));

            if (item != null) {
                PosParam param2 = new PosParam(TopPos);
                if (bSeperator) {
                    szoff += PrintHLine(param2, BonParam.fontNorm.Height);
                }
                param2.TopPos = TopPos.TopPos + szoff;
                szoff += PrintLine(param2, bFett ? BonParam.fontBold : BonParam.fontNorm, item.Text, helper.Ziff2Komm((long)item.BetragGesamt, ',') + E(BonParam.dru), 0.0f);
            }

            return szoff;
        }

        //////////////////////////////////////////////////////
        private float PrintZahlArt(PosParam TopPos, PrintBonParam param, ZahlArtItemList zahlArtList, BarTyp barTyp) {
            // Prints a payment-type block and returns its height, including the blank line before
            // its caption; an empty list, or one with no item of the requested kind, returns 0.
            float nHFont = BonParam.fontNorm.Height;
            float nLine = 0.0f;
            long sumZahlArt = 0;
            if (zahlArtList.Count == 0) {
                return nLine;
            }

            ZahlArtItemList tmpZahlArtList = new ZahlArtItemList();

            // BarTyp.SONSTIGE selects only other payments, BarTyp.alle selects all, and any other
            // value selects everything that is not SONSTIGE.
            zahlArtList.FindAll(z => (z.barTyp == BarTyp.SONSTIGE && barTyp == BarTyp.SONSTIGE) || (!(z.barTyp == BarTyp.SONSTIGE) && !(barTyp == BarTyp.SONSTIGE)) || (barTyp == BarTyp.alle)).ForEach(z => {
                tmpZahlArtList.AddItem(z, true);
            });
            if (tmpZahlArtList.Count == 0) {
                return nLine;
            }
            tmpZahlArtList.ForEach(z => {
                // Each item's subtotal group is taken from its payment type's master data when
                // that exists.
                StammZahlArt za = Globals.StammDaten.getStammZahlArt((int)z.zahlArt, false);
                if (za != null) {
                    z.ZwSumme = za.ZwSumme;
                }
                sumZahlArt += z.Betrag;
            });


            PosParam param2 = new PosParam(TopPos);
            param2.TopPos += nHFont;
            param2.TopPos += PrintLine(
                            param2,
                            param.fontBold,
                            barTyp == BarTyp.BAR ? "Zahlart Verkauf" : barTyp == BarTyp.SONSTIGE ? "Zahlart Sonstige" : "Zahlungsarten", false, false);

            // Items are grouped by ZwSumme, highest group first. With several groups each group's
            // items print sorted by type and text, prefixed with their group number, and groups
            // with a number and more than one item get a subtotal; with one group the items print
            // flat.
            var Summen = tmpZahlArtList.GroupBy(z => z.ZwSumme).OrderByDescending(y => y.Max(z => z.ZwSumme));

            if (Summen.Count() > 1) {
                foreach (var item in Summen) {
                    bool bSum = false;
                    long sum = 0;
                    item.OrderBy(z => z.zahlArt).ThenBy(z => z.Text).ToList().ForEach(z => {
                        param2.TopPos += PrintLine(
                            param2,
                            BonParam.fontBig,
                            (z.ZwSumme > 0 ? string.Format(" {0} ", z.ZwSumme) : "   ") + z.Text,
                            helper.Ziff2Komm(z.Betrag, ',') + E(BonParam.dru), 0.0f);
                        sum += z.Betrag;
                        if (z.ZwSumme > 0) {
                            bSum = true;
                        }
                    });
                    if (bSum && item.Count() > 1) { // nur gruppen mit Summanden
                        param2.TopPos += PrintHLine(param2, BonParam.fontNorm.Height);
                        param2.TopPos += PrintLine(param2, BonParam.fontBig, "Zw. Summe", helper.Ziff2Komm(sum, ',') + E(BonParam.dru), 0.0f);
                        param2.TopPos += nHFont;
                    }

                }
            }
            else {
                foreach (ZahlArtItem item in tmpZahlArtList) {
                    param2.TopPos += PrintLine(
                        param2,
                        item.zahlArt == ZahlArt.BAR ? BonParam.fontBig : BonParam.fontBold,
                        "   " + item.Text,
                        helper.Ziff2Komm(item.Betrag, ',') + E(BonParam.dru), 0.0f);
                }
            }
            // A grand total follows when more than one item was selected.
            if (tmpZahlArtList.Count > 1) {
                param2.TopPos += PrintHLine(param2, BonParam.fontNorm.Height);

                param2.TopPos += PrintLine(param2, BonParam.fontBig, "Summe", helper.Ziff2Komm(sumZahlArt, ',') + E(BonParam.dru), 0.0f);
            }
            // The returned height is the distance the cursor copy moved.
            return param2.TopPos - TopPos.TopPos;

        }
        //////////////////////////////////////////////////////
        private void PrintPageSparten(object sender, PrintPageEventArgs ev) {
            // Prints the section summary: header, register ID and date, info, head and filter
            // lines, section sales and other bookings with their totals, storno, house and
            // training totals, tax tables per payment kind, payment types, single vouchers, text
            // lines, the closing QR block and ECR lines.
            float nHFont = BonParam.fontNorm.Height;
            PosParam TopPos = new PosParam(BonParam.Seite, BonParam.MarginH, BonParam.MarginV, ev, nHFont);
            BonParam.SetSpartenBreiten(ev);

            Bon bonEnde = BonParam.bonList.Find(b => (b.ZeileArt == Bon.Zeile.BonEnde));

            TopPos.TopPos += PrintHeader(TopPos, BonParam, false);
            TopPos.TopPos += nHFont;

            if (!string.IsNullOrEmpty(BonParam.dru.HeadLine1) || !string.IsNullOrEmpty(BonParam.dru.HeadLine2)) {
                TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, BonParam.dru.HeadLine1, BonParam.dru.HeadCenter);
                TopPos.TopPos += PrintQLine(TopPos, BonParam.fontNorm, BonParam.dru.HeadLine2, BonParam.dru.HeadCenter);
                TopPos.TopPos += nHFont;
            }

            TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, $"Kassen ID: {Globals.StammDaten.KassenID}");
            if (bonEnde != null) {
                // The date comes from the end line when there is one, otherwise from the print
                // time.
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Datum: " + String.Format("{0:dd.MM.yyyy HH:mm}", bonEnde.BelegDatumUhrzeit));
            }
            else {
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "Datum: " + String.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now));
            }

            BonParam.bonList.FindAll(b => (b.ZeileArt == Bon.Zeile.Info))?.ForEach(b => {
                TopPos.TopPos += PrintLine(
                                TopPos,
                                BonParam.fontNorm,
                                b.Text);
            });

            BonParam.bonList.FindAll(b => (b.ZeileArt == Bon.Zeile.Head))?.ForEach(b => {
                TopPos.TopPos += nHFont;
                TopPos.TopPos += PrintQLine(TopPos, BonParam.fontBig, b.Text);
                if (b.BelegNummer > 0) {
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, String.Format("Beleg: {0}", b.BelegNummer));
                }
                if (b.Bediener > 0) {
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, String.Format("Bediener: {0}", b.Bediener));
                }
            });

            // Operator filter lines are left out when they carry an operator number and their text
            // mentions 'Bediener'.
            BonParam.bonList.FindAll(b => (b.ZeileArt == Bon.Zeile.Filter && !(b.Bediener > 0 && b.Text.Contains("Bediener"))))?.ForEach(b => {
                TopPos.TopPos += PrintLine(
                                TopPos,
                                BonParam.fontBold,
                                b.Text);
            });




            SteuerItemList steuerListBON;
            ZahlArtItemList zahlList;
            ZahlArtItemList einzList;
            // prepareDruckZahlarten fills the tax list, the payment list and the single-voucher
            // list from the report lines, with GutEinzelSpa passed through.
            AbrSparte.prepareDruckZahlarten(BonParam.bonList, BonParam.dru.GutEinzelSpa, out steuerListBON, out zahlList, out einzList);

            // Sales rows are section and booking lines with a section index in [0, MAXSPARTE);
            // they print sorted by section and end with the SUMVERKAUF total.
            if ((BonParam.bonList.FindAll(b => (b.Sparte >= 0) && (b.Sparte < Stamm.MAXSPARTE) && ((b.ZeileArt == Bon.Zeile.SpaZeile) || (b.ZeileArt == Bon.Zeile.BonZeile)))?.Count ?? 0) > 0) {
                TopPos.TopPos += nHFont;

                TopPos.TopPos += PrintSpartenHead(TopPos, BonParam);
                BonListe bonList = BonParam.bonList.FindAll(b => (b.Sparte >= 0) && (b.Sparte < Stamm.MAXSPARTE) && ((b.ZeileArt == Bon.Zeile.SpaZeile) || (b.ZeileArt == Bon.Zeile.BonZeile)));

                bonList?.Bons?.OrderBy(b => b.Sparte)?.ToList()?.ForEach(b => {
                    TopPos.TopPos += PrintSpartenZeile(TopPos, BonParam, b);
                });

                TopPos.TopPos += PrintSparteSumme(TopPos, BonParam, BonParam.bonList, Stamm.SPA.SUMVERKAUF, true, true);
            }
            // Register bookings (SpaKassa) get their own table, the SUMKASS total and then the
            // ENDSUM total with blank lines around it.
            BonListe bonKassList = BonParam.bonList.FindAll(b => ((b.Sparte >= 0) && (b.Sparte < Stamm.MAXSPARTE) && (b.ZeileArt == Bon.Zeile.SpaKassa)));
            if (bonKassList.Count > 0) {
                TopPos.TopPos += nHFont;
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Sonstige Buchungen", false, false);
                TopPos.TopPos += PrintSpartenHead(TopPos, BonParam);

                bonKassList.Bons.OrderBy(b => b.Sparte)?.ToList()?.ForEach(b => {
                    TopPos.TopPos += PrintSpartenZeile(TopPos, BonParam, b);
                });

                TopPos.TopPos += PrintSparteSumme(TopPos, BonParam, BonParam.bonList, Stamm.SPA.SUMKASS, true, true);

                //Tagessumme wenn SP_KASSA vorhanden	
                TopPos.TopPos += nHFont;
                TopPos.TopPos += PrintSparteSumme(TopPos, BonParam, BonParam.bonList, Stamm.SPA.ENDSUM, false, true);
                TopPos.TopPos += nHFont;
            }

            TopPos.TopPos += PrintSparteSumme(TopPos, BonParam, BonParam.bonList, Stamm.SPA.STORNO, false, false);
            TopPos.TopPos += PrintSparteSumme(TopPos, BonParam, BonParam.bonList, Stamm.SPA.HAUS, false, false);
            TopPos.TopPos += PrintSparteSumme(TopPos, BonParam, BonParam.bonList, Stamm.SPA.TRAINING, false, false);



            //BON 	Bar-Netto, Bar-MWST
            //RECH	Unbar-Netto


            long nettSum = 0;
            long steuSum = 0;
            long brutSum = 0;
            SteuerItemList steList = new SteuerItemList();
            // Cash taxes sorted by type, then rate. steuSum collects the net amounts and nettSum
            // the tax, and they are passed to the Netto and MWST columns in that order.
            steuerListBON.FindAll(b => (b.barTyp == BarTyp.BAR)).OrderBy(b => b.Typ).ThenBy(b => b.MWST).ToList().ForEach(b => {
                steList.Add(b);
            });
            if (steList.Count > 0) {
                TopPos.TopPos += nHFont;
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Barverkauf", false, false);

                TopPos.TopPos += PrintSteHead(TopPos, BonParam);
                TopPos.TopPos += PrintHLine(TopPos, nHFont);

                for (int n = 0; n < steList.Count; n++) {
                    TopPos.TopPos += PrintSteLine(TopPos, BonParam, steList[n], false);
                    nettSum += steList[n].Steuer;
                    steuSum += steList[n].Netto;
                    brutSum += steList[n].Brutto;
                }
                // The sum row only prints when there is more than one rate.
                if (steList.Count > 1) {
                    TopPos.TopPos += PrintHLine(TopPos, nHFont);
                    TopPos.TopPos += PrintSteTxt(TopPos, BonParam, BonParam.fontNorm, "Summe:", null, helper.Ziff2Komm(steuSum, ',') + E(BonParam.dru), helper.Ziff2Komm(nettSum, ',') + E(BonParam.dru), helper.Ziff2Komm(brutSum, ',') + E(BonParam.dru));
                }
            }


            nettSum = 0;
            steuSum = 0;
            brutSum = 0;
            steList.Clear();
            // Invoice taxes get the same table, and other and delivery-note taxes follow below;
            // their sum rows leave the label columns empty.
            steuerListBON.FindAll(b => (b.barTyp == BarTyp.UNBAR)).OrderBy(b => b.Typ).ThenBy(b => b.MWST).ToList().ForEach(b => {
                steList.Add(b);
            });
            if (steList.Count > 0) {
                TopPos.TopPos += nHFont;
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Rechnung", false, false);

                TopPos.TopPos += PrintSteHead(TopPos, BonParam);
                TopPos.TopPos += PrintHLine(TopPos, nHFont);

                for (int n = 0; n < steList.Count; n++) {
                    TopPos.TopPos += PrintSteLine(TopPos, BonParam, steList[n], false);
                    nettSum += steList[n].Steuer;
                    steuSum += steList[n].Netto;
                    brutSum += steList[n].Brutto;
                }
                if (steList.Count > 1) {
                    TopPos.TopPos += PrintHLine(TopPos, nHFont);
                    TopPos.TopPos += PrintSteTxt(TopPos, BonParam, BonParam.fontNorm, "", "", helper.Ziff2Komm(steuSum, ',') + E(BonParam.dru), helper.Ziff2Komm(nettSum, ',') + E(BonParam.dru), helper.Ziff2Komm(brutSum, ',') + E(BonParam.dru));
                }
            }

            nettSum = 0;
            steuSum = 0;
            brutSum = 0;
            steList.Clear();
            steuerListBON.FindAll(b => (b.barTyp == BarTyp.SONSTIGE)).OrderBy(b => b.Typ).ThenBy(b => b.MWST).ToList().ForEach(b => {
                steList.Add(b);
            });
            if (steList.Count > 0) {
                TopPos.TopPos += nHFont;
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Sonstige", false, false);

                TopPos.TopPos += PrintSteHead(TopPos, BonParam);
                TopPos.TopPos += PrintHLine(TopPos, nHFont);

                for (int n = 0; n < steList.Count; n++) {
                    TopPos.TopPos += PrintSteLine(TopPos, BonParam, steList[n], false);
                    nettSum += steList[n].Steuer;
                    steuSum += steList[n].Netto;
                    brutSum += steList[n].Brutto;
                }
                if (steList.Count > 1) {
                    TopPos.TopPos += PrintHLine(TopPos, nHFont);
                    TopPos.TopPos += PrintSteTxt(TopPos, BonParam, BonParam.fontNorm, "", "", helper.Ziff2Komm(steuSum, ',') + E(BonParam.dru), helper.Ziff2Komm(nettSum, ',') + E(BonParam.dru), helper.Ziff2Komm(brutSum, ',') + E(BonParam.dru));
                }
            }

            nettSum = 0;
            steuSum = 0;
            brutSum = 0;
            steList.Clear();
            steuerListBON.FindAll(b => (b.barTyp == BarTyp.LIEFER)).OrderBy(b => b.Typ).ThenBy(b => b.MWST).ToList().ForEach(b => {
                steList.Add(b);
            });
            if (steList.Count > 0) {
                TopPos.TopPos += nHFont;
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Lieferschein", false, false);

                TopPos.TopPos += PrintSteHead(TopPos, BonParam);
                TopPos.TopPos += PrintHLine(TopPos, nHFont);

                for (int n = 0; n < steList.Count; n++) {
                    TopPos.TopPos += PrintSteLine(TopPos, BonParam, steList[n], false);
                    nettSum += steList[n].Steuer;
                    steuSum += steList[n].Netto;
                    brutSum += steList[n].Brutto;
                }
                if (steList.Count > 1) {
                    TopPos.TopPos += PrintHLine(TopPos, nHFont);
                    TopPos.TopPos += PrintSteTxt(TopPos, BonParam, BonParam.fontNorm, "", "", helper.Ziff2Komm(steuSum, ',') + E(BonParam.dru), helper.Ziff2Komm(nettSum, ',') + E(BonParam.dru), helper.Ziff2Komm(brutSum, ',') + E(BonParam.dru));
                }
            }


            //Zahlarten
            float t42 = PrintZahlArt(TopPos, BonParam, zahlList, BarTyp.alle);
            if (t42 > 0) {
                TopPos.TopPos += t42;
                TopPos.TopPos += nHFont;
            }

            // Gutscheine
            if (einzList.Count > 0) {
                // Single vouchers are listed with their amounts and, when there are several, a
                // sum.
                long sumZahlArt = 0;
                TopPos.TopPos += nHFont;
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontBold, "Einzel Gutscheine:", false, false);
                foreach (ZahlArtItem z in einzList) {
                    sumZahlArt += z.Betrag;
                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, "   " + z.Text, helper.Ziff2Komm(z.Betrag, ',') + E(BonParam.dru), 0.0f);
                }
                if (einzList.Count > 1) {
                    TopPos.TopPos += PrintHLine(TopPos, BonParam.fontNorm.Height);

                    TopPos.TopPos += PrintLine(TopPos, BonParam.fontBig, "Summe:", helper.Ziff2Komm(sumZahlArt, ',') + E(BonParam.dru), 0.0f);
                }
            }


            TopPos.TopPos += nHFont;
            BonParam.bonList.FindAll(b => (b.ZeileArt == Bon.Zeile.Text))?.ForEach(b => {
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, b.Text);
            });
            // The QR block is measured first with bTest and drawn only if IsDrawOff accepts that
            // height; otherwise only the measured space is skipped.
            if (BonParam.dru.QR_Code) {
                Bon spa = BonParam.bonList.Find(b => (b.ZeileArt == Bon.Zeile.BonEnde));
                if (spa != null) {
                    float szTest2 = PrintQRBlock(ref TopPos, spa, true);
                    if (TopPos.IsDrawOff(szTest2)) {
                        PrintQRBlock(ref TopPos, spa, false);
                    }
                    else {
                        TopPos.TopPos += szTest2;
                    }
                }

            }

            // ECR
            if (BonParam.bonList.FindAll(b => (b.ZeileArt == Bon.Zeile.TextMono))?.Count > 0) {
                // ECR lines are headed by the register ID two lines further down.
                TopPos.TopPos += 2.0f * nHFont;
                TopPos.TopPos += PrintLine(TopPos, BonParam.fontNorm, $"Kassa: {Globals.StammDaten.KassenID}" );
            }

            BonParam.bonList.FindAll(b => (b.ZeileArt == Bon.Zeile.TextMono))?.ForEach(b => {
                TopPos.TopPos += PrintECR_Line(TopPos, BonParam.fontNorm, b.Text);
            });
            if (BonParam.bonList.FindAll(b => (b.ZeileArt == Bon.Zeile.TextMono))?.Count > 0) {
                TopPos.TopPos += nHFont;
            }


            // Label printers stop after one page; the line feed is only added on the last page.
            ev.HasMorePages = TopPos.IsOver(0) && !BonParam.dru.Etikett;

            if (ev.HasMorePages || BonParam.Seite > 1) {

                PrintSeite(TopPos, BonParam);
            }
            if (!ev.HasMorePages) {

                PrintDruLinefeed(TopPos, BonParam);
            }
            BonParam.Seite++;
        }

        //////////////////////////////////////////////////////
        private float PrintQRBlock(ref PosParam TopPos, Bon spa, bool bTest) {
            // Prints, or with bTest only measures, the closing QR block and returns its height
            // including a two-line lead. When drawing it advances the cursor itself through ref,
            // first lifting it to at least one line below TopAbs.
            float szQRneu;
            float nHFont = BonParam.fontNorm.Height;
            float szTest = 2 * nHFont;
            string strQR = "";

            if (!bTest) {
                if (TopPos.TopPos < TopPos.TopAbs) {
                    TopPos.TopPos = TopPos.TopAbs + nHFont;
                }
                TopPos.TopPos += szTest;
            }

            // QR content exists only for receipts with a number; its coding follows QR_Font as in
            // PrintPageBon.
            if (spa.BelegNummer > 0) { // QR Code
                strQR = spa.QR(BonParam.dru.QR_Font != StammDrucker.QR ? CODIERUNG.V2_PUR : CODIERUNG.V2);
            }
            // Month and year closings add a big caption above the code.
            if (!String.IsNullOrEmpty(strQR) && BonParam.bonList.IsMonat) {
                string strMonat = "Monatsbeleg ";
                if (BonParam.bonList.IsJahr) strMonat = "Jahresbeleg ";

                szQRneu = PrintLine(TopPos, BonParam.fontBig, strMonat, true, bTest);
                if (!bTest) {
                    TopPos.TopPos += szQRneu;
                }
                szTest += szQRneu;
            }

            // Text mode prints the ID and the code as text lines, measured or drawn through
            // PrintLine's check flag.
            if (BonParam.dru.QR_Font != StammDrucker.QR) { // im Textbetrieb muss mit Feldbreite zeilenweise geprintet werden
                szQRneu = PrintLine(TopPos, BonParam.fontNorm, $"Kassen ID: {spa.KassenID}", true, bTest);
                if (!bTest) {
                    TopPos.TopPos += szQRneu;
                }
                szTest += szQRneu;

                Font font = new Font(BonParam.dru.QR_Font, BonParam.dru.QR_Size2);
                szQRneu = PrintLine(TopPos, font, strQR, false, bTest);
                if (!bTest) {
                    TopPos.TopPos += szQRneu;
                }
                szTest += szQRneu;
            }
            else {
                // Image mode reserves one line plus heightQR; ID and code are drawn at the current
                // position before the cursor advances.
                float szQR = nHFont + heightQR(nHFont, strQR, BonParam.dru.QR_Size2);
                if (!bTest) {
                    PrintLine(TopPos, BonParam.fontNorm, $"Kassen ID: {spa.KassenID}", true, false);
                    PrintQR(TopPos, nHFont, strQR, BonParam.dru.QR_Size2, false);
                }
                szTest += szQR;
                if (!bTest) {
                    TopPos.TopPos += szQR;
                }
            }
            return szTest;
        }

        //////////////////////////////////////////////////////
        public void printDetListe(List<DetailItem> detList, StammDrucker dru, int nDru) {
            // Stored before Print so PrintDetailListe can read the items on every page.
            DetParam = new PrintDetParam(detList, dru, nDru); // Festlegung der Layoutparameter
            try {
                string strFile = "";

                // Datum zeigen
                DetailItem kopf = detList.Find(b => (b.typ == DetailItem.Typ.Head));
                if (null != kopf) {
                    // Day lists put their date right after 'TAG_', giving 'TAG_yyyy-MM-dd_Detail'.
                    if (kopf.Name.IndexOf("Tag", StringComparison.InvariantCultureIgnoreCase) >= 0) {
                        strFile += string.Format("TAG_{0:d4}-{1:d2}-{2:d2}_", kopf.Year, kopf.Month, kopf.Day);
                    }
                    if (kopf.Name.IndexOf("Monat", StringComparison.InvariantCultureIgnoreCase) >= 0) {
                        strFile += "MONAT_";
                    }
                }
                strFile += "Detail";

                // Bedienerfilterung excl. "Bediener:"
                DetailItem fil = detList.Find(b => (b.typ == DetailItem.Typ.Filter && b.Name.IndexOf("Bediener:", StringComparison.InvariantCultureIgnoreCase) >= 0));
                if (null != fil) {
                    System.Text.RegularExpressions.Match mat = System.Text.RegularExpressions.Regex.Match(fil.Name, @"\d+");
                    int nBed = 0;
                    if (mat.Success && int.TryParse(mat.Value, out nBed)) {
                        strFile += string.Format("_Bed_{0:d3}", nBed);
                    }
                }

                string strCompleteFile = PrFilePrefix(dru.Index, strFile);

                pd = newPrintDocument(dru, strCompleteFile);
                pd.PrintPage += new PrintPageEventHandler(PrintDetailListe);
                pd.Print();
            }
            catch (Exception ex) { Globals.KassaLog.FatalFormat(string.Format("printDetListe A4(nDru = {0}): \n{1}\n{2}", nDru, ex.Message, ex.StackTrace)); }
        }

        //////////////////////////////////////////////////////
        private float PrintDetListZeile(PosParam TopPos, PrintDetParam param, Font font, string strStk, string strSpa, string strPlu, string strPluName, string strEPreis, string strBetrag, string strRightSpace) {

            // Prints a detail row and returns its height. Medium and long sizes start with section
            // and PLU numbers right-aligned in two number columns, PLU '0' or empty left blank;
            // the short size starts with the quantity instead.
            float top = TopPos.Pos;
            float lleft = TopPos.Left;
            if (param.printSize != PrintSize.kurz) {
                lleft += param.szNum;
                TopPos.ev.Graphics.DrawString(strSpa, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strSpa, font).Width, top);
                lleft += param.szNum;

                if (strPlu.Length > 0 && strPlu != "0") {
                    TopPos.ev.Graphics.DrawString(strPlu, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strPlu, font).Width, top);
                }
                lleft++;
            }

            float sz = TopPos.ev.Graphics.MeasureString(strStk, font).Width;
            if (param.printSize == PrintSize.kurz) {
                lleft += param.szStk;
                TopPos.ev.Graphics.DrawString(strStk, font, SystemBrushes.WindowText, lleft - sz, top);
                lleft++;
            }

            // right marks where the amount columns begin; a last name line running past it pushes
            // the amounts onto the next line.
            float right = TopPos.Right - param.szRightSpace - param.szBetrag;
            if (param.printSize != PrintSize.kurz) {
                right -= param.szEPreis;
            }
            if (param.printSize != PrintSize.kurz) {
                right -= sz;
            }

            // '?' becomes a space and the name splits at '/@' or a literal backslash-n, each piece
            // on its own line.
            string[] str = strPluName.Replace('?', ' ').Split(new string[] { "/@", "\\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < str.Length; i++) {
                TopPos.ev.Graphics.DrawString(str[i], font, SystemBrushes.WindowText, lleft, top);
                if ((i + 1) == str.Length) {
                    if (lleft + (TopPos.ev.Graphics.MeasureString(str[i], font).Width) > right) {
                        top += font.Height;
                    }
                }
                if ((i + 1) < str.Length) { // mehrzeilig ?
                    top += font.Height;
                }
            }


            // szRightSpace einhalten
            TopPos.ev.Graphics.ResetClip();
            // Flags go into the right space; amount, unit price and quantity are right-aligned
            // leftwards from there.
            lleft = TopPos.Right - param.szRightSpace;
            TopPos.ev.Graphics.DrawString(strRightSpace, font, SystemBrushes.WindowText, lleft + 1, top);
            TopPos.ev.Graphics.DrawString(strBetrag, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strBetrag, font).Width, top);
            lleft -= param.szBetrag;

            if (param.printSize != PrintSize.kurz) {
                TopPos.ev.Graphics.DrawString(strEPreis, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strEPreis, font).Width, top);
                lleft -= param.szEPreis;

                TopPos.ev.Graphics.DrawString(strStk, font, SystemBrushes.WindowText, lleft - sz, top);
            }

            return (top - TopPos.Pos) + font.Height;
        }

        //////////////////////////////////////////////////////
        private float PrintDetListLager(PosParam TopPos, PrintDetParam param, Font font, string strStk, string strPlu, string strPluName, string strRightSpace) {
            // Stock variant of the detail row: PLU, name and quantity only, with the same
            // line-splitting rules.
            float top = TopPos.Pos;
            float lleft = TopPos.Left;
            lleft += param.szNum;

            if (strPlu.Length > 0 && strPlu != "0") {
                TopPos.ev.Graphics.DrawString(strPlu, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strPlu, font).Width, top);
            }
            lleft++;

            float sz = TopPos.ev.Graphics.MeasureString(strStk, font).Width;
            float right = TopPos.Right - param.szRightSpace;
            right -= sz;

            string[] str = strPluName.Replace('?', ' ').Split(new string[] { "/@", "\\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < str.Length; i++) {
                TopPos.ev.Graphics.DrawString(str[i], font, SystemBrushes.WindowText, lleft, top);
                if ((i + 1) == str.Length) {
                    if (lleft + (TopPos.ev.Graphics.MeasureString(str[i], font).Width) > right) {
                        top += font.Height;
                    }
                }
                if ((i + 1) < str.Length) { // mehrzeilig ?
                    top += font.Height;
                }
            }


            // szRightSpace einhalten
            TopPos.ev.Graphics.ResetClip();
            lleft = TopPos.Right - param.szRightSpace;
            TopPos.ev.Graphics.DrawString(strRightSpace, font, SystemBrushes.WindowText, lleft + 1, top);
            TopPos.ev.Graphics.DrawString(strStk, font, SystemBrushes.WindowText, lleft - sz, top);

            return (top - TopPos.Pos) + font.Height;
        }

        /// <summary>
        /// Prints one page of the detail list. All items are summed on every call while only those
        /// after nLine are drawn, so the carry-over at the top of later pages is complete.
        /// </summary>
        private void PrintDetailListe(object sender, PrintPageEventArgs ev) {
            bool bNetto = Globals.StammDaten.sysNetto;
            float nHFont = DetParam.fontNorm.Height;
            PosParam TopPos = new PosParam(DetParam.Seite, DetParam.MarginH, DetParam.MarginV, ev, nHFont);
            DetParam.SetListBreiten(ev);

            long sumAusgabe = 0;
            bool bHead = false;

            SteuerItemList steList = new SteuerItemList();

            bool bTraining = false;
            bool bHaus = false;
            bool bPrintTrainHaus = false;

            // Summenzeilen
            long sumGesamt = 0;
            long sumHaus = 0;
            long sumTrain = 0;
            long innStorno = 0;
            long innTotalStorno = 0;

            TopPos.TopPos = TopPos.TopAbs;

            if (DetParam.Seite == 1) {
                TopPos.TopPos += PrintHeader(TopPos, DetParam, false);
                TopPos.TopPos += nHFont;

                if (!string.IsNullOrEmpty(DetParam.dru.HeadLine1) || !string.IsNullOrEmpty(DetParam.dru.HeadLine2)) {
                    TopPos.TopPos += PrintQLine(TopPos, DetParam.fontNorm, DetParam.dru.HeadLine1, DetParam.dru.HeadCenter);
                    TopPos.TopPos += PrintQLine(TopPos, DetParam.fontNorm, DetParam.dru.HeadLine2, DetParam.dru.HeadCenter);
                    TopPos.TopPos += nHFont;
                }

                TopPos.TopPos += PrintLine(TopPos, DetParam.fontNorm, $"Kassen ID: {Globals.StammDaten.KassenID}");
                TopPos.TopPos += PrintLine(TopPos, DetParam.fontNorm, "Datum: " + String.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now));
            }


            // Head and filter lines print on every page.
            DetParam?.detList?.FindAll(d => (d.typ == DetailItem.Typ.Head))?.ForEach(det => {
                TopPos.TopPos += PrintQLine(TopPos, DetParam.fontBig, det.Name.Replace('?', ' ').Replace("  ", " "));
            });
            DetParam?.detList?.FindAll(d => (d.typ == DetailItem.Typ.Filter))?.ForEach(det => {
                TopPos.TopPos += PrintLine(TopPos, DetParam.fontBold, det.Name.Replace('?', ' ').Replace("  ", " "));
            });

            // Lagerübersicht Detail
            bool bLager = DetParam.detList.Find(d => d.bLager) != null;
            DetailItem zei;
            // The first row's training and house flags start the current group, so no group total
            // comes before it.
            zei = DetParam.detList.Find(d => (d.typ == DetailItem.Typ.Zeile));
            if (null != zei) {
                bTraining = zei.TRAINING;
                bHaus = zei.HAUS;
            }


            TopPos.TopPos += nHFont;
            if(!bLager) {
                TopPos.TopPos += PrintDetListZeile(TopPos, DetParam, DetParam.fontBold, "Stk", "Spa", "PLU", "Name", "Preis", "Betrag", "");
            } else {
                TopPos.TopPos += PrintDetListLager(TopPos, DetParam, DetParam.fontBold, "Menge", "PLU", "Name", "");
            }
            TopPos.TopPos += PrintHLine(TopPos, nHFont);

            for (int n = 0; n < DetParam.Count; n++) {
                DetailItem item = DetParam.det(n);

                //Buchungen drucken
                if (n > DetParam.nLine) {
                    if (!bHead) {
                        if (DetParam.Seite > 1) {
                            TopPos.TopPos += PrintLine(TopPos, DetParam.fontBold, "Übertrag:", helper.Ziff2Komm(sumAusgabe + sumGesamt, ',') + E(DetParam.dru), DetParam.szRightSpace);
                        }
                    }
                    bHead = true;

                    if (item.typ != DetailItem.Typ.Zeile) {
                        continue;
                    }

                    string sTxt = "";
                    if (item.TRAINING) {
                        sTxt += DetParam.printSize == PrintSize.lang ? " Training" : "T";
                    }
                    if (item.STORNO) {
                        sTxt += DetParam.printSize == PrintSize.lang ? " Storno" : "S";
                    }
                    if (item.HAUS) {
                        sTxt += DetParam.printSize == PrintSize.lang ? " Haus" : "H";
                    }
                    // Sizes other than short prefix the flags with the price level, one-based:
                    // level 0 prints 'P1'.
                    if (DetParam.printSize != PrintSize.kurz) {
                        sTxt = "P" + (item.PreisEbene + 1).ToString() + " " + sTxt;
                    }

                    if(!bLager) {
                        // A change of training or house flag closes the group with its total,
                        // labelled after the group's flags, and repeats the column headings;
                        // innStorno holds that group total.
                        if ((item.TRAINING != bTraining) || (item.HAUS != bHaus)) {
                            TopPos.TopPos += PrintHLine(TopPos, nHFont);
                            TopPos.TopPos += PrintLine(TopPos, DetParam.fontNorm, (bTraining && bHaus) ? "Training Haus:" : (bTraining ? "Training:" : (bHaus ? "Haus:" : "Zw.Summe:")), helper.Ziff2Komm(innStorno, ',') + E(DetParam.dru), DetParam.szRightSpace);

                            bTraining = item.TRAINING;
                            bHaus = item.HAUS;
                            innStorno = 0;
                            bPrintTrainHaus = true;

                            TopPos.TopPos += nHFont;
                            TopPos.TopPos += PrintDetListZeile(TopPos, DetParam, DetParam.fontBold, "Stk", "Spa", "PLU", "Name", "Preis", "Betrag", "");
                            TopPos.TopPos += PrintHLine(TopPos, nHFont);
                        }
                        TopPos.TopPos += PrintDetListZeile(TopPos, DetParam, DetParam.fontNorm, item.strStk, (item.SpaNummer + 1).ToString(), item.PluNummer.ToString(), item.Name, item.strEPreis(bNetto) + E(DetParam.dru), item.strBetrag(bNetto) + E(DetParam.dru), sTxt);
                    }
                    else {
                        TopPos.TopPos += PrintDetListLager(TopPos, DetParam, DetParam.fontNorm, item.strStk, item.PluNummer.ToString(), item.Name, sTxt);
                    }
                }

                // Sums use net or gross amounts according to sysNetto; storno amounts also go into
                // innTotalStorno.
                long nBetrag = item.Betrag(bNetto);
                innStorno += nBetrag;
                if (item.TRAINING) {
                    sumTrain += nBetrag;
                }
                else if (item.HAUS) {
                    sumHaus += nBetrag;
                }
                steList.AddItem(new SteuerItem(item.MWST, item.mwstTyp, item.Betrag(item.PL_NETTO), item.PL_NETTO));

                if (item.STORNO) {
                    innTotalStorno += nBetrag;
                }
                sumGesamt += nBetrag;

                // Same page-break reserve as the receipt list; the subtotal only prints for
                // non-stock lists with BonZeileSumme.
                if (TopPos.IsOver((3 * (int)nHFont) + ((int)nHFont / 3))) {
                    if (!bLager && DetParam.dru.BonZeileSumme) {
                        TopPos.TopPos += PrintHLine(TopPos, nHFont);
                        TopPos.TopPos += PrintLine(TopPos, DetParam.fontBold, "Zwischensumme:", helper.Ziff2Komm(sumAusgabe + sumGesamt, ',') + E(DetParam.dru), DetParam.szRightSpace);
                    }

                    TopPos.TopPos += PrintSeite(TopPos, DetParam);
                    PrintDruLinefeed(TopPos, DetParam);

                    ev.HasMorePages = !DetParam.dru.Etikett;
                    DetParam.nLine = n;
                    DetParam.Seite++;
                    return; // gehe wieder hier rein
                }
            }

            if(!bLager) {
                // Summenzeilen drucken
                if (!bHead) {
                    if (DetParam.Seite > 1) {
                        TopPos.TopPos += PrintLine(TopPos, DetParam.fontBold, "Übertrag:", helper.Ziff2Komm(sumAusgabe + sumGesamt, ',') + E(DetParam.dru), DetParam.szRightSpace);
                    }
                }
                // The last group gets its own total only when a group change happened before.
                if (bPrintTrainHaus) {
                    TopPos.TopPos += PrintHLine(TopPos, nHFont);
                    TopPos.TopPos += PrintLine(TopPos, DetParam.fontNorm, (bTraining && bHaus) ? "Training Haus:" : (bTraining ? "Training:" : (bHaus ? "Haus:" : "Zw.Summe:")), helper.Ziff2Komm(innStorno, ',') + E(DetParam.dru), DetParam.szRightSpace);
                    TopPos.TopPos += nHFont;
                }
                TopPos.TopPos += PrintHLine(TopPos, nHFont);
                TopPos.TopPos += PrintLine(TopPos, DetParam.fontNorm, "Summe:", helper.Ziff2Komm(sumAusgabe + sumGesamt, ',') + E(DetParam.dru), DetParam.szRightSpace);
                TopPos.TopPos += nHFont;
                TopPos.TopPos += PrintLine(TopPos, DetParam.fontNorm, "Storno:", helper.Ziff2Komm(0 - innTotalStorno, ',') + E(DetParam.dru), DetParam.szRightSpace);
                if (sumHaus > 0) {
                    TopPos.TopPos += PrintLine(TopPos, DetParam.fontNorm, "Haus:", helper.Ziff2Komm(sumHaus, ',') + E(DetParam.dru), DetParam.szRightSpace);
                }
                if (sumTrain > 0) {
                    TopPos.TopPos += PrintLine(TopPos, DetParam.fontNorm, "Training:", helper.Ziff2Komm(sumTrain, ',') + E(DetParam.dru), DetParam.szRightSpace);
                }
            }

            if (ev.HasMorePages || DetParam.Seite > 1) {
                TopPos.TopPos += PrintSeite(TopPos, DetParam);
            }
            PrintDruLinefeed(TopPos, DetParam);
            ev.HasMorePages = false;

        }

        //////////////////////////////////////////////////////
        private float PrintLagListZeile(PosParam TopPos, PrintLagerParam param, Font font, string strPlu, string strPluName, string strAnfang, string strZugang, string strAbgang, string strEndstand, string strRightSpace) {
            // Prints a stock row and returns its height: PLU right-aligned, name 5 units after it,
            // then four quantity columns of szStk width. In short and medium sizes the quantities
            // go on a line under the name, in fontSmall for the short size.
            float top = TopPos.Pos;
            float lleft = TopPos.Left;
            lleft += param.szNum;

            if (strPlu.Length > 0 && strPlu != "0") {
                TopPos.ev.Graphics.DrawString(strPlu, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strPlu, font).Width, top);
            }
            lleft += 5; // PLU-Ziffern liegen mittig im Kästchen

            string[] str = strPluName.Replace('?', ' ').Split(new string[] { "/@", "\\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < str.Length; i++) {
                TopPos.ev.Graphics.DrawString(str[i], font, SystemBrushes.WindowText, lleft, top);
                if ((i + 1) < str.Length) { // mehrzeilig
                    top += font.Height;
                }
            }
            if (param.printSize != PrintSize.lang) { // Datenzeile unter dem Namen
                top += font.Height;
            }

            if (param.printSize == PrintSize.kurz) {
                font = param.fontSmall;
            }
            else if (param.printSize == PrintSize.mittel) {
                font = param.fontNorm;
            }

            // Anfang ends three column widths before Right - szRightSpace and the others follow
            // one column apart: with szStk 60 and that end at 700, the columns end at 520, 580,
            // 640 and 700.
            lleft = TopPos.Right - param.szRightSpace - (3 * param.szStk);
            TopPos.ev.Graphics.DrawString(strAnfang, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strAnfang, font).Width, top);
            lleft += param.szStk;

            TopPos.ev.Graphics.DrawString(strZugang, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strZugang, font).Width, top);
            lleft += param.szStk;

            TopPos.ev.Graphics.DrawString(strAbgang, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strAbgang, font).Width, top);
            lleft += param.szStk;

            TopPos.ev.Graphics.DrawString(strEndstand, font, SystemBrushes.WindowText, lleft - TopPos.ev.Graphics.MeasureString(strEndstand, font).Width, top);
            lleft++;

            // The height counts the name lines plus one fontNorm line.
            return (top - TopPos.Pos) + param.fontNorm.Height;
        }

        //////////////////////////////////////////////////////

        private void PrintLagerListe(object sender, PrintPageEventArgs ev) {
            // Prints one page of the stock list; rows after nLine are drawn, and the page ends
            // once the three-and-a-third-line reserve is reached.
            float nHFont = LagParam.fontNorm.Height;
            PosParam TopPos = new PosParam(LagParam.Seite, LagParam.MarginH, LagParam.MarginV, ev, nHFont);
            LagParam.SetListBreiten(ev);

            TopPos.TopPos = TopPos.TopAbs;

            if (LagParam.Seite == 1) {
                TopPos.TopPos += PrintHeader(TopPos, LagParam, false);
                TopPos.TopPos += nHFont;

                if (!string.IsNullOrEmpty(LagParam.dru.HeadLine1) || !string.IsNullOrEmpty(LagParam.dru.HeadLine2)) {
                    TopPos.TopPos += PrintQLine(TopPos, LagParam.fontNorm, LagParam.dru.HeadLine1, LagParam.dru.HeadCenter);
                    TopPos.TopPos += PrintQLine(TopPos, LagParam.fontNorm, LagParam.dru.HeadLine2, LagParam.dru.HeadCenter);
                    TopPos.TopPos += nHFont;
                }

                TopPos.TopPos += PrintLine(TopPos, LagParam.fontNorm, $"Kassen ID: {Globals.StammDaten.KassenID}");
                TopPos.TopPos += PrintLine(TopPos, LagParam.fontNorm, "Datum: " + String.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now));
            }


            // Kopfzeilen
            for (int n = LagParam.nLine; n < LagParam.Count; n++) {
                // Head lines are searched from nLine onward, as are the filter lines below, so
                // later pages only repeat those at or after the break.
                LagerItem item = LagParam.lag(n);
                if (item.typ == LagerItem.Typ.Head) {
                    TopPos.TopPos += PrintQLine(TopPos, LagParam.fontBig, item.Name.Replace('?', ' ').Replace("  ", " "));
                }
            }
            // Filterzeilen
            for (int n = LagParam.nLine; n < LagParam.Count; n++) {
                LagerItem item = LagParam.lag(n);
                if (item.typ == LagerItem.Typ.Filter) {
                    TopPos.TopPos += PrintLine(TopPos, LagParam.fontBold, item.Name.Replace('?', ' ').Replace("  ", " "));
                }
            }

            TopPos.TopPos += nHFont;
            TopPos.TopPos += PrintLagListZeile(TopPos, LagParam, LagParam.fontBold, "PLU", "Name", "Anfang", "Zugang", "Abgang", "Endstand", "");
            TopPos.TopPos += PrintHLine(TopPos, nHFont);

            for (int n = 0; n < LagParam.Count; n++) {
                LagerItem item = LagParam.lag(n);

                //Buchungen drucken
                if (n > LagParam.nLine) {
                    if (item.typ != LagerItem.Typ.Zeile) {
                        continue;
                    }

                    string sTxt = "";

                    TopPos.TopPos += PrintLagListZeile(TopPos, LagParam, LagParam.fontNorm, item.PluNummer.ToString(), item.Name, item.strAnfang, item.strZugang, item.strAbgang, item.strEndstand, sTxt);
                }
                if (TopPos.IsOver((3 * (int)nHFont) + ((int)nHFont / 3))) {
                    TopPos.TopPos += PrintSeite(TopPos, LagParam);
                    PrintDruLinefeed(TopPos, LagParam);

                    ev.HasMorePages = !LagParam.dru.Etikett;
                    LagParam.nLine = n;
                    LagParam.Seite++;
                    return; // gehe wieder hier rein
                }
            }

            // A position past the bottom after the last row requests another page without changing
            // nLine.
            if (TopPos.Pos > (TopPos.Bottom)) {
                TopPos.TopPos += PrintSeite(TopPos, LagParam);
                ev.HasMorePages = !LagParam.dru.Etikett;
                return; // gehe wieder hier rein
            }
            if (ev.HasMorePages || LagParam.Seite > 1) {
                TopPos.TopPos += PrintSeite(TopPos, LagParam);
            }
            PrintDruLinefeed(TopPos, LagParam);
            ev.HasMorePages = false;
        }

        //////////////////////////////////////////////////////
        private void PrintBedienerListe(object sender, PrintPageEventArgs ev) {
            // Prints one page of the operator list: number, clipped name, total and flags per
            // operator, then cash, non-cash, storno, house and training sums.
            float nHFont = BedParam.fontNorm.Height;
            PosParam TopPos = new PosParam(BedParam.Seite, BedParam.MarginH, BedParam.MarginV, ev, nHFont);
            BedParam.SetListBreiten(ev);

            bool bHead = false; //Kopf muss gedruckt werden

            // Summenzeilen
            long sumBar = 0;
            long sumOhneBar = 0;
            long sumStorno = 0;
            long sumHaus = 0;
            long sumTrainung = 0;

            TopPos.TopPos = TopPos.TopAbs;

            if (BedParam.Seite == 1) { // nur nach ganzer Seite
                TopPos.TopPos += PrintHeader(TopPos, BedParam, false);
                TopPos.TopPos += nHFont;

                if (!string.IsNullOrEmpty(BedParam.dru.HeadLine1) || !string.IsNullOrEmpty(BedParam.dru.HeadLine2)) {
                    TopPos.TopPos += PrintQLine(TopPos, BedParam.fontNorm, BedParam.dru.HeadLine1, BedParam.dru.HeadCenter);
                    TopPos.TopPos += PrintQLine(TopPos, BedParam.fontNorm, BedParam.dru.HeadLine2, BedParam.dru.HeadCenter);
                    TopPos.TopPos += nHFont;
                }

                TopPos.TopPos += PrintLine(TopPos, BedParam.fontNorm, $"Kassen ID: {Globals.StammDaten.KassenID}");
                TopPos.TopPos += PrintLine(TopPos, BedParam.fontNorm, "Datum: " + String.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now));
            }


            // Kopfzeilen
            for (int n = BedParam.nLine; n < BedParam.Count; n++) {
                BedienerItem item = BedParam.bed(n);
                if (item.typ == DetailItem.Typ.Head) {
                    TopPos.TopPos += PrintQLine(TopPos, BedParam.fontBig, item.Name.Replace('?', ' ').Replace("  ", " "));
                }
            }
            // Filterzeilen
            for (int n = BedParam.nLine; n < BedParam.Count; n++) {
                BedienerItem item = BedParam.bed(n);
                if (item.typ == DetailItem.Typ.Filter) {
                    TopPos.TopPos += PrintLine(TopPos, BedParam.fontBold, item.Name.Replace('?', ' ').Replace("  ", " "));
                }
            }

            // LOGZEILEN
            ev.Graphics.DrawString("Nr.", BedParam.fontBold, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos);
            // Column headings are drawn directly; 'Summe' is right-aligned as if the currency
            // suffix followed it.
            ev.Graphics.DrawString("Name", BedParam.fontBold, SystemBrushes.WindowText, TopPos.Left + BedParam.szNum, TopPos.Pos);
            float right = TopPos.Right - BedParam.szRightSpace;
            ev.Graphics.DrawString("Summe", BedParam.fontBold, SystemBrushes.WindowText, right - ev.Graphics.MeasureString("Summe" + E(BedParam.dru), BedParam.fontBold).Width, TopPos.Pos);
            TopPos.TopPos += nHFont;

            TopPos.TopPos += PrintHLine(TopPos, nHFont);

            for (int n = 0; n < BedParam.Count; n++) {
                string buch = "";
                BedienerItem item = BedParam.bed(n);

                //Buchungen drucken
                if (n > BedParam.nLine) {
                    if (!bHead) {
                        if (BedParam.Seite > 1) {
                            TopPos.TopPos += PrintLine(TopPos, BedParam.fontBold, "Übertrag:", helper.Ziff2Komm(sumBar, ',') + E(BedParam.dru), BedParam.szRightSpace);
                        }
                    }
                    bHead = true;

                    if (item.typ == DetailItem.Typ.Head || item.typ == DetailItem.Typ.Filter) {
                        continue;
                    }
                    if (item.KB_HAUS) { buch += "H"; }
                    if (item.KB_STOR) { buch += "S"; }
                    if (item.KB_TRAIN) { buch += "T"; }

                    float left = TopPos.Left;

                    left += BedParam.szNum;
                    if (item.nBediener > 0) {
                        string x = item.nBediener.ToString();
                        ev.Graphics.DrawString(x, BedParam.fontNorm, SystemBrushes.WindowText, left - ev.Graphics.MeasureString(x, BedParam.fontNorm).Width, TopPos.Pos);
                    }

                    string str = helper.Ziff2Komm(item.BarUmsatz + item.UnBarUmsatz, ',') + E(BedParam.dru);
                    float width = ev.Graphics.MeasureString(str, BedParam.fontNorm).Width;
                    // The name is clipped before the amount so long names cannot overlap it.
                    PrintTextClip(TopPos.Left + BedParam.szNum, TopPos.Right - BedParam.szRightSpace - width, TopPos, BedParam.fontNorm, item.Name);
                    left = TopPos.Right - BedParam.szRightSpace;
                    ev.Graphics.DrawString(str, BedParam.fontNorm, SystemBrushes.WindowText, left - ev.Graphics.MeasureString(str, BedParam.fontNorm).Width, TopPos.Pos);
                    ev.Graphics.DrawString(" " + buch, BedParam.fontNorm, SystemBrushes.WindowText, left, TopPos.Pos);

                    TopPos.TopPos += nHFont;
                }

                // Training and house amounts only go into their own sums; storno amounts count in
                // the cash and non-cash totals and also in sumStorno.
                if (item.KB_TRAIN) {
                    sumTrainung += item.BarUmsatz + item.UnBarUmsatz;
                }
                else if (item.KB_HAUS) {
                    sumHaus += item.BarUmsatz + item.UnBarUmsatz;
                }
                else {
                    if (item.KB_STOR) {
                        sumStorno += item.BarUmsatz + item.UnBarUmsatz;
                    }

                    sumBar += item.BarUmsatz;
                    sumOhneBar += item.UnBarUmsatz;
                }


                // This list keeps a reserve of six lines and a third before breaking and always
                // prints a subtotal at the break.
                if (TopPos.IsOver((6 * (int)nHFont) + ((int)nHFont / 3))) {
                    TopPos.TopPos += PrintHLine(TopPos, nHFont);
                    TopPos.TopPos += PrintLine(TopPos, BedParam.fontBold, "Zwischensumme:", helper.Ziff2Komm(sumBar, ',') + E(BedParam.dru), BedParam.szRightSpace);
                    TopPos.TopPos += PrintSeite(TopPos, BedParam);

                    ev.HasMorePages = !BedParam.dru.Etikett;
                    BedParam.nLine = n;
                    BedParam.Seite++;
                    return; // gehe wieder hier rein
                }
            }

            // Summenzeilen drucken
            if (!bHead) {
                if (BedParam.Seite > 1) {
                    TopPos.TopPos += PrintLine(TopPos, BedParam.fontBold, "Übertrag:", helper.Ziff2Komm(sumBar, ',') + E(BedParam.dru), BedParam.szRightSpace);
                }
            }

            TopPos.TopPos += PrintHLine(TopPos, nHFont);

            // G.Umsatz
            if (sumOhneBar != 0) {
                // The cash and non-cash split only appears when there is non-cash revenue.
                TopPos.TopPos += PrintLine(TopPos, BedParam.fontNorm, "Summe BAR:", helper.Ziff2Komm(sumBar, ',') + E(BedParam.dru), BedParam.szRightSpace);
                TopPos.TopPos += PrintLine(TopPos, BedParam.fontNorm, "Summe UnBAR:", helper.Ziff2Komm(sumOhneBar, ',') + E(BedParam.dru), BedParam.szRightSpace);
            }


            // TOTAL
            TopPos.TopPos += PrintLine(TopPos, BedParam.fontNorm, "Summe:", helper.Ziff2Komm(sumBar + sumOhneBar, ',') + E(BedParam.dru), BedParam.szRightSpace);
            TopPos.TopPos += nHFont;
            TopPos.TopPos += PrintLine(TopPos, BedParam.fontNorm, "Storno:", helper.Ziff2Komm(0 - sumStorno, ',') + E(BedParam.dru), BedParam.szRightSpace);
            TopPos.TopPos += PrintLine(TopPos, BedParam.fontNorm, "Haus:", helper.Ziff2Komm(sumHaus, ',') + E(BedParam.dru), BedParam.szRightSpace);
            TopPos.TopPos += PrintLine(TopPos, BedParam.fontNorm, "Training:", helper.Ziff2Komm(sumTrainung, ',') + E(BedParam.dru), BedParam.szRightSpace);
            if (ev.HasMorePages || BedParam.Seite > 1) {
                TopPos.TopPos += PrintSeite(TopPos, BedParam);
            }

            PrintDruLinefeed(TopPos, BedParam);
            ev.HasMorePages = false;
        }
        #region IDisposable Support
        /// <summary>
        /// Only the explicit path releases pd; disposedValue makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposedValue) {
                if (disposing) {
                    if (pd != null) { pd.Dispose(); }
                }
                disposedValue = true;
            }
        }
        /// <summary>
        /// Releases the document of the last print job.
        /// </summary>
        public void Dispose() {
            Dispose(true);
        }
        #endregion
    }
}
