using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Kassa
{
	/// <summary>
	/// One receipt line and journal record: an article, department or side-dish sale, a subtotal,
	/// a payment, a text, or the head or end line of a receipt with its RKSV data. Amounts are
	/// cents, quantities of weight articles (PL_STK3KOM) thousandths, discounts whole percent or,
	/// with RABATT_KOMMA, hundredths of a percent. The amount of a sale line is held per tax kind
	/// in betragArr, gross or, with PL_NETTO, net as it was entered; every other line carries its
	/// amount in Umsatz.
	/// </summary>
	public class Bon : IComparable<Bon>
	{
		/// <summary>
		/// The plain sale line is 0, so a new line without a kind is a sale line.
		/// </summary>
		public enum Zeile { BonZeile, SpaZeile, SpaKassa, SpaSum, SpaSteuer, AbrSum, Head, Info, Kunde, Adresse, Termin, Text, TextMono, ZwSumme, ZwText, ZahlArt, Gegeben, CashBack, ECR_TxId, Gutschein, Kassa, BonEinzel, BonEnde, BonKurz, BonKeine, Begruendung, List, Filter, LagEin, LagInventur, LagUeb, none }
		public enum BonArt { Bar, Normal, Rechnung, Lieferschein, Gutschein, Kassa, ECR, Kel, Lager, Leer, Liste, Text, Null, Start, Startbeleg, Kontrollbeleg, RegKassa, RegSig, Tag, Tagesabschluss, Monat, Uebertrag, none }

		public static string AES_KEY = "";
		/// <summary>
		/// Signature stored for a receipt signed while the signature unit was out.
		/// </summary>
		public static string AusgefallenB64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("Sicherheitseinrichtung ausgefallen"));
		public static Func<int, string> getVKdelegate;
		public static LogFormat logDelegate;

		private static void Log(string strFormat, params object[] args)
		{
			logDelegate?.Invoke(strFormat, args);
		}

		public BonArt bonArt = BonArt.Bar;
		public Zeile ZeileArt = Zeile.BonZeile;
		public string Text = "";
		public int Plu;
		public int Sparte;
		public int Stk;
		public int EPreis;
		public int VollEPreis;
		public int Rabatt;
		public long Umsatz;
		public int MWST;
		public MwstTyp mwstTyp = MwstTyp.Normal;
		public BetragArr betragArr = new BetragArr();
		public int PreisEbene;
		public int Bediener;
		public int BedienerBon;
		public DateTime BonDatum = DateTime.Now;
		public DateTime BelegDatumUhrzeit = new DateTime(0);
		public int Year;
		public int Month;
		public int Day;
		public long BelegNummer;
		public int ReNummer;
		public int BelegKreis;
		public ZahlArt zahlArt = ZahlArt.BAR;
		public Bereich bereich = new Bereich();
		public string Einheit = "";
		public string Barcode = "";
		public uint PL_DRUCK_FL;
		public string KassenID = "";
		public string CertSerial = "";
		public string Base64Signatur = "";
		public int MobileNr;
		public int VK_Stelle;
		public int Block;
		public int LagInventur;
		public string Info = "";
		public int AnzZeilen;
		public int Index;

		public bool TBEI_RC, TCRED_RC, TEINHEIT_RC, TENDER_RC, TEXT_RC, TGAST_RC, THAUS_RC, TOFFEN_RC, TPLU_RC, TRAIN_RC, TSCHANK, TSPA_RC, TSPAR_RC, TSTOE_RC, TSTOR_RC, TBLOCK_RC;
		public bool KEIN_RKSV_RC, EINZEL_RABATT, RABATT_KOMMA;
		public bool PL_BON, PL_BON1, PL_EINZELN, PL_END, PL_HEAD, PL_NACHFOLGE, PL_NETTO, PL_NURKUECH, PL_NURSCHL, PL_RAB, PL_STK3KOM;

		/// <summary>
		/// Rounding step of the discounted amount in cents, kept from setRabatt for later quantity
		/// changes.
		/// </summary>
		int nRabattRundung;
		/// <summary>
		/// Set explicitly (e.g. other payments) or null, then derived from the line.
		/// </summary>
		BarTyp? m_barTyp;
		Dictionary<ZahlArt, long> m_arrZahlArt;

		public Bon()
		{
		}

		public Bon(Bon o)
		{
			Copy(o);
		}

		/// <summary>
		/// A sale line: quantity stk (thousandths with stk3kom) at unit price preis.
		/// </summary>
		public Bon(int plu, int stk, bool stk3kom, int preis, MwstTyp typ, string text)
		{
			Plu = plu;
			Stk = stk;
			PL_STK3KOM = stk3kom;
			EPreis = preis;
			VollEPreis = preis;
			mwstTyp = typ;
			Text = text ?? "";
			Berechne();
		}

		public Bon(BonArt art, Zeile zeile, string text)
		{
			bonArt = art;
			ZeileArt = zeile;
			Text = text ?? "";
		}

		public Bon(BonArt art, Zeile zeile, string text, long betrag) : this(art, zeile, text)
		{
			Umsatz = betrag;
		}

		void Copy(Bon o)
		{
			bonArt = o.bonArt; ZeileArt = o.ZeileArt; Text = o.Text; Plu = o.Plu; Sparte = o.Sparte; Stk = o.Stk;
			EPreis = o.EPreis; VollEPreis = o.VollEPreis; Rabatt = o.Rabatt; Umsatz = o.Umsatz; MWST = o.MWST; mwstTyp = o.mwstTyp;
			betragArr = new BetragArr(o.betragArr);
			PreisEbene = o.PreisEbene; Bediener = o.Bediener; BedienerBon = o.BedienerBon; BonDatum = o.BonDatum;
			BelegDatumUhrzeit = o.BelegDatumUhrzeit; Year = o.Year; Month = o.Month; Day = o.Day;
			BelegNummer = o.BelegNummer; ReNummer = o.ReNummer; BelegKreis = o.BelegKreis; zahlArt = o.zahlArt;
			bereich = new Bereich(o.bereich);
			Einheit = o.Einheit; Barcode = o.Barcode; PL_DRUCK_FL = o.PL_DRUCK_FL; KassenID = o.KassenID; CertSerial = o.CertSerial;
			Base64Signatur = o.Base64Signatur; MobileNr = o.MobileNr; VK_Stelle = o.VK_Stelle; Block = o.Block; LagInventur = o.LagInventur;
			Info = o.Info; AnzZeilen = o.AnzZeilen; Index = o.Index; nRabattRundung = o.nRabattRundung; m_barTyp = o.m_barTyp;
			m_arrZahlArt = o.m_arrZahlArt != null ? new Dictionary<ZahlArt, long>(o.m_arrZahlArt) : null;
			TBEI_RC = o.TBEI_RC; TCRED_RC = o.TCRED_RC; TEINHEIT_RC = o.TEINHEIT_RC; TENDER_RC = o.TENDER_RC; TEXT_RC = o.TEXT_RC;
			TGAST_RC = o.TGAST_RC; THAUS_RC = o.THAUS_RC; TOFFEN_RC = o.TOFFEN_RC; TPLU_RC = o.TPLU_RC; TRAIN_RC = o.TRAIN_RC;
			TSCHANK = o.TSCHANK; TSPA_RC = o.TSPA_RC; TSPAR_RC = o.TSPAR_RC; TSTOE_RC = o.TSTOE_RC; TSTOR_RC = o.TSTOR_RC; TBLOCK_RC = o.TBLOCK_RC;
			KEIN_RKSV_RC = o.KEIN_RKSV_RC; EINZEL_RABATT = o.EINZEL_RABATT; RABATT_KOMMA = o.RABATT_KOMMA;
			PL_BON = o.PL_BON; PL_BON1 = o.PL_BON1; PL_EINZELN = o.PL_EINZELN; PL_END = o.PL_END; PL_HEAD = o.PL_HEAD;
			PL_NACHFOLGE = o.PL_NACHFOLGE; PL_NETTO = o.PL_NETTO; PL_NURKUECH = o.PL_NURKUECH; PL_NURSCHL = o.PL_NURSCHL;
			PL_RAB = o.PL_RAB; PL_STK3KOM = o.PL_STK3KOM;
		}

		#region Art der Zeile
		/// <summary>
		/// Article, department or side-dish line: its amount comes from price and quantity.
		/// </summary>
		public bool IsArtikel { get { return TPLU_RC || TSPA_RC || TBEI_RC; } }
		/// <summary>
		/// Cash-type receipt (open bill, paid receipt, voucher or drawer line).
		/// </summary>
		public bool Bar { get { return bonArt == BonArt.Bar || bonArt == BonArt.Normal || bonArt == BonArt.Gutschein || bonArt == BonArt.Kassa; } }
		/// <summary>
		/// Invoice or delivery note.
		/// </summary>
		public bool ReLs { get { return bonArt == BonArt.Rechnung || bonArt == BonArt.Lieferschein; } }
		public bool GutKas { get { return ZeileArt == Zeile.Gutschein || ZeileArt == Zeile.Kassa; } }
		public bool IsZeile { get { return ZeileArt == Zeile.BonZeile; } }
		public bool IsSumme { get { return ZeileArt == Zeile.SpaSum || ZeileArt == Zeile.AbrSum; } }
		public bool Lagein { get { return bonArt == BonArt.Lager; } }
		public bool bonArtTag { get { return bonArt == BonArt.Tag || bonArt == BonArt.Tagesabschluss; } }
		public bool bonArtMon { get { return bonArt == BonArt.Monat; } }
		/// <summary>
		/// Closing and settlement receipts (day, month, carry-over, waiter settlement).
		/// </summary>
		public bool bonArtAbr { get { return bonArtTag || bonArtMon || bonArt == BonArt.Uebertrag || bonArt == BonArt.Kel; } }

		/// <summary>
		/// Payment kind of the line for the report blocks: other (voucher, drawer), delivery note,
		/// invoice and RKSV-free (not cash), or cash; an explicitly set value wins.
		/// </summary>
		public BarTyp barTyp
		{
			get
			{
				if (m_barTyp.HasValue) return m_barTyp.Value;
				if (GutKas) return BarTyp.SONSTIGE;
				if (bonArt == BonArt.Lieferschein || zahlArt == ZahlArt.LIEFERSCHEIN) return BarTyp.LIEFER;
				if (bonArt == BonArt.Rechnung || zahlArt == ZahlArt.RECHNUNG || KEIN_RKSV_RC) return BarTyp.UNBAR;
				return BarTyp.BAR;
			}
			set { m_barTyp = value; }
		}

		/// <summary>
		/// Share of each payment kind in a receipt summary row (getBonlist, getListe); every kind
		/// is present, unset kinds are 0.
		/// </summary>
		public Dictionary<ZahlArt, long> arrZahlArt
		{
			get
			{
				if (m_arrZahlArt == null)
				{
					m_arrZahlArt = new Dictionary<ZahlArt, long>();
					foreach (ZahlArt za in Enum.GetValues(typeof(ZahlArt)))
						m_arrZahlArt[za] = 0;
				}
				return m_arrZahlArt;
			}
		}
		#endregion

		#region Texte
		public string Display { get { return (Text ?? "").Replace('?', ' ').Replace("  ", " ").Trim(); } }
		/// <summary>
		/// Print lines of the text, split at '?' (and the line marks helper.Split knows).
		/// </summary>
		public string[] arrText { get { return helper.Split(Text, true); } }
		/// <summary>
		/// Lines of a multi-line text (addresses, customer), split at line feeds.
		/// </summary>
		public string[] arrTextLF { get { return (Text ?? "").Replace("\r", "").Replace("\\n", "\n").Split('\n'); } }

		public string strStk { get { return PL_STK3KOM ? helper.Ziff3Komm(Stk) : Stk.ToString(); } }

		/// <summary>
		/// Label of the receipt number: RKSV receipt number, or the own number of invoices,
		/// delivery notes, in-house, stock and other RKSV-free receipts; "" without a number.
		/// </summary>
		public string strBelegTxt
		{
			get
			{
				if (BelegNummer > 0) return "Beleg-Nr";
				if (ReNummer <= 0) return "";
				if (THAUS_RC) return "Hausbon-Nr";
				switch (bonArt)
				{
					case BonArt.Rechnung: return "Rechnung-Nr";
					case BonArt.Lieferschein: return "Lieferschein-Nr";
					case BonArt.Lager: return "Lager-Nr";
				}
				return "Beleg-Nr";
			}
		}

		/// <summary>
		/// The receipt number; the own number is prefixed by its receipt group ("2-17").
		/// </summary>
		public string strBelegNum
		{
			get
			{
				if (BelegNummer > 0) return BelegNummer.ToString();
				if (ReNummer <= 0) return "";
				return BelegKreis > 0 ? string.Format("{0}-{1}", BelegKreis, ReNummer) : ReNummer.ToString();
			}
		}

		/// <summary>
		/// Title of a zero receipt: monthly and yearly receipts keep their name.
		/// </summary>
		public string NullBonText()
		{
			if (Text == "Monatsbeleg" || Text == "Jahresbeleg") return Text;
			return "Null-Beleg";
		}

		/// <summary>
		/// Extra text of a receipt in lists: its kind (zero, start, closing receipt), cancelled,
		/// in-house, training, invoice, delivery note, stock, failed signature and sales point.
		/// </summary>
		public string ZusatzText()
		{
			List<string> l = new List<string>();
			if (bonArt == BonArt.Null) l.Add(NullBonText());
			if (bonArt == BonArt.Start || bonArt == BonArt.Startbeleg) l.Add("Startbeleg");
			if (bonArtTag) l.Add("Tagesabschluss");
			if (bonArtMon) l.Add("Monatsabschluss");
			if (bonArt == BonArt.Kel) l.Add("Bedienerabrechnung");
			if (TSTOR_RC) l.Add("Storno");
			if (THAUS_RC) l.Add("Haus");
			if (TRAIN_RC) l.Add("Training");
			if (bonArt == BonArt.Rechnung) l.Add("Rechnung");
			if (bonArt == BonArt.Lieferschein) l.Add("Lieferschein");
			if (Lagein) l.Add(Text);
			if (!string.IsNullOrEmpty(Base64Signatur) && Base64Signatur == AusgefallenB64) l.Add("SE ausgefallen");
			if (VK_Stelle > 0 && getVKdelegate != null) l.Add(getVKdelegate(VK_Stelle));
			return string.Join(" ", l.Where(s => !string.IsNullOrEmpty(s)));
		}

		/// <summary>
		/// Printer pass nDru: -1 is the receipt printer (PL_BON), 0..24 the order printers of the
		/// print flags (printer 1 = bit 22 = 0x00400000).
		/// </summary>
		public bool CanPrint(int nDru)
		{
			if (nDru < 0) return PL_BON;
			if (nDru > 9) return false;
			return (PL_DRUCK_FL & (0x00400000u << nDru)) != 0;
		}

		/// <summary>
		/// Machine-readable code of a signed receipt for the QR code or as printable text. Every
		/// name of CODIERUNG is accepted: Base32 gives the OCR form, Base64URL the signature in
		/// base64url, all others (graphic QR 0, V2, Reg, text for a QR font OHNE_CHECKSUMME,
		/// V2_PUR, FinanzOnline Base64) the Base64 form. "" for a receipt without number.
		/// </summary>
		public string QR(CODIERUNG c)
		{
			if (BelegNummer <= 0) return "";
			try
			{
				return SignaturStatus.QR(this, c);
			}
			catch (Exception ex)
			{
				Log("Bon.QR({0}): {1}", BelegNummer, ex.Message);
				return "";
			}
		}
		#endregion

		#region Beträge
		/// <summary>
		/// Amount of stk at unit price ep; weight quantities are thousandths, rounded half away
		/// from zero.
		/// </summary>
		protected long Mal(long ep, int stk)
		{
			if (!PL_STK3KOM) return ep * stk;
			long v = ep * stk;
			return v < 0 ? (v - 500) / 1000 : (v + 500) / 1000;
		}

		long RabattHundertstel { get { return RABATT_KOMMA ? Rabatt : Rabatt * 100L; } }

		/// <summary>
		/// Discount on an amount, rounded half away from zero.
		/// </summary>
		long RabattVon(long betrag)
		{
			long v = betrag * RabattHundertstel;
			return v < 0 ? (v - 5000) / 10000 : (v + 5000) / 10000;
		}

		/// <summary>
		/// Recomputes the line amount from unit price, quantity and discount; the discounted amount
		/// is rounded to the discount's rounding step.
		/// </summary>
		void Berechne()
		{
			long betrag;
			if (Rabatt != 0)
			{
				long voll = Mal(VollEPreis, Stk);
				betrag = voll - RabattVon(voll);
				if (nRabattRundung > 1)
				{
					long r = nRabattRundung;
					betrag = betrag < 0 ? -(((-betrag) + r / 2) / r * r) : (betrag + r / 2) / r * r;
				}
				EPreis = VollEPreis - (int)RabattVon(VollEPreis);
			}
			else
			{
				betrag = Mal(EPreis, Stk);
			}
			betragArr.Clear();
			betragArr.Item(mwstTyp, betrag);
		}

		public long Netto(long p) { return PL_NETTO ? p : helper.toNetto(p, MWST); }
		public long Brutto(long p) { return PL_NETTO ? helper.toBrutto(p, MWST) : p; }

		/// <summary>
		/// Line amount, net or gross. Sale lines convert their entered amount with the line's VAT
		/// rate; every other line gives Umsatz.
		/// </summary>
		public long Betrag(bool netto)
		{
			if (!IsArtikel) return Umsatz;
			long b = betragArr.Sum;
			return netto ? Netto(b) : Brutto(b);
		}

		/// <summary>
		/// Amount from price and quantity as used for the tax lines.
		/// </summary>
		public long BetragPreis(bool netto)
		{
			if (!IsArtikel) return netto ? Netto(Umsatz) : Brutto(Umsatz);
			return Betrag(netto);
		}

		/// <summary>
		/// Amount before the discount.
		/// </summary>
		public long BetragVoll(bool netto)
		{
			if (!IsArtikel) return Umsatz;
			long b = Mal(VollEPreis, Stk);
			return netto ? Netto(b) : Brutto(b);
		}

		/// <summary>
		/// Gross amount of the line: sale lines from price and quantity, others Umsatz.
		/// </summary>
		public long BetragGesamt { get { return Betrag(false); } }

		public long BetragMwst { get { return helper.MWST(BetragPreis(PL_NETTO), MWST, PL_NETTO); } }

		/// <summary>
		/// Part of a receipt summary row paid with za; none gives the whole amount.
		/// </summary>
		public long BetragZahlArt(ZahlArt za)
		{
			if (za == ZahlArt.none) return BetragGesamt;
			return arrZahlArt[za];
		}

		public string strBetrag(bool netto) { return helper.Ziff2Komm(Betrag(netto), ','); }
		public string strRabattBetrag(bool netto) { return helper.Ziff2Komm(Betrag(netto) - BetragVoll(netto), ','); }

		public void setStk(int stk)
		{
			Stk = stk;
			if (IsArtikel) Berechne();
		}

		/// <summary>
		/// Adds stk to the quantity (negative to reduce it).
		/// </summary>
		public void Add(int stk)
		{
			setStk(Stk + stk);
		}

		/// <summary>
		/// Sets the discount: proz in whole percent, or with bFZ in hundredths of a percent; 0
		/// removes it. rundung is the rounding step of the discounted amount in cents.
		/// </summary>
		public void setRabatt(int proz, int rundung, bool bFZ, bool netto)
		{
			Rabatt = proz;
			RABATT_KOMMA = proz != 0 && bFZ;
			nRabattRundung = rundung;
			if (proz == 0)
				EPreis = VollEPreis;
			if (IsArtikel) Berechne();
		}

		/// <summary>
		/// Marks the line cancelled; quantities and amounts change sign once, so a cancelled
		/// receipt takes its sums back out of the journal.
		/// </summary>
		public void setStorno(bool b)
		{
			if (TSTOR_RC == b) return;
			TSTOR_RC = b;
			if (IsArtikel)
			{
				if (Stk != 0) setStk(-Stk);
				else betragArr.Negiere();
			}
			else
				Umsatz = -Umsatz;
		}
		#endregion

		#region Vergleich
		/// <summary>
		/// Lines that merge into one: same article, price and kind. bGenau also needs the same
		/// receipt kind, storage state, discount, area and cancel flag.
		/// </summary>
		public bool IsEqualList(Bon b, bool bGenau)
		{
			if (b == null) return false;
			if (Plu != b.Plu || Sparte != b.Sparte) return false;
			if (TPLU_RC != b.TPLU_RC || TSPA_RC != b.TSPA_RC || TBEI_RC != b.TBEI_RC || TENDER_RC != b.TENDER_RC) return false;
			if (VollEPreis != b.VollEPreis || PL_STK3KOM != b.PL_STK3KOM || mwstTyp != b.mwstTyp || PreisEbene != b.PreisEbene) return false;
			if (Text != b.Text || THAUS_RC != b.THAUS_RC || TRAIN_RC != b.TRAIN_RC) return false;
			if (bGenau)
			{
				if (ZeileArt != b.ZeileArt || bonArt != b.bonArt || PL_NURSCHL != b.PL_NURSCHL || TSTOR_RC != b.TSTOR_RC) return false;
				if (Rabatt != b.Rabatt || EINZEL_RABATT != b.EINZEL_RABATT) return false;
				if (!bereich.Equals(b.bereich, false)) return false;
			}
			return true;
		}

		/// <summary>
		/// Identity of a line regardless of its quantity: the time it was entered, then kind,
		/// article, text and price. 0 means the same line, e.g. the stored copy of a line on screen.
		/// </summary>
		public int CompareTo(Bon o)
		{
			if (o == null) return 1;
			int c = BonDatum.Ticks.CompareTo(o.BonDatum.Ticks);
			if (c != 0) return c;
			c = ((int)ZeileArt).CompareTo((int)o.ZeileArt);
			if (c != 0) return c;
			c = Plu.CompareTo(o.Plu);
			if (c != 0) return c;
			c = Sparte.CompareTo(o.Sparte);
			if (c != 0) return c;
			c = string.CompareOrdinal(Text, o.Text);
			if (c != 0) return c;
			return VollEPreis.CompareTo(o.VollEPreis);
		}
		#endregion

		#region JSON
		// flags in fixed order for the "Flags" string of toJSON
		bool[] getFlags()
		{
			return new bool[] { TBEI_RC, TCRED_RC, TEINHEIT_RC, TENDER_RC, TEXT_RC, TGAST_RC, THAUS_RC, TOFFEN_RC, TPLU_RC, TRAIN_RC,
				TSCHANK, TSPA_RC, TSPAR_RC, TSTOE_RC, TSTOR_RC, TBLOCK_RC, KEIN_RKSV_RC, EINZEL_RABATT, RABATT_KOMMA,
				PL_BON, PL_BON1, PL_EINZELN, PL_END, PL_HEAD, PL_NACHFOLGE, PL_NETTO, PL_NURKUECH, PL_NURSCHL, PL_RAB, PL_STK3KOM };
		}

		void setFlags(string s)
		{
			Func<int, bool> f = i => i < s.Length && s[i] == '1';
			TBEI_RC = f(0); TCRED_RC = f(1); TEINHEIT_RC = f(2); TENDER_RC = f(3); TEXT_RC = f(4); TGAST_RC = f(5); THAUS_RC = f(6);
			TOFFEN_RC = f(7); TPLU_RC = f(8); TRAIN_RC = f(9); TSCHANK = f(10); TSPA_RC = f(11); TSPAR_RC = f(12); TSTOE_RC = f(13);
			TSTOR_RC = f(14); TBLOCK_RC = f(15); KEIN_RKSV_RC = f(16); EINZEL_RABATT = f(17); RABATT_KOMMA = f(18);
			PL_BON = f(19); PL_BON1 = f(20); PL_EINZELN = f(21); PL_END = f(22); PL_HEAD = f(23); PL_NACHFOLGE = f(24);
			PL_NETTO = f(25); PL_NURKUECH = f(26); PL_NURSCHL = f(27); PL_RAB = f(28); PL_STK3KOM = f(29);
		}

		/// <summary>
		/// Writes a string value; brackets and braces are escaped too, because the list reader of
		/// the mobile protocol ends a list at the first ']' and an element at the first '}'.
		/// </summary>
		protected static string JS(string key, string val)
		{
			StringBuilder sb = new StringBuilder("\"" + key + "\":\"");
			foreach (char c in val ?? "")
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					case '\r': sb.Append("\\r"); break;
					case '\n': sb.Append("\\n"); break;
					case '\t': sb.Append("\\t"); break;
					case '{': sb.Append("\\u007b"); break;
					case '}': sb.Append("\\u007d"); break;
					case '[': sb.Append("\\u005b"); break;
					case ']': sb.Append("\\u005d"); break;
					default:
						if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c); else sb.Append(c);
						break;
				}
			}
			return sb.Append("\",").ToString();
		}

		protected static string JS(string key, long val) { return "\"" + key + "\":" + val.ToString(CultureInfo.InvariantCulture) + ","; }

		/// <summary>
		/// Value of key in a flat JSON object, strings unescaped; null when the key is missing.
		/// </summary>
		protected static string JGet(string json, string key)
		{
			string k = "\"" + key + "\":";
			int p = json.IndexOf(k, StringComparison.Ordinal);
			if (p < 0) return null;
			p += k.Length;
			while (p < json.Length && json[p] == ' ') p++;
			if (p >= json.Length) return null;
			if (json[p] != '"')
			{
				int e = json.IndexOfAny(new char[] { ',', '}' }, p);
				return (e < 0 ? json.Substring(p) : json.Substring(p, e - p)).Trim();
			}
			StringBuilder sb = new StringBuilder();
			for (p++; p < json.Length && json[p] != '"'; p++)
			{
				char c = json[p];
				if (c == '\\' && p + 1 < json.Length)
				{
					char n = json[++p];
					switch (n)
					{
						case 'r': sb.Append('\r'); break;
						case 'n': sb.Append('\n'); break;
						case 't': sb.Append('\t'); break;
						case 'u':
							if (p + 4 < json.Length && int.TryParse(json.Substring(p + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int u))
							{
								sb.Append((char)u);
								p += 4;
							}
							break;
						default: sb.Append(n); break;
					}
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		protected static long JLong(string json, string key, long def = 0)
		{
			return long.TryParse(JGet(json, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : def;
		}

		protected static T JEnum<T>(string json, string key, T def) where T : struct
		{
			return Enum.TryParse(JGet(json, key), out T v) ? v : def;
		}

		/// <summary>
		/// The members of the line as flat JSON object on one line: the element of the mobile
		/// protocol's lists and the record of the journal and open-bill files.
		/// </summary>
		public virtual string toJSON()
		{
			return "{" + JSONFelder().TrimEnd(',') + "}";
		}

		protected string JSONFelder()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(JS("Art", bonArt.ToString())).Append(JS("Zeile", ZeileArt.ToString())).Append(JS("Text", Text));
			sb.Append(JS("Plu", Plu)).Append(JS("Sparte", Sparte)).Append(JS("Stk", Stk)).Append(JS("EPreis", EPreis)).Append(JS("VollEPreis", VollEPreis));
			sb.Append(JS("Rabatt", Rabatt)).Append(JS("RabattRundung", nRabattRundung)).Append(JS("Umsatz", Umsatz)).Append(JS("MWST", MWST));
			sb.Append(JS("MwstTyp", mwstTyp.ToString())).Append(JS("Betraege", betragArr.ToString())).Append(JS("PE", PreisEbene));
			sb.Append(JS("Bediener", Bediener)).Append(JS("BedienerBon", BedienerBon)).Append(JS("BonDatum", BonDatum.Ticks));
			sb.Append(JS("BelegDatum", BelegDatumUhrzeit.Ticks)).Append(JS("Tag", Year * 10000 + Month * 100 + Day));
			sb.Append(JS("BelegNummer", BelegNummer)).Append(JS("ReNummer", ReNummer)).Append(JS("BelegKreis", BelegKreis));
			sb.Append(JS("ZahlArt", zahlArt.ToString())).Append(JS("BarTyp", m_barTyp.HasValue ? m_barTyp.Value.ToString() : ""));
			sb.Append(JS("BArt", bereich.art.ToString())).Append(JS("BNum", bereich.num)).Append(JS("BNam", bereich.nam));
			sb.Append(JS("Kel", bereich.Kel)).Append(JS("Platz", bereich.Platz));
			sb.Append(JS("Einheit", Einheit)).Append(JS("Barcode", Barcode)).Append(JS("DruckFl", PL_DRUCK_FL));
			sb.Append(JS("KassenID", KassenID)).Append(JS("CertSerial", CertSerial)).Append(JS("Signatur", Base64Signatur));
			sb.Append(JS("MobileNr", MobileNr)).Append(JS("VKStelle", VK_Stelle)).Append(JS("Block", Block)).Append(JS("LagInventur", LagInventur));
			sb.Append(JS("Info", Info)).Append(JS("Flags", string.Concat(getFlags().Select(b => b ? "1" : "0"))));
			return sb.ToString();
		}

		/// <summary>
		/// Reads a line written by toJSON; missing members keep their defaults.
		/// </summary>
		public void fromJSON(string s)
		{
			try
			{
				bonArt = JEnum(s, "Art", bonArt);
				ZeileArt = JEnum(s, "Zeile", ZeileArt);
				Text = JGet(s, "Text") ?? "";
				Plu = (int)JLong(s, "Plu"); Sparte = (int)JLong(s, "Sparte"); Stk = (int)JLong(s, "Stk");
				EPreis = (int)JLong(s, "EPreis"); VollEPreis = (int)JLong(s, "VollEPreis", EPreis);
				Rabatt = (int)JLong(s, "Rabatt"); nRabattRundung = (int)JLong(s, "RabattRundung"); Umsatz = JLong(s, "Umsatz"); MWST = (int)JLong(s, "MWST");
				mwstTyp = JEnum(s, "MwstTyp", MwstTyp.Normal);
				betragArr = BetragArr.Parse(JGet(s, "Betraege"));
				PreisEbene = (int)JLong(s, "PE"); Bediener = (int)JLong(s, "Bediener"); BedienerBon = (int)JLong(s, "BedienerBon");
				BonDatum = new DateTime(JLong(s, "BonDatum", DateTime.Now.Ticks));
				BelegDatumUhrzeit = new DateTime(JLong(s, "BelegDatum"));
				long tag = JLong(s, "Tag");
				Year = (int)(tag / 10000); Month = (int)(tag / 100 % 100); Day = (int)(tag % 100);
				BelegNummer = JLong(s, "BelegNummer"); ReNummer = (int)JLong(s, "ReNummer"); BelegKreis = (int)JLong(s, "BelegKreis");
				zahlArt = JEnum(s, "ZahlArt", ZahlArt.BAR);
				string bt = JGet(s, "BarTyp");
				m_barTyp = Enum.TryParse(bt, out BarTyp b) ? b : (BarTyp?)null;
				bereich = new Bereich(JEnum(s, "BArt", BereichArt.BAR), JGet(s, "BNum") ?? "", JGet(s, "BNam") ?? "");
				bereich.Kel = (int)JLong(s, "Kel"); bereich.Platz = (int)JLong(s, "Platz");
				Einheit = JGet(s, "Einheit") ?? ""; Barcode = JGet(s, "Barcode") ?? ""; PL_DRUCK_FL = (uint)JLong(s, "DruckFl");
				KassenID = JGet(s, "KassenID") ?? ""; CertSerial = JGet(s, "CertSerial") ?? ""; Base64Signatur = JGet(s, "Signatur") ?? "";
				MobileNr = (int)JLong(s, "MobileNr"); VK_Stelle = (int)JLong(s, "VKStelle"); Block = (int)JLong(s, "Block"); LagInventur = (int)JLong(s, "LagInventur");
				Info = JGet(s, "Info") ?? "";
				setFlags(JGet(s, "Flags") ?? "");
			}
			catch (Exception ex)
			{
				Log("Bon.fromJSON: {0}\n{1}", ex.Message, s);
			}
		}
		#endregion

		#region Binär
		const int BINLEN = 400;

		static void Wr(byte[] raw, ref int n, long v, int len)
		{
			for (int i = 0; i < len; i++, n++)
				if (n < raw.Length) raw[n] = (byte)(v >> (8 * i));
		}

		static long Rd(byte[] raw, ref int n, int len)
		{
			long v = 0;
			for (int i = 0; i < len; i++, n++)
				if (n < raw.Length) v |= (long)raw[n] << (8 * i);
			// sign of shorter values
			if (len < 8 && (v & (1L << (8 * len - 1))) != 0) v |= -1L << (8 * len);
			return v;
		}

		static void WrStr(byte[] raw, ref int n, string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s ?? "");
			int len = Math.Min(Math.Min(b.Length, 255), Math.Max(0, raw.Length - n - 1));
			Wr(raw, ref n, len, 1);
			Array.Copy(b, 0, raw, n, len);
			n += len;
		}

		static string RdStr(byte[] raw, ref int n)
		{
			int len = (int)(Rd(raw, ref n, 1) & 0xff);
			len = Math.Max(0, Math.Min(len, raw.Length - n));
			string s = Encoding.UTF8.GetString(raw, n, len);
			n += len;
			return s;
		}

		/// <summary>
		/// Fixed binary form of the receipt's end line (400 bytes, little-endian) as SignaturRet
		/// passes it on: version, kinds, numbers, date, amounts per tax kind, RKSV data and text.
		/// </summary>
		public byte[] toBinary(int nVersion)
		{
			byte[] raw = new byte[BINLEN];
			int n = 0;
			Wr(raw, ref n, nVersion, 1);
			Wr(raw, ref n, (int)bonArt, 1);
			Wr(raw, ref n, (int)ZeileArt, 1);
			Wr(raw, ref n, (int)zahlArt, 1);
			Wr(raw, ref n, BelegNummer, 8);
			Wr(raw, ref n, ReNummer, 4);
			Wr(raw, ref n, BelegKreis, 4);
			Wr(raw, ref n, Bediener, 4);
			Wr(raw, ref n, BelegDatumUhrzeit.Ticks, 8);
			foreach (MwstTyp t in Enum.GetValues(typeof(MwstTyp)))
				Wr(raw, ref n, betragArr[t], 8);
			Wr(raw, ref n, Umsatz, 8);
			Wr(raw, ref n, (TSTOR_RC ? 1 : 0) | (TRAIN_RC ? 2 : 0) | (THAUS_RC ? 4 : 0) | (KEIN_RKSV_RC ? 8 : 0), 1);
			WrStr(raw, ref n, KassenID);
			WrStr(raw, ref n, CertSerial);
			WrStr(raw, ref n, Base64Signatur);
			WrStr(raw, ref n, Text);
			return raw;
		}

		/// <summary>
		/// Reads the form of toBinary from raw at nOffset. bOhneText keeps the line's text,
		/// bOhneBetrag its amounts.
		/// </summary>
		public void fromBinary(byte[] raw, int nVersion, int nOffset, bool bOhneText, bool bOhneBetrag)
		{
			int n = nOffset;
			int v = (int)(Rd(raw, ref n, 1) & 0xff);
			if (v != nVersion) Log("Bon.fromBinary: Version {0} statt {1}", v, nVersion);
			bonArt = (BonArt)(Rd(raw, ref n, 1) & 0xff);
			ZeileArt = (Zeile)(Rd(raw, ref n, 1) & 0xff);
			zahlArt = (ZahlArt)(Rd(raw, ref n, 1) & 0xff);
			BelegNummer = Rd(raw, ref n, 8);
			ReNummer = (int)Rd(raw, ref n, 4);
			BelegKreis = (int)Rd(raw, ref n, 4);
			Bediener = (int)Rd(raw, ref n, 4);
			BelegDatumUhrzeit = new DateTime(Math.Max(0, Math.Min(Rd(raw, ref n, 8), DateTime.MaxValue.Ticks)));
			BetragArr ba = new BetragArr();
			foreach (MwstTyp t in Enum.GetValues(typeof(MwstTyp)))
				ba.Item(t, Rd(raw, ref n, 8));
			long ums = Rd(raw, ref n, 8);
			if (!bOhneBetrag)
			{
				betragArr = ba;
				Umsatz = ums;
			}
			int fl = (int)Rd(raw, ref n, 1);
			TSTOR_RC = (fl & 1) != 0; TRAIN_RC = (fl & 2) != 0; THAUS_RC = (fl & 4) != 0; KEIN_RKSV_RC = (fl & 8) != 0;
			KassenID = RdStr(raw, ref n);
			CertSerial = RdStr(raw, ref n);
			Base64Signatur = RdStr(raw, ref n);
			string t2 = RdStr(raw, ref n);
			if (!bOhneText) Text = t2;
			Year = BelegDatumUhrzeit.Year; Month = BelegDatumUhrzeit.Month; Day = BelegDatumUhrzeit.Day;
		}
		#endregion

		public override string ToString()
		{
			return string.Format("{0} {1} {2}", strStk, Display, helper.Ziff2Komm(BetragGesamt, ','));
		}
	}
}
