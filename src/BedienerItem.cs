using System;

namespace Kassa
{
	/// <summary>
	/// One row of the waiter report: a waiter's cash and non-cash turnover, kept apart for
	/// in-house, cancelled and training receipts, with the time of the waiter's last settlement.
	/// </summary>
	public class BedienerItem
	{
		public DetailItem.Typ typ;
		public int nBediener;
		public string Name = "";
		public long BarUmsatz;
		public long UnBarUmsatz;
		public bool KB_HAUS;
		public bool KB_STOR;
		public bool KB_TRAIN;
		public DateTime AbreZeit;

		public BedienerItem()
		{
			typ = DetailItem.Typ.Zeile;
		}

		/// <summary>
		/// A filter row showing the filter text.
		/// </summary>
		public BedienerItem(string strFilter)
		{
			typ = DetailItem.Typ.Filter;
			Name = strFilter ?? "";
		}

		public override string ToString()
		{
			return string.Format("{0} {1} {2}", nBediener, Name, helper.Ziff2Komm(BarUmsatz + UnBarUmsatz, ','));
		}
	}
}
