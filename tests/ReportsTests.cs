using System;
using System.Linq;
using Xunit;

namespace Kassa.Tests
{
	public class ReportsTests
	{
		static Bon Zeile(ZahlArt za, string text, long betrag)
		{
			return new Bon(Bon.BonArt.Bar, Bon.Zeile.ZahlArt, text, betrag) { zahlArt = za };
		}

		[Fact]
		public void Zahlarten_werden_je_Art_summiert_Gutscheine_einzeln()
		{
			BonListe liste = new BonListe();
			liste.Add(Zeile(ZahlArt.BAR, "Bar", 1000));
			liste.Add(Zeile(ZahlArt.KARTE, "Karte", 500));
			liste.Add(Zeile(ZahlArt.KARTE, "Karte", 250));
			liste.Add(Zeile(ZahlArt.KARTE, "Karte", 0));
			liste.Add(Zeile(ZahlArt.GUTSCHEIN, "Gutschein <12/10,00>", 1000));
			liste.Add(Zeile(ZahlArt.GUTSCHEIN, "Gutschein <13/5,00>", 500));

			AbrSparte.prepareDruckZahlarten(liste, true, out SteuerItemList ste, out ZahlArtItemList za, out ZahlArtItemList gut);

			Assert.Equal(new[] { ZahlArt.BAR, ZahlArt.KARTE, ZahlArt.GUTSCHEIN }, za.Select(z => z.zahlArt).ToArray());
			Assert.Equal(750, za.Single(z => z.zahlArt == ZahlArt.KARTE).Betrag);
			Assert.Equal("Gutschein", za.Single(z => z.zahlArt == ZahlArt.GUTSCHEIN).Text);
			Assert.Equal(1500, za.Single(z => z.zahlArt == ZahlArt.GUTSCHEIN).Betrag);
			Assert.Equal(2, gut.Count);
			Assert.Empty(ste);
		}

		[Fact]
		public void Steuerzeilen_je_Satz_und_Zahlart()
		{
			BonListe liste = new BonListe();
			liste.Add(new Bon(Bon.BonArt.Bar, Bon.Zeile.SpaSteuer, "", 1200) { MWST = 2000, mwstTyp = MwstTyp.Normal });
			liste.Add(new Bon(Bon.BonArt.Bar, Bon.Zeile.SpaSteuer, "", 1200) { MWST = 2000, mwstTyp = MwstTyp.Normal });
			liste.Add(new Bon(Bon.BonArt.Bar, Bon.Zeile.SpaSteuer, "", 1100) { MWST = 1000, mwstTyp = MwstTyp.Normal, barTyp = BarTyp.UNBAR });

			AbrSparte.prepareDruckZahlarten(liste, false, out SteuerItemList ste, out ZahlArtItemList za, out ZahlArtItemList gut);

			Assert.Equal(2, ste.Count);
			SteuerItem bar = ste.Single(s => s.barTyp == BarTyp.BAR);
			Assert.Equal(2400, bar.Brutto);
			Assert.Equal(2000, bar.Netto);
			Assert.Equal(1000, ste.Single(s => s.barTyp == BarTyp.UNBAR).Netto);
		}

		[Fact]
		public void Filter_Belegart_Zahlart_Bar_und_Text()
		{
			AbrFilter f = new AbrFilter();
			Bon verkauf = new Bon(Bon.BonArt.Bar, Bon.Zeile.BonEnde, "Schnitzel groß", 1000) { zahlArt = ZahlArt.BAR };
			Bon storno = new Bon(verkauf) { TSTOR_RC = true };
			Bon karte = new Bon(verkauf) { zahlArt = ZahlArt.KARTE };
			Assert.False(f.IsFilter());
			Assert.True(f.IsBon(storno));

			f.bStorno = false;
			f.zahlArt = ZahlArt.BAR;
			Assert.True(f.IsFilter());
			Assert.True(f.IsBon(verkauf));
			Assert.False(f.IsBon(storno));
			Assert.False(f.IsBon(karte));

			f.Init();
			f.strWildcard = "schnitzel*";
			Assert.True(f.IsBon(karte));
			f.strWildcard = "pommes";
			Assert.False(f.IsBon(karte));
		}

		[Fact]
		public void Filter_Tage_und_Zeit_ueber_Mitternacht()
		{
			AbrFilter f = new AbrFilter();
			Bon spaet = new Bon() { Year = 2024, Month = 3, Day = 5, BelegDatumUhrzeit = new DateTime(2024, 3, 5, 23, 30, 0) };
			Bon mittag = new Bon() { Year = 2024, Month = 3, Day = 6, BelegDatumUhrzeit = new DateTime(2024, 3, 6, 12, 0, 0) };

			f.abrMode = TagMonatAbre.ABR.Tag;
			f.DateSet(2024, 3, 5);
			Assert.True(f.IsTag(spaet));
			Assert.False(f.IsTag(mittag));

			f.DateClr();
			f.ZeitVon = new DateTime(2024, 1, 1, 22, 0, 0);
			f.ZeitBis = new DateTime(2024, 1, 1, 2, 0, 0);
			Assert.True(f.IsTag(spaet));
			Assert.False(f.IsTag(mittag));
			Assert.Equal("Filter Zeit: 22:00 - 02:00", f.getFilterText(AbrFilter.FilterText.Zeit));
		}
	}
}
