/*
 * Helper methods of the cash-register action class: staff permission checks for a bill or area,
 * collecting the distinct payment types in a bill list, printing bill lists, and appending a tip
 * line to a bill. The instance methods read shared state such as BedNum, bereich, BonList,
 * bTraining and nPreisEbene. The instance permission check writes its refusal text to DisplayR and
 * cancels an active split.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Kassa
{
	partial class KassaAktion
	{
		/// <summary>
		/// An empty staff member, a null-safe empty list, a list with owner 0 or a list owned by
		/// the same staff number all allow access. Otherwise access is refused only when the "own
		/// only" flag for the given area kind is set. Example: list owner 5, staff 7 with
		/// KB_NUREIGENE_TISCH on a Tisch area gives false.
		/// </summary>
		static bool darfBediener(BonListe bonList, StammBediener bediener, BereichArt bereichArt)
		{
			if (StammBediener.IsNullOrEmpty(bediener))
				return true;

			if(bonList != null)
			{
				if (bonList.Items.Count == 0)
					return true;

				int bedNummer = bonList.Bediener;
				if (bedNummer == 0)
					return true;

				if (bediener.Value == bedNummer)
					return true;
			}

			if( 
				(bereichArt == BereichArt.Tisch && bediener.KB_NUREIGENE_TISCH) ||
				(bereichArt == BereichArt.Kunde && bediener.KB_NUREIGENE_KUNDE) ||
				(bereichArt == BereichArt.Zimmer && bediener.KB_NUREIGENE_ZIMMER) ||
				(bereichArt == BereichArt.Auftrag && bediener.KB_NUREIGENE_AUFTR) )
  				return false;

			return true;
		}

		/// <summary>
		/// Fails when KB_TIZW is set and no area is selected, or when BonList's owner differs from
		/// BedNum and an own-only flag applies. KB_NUREIGENE_TIAB covers every area kind. Unlike
		/// the static overload, an empty list or owner 0 is not exempt.
		/// </summary>
		bool darfBediener(StammBediener bediener)
		{
			// prüfe ob bereich aktiviert ist fuer bediener
			bool bOK = true;
			if (StammBediener.IsNullOrEmpty(bediener))
				return true;

			if (bediener.KB_TIZW && bereich.IsEmpty)
			{
				DisplayR = "keine Bereich Nummer";
				bOK = false;
			}
			// zB. Tisch Element nr.5 wurde immer schon von bedienerA bedient
			// kein anderer Bediener kann bedient werden.
			else if (BonList.Bediener != BedNum)
			{
				if (bediener.KB_NUREIGENE_TIAB || 
					(bereich.art == BereichArt.Tisch && bediener.KB_NUREIGENE_TISCH) ||
					(bereich.art == BereichArt.Kunde && bediener.KB_NUREIGENE_KUNDE) ||
					(bereich.art == BereichArt.Zimmer && bediener.KB_NUREIGENE_ZIMMER) ||
					(bereich.art == BereichArt.Auftrag && bediener.KB_NUREIGENE_AUFTR) )
				{
					DisplayR = "Fremd " + Stamm.BereichName(bereich.art, true) + " nicht erlaubt";
					bOK = false;
				}
			}
			if (!bOK && bSplit)
				SplitCancel(true);
			return bOK;
		}

		/// <summary>
		/// Payment lines are matched by display text first, then by payment type number. Bill end
		/// lines (BonEinzel, BonEnde, BonKurz) use only the number. Entries already present with
		/// the same display and type are skipped, so the result keeps first-seen order without
		/// duplicates.
		/// </summary>
		List<StammZahlArt> zahlArtFromList(BonListe list)
		{
			List<StammZahlArt> zal = new List<StammZahlArt>();
			list.ForEach(b =>
			{
				if (b.ZeileArt == Bon.Zeile.ZahlArt)
				{

					// The full payment type list is fetched again for every payment line.
					var zahlList = Globals.StammDaten.getIStammDaten("ZahlArt").Cast<StammZahlArt>().ToList();

					StammZahlArt za = zahlList.Find( z => z.Display == b.Text);
					if (za == null)
						za = Globals.StammDaten.getStammZahlArt((int)b.zahlArt, false);
					if ( za != null &&  zal.Find(z => z.Display == za.Display && z.zahlArt == za.zahlArt) == null)
						zal.Add(za);
				}
				else if(b.ZeileArt == Bon.Zeile.BonEinzel || b.ZeileArt == Bon.Zeile.BonEnde || b.ZeileArt == Bon.Zeile.BonKurz)
				{
					var za = Globals.StammDaten.getStammZahlArt((int)b.zahlArt, false);
					if (za != null && zal.Find(z => z.Display == za.Display && z.zahlArt == za.zahlArt) == null)
						zal.Add(za);
				}
			});
			return zal;
		}
		
		/// <summary>
		/// With bKeinKueBon, only Gutschein and Kassa lines are printed, with no log entry.
		/// Otherwise the print list is logged and printed. Then a second list from
		/// getDruckListe(true, …) is numbered for the current area and printed as a copy. Each list
		/// is assigned to the current staff number before printing.
		/// </summary>
		void DruckBons( BonListe lst, bool bKeinKueBon, bool bGutschein)
		{
			string key = "Taste_Bar(" + Enum.GetName(typeof(KEY.ID), KeyID) + ")";
			BonListe drukLst = lst.getDruckListe(false, bGutschein);
			if (drukLst.Bediener != BedNum)
				drukLst.Bediener = BedNum;
			if(bKeinKueBon)
			{
				var bons = drukLst.FindAll(b => b.ZeileArt == Bon.Zeile.Gutschein || b.ZeileArt == Bon.Zeile.Kassa);
				if ((bons?.Count ?? 0) > 0)
				{
					Globals.bonDruck.DruckBon(bons, true);
				}
			}
			else
			{
				Globals.AktivLog.Write(logPlatz, VK, key, string.Format("Küchenbons drucken: {0} Positionen", drukLst.Count), BedNum, bereich.Name, null);
				Globals.bonDruck.DruckBon(drukLst, true);

				drukLst = lst.getDruckListe(true, bGutschein);
				if (drukLst.Bediener != BedNum)
					drukLst.Bediener = BedNum;
				drukLst.setNummer(bereich, false);

				Globals.AktivLog.Write(logPlatz, VK, key, string.Format("Küchenbons kopie: {0} Positionen", drukLst.Count), BedNum, bereich.Name, null);
				Globals.bonDruck.DruckBon(drukLst, true);
			}
		}


		/// <summary>
		/// If the PLU or its Sparte is missing, an error is logged and false is returned without
		/// touching bonList. Otherwise one Bar line of quantity 1 at nBetrag is appended. It takes
		/// the PLU's print flags, the Sparte's VAT, and the current area, staff, price level and
		/// training flag.
		/// </summary>
		bool AddTip(int nTipPLU, int nBetrag, string strLog, ref BonListe bonList)
		{
			StammPLU p = Globals.StammDaten.getStammPLU(nTipPLU, false, true);
			if (p == null)
			{
				Globals.KassaLog.Error(string.Format("{0}: ungültige TIP PLU {1}", strLog, nTipPLU));
				return false;
			}
			StammSparte s = Globals.StammDaten.getStammSparte(p?.nSparte ?? 0, false);
			if (s == null)
			{
				Globals.KassaLog.Error(string.Format("{0}: ungültige TIP Sparte {1} PLU = {2}", strLog, p?.nSparte ?? 0, nTipPLU));
				return false;
			}
			Globals.KassaLog.Debug(string.Format("{0}: TIP Betrag:{1} PLU = {2} \"{3}\" Sparte: {4} \"{5}\"",
				strLog, nECR_Tip, nTipPLU, p.Display, s.Value, s.Display));
			Bon nb = new Bon(p.Value, 1, false, nBetrag, s.mwstTyp, p.Display);
			nb.bonArt = Bon.BonArt.Bar;
			nb.ZeileArt = Bon.Zeile.BonZeile;
			nb.PL_NETTO = p.PL_NETTO;
			nb.Sparte = p.nSparte;
			nb.Barcode = p.Barcode;
			nb.TPLU_RC = true;

			nb.TRAIN_RC = bTraining;

			// The unit is copied only when the PLU has one and Globals.IsPlus() is true.
			if (p.Einheit.Length > 0 && Globals.IsPlus())
			{
				nb.TEINHEIT_RC = true;
				nb.Einheit = p.Einheit;
			}
			nb.MWST = s.nMWST;
			nb.PreisEbene = nPreisEbene;
			nb.bereich.Copy(bereich);
			nb.Bediener = BedNum;
			nb.BedienerBon = BedNum;
			nb.PL_BON = p.PL_BON;
			nb.PL_DRUCK_FL = p.PL_DRUCK_FL;
			nb.PL_EINZELN = p.PL_EINZELN;
			nb.TENDER_RC = p.PL_TENDER;
			bonList.Add(nb);
			return true;
		}


	}
}
