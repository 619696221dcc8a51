using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// Dispenser framing (SchankProt), LSV2 decoding and the scale-label rules.
	/// </summary>
	public class DevicesTests
	{
		[Fact]
		public void Schank_Rahmen_STX_Nutzdaten_ETX_und_XOR_Pruefsumme()
		{
			Assert.Equal(new byte[] { 0x02, (byte)'0', (byte)'0', (byte)'0', (byte)'7', 0x03, 0x04 }, SchankProt.Frame("0007"));
		}

		[Fact]
		public void SESAM_Bon_der_Schank_wird_als_Artikel_mit_Stueckzahl_gelesen()
		{
			// Same layout as FileSchank.addLast(Bon) for SESAM: node, 07, flags (3 = PLU), waiter,
			// department, table, count, PLU, amount.
			string strBon = string.Format("{0:X02}07{1:X08}{2:000}{3:000}{4:00000}{5}{6:00000}{7}", 0, 3, 5, 1, 0, "00002", 12, "00000700");

			Assert.True(SchankProt.ParseBuchung(StammSchank.Prot.SESAM, strBon, out int nPlu, out ArtikelArt art, out int nStk));
			Assert.Equal(12, nPlu);
			Assert.Equal(2, nStk);
			Assert.Equal(ArtikelArt.PLU, art);

			Assert.True(SchankProt.ParseBuchung(StammSchank.Prot.TBT, "P 012,3", out nPlu, out art, out nStk));
			Assert.Equal(12, nPlu);
			Assert.Equal(3, nStk);
			Assert.False(SchankProt.ParseBuchung(StammSchank.Prot.TBT, "P 012,x", out nPlu, out art, out nStk));
		}

		[Fact]
		public void LSV2_Tischanfrage_wird_erkannt_und_dekodiert()
		{
			LSV2.Init();
			LSV2 msg = LSV2.FromLSV2("12:00:00 < STX 00091000500000042 ETX");

			LSV2_Tia tia = Assert.IsType<LSV2_Tia>(msg);
			Assert.Equal(5, tia.nKel);
			Assert.Equal(42, tia.nTisch);
			Assert.True(tia.IsTisch(42));
			Assert.False(tia.IsKel(6));
		}

		[Fact]
		public void Waagen_Etikett_liefert_Preis_oder_Gewicht_nur_mit_gueltiger_Pruefziffer()
		{
			ScannerSetup plu = new ScannerSetup();

			Assert.True(Waage.FromBarcode(plu, "2800123004507", out int nPlu, out int nSparte, out int nGewicht, out int nPreis));
			Assert.Equal(123, nPlu);
			Assert.Equal(450, nPreis);
			Assert.Equal(0, nGewicht);

			Assert.True(Waage.FromBarcode(new ScannerSetup { IsSparte = true }, "2100042012509", out nPlu, out nSparte, out nGewicht, out nPreis));
			Assert.Equal(42, nSparte);
			Assert.Equal(0, nPlu);
			Assert.Equal(1250, nGewicht);

			Assert.False(Waage.FromBarcode(plu, "2800123004508", out nPlu, out nSparte, out nGewicht, out nPreis));
			Assert.False(Waage.FromBarcode(plu, "4006381333931", out nPlu, out nSparte, out nGewicht, out nPreis));
		}
	}
}
