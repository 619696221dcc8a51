using System;
using System.Collections.Generic;

namespace Kassa
{
	/// <summary>
	/// One row of the detail report: the sales of one article (or department) at one price level,
	/// kept apart by cancelled, in-house and training receipts and, daily, by day. The amount is
	/// summed as the lines were entered (net with PL_NETTO) and converted when read.
	/// </summary>
	public class DetailItem
	{
		public enum Typ { Head, Zeile, Filter };
		public Typ typ;
		public int Year;
		public int Month;
		public int Day;
		public int PluNummer;
		public int SpaNummer;
		public string Name = "";
		public int PreisEbene;
		public bool HAUS;
		public bool STORNO;
		public bool TRAINING;
		public int MWST;
		public MwstTyp mwstTyp;
		public bool PL_NETTO;
		public bool STK3KOM;
		/// <summary>
		/// Stock row (quantities only).
		/// </summary>
		public bool bLager;
		public long Stk;
		long m_Betrag;

		public DetailItem()
		{
			typ = Typ.Zeile;
		}

		/// <summary>
		/// A filter row from a filter line, else the row of a sale line.
		/// </summary>
		public DetailItem(Bon bon)
		{
			if (bon.ZeileArt == Bon.Zeile.Filter)
			{
				typ = Typ.Filter;
				Name = bon.Text;
				return;
			}
			typ = Typ.Zeile;
			Year = bon.Year;
			Month = bon.Month;
			Day = bon.Day;
			PluNummer = bon.TSPA_RC ? bon.Sparte + 1 : bon.Plu;
			SpaNummer = bon.Sparte;
			Name = bon.Text;
			PreisEbene = bon.PreisEbene;
			HAUS = bon.THAUS_RC;
			STORNO = bon.TSTOR_RC;
			TRAINING = bon.TRAIN_RC;
			MWST = bon.MWST;
			mwstTyp = bon.mwstTyp;
			PL_NETTO = bon.PL_NETTO;
			STK3KOM = bon.PL_STK3KOM;
			bLager = bon.Lagein;
			Stk = bon.Stk;
			m_Betrag = bon.BetragPreis(bon.PL_NETTO);
		}

		/// <summary>
		/// The row a sale line belongs to; bTaeglich also needs the same day.
		/// </summary>
		public bool IsEqual(Bon bon, bool bTaeglich)
		{
			if (typ != Typ.Zeile) return false;
			if (bTaeglich && (Year != bon.Year || Month != bon.Month || Day != bon.Day)) return false;
			return PluNummer == (bon.TSPA_RC ? bon.Sparte + 1 : bon.Plu) && SpaNummer == bon.Sparte && Name == bon.Text
				&& PreisEbene == bon.PreisEbene && HAUS == bon.THAUS_RC && STORNO == bon.TSTOR_RC && TRAINING == bon.TRAIN_RC
				&& MWST == bon.MWST && mwstTyp == bon.mwstTyp && PL_NETTO == bon.PL_NETTO && bLager == bon.Lagein;
		}

		/// <summary>
		/// Adds a line's quantity and amount; mixed pieces and thousandths are brought to
		/// thousandths.
		/// </summary>
		public void Add(Bon bon)
		{
			long stk = bon.Stk;
			if (STK3KOM && !bon.PL_STK3KOM)
				stk *= 1000;
			else if (!STK3KOM && bon.PL_STK3KOM)
			{
				STK3KOM = true;
				Stk *= 1000;
			}
			Stk += stk;
			m_Betrag += bon.BetragPreis(bon.PL_NETTO);
		}

		public long Betrag(bool bNetto)
		{
			if (bNetto == PL_NETTO) return m_Betrag;
			return bNetto ? helper.toNetto(m_Betrag, MWST) : helper.toBrutto(m_Betrag, MWST);
		}

		public string strBetrag(bool bNetto) { return helper.Ziff2Komm(Betrag(bNetto), ','); }

		/// <summary>
		/// Average unit price (per piece, or per unit of thousandths).
		/// </summary>
		public string strEPreis(bool bNetto)
		{
			if (Stk == 0) return helper.Ziff2Komm(0L, ',');
			long b = Betrag(bNetto) * (STK3KOM ? 1000 : 1);
			long ep = b < 0 != Stk < 0 ? (b - Stk / 2) / Stk : (b + Stk / 2) / Stk;
			return helper.Ziff2Komm(ep, ',');
		}

		public string strStk { get { return STK3KOM ? helper.Ziff3Komm(Stk) : Stk.ToString(); } }

		public override string ToString()
		{
			return typ == Typ.Zeile ? string.Format("{0} {1} {2}", strStk, Name, strBetrag(false)) : Name;
		}

		/// <summary>
		/// Order of the detail rows: head and filter rows first, then (daily) by day and by the
		/// chosen column; descending reverses it.
		/// </summary>
		public class DetailList_Sort : IComparer<DetailItem>
		{
			public bool bAscending = true;
			public bool bTaeglich = false;
			public Sort sort = Sort.PLU;

			public int Compare(DetailItem x, DetailItem y)
			{
				DetailItem a = bAscending ? x : y;
				DetailItem b = bAscending ? y : x;
				if (a == null) return b == null ? 0 : -1;
				if (b == null) return 1;
				if (a.typ != b.typ && (a.typ != Typ.Zeile || b.typ != Typ.Zeile))
					return (a.typ == Typ.Zeile ? 2 : (int)a.typ) - (b.typ == Typ.Zeile ? 2 : (int)b.typ);
				if (bTaeglich)
				{
					if (a.Year != b.Year) return a.Year - b.Year;
					if (a.Month != b.Month) return a.Month - b.Month;
					if (a.Day != b.Day) return a.Day - b.Day;
				}
				int c = 0;
				switch (sort)
				{
					case Sort.SPA:
						c = a.SpaNummer - b.SpaNummer;
						if (c == 0) c = a.PluNummer - b.PluNummer;
						break;
					case Sort.PLU:
						c = a.PluNummer - b.PluNummer;
						break;
					case Sort.NAME:
						c = string.Compare(a.Name, b.Name, StringComparison.CurrentCulture);
						break;
					case Sort.MENGE:
						c = a.Stk.CompareTo(b.Stk);
						break;
					case Sort.SUMME:
						c = a.Betrag(false).CompareTo(b.Betrag(false));
						break;
				}
				if (c == 0) c = a.PluNummer - b.PluNummer;
				if (c == 0) c = a.PreisEbene - b.PreisEbene;
				return c;
			}
		}
	}
}
