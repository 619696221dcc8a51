/*
 * Checks that PLU_Nummer gives the five digits before a valid EAN-13 check digit, and 0 when the
 * check digit is wrong.
 */
using Xunit;

namespace Kassa.Tests
{
	public class BarcodeTests
	{
		[Fact]
		public void PLU_Nummer_liest_die_Nummer_nur_bei_gueltiger_Pruefziffer()
		{
			Assert.Equal(33393, Barcode.PLU_Nummer("4006381333931", 5));
			Assert.Equal(0, Barcode.PLU_Nummer("4006381333932", 5));
		}
	}
}
