using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Kassa
{
	/// <summary>
	/// Tax, payment-type and voucher part of a department report (Sparte view, Z and X reports):
	/// built once from the report lines and then printed (BonDruck, BonDruckA4, BonDruckXML) or
	/// shown in the reports panel.
	/// </summary>
	public static class AbrSparte
	{
		/// <summary>
		/// Collects the tax lines (Zeile.SpaSteuer, one per rate, tax kind and payment kind) and the
		/// payment-type lines (Zeile.ZahlArt) of a report. Payment lines count when their amount is
		/// not 0, cash always. A text from its '&lt;' on (a voucher's "&lt;number/amount&gt;") is cut
		/// off, and lines of the same type and text are added up. With bGutEinzel the vouchers that
		/// carry such a number are also listed one by one in gutList.
		/// </summary>
		public static void prepareDruckZahlarten(BonListe bonList, bool bGutEinzel, out SteuerItemList steList, out ZahlArtItemList zaList, out ZahlArtItemList gutList)
		{
			steList = new SteuerItemList();
			zaList = new ZahlArtItemList();
			gutList = new ZahlArtItemList();

			foreach (Bon b in bonList)
			{
				if (b.ZeileArt == Bon.Zeile.SpaSteuer)
				{
					SteuerItem si = new SteuerItem(b);
					if (b.barTyp != BarTyp.alle)
						si.barTyp = b.barTyp;
					steList.AddItem(si);
				}
				else if (b.ZeileArt == Bon.Zeile.ZahlArt && (b.zahlArt == ZahlArt.BAR || b.BetragGesamt != 0))
				{
					string strZa = b.Text ?? "";
					int num = strZa.IndexOf('<');
					if (num > 0)
						strZa = strZa.Substring(0, num).TrimEnd();
					ZahlArtItem neu = new ZahlArtItem(b.zahlArt, b.barTyp, b.BetragGesamt, strZa);
					ZahlArtItem za = zaList.Find(z => z.zahlArt == neu.zahlArt && z.Text == neu.Text);
					if (za != null)
						za.Betrag += neu.Betrag;
					else
						zaList.Add(neu);
					if (bGutEinzel && b.zahlArt == ZahlArt.GUTSCHEIN && num > 0)
						gutList.Add(new ZahlArtItem(b.zahlArt, b.barTyp, b.BetragGesamt, b.Text));
				}
			}
			zaList.Sort((x, y) => x.zahlArt.CompareTo(y.zahlArt));
			gutList.Sort((x, y) => string.Compare(x.Text, y.Text, StringComparison.InvariantCulture));
		}

		/// <summary>
		/// One tax block in the list: the title, a head row, the rates, and a sum row when there is
		/// more than one rate. Nothing when the block is empty.
		/// </summary>
		public static void DruckSteuer(ListBox lb, SteuerItemList steList, string strUeb)
		{
			if (steList.Count == 0)
				return;
			long netto = 0, steuer = 0, brutto = 0;
			lb.Items.Add("");
			lb.Items.Add(new FormatString(strUeb, true, null, HorizontalAlign.Left));
			lb.Items.Add(new SteuerItem("", "MWST", "Netto", "Steuer", "Brutto") { bHeader = true });
			foreach (SteuerItem s in steList)
			{
				lb.Items.Add(s);
				netto += s.Netto;
				steuer += s.Steuer;
				brutto += s.Brutto;
			}
			if (steList.Count > 1)
				lb.Items.Add(new SteuerItem("", "Summe", helper.Ziff2Komm(netto, ',') + "€", helper.Ziff2Komm(steuer, ',') + "€", helper.Ziff2Komm(brutto, ',') + "€") { bHeader = true });
		}

		/// <summary>
		/// The payment types of the given kind (alle = every kind, SONSTIGE = only the other ones,
		/// else all but the other ones) with their subtotal group and a sum row.
		/// </summary>
		public static void DruckZahlart(ListBox lb, ZahlArtItemList zaList, BarTyp barTyp)
		{
			ZahlArtItemList tmpList = new ZahlArtItemList();
			zaList.FindAll(z => barTyp == BarTyp.alle || (z.barTyp == BarTyp.SONSTIGE) == (barTyp == BarTyp.SONSTIGE)).ForEach(z => tmpList.Add(z));
			if (tmpList.Count == 0)
				return;
			long sum = 0;
			lb.Items.Add("");
			lb.Items.Add(new FormatString(barTyp == BarTyp.BAR ? "Zahlart Verkauf" : barTyp == BarTyp.SONSTIGE ? "Zahlart Sonstige" : "Zahlungsarten", true, null, HorizontalAlign.Left));
			foreach (ZahlArtItem z in tmpList.OrderBy(z => z.zahlArt).ThenBy(z => z.Text))
			{
				StammZahlArt sza = Globals.StammDaten.getStammZahlArt((int)z.zahlArt, false);
				if (sza != null)
					z.ZwSumme = sza.ZwSumme;
				lb.Items.Add(z);
				sum += z.Betrag;
			}
			if (tmpList.Count > 1)
				lb.Items.Add(new ZahlArtItem(ZahlArt.none, barTyp, sum, "Summe") { bHeader = true });
		}

		/// <summary>
		/// The single vouchers under their title, with a sum row when there are several.
		/// </summary>
		public static void DruckGutscheine(ListBox lb, ZahlArtItemList gutList, string strUeb)
		{
			if (gutList.Count == 0)
				return;
			long sum = 0;
			lb.Items.Add("");
			lb.Items.Add(new FormatString(strUeb, true, null, HorizontalAlign.Left));
			foreach (ZahlArtItem z in gutList)
			{
				lb.Items.Add(z);
				sum += z.Betrag;
			}
			if (gutList.Count > 1)
				lb.Items.Add(new ZahlArtItem(ZahlArt.GUTSCHEIN, BarTyp.alle, sum, "Summe") { bHeader = true });
		}
	}
}
