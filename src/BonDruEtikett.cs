/*
 * Prints labels. printEtikett builds a PrintDocument for the chosen printer with newPrintDocument,
 * keeps the label and printer in printParam, and starts printing. PrintEtikett then runs once per
 * page. It draws every element of the label, sending barcode elements to PrintBarcode and drawing
 * all other elements as text. It counts pages in printParam until nAnzahl is reached. Because the
 * page handler reads printParam, that field must be set before Print is called. Exceptions inside
 * printEtikett's try block are logged and not rethrown. Dispose releases the last PrintDocument.
 */
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Kassa
{
    public class BonDruEtikett : IDisposable
    {
        PrintDocument pd;
        PrintEtikettParam printParam;

        PrintDocument newPrintDocument(StammDrucker dru, string strFile)
        {
            PrintDocument pd = new PrintDocument();
            pd.PrinterSettings.PrinterName = dru.DruName;
            pd.PrinterSettings.PrintFileName = strFile;
            // nPapier is a 1-based index into the printer's paper sizes, so nPapier 3 selects
            // PaperSizes[2]. A value of 0 or one past Count keeps the printer's default paper.
            if ((dru.nPapier > 0) && (dru.nPapier <= pd.PrinterSettings.PaperSizes.Count))
                pd.DefaultPageSettings.PaperSize = pd.PrinterSettings.PaperSizes[dru.nPapier - 1];
            pd.DefaultPageSettings.Landscape = dru.Landscape;
            pd.DefaultPageSettings.Color = false;
            // Page margins are zeroed, so element positions are offset only by the printer's
            // MarginL and MarginT in PrintEtikett.
            pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
            pd.DocumentName = pd.PrinterSettings.PrintFileName;
            // Mono's printing draws text in points but lines and images in the page unit: the unit
            // Point with the world scaled by 72/100 puts both where the layout's 1/100 inch puts them.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                pd.PrintPage += (s, e) => { e.Graphics.PageUnit = GraphicsUnit.Point; e.Graphics.Transform = new System.Drawing.Drawing2D.Matrix(0.72f, 0, 0, 0.72f, 0, 0); };
            // On Unix this handler is subscribed before printEtikett adds PrintEtikett, so the
            // unit and scale are already set when each page is drawn.
            return pd;
        }

        public void printEtikett(EtikettPrintItem printEtikett, StammDrucker dru)
        {
           
            // A new parameter object for each call resets the page counter nEtikett to 0.
            printParam = new PrintEtikettParam(printEtikett, dru);

            try {
              string strFile = "";
		    // With KassenID 3 and printer index 2, the name has the form 3_<yyyyMMdd>_2_Etikett.
		    strFile = string.Format("{0}_{1:yyyyMMdd}_{2}_Etikett", Globals.StammDaten.KassenID, DateTime.Now, dru.Index);

            pd = newPrintDocument(dru, strFile);

            // Setup event handlers
            pd.PrintPage += new PrintPageEventHandler(PrintEtikett);

            pd.Print();  // Physical printout
            }
            catch (Exception ex)
            {
                // The printer index is logged so a failure can be traced to its printer.
                Globals.KassaLog.FatalFormat(String.Format("printEtikett (nDru = {0}): \n{1}\n{2}", dru.Index, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Draws nothing unless the string is non-empty and made only of digits. Strings longer
        /// than 8 characters are drawn as EAN-13 at width nW. Shorter strings are drawn as EAN-8
        /// with the width scaled by 81/113, so nW 113 gives 81.
        /// </summary>
        private void PrintBarcode(System.Drawing.Graphics g, int X, int Y, string strBC, int nW, int nH)
        {
            string bcText = strBC;
            bool bEAN = true;
            if (String.IsNullOrEmpty(bcText)) bEAN = false;
            foreach (char c in bcText ?? "")
                if (c < '0' || c > '9') bEAN = false;

            if (!bEAN) return;

            Ean13Barcode2005.Ean13 ean = new Ean13Barcode2005.Ean13(bcText);
            if(bcText.Length > 8)
              ean.DrawEan13Barcode(g, new System.Drawing.Point(X, Y), nW, nH);
            else
              ean.DrawEan8Barcode(g, new System.Drawing.Point(X, Y), (nW * 81f) / 113f, nH);

        }

        /// <summary>
        /// Returns the vertical space used: the image height plus two line heights. It returns 0
        /// for an empty path or a missing file. The image is drawn only when IsDraw is set and it
        /// fits above the page bottom with three lines to spare.
        /// </summary>
        private float PrintImage(PosParam TopPos, float nNewLine, string strImg)
        {

            if ((null == strImg) || (strImg.Length == 0)) return 0;

            if (!System.IO.File.Exists(strImg)) return 0;

            try
            {
                Bitmap bmp = new Bitmap(strImg);

                int nH = bmp.Height;
                int nMaxH = TopPos.ev.PageBounds.Height;  // Höhe der Druckseite
                // A negative page height is taken as its absolute value.
                if (nMaxH < 0) nMaxH = 0 - nMaxH;
                // Bild zentrieren
                if (TopPos.IsDraw && (TopPos.TopPos < TopPos.TopAbs + nMaxH - 3 * nNewLine - nH))
                    TopPos.ev.Graphics.DrawImage(bmp,
                      TopPos.Left + (TopPos.Width - nH) / 2, TopPos.Pos + nNewLine,
                        (float)bmp.Width, (float)bmp.Height);

                return nH + 2 * nNewLine;
            }
            catch (Exception ex)
            {
                Globals.KassaLog.FatalFormat("printLogo A4:" + strImg + " \n" + ex.Message + "\n" + ex.StackTrace);
                // The height of " A" in the bold font is returned as one line for the error text.
                SizeF size = TopPos.ev.Graphics.MeasureString(" A", printParam.fontBold);
                if (TopPos.IsDraw)
                {
                    TopPos.ev.Graphics.DrawString("LOGO Dateifehler",
                      printParam.fontBold, SystemBrushes.WindowText, TopPos.Left, TopPos.Pos);
                    return size.Height;
                }
            }
            return 0;
        }
      
        // Print Etikett ***************************
        private void PrintEtikett(object sender, PrintPageEventArgs ev)
            {
            int j;

            // Every page draws the same elements at the printer margin plus the element position.
            for (j = 0; j < printParam.printEtikett.elemente.Count(); j++)
            {
                StammEtikettElem elem = printParam.printEtikett.elemente[j];
                Font f = new Font(elem.strFontName, elem.fFontSize);

                // The element's text is produced for the label's article.
                string elemText = elem.ItemText(printParam.printEtikett.plu);

                if (elem.itemArt == StammEtikettElem.ItemArt.BARCODE)
                {
                    // BARCODE elements print their own fixed Text, while PLU_Barcode prints the
                    // article's barcode.
                    this.PrintBarcode(ev.Graphics,
                      printParam.dru.MarginL + elem.PosX,
                      printParam.dru.MarginT + elem.PosY, 
                      elem.Text, elem.Width, elem.Height);
                }
                else if (elem.itemArt == StammEtikettElem.ItemArt.PLU_Barcode)
                {
                    this.PrintBarcode(ev.Graphics,
                     printParam.dru.MarginL + elem.PosX,
                     printParam.dru.MarginT + elem.PosY,
                     printParam.printEtikett.plu.Barcode, elem.Width, elem.Height);
                }
                else
                {
                    float X = printParam.dru.MarginL + elem.PosX;
                    // RechtsBündig
                    if (elem.ET_RECHTS)
                    {
                        SizeF strWidth = ev.Graphics.MeasureString(elemText, f);
                        // For right-aligned text, PosX is the right edge. With PosX 200 and a text
                        // width of 50, drawing starts at MarginL + 150.
                        X -= strWidth.Width;
                    }

                    ev.Graphics.DrawString(elemText, f,
                           Brushes.Black, X,
                            printParam.dru.MarginT + elem.PosY);
                }
            }

            // Print next page
            printParam.nEtikett++;
            // With nAnzahl 3, pages are requested until the counter reaches 3, giving three
            // labels. With nAnzahl 0 the one page already started is still printed.
            ev.HasMorePages = printParam.nEtikett < printParam.printEtikett.nAnzahl;
        }




       
        #region IDisposable Members

        #region IDisposable-Implementierung
        private bool disposedValue = false;

        // Das bool-Obejkt disposing besagt, ob Ressourcen explizit und implizit bereinigt werden (true) oder
        // nur implizit (false).
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls do nothing after the first.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Andere verworfene Objekte bereinigen


                    if (pd != null) pd.Dispose();
                }
            }
            this.disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #endregion
    }
}
