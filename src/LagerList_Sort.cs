/*
 * Orders LagerItem entries for list sorting: nulls first, then Filter-typed items, then optionally
 * by date, then by PLU number, or by name with PLU number as tie-breaker.
 */
using System;
using System.Collections.Generic;

namespace Kassa
{
    public class LagerList_Sort : IComparer<LagerItem>
    {
        public enum Sort {PLU,NAME};
        public bool bAscending = true;
        public bool bTaeglich = false;
        public Sort sort = Sort.PLU;

        public int Compare(LagerItem x, LagerItem y)
        {
            // Descending order is produced by swapping the operands, so nulls and Filter items
            // also move to the end instead of the start.
            LagerItem a = bAscending ? x : y;
            LagerItem b = bAscending ? y : x;
            if (a == null)
            {
                if (b != null) return -1;
                else return 0;
            }
            if (b == null) return 1;

            if (a.typ == LagerItem.Typ.Filter) return b.typ == LagerItem.Typ.Filter ? 0 : -1;
            if (b.typ == LagerItem.Typ.Filter) return 1;

            // With bTaeglich set, items are grouped by Year, Month and Day before the chosen key
            // is applied.
            if (bTaeglich)
            {
                if (a.Year != b.Year) return a.Year - b.Year;
                if (a.Month != b.Month) return a.Month - b.Month;
                if (a.Day != b.Day) return a.Day - b.Day;
            }

            if (sort == Sort.PLU)
            {
                if (a.PluNummer != b.PluNummer) return a.PluNummer - b.PluNummer;
            }

            if (sort == Sort.NAME )
            {
                int cmp = a.Name.CompareTo(b.Name);
                if (cmp != 0) return cmp;
                // Equal names are ordered by PluNummer.
                if (a.PluNummer != b.PluNummer) return a.PluNummer - b.PluNummer;
            }

            return 0;
        }
    }
}
