using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Kassa
{
	/// <summary>
	/// The lines of a bill, receipt or list. List-wide values (waiter, flags, mobile number) are
	/// kept on the lines, so they survive when only the lines are passed on (print queues).
	/// </summary>
	public class BonListe : IEnumerable<Bon>
	{
		List<Bon> m_Items = new List<Bon>();

		public BonListe()
		{
		}

		public BonListe(Bon b)
		{
			if (b != null) m_Items.Add(b);
		}

		public BonListe(IEnumerable l) : this(l, false, false)
		{
		}

		public BonListe(IEnumerable l, bool bKopie) : this(l, bKopie, false)
		{
		}

		/// <summary>
		/// Takes the Bon elements of l (a list, a BonListe or a list box's items). bKopie takes
		/// copies instead of the lines themselves; bOhneSplit turns split lines into plain lines.
		/// </summary>
		public BonListe(IEnumerable l, bool bKopie, bool bOhneSplit)
		{
			if (l == null) return;
			foreach (object o in l)
			{
				Bon b = o as Bon;
				if (b == null) continue;
				if (bKopie || (bOhneSplit && b is Splitbon))
					b = new Bon(b);
				m_Items.Add(b);
			}
		}

		public IEnumerator<Bon> GetEnumerator() { return m_Items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return m_Items.GetEnumerator(); }

		public Bon this[int i] { get { return m_Items[i]; } set { m_Items[i] = value; } }

		public List<Bon> Items { get { return m_Items; } }
		public List<Bon> Bons { get { return m_Items; } }
		public int Count { get { return m_Items.Count; } }

		public void Add(Bon b) { m_Items.Add(b); }
		public void Insert(int i, Bon b) { m_Items.Insert(i, b); }
		public void RemoveAt(int i) { m_Items.RemoveAt(i); }
		public void Reverse() { m_Items.Reverse(); }
		public Bon Find(Predicate<Bon> p) { return m_Items.Find(p); }
		public BonListe FindAll(Predicate<Bon> p) { return new BonListe(m_Items.FindAll(p)); }
		public void ForEach(Action<Bon> a) { m_Items.ForEach(a); }

		/// <summary>
		/// Replaces the lines by copies of o's lines.
		/// </summary>
		public void Copy(BonListe o)
		{
			m_Items.Clear();
			if (o == null) return;
			o.ForEach(b => m_Items.Add(b is Splitbon ? new Splitbon((Splitbon)b) { Stk1 = ((Splitbon)b).Stk1, Stk2 = ((Splitbon)b).Stk2 } : new Bon(b)));
		}

		/// <summary>
		/// Adds b at the end; an equal line that may be merged takes its quantity instead.
		/// </summary>
		public void AddAppend(Bon b)
		{
			Bon vorh = b.PL_EINZELN || !b.IsArtikel ? null : m_Items.Find(x => !x.PL_EINZELN && x.IsEqualList(b, true));
			if (vorh != null)
				vorh.setStk(vorh.Stk + b.Stk);
			else
				m_Items.Add(b);
		}

		#region listenweite Werte
		/// <summary>
		/// Owner of the bill: the first waiter found on a line. Setting it stamps every line.
		/// </summary>
		public int Bediener
		{
			get { Bon b = m_Items.Find(x => x.Bediener != 0); return b != null ? b.Bediener : 0; }
			set { m_Items.ForEach(x => x.Bediener = value); }
		}

		public bool PL_NURSCHL
		{
			get { return m_Items.Find(x => x.PL_NURSCHL) != null; }
			set { m_Items.ForEach(x => x.PL_NURSCHL = value); }
		}

		public bool PL_BON
		{
			get { return m_Items.Find(x => x.PL_BON) != null; }
			set { m_Items.ForEach(x => x.PL_BON = value); }
		}

		/// <summary>
		/// Dispenser receipt: printed on the printer given by MobileNr, else the key-lock printer.
		/// </summary>
		public bool PL_BON1
		{
			get { return m_Items.Find(x => x.PL_BON1) != null; }
			set { m_Items.ForEach(x => x.PL_BON1 = value); }
		}

		public bool HAUS
		{
			get { return m_Items.Find(x => x.THAUS_RC) != null; }
			set { m_Items.ForEach(x => x.THAUS_RC = value); }
		}

		public bool TRAINING
		{
			get { return m_Items.Find(x => x.TRAIN_RC) != null; }
			set { m_Items.ForEach(x => x.TRAIN_RC = value); }
		}

		/// <summary>
		/// Above 0 the mobile device (index + 1), below 0 the printer (-n = printer n).
		/// </summary>
		public int MobileNr
		{
			get { Bon b = m_Items.Find(x => x.MobileNr != 0); return b != null ? b.MobileNr : 0; }
			set { m_Items.ForEach(x => x.MobileNr = value); }
		}

		/// <summary>
		/// Table number of the bill, 0 when it is not on a table.
		/// </summary>
		public int TischNummer
		{
			get { Bon b = m_Items.Find(x => x.bereich.art == BereichArt.Tisch && x.bereich.nNum > 0); return b != null ? b.bereich.nNum : 0; }
		}

		public bool IsTag { get { return m_Items.Find(x => x.bonArtTag) != null; } }
		public bool IsMonat { get { return m_Items.Find(x => x.bonArtMon) != null; } }
		/// <summary>
		/// A month closing of December is the year closing.
		/// </summary>
		public bool IsJahr
		{
			get
			{
				Bon b = m_Items.Find(x => x.bonArtMon);
				if (b == null) return false;
				DateTime dt = b.Year > 0 ? new DateTime(b.Year, Math.Max(1, b.Month), 1) : b.BelegDatumUhrzeit;
				return dt.Month == 12;
			}
		}

		/// <summary>
		/// Highest discount of the bill (not single-line discounts) in hundredths of a percent.
		/// </summary>
		public int Rabatt()
		{
			int n = 0;
			m_Items.ForEach(b =>
			{
				if (b.Rabatt != 0 && !b.EINZEL_RABATT)
				{
					int r = b.RABATT_KOMMA ? b.Rabatt : b.Rabatt * 100;
					if (r > n) n = r;
				}
			});
			return n;
		}
		#endregion

		#region Summen
		/// <summary>
		/// Amount still due: sale, voucher and drawer lines less the part payments (payment lines)
		/// when za is given. bVoll takes prices before discount; bNetto the net amounts unless
		/// bMitMwst asks for the amounts with tax.
		/// </summary>
		public long CalcSumme(bool bMitMwst, ZahlArt za, bool bVoll, bool bNetto)
		{
			bool netto = bNetto && !bMitMwst;
			long sum = 0;
			m_Items.ForEach(b =>
			{
				if (b.IsArtikel)
					sum += bVoll ? b.BetragVoll(netto) : b.Betrag(netto);
				else if (za != ZahlArt.none && b.ZeileArt == Bon.Zeile.ZahlArt)
					sum -= b.Umsatz;
			});
			return sum;
		}

		/// <summary>
		/// Gross amounts per tax kind of the sale lines. Without bAlle only the RKSV lines count
		/// (no vouchers, drawer, RKSV-free or in-house lines).
		/// </summary>
		public BetragArr getSumme(bool bAlle)
		{
			BetragArr ret = new BetragArr();
			m_Items.ForEach(b =>
			{
				if (!b.IsArtikel) return;
				if (!bAlle && (b.GutKas || b.KEIN_RKSV_RC || b.THAUS_RC)) return;
				ret.Add(b.mwstTyp, b.Betrag(false));
			});
			return ret;
		}
		#endregion

		#region Bearbeiten
		/// <summary>
		/// Puts every line into area b; keepPlatz keeps the lines' own seats.
		/// </summary>
		public void setNummer(Bereich b, bool keepPlatz)
		{
			m_Items.ForEach(x => x.bereich.Set(b, keepPlatz));
		}

		/// <summary>
		/// Reprices the article lines at price level pe; articles without that level keep their
		/// price.
		/// </summary>
		public void setPreisEbene(int pe)
		{
			m_Items.ForEach(b =>
			{
				if (!b.TPLU_RC) return;
				StammPLU plu = Globals.StammDaten?.getStammPLU(b.Plu, false, true);
				if (plu == null) return;
				int p = plu.getPreis(pe);
				if (p == -9999999) return;
				if (plu.PL_PRSNEG) p = -p;
				b.VollEPreis = p;
				b.EPreis = p;
				b.PreisEbene = pe;
				b.setStk(b.Stk);
			});
		}

		/// <summary>
		/// Discount on every line that allows it and has no discount of its own.
		/// </summary>
		public void setRabatt(int r, int rundung, bool bFZ, bool netto)
		{
			m_Items.ForEach(b =>
			{
				if ((b.TPLU_RC || b.TSPA_RC) && b.PL_RAB && !b.EINZEL_RABATT)
					b.setRabatt(r, rundung, bFZ, netto);
			});
		}

		/// <summary>
		/// Head lines repeated on every single ticket: title, info, customer, address, date.
		/// </summary>
		public BonListe HeadBons()
		{
			return FindAll(b => b.ZeileArt == Bon.Zeile.Head || b.ZeileArt == Bon.Zeile.Info || b.ZeileArt == Bon.Zeile.Kunde
				|| b.ZeileArt == Bon.Zeile.Adresse || b.ZeileArt == Bon.Zeile.Termin);
		}

		/// <summary>
		/// Closes a receipt with its end line: waiter bed, payment kind za and payment text s, the
		/// amount due and the area of the bill. nPos is the position, -1 the end.
		/// </summary>
		public void AddEndbon(int bed, int nPos, ZahlArt za, string s)
		{
			Bon end = new Bon(Bon.BonArt.Bar, Bon.Zeile.BonEnde, s ?? "", CalcSumme(false, ZahlArt.none, false, false))
			{
				zahlArt = za,
				Bediener = bed,
				BedienerBon = bed,
				PL_BON = true,
				PL_NURSCHL = true,
				THAUS_RC = HAUS,
				TRAIN_RC = TRAINING,
				TSTOR_RC = m_Items.Find(x => x.TSTOR_RC) != null,
				MobileNr = MobileNr
			};
			Bon erst = m_Items.Find(x => !x.bereich.IsEmpty) ?? m_Items.FirstOrDefault();
			if (erst != null) end.bereich.Copy(erst.bereich);
			if (nPos < 0 || nPos > m_Items.Count)
				m_Items.Add(end);
			else
				m_Items.Insert(nPos, end);
		}

		/// <summary>
		/// Order-printer tickets of the lines not yet sent (not PL_NURSCHL): copies that do not go
		/// to the receipt printer. bKopie gives the kitchen copy set (PL_NURKUECH); vouchers and
		/// drawer lines only with bGutschein. Head lines come along when any line is printed.
		/// </summary>
		public BonListe getDruckListe(bool bKopie, bool bGutschein)
		{
			BonListe ret = new BonListe();
			m_Items.ForEach(b =>
			{
				if (b.PL_NURSCHL) return;
				if (!(b.IsArtikel || b.ZeileArt == Bon.Zeile.ZwSumme || b.ZeileArt == Bon.Zeile.ZwText)) return;
				if (b.GutKas ? !bGutschein : b.PL_DRUCK_FL == 0) return;
				Bon c = new Bon(b);
				c.PL_BON = false;
				if (bKopie) c.PL_NURKUECH = true;
				ret.Add(c);
			});
			if (ret.Count > 0)
			{
				BonListe head = HeadBons();
				for (int i = head.Count - 1; i >= 0; i--)
				{
					Bon h = new Bon(head[i]) { PL_BON = false, PL_DRUCK_FL = ret.Bons.Aggregate(0u, (f, b) => f | b.PL_DRUCK_FL) };
					ret.Insert(0, h);
				}
			}
			return ret;
		}

		/// <summary>
		/// Prepares a bill for the list print: each subtotal line gets the sum of its block.
		/// </summary>
		public void PrepareDruck()
		{
			long sum = 0;
			bool netto = Globals.StammDaten?.sysNetto ?? false;
			m_Items.ForEach(b =>
			{
				if (b.ZeileArt == Bon.Zeile.ZwSumme)
				{
					b.Umsatz = sum;
					sum = 0;
				}
				else if (b.TPLU_RC || b.TSPA_RC)
					sum += b.Betrag(netto);
			});
		}

		/// <summary>
		/// Payment data of a receipt for printing: sig when a payment kind wants the customer's
		/// signature (invoice, delivery note), the printer of the receipt (0: the default) and the
		/// printer of the mobile device the bill came from.
		/// </summary>
		public void zahlArtList(out bool sig, out int bonDru, out int mobDru)
		{
			sig = m_Items.Find(b => (b.ZeileArt == Bon.Zeile.ZahlArt || b.ZeileArt == Bon.Zeile.BonEnde || b.ZeileArt == Bon.Zeile.BonEinzel || b.ZeileArt == Bon.Zeile.BonKurz)
				&& (b.zahlArt == ZahlArt.RECHNUNG || b.zahlArt == ZahlArt.LIEFERSCHEIN)) != null;
			bonDru = 0;
			mobDru = 0;
			int nMob = MobileNr;
			if (nMob > 0)
			{
				StammMobile mob = Globals.StammDaten?.getStammMobile(nMob - 1);
				if (mob != null && mob.Exist && mob.Enable)
					bonDru = mob.Drucker;
			}
		}

		/// <summary>
		/// Merges the lines of this list into n: lines that n already holds (same line, see
		/// CompareTo) are left out. bBereichLassen keeps the lines' areas, otherwise they are put
		/// into b; bVorne puts the new lines in front of n's lines.
		/// </summary>
		public void MergeInto(ref BonListe n, Bereich b, bool bBereichLassen, bool bVorne = false)
		{
			if (n == null) n = new BonListe();
			BonListe ziel = n;
			int pos = 0;
			m_Items.ForEach(x =>
			{
				if (ziel.Find(y => y.CompareTo(x) == 0) != null) return;
				Bon c = x;
				if (!bBereichLassen && b != null) c.bereich.Set(b, true);
				if (bVorne) ziel.Insert(pos++, c);
				else ziel.Add(c);
			});
		}

		public void SortBereich()
		{
			m_Items.Sort((x, y) =>
			{
				int c = ((int)x.bereich.art).CompareTo((int)y.bereich.art);
				if (c != 0) return c;
				c = x.bereich.nNum.CompareTo(y.bereich.nNum);
				if (c != 0) return c;
				c = helper.CompareStrLogical(x.bereich.Name, y.bereich.Name);
				if (c != 0) return c;
				return x.bereich.Kel.CompareTo(y.bereich.Kel);
			});
		}

		public void SortBelegNr()
		{
			m_Items.Sort((x, y) =>
			{
				int c = x.BelegNummer.CompareTo(y.BelegNummer);
				if (c != 0) return c;
				c = x.BelegKreis.CompareTo(y.BelegKreis);
				if (c != 0) return c;
				c = x.ReNummer.CompareTo(y.ReNummer);
				if (c != 0) return c;
				return x.BelegDatumUhrzeit.CompareTo(y.BelegDatumUhrzeit);
			});
		}
		#endregion
	}
}
