using System;
using System.Collections.Generic;

namespace Kassa
{
	/// <summary>
	/// Total of one payment kind and text (cash, card, voucher "&lt;number/amount&gt;" ...) in a
	/// receipt or report.
	/// </summary>
	public class ZahlArtItem
	{
		public ZahlArt zahlArt;
		public BarTyp barTyp;
		public long Betrag;
		public string Text = "";
		/// <summary>
		/// Subtotal group of the payment kind (StammZahlArt.ZwSumme) for the print.
		/// </summary>
		public int ZwSumme;
		/// <summary>
		/// Head or sum row of a list.
		/// </summary>
		public bool bHeader;

		/// <summary>
		/// The payment of a payment line (Zeile.ZahlArt), net or gross.
		/// </summary>
		public ZahlArtItem(Bon b, bool bNetto) : this(b.zahlArt, b.barTyp, b.Betrag(bNetto), b.Text)
		{
		}

		/// <summary>
		/// Without text the payment kind's name from the master data is used.
		/// </summary>
		public ZahlArtItem(ZahlArt za, BarTyp bt, long betrag, string text)
		{
			zahlArt = za;
			barTyp = bt;
			Betrag = betrag;
			Text = text ?? "";
			if (Text.Length == 0 && za != ZahlArt.none)
				Text = Globals.StammDaten?.getStammZahlArt((int)za, false)?.Display ?? Enum.GetName(typeof(ZahlArt), za);
		}

		public ZahlArtItem(ZahlArtItem o) : this(o.zahlArt, o.barTyp, o.Betrag, o.Text)
		{
			ZwSumme = o.ZwSumme;
			bHeader = o.bHeader;
		}

		public override string ToString()
		{
			return Text + " " + helper.Ziff2Komm(Betrag, ',');
		}
	}

	public class ZahlArtItemList : List<ZahlArtItem>
	{
		/// <summary>
		/// Adds z to the entry of the same payment kind, text and kind of payment, so each one
		/// appears once; a new entry is z itself or, with bKopie, a copy.
		/// </summary>
		public void AddItem(ZahlArtItem z, bool bKopie = false)
		{
			ZahlArtItem vorh = Find(x => x.zahlArt == z.zahlArt && x.Text == z.Text && x.barTyp == z.barTyp);
			if (vorh != null)
				vorh.Betrag += z.Betrag;
			else
				Add(bKopie ? new ZahlArtItem(z) : z);
		}
	}
}
