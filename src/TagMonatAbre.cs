using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Kassa
{
	/// <summary>
	/// Day and month closing (Z) and the X reports of the ABR key, the reports panel and AutoAbr.
	/// A closing reads the department report since the last closing, writes it to the month
	/// journal as a closing receipt (BonArt Tag, Monat or Kel) and prints it.
	/// </summary>
	public class TagMonatAbre
	{
		/// <summary>
		/// Modes of the ABR key, in the order of its mode list (src/KEY.cs).
		/// </summary>
		public enum ABR { Wechsel, Tag, Monat, TagDet, KelSpa, KelDet, TagSpa, TagLag, KelLag, ECR, Kel };

		/// <summary>Set while a closing runs; AutoAbr waits for it.</summary>
		public static volatile bool bIsAbrRunning;
		/// <summary>Owner of the messages (the main window).</summary>
		public static IWin32Window winParent;

		public static bool Abrechnen(ABR abr, AbrParam par)
		{
			if (bIsAbrRunning)
				return false;
			bIsAbrRunning = true;
			try
			{
				Globals.KassaLog.InfoFormat("TagMonatAbre.Abrechnen({0}) Bediener {1}", abr, par.nKellner);
				string strMonat = Globals.BonDaten.MonatFileName(Globals.StammDaten.TagEnde, Globals.StammDaten.TagEnde24h, DateTime.Now);
				if (!File.Exists(strMonat))
					strMonat = Globals.BonDaten.LastExistingMonth(false, "");
				AbrFilter filt = new AbrFilter();
				filt.strMonate = new string[] { strMonat };
				// A month closing takes the whole month file, the others start after the last closing.
				filt.bAbLetzterAbr = abr != ABR.Monat;
				filt.abrMode = abr;
				filt.nBediener = par.nKellner > 0 ? par.nKellner : 0;

				switch (abr)
				{
					case ABR.Tag:
					case ABR.Monat:
					case ABR.Kel:
						return Abschluss(abr, par, filt);
					case ABR.TagDet:
					case ABR.KelDet:
						return DruckDetail(filt, abr == ABR.TagDet ? "Tag - Detail" : "Bediener - Detail", false);
					case ABR.TagLag:
					case ABR.KelLag:
						if (Globals.IsLager() == LagerArt.kein)
							return false;
						if (Globals.IsLager() == LagerArt.verbrauch)
							return DruckDetail(filt, abr == ABR.TagLag ? "Tag - Lager" : "Bediener - Lager", true);
						filt.abrTyp = AbrTyp.LAGER;
						bool rc = false;
						List<LagerItem> lager = FileBon.getLagerList(filt, ref rc);
						lager.Insert(0, new LagerItem() { typ = LagerItem.Typ.Head, Name = abr == ABR.TagLag ? "Tag - Lager" : "Bediener - Lager" });
						Globals.bonDruck.DruckListeLager(lager);
						return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				Globals.KassaLog.ErrorFormat("TagMonatAbre.Abrechnen({0}) {1}\n{2}", abr, ex.Message, ex.StackTrace);
				if (par.bDialog)
					MyMessageBox.Show(winParent, "Abrechnung Fehler:\n" + ex.Message);
				return false;
			}
			finally
			{
				bIsAbrRunning = false;
			}
		}

		static bool DruckDetail(AbrFilter filt, string strTitel, bool bLager)
		{
			filt.abrTyp = bLager ? AbrTyp.LAGER : AbrTyp.DETAIL;
			bool bFehler = false;
			List<DetailItem> detail = FileBon.getDetailList(filt, ref bFehler);
			if (bFehler)
				return false;
			detail.Insert(0, new DetailItem() { typ = DetailItem.Typ.Head, Name = strTitel });
			Globals.bonDruck.DruckListeDet(detail);
			return true;
		}

		/// <summary>
		/// The Z closing: the department report since the last closing becomes one closing receipt
		/// in the month journal (with its own number from the counter "Tagesabschluss" or
		/// "Monatsabschluss"), then it is printed as the settings ask.
		/// </summary>
		static bool Abschluss(ABR abr, AbrParam par, AbrFilter filt)
		{
			StammSystem.Key key = abr == ABR.Monat ? StammSystem.Key.MonAbschluss : StammSystem.Key.TagAbschluss;
			StammSystem sys = par.Sys;
			if (sys == null || (sys.key != StammSystem.Key.TagAbschluss && sys.key != StammSystem.Key.MonAbschluss))
			{
				// A notice record (AbrUKHinweisTag/-Monat) is shown before the closing.
				if (par.bDialog && !string.IsNullOrEmpty(sys?.strValue)
					&& MyMessageBox.Show(winParent, sys.strValue, MessageBoxButtons.OKCancel) != DialogResult.OK)
					return false;
				sys = Globals.StammDaten.getStammSystem(key, false);
			}
			filt.abrTyp = AbrTyp.SPARTE;
			filt.bGutscheinDetail = sys.GutscheinDetail;
			BonListe bons = Globals.BonDaten.SpartenAbr(filt, true, abr == ABR.Monat, null);

			string strTitel = abr == ABR.Monat ? "Monatsabschluss" : abr == ABR.Kel ? "Bediener - Abschluss" : "Tagesabschluss";
			Bon.BonArt art = abr == ABR.Monat ? Bon.BonArt.Monat : abr == ABR.Kel ? Bon.BonArt.Kel : Bon.BonArt.Tag;
			int nBediener = par.nKellner > 0 ? par.nKellner : 0;
			Bon head = bons.Find(b => b.ZeileArt == Bon.Zeile.Head);
			if (head == null)
			{
				head = new Bon(art, Bon.Zeile.Head, strTitel, 0);
				bons.Insert(0, head);
			}
			head.Text = strTitel;
			if (par.nKellner < 0)
				bons.Insert(1, new Bon(art, Bon.Zeile.Info, string.Format("Abrechnung durch Bediener:\n{0} - {1}", -par.nKellner, Globals.StammDaten.getStammKellnerDisplay(-par.nKellner)), 0));

			// The lists printed with the closing are read before it is written: after it they
			// would start at the new closing and be empty.
			List<DetailItem> detail = null;
			List<BedienerItem> bedList = null;
			List<List<Bon>> kelSpa = new List<List<Bon>>();
			bool bFehler = false;
			bool bDruck = par.bAbrDru || sys.Abr_Druck;
			if (bDruck && sys.Abr_Detail)
			{
				filt.abrTyp = AbrTyp.DETAIL;
				detail = FileBon.getDetailList(filt, ref bFehler);
				if (!bFehler)
					detail.Insert(0, new DetailItem() { typ = DetailItem.Typ.Head, Name = strTitel + " - Detail" });
				else
					detail = null;
			}
			if (bDruck && (sys.Abr_KellAlle || sys.Abr_KellSpa) && abr != ABR.Kel)
			{
				bFehler = false;
				filt.abrTyp = AbrTyp.BEDIENER;
				bedList = FileBon.getBedienerList(filt, ref bFehler);
				if (!bFehler && sys.Abr_KellSpa)
				{
					bedList.FindAll(b => b.nBediener > 0).ForEach(b =>
					{
						AbrFilter kelFilt = new AbrFilter() { strMonate = filt.strMonate, bAbLetzterAbr = filt.bAbLetzterAbr, abrMode = abr, abrTyp = AbrTyp.SPARTE, nBediener = b.nBediener, bGutscheinDetail = sys.GutscheinDetail };
						BonListe spa = Globals.BonDaten.SpartenAbr(kelFilt, false, false, null);
						spa.Insert(0, new Bon(art, Bon.Zeile.Head, strTitel + " - Bediener", 0) { Bediener = b.nBediener });
						kelSpa.Add(spa.Bons);
					});
				}
				if (!bFehler && sys.Abr_KellAlle)
				{
					bedList.ForEach(b => b.Name = b.nBediener > 0 ? Globals.StammDaten.getStammKellnerDisplay(b.nBediener) : "--------");
					bedList.Insert(0, new BedienerItem() { typ = DetailItem.Typ.Head, Name = strTitel + " - Bediener" });
				}
				else
					bedList = null;
			}

			long nNummer = FileBon.NeueBelegNummer(BereichArt.BAR, strTitel, false);
			bons.ForEach(b =>
			{
				b.bonArt = art;
				b.ReNummer = (int)nNummer;
				b.BelegKreis = 0;
				b.Bediener = nBediener;
			});

			SignaturRet ret = Globals.BonDaten.AddListe(bons, FileBon.BonArt.NoSumm, false);
			if (ret != null && !ret.success)
			{
				Globals.KassaLog.ErrorFormat("TagMonatAbre {0}: {1}", strTitel, ret.ShortMessage);
				if (par.bDialog)
					MyMessageBox.Show(winParent, "Fehler beim Eintragen der Abrechnung:\n" + ret.ShortMessage);
				return false;
			}
			Globals.KassaLog.InfoFormat("TagMonatAbre {0} Nr. {1} geschrieben", strTitel, nNummer);

			// Backup of the master data folder, as the BACKUP key does it for a day or a month.
			if (sys.Abr_Backup)
			{
				string strPfad = abr == ABR.Monat ? (String.IsNullOrEmpty(Globals.iniVar.BackupPathMon) ? "BAK_MON" : Globals.iniVar.BackupPathMon)
					: (String.IsNullOrEmpty(Globals.iniVar.BackupPath) ? "BAK_TAG" : Globals.iniVar.BackupPath);
				string strZiel;
				if (DatenSicherung.CheckBackupPath(winParent, strPfad, par.bDialog, out strZiel))
					DatenSicherung.BackupAll(Globals.ActualStammPath, strZiel);
			}

			// Dispenser memories cleared, the closing exported as the department XML of the reports
			// panel, the terminal end-of-day run as the ABR key's mode ECR does it.
			if (sys.Abr_Schank)
				FileSchank.SchankLoeschen(nBediener);
			if (sys.Export_AfterExport)
			{
				Directory.CreateDirectory(Globals.StammDaten.ImportExportPfadLang);
				File.WriteAllText(Path.Combine(Globals.StammDaten.ImportExportPfadLang, string.Format("{0:yyyyMMdd}_{1}_{2}.xml", DateTime.Now, art, nNummer)),
					BonDruckXML.SpartenAbr2XML(bons, string.Format("{0:dd.MM.yyyy}", DateTime.Now), string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), 0));
			}
			if (sys.Abr_ECRAbre && winParent is MainForm main)
				main.Invoke((Func<bool>)(() => main.TASTE_TagMonatAbr(KEY.ID.ABR, ABR.ECR, 0)));

			// A closing whose sums are all zero prints only with Abr_NullBon; the department rows
			// print with Abr_Sparten, the receipt numbers with Abr_BonNum.
			if (!bDruck || (!sys.Abr_NullBon && bons.Bons.TrueForAll(b => b.ZeileArt != Bon.Zeile.SpaSum || b.Umsatz == 0)))
				return true;
			Globals.bonDruck.DruckListeSpa(bons.Bons.FindAll(b => (sys.Abr_Sparten || (b.ZeileArt != Bon.Zeile.SpaZeile && b.ZeileArt != Bon.Zeile.SpaKassa))
				&& (sys.Abr_BonNum || !b.Text.StartsWith("Beleg-Nr:"))));
			if (detail != null)
				Globals.bonDruck.DruckListeDet(detail);
			if (bedList != null)
				Globals.bonDruck.DruckListeBediener(bedList);
			kelSpa.ForEach(l => Globals.bonDruck.DruckListeSpa(l));
			return true;
		}
	}
}
