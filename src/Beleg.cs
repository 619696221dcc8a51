/*
 * Accumulates settlement figures over many documents. Each Add call takes the rows of one document
 * and, if a payment type passes the filter, adds its totals, tax items and payment types to the
 * running lists. Voucher and cash-in rows go to SumSonstige, rows flagged KEIN_RKSV_RC to
 * SumUnBar, and all others to SumRKSV. Tax items are routed to bar, invoice, delivery-note or
 * other lists. Work is done on local lists first and committed only after the filter check, so a
 * rejected document leaves the sums, counters and tax lists untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kassa {
	// ===================================================================================

	public class Beleg {
		/// <summary>
		/// Set only by Add in single-document mode.
		/// </summary>
		public Bon headBon = null;
		public Bon endBon = null;

		public ZahlArtItemList ZahlArten = null;
		public ZahlArtItemList ZahlArtTraining = null;
		public ZahlArtItemList ZahlArtHaus = null;

		public SteuerItemList SteuernBar = null;
		public SteuerItemList SteuernRechnung = null;
		public SteuerItemList SteuernSonstige = null;
		public SteuerItemList SteuernLieferschein = null;

		public List<Bon> Gutscheine = null;

		public BelegSumme SumRKSV = null;
		public BelegSumme SumUnBar = null;
		public BelegSumme SumSonstige = null;

		public int nBelege;
		public int nStoBelege;
		public Int64 nGegeben = 0;
		public Int64 nCashBack = 0;
		public Int64 nSumGutscheinVK = 0;

		/// <summary>
		/// Print selector: -2 or less takes every row, otherwise bon.CanPrint decides.
		/// </summary>
		public int nDru;
		/// <summary>
		/// Passed to Betrag and AddBetraege to choose net instead of gross amounts.
		/// </summary>
		public bool bNetto;

		public Beleg(int _nDru, bool _bNetto) {
			nDru = _nDru;
			bNetto = _bNetto;
			headBon = null;
			endBon = null;
			ZahlArten = new ZahlArtItemList();
			ZahlArtTraining = new ZahlArtItemList();
			ZahlArtHaus = new ZahlArtItemList();
			SteuernBar = new SteuerItemList();
			SteuernRechnung = new SteuerItemList();
			SteuernSonstige = new SteuerItemList();
			SteuernLieferschein = new SteuerItemList();
			Gutscheine = new List<Bon>();
			SumRKSV = new BelegSumme();
			SumUnBar = new BelegSumme();
			SumSonstige = new BelegSumme();
			nBelege = 0;
			nStoBelege = 0;
			nGegeben = 0;
			nCashBack = 0;
			nSumGutscheinVK = 0;
		}
		public Int64 nSumTotal {
			get {
				return SumRKSV.nSumTotal + SumUnBar.nSumTotal + SumSonstige.nSumTotal;
			}
		}
		/// <summary>
		/// Covers only ZahlArten; house and training payments sit in their own lists.
		/// </summary>
		public Int64 nSumZahlArt {
			get {
				return ZahlArten.Sum(z => z.Betrag);
			}
		}

		public bool Add(List<Bon> bonList, ZahlArt ZahlArtFilter, bool bEinzelbeleg) {
			// ZahlArt.none as filter accepts every document.
			bool bZahlArt = (ZahlArtFilter == ZahlArt.none);
			BelegSumme sumRksv = new BelegSumme();
			BelegSumme sumUnbar = new BelegSumme();
			BelegSumme sumsonst = new BelegSumme();

			ZahlArtItemList lokalZahlArten = new ZahlArtItemList();
			Int64 nSumZahlArten = 0;
			Int64 nSumMixZahlArt = 0;
			Int64 nSumGutschein = 0;
			Int64 nLokalGegeben = 0;
			Int64 nLokalCashBack = 0;
			List<KeyValuePair<SteuerItemList, SteuerItem>> lokalSteuern = new List<KeyValuePair<SteuerItemList, SteuerItem>>();
			// Head falls back to the end row, then to the first row; an empty list makes
			// bonList[0] throw.
			if (bEinzelbeleg) {
				endBon = bonList.Find(bon => bon.ZeileArt == Bon.Zeile.BonEinzel || bon.ZeileArt == Bon.Zeile.BonEnde || bon.ZeileArt == Bon.Zeile.BonKurz);
				headBon = bonList.Find(bon => bon.ZeileArt == Bon.Zeile.Head);
				if (headBon == null) {
					headBon = endBon != null ? endBon : bonList[0];
				}
			}
			if (ZahlArten == null) ZahlArten = new ZahlArtItemList();
			bool bStorno = false;
			bool bHaus = false;
			bool bTrain = false;

			for (int i = 0; i < bonList.Count; ++i) {
				Bon bon = bonList[i];
				if (bon.TSTOR_RC) bStorno = true;
				if (bon.THAUS_RC) bHaus = true;
				if (bon.TRAIN_RC) bTrain = true;
				// Article, text and special rows of bar or invoice/delivery-note documents, and
				// all list rows, count toward the paid amount; Gutschein and Kassa rows are summed
				// separately.
				if (bon.bonArt == Bon.BonArt.Liste || ((bon.Bar || bon.ReLs) && (bon.TPLU_RC || bon.TEXT_RC || bon.TSPA_RC))) {
					if (bon.ZeileArt == Bon.Zeile.Gutschein || bon.ZeileArt == Bon.Zeile.Kassa) {
						nSumGutschein += bon.Betrag(false);
					} else {
						nSumZahlArten += bon.Betrag(false);
					}
				}
				if (bon.ZeileArt == Bon.Zeile.Gegeben)  { nLokalGegeben += bon.Umsatz; }
				if (bon.ZeileArt == Bon.Zeile.CashBack) { nLokalCashBack += bon.Umsatz; }

				// Explicit payment rows are recorded as paid; single-document mode forces barTyp
				// to alle.
				if (bon.ZeileArt == Bon.Zeile.ZahlArt && bon.Betrag(false) != 0) {
					lokalZahlArten.AddItem(new ZahlArtItem(bon, false) { barTyp = bEinzelbeleg ? BarTyp.alle : bon.barTyp });
					nSumMixZahlArt += bon.Betrag(false);
				}
				// Sums and tax items are built only from rows selected by nDru.
				if (nDru <= -2 || bon.CanPrint(nDru)) {
					if (bon.TSPA_RC || bon.TPLU_RC || bon.TEXT_RC || bon.bonArt == Bon.BonArt.Liste) {
						if (bon.ZeileArt == Bon.Zeile.BonEnde | bon.ZeileArt == Bon.Zeile.Gutschein |
							bon.ZeileArt == Bon.Zeile.Kassa | bon.ZeileArt == Bon.Zeile.List | bon.IsZeile |
							bon.ZeileArt == Bon.Zeile.BonEinzel) {
							if (bon.GutKas) {
								sumsonst.AddBetraege(bon, bNetto);
							} else if (bon.KEIN_RKSV_RC) {
								sumUnbar.AddBetraege(bon, bNetto);
							} else {
								sumRksv.AddBetraege(bon, bNetto);
							}
							// House rows get no tax item; invoices and delivery notes have their
							// own tax lists only outside single-document mode.
							if (!bon.THAUS_RC) {
								if (bon.GutKas) {
									lokalSteuern.Add(new KeyValuePair<SteuerItemList, SteuerItem>(SteuernSonstige, new SteuerItem(bon)));
								} else if (bon.bonArt == Bon.BonArt.Rechnung && !bEinzelbeleg) {
									lokalSteuern.Add(new KeyValuePair<SteuerItemList, SteuerItem>(SteuernRechnung, new SteuerItem(bon)));
								} else if (bon.bonArt == Bon.BonArt.Lieferschein && !bEinzelbeleg) {
									lokalSteuern.Add(new KeyValuePair<SteuerItemList, SteuerItem>(SteuernLieferschein, new SteuerItem(bon)));
								} else {
									lokalSteuern.Add(new KeyValuePair<SteuerItemList, SteuerItem>(SteuernBar, new SteuerItem(bon)));
								}
							}
						}
					}
				}
			}
			// A flag found on any row is copied to every row, so the whole document counts as
			// storno, house or training.
			if ((bStorno || bHaus || bTrain)) {
				bonList.ForEach(b => {
					b.TSTOR_RC = bStorno;
					b.THAUS_RC = bHaus;
					b.TRAIN_RC = bTrain;
				});
			}
			if (!bHaus | bEinzelbeleg) {
				// The main payment type receives the rest not covered by explicit payment rows.
				// Example: rows 1000, no voucher, card row 300, so 700 goes to the document's own
				// payment type.
				Bon bon = bonList.Find(b => b.ZeileArt == Bon.Zeile.BonEinzel || b.ZeileArt == Bon.Zeile.BonEnde || b.ZeileArt == Bon.Zeile.BonKurz || b.ZeileArt == Bon.Zeile.Gutschein || b.ZeileArt == Bon.Zeile.Kassa);
				if (bon != null) {
					lokalZahlArten.AddItem(new ZahlArtItem(bon.zahlArt, bon.barTyp,
						nSumZahlArten + nSumGutschein - nSumMixZahlArt,
						bon.ZeileArt == Bon.Zeile.BonEnde ? bon.Text : ""));
				}
			}

			// The document passes if any of its payment types equals the filter.
			if (ZahlArtFilter != ZahlArt.none) {
				lokalZahlArten.ForEach(z => {
					if (z.zahlArt == ZahlArtFilter) {
						bZahlArt = true;
					}
				}
				);
			}

			// A rejected single document still gets a zero BAR entry so the list is never empty.
			if (!bZahlArt) {
				if (bEinzelbeleg) {
					ZahlArten.AddItem(new ZahlArtItem(ZahlArt.BAR, BarTyp.alle, 0, Enum.GetName(typeof(ZahlArt), ZahlArt.BAR)));
				}
				return false;
			}
			nGegeben += nLokalGegeben;
			nCashBack += nLokalCashBack;
			lokalSteuern.ForEach(s => s.Key.AddItem(s.Value));
			if (bEinzelbeleg) {
				if (lokalZahlArten.Find(b => b.zahlArt == ZahlArt.BAR) == null) {
					ZahlArten.AddItem(new ZahlArtItem(ZahlArt.BAR, BarTyp.alle, 0, Enum.GetName(typeof(ZahlArt), ZahlArt.BAR)));
				}
			}
			// Normal documents, and every single document, feed ZahlArten and voucher sales; a
			// document that is both house and training lands in both special lists.
			if ((!bHaus && !bTrain) | bEinzelbeleg) {
				nSumGutscheinVK += nSumGutschein;
				lokalZahlArten.ForEach(z => {
					ZahlArten.AddItem(z);
				});
			}
			if (bHaus) {
				lokalZahlArten.ForEach(z => {
					ZahlArtHaus.AddItem(z);
				});
			}
			if (bTrain) {
				lokalZahlArten.ForEach(z => {
					ZahlArtTraining.AddItem(z);
				});
			}
			SumRKSV.Add(sumRksv);
			SumUnBar.Add(sumUnbar);
			SumSonstige.Add(sumsonst);
			// Storno documents are counted apart from normal ones.
			if (bStorno) {
				nStoBelege++;
			} else {
				nBelege++;
			}
			return true;
		}

	}
}
