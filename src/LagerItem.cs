/*
 * Holds one stock line per article, matched by PLU and name and optionally by day, with opening,
 * incoming, outgoing and inventory quantities, and renders it as a semicolon row matching
 * strCsvListHead. A line starts from a first bon, and further bons are merged with Add once
 * IsEqual matches them. Sales rows count as outgoing, and stock rows count by their line kind.
 * Quantities are whole units, or thousandths when STK3KOM is set, and Add rescales so both sides
 * use the same unit.
 */
using System;

namespace Kassa {
	public class LagerItem {
		public enum Typ { Head, Zeile, Filter };
		public Typ typ;
		public int Year;
		public int Month;
		public int Day;
		public int PluNummer;
		public Int64 Anfang;
		public Int64 Zugang;
		public Int64 Abgang;
		public Int64 Inventur;
		/// <summary>
		/// Example: Anfang 10, Zugang 5, Abgang 3, Inventur 2 gives 14; Inventur adds to the
		/// balance rather than replacing it.
		/// </summary>
		public Int64 Endstand {
			get {
				return Anfang + Zugang - Abgang + Inventur;
			}
		}

		public string Name;
		public bool STK3KOM;
		public const string strCsvListHead = "PLU-Nr;Name;Anfang;Zugang;Abgang;Inventur;Endstand";

		public LagerItem() {
			typ = Typ.Zeile;
			Year = 0;
			Month = 0;
			Day = 0;
			PluNummer = 0;
			Anfang = 0;
			Zugang = 0;
			Abgang = 0;
			Inventur = 0;
			Name = "";
			STK3KOM = false;
		}

		public LagerItem(LagerItem other) {
			typ = other.typ;
			Year = other.Year;
			Month = other.Month;
			Day = other.Day;
			PluNummer = other.PluNummer;
			Anfang = other.Anfang;
			Zugang = other.Zugang;
			Abgang = other.Abgang;
			Inventur = other.Inventur;
			STK3KOM = other.STK3KOM;
			Name = other.Name;
		}

		public LagerItem(Bon bon) {
			typ = bon.ZeileArt == Bon.Zeile.Filter ? Typ.Filter : Typ.Zeile;
			Year = bon.Year;
			Month = bon.Month;
			Day = bon.Day;
			PluNummer = bon.Plu;
			Anfang = 0;
			Zugang = 0;
			Abgang = 0;
			Inventur = 0;
			// Non-stock bons are outgoing; stock bons other than LagEin, LagInventur and LagUeb
			// leave all quantities at zero.
			if (bon.bonArt != Bon.BonArt.Lager) {
				Abgang = bon.Stk;
			} else {
				if (bon.ZeileArt == Bon.Zeile.LagEin) {
					Zugang = bon.Stk;
				}
				if (bon.ZeileArt == Bon.Zeile.LagInventur) {
					Inventur = bon.Stk;
				}
				if (bon.ZeileArt == Bon.Zeile.LagUeb) {
					Anfang = bon.Stk;
				}
			}
			STK3KOM = bon.PL_STK3KOM;
			Name = bon.Text;
		}

		/// <summary>
		/// A filter line carries the filter text in Name and keeps STK3KOM false.
		/// </summary>
		public LagerItem(string strFilter) {
			typ = Typ.Filter;
			Year = 0;
			Month = 0; Day = 0;
			PluNummer = 0;
			Anfang = 0;
			Zugang = 0;
			Abgang = 0;
			Inventur = 0;
			Name = strFilter;
		}

		public string toCSVList() {
			return string.Format("{0};{1};{2};{3};{4};{5};{6}",
				PluNummer, Name, strAnfang, strZugang, strAbgang, strInventur, strEndstand);
		}
		/// <summary>
		/// STK3KOM selects helper.Ziff3Komm for thousandths; the other str properties do the same.
		/// </summary>
		public string strAnfang {
			get {
				if (!STK3KOM) {
					return helper.Ziff(Anfang);
				} else {
					return helper.Ziff3Komm(Anfang);
				}
			}
		}
		public string strZugang {
			get {
				if (!STK3KOM) {
					return helper.Ziff(Zugang);
				} else {
					return helper.Ziff3Komm(Zugang);
				}
			}
		}

		public string strAbgang {
			get {
				if (!STK3KOM) {
					return helper.Ziff(Abgang);
				} else {
					return helper.Ziff3Komm(Abgang);
				}
			}
		}
		public string strInventur {
			get {
				if (!STK3KOM) {
					return helper.Ziff(Inventur);
				} else {
					return helper.Ziff3Komm(Inventur);
				}
			}
		}
		public string strEndstand {
			get {
				if (!STK3KOM) {
					return helper.Ziff(Endstand);
				} else {
					return helper.Ziff3Komm(Endstand);
				}
			}
		}



		/// <summary>
		/// Unlike the second overload, this compares against the given PLU and name instead of the
		/// bon's own; the bon supplies only the date, checked when bTaeglich is set.
		/// </summary>
		public bool IsEqual(Bon bon, Int32 nPlu, string strName, bool bTaeglich) {
			if (bTaeglich) {
				if (this.Year != bon.Year) return false;
				if (this.Month != bon.Month) return false;
				if (this.Day != bon.Day) return false;
			}

			if (this.PluNummer != nPlu) return false;
			if (this.Name != strName) return false;

			return true;
		}
		public bool IsEqual(Bon bon, bool bTaeglich) {
			if (bTaeglich) {
				if (this.Year != bon.Year) return false;
				if (this.Month != bon.Month) return false;
				if (this.Day != bon.Day) return false;
			}


			if (this.PluNummer != bon.Plu) return false;
			if (this.Name != bon.Text) return false;

			return true;
		}

		/// <summary>
		/// Units are aligned first: a whole-unit bon added to a thousandths line is converted in
		/// place on the caller's bon, and a thousandths bon upgrades this line. Example: Abgang 5
		/// units plus a bon of 1500 gives 5000 + 1500 = 6500.
		/// </summary>
		public void Add(Bon bon) {
			if (this.STK3KOM && !bon.PL_STK3KOM) {
				bon.PL_STK3KOM = true;
				bon.Stk *= 1000;
			} else if (!this.STK3KOM && bon.PL_STK3KOM) {
				this.STK3KOM = true;
				this.Anfang *= 1000;
				this.Zugang *= 1000;
				this.Abgang *= 1000;
				this.Inventur *= 1000;
			}
			if (bon.bonArt != Bon.BonArt.Lager) {
				Abgang += bon.Stk;
			} else {
				if (bon.ZeileArt == Bon.Zeile.LagEin) {
					Zugang += bon.Stk;
				}
				if (bon.ZeileArt == Bon.Zeile.LagInventur) {
					Inventur += bon.Stk;
				}
				// LagUeb replaces Anfang instead of adding to it.
				if (bon.ZeileArt == Bon.Zeile.LagUeb) {
					Anfang = bon.Stk;
				}
			}
		}
	}
}
