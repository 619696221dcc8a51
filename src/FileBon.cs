using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace Kassa
{
	/// <summary>
	/// Receipt files: the journal of booked receipts (Globals.BonDaten, one file per month
	/// &lt;yyyy_MM_&gt;&lt;FileNameEnd&gt;) and the open bills of the areas (Globals.OffeneBons,
	/// &lt;Mandant&gt;.tbl). Both hold one line (Bon.toJSON) per receipt line; the lines of a
	/// receipt follow each other and share number and date. Also the receipt number counters
	/// (&lt;Mandant&gt;.nr beside the journal) and the readers of the reports.
	/// </summary>
	public class FileBon
	{
		/// <summary>
		/// List and Genl read an area (Genl for every waiter of the area number), Replace stores it
		/// anew, Remove deletes it, Block/Unblock mark it as being split.
		/// </summary>
		public enum BereichStatus { List, Genl, Replace, Remove, Block, Unblock }
		/// <summary>
		/// Beleg and Rechnung are RKSV receipts (numbered and signed), Haus and NoSumm keep the
		/// caller's own numbering.
		/// </summary>
		public enum BonArt { Beleg, Rechnung, Haus, NoSumm }
		/// <summary>
		/// Answer when an area is opened: new, open (free for this waiter) or blocked by a split.
		/// </summary>
		public enum TischAntwort { TIA_OK, TIA_NOTISCH, TIA_BLOCK }
		/// <summary>
		/// LastBon: the last line of the file, or the last line of a day closing.
		/// </summary>
		public enum LastFilter { Alle, AbrTag }

		public static FileBonThread BonThread;
		public static LogFormat logDelegate;

		public string FilePfadLFD = "";
		public string FileNameEnd = "";
		/// <summary>
		/// One file per month (journal) instead of one file (open bills).
		/// </summary>
		public bool FileName_Monat;
		/// <summary>
		/// Hour the business day ends; receipts before it belong to the day before.
		/// </summary>
		public int FileTagEnde;

		static readonly object lockDatei = new object();

		private static void Log(string strFormat, params object[] args)
		{
			logDelegate?.Invoke(strFormat, args);
		}

		#region Dateien
		/// <summary>
		/// Business day of a time: before the day end hour it still belongs to the day before;
		/// with h24 the day ends at midnight.
		/// </summary>
		public static DateTime GeschaeftsTag(DateTime dt, int tagEnde, bool h24)
		{
			int h = tagEnde % 24;
			if (h24 || h == 0) return dt.Date;
			return dt.AddHours(-h).Date;
		}

		/// <summary>
		/// Journal file of the month the business day of dt lies in.
		/// </summary>
		public string MonatFileName(int tagEnde, bool h24, DateTime dt)
		{
			return Path.Combine(FilePfadLFD ?? "", string.Format("{0:yyyy_MM_}{1}", GeschaeftsTag(dt, tagEnde, h24), FileNameEnd));
		}

		/// <summary>
		/// The current file: this month's journal, or the open-bill file.
		/// </summary>
		public string getFileName()
		{
			return FileName_Monat ? MonatFileName(FileTagEnde, false, DateTime.Now) : Path.Combine(FilePfadLFD ?? "", FileNameEnd);
		}

		/// <summary>
		/// Creates the folder when needed and tells whether the current file exists.
		/// </summary>
		public bool CheckIfMonatExists(int tagEnde, bool h24 = false)
		{
			string strFile = FileName_Monat ? MonatFileName(tagEnde, h24, DateTime.Now) : getFileName();
			try
			{
				string strDir = Path.GetDirectoryName(strFile);
				if (!string.IsNullOrEmpty(strDir) && !Directory.Exists(strDir))
					Directory.CreateDirectory(strDir);
			}
			catch (Exception ex)
			{
				Log("FileBon.CheckIfMonatExists({0}): {1}", strFile, ex.Message);
			}
			return File.Exists(strFile);
		}

		/// <summary>
		/// Existing month files of this journal, oldest first.
		/// </summary>
		List<string> MonatsDateien()
		{
			List<string> l = new List<string>();
			try
			{
				if (Directory.Exists(FilePfadLFD))
					l = Directory.GetFiles(FilePfadLFD, "????_??_" + FileNameEnd, SearchOption.TopDirectoryOnly)
						.Where(f => Path.GetFileName(f).Length == 8 + FileNameEnd.Length).ToList();
			}
			catch (Exception ex)
			{
				Log("FileBon.MonatsDateien({0}): {1}", FilePfadLFD, ex.Message);
			}
			l.Sort(StringComparer.InvariantCulture);
			return l;
		}

		/// <summary>
		/// The newest existing month file (bErste: the oldest), with strVor only those before that
		/// file name; "" when there is none.
		/// </summary>
		public string LastExistingMonth(bool bErste, string strVor)
		{
			List<string> l = MonatsDateien();
			if (!string.IsNullOrEmpty(strVor))
				l = l.Where(f => string.Compare(Path.GetFileName(f), Path.GetFileName(strVor), StringComparison.InvariantCulture) < 0).ToList();
			if (l.Count == 0) return "";
			return bErste ? l[0] : l[l.Count - 1];
		}

		/// <summary>
		/// Time jump: true when the last booking of the journal lies after the system time; dt is
		/// the time of that booking.
		/// </summary>
		public bool Zeitsprung(out DateTime dt)
		{
			dt = new DateTime(0);
			string strFile = getFileName();
			if (!File.Exists(strFile)) strFile = LastExistingMonth(false, "");
			if (string.IsNullOrEmpty(strFile) || !File.Exists(strFile)) return false;
			Bon b = LastBon(strFile);
			if (b == null) return false;
			dt = b.BelegDatumUhrzeit;
			return dt > DateTime.Now;
		}

		/// <summary>
		/// The lines of a receipt file; unreadable lines are left out.
		/// </summary>
		static List<Bon> LeseBons(string strFile)
		{
			List<Bon> l = new List<Bon>();
			if (string.IsNullOrEmpty(strFile) || !File.Exists(strFile)) return l;
			try
			{
				foreach (string s in SafeReadWrite.Read(strFile, Encoding.UTF8))
				{
					Bon b = LeseZeile(s);
					if (b != null) l.Add(b);
				}
			}
			catch (Exception ex)
			{
				Log("FileBon.LeseBons({0}): {1}", strFile, ex.Message);
			}
			return l;
		}

		static Bon LeseZeile(string s)
		{
			s = (s ?? "").Trim();
			if (!s.StartsWith("{")) return null;
			Bon b = new Bon();
			b.fromJSON(s);
			return b;
		}

		/// <summary>
		/// Appends lines to a receipt file.
		/// </summary>
		static void SchreibeBons(string strFile, IEnumerable<Bon> bons)
		{
			lock (lockDatei)
			{
				using (Stream st = SafeReadWrite.Open(strFile, FileMode.Append, FileAccess.Write, FileShare.Read))
				{
					if (st == null) throw new IOException("Datei nicht schreibbar: " + strFile);
					using (StreamWriter wr = new StreamWriter(st, new UTF8Encoding(false)))
					{
						foreach (Bon b in bons)
							wr.WriteLine(b.toJSON());
					}
				}
			}
		}

		/// <summary>
		/// Reads, changes and writes back the open-bill file under one lock; the result of aendern
		/// is returned.
		/// </summary>
		List<Bon> TblAendern(Func<List<Bon>, List<Bon>> aendern)
		{
			string strFile = getFileName();
			lock (lockDatei)
			{
				CheckIfMonatExists(FileTagEnde);
				using (Stream st = SafeReadWrite.Open(strFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
				{
					if (st == null) throw new IOException("Datei nicht lesbar: " + strFile);
					List<Bon> alle = new List<Bon>();
					StreamReader rd = new StreamReader(st, Encoding.UTF8);
					foreach (string s in SafeReadWrite.ReadLines(rd, 0))
					{
						Bon b = LeseZeile(s);
						if (b != null) alle.Add(b);
					}
					List<Bon> ret = aendern(alle);
					st.SetLength(0);
					st.Position = 0;
					using (StreamWriter wr = new StreamWriter(st, new UTF8Encoding(false)))
					{
						foreach (Bon b in alle)
							wr.WriteLine(b.toJSON());
					}
					return ret;
				}
			}
		}

		/// <summary>
		/// The receipts of a list of journal lines: lines that follow each other with the same
		/// number, own number, receipt group and date.
		/// </summary>
		static List<List<Bon>> Belege(List<Bon> zeilen)
		{
			List<List<Bon>> ret = new List<List<Bon>>();
			List<Bon> akt = null;
			Bon vor = null;
			foreach (Bon b in zeilen)
			{
				if (akt == null || vor.BelegNummer != b.BelegNummer || vor.ReNummer != b.ReNummer || vor.BelegKreis != b.BelegKreis || vor.BelegDatumUhrzeit != b.BelegDatumUhrzeit)
				{
					akt = new List<Bon>();
					ret.Add(akt);
				}
				akt.Add(b);
				vor = b;
			}
			return ret;
		}

		static bool IsEnde(Bon b)
		{
			return b.ZeileArt == Bon.Zeile.BonEnde || b.ZeileArt == Bon.Zeile.BonEinzel || b.ZeileArt == Bon.Zeile.BonKurz;
		}

		/// <summary>
		/// One row for a receipt (receipt lists): its end line with the receipt's gross amount (of a
		/// closing receipt its total row), the number of sale lines, the amounts per payment kind, the first info or customer text and
		/// the cancel, in-house and training marks of any line; without a text of its own the row
		/// text is the receipt number and time.
		/// </summary>
		static Bon Belegzeile(List<Bon> beleg)
		{
			Bon end = beleg.FindLast(IsEnde) ?? beleg[beleg.Count - 1];
			Bon r = new Bon(end);
			if (string.IsNullOrEmpty(r.Text)) r.Text = string.Format("{0} {1}  {2:HH:mm}", r.strBelegTxt, r.strBelegNum, r.BelegDatumUhrzeit).Trim();
			r.TPLU_RC = r.TSPA_RC = r.TBEI_RC = false;
			r.Umsatz = beleg.Where(b => b.IsArtikel).Sum(b => b.Betrag(false));
			// a closing receipt holds the department report: its total row
			Bon endsum = beleg.Find(b => b.IsSumme && b.Sparte == (int)Stamm.SPA.ENDSUM);
			if (endsum != null && r.bonArtAbr) r.Umsatz = endsum.Umsatz;
			r.AnzZeilen = beleg.Count(b => b.IsArtikel);
			r.TSTOR_RC = beleg.Any(b => b.TSTOR_RC);
			r.THAUS_RC = beleg.Any(b => b.THAUS_RC);
			r.TRAIN_RC = beleg.Any(b => b.TRAIN_RC);
			Bon info = beleg.Find(b => b.ZeileArt == Bon.Zeile.Info || b.ZeileArt == Bon.Zeile.Kunde);
			if (info != null) r.Info = info.Display;
			if (beleg.Any(b => b.IsArtikel || b.ZeileArt == Bon.Zeile.ZahlArt))
			{
				Beleg bel = new Beleg(-2, false);
				bel.Add(beleg.Select(b => new Bon(b)).ToList(), ZahlArt.none, true);
				bel.ZahlArten.ForEach(z => { if (z.zahlArt != ZahlArt.none) r.arrZahlArt[z.zahlArt] += z.Betrag; });
			}
			return r;
		}
		#endregion

		#region Nummern
		/// <summary>
		/// Folder of the number counters: beside the journal.
		/// </summary>
		static string NummerPfad()
		{
			if (Globals.BonDaten != null && !string.IsNullOrEmpty(Globals.BonDaten.FilePfadLFD))
				return Globals.BonDaten.FilePfadLFD;
			return Globals.LfdPath;
		}

		static string NummerDatei(string strPfad)
		{
			return Path.Combine(strPfad ?? "", (string.IsNullOrEmpty(Globals.Mandant) ? "kassa" : Globals.Mandant) + ".nr");
		}

		/// <summary>
		/// Changes one counter ("key;value;yyyyMMddHHmmss" lines) under a file lock; aendern gets the
		/// stored value and time of change and returns the new value, stored with the current time.
		/// </summary>
		static long Zaehler(string strPfad, string key, Func<long, DateTime, long> aendern, bool bSpeichern = true)
		{
			string strFile = NummerDatei(strPfad);
			lock (lockDatei)
			{
				try
				{
					if (!Directory.Exists(Path.GetDirectoryName(strFile)))
						Directory.CreateDirectory(Path.GetDirectoryName(strFile));
					using (Stream st = SafeReadWrite.Open(strFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
					{
						if (st == null) throw new IOException("Datei nicht lesbar: " + strFile);
						List<string> zeilen = SafeReadWrite.ReadLines(new StreamReader(st, Encoding.UTF8), 0);
						int idx = zeilen.FindIndex(z => z.Split(';')[0] == key);
						long wert = 0;
						DateTime dt = new DateTime(0);
						if (idx >= 0)
						{
							string[] f = zeilen[idx].Split(';');
							if (f.Length > 1) long.TryParse(f[1], out wert);
							if (f.Length > 2) DateTime.TryParseExact(f[2], "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out dt);
						}
						long neu = aendern(wert, dt);
						if (bSpeichern)
						{
							string z = string.Format("{0};{1};{2:yyyyMMddHHmmss}", key, neu, DateTime.Now);
							if (idx >= 0) zeilen[idx] = z; else zeilen.Add(z);
							st.SetLength(0);
							st.Position = 0;
							using (StreamWriter wr = new StreamWriter(st, new UTF8Encoding(false)))
								zeilen.ForEach(x => wr.WriteLine(x));
						}
						return neu;
					}
				}
				catch (Exception ex)
				{
					Log("FileBon.Zaehler({0}, {1}): {2}", strFile, key, ex.Message);
					throw;
				}
			}
		}

		/// <summary>
		/// Counter name: the area kind alone, the text alone, or (bBereichArt) both.
		/// </summary>
		static string Schluessel(BereichArt a, string s, bool bBereichArt)
		{
			if (string.IsNullOrEmpty(s)) return a.ToString();
			return bBereichArt ? a + ":" + s : s;
		}

		/// <summary>
		/// Next number of a counter: of the area kind (self-numbering areas), of the kind and a
		/// text ("HausBon-1", "Rechnung-2", "Lade"), or with bBereichArt false of the text alone
		/// (voucher numbers of a department, "LastBeleg-...").
		/// </summary>
		public static long NeueBelegNummer(BereichArt a, string s = "", bool bBereichArt = true)
		{
			return Zaehler(NummerPfad(), Schluessel(a, s, bBereichArt), (n, dt) => n + 1);
		}

		/// <summary>
		/// Current value of a counter named by the text (or the area kind without text).
		/// </summary>
		public static long GetBelegNummer(BereichArt a, string s)
		{
			return Zaehler(NummerPfad(), Schluessel(a, s, false), (n, dt) => n, false);
		}

		/// <summary>
		/// Sets a counter; without n it starts again at 0.
		/// </summary>
		public static void SetBelegNummer(BereichArt a, string s = "", bool bBereichArt = true, long n = 0)
		{
			Zaehler(NummerPfad(), Schluessel(a, s, bBereichArt), (alt, dt) => n);
		}

		/// <summary>
		/// Next number of a daily counter ("BAR Auto"): it starts at 1 on every business day.
		/// </summary>
		public static long FileBelegNummer(string s)
		{
			int tagEnde = Globals.StammDaten?.TagEnde ?? 0;
			DateTime heute = GeschaeftsTag(DateTime.Now, tagEnde, false);
			return Zaehler(NummerPfad(), "Tag:" + s, (n, dt) => GeschaeftsTag(dt, tagEnde, false) == heute ? n + 1 : 1);
		}

		/// <summary>
		/// Next RKSV receipt number of this journal. Without a counter it continues after the last
		/// number in the journal.
		/// </summary>
		long NeueRKSVNummer()
		{
			return Zaehler(FilePfadLFD, "BelegNummer:" + FileNameEnd, (n, dt) =>
			{
				if (n == 0)
				{
					string strFile = getFileName();
					if (!File.Exists(strFile)) strFile = LastExistingMonth(false, "");
					n = LeseBons(strFile).Select(b => b.BelegNummer).DefaultIfEmpty(0).Max();
				}
				return n + 1;
			});
		}
		#endregion

		#region Journal
		/// <summary>
		/// Books a receipt into the journal. RKSV receipts (Beleg, Rechnung) get the next receipt
		/// number and are signed through the signature unit (SignaturStatus.Signiere); every line
		/// gets the date, business day and register ID. bOhneNummer keeps numbers already given,
		/// strDatei writes into that file instead of this month's, bOhneSignatur does not sign.
		/// success is false when nothing was written; bon is the receipt's end line.
		/// </summary>
		public SignaturRet AddListe(BonListe l, BonArt art, bool bOhneNummer = false, string strDatei = "", bool bOhneSignatur = false)
		{
			SignaturRet ret = new SignaturRet();
			if (l == null || l.Count == 0)
			{
				ret.AddMessage("Keine Bons", true);
				return ret;
			}
			DateTime now = DateTime.Now;
			DateTime tag = GeschaeftsTag(now, FileTagEnde, false);
			bool bRKSV = art == BonArt.Beleg || art == BonArt.Rechnung;
			Bon end = l.Bons.FindLast(IsEnde) ?? l[l.Count - 1];
			ret.bon = end;
			try
			{
				long nr = end.BelegNummer;
				if (bRKSV && !(bOhneNummer && nr > 0))
					nr = NeueRKSVNummer();
				string strKassenID = Globals.StammDaten?.KassenID ?? "";
				l.ForEach(b =>
				{
					if (bRKSV) b.BelegNummer = nr;
					b.BelegDatumUhrzeit = now;
					b.Year = tag.Year;
					b.Month = tag.Month;
					b.Day = tag.Day;
					if (string.IsNullOrEmpty(b.KassenID)) b.KassenID = strKassenID;
				});
			}
			catch (Exception ex)
			{
				ret.AddMessage("Keine Belegnummer: {0}", true, ex.Message);
				Log("FileBon.AddListe: {0}", ret.Message);
				return ret;
			}

			if (bRKSV && !bOhneSignatur)
			{
				SignaturRet sig;
				try
				{
					sig = SignaturStatus.Signiere(l, end);
				}
				catch (Exception ex)
				{
					sig = new SignaturRet();
					sig.AddMessage("Signatur: {0}", true, ex.Message);
				}
				ret.anyCard = sig.anyCard;
				ret.cansign = sig.cansign;
				ret.signiert = sig.signiert;
				ret.sig = sig.sig;
				ret.reader = sig.reader;
				if (sig.Message.Length > 0) ret.AddMessage("{0}", false, sig.Message);
				if (sig.ShortMessage.Length > 0) ret.ShortMessage = sig.ShortMessage;
				if (!sig.success)
				{
					Log("FileBon.AddListe Beleg {0}: {1}", end.BelegNummer, sig.Message);
					return ret;
				}
			}

			string strFile = string.IsNullOrEmpty(strDatei) ? (FileName_Monat ? MonatFileName(FileTagEnde, false, now) : getFileName()) : strDatei;
			try
			{
				SchreibeBons(strFile, l.Bons);
				ret.strFile = strFile;
				ret.success = true;
			}
			catch (Exception ex)
			{
				ret.AddMessage("Fehler beim Schreiben {0}: {1}", true, strFile, ex.Message);
				Log("FileBon.AddListe: {0}", ret.Message);
			}
			return ret;
		}

		/// <summary>
		/// The last line of a journal file, or with AbrTag the last line of a day closing; null
		/// when there is none.
		/// </summary>
		public static Bon LastBon(string file, LastFilter f = default(LastFilter))
		{
			try
			{
				if (string.IsNullOrEmpty(file) || !File.Exists(file)) return null;
				if (f == LastFilter.Alle)
				{
					string s = SafeReadWrite.ReadLastLine(file);
					if (s != null) return LeseZeile(s);
				}
				List<Bon> l = LeseBons(file);
				return f == LastFilter.AbrTag ? l.FindLast(b => b.bonArtTag) : l.LastOrDefault();
			}
			catch (Exception ex)
			{
				Log("FileBon.LastBon({0}): {1}", file, ex.Message);
				return null;
			}
		}

		/// <summary>
		/// The lines of one receipt from its month's journal, found by number and date.
		/// </summary>
		public List<Bon> getEinzelnenBon(Bon b)
		{
			string strFile = MonatFileName(FileTagEnde, false, b.BelegDatumUhrzeit);
			if (b.Year > 0 && b.Month > 0)
				strFile = Path.Combine(FilePfadLFD ?? "", string.Format("{0:0000}_{1:00}_{2}", b.Year, b.Month, FileNameEnd));
			List<List<Bon>> belege = Belege(LeseBons(strFile));
			List<Bon> beleg = belege.Find(x => x[0].BelegNummer == b.BelegNummer && x[0].ReNummer == b.ReNummer && x[0].BelegKreis == b.BelegKreis
				&& x[0].BelegDatumUhrzeit == b.BelegDatumUhrzeit);
			return beleg ?? new List<Bon>();
		}

		/// <summary>
		/// Reads the lines of a journal file that pass the filter. For a single receipt
		/// (AbrTyp.EINZELBON) the lines of the receipt with number filt.Beleg (or, without one, that
		/// own number); with bAbLetzterAbr only
		/// the receipts after the last closing (of the filtered waiter).
		/// </summary>
		public static void readBonFile(string f, ref List<Bon> l, AbrFilter filt)
		{
			if (l == null) l = new List<Bon>();
			List<Bon> zeilen = LeseBons(f);
			if (filt == null)
			{
				l.AddRange(zeilen);
				return;
			}
			if (filt.abrTyp == AbrTyp.EINZELBON)
			{
				List<List<Bon>> belege = Belege(zeilen);
				List<Bon> beleg = belege.FindLast(x => x[0].BelegNummer == filt.Beleg)
					?? belege.FindLast(x => x[0].BelegNummer == 0 && x[0].ReNummer == filt.Beleg);
				if (beleg != null) l.AddRange(beleg);
				return;
			}
			if (filt.bAbLetzterAbr)
				zeilen = AbLetzterAbr(zeilen, filt);
			foreach (List<Bon> beleg in Belege(zeilen))
			{
				if (beleg.All(b => b.bonArtAbr)) continue;
				if (filt.zahlArt != ZahlArt.none && !BelegHatZahlArt(beleg, filt.zahlArt)) continue;
				foreach (Bon b in beleg)
					if (filt.IsTag(b) && (filt.zahlArt != ZahlArt.none ? IsBonOhneZahlArt(filt, b) : filt.IsBon(b)))
						l.Add(b);
			}
		}

		/// <summary>
		/// The lines after the last day or month closing, or after the filtered waiter's last
		/// settlement when that is later.
		/// </summary>
		static List<Bon> AbLetzterAbr(List<Bon> zeilen, AbrFilter filt)
		{
			int letzter = zeilen.FindLastIndex(b => b.bonArtTag || b.bonArtMon || b.bonArt == Bon.BonArt.Uebertrag
				|| (b.bonArt == Bon.BonArt.Kel && filt.nBediener > 0 && b.Bediener == filt.nBediener));
			return letzter >= 0 ? zeilen.Skip(letzter + 1).ToList() : zeilen;
		}

		/// <summary>
		/// A payment-kind filter selects whole receipts; the lines are then checked for the rest.
		/// </summary>
		static bool IsBonOhneZahlArt(AbrFilter filt, Bon b)
		{
			ZahlArt za = filt.zahlArt;
			filt.zahlArt = ZahlArt.none;
			try { return filt.IsBon(b); }
			finally { filt.zahlArt = za; }
		}

		static bool BelegHatZahlArt(List<Bon> beleg, ZahlArt za)
		{
			Bon r = Belegzeile(beleg);
			return r.zahlArt == za || r.arrZahlArt[za] != 0;
		}

		/// <summary>
		/// Receipts of the filter's month files as list rows (one per receipt, see Belegzeile),
		/// with the closing receipts.
		/// </summary>
		public static List<Bon> getBonlist(AbrFilter f)
		{
			List<Bon> ret = new List<Bon>();
			foreach (string strFile in f.strMonate ?? new string[0])
			{
				List<Bon> zeilen = LeseBons(strFile);
				if (f.bAbLetzterAbr)
					zeilen = AbLetzterAbr(zeilen, f);
				foreach (List<Bon> beleg in Belege(zeilen))
				{
					Bon r = Belegzeile(beleg);
					if (!f.IsTag(r)) continue;
					if (!r.bonArtAbr && !BelegPasst(f, beleg, r)) continue;
					ret.Add(r);
				}
			}
			return ret;
		}

		/// <summary>
		/// A department, article, price-level or text filter asks for a line of the receipt that
		/// passes; the other criteria are checked on the receipt row.
		/// </summary>
		static bool BelegPasst(AbrFilter f, List<Bon> beleg, Bon r)
		{
			if (f.Sparte < 0 && f.nPLU <= 0 && !f.bFiltPreis && f.strWildcard.Length == 0)
				return f.IsBon(r);
			if (f.zahlArt != ZahlArt.none && !BelegHatZahlArt(beleg, f.zahlArt))
				return false;
			return beleg.Any(b => b.IsArtikel && IsBonOhneZahlArt(f, b));
		}

		/// <summary>
		/// The lines of all receipts of the filter that pass it.
		/// </summary>
		static List<Bon> LeseFilter(AbrFilter f)
		{
			List<Bon> l = new List<Bon>();
			foreach (string strFile in f.strMonate ?? new string[0])
				readBonFile(strFile, ref l, f);
			return l;
		}

		/// <summary>
		/// Detail report: quantity and amount per article (department) and price level, kept apart
		/// for cancelled, in-house and training lines, daily with bTaeglich; for AbrTyp.LAGER the
		/// stock quantities. fehler is set when the files could not be read.
		/// </summary>
		public static List<DetailItem> getDetailList(AbrFilter f, ref bool fehler)
		{
			List<DetailItem> ret = new List<DetailItem>();
			bool bLager = f.abrTyp == AbrTyp.LAGER;
			try
			{
				foreach (Bon b in LeseFilter(f))
				{
					if (!(b.TPLU_RC || b.TSPA_RC || (b.TBEI_RC && bLager))) continue;
					if (b.Lagein && !bLager) continue;
					DetailItem di = ret.Find(d => d.IsEqual(b, f.bTaeglich));
					if (di != null)
						di.Add(b);
					else
						ret.Add(new DetailItem(b));
				}
			}
			catch (Exception ex)
			{
				Log("FileBon.getDetailList: {0}", ex.Message);
				fehler = true;
			}
			ret.Sort(new DetailItem.DetailList_Sort() { bTaeglich = f.bTaeglich, sort = Sort.PLU });
			// normal first, then in-house and training blocks (the print closes a block on change)
			return ret.OrderBy(d => d.TRAINING).ThenBy(d => d.HAUS).ToList();
		}

		/// <summary>
		/// Stock report: per article the opening stock, receipts, sales, stocktakes and stock.
		/// fehler is set when the files could not be read or a payment-kind filter is asked for,
		/// which stock movements cannot follow.
		/// </summary>
		public static List<LagerItem> getLagerList(AbrFilter f, ref bool fehler)
		{
			List<LagerItem> ret = new List<LagerItem>();
			if (f.zahlArt != ZahlArt.none)
			{
				fehler = true;
				return ret;
			}
			try
			{
				foreach (Bon b in LeseFilter(f))
				{
					if (!b.TPLU_RC) continue;
					LagerItem li = ret.Find(x => x.IsEqual(b, b.Plu, x.Name, f.bTaeglich));
					if (li != null)
						li.Add(b);
					else
						ret.Add(new LagerItem(b));
				}
			}
			catch (Exception ex)
			{
				Log("FileBon.getLagerList: {0}", ex.Message);
				fehler = true;
			}
			ret.Sort(new LagerList_Sort() { bTaeglich = f.bTaeglich });
			return ret;
		}

		/// <summary>
		/// Waiter report: per waiter the cash and non-cash turnover of the receipts, a row each for
		/// in-house, cancelled and training receipts, and the time of the waiter's last settlement.
		/// config is set when an article or department filter is asked for, which the receipt
		/// totals cannot follow.
		/// </summary>
		public static List<BedienerItem> getBedienerList(AbrFilter f, ref bool config)
		{
			List<BedienerItem> ret = new List<BedienerItem>();
			if (f.nPLU > 0 || f.Sparte >= 0)
			{
				config = true;
				return ret;
			}
			foreach (string strFile in f.strMonate ?? new string[0])
			{
				List<Bon> zeilen = LeseBons(strFile);
				foreach (List<Bon> beleg in Belege(zeilen))
				{
					Bon r = Belegzeile(beleg);
					if (r.bonArt == Bon.BonArt.Kel)
					{
						BedienerItem abr = ret.Find(x => x.nBediener == r.Bediener && !x.KB_HAUS && !x.KB_STOR && !x.KB_TRAIN);
						if (abr == null) ret.Add(abr = new BedienerItem() { nBediener = r.Bediener });
						abr.AbreZeit = r.BelegDatumUhrzeit;
						continue;
					}
					if (r.bonArtAbr || !f.IsTag(r) || !f.IsBon(r)) continue;
					BedienerItem bi = ret.Find(x => x.nBediener == r.Bediener && x.KB_HAUS == r.THAUS_RC && x.KB_STOR == r.TSTOR_RC && x.KB_TRAIN == r.TRAIN_RC);
					if (bi == null)
						ret.Add(bi = new BedienerItem() { nBediener = r.Bediener, KB_HAUS = r.THAUS_RC, KB_STOR = r.TSTOR_RC, KB_TRAIN = r.TRAIN_RC });
					long bar = r.arrZahlArt[ZahlArt.BAR];
					long summe = r.arrZahlArt.Values.Sum();
					if (summe == 0) bar = summe = r.Umsatz;
					bi.BarUmsatz += bar;
					bi.UnBarUmsatz += summe - bar;
				}
			}
			return ret;
		}

		/// <summary>
		/// Department report (X/Z report) of the filter's receipts: per department a SpaZeile
		/// (voucher and drawer departments a SpaKassa) with quantity and gross turnover, the sums
		/// (Sparte 0xfb sales, 0xfc vouchers/drawer, 0xfd total, 0xfe cancelled, 0xff in-house,
		/// 0x100 training), the tax lines (SpaSteuer) per rate and kind of payment, the payment
		/// lines (ZahlArt) and text lines with the receipt counts. bel gets the summed receipts.
		/// config is set for an article filter, which a department report cannot follow.
		/// oFortschritt: a control that shows the file being read, or null.
		/// </summary>
		public static List<Bon> getSparteList(AbrFilter f, ref bool config, out Beleg bel, object oFortschritt)
		{
			List<Bon> ret = new List<Bon>();
			bel = new Beleg(-2, Globals.StammDaten?.sysNetto ?? false);
			if (f.nPLU > 0)
			{
				config = true;
				return ret;
			}
			Bon.BonArt art = f.abrMode == TagMonatAbre.ABR.Monat ? Bon.BonArt.Monat : Bon.BonArt.Tag;
			Dictionary<int, Bon> spa = new Dictionary<int, Bon>();
			long sumStorno = 0, sumHaus = 0, sumTraining = 0;
			long nErster = 0, nLetzter = 0;
			foreach (string strFile in f.strMonate ?? new string[0])
			{
				if (oFortschritt is Control ctl)
				{
					ctl.Text = Path.GetFileName(strFile);
					ctl.Refresh();
				}
				List<Bon> zeilen = new List<Bon>();
				readBonFile(strFile, ref zeilen, f);
				foreach (List<Bon> beleg in Belege(zeilen))
				{
					if (beleg.All(b => b.bonArtAbr || b.Lagein || b.bonArt == Bon.BonArt.ECR)) continue;
					bel.Add(beleg, ZahlArt.none, false);
					long nr = beleg[0].BelegNummer;
					if (nr > 0)
					{
						if (nErster == 0 || nr < nErster) nErster = nr;
						if (nr > nLetzter) nLetzter = nr;
					}
					foreach (Bon b in beleg)
					{
						if (!(b.TPLU_RC || b.TSPA_RC)) continue;
						long betrag = b.Betrag(false);
						if (b.TRAIN_RC) { sumTraining += betrag; continue; }
						if (b.THAUS_RC) { sumHaus += betrag; continue; }
						if (b.TSTOR_RC) sumStorno += betrag;
						if (!spa.TryGetValue(b.Sparte, out Bon s))
						{
							StammSparte ss = Globals.StammDaten?.getStammSparte(b.Sparte, false);
							s = new Bon(art, b.GutKas ? Bon.Zeile.SpaKassa : Bon.Zeile.SpaZeile, ss?.Display ?? ("Sparte " + (b.Sparte + 1)), 0)
							{
								Sparte = b.Sparte,
								MWST = b.MWST,
								mwstTyp = b.mwstTyp
							};
							spa[b.Sparte] = s;
						}
						s.Stk += b.PL_STK3KOM ? 1 : b.Stk;
						s.Umsatz += betrag;
					}
				}
			}
			Bon head = new Bon(art, Bon.Zeile.Head, "Sparten", 0);
			if (f.strMonate != null && f.strMonate.Length > 0)
			{
				Bon letzter = LastBon(f.strMonate[f.strMonate.Length - 1]);
				if (letzter != null) { head.Year = letzter.Year; head.Month = letzter.Month; head.Day = letzter.Day; }
			}
			ret.Add(head);
			ret.AddRange(spa.Values.OrderBy(b => b.Sparte));
			long sumVerkauf = spa.Values.Where(b => b.ZeileArt == Bon.Zeile.SpaZeile).Sum(b => b.Umsatz);
			long sumKassa = spa.Values.Where(b => b.ZeileArt == Bon.Zeile.SpaKassa).Sum(b => b.Umsatz);
			Func<Stamm.SPA, string, long, Bon> summe = (s, text, betrag) => new Bon(art, Bon.Zeile.SpaSum, text, betrag) { Sparte = (int)s };
			ret.Add(summe(Stamm.SPA.SUMVERKAUF, Stamm.strSumVerkauf, sumVerkauf));
			if (sumKassa != 0) ret.Add(summe(Stamm.SPA.SUMKASS, Stamm.strSonstige, sumKassa));
			ret.Add(summe(Stamm.SPA.ENDSUM, Stamm.strSumEndsum, sumVerkauf + sumKassa));
			if (sumStorno != 0) ret.Add(summe(Stamm.SPA.STORNO, Stamm.strStorno, sumStorno));
			if (sumHaus != 0) ret.Add(summe(Stamm.SPA.HAUS, "Haus", sumHaus));
			if (sumTraining != 0) ret.Add(summe(Stamm.SPA.TRAINING, "Training", sumTraining));

			Action<SteuerItemList, BarTyp> steuer = (list, bt) => list.ForEach(si => ret.Add(new Bon(art, Bon.Zeile.SpaSteuer, si.strTyp, si.Brutto)
			{
				MWST = si.MWST,
				mwstTyp = si.Typ,
				barTyp = bt
			}));
			steuer(bel.SteuernBar, BarTyp.BAR);
			steuer(bel.SteuernRechnung, BarTyp.UNBAR);
			steuer(bel.SteuernSonstige, BarTyp.SONSTIGE);
			steuer(bel.SteuernLieferschein, BarTyp.LIEFER);
			bel.ZahlArten.ForEach(z => ret.Add(new Bon(art, Bon.Zeile.ZahlArt, z.Text, z.Betrag) { zahlArt = z.zahlArt, barTyp = z.barTyp }));
			ret.Add(new Bon(art, Bon.Zeile.Text, string.Format("Belege: {0}", bel.nBelege), 0));
			if (bel.nStoBelege > 0) ret.Add(new Bon(art, Bon.Zeile.Text, string.Format("Stornobelege: {0}", bel.nStoBelege), 0));
			if (nErster > 0) ret.Add(new Bon(art, Bon.Zeile.Text, string.Format("Beleg-Nr: {0} - {1}", nErster, nLetzter), 0));
			return ret;
		}

		/// <summary>
		/// Department report as receipt list for the receipt dialog and print; bAbschluss marks the
		/// rows as day or (bMonat) month closing so the print names them.
		/// </summary>
		public BonListe SpartenAbr(AbrFilter f, bool bAbschluss, bool bMonat, object oFortschritt)
		{
			bool config = false;
			List<Bon> l = getSparteList(f, ref config, out Beleg bel, oFortschritt);
			BonListe ret = new BonListe(l);
			if (bAbschluss)
				ret.ForEach(b => b.bonArt = bMonat ? Bon.BonArt.Monat : Bon.BonArt.Tag);
			if (f.nBediener > 0) ret.Bediener = f.nBediener;
			return ret;
		}
		#endregion

		#region Offene Bereiche
		static bool IsBereich(Bon b, Bereich bereich, bool bGenerell)
		{
			if (bGenerell)
				return b.bereich.art == bereich.art && (b.bereich.num ?? "") == (bereich.num ?? "");
			return b.bereich.Equals(bereich, false);
		}

		/// <summary>
		/// Reads or changes the open lines of an area (see BereichStatus). Replace stores l as the
		/// area's lines; without lines the area stays open as an empty area (BonArt.Leer). Remove
		/// returns the removed lines, the others the area's lines.
		/// </summary>
		public List<Bon> getByBereichNum(BereichStatus st, Bereich b, List<Bon> l = null)
		{
			try
			{
				switch (st)
				{
					case BereichStatus.List:
					case BereichStatus.Genl:
						return LeseBons(getFileName()).FindAll(x => IsBereich(x, b, st == BereichStatus.Genl));
					case BereichStatus.Replace:
						return TblAendern(alle =>
						{
							alle.RemoveAll(x => IsBereich(x, b, false));
							List<Bon> neu = (l ?? new List<Bon>()).Where(x => x.bonArt != Bon.BonArt.Leer).ToList();
							if (neu.Count == 0)
								neu.Add(new Bon(Bon.BonArt.Leer, Bon.Zeile.BonEinzel, b.Name) { bereich = new Bereich(b), Bediener = b.Kel });
							neu.ForEach(x => { if (!x.bereich.Equals(b, false)) x.bereich.Set(b, true); });
							alle.AddRange(neu);
							return neu;
						});
					case BereichStatus.Remove:
						return TblAendern(alle =>
						{
							List<Bon> weg = alle.FindAll(x => IsBereich(x, b, false));
							alle.RemoveAll(x => IsBereich(x, b, false));
							return weg;
						});
					case BereichStatus.Block:
					case BereichStatus.Unblock:
						return TblAendern(alle =>
						{
							List<Bon> ber = alle.FindAll(x => IsBereich(x, b, false));
							ber.ForEach(x => x.TBLOCK_RC = st == BereichStatus.Block);
							return ber.Select(x => new Bon(x)).ToList();
						});
				}
			}
			catch (Exception ex)
			{
				Log("FileBon.getByBereichNum({0}, {1}): {2}", st, b.Name, ex.Message);
			}
			return new List<Bon>();
		}

		/// <summary>
		/// Checks an area before it is opened: new (no lines), blocked by a split or open; kel
		/// gets the waiter of the open bill, cnt its number of lines.
		/// </summary>
		public TischAntwort AskBereich(Bereich b, ref int kel, out long cnt)
		{
			List<Bon> l = getByBereichNum(b.IsBar ? BereichStatus.List : BereichStatus.Genl, b);
			cnt = l.Count(x => x.bonArt != Bon.BonArt.Leer);
			if (l.Count == 0) return TischAntwort.TIA_NOTISCH;
			Bon owner = l.Find(x => x.Bediener != 0);
			if (owner != null) kel = owner.Bediener;
			if (l.Any(x => x.TBLOCK_RC)) return TischAntwort.TIA_BLOCK;
			return TischAntwort.TIA_OK;
		}

		public static bool IsTiAnt_OK(TischAntwort t)
		{
			return t == TischAntwort.TIA_OK || t == TischAntwort.TIA_NOTISCH;
		}

		public static string getTiantMessage(TischAntwort t, Bereich b, int kel, long cnt)
		{
			switch (t)
			{
				case TischAntwort.TIA_NOTISCH: return string.Format("{0} neu", b.Name);
				case TischAntwort.TIA_BLOCK: return string.Format("{0} gesperrt{1}", b.Name, kel > 0 ? " (Bediener " + kel + ")" : "");
			}
			return string.Format("{0}: {1} Positionen{2}", b.Name, cnt, kel > 0 ? ", Bediener " + kel : "");
		}

		/// <summary>
		/// One row per open area (BonArt.Liste, Zeile.BonEinzel) with its waiter, number of lines
		/// and the amount due.
		/// </summary>
		List<Bon> BereichZeilen(List<Bon> alle)
		{
			List<Bon> ret = new List<Bon>();
			List<Bereich> bereiche = new List<Bereich>();
			alle.ForEach(b => { if (bereiche.Find(x => x.Equals(b.bereich, false)) == null) bereiche.Add(new Bereich(b.bereich)); });
			foreach (Bereich ber in bereiche)
			{
				BonListe bl = new BonListe(alle.FindAll(x => x.bereich.Equals(ber, false)));
				Bon r = new Bon(Bon.BonArt.Liste, Bon.Zeile.BonEinzel, ber.Name, bl.CalcSumme(false, ZahlArt.BAR, false, false))
				{
					bereich = new Bereich(ber),
					Bediener = bl.Bediener,
					AnzZeilen = bl.Bons.Count(x => x.IsArtikel),
					BonDatum = bl[0].BonDatum,
					BelegDatumUhrzeit = bl.Bons.Max(x => x.BonDatum),
					THAUS_RC = bl.HAUS,
					TRAIN_RC = bl.TRAINING,
					TBLOCK_RC = bl.Find(x => x.TBLOCK_RC) != null
				};
				Bon info = bl.Find(x => x.ZeileArt == Bon.Zeile.Kunde || x.ZeileArt == Bon.Zeile.Info);
				if (info != null) r.Info = info.Display;
				bl.ForEach(x => { if (x.ZeileArt == Bon.Zeile.ZahlArt) r.arrZahlArt[x.zahlArt] += x.Umsatz; });
				ret.Add(r);
			}
			return ret;
		}

		/// <summary>
		/// Open areas (one row per area) of the kind (BAR: all kinds) and waiter (0: all).
		/// bNurBons leaves out empty areas.
		/// </summary>
		public List<Bon> getBereiche(int nBediener, BereichArt art, bool bNurBons)
		{
			return BereichZeilen(LeseBons(getFileName())).FindAll(r =>
				(art == BereichArt.BAR || r.bereich.art == art) && (nBediener == 0 || r.Bediener == nBediener) && (!bNurBons || r.AnzZeilen > 0));
		}

		/// <summary>
		/// Rows for the till's lists. bonFile: the receipts of the current business day from the
		/// journal (one row per receipt); otherwise the open areas. bed (0: all) and za (none: all)
		/// filter them.
		/// </summary>
		public List<Bon> getListe(BereichArt art, int bed, bool bonFile, ZahlArt za)
		{
			if (!bonFile)
				return getBereiche(bed, art, false).FindAll(r => za == ZahlArt.none || za == ZahlArt.BAR || r.arrZahlArt[za] != 0);
			int tagEnde = Globals.StammDaten?.TagEnde ?? FileTagEnde;
			DateTime heute = GeschaeftsTag(DateTime.Now, tagEnde, false);
			List<Bon> ret = new List<Bon>();
			foreach (List<Bon> beleg in Belege(LeseBons(getFileName())))
			{
				Bon r = Belegzeile(beleg);
				if (r.bonArtAbr || r.Lagein) continue;
				if (r.Year > 0 && new DateTime(r.Year, r.Month, r.Day) != heute) continue;
				if (bed != 0 && r.Bediener != bed) continue;
				if (za != ZahlArt.none && r.zahlArt != za && r.arrZahlArt[za] == 0) continue;
				ret.Add(r);
			}
			return ret;
		}

		/// <summary>
		/// One list per area kind (index = BereichArt) with the open areas and their amounts, for
		/// the table plan and the area keys.
		/// </summary>
		public List<BereichBed>[] getAllBereichNum()
		{
			List<BereichBed>[] ret = new List<BereichBed>[Enum.GetValues(typeof(BereichArt)).Length];
			for (int i = 0; i < ret.Length; i++)
				ret[i] = new List<BereichBed>();
			BereichZeilen(LeseBons(getFileName())).ForEach(r =>
			{
				int i = (int)r.bereich.art;
				if (i >= 0 && i < ret.Length)
					ret[i].Add(new BereichBed() { bereich = r.bereich, strBetrag = helper.Ziff2Komm(r.Umsatz, ',') });
			});
			return ret;
		}

		/// <summary>
		/// Closes an open area at the day or month closing: its lines are booked as a cash receipt
		/// of waiter bed at sales point vk and printed; an area without sales is only removed.
		/// </summary>
		public static void BereichAbschliessen(Bereich b, int bed, int vk)
		{
			if (Globals.OffeneBons == null || Globals.BonDaten == null) return;
			BonListe l = new BonListe(Globals.OffeneBons.getByBereichNum(BereichStatus.List, b).Where(x => x.bonArt != Bon.BonArt.Leer));
			if (l.Find(x => x.IsArtikel) == null)
			{
				Globals.OffeneBons.getByBereichNum(BereichStatus.Remove, b);
				return;
			}
			l.ForEach(x => { x.VK_Stelle = vk; x.PL_NURSCHL = true; });
			l.AddEndbon(bed, -1, ZahlArt.BAR, "");
			l.ForEach(x => x.bonArt = Bon.BonArt.Normal);
			l.setNummer(b, true);
			l.Bediener = bed;
			SignaturRet ret = Globals.BonDaten.AddListe(l, l.HAUS ? BonArt.Haus : BonArt.Rechnung);
			if (!ret.success)
			{
				Log("FileBon.BereichAbschliessen({0}): {1}", b.Name, ret.Message);
				return;
			}
			Globals.OffeneBons.getByBereichNum(BereichStatus.Remove, b);
			Globals.bonDruck?.DruckBon(l);
		}

		/// <summary>
		/// This machine: an empty name, the computer's name, localhost or one of its addresses.
		/// </summary>
		public static bool IsLocalHost(string ws)
		{
			if (string.IsNullOrEmpty(ws)) return true;
			ws = ws.Trim();
			if (string.Equals(ws, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase)
				|| string.Equals(ws, Globals.MachinePC, StringComparison.InvariantCultureIgnoreCase)
				|| string.Equals(ws, "localhost", StringComparison.InvariantCultureIgnoreCase))
				return true;
			try
			{
				IPAddress ip;
				if (IPAddress.TryParse(ws, out ip))
					return IPAddress.IsLoopback(ip) || Dns.GetHostAddresses(Dns.GetHostName()).Contains(ip);
			}
			catch (Exception ex)
			{
				Log("FileBon.IsLocalHost({0}): {1}", ws, ex.Message);
			}
			return false;
		}
		#endregion
	}
}
