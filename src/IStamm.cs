/*
 * Contract for records that are created by index, compared through IComparable, copied, and
 * converted to and from CSV rows.
 */
using System;

namespace Kassa
{
	public interface IStamm : IComparable
	{
		IStamm neu(int _Index);

		bool Exist { get; set; }
		bool Enable { get; set; }
		int Index { get; set; }
		int Value { get; set; }
		int Min { get; }
		int Max { get; }

		void Default(int n);
		string Section(LayoutFilter filt);

		bool bLayout { get; }
		bool bLocalFile { get; }

		string CsvHead { get; }
		string CsvHeadKurz { get; }
		string CsvFlagHead { get; }

		string toCSV();
		string toCSVKurz();
		/// <summary>
		/// fromCSV reads the fields starting at off; ind defaults to null, so callers may omit the
		/// column mapping.
		/// </summary>
		void fromCSV(string[] str, int off, int[] ind = null);
		void Copy(IStamm other);
	}
}
