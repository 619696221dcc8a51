/*
 * Lays out printed pages by tracking a vertical cursor, TopPos, in one coordinate space that runs
 * through all pages, where page n covers TopAbs to TopAbs + PrintHeight. Content is laid out for
 * the whole document on every page event, and PosParam's IsDraw decides whether the current line
 * belongs on the page being printed. PrintParam holds per-job settings taken from a StammDrucker:
 * fonts derived from fontNorm, margins, column widths and layout flags. Each subclass holds one
 * item list and measures sample strings against the printable width to choose a PrintSize of lang,
 * mittel or schmal.
 */
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Drawing;

namespace Kassa
{
    /// <summary>
    /// Holds the cursor and page geometry for one page; ev must be set before any geometry property
    /// is read, because they all read ev.PageBounds.
    /// </summary>
    internal class PosParam
    {
        /// <summary>
        /// Index 0 is the left or top margin and index 1 is the right or bottom margin; each
        /// instance owns its own arrays.
        /// </summary>
        private int[] MarginH = new int[2];
        private int[] MarginV = new int[2];
        public float TopPos;
        public bool Indent;
        /// <summary>
        /// Zero means every page may draw; any other value restricts drawing to that page number.
        /// </summary>
        public int SeiteFilter;
        private int nSeite;
        public PrintPageEventArgs ev;
        private float NewLine;

        public void AddNewLine(float nLines = 1)
        {
            // Advances the cursor only and draws nothing, so lines that fall on other pages still
            // use up space and page breaks stay the same on every pass.
            TopPos = TopPos + NewLine * nLines;
        }

        public void AddHLine()
        {
            // The line sits halfway down the text line (Pos + NewLine / 2). The cursor advances
            // even when nothing is drawn.
            if (IsDraw == true)
                ev.Graphics.DrawLine(new Pen(Color.Black, 1), Left, Pos + NewLine / 2, Right, Pos + NewLine / 2);
            TopPos = TopPos + NewLine;
        }

        private float PrintHeight
        {
            // Usable height per page, so page n's slice starts (n - 1) * PrintHeight below the
            // first page.
            get { return ev.PageBounds.Height - MarginV[0] - MarginV[1]; }
        }

        public float Top
        {
            get { return ev.PageBounds.Top + MarginV[0]; }
        }

        public float TopAbs
        {
            // Example: PrintHeight 1000, Top 50 and nSeite 3 give TopAbs = 2000 + 50 = 2050.
            get { return PrintHeight * (nSeite - 1) + Top; }
        }

        public bool IsDraw
        {
            get
            {
                // Both page bounds are inclusive, so a cursor exactly on TopAbs + PrintHeight
                // still counts as on this page.
                if (SeiteFilter != 0 && nSeite != SeiteFilter)
                    return false;
                if (TopPos < TopAbs)
                    return false;
                if (TopPos > (TopAbs + PrintHeight))
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Same test as IsDraw, but applied at TopPos + nOff, so a caller can check whether a line
        /// that many units further down would still fit on this page.
        /// </summary>
        public bool IsDrawOff(float nOff )
        {
            float fTop;
            fTop = TopPos + nOff;
            if (SeiteFilter != 0 && nSeite != SeiteFilter)
                return false;
            if (fTop < TopAbs)
                return false;
            if (fTop > (TopAbs + PrintHeight))
                return false;
            return true;
        }

        public bool IsOver( int nOff = 0 )
        {
            // A positive nOff reserves that much space above the page bottom, so IsOver becomes
            // true before the cursor actually passes it.
            return (TopPos > ( TopAbs + PrintHeight - nOff ) );
        }

        public float Pos
        {
            // Maps the document-wide cursor back to page coordinates. Continuing the TopAbs
            // example, TopPos 2100 gives Pos 100, which is Top plus 50.
            get { return TopPos - PrintHeight * (nSeite - 1); }
        }

        public float Bottom
        {
            get { return Top + PrintHeight; }
        }

        public int MarginLeft
        {
            get {  return MarginH[0]; }
            set { MarginH[0] = value; }
        }

        public int MarginRight
        {
            get { return MarginH[1]; }
            set { MarginH[1] = value; }
        }

        public float Left
        {
            // Indent shifts only the left edge by 80 units, so Width shrinks by the same amount.
            get { return ev.PageBounds.Left + MarginH[0] + (Indent ? 80 : 0); }
        }

        public float Right
        {
            get { return ev.PageBounds.Right - MarginH[1]; }
        }

        public float Width
        {
            get { return Right - Left; }
        }

        /// <summary>
        /// Copies the margin values element by element into the new instance's arrays, so later
        /// margin changes on the copy do not affect p. Only ev is shared.
        /// </summary>
        public PosParam(PosParam p)
        {
            TopPos = p.TopPos;
            nSeite =  p.nSeite;
            SeiteFilter = p.SeiteFilter;
            ev = p.ev;
            MarginH[0] = p.MarginH[0];
            MarginH[1] = p.MarginH[1];
            MarginV[0] = p.MarginV[0];
            MarginV[1] = p.MarginV[1];
            Indent = p.Indent;
            NewLine =  p.NewLine;
        }

        /// <summary>
        /// Arrays shorter than two entries leave the missing margins at zero.
        /// </summary>
        public PosParam(  int _nSeite, int[] _mH , int[] _mV, PrintPageEventArgs _ev , float _NewLine)
        {
            SeiteFilter = 0;
            Indent = false;
            nSeite = _nSeite;
            ev = _ev;
            if ( _mH.Length > 0 )
                MarginH[0] = _mH[0];
            if ( _mH.Length > 1)
                MarginH[1] = _mH[1];
            if ( _mV.Length > 0 )
                MarginV[0] = _mV[0];
            if ( _mV.Length > 1 )
                MarginV[1] = _mV[1];
            // A zero top margin defaults to two line heights and a zero bottom margin to nine.
            // Example: _NewLine 20 gives 40 and 180. With _NewLine 0 both stay zero.
            if (MarginV[0] == 0)
                MarginV[0] = (int)(2 * _NewLine);
            if (MarginV[1] == 0)
                MarginV[1] = (int)(9 * _NewLine);
            NewLine = _NewLine;
            // Starts the cursor at the top of the first page's printable area, regardless of
            // _nSeite.
            TopPos = Top;
        }
    }

    /// <summary>
    /// Shared print settings. Subclasses set dru and fontNorm in their constructors, and the
    /// derived font and margin properties need both.
    /// </summary>
    internal class PrintParam
    {
        public int nLine;
        public StammDrucker dru;
        public bool bFirst , bListe , bUebersicht , bText , bKassaEinAus, bKeinBody;
        public int nDru;
        public Font fontNorm;
        public int Seite;
        public PrintSize printSize;
        public float szDatum, szUhr, szBeleg, szAnz, szBetrag , szRightSpace;
        public float szNum, szName, szMwst, szMwstTyp, szMwstBetrag, szStk , szEPreis;

        public Font fontBold
        {
            // Each derived font property builds a new Font from fontNorm on every access, so
            // repeated reads give separate objects.
            get { return new Font (fontNorm.FontFamily, fontNorm.Size, FontStyle.Bold); }
        }

        public Font fontBig
        {
            get { return new Font(fontNorm.FontFamily, fontNorm.Size * 1.2f , FontStyle.Bold); }
        }

        public Font fontXL
        {
            get { return new Font(fontNorm.FontFamily, fontNorm.Size * 1.6f, FontStyle.Regular); }
        }

        public Font fontXXL
        {
            get { return new Font(fontNorm.FontFamily, fontNorm.Size * 2f, FontStyle.Regular); }
        }

        public int[] MarginH
        {
            // Builds a fresh two-element array from the printer settings each time, in the order
            // PosParam expects (left, right).
            get { return new int[] { dru.MarginL, dru.MarginR }; }
        }

        public int[] MarginV
        {
            get { return new int[] { dru.MarginT, dru.MarginB }; }
        }

        public PrintParam()
        {
        }
    }

    internal class PrintBonParam : PrintParam
    {
        public BonListe headList;
        public BonListe bonList;

        /// <summary>
        /// Returns null when the list is null or the index is at or past the end, so callers can
        /// stop iterating on null.
        /// </summary>
        public Bon bon(int nIndex)
        {
            if (bonList == null) return null;
            if (nIndex >= bonList.Count) return null;
            return bonList[nIndex];
        }

        /// <summary>
        /// Reads bonList directly, so unlike bon() it needs a non-null list.
        /// </summary>
        public int Count { get { return bonList.Count; } }

        /// <summary>
        /// Tries three layouts from widest to narrowest and stores the result in printSize. The
        /// PosParam is built only to get the printable width, so its line height of 0 has no effect
        /// here.
        /// </summary>
        public PrintSize SetBonListBreiten(PrintPageEventArgs ev)
        {
            PosParam p = new PosParam (Seite, MarginH, MarginV, ev, 0);
            float nBreite;

            nBreite = p.Width;
            szDatum = GraphicHelper.szDatum(ev.Graphics, fontNorm);
            szUhr = GraphicHelper.szFrei("---14:35", ev.Graphics, fontNorm);
            szBeleg = GraphicHelper.szBeleg(ev.Graphics, fontNorm);
            szAnz = GraphicHelper.szMenge(ev.Graphics, fontNorm);
            szBetrag = GraphicHelper.szSumme(ev.Graphics, fontNorm, dru.printEUR);
            szRightSpace = ev.Graphics.MeasureString(" Storno Haus Training", fontNorm).Width;
            // lang requires date, time, two receipt-number widths, amount and a long right-hand
            // flag text to fit together.
            if ((szDatum + szUhr + 2 * szBeleg + szBetrag + szRightSpace) < nBreite)
            {
                printSize = PrintSize.lang;
                return printSize;
            }

            // mittel keeps the same columns but replaces the flag text with a three-letter
            // abbreviation.
            szRightSpace = ev.Graphics.MeasureString("SHT", fontNorm).Width;
            if ((szDatum + szUhr + 2 * szBeleg + szBetrag + szRightSpace) < nBreite)
            {
                printSize = PrintSize.mittel;
                return printSize;
            }

            // schmal re-measures time, quantity and amount with shorter sample strings. The result
            // is returned without another fit test.
            szUhr = ev.Graphics.MeasureString("14:35", fontNorm).Width;
            szAnz = ev.Graphics.MeasureString(" 123", fontNorm).Width;
            szBetrag = ev.Graphics.MeasureString(dru.printEUR ? "--99.999,00" : "--99.999,00 €", fontNorm).Width;
            printSize = PrintSize.schmal;
            return printSize;
        }

        /// <summary>
        /// Uses the width of "0" as the gap between columns. The name column is sized for 50 such
        /// digits.
        /// </summary>
        public PrintSize SetSpartenBreiten(PrintPageEventArgs ev)
        {
            PosParam p = new PosParam(Seite, MarginH, MarginV, ev, 0);
            float szSpace;
            float nBreite;

            szSpace = ev.Graphics.MeasureString("0", fontNorm).Width;
            nBreite = p.Width;
            szNum = ev.Graphics.MeasureString("123", fontNorm).Width;
            szName = szSpace * 50;
            szMwst = ev.Graphics.MeasureString("10,00 %", fontNorm).Width;
            szMwstTyp = ev.Graphics.MeasureString("MWST", fontNorm).Width;
            szMwstBetrag = ev.Graphics.MeasureString("1.123,00", fontNorm).Width;
            szBetrag = ev.Graphics.MeasureString(dru.printEUR ? "----99.999,00" : "----99.999,00 €", fontNorm).Width;

            // lang fits number, name, rate, tax type, tax amount and two amount columns. mittel
            // drops the tax type and one amount column. Anything narrower is schmal.
            if ((szNum + szSpace + szName + szMwst + szSpace + szMwstTyp + szSpace + szMwstBetrag + szSpace + szBetrag + szSpace + szBetrag) < nBreite)
                printSize = PrintSize.lang;
            else if ((szNum + szSpace + szName + szMwst + szSpace + szMwstBetrag + szSpace + szBetrag) < nBreite)
                printSize = PrintSize.mittel;
            else
                printSize = PrintSize.schmal;

            return printSize;
        }

        /// <summary>
        /// Calls HeadBons on the list, so _bonList must not be null.
        /// </summary>
        public PrintBonParam(BonListe _bonList, StammDrucker _dru, int _nDru)
        {
            bonList = _bonList;
            headList = bonList.HeadBons();
            dru = _dru;
            nDru = _nDru;
            nLine = 0;
            bFirst = true;
            bListe = false;
            bUebersicht = false;
            bKassaEinAus = false;
            bKeinBody = dru.DRUCK_BON_KURZ;
            // A Liste receipt turns on both the overview and the list flags. A List line type
            // alone turns on only the list flag.
            if (bonList.Find( b => b.bonArt == Bon.BonArt.Liste) != null)
            {
                bUebersicht = true;
                bListe = true;
            }
            if (bonList.Find(b => b.ZeileArt == Bon.Zeile.List) != null)
                bListe = true;

            if (bonList.Find(b => b.bonArt == Bon.BonArt.Text) != null)
                bText = true;

            fontNorm = new Font(dru.FontName, dru.FontSize, FontStyle.Regular);
            Seite = 1;
        }
    }

    internal class PrintDetParam : PrintParam
    {
        public List <DetailItem> detList;

        /// <summary>
        /// Returns null for a null list or an index at or past the end.
        /// </summary>
        public DetailItem det(int nIndex)
        {
            if (detList == null) return null;
            if (nIndex >= detList.Count) return null;
            return detList[nIndex];
        }

        public int Count { get { return detList.Count; } }

        /// <summary>
        /// Measures column widths for the detail list and picks the widest layout that fits the
        /// printable width.
        /// </summary>
        public PrintSize SetListBreiten(PrintPageEventArgs ev)
        {
            PosParam p = new PosParam(Seite, MarginH, MarginV, ev, 0);
            float nBreite;

            nBreite = p.Width;
            szStk = ev.Graphics.MeasureString("1234", fontNorm).Width;
            szNum = GraphicHelper.szNum(ev.Graphics, fontNorm);
            szName = GraphicHelper.szName(ev.Graphics, fontNorm);
            szEPreis = GraphicHelper.szPreis(ev.Graphics, fontNorm);
            szBetrag = GraphicHelper.szSumme(ev.Graphics, fontNorm, dru.printEUR);
            szRightSpace = ev.Graphics.MeasureString("P1 Storno Haus Training", fontNorm).Width;
            // The lang sum counts szNum twice, so two number columns are reserved.
            if ((szStk + szNum + szNum + szName + szEPreis + szBetrag+ szRightSpace) < nBreite)
            {
                printSize = PrintSize.lang;
                return printSize;
            }

            // mittel switches to a shorter amount sample and a shorter right-hand text, and
            // reserves only one number column.
            szBetrag = ev.Graphics.MeasureString(dru.printEUR ? "-99.999,00" : "-99.999,00 €", fontNorm).Width;
            szRightSpace = ev.Graphics.MeasureString("P1 SHT", fontNorm).Width;
            if ((szStk + szNum + szName + szEPreis + szBetrag + szRightSpace) < nBreite)
            {
                printSize = PrintSize.mittel;
                return printSize;
            }

            // schmal sets szNum to 0, which removes the number column from any layout that adds it
            // in, and keeps mittel's shorter amount width.
            szNum = 0;
            szRightSpace = ev.Graphics.MeasureString("SHT", fontNorm).Width;
            printSize = PrintSize.schmal;
            return printSize;
        }

        public PrintDetParam(List<DetailItem> _detList, StammDrucker _dru, int _nDru)
        {
            detList = _detList;
            dru = _dru;
            nDru = _nDru;
            nLine = 0;
            bFirst = true;
            bListe = false;
            bUebersicht = false;
            bKassaEinAus = false;
            fontNorm = new Font(dru.FontName, dru.FontSize, FontStyle.Regular);
            Seite = 1;
        }
    }

    internal class PrintLagerParam : PrintParam
    {
        public List<LagerItem> lagList;
        public Font fontSmall;

        /// <summary>
        /// Returns null for a null list or an index at or past the end.
        /// </summary>
        public LagerItem lag(int nIndex)
        {
            if (lagList == null) return null;
            if (nIndex >= lagList.Count) return null;
            return lagList[nIndex];
        }

        public int Count { get { return lagList.Count; } }

        /// <summary>
        /// Reserves four quantity columns of width szStk. fontSmall is assigned only when the
        /// layout ends up schmal.
        /// </summary>
        public PrintSize SetListBreiten(PrintPageEventArgs ev)
        {
            PosParam p = new PosParam(Seite, MarginH, MarginV, ev, 0);
            float nBreite;

            nBreite = p.Width;
            szStk = ev.Graphics.MeasureString(" -9999.000", fontNorm).Width;
            szNum = GraphicHelper.szNum(ev.Graphics, fontNorm);
            szName = GraphicHelper.szName(ev.Graphics, fontNorm);
            szRightSpace = 0;
            printSize = PrintSize.lang;

            if ((szNum + szName + 4*szStk + szRightSpace) < nBreite)
                return printSize;

            // mittel is chosen when only the four quantity columns fit, without the number and
            // name columns.
            if ((4 * szStk + szRightSpace) < nBreite)
            {
                printSize = PrintSize.mittel;
                return printSize;
            }

            fontSmall = new Font(fontNorm.FontFamily.Name, fontNorm.Size, fontNorm.Style);
            // Lowers the size by one point per step, not below 7, re-measuring a quantity until
            // four of them fit. Example: starting at 10 it tries 9, then 8, then 7, stopping at
            // the first size that fits. If none fits, it keeps the size-7 measurement.
            for (float fSize = fontSmall.Size - 1; fSize >= 7 &&  (4 * szStk + szRightSpace) >= nBreite; fSize--)
            {
                fontSmall = new Font(fontNorm.FontFamily.Name, fSize, fontNorm.Style);
                szStk = ev.Graphics.MeasureString("-9999.000", fontSmall).Width;
            }

            printSize = PrintSize.schmal;
            return printSize;
        }

        public PrintLagerParam(List<LagerItem> _lagList, StammDrucker _dru, int _nDru)
        {
            lagList = _lagList;
            dru = _dru;
            nDru = _nDru;
            nLine = 0;
            bFirst = true;
            bListe = false;
            fontNorm = new Font(dru.FontName, dru.FontSize, FontStyle.Regular);
            Seite = 1;
        }
    }

    internal class PrintBedParam : PrintParam
    {
        public List<BedienerItem> bedList;

        /// <summary>
        /// Returns null for a null list or an index at or past the end.
        /// </summary>
        public BedienerItem bed(int nIndex)
        {
            if (bedList == null) return null;
            if (nIndex >= bedList.Count) return null;
            return bedList[nIndex];
        }

        public int Count { get { return bedList.Count; } }

        /// <summary>
        /// Measures the number, name, amount and right-hand widths but does no fit test, so this
        /// list is always laid out as lang.
        /// </summary>
        public PrintSize SetListBreiten(PrintPageEventArgs ev)
        {
            PosParam p = new PosParam(Seite, MarginH, MarginV, ev, 0);
            float nBreite;

            nBreite = p.Width;

            szNum = GraphicHelper.szNum(ev.Graphics, fontNorm);
            szName = GraphicHelper.szName(ev.Graphics, fontNorm);
            szBetrag = GraphicHelper.szSumme(ev.Graphics, fontNorm, dru.printEUR);
            szRightSpace = GraphicHelper.szFrei("SHT", ev.Graphics, fontNorm);
            return PrintSize.lang;
        }

        public PrintBedParam(List<BedienerItem> _bedList, StammDrucker _dru, int _nDru)
        {
            bedList = _bedList;
            dru = _dru;
            nDru = _nDru;
            nLine = 0;
            bFirst = true;
            bListe = false;
            bUebersicht = false;
            bKassaEinAus = false;
            fontNorm = new Font(dru.FontName, dru.FontSize, FontStyle.Regular);
            Seite = 1;
        }
    }
}
