/*
 * Measures and draws text for owner-drawn list items. The sz methods measure fixed sample strings
 * so that callers can size columns for a given font. reSplit wraps text to a pixel width.
 * Draw3String places a left, a middle and a right text on one row through the DrawString
 * overloads. Those clip output to the item bounds and hand right-aligned lines to
 * DrawTabbedString, which sets tab-separated parts in columns as wide as szSumme. FormatString
 * holds one line's text and style and draws it through DrawString.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Kassa
{


   public class GraphicHelper
   {
      /// <summary>
      /// Each width is that of a fixed sample string, so a column sized this way fits values no
      /// wider than the sample in the given font.
      /// </summary>
      public static float szDatumUhrzeit(Graphics g, Font font) { return g.MeasureString("16.12.2015  18:22", font).Width; }
      public static float szDatum(Graphics g, Font font) { return g.MeasureString("16.12.2015", font).Width; }
      public static float szNummer5(Graphics g, Font font) { return g.MeasureString("  00000", font).Width; }
      public static float szNum(Graphics g, Font font) { return g.MeasureString("1000", font).Width; }
      public static float szName(Graphics g, Font font) { return g.MeasureString("WeißWein01WeißWein01", font).Width; }
      public static float szMenge(Graphics g, Font font) { return g.MeasureString("-99.000", font).Width; }
      public static float szMengeKlein(Graphics g, Font font) { return g.MeasureString("-99", font).Width; }
      public static float Mal(Graphics g, Font font) { return g.MeasureString(" * ", font).Width; }
      public static float szFrei(String txt, Graphics g, Font font) { return g.MeasureString(txt, font).Width; }
      public static float szPreis(Graphics g, Font font) { return g.MeasureString("-000,00€", font).Width; }
      public static float szSumme(Graphics g, Font font) { return g.MeasureString("  -000.000,00€", font).Width; }
      public static float szSumme(Graphics g, Font font, bool bEuro) { return g.MeasureString(bEuro ? "  -000.000,00" : "  -000.000,00€", font).Width; }
      public static float szBeleg(Graphics g, Font font) { return g.MeasureString("0000000000", font).Width; }


      /// <summary>
      /// Lines narrower than width are kept, trimmed. Wider ones are filled word by word while line
      /// + blank + word stays strictly below width. A single word wider than width is cut at its
      /// longest prefix that fits, and the rest starts the next line. Example: a 10-character word
      /// where only 6 characters fit gives one line of 6 characters and carries 4.
      /// </summary>
      public static String[] reSplit(Graphics g, Font f, String[] str, float width)
      {
         float blank = g.MeasureString(" ", f).Width;
         List<String> LINE = new List<String>();
         for (int l = 0; l < str.Length; l++)
         {
            if (g.MeasureString(str[l], f).Width < width)
            {
               LINE.Add(str[l].Trim());
            }
            else
            {
               String L = "";
               String[] strWords = str[l].Split(' ');
               for (int i = 0; i < strWords.Length; i++)
               {
                  float wordSize = g.MeasureString(strWords[i], f).Width;
                  if (g.MeasureString(L, f).Width + blank + wordSize < width)
                  {
                     L += " " + strWords[i];
                  }
                  else
                  {
                     if (wordSize < width)
                     {
                        LINE.Add((L).Trim());
                        L = strWords[i];
                     }
                     else // Wort ist länger als width 
                     {
                        if (L.Trim().Length > 0) { LINE.Add(L.Trim()); L = ""; }
                        // Tries prefixes from the full length downward and stops at the first one
                        // that fits.
                        for (int j = strWords[i].Length; j > 0; j--)
                        {
                           if (g.MeasureString(strWords[i].Substring(0, j), f).Width < width)
                           {
                              LINE.Add((L + " " + strWords[i].Substring(0, j)).Trim());
                              L = strWords[i].Substring(j);
                              break;
                           }
                        }
                     }
                  }
               }
               if (L.Trim().Length > 0) LINE.Add(L.Trim());      // Rest manchmal leer 
            }
         }
         return LINE.ToArray();
      }

      /// <summary>
      /// Unless bPaintBrackets is set, the middle text is cut at its first '&lt;'. Single-line mode
      /// turns "/@" and a literal backslash-n into spaces. The middle text is clipped 5 pixels
      /// before the right text, and its drawn height is returned.
      /// </summary>
      public static float Draw3String(DrawItemEventArgs e, Brush br, Font f, String links, float liOff, String _mitte, bool bMultiLine, String rechts, int[] margin, float top, int nHoehe, bool bPaintBrackets = false)
      {
         String szMitte = String.Copy(_mitte);
         int s2 = _mitte.IndexOf('<');
         if (!bPaintBrackets && s2 >= 0) szMitte = _mitte.Substring(0, s2);
         if (!bMultiLine) szMitte = szMitte.Replace("/@", " ").Replace(@"\n", " ");

         GraphicHelper.DrawString(e, br, f, links, margin[0], HorizontalAlign.Left, top, -1);
         float sizeW = (String.IsNullOrEmpty(rechts) ? 0 : e.Graphics.MeasureString(rechts, f).Width);
         float neu = GraphicHelper.DrawString(e, br, f, szMitte, margin[0] + liOff, HorizontalAlign.Left, top, e.Bounds.Right - 5 - sizeW);
         GraphicHelper.DrawString(e, br, f, rechts, margin[1], HorizontalAlign.Right, top);

         return neu;
      }

      /// <summary>
      /// Empty text draws nothing and returns 0. A negative _top centers the lines vertically,
      /// using the height of "Üq" times the line count.
      /// </summary>
      public static float DrawString(DrawItemEventArgs e, Brush br, Font f, String strText, float nOff, HorizontalAlign align, float _top = -1, float rightMargin = -1)
      {
         if (String.IsNullOrEmpty(strText)) return 0;
         String[] val = helper.Split(strText, false);
         float h = e.Graphics.MeasureString("Üq", f).Height;
         float top = _top < 0 ? e.Bounds.Top + (e.Bounds.Height - (int)(val.Length * h)) / 2 : _top;
         return GraphicHelper.DrawString(e.Graphics, br, f, strText, false, nOff, align, e.Bounds.Left, top, rightMargin < 0 ? e.Bounds.Right : rightMargin, e.Bounds.Bottom);
      }

      /// <summary>
      /// nOff narrows the box from the right for right alignment and shifts it right otherwise. The
      /// clip keeps text inside the box and is reset afterwards. Returns the line height times the
      /// line count.
      /// </summary>
      public static float DrawString(Graphics g, Brush br, Font f, String strText, bool bMehrzeilig, float nOff, HorizontalAlign align, float left, float top, float right, float bottom)
      {
         if (align == HorizontalAlign.Right)
            right -= nOff;
         else
            left += nOff;

         String[] val = helper.Split(strText, bMehrzeilig);
         float h = g.MeasureString("Üq", f).Height;
         float pos = 0;

         g.Clip = new Region(new Rectangle((int)left, (int)top, (int)(right - left), (int)(bottom - top)));

         foreach (String s in val)
         {
            if (align == HorizontalAlign.Left)
            {
               g.DrawString(s, f, br, left, top + pos);
            }
            else if (align == HorizontalAlign.Center)
            {
               float sz = g.MeasureString(s, f).Width;
               g.DrawString(s, f, br, left + ((right - left) / 2) - (sz / 2), top + pos);
            }
            else if (align == HorizontalAlign.Right)
            {
               DrawTabbedString(g, br, f, s, 0, align, left, top + pos, right, bottom);
            }
            pos += h;
         }

         g.ResetClip();
         return h * val.Length;
      }

      public static void DrawTabbedString(DrawItemEventArgs e, Brush br, Font f, String strText, float nOff, HorizontalAlign align, float top)
      {
         DrawTabbedString(e.Graphics, br, f, strText, nOff, align, e.Bounds.Left, top, e.Bounds.Right, e.Bounds.Bottom);
      }

      /// <summary>
      /// Center alignment draws nothing. Text splits on a real tab or the literal two characters
      /// backslash-t. Each part gets a column as wide as szSumme. With Right, the last part ends at
      /// the right edge and each earlier part ends one column further left. With Left, each part is
      /// right-aligned inside consecutive columns starting at left. Bold fonts add 5 pixels to each
      /// measured width.
      /// </summary>
      public static void DrawTabbedString(Graphics g, Brush br, Font f, String strText, float nOff, HorizontalAlign align, float left, float top, float right, float bottom)
      {
         if (align == HorizontalAlign.Center) return;

         String[] val;
         val = strText.Split(new string[] { @"\t", "\t" }, StringSplitOptions.None);
         if (val == null || val.Length == 0) return;
         float w = szSumme(g, f);
         float[] ww = new float[val.Length];
         for (int i = 0; i < val.Length; i++)
         {
            ww[i] = g.MeasureString(val[i], f).Width + (f.Bold ? 5 : 0);
         }
         float Off = nOff;
         if (align == HorizontalAlign.Right)
            for (int i = val.Length - 1; i >= 0; i--)
            {
               g.DrawString(val[i], f, br, right - ww[i] - Off, top);
               Off += w;
            }
         else if (align == HorizontalAlign.Left)
            for (int i = 0; i < val.Length; i++)
            {
               g.DrawString(val[i], f, br, left + w - ww[i] + Off, top);
               Off += w;
            }
      }




   }

   /// <summary>
   /// Holds the text and style of one list line. Font, brush and offset are optional, and Draw
   /// falls back to the item's values.
   /// </summary>
   public class FormatString
   {
      public String strText;
      public bool bBold;
      public bool bUnderline;
      public bool bOverline;
      public HorizontalAlign align;
      public Font f;
      public Brush br;
      public int nOff;

      public FormatString(String str)
      {
         strText = str;
      }
      public FormatString(String str, bool _Bold, Font _f, HorizontalAlign _align)
      {
         strText = str;
         bBold = _Bold;
         f = _f;
         align = _align;
      }

      /// <summary>
      /// Uses the font in f if set, else a bold copy of the item font when bBold, else the item
      /// font. The brush in br wins over _br. Underline and overline are drawn 3 pixels above the
      /// bottom and 2 pixels below the top of the item.
      /// </summary>
      public void Draw(DrawItemEventArgs e, Brush _br)
      {
         Font F = f != null ? f : bBold ? new Font(e.Font, FontStyle.Bold) : e.Font;
         GraphicHelper.DrawString(e, br != null ? br : _br, F, strText, nOff, align);
         if (bUnderline)
            e.Graphics.DrawLine(SystemPens.WindowFrame, new Point(e.Bounds.Left, e.Bounds.Bottom - 3), new Point(e.Bounds.Right, e.Bounds.Bottom - 3));
         if (bOverline)
            e.Graphics.DrawLine(SystemPens.WindowFrame, new Point(e.Bounds.Left, e.Bounds.Top + 2), new Point(e.Bounds.Right, e.Bounds.Top + 2));
      }
   }
}
