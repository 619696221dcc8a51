using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Kassa
{
	/// <summary>
	/// Filter and period of a report (panelAbr, ABR keys, last receipt). The FileBon readers take the
	/// month files from strMonate and keep a journal line only where IsTag and IsBon both hold.
	/// nVK, Sparte, nBediener, nPLU, TagVon and TagBis are fields because the panel passes them as out.
	/// </summary>
	public class AbrFilter
	{
		/// <summary>
		/// One caption row per active filter, in this order (getFilterText).
		/// </summary>
		public enum FilterText { VerkaufStelle, Sparte, Bediener, PLU, Belegart, Zahlungsart, PreisEbene, Text, Zeit, Datum };

		/// <summary>Month files (.lfd) that are read.</summary>
		public string[] strMonate = new string[0];
		public AbrTyp abrTyp = AbrTyp.none;
		/// <summary>Tag: only the days given by DateSet; Monat: the whole month files.</summary>
		public TagMonatAbre.ABR abrMode = TagMonatAbre.ABR.Monat;
		/// <summary>Lists are split per day.</summary>
		public bool bTaeglich;
		/// <summary>Only the receipts after the last closing (X reports and the closing itself).</summary>
		public bool bAbLetzterAbr;
		/// <summary>Vouchers are listed one by one.</summary>
		public bool bGutscheinDetail;
		/// <summary>Receipt number for AbrTyp.EINZELBON.</summary>
		public long Beleg;

		/// <summary>Sales point, -1 = all.</summary>
		public int nVK = -1;
		/// <summary>Department (0-based as Bon.Sparte), -1 = all.</summary>
		public int Sparte = -1;
		public string strSparte = "";
		/// <summary>Operator, 0 = all.</summary>
		public int nBediener;
		public string strBediener = "";
		/// <summary>Article, 0 = all.</summary>
		public int nPLU;
		public string strPLU = "";
		/// <summary>Receipt kinds shown: sales, house, void, training.</summary>
		public bool bBar = true;
		public bool bHaus = true;
		public bool bStorno = true;
		public bool bTraining = true;
		/// <summary>Payment type, none = all.</summary>
		public ZahlArt zahlArt = ZahlArt.none;
		public bool bFiltPreis;
		/// <summary>Price level (0-based), -1 = all.</summary>
		public int nPreisEbene = -1;
		/// <summary>Text with the wildcards * and ?; without them the text only has to occur.</summary>
		public string strWildcard = "";
		/// <summary>Time of day from - to; new DateTime(0) = open. Von after Bis runs over midnight.</summary>
		public DateTime ZeitVon;
		public DateTime ZeitBis;
		/// <summary>Days from - to; new DateTime(0) = no range.</summary>
		public DateTime TagVon;
		public DateTime TagBis;

		List<DateTime> Tage = new List<DateTime>();

		/// <summary>
		/// Clears every filter; the month files and the report type stay.
		/// </summary>
		public void Init()
		{
			abrMode = TagMonatAbre.ABR.Monat;
			bTaeglich = false;
			bAbLetzterAbr = false;
			nVK = -1;
			Sparte = -1;
			strSparte = "";
			nBediener = 0;
			strBediener = "";
			nPLU = 0;
			strPLU = "";
			bBar = bHaus = bStorno = bTraining = true;
			zahlArt = ZahlArt.none;
			bFiltPreis = false;
			nPreisEbene = -1;
			strWildcard = "";
			ZeitVon = ZeitBis = TagVon = TagBis = new DateTime(0);
			DateClr();
		}

		public void DateClr()
		{
			Tage.Clear();
		}

		public void DateSet(int nYear, int nMonth, int nDay)
		{
			DateTime dt = new DateTime(nYear, nMonth, nDay);
			if (!Tage.Contains(dt))
				Tage.Add(dt);
		}

		public bool IsFilter()
		{
			foreach (FilterText ft in Enum.GetValues(typeof(FilterText)))
				if (getFilterText(ft).Length > 0)
					return true;
			return false;
		}

		public string getFilterText(FilterText ft)
		{
			switch (ft)
			{
				case FilterText.VerkaufStelle:
					return nVK >= 0 ? string.Format("Filter Verkaufsstelle: {0}", nVK) : "";
				case FilterText.Sparte:
					return Sparte >= 0 ? string.Format("Filter Sparte: {0} {1}", Sparte + 1, strSparte.Trim()) : "";
				case FilterText.Bediener:
					return nBediener > 0 ? string.Format("Filter Bediener: {0} {1}", nBediener, strBediener.Trim()) : "";
				case FilterText.PLU:
					return nPLU > 0 ? string.Format("Filter PLU: {0} {1}", nPLU, strPLU.Trim()) : "";
				case FilterText.Belegart:
					if (bBar && bHaus && bStorno && bTraining)
						return "";
					return "Filter Belegart:" + (bBar ? " Verkauf" : "") + (bHaus ? " Haus" : "") + (bTraining ? " Training" : "") + (bStorno ? " Storno" : "");
				case FilterText.Zahlungsart:
					return zahlArt != ZahlArt.none ? "Filter Zahlungsart: " + Enum.GetName(typeof(ZahlArt), zahlArt) : "";
				case FilterText.PreisEbene:
					return bFiltPreis ? string.Format("Filter Preisebene: P{0}", nPreisEbene + 1) : "";
				case FilterText.Text:
					return strWildcard.Length > 0 ? "Filter Text: " + strWildcard : "";
				case FilterText.Zeit:
					if (ZeitVon == new DateTime(0) && ZeitBis == new DateTime(0))
						return "";
					return string.Format("Filter Zeit: {0} - {1}", ZeitVon == new DateTime(0) ? "" : ZeitVon.ToString("HH:mm"), ZeitBis == new DateTime(0) ? "" : ZeitBis.ToString("HH:mm"));
				case FilterText.Datum:
					if (TagVon == new DateTime(0) || TagBis == new DateTime(0))
						return "";
					return string.Format("Filter Datum: {0:dd.MM.yyyy} - {1:dd.MM.yyyy}", TagVon, TagBis);
			}
			return "";
		}

		/// <summary>
		/// Period part of the filter: the business day of the line (Year, Month, Day) must be one of
		/// the chosen days and lie in TagVon..TagBis, and its time in ZeitVon..ZeitBis.
		/// </summary>
		public bool IsTag(Bon b)
		{
			if (abrMode == TagMonatAbre.ABR.Tag || TagVon != new DateTime(0))
			{
				if (b.Year <= 0 || b.Month <= 0 || b.Day <= 0)
					return false;
				DateTime tag = new DateTime(b.Year, b.Month, b.Day);
				if (abrMode == TagMonatAbre.ABR.Tag && Tage.Count > 0 && !Tage.Contains(tag))
					return false;
				if (TagVon != new DateTime(0) && TagBis != new DateTime(0) && (tag < TagVon.Date || tag > TagBis.Date))
					return false;
			}
			TimeSpan zeit = b.BelegDatumUhrzeit.TimeOfDay;
			bool bVon = ZeitVon != new DateTime(0);
			bool bBis = ZeitBis != new DateTime(0);
			if (bVon && bBis && ZeitVon.TimeOfDay > ZeitBis.TimeOfDay)
				return zeit >= ZeitVon.TimeOfDay || zeit < ZeitBis.TimeOfDay;
			if (bVon && zeit < ZeitVon.TimeOfDay)
				return false;
			if (bBis && zeit >= ZeitBis.TimeOfDay)
				return false;
			return true;
		}

		/// <summary>
		/// Line part of the filter: sales point, department, operator, article, price level, receipt
		/// kind, payment type and text.
		/// </summary>
		public bool IsBon(Bon b)
		{
			if (nVK >= 0 && b.VK_Stelle != nVK)
				return false;
			if (Sparte >= 0 && b.Sparte != Sparte)
				return false;
			if (nBediener > 0 && b.Bediener != nBediener)
				return false;
			if (nPLU > 0 && b.Plu != nPLU)
				return false;
			if (bFiltPreis && b.PreisEbene != nPreisEbene)
				return false;
			if (b.TSTOR_RC ? !bStorno : b.TRAIN_RC ? !bTraining : b.THAUS_RC ? !bHaus : !bBar)
				return false;
			if (zahlArt != ZahlArt.none && b.zahlArt != zahlArt && b.BetragZahlArt(zahlArt) == 0)
				return false;
			if (strWildcard.Length > 0)
			{
				string text = b.Text ?? "";
				if (strWildcard.IndexOfAny(new char[] { '*', '?' }) < 0)
					return text.IndexOf(strWildcard, StringComparison.InvariantCultureIgnoreCase) >= 0;
				string pattern = "^" + Regex.Escape(strWildcard).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
				return Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase);
			}
			return true;
		}
	}
}
