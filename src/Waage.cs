using System;

namespace Kassa
{
	/// <summary>
	/// Scale labels: EAN-13 codes with an in-store prefix 2x (Barcode "interne Nummerierung"),
	/// "2f AAAAA WWWWW C": digit f says what the value field holds, AAAAA is the article (or, with
	/// ScannerSetup.IsSparte, the department), WWWWW the value, C the check digit.
	/// f = 0…7: weight in grams; f = 8 or 9: price in cents.
	/// </summary>
	public static class Waage
	{
		/// <summary>
		/// Decodes a scale label. nPlu or nSparte gets the article or department number (the other
		/// stays 0), nGewicht the weight in grams (the quantity in thousandths), nPreis the price in
		/// cents. False for anything that is not a valid scale label.
		/// For example "2800123004506" with PLU mapping gives PLU 123 and price 4,50.
		/// </summary>
		public static bool FromBarcode(ScannerSetup s, string strBarcode, out int nPlu, out int nSparte, out int nGewicht, out int nPreis)
		{
			nPlu = 0;
			nSparte = 0;
			nGewicht = 0;
			nPreis = 0;

			if (string.IsNullOrEmpty(strBarcode) || strBarcode.Length != 13 || strBarcode[0] != '2')
				return false;
			foreach (char c in strBarcode)
				if (c < '0' || c > '9')
					return false;
			if (Barcode.CheckDigit(strBarcode) != (strBarcode[12] & 0x0f))
				return false;

			int nArtikel = int.Parse(strBarcode.Substring(2, 5));
			int nWert = int.Parse(strBarcode.Substring(7, 5));

			if (strBarcode[1] >= '8')
				nPreis = nWert;
			else
				nGewicht = nWert;

			if (s != null && s.IsSparte)
				nSparte = nArtikel;
			else
				nPlu = nArtikel;
			return true;
		}

		/// <summary>
		/// Without a scanner setup nothing says how a label's number maps to an article, so only
		/// the label's amount is taken.
		/// </summary>
		public static bool NurPreis(ScannerSetup s)
		{
			return s == null;
		}
	}
}
