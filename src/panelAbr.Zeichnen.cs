/*
 * Owner-draw code for the list boxes of a partial UserControl, drawn row by row.
 * Abr_lstAnzeige_DrawItem lays out each row from the item's runtime type and the current abrTyp
 * mode. It reads shared control state: the abrPos offset array, the payment-type combo
 * Abr_cbTypBar and the day and month radio buttons. Layouts move a horizontal cursor fPosX by
 * column widths from GraphicHelper and right-align numbers by subtracting their measured width.
 * Abr_lstTage_MeasureItem and Abr_lstTage_DrawItem size and draw the day list, and
 * Abr_lbListDisplaySummen fills the total labels.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Kassa
{
    public partial class panelAbr: UserControl 
    {
        /// <summary>
        /// Draw Zeilen an die Grids in Kassenliste, Storno, Pluliste, Spartenliste, ...
        /// </summary>
        /// <param name="sender"></param>
        private void Abr_lstAnzeige_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The net/gross flag is read once per row and is used only by the detail layout, where
            // it selects unit price and line amount via strEPreis(bNetto) and strBetrag(bNetto).
            bool bNetto = Globals.StammDaten.sysNetto;
            ListBox lb = sender as ListBox;
            // WinForms can raise DrawItem with Index -1, for example when the box is empty;
            // returning here, before DrawBackground, leaves such a call without any painting.
            if (e.Index < 0 || e.Index >= lb.Items.Count) return; // Workaround
            Brush brush = SystemBrushes.WindowText;
            // The background, including the selection highlight, is painted first so that all text
            // drawn afterwards lies on top of it.
            e.DrawBackground();
            // Format Background
            brush = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ?
                       brush = SystemBrushes.HighlightText : new SolidBrush(e.ForeColor);

            // ******** Bons ********
            if (lb.Items[e.Index].GetType() == typeof(Bon) && abrTyp == AbrTyp.JOURNAL)
            {
                // fPosX is the running left-to-right cursor for this row; each column adds its
                // width first and then draws its text ending at the new cursor.
                float fPosX = e.Bounds.Left;
                Bon b = (Bon)lb.Items[e.Index];
                // Format Text
                float fDatum = GraphicHelper.szDatumUhrzeit(e.Graphics, e.Font);
                // fBeleg is the receipt-number column width that the numbered and operator
                // branches add to fPosX below.
                float fBeleg = GraphicHelper.szBeleg(e.Graphics, e.Font);
                float fMenge = GraphicHelper.szMenge(e.Graphics, e.Font);
                float fPreis = GraphicHelper.szPreis(e.Graphics, e.Font);
                float fSumme = GraphicHelper.szSumme(e.Graphics, e.Font);

                // Only unselected rows take BonFarbe's colour, so a selected row keeps the
                // highlight-text brush and stays readable on the highlight background.
                if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
                    brush = BonFarbe(b);
                // Filter rows are single captions: the text is drawn 5 px from the left and no
                // columns follow.
                if (b.ZeileArt == Bon.Zeile.Filter)
                {
                    e.Graphics.DrawString(b.Text, e.Font, brush, e.Bounds.Left + 5, e.Bounds.Top + 1);
                    return;
                }
                ZahlArt za = ZahlArt.none;
                // Combo index 0 means no payment-type filter; index k above 0 maps to ZahlArt
                // value k-1, so index 1 selects enum value 0. The combo entries must follow the
                // enum order.
                if (Abr_cbTypBar.SelectedIndex > 0) za = (ZahlArt)(Abr_cbTypBar.SelectedIndex - 1);

                // 1. Datum Uhrzeit
                fPosX += BonDatum(e, fPosX, brush, b, fDatum);
                // Format Text

                if (b.BelegNummer > 0 || b.ReNummer > 0 || b.bonArtAbr)
                {
                    // A receipt or invoice number gives the full column set: number, operator and
                    // position count. A settlement row without a number only gets the operator
                    // branch below.
                    if (b.BelegNummer > 0 || b.ReNummer > 0)
                    {
                        // 2. Beleg-Nr
                        string sT = b.strBelegNum;
                        SizeF tMessgroesse = e.Graphics.MeasureString(sT, e.Font);
                        fPosX += fBeleg;
                        // Right alignment example: if the cursor is at 100 and fBeleg is 60, the
                        // text ends at 160 because it starts at 160 minus its measured width.
                        e.Graphics.DrawString(sT, e.Font, brush, fPosX - tMessgroesse.Width, e.Bounds.Top + 1);
                        // 3. Kellner
                        fPosX += GraphicHelper.szNummer5(e.Graphics, e.Font);
                        // The operator column width was added before this test, so an operator of
                        // 0 leaves a blank column and the following columns keep their place.
                        if (b.Bediener > 0)
                        {
                            string sBediener = b.Bediener.ToString();
                            e.Graphics.DrawString(sBediener, e.Font, brush,
                                fPosX - e.Graphics.MeasureString(sBediener, e.Font).Width, e.Bounds.Top + 1);
                        }
                        // 4. PosAnzahl
                        fPosX += GraphicHelper.szNummer5(e.Graphics, e.Font);
                        // The position count is shown only for non-settlement rows whose bonArt is
                        // not Null, Start or ECR; these same three kinds are excluded in the
                        // BONLIST layout too.
                        if (!b.bonArtAbr && ((b.bonArt != Bon.BonArt.Null) && (b.bonArt != Bon.BonArt.Start) && (b.bonArt != Bon.BonArt.ECR)))
                        {
                            string sPos = b.AnzZeilen.ToString();
                            e.Graphics.DrawString(sPos, e.Font, brush, fPosX - e.Graphics.MeasureString(sPos, e.Font).Width, e.Bounds.Top + 1);
                        }
                    }
                    else if (b.Bediener > 0)
                    {
                        // Operator rows without a number still take the receipt column width, so
                        // the operator information starts where numbered rows put their number.
                        fPosX += fBeleg;
                        // In the Plus variant the label "Bediener:" ends at the receipt column
                        // edge and the number is right-aligned in the next column; otherwise only
                        // the cursor moves.
                        if (Globals.IsPlus())
                        {
                            string Bed = "Bediener:";
                            e.Graphics.DrawString(Bed, e.Font, brush,
                                fPosX - e.Graphics.MeasureString(Bed, e.Font).Width, e.Bounds.Top + 1);

                            fPosX += GraphicHelper.szNummer5(e.Graphics, e.Font);

                            string sBediener = b.Bediener.ToString();
                            e.Graphics.DrawString(sBediener, e.Font, brush,
                                fPosX - e.Graphics.MeasureString(sBediener, e.Font).Width, e.Bounds.Top + 1);
                        }
                        fPosX += GraphicHelper.szNummer5(e.Graphics, e.Font);
                    }
                }
                else if (b.KEIN_RKSV_RC)
                {
                    // 1. Nutzung im NOTFALL
                    string Notfall = "  " + b.Text.Replace('?', ' ').Replace("  ", " ");
                    float by = e.Graphics.MeasureString(Notfall, e.Font).Width;
                    // The emergency text has '?' turned into spaces, then double spaces collapsed
                    // in a single pass, so "A??B" becomes "A  B" and then "A B"; a run of four
                    // spaces would still leave two.
                    e.Graphics.DrawString(Notfall, e.Font, brush, fPosX, e.Bounds.Top + 1);
                    // The cursor skips the receipt column and one number column, or two in the
                    // Plus variant, before the amount column.
                    fPosX += GraphicHelper.szBeleg(e.Graphics, e.Font) + GraphicHelper.szNummer5(e.Graphics, e.Font);
                    if (Globals.IsPlus()) fPosX += GraphicHelper.szNummer5(e.Graphics, e.Font);
                }

                // 5. Betrag + Zweitw.
                long o = b.BetragGesamt;
                // o is the receipt total and n the share of the chosen payment type; with no
                // filter both are equal, so no secondary value appears.
                long n = za == ZahlArt.none ? o : b.BetragZahlArt(za);
                string s = helper.Ziff2Komm(n, ',');
                if (b.bonArtAbr && !Abr_labelSort_rbAbreTag.Checked && !Abr_labelSort_rbAbreMon.Checked)
                    s = "(" + s + ")";
                // ECR rows get an empty amount string, so its measured width is 0 and any
                // secondary value starts right at the amount column edge.
                if (b.bonArt == Bon.BonArt.ECR) s = ""; // Die Summe steht hier nicht nötig

                string sZW = "";
                // When a payment-type filter changes the amount, the full total follows it in
                // parentheses, giving for example "n   (o)".
                if (n != o) sZW = "   (" + helper.Ziff2Komm(o, ',') + ")";

                float by1 = e.Graphics.MeasureString(s, e.Font).Width;
                fPosX += GraphicHelper.szSumme(e.Graphics, e.Font);
                // Only s was measured, so the filtered amount ends at the column edge and the
                // secondary text overhangs to the right.
                e.Graphics.DrawString(s + sZW, e.Font, brush, fPosX - by1, e.Bounds.Top + 1);
                // The cursor moves by the secondary text width so that the extra text drawn next
                // does not overlap it.
                fPosX += e.Graphics.MeasureString(sZW, e.Font).Width;

                // 6. Zusatztext
                fPosX += 15;
                // The extra text is drawn 15 px right of the amount or its secondary value.
                string sZusatz = b.ZusatzText();
                // Zusatz
                e.Graphics.DrawString(sZusatz, e.Font, brush, fPosX, e.Bounds.Top + 1);
                // Returning ends the journal row here, so none of the later type checks can draw
                // over it.
                return;
            }

            // ************** BonListe *****************
            if (lb.Items[e.Index].GetType() == typeof(Bon) && abrTyp == AbrTyp.BONLIST)
            {
                ZahlArt za = ZahlArt.none;
                // Same mapping as in the journal layout: combo index 0 means no filter, index k
                // means ZahlArt value k-1.
                if (Abr_cbTypBar.SelectedIndex > 0) za = (ZahlArt)(Abr_cbTypBar.SelectedIndex - 1);

                float fPosX = e.Bounds.Left;
                Bon b = lb.Items[e.Index] as Bon;
                if (b == null) return;

                // As in the journal, BonFarbe colours only unselected rows.
                if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
                    brush = BonFarbe(b);
                if (b.ZeileArt == Bon.Zeile.Filter)
                {
                    e.Graphics.DrawString(b.Text, e.Font, brush, e.Bounds.Left + 5, e.Bounds.Top + 1);
                    return;
                }

                // 1. Datum Uhrzeit
                string sD = String.Format("{0:dd.MM.yyyy  HH:mm}", b.BelegDatumUhrzeit);
                // abrPos holds fixed column offsets from the row's left edge. Index 0 is the date
                // start, 1 the number right edge, 2 the operator right edge, 3 the text start, 5
                // the count right edge, 6 the amount right edge and 7 the extra text start.
                e.Graphics.DrawString(sD, e.Font, brush, fPosX + abrPos[0], e.Bounds.Top + 1);

                // Only these receipt kinds get the number, operator, text and count columns; other
                // rows fall to the emergency case or keep just date and amount.
                if (b.Bar || b.ReLs || b.bonArt == Bon.BonArt.Liste || b.bonArtAbr || b.bonArt == Bon.BonArt.ECR || b.bonArt == Bon.BonArt.Start || b.bonArt == Bon.BonArt.Null || b.Lagein)
                {
                    // 2. Beleg-Nr
                    if (b.BelegNummer > 0 || b.ReNummer > 0)
                    {
                        string sT = b.strBelegNum;
                        float by = e.Graphics.MeasureString(sT, e.Font).Width;
                        // The receipt number is right-aligned against abrPos[1].
                        e.Graphics.DrawString(sT, e.Font, brush, fPosX + abrPos[1] - by, e.Bounds.Top + 1);
                    }

                    // 3. Kellner nur mit Gastro und Bediener > 0
                    if ((Globals.IsGastro() && b.Bediener > 0) || (Globals.IsPlus() && b.Bediener > 0 && b.Bediener <= 3))
                    {
                        // Gastro shows any positive operator number; the Plus variant shows only
                        // operators 1 to 3.
                        string sBediener = b.Bediener.ToString();
                        e.Graphics.DrawString(sBediener, e.Font, brush,
                            fPosX + abrPos[2] - e.Graphics.MeasureString(sBediener, e.Font).Width, e.Bounds.Top + 1);
                    }

                    // 3a. Display Text
                    if (b.bonArt == Bon.BonArt.Null)
                        e.Graphics.DrawString(b.Display, e.Font, brush, fPosX + abrPos[3], e.Bounds.Top + 1);

                    // A non-BAR area shows its name. A non-empty BAR area or a TSTOR_RC row shows
                    // "Beleg n" when a receipt number exists, otherwise nothing. Remaining rows
                    // use the Info text.
                    if (b.bereich.art != BereichArt.BAR || !b.bereich.IsEmpty || b.TSTOR_RC)
                    {
                        string sT = b.BelegNummer > 0 ? String.Format("Beleg {0}", b.BelegNummer) : "";
                        if(b.bereich.art != BereichArt.BAR)
                            sT = b.bereich.Name;
                        if(!String.IsNullOrEmpty(sT))
                            e.Graphics.DrawString(sT, e.Font, brush, fPosX + abrPos[3], e.Bounds.Top + 1);
                    }
                    else if (b.Info.Length > 0)
                    {
                        // Only the first word of Info is shown: "Tisch 4" draws "Tisch". With no
                        // space, or a space at position 0, the whole Info is drawn.
                        int p = b.Info.IndexOf(' ');
                        e.Graphics.DrawString(p > 0 ? b.Info.Substring(0, p) : b.Info, e.Font, brush, fPosX + abrPos[3], e.Bounds.Top + 1);
                    }

                    // 3b. Buchungsanzahl
                    if (!b.bonArtAbr && ((b.bonArt != Bon.BonArt.Null) && (b.bonArt != Bon.BonArt.Start) && (b.bonArt != Bon.BonArt.ECR)))
                    {
                        // The count uses the same exclusions as the journal and is right-aligned
                        // at abrPos[5].
                        string sPos = b.AnzZeilen.ToString();
                        e.Graphics.DrawString(sPos, e.Font, brush,
                            fPosX + abrPos[5] - e.Graphics.MeasureString(sPos, e.Font).Width, e.Bounds.Top + 1);
                    }
                }
                else if (b.KEIN_RKSV_RC)
                {
                    // The emergency text starts 5 px after the date column. That width is measured
                    // with the control's own Font, not the row font.
                    string Notfall = "  " + b.Text.Replace('?', ' ').Replace("  ", " ");
                    float by = e.Graphics.MeasureString(Notfall, e.Font).Width;
                    e.Graphics.DrawString(Notfall, e.Font, brush, fPosX + abrPos[0] + 5 +
                        GraphicHelper.szDatumUhrzeit(e.Graphics, this.Font), e.Bounds.Top + 1);
                }

                // 5. Betrag + Zweitw.
                long o = b.BetragGesamt;
                // The filtered and total amounts work as in the journal layout.
                long n = (za == ZahlArt.none) ? o : b.BetragZahlArt(za);
                string s = helper.Ziff2Komm(n, ',');
                // Settlement amounts are put in parentheses unless the day or month settlement
                // sort is chosen.
                if (b.bonArtAbr && !Abr_labelSort_rbAbreTag.Checked && !Abr_labelSort_rbAbreMon.Checked) s = "(" + s + ")";
                if (b.bonArt == Bon.BonArt.ECR) s = ""; // Die Summe steht hier nicht nötig

                string sZW = "";
                float fZW = 0;
                if (n != o) {
                    sZW = "   (" + helper.Ziff2Komm(o, ',') + ")";
                    // fZW keeps the secondary text width so that the extra text at abrPos[7] can
                    // be pushed right by the same amount.
                    fZW = e.Graphics.MeasureString(sZW, e.Font).Width;
                }

                // Start, Null and stock-entry rows draw no amount. fZW is still applied to the
                // extra text position.
                if (b.bonArt != Bon.BonArt.Start && b.bonArt != Bon.BonArt.Null && !b.Lagein)
                {
                    float by = e.Graphics.MeasureString(s, e.Font).Width;
                    e.Graphics.DrawString(s + sZW, e.Font, brush, fPosX + abrPos[6] - by, e.Bounds.Top + 1);
                }

                // 6. Zusatztext
                string sZusatz = b.ZusatzText();
                // When the signature equals the constant Bon.AusgefallenB64, the extra text turns
                // red, even on a selected row.
                if(b.Base64Signatur == Bon.AusgefallenB64)
                    brush = new SolidBrush(Color.Red);
                // The BONLIST branch does not return; the later checks either need other item
                // types or other modes, so nothing else is drawn for this row.
                e.Graphics.DrawString(sZusatz, e.Font, brush, fPosX + abrPos[7] + fZW, e.Bounds.Top + 1);
            }

            // ******** Pluliste | Storno | Kassieren ********
            if (lb.Items[e.Index].GetType() == typeof(Bon))
            {
                // In DETAIL and LAGER modes a Bon item is drawn only when it is a filter caption;
                // any other Bon row keeps just its background.
                if (abrTyp == AbrTyp.DETAIL || abrTyp == AbrTyp.LAGER)
                {
                    Bon b = (Bon)lb.Items[e.Index];
                    if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
                        brush = BonFarbe(b);
                    if (b.ZeileArt == Bon.Zeile.Filter)
                    {
                        e.Graphics.DrawString(b.Text, e.Font, brush, e.Bounds.Left + 5, e.Bounds.Top + 1);
                        return;
                    }
                }
            }
            // DetailItem rows make the article layout: number, category, name lines, quantity and,
            // outside LAGER, price, amount and price level.
            if (lb.Items[e.Index].GetType() == typeof(DetailItem))
            {
                if (abrTyp == AbrTyp.DETAIL || abrTyp == AbrTyp.LAGER)
                {
                    DetailItem r = (DetailItem)lb.Items[e.Index];
                    // Filter rows are red and have '?' replaced and double spaces collapsed, as in
                    // the emergency text.
                    if (r.typ == DetailItem.Typ.Filter)
                    {
                        brush = new SolidBrush(Color.Red);
                        e.Graphics.DrawString(r.Name.Replace('?', ' ').Replace("  ", " "), e.Font, brush, e.Bounds.Left + 5, e.Bounds.Top + 1);
                        return;
                    }
                    // The flag colours override the selection brush. Storno plus house is purple,
                    // storno alone red, house alone blue, and rows with neither flag keep the
                    // default brush.
                    if (r.STORNO && r.HAUS)
                        brush = new SolidBrush(Color.Purple);
                    else if (r.STORNO)
                        brush = new SolidBrush(Color.Red);
                    else if (r.HAUS)
                        brush = new SolidBrush(Color.Blue);

                    // 1. Nr
                    float fPosX = e.Bounds.Left;
                    // The first column is five digits wide; the PLU number is right-aligned in it
                    // and left blank when it is 0 or less.
                    fPosX += GraphicHelper.szNummer5(e.Graphics, e.Font);
                    // Format
                    if (r.PluNummer > 0)
                    {
                        string s = ((DetailItem)r).PluNummer.ToString();
                        SizeF tMessgroesse = e.Graphics.MeasureString(s, e.Font);
                        e.Graphics.DrawString(s, e.Font, brush, fPosX - tMessgroesse.Width, e.Bounds.Top + 1);
                    }

                    // 1.1 SpaNummer
                    fPosX += GraphicHelper.szFrei(" 00", e.Graphics, e.Font);
                    {
                        // The category number is shown 1-based, so stored 0 appears as "1", in a
                        // column as wide as " 00".
                        string s = (r.SpaNummer + 1).ToString();
                        SizeF tMessgroesse = e.Graphics.MeasureString(s, e.Font);
                        e.Graphics.DrawString(s, e.Font, brush, fPosX - tMessgroesse.Width, e.Bounds.Top + 1);
                    }

                    // 2. StkWert
                    string sStk = r.strStk;
                    // The quantity width is measured first so that the last name line can be
                    // clipped short of it.
                    float by = e.Graphics.MeasureString(sStk, e.Font).Width;
                    fPosX += 10;

                    float fY = e.Bounds.Top + 1;
                    // end is the right edge of the name plus quantity area, and the quantity is
                    // right-aligned there.
                    float end = fPosX + GraphicHelper.szName(e.Graphics, e.Font) + GraphicHelper.szMenge(e.Graphics, e.Font);

                    // The name is split at "/@" into stacked lines, with empty pieces dropped;
                    // "Cola/@0,5l" draws "Cola" and then "0,5l" one font height lower. Quantity
                    // and prices go on that last line.
                    string[] zeilen = r.Name.Replace('?', ' ').Split(new string[] { "/@" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < zeilen.Length; i++)
                    {
                        // letzte Zeile braucht Stückzahl und Steuer
                        if (i + 1 == zeilen.Length)
                        {
                            // Only the last line is clipped, to the width end - fPosX - by, so a
                            // long name stops before the quantity text.
                            e.Graphics.Clip = new Region(new Rectangle((int)fPosX, (int)fY, (int)(end - fPosX - by), e.Font.Height));
                        }
                        e.Graphics.DrawString(zeilen[i], e.Font, brush, fPosX, fY);
                        if (i + 1 < zeilen.Length)
                        {
                            fY += e.Font.Height;
                        }
                    }
                    // The clip is removed before the quantity so that it and all later columns
                    // draw in full.
                    e.Graphics.ResetClip();
                    fPosX = end;
                    e.Graphics.DrawString(sStk, e.Font, brush, fPosX - by, fY);

                    // LAGER mode stops after the quantity with no price columns; the info flags
                    // are still drawn 35 px after the quantity.
                    if (abrTyp != AbrTyp.LAGER)
                    {
                        e.Graphics.DrawString(" * ", e.Font, brush, fPosX, fY);
                        // The " * " separator is followed by the cursor moving by
                        // GraphicHelper.Mal, its column width.
                        fPosX += GraphicHelper.Mal(e.Graphics, e.Font);

                        // 3. EPreis
                        string sEPreis = r.strEPreis(bNetto);
                        SizeF tMessgroesse3 = e.Graphics.MeasureString(sEPreis, e.Font);
                        fPosX += GraphicHelper.szPreis(e.Graphics, e.Font);
                        // The unit price is right-aligned at the end of the price column.
                        e.Graphics.DrawString(sEPreis, e.Font, brush, fPosX - tMessgroesse3.Width, fY);

                        // 4. GesPreis
                        string sBetrag = r.strBetrag(bNetto);
                        SizeF tMessgroesse4 = e.Graphics.MeasureString(sBetrag, e.Font);
                        fPosX += GraphicHelper.szSumme(e.Graphics, e.Font);
                        // The line amount is right-aligned at the end of the sum column, and the
                        // price level follows it as "P" plus the 1-based level.
                        e.Graphics.DrawString(sBetrag, e.Font, brush, fPosX - tMessgroesse4.Width, fY);

                        // 5. PreisStufe
                        e.Graphics.DrawString("  P" + (r.PreisEbene + 1).ToString(), e.Font, brush, fPosX, fY);
                    }

                    // 6. INFO
                    fPosX += 35;
                    {
                        // The flags are joined with trailing spaces, so STORNO and HAUS give
                        // "Storno Haus ".
                        string sInfo = "";
                        if (r.TRAINING) sInfo += "Training ";
                        if (r.STORNO) sInfo += "Storno ";
                        if (r.HAUS) sInfo += "Haus ";
                        e.Graphics.DrawString(sInfo, e.Font, brush, fPosX, fY);
                    }
                }
            }
            // ******** LagerListe ********
            if (lb.Items[e.Index].GetType() == typeof(LagerItem)  && abrTyp == AbrTyp.LAGER)
            {
                LagerItem li = (LagerItem)lb.Items[e.Index];
                // Stock filter captions are drawn red and end the row.
                if (li.typ == LagerItem.Typ.Filter)
                {
                    brush = new SolidBrush(Color.Red);
                    e.Graphics.DrawString(li.Name.Replace('?', ' ').Replace("  ", " "), e.Font, brush, e.Bounds.Left + 5, e.Bounds.Top + 1);
                    return;
                }
                // PluNummer
                float fPosX = e.Bounds.Left;
                fPosX += GraphicHelper.szNummer5(e.Graphics, e.Font);
                // Format
                {
                    // Unlike the detail layout, the stock PLU is drawn even when it is 0.
                    string s = li.PluNummer.ToString();
                    SizeF tMessgroesse = e.Graphics.MeasureString(s, e.Font);
                    e.Graphics.DrawString(s, e.Font, brush, fPosX - tMessgroesse.Width, e.Bounds.Top + 1);
                }

                fPosX += 10;

                // Each quantity column is as wide as "-9999,000" plus a 15 px gap.
                float fSzMenge = GraphicHelper.szFrei("-9999,000", e.Graphics, e.Font) + 15.0F;
                float fY = e.Bounds.Top + 1;
                // end = name start + name width + 4*fSzMenge - 15. The clip width below is
                // therefore name width - 15, and the five columns end at end-3f, end-2f, end-f,
                // end and end+f.
                float end = fPosX + GraphicHelper.szName(e.Graphics, e.Font) + 4*fSzMenge - 15.0F;

                string[] zeilen = li.Name.Replace('?', ' ').Split(new string[] { "/@" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < zeilen.Length; i++)
                {
                    // letzte Zeile braucht Stückzahl und Steuer
                    if (i + 1 == zeilen.Length)
                    {
                        // The last name line is clipped 15 px short of the name column width, the
                        // gap before the first quantity column.
                        e.Graphics.Clip = new Region(new Rectangle((int)fPosX, (int)fY, (int)(end - fPosX - 4.0F*fSzMenge), e.Font.Height));
                    }
                    e.Graphics.DrawString(zeilen[i], e.Font, brush, fPosX, fY);
                    if (i + 1 < zeilen.Length)
                    {
                        fY += e.Font.Height;
                    }
                }
                e.Graphics.ResetClip();

                // The cursor steps back to the right edge of the opening-stock column, three
                // column widths before end.
                fPosX = end - 3*fSzMenge;
                // Anfang nur wenn er nicht 0 ist, aber eine Spalte vorhanden sein muss
                if(li.Anfang != 0)
                {
                    // Opening stock is right-aligned at end - 3*fSzMenge.
                    string s = li.strAnfang;
                    SizeF tMessgroesse3 = e.Graphics.MeasureString(s, e.Font);
                    e.Graphics.DrawString(s, e.Font, brush, fPosX - tMessgroesse3.Width, fY);
                }

                // The cursor always advances, so a zero value leaves an empty but present column.
                fPosX += fSzMenge;
                // Zugang nur wenn er nicht 0 ist, aber eine Spalte vorhanden sein muss
                if(li.Zugang != 0)
                {
                    string s = li.strZugang;
                    SizeF tMessgroesse = e.Graphics.MeasureString(s, e.Font);
                    e.Graphics.DrawString(s, e.Font, brush, fPosX - tMessgroesse.Width, fY);
                }

                // Outflow, inventory and closing stock are drawn even when zero.
                fPosX += fSzMenge;
                {
                    string s = li.strAbgang;
                    SizeF tMessgroesse2 = e.Graphics.MeasureString(s, e.Font);
                    e.Graphics.DrawString(s, e.Font, brush, fPosX - tMessgroesse2.Width, fY);
                }

                fPosX += fSzMenge;
                {
                    string s = li.strInventur;
                    SizeF tMessgroesse = e.Graphics.MeasureString(s, e.Font);
                    e.Graphics.DrawString(s, e.Font, brush, fPosX - tMessgroesse.Width, fY);
                }

                fPosX += fSzMenge;
                {
                    // The closing stock ends at end + fSzMenge, one column past end.
                    string s = li.strEndstand;
                    SizeF tMessgroesse = e.Graphics.MeasureString(s, e.Font);
                    e.Graphics.DrawString(s, e.Font, brush, fPosX - tMessgroesse.Width, fY);
                }
            }

            // ******** Spartenliste ********
            if (abrTyp == AbrTyp.SPARTE)
            {
                // The category summary right-aligns amounts at fPosRechts, the right edge worked out from
                // name, quantity, type and sum columns.
                Graphics gr = e.Graphics;
                // font is set in each item branch: bold for headers and sums, else the row font.
                Font font;

                // nPos is the 5 px left indent. fPosNr is the right edge of the category number,
                // fPosText the text start, fPosMwst the VAT right edge and fPosApt the start of
                // the tax type name.
                int nPos = e.Bounds.Left + 5;
                float fPosNr = nPos + GraphicHelper.szNummer5(gr, e.Font);
                float fPosText = fPosNr + 10;
                float fPosMwst = fPosText + GraphicHelper.szName(gr, e.Font) + GraphicHelper.szMenge(gr, e.Font);
                float fPosApt = fPosMwst + 10;
                float fPosRechts = fPosApt + GraphicHelper.szFrei("Besonders", gr, e.Font) + GraphicHelper.szSumme(gr, e.Font);

                // Plain strings are drawn left-aligned at the indent with no columns.
                if (lb.Items[e.Index].GetType() == typeof(string))
                {
                    GraphicHelper.DrawString(e, brush, e.Font, lb.Items[e.Index].ToString(), nPos,
                            System.Windows.Forms.VisualStyles.HorizontalAlign.Left, -1, -1);
                    return;
                }
                if (lb.Items[e.Index].GetType() == typeof(FormatString))
                {
                    FormatString s = lb.Items[e.Index] as FormatString;
                    // Left-aligned format strings start at the text indent, the others at fPosRechts.
                    s.nOff = s.align == System.Windows.Forms.VisualStyles.HorizontalAlign.Left ? nPos : (int)fPosRechts;
                    // nOff is written on the item at each draw, so its offset always matches the
                    // current row layout.
                    s.Draw(e, brush);
                    return;
                }
                if (lb.Items[e.Index].GetType() == typeof(ZahlArtItem))
                {
                    ZahlArtItem z = lb.Items[e.Index] as ZahlArtItem;
                    font = z.bHeader ? new Font(e.Font, FontStyle.Bold) : e.Font;
                    // A positive ZwSumme is put in front of the text with a colon: 3 and "Bar"
                    // give "3 Bar:".
                    string s = z.ZwSumme > 0 ? String.Format("{0} {1}:", z.ZwSumme, z.Text) : z.Text;
                    // The amount text gets a euro sign appended; the text starts at fPosText.
                    GraphicHelper.Draw3String(e, brush, font, "", fPosText, s, true, helper.Ziff2Komm(z.Betrag, ',') + "€", new int[2] { nPos, e.Bounds.Right - (int)fPosRechts }, e.Bounds.Top + 1, 0, false);
                    // Rows whose text starts with "Summe" get a rule near the top edge, up to
                    // fPosRechts.
                    if (z.Text.StartsWith("Summe"))
                        gr.DrawLine(SystemPens.WindowFrame, new Point(e.Bounds.Left, e.Bounds.Top + 2), new Point((int)fPosRechts, e.Bounds.Top + 2));
                    return;
                }
                if (lb.Items[e.Index].GetType() == typeof(SteuerItem))
                {
                    SteuerItem r = lb.Items[e.Index] as SteuerItem;
                    font = r.bHeader ? new Font(e.Font, FontStyle.Bold) : e.Font;
                    GraphicHelper.DrawString(e, brush, font, r.strTyp, nPos, System.Windows.Forms.VisualStyles.HorizontalAlign.Left, -1, -1);
                    GraphicHelper.DrawString(e, brush, font, r.strMWST, fPosText + GraphicHelper.szPreis(gr, e.Font) - GraphicHelper.szFrei(r.strMWST, gr, e.Font), System.Windows.Forms.VisualStyles.HorizontalAlign.Left, -1, -1);
                    // Net, tax and gross are drawn as one right-aligned string at e.Bounds.Right -
                    // fPosRechts.
                    GraphicHelper.DrawString(e, brush, font, r.strNetto + "\\t" + r.strSteuer + "\\t" + r.strBrutto, e.Bounds.Right - (int)fPosRechts, System.Windows.Forms.VisualStyles.HorizontalAlign.Right, -1, -1);
                    // The "MWST" header row is ruled near its bottom; "Summe" rows are ruled near
                    // their top.
                    if (r.strMWST == "MWST")
                        gr.DrawLine(SystemPens.WindowFrame, new Point(e.Bounds.Left, e.Bounds.Bottom - 3), new Point((int)fPosRechts, e.Bounds.Bottom - 3));
                    if (r.strMWST.StartsWith("Summe"))
                        gr.DrawLine(SystemPens.WindowFrame, new Point(e.Bounds.Left, e.Bounds.Top + 2), new Point((int)fPosRechts, e.Bounds.Top + 2));
                    return;
                }
                // ************** ab hier Bons *****************
                Bon b = (Bon)lb.Items[e.Index];
                // Items that reach this point are cast to Bon, so a SPARTE list may hold only the
                // four types above or Bon.
                if (b == null) return;

                if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
                    brush = BonFarbe(b);
                if (b.ZeileArt == Bon.Zeile.Filter)
                {
                    gr.DrawString(b.Text, e.Font, brush, nPos, e.Bounds.Top + 1);
                    return;
                }
                // Info and Text rows are single bold captions without columns.
                if (b.ZeileArt == Bon.Zeile.Info || b.ZeileArt == Bon.Zeile.Text)
                {
                    font = new Font(e.Font, FontStyle.Bold);
                    gr.DrawString(b.Text, font, brush, nPos, e.Bounds.Top + 1);
                    return;
                }
                // 1. Sparte
                int yoff = 1;
                // Sum rows are bold and moved 6 px down, which leaves room for the rule drawn at
                // Top+3.
                if (b.IsSumme)
                {
                    font = new Font(e.Font, FontStyle.Bold);
                    yoff = 6;
                }
                else
                    font = e.Font;

                string sSparte = "";
                // Category number, VAT and tax type appear only for real categories below
                // MAXSPARTE that are not payment-type rows; other rows show just text and sum.
                if ((b.Sparte < Stamm.MAXSPARTE) && (b.ZeileArt != Bon.Zeile.ZahlArt))
                {
                    sSparte = (b.Sparte + 1).ToString();
                    SizeF anz = e.Graphics.MeasureString(sSparte, font);
                    gr.DrawString(sSparte, font, brush, fPosNr - anz.Width, e.Bounds.Top + yoff);
                }
                // 2. Text
                gr.DrawString(b.Text, font, brush, fPosText, e.Bounds.Top + yoff);

                // 3. MWST
                if ((b.Sparte < Stamm.MAXSPARTE) && (b.ZeileArt != Bon.Zeile.ZahlArt))
                {
                    // The VAT rate is right-aligned at fPosMwst, and the MwstTyp enum name is then
                    // drawn at fPosApt.
                    string u = helper.Ziff2Komm(b.MWST, ',');
                    gr.DrawString(u, font, brush, fPosMwst - gr.MeasureString(u, font).Width, e.Bounds.Top + yoff);
                }

                // 2.1 APT
                if ((b.Sparte < Stamm.MAXSPARTE) && (b.ZeileArt != Bon.Zeile.ZahlArt))
                    gr.DrawString(Enum.GetName(typeof(MwstTyp), b.mwstTyp), font, brush, fPosApt, e.Bounds.Top + yoff);

                // 4. Summen
                string strSumme = helper.Ziff2Komm(b.BetragGesamt, ',');
                // Every such row right-aligns its total at fPosRechts.
                gr.DrawString(strSumme, font, brush, fPosRechts - gr.MeasureString(strSumme, font).Width, e.Bounds.Top + yoff);

                // Sum rows get a rule at Top+3 above them, except the end-sum category.
                if (b.Sparte != (int)Stamm.SPA.ENDSUM && b.IsSumme)
                    gr.DrawLine(SystemPens.WindowFrame, new Point(e.Bounds.Left, e.Bounds.Top + 3), new Point((int)fPosRechts, e.Bounds.Top + 3));
            }

            // ******** BedienerStat ********
            if (lb.Items[e.Index].GetType() == typeof(Bon) && abrTyp == AbrTyp.BEDIENER)
            {
                Bon b = (Bon)lb.Items[e.Index];
                // Operator statistics show Bon items only as filter captions; any other Bon row
                // keeps its background.
                if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
                    brush = BonFarbe(b);
                if (b.ZeileArt == Bon.Zeile.Filter)
                {
                    e.Graphics.DrawString(b.Text, e.Font, brush, e.Bounds.Left + 5, e.Bounds.Top + 1);
                    return;
                }
            }
            if (lb.Items[e.Index].GetType() == typeof(BedienerItem)  && abrTyp == AbrTyp.BEDIENER)
            {
                BedienerItem r = (BedienerItem)lb.Items[e.Index];
                // BedienerItem reuses DetailItem.Typ to mark its filter captions, which are red.
                if (r.typ == DetailItem.Typ.Filter)
                {
                    brush = new SolidBrush(Color.Red);
                    e.Graphics.DrawString(r.Name, e.Font, brush, e.Bounds.Left + 5, e.Bounds.Top + 1);
                    return;
                }
                // The storno and house colours follow the same priority as the detail rows and
                // override the selection brush.
                if (r.KB_STOR && r.KB_HAUS)
                    brush = new SolidBrush(Color.Purple);
                else if (r.KB_STOR)
                    brush = new SolidBrush(Color.Red);
                else if (r.KB_HAUS)
                    brush = new SolidBrush(Color.Blue);

                // 1. Bed
                float fPosX = e.Bounds.Left;
                // The operator number is right-aligned in a column as wide as "000" and left blank
                // when it is 0 or less.
                fPosX += GraphicHelper.szFrei("000", e.Graphics, e.Font);
                // Format
                if (r.nBediener > 0)
                {
                    string s = r.nBediener.ToString();
                    float by = e.Graphics.MeasureString(s, e.Font).Width;
                    e.Graphics.DrawString(s, e.Font, brush, fPosX - by, e.Bounds.Top + 1);
                }

                // 2.1 Name
                fPosX += 10;
                e.Graphics.DrawString(r.Name, e.Font, brush, fPosX, e.Bounds.Top + 1);

                // 3. Umsatz
                fPosX += GraphicHelper.szName(e.Graphics, e.Font);
                // Turnover is cash plus non-cash, right-aligned at the end of the sum column after
                // the name column.
                string s2 = helper.Ziff2Komm(r.BarUmsatz + r.UnBarUmsatz, ',');
                SizeF tMessgroesse = e.Graphics.MeasureString(s2, e.Font);
                fPosX += GraphicHelper.szSumme(e.Graphics, e.Font);
                e.Graphics.DrawString(s2, e.Font, brush, fPosX - tMessgroesse.Width, e.Bounds.Top + 1);

                // 4. INFO
                fPosX += 35;
                {
                    // Training, storno and house flags are joined like the detail info column, 35
                    // px after the turnover.
                    string sInfo = "";
                    if (r.KB_TRAIN) sInfo += "Training ";
                    if (r.KB_STOR) sInfo += "Storno ";
                    if (r.KB_HAUS) sInfo += "Haus ";
                    e.Graphics.DrawString(sInfo, e.Font, brush, fPosX, e.Bounds.Top + 1);
                }
            }
        }
        /// <summary>
        /// ListBox Höhe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Abr_lstTage_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // Set the height of the drop-down items.
            ListBox l = sender as ListBox;
            // Each row is the list font height plus 4 px, so a 13 px font gives 17 px rows.
            e.ItemHeight = l.Font.Height + 4;
        }
        /// <summary>
        /// Draw die Kassenjournale and DisplayGrid der gewünschten Tage
        /// </summary>
        /// <param name="sender"></param>
        private void Abr_lstTage_DrawItem(object sender, DrawItemEventArgs e)
        {
            ListBox lb = sender as ListBox;
            if (e.Index < 0 || e.Index >= lb.Items.Count) return; // Workaround
            e.DrawBackground();
            // Selected rows use the highlight-text brush, others the item's fore colour.
            Brush brush = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ?
                                                   SystemBrushes.HighlightText : new SolidBrush(e.ForeColor);

            if (lb.Items[e.Index].GetType() == typeof(Bon))
            {
                Bon t = (Bon)lb.Items[e.Index];
                // TSTOR_RC days are red, which overrides the selection brush.
                if (t.TSTOR_RC) brush = new SolidBrush(Color.Red);

                // The date is built from Day, Month and Year with zero padding in dd.MM.yyyy
                // order.
                string sD = String.Format("{0:00}.{1:00}.{2:0000}", t.Day, t.Month, t.Year);
                SizeF tT = e.Graphics.MeasureString(sD, e.Font);
                string sP = t.AnzZeilen.ToString();
                SizeF tP = e.Graphics.MeasureString(sP, e.Font);
                e.Graphics.DrawString(sD, e.Font, brush, e.Bounds.Left, e.Bounds.Top + 1);
                // The count is right-aligned 5 px inside the row's right edge, and the date is
                // drawn at the left edge.
                e.Graphics.DrawString(sP, e.Font, brush, e.Bounds.Right - tP.Width - 5, e.Bounds.Top + 1);
            }
        }

        /// <summary>
        /// Shows the list total and up to two extra amounts in two label pairs. The first pair
        /// holds house, or training when there is no house amount; the second holds training only
        /// when both are positive.
        /// </summary>
        private void Abr_lbListDisplaySummen(long nBetrag, long nHaus, long nTraining)
        {
            Abr_lbListSummeBetrag.Text = helper.Ziff2Komm(nBetrag, ',');
            Abr_lbListHaus.Text = "";
            Abr_lbListHausBetrag.Text = "";
            Abr_lbListTraining.Text = "";
            Abr_lbListTrainingBetrag.Text = "";
            // All extra labels and the selection amount are cleared first, so a zero or negative
            // amount leaves its labels empty.
            Abr_lbLstAuswahlBetrag.Text = "";

            // With nHaus 0 and nTraining 500, the first pair shows "Training:" and 500 and the
            // second stays empty.
            if (nHaus > 0)
            {
                Abr_lbListHaus.Text = "Haus:";
                Abr_lbListHausBetrag.Text = helper.Ziff2Komm(nHaus, ',');
            }
            else if (nTraining > 0)
            {
                Abr_lbListHaus.Text = "Training:";
                Abr_lbListHausBetrag.Text = helper.Ziff2Komm(nTraining, ',');
            }
            // When both amounts are positive, house keeps the first pair and training moves to the
            // second.
            if (nTraining > 0 && nHaus > 0)
            {
                Abr_lbListTraining.Text = "Training:";
                Abr_lbListTrainingBetrag.Text = helper.Ziff2Komm(nTraining, ',');
            }
        }
    }
}
