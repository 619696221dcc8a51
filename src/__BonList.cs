/*
 * Collects VAT totals per tax group. Each SteuerItem keeps a net part and a gross part for one
 * rate and type, and derives net, gross and tax on demand through helper conversions.
 * SteuerItemList.AddItem merges items sharing type, rate and payment kind, and Sum hands each
 * item's total with its type to a BetragArr. A separate constructor carries preformatted text that
 * the str properties return unchanged.
 */
using System;
using System.Collections.Generic;


namespace Kassa
{
    public class SteuerItem : IComparable, IEquatable<SteuerItem>
    {
        public int MWST;
        public MwstTyp Typ;
        /// <summary>
        /// Net and gross inputs are accumulated separately, so each part is converted only once, on
        /// its running total, when read.
        /// </summary>
        long m_Netto, m_Brutto;
        public BarTyp barTyp;
        public bool bHeader;
        public bool bString;

        /// <summary>
        /// Each derived figure combines both parts; for example, Netto is the net part plus the
        /// gross part converted by helper.toNetto at rate MWST.
        /// </summary>
        public long Netto   { get { return m_Netto + helper.toNetto (m_Brutto, MWST); } }
        public long Brutto  { get { return helper.toBrutto(m_Netto, MWST) + m_Brutto; } }
        public long Steuer  { get { return helper.MWST(m_Netto, MWST,true) + helper.MWST(m_Brutto,MWST,false); } }

        /// <summary>
        /// Any value other than UNBAR and SONSTIGE is shown as bar.
        /// </summary>
        public String strBarTyp   { get { if (barTyp==Kassa.BarTyp.UNBAR) return "unbar"; if (barTyp==Kassa.BarTyp.SONSTIGE) return "sonstige"; return "bar"; } }
        public SteuerItem()
        {
            MWST = 0;
            Typ = MwstTyp.Normal;
            m_Netto = 0;
            m_Brutto = 0;
            barTyp = BarTyp.BAR;
        }

        public SteuerItem(int _MWST, MwstTyp _Typ, long _Betrag, bool _bNetto)
        {
            barTyp = BarTyp.BAR;
            MWST = _MWST;
            Typ = _Typ;
            long l = helper.MWST(_Betrag, MWST, _bNetto);
            if (_bNetto==true) m_Netto = _Betrag;
            else m_Brutto = _Betrag;
        }

        String m_strTyp;
        String m_strMWST;
        String m_strNetto;
        String m_strSteuer;
        String m_strBrutto;
        /// <summary>
        /// Builds a display-only item: bString makes the str properties return these texts, while
        /// the numeric fields stay at their defaults and Netto, Brutto and Steuer do not reflect
        /// the texts.
        /// </summary>
        public SteuerItem(string _strTyp, string _strMWST, string _strNetto, string _strSteuer, string _strBrutto)
        {
            bString=true;

            this.m_strTyp=_strTyp;
            this.m_strMWST=_strMWST;
            this.m_strNetto=_strNetto;
            this.m_strSteuer=_strSteuer;
            this.m_strBrutto=_strBrutto;
        }
        public String strTyp   { get { if (! bString) return TypString; else return this.m_strTyp;    } }
        public String strMWST  { get { if (! bString) return helper.Ziff2Komm(MWST,',')+"%";  else return this.m_strMWST;  } }
        public String strNetto { get { if (! bString) return helper.Ziff2Komm(Netto,',')+"€";  else return this.m_strNetto; } }
        public String strSteuer{ get { if (! bString) return helper.Ziff2Komm(Steuer,',')+"€";  else return this.m_strSteuer;} }
        public String strBrutto{ get { if (! bString) return helper.Ziff2Komm(Brutto,',')+"€"; else return this.m_strBrutto; } }

        /// <summary>
        /// Kassa and Gutschein bons are booked as SONSTIGE, all others as BAR; the bon's amount
        /// goes into the net or gross part according to its PL_NETTO flag.
        /// </summary>
        public SteuerItem(Bon b)
        {
            barTyp = BarTyp.BAR;
            if (b.bonArt==Bon.BonArt.Kassa || b.bonArt==Bon.BonArt.Gutschein )
                barTyp=BarTyp.SONSTIGE;

            MWST = b.MWST;
            Typ = b.mwstTyp;

            long l = b.BetragPreis(b.PL_NETTO);

            if (b.PL_NETTO==true) m_Netto = l;
            else m_Brutto = l;
        }

        /// <summary>
        /// Sums both parts without checking rate or type; AddItem calls it only for an item that
        /// Equals the target.
        /// </summary>
        public void Add(SteuerItem item)
        {
            m_Netto += item.m_Netto;
            m_Brutto += item.m_Brutto;
        }


        public int TypValue { get { return (int) Typ ;} }
        /// <summary>
        /// Builds a letter from the enum's numeric value: 0 gives A, 1 gives B.
        /// </summary>
        public String TypString { get { return ((char)('A'+(int)Typ)).ToString();} }
        /// <summary>
        /// Sorts by type ascending, then by rate descending. barTyp is ignored here although Equals
        /// uses it, so items differing only in barTyp compare as 0. other must be a SteuerItem or
        /// the cast throws.
        /// </summary>
        public int CompareTo(object other) 
        {
            if ((int)Typ < (int)((SteuerItem)other).Typ  ) return -1; else
            if ((int)Typ > (int)((SteuerItem)other).Typ  ) return  1; else

            if (MWST < ((SteuerItem)other).MWST) return  1; else
            if (MWST > ((SteuerItem)other).MWST) return -1; else

            return 0;
        }

        public bool Equals(SteuerItem other)
        {
            return Typ == other.Typ && MWST==other.MWST && barTyp==other.barTyp;
        }
    }

    public class SteuerItemList : List<SteuerItem>
    {
        /// <summary>
        /// When an equal item exists, the amounts are merged into it and the passed object is not
        /// stored; otherwise the passed object itself is kept, so later merges change it.
        /// </summary>
        public void AddItem(SteuerItem steItem)
        {
            SteuerItem si = Find (delegate(SteuerItem s) { return s.Equals(steItem); } );
            if (si != null)
                si.Add(steItem);
            else
                Add(steItem);
        }
        
        /// <summary>
        /// Items with the same Typ but a different rate or payment kind each pass their own total
        /// to BetragArr.Add.
        /// </summary>
        public BetragArr Sum(bool bNetto)
        {
            BetragArr nRet=new BetragArr();

            ForEach (delegate(SteuerItem s) { nRet.Add(s.Typ, bNetto ? s.Netto : s.Brutto); } );

            return nRet;
        }

    }
}
