/*
 * Describes an article of the till and moves it to and from a CSV row: its prices on four levels,
 * credit slots, barcode, unit and 32 switch bits. Default(i) gives article number i+1 with level 1
 * priced 0 and the other levels set to KEIN_WERT. fromCSV reads the row in header order, and toCSV
 * writes it back in the same order. The price helpers share one test, HatPreis, which treats an
 * out-of-range level like a level without a price. Enable is bit PL_ENA of Flags, so the Flags
 * column and the Enable column must be applied in a fixed order.
 */
using System;
using System.Collections;

namespace Kassa {
/// <summary>
/// Bit positions of StammPLU.Flags; PL_BON and PL_DR1..PL_DR10 sit on the bits of the SESAM
/// PLUDEF flags (0x00200000..0x80000000), so PL_DRUCK_FL is the printer mask of the receipt line.
/// </summary>
public enum PL_index { PL_ENA, PL_FPR, PL_PR2, PL_PR4, PL_STK3KOM, PL_BetragZWANG, PL_EINZELN, PL_FREITXT, PL_LAGER_EIN, PL_NAME_GROSS,
    /// <summary>
    /// PL_ENA..PL_TENDER take bits 0..16, and bits 17..20 have no name. PL_BON is bit 21 and
    /// PL_DR1..PL_DR10 are bits 22..31, the top of the 32-bit Flags.
    /// </summary>
    PL_NETTO, PL_NichtAufRechnung, PL_PRSNEG, PL_RAB, PL_SCHANK, PL_STKNEG, PL_TENDER,
    PL_BON = 21, PL_DR1 = 22, PL_DR2, PL_DR3, PL_DR4, PL_DR5, PL_DR6, PL_DR7, PL_DR8, PL_DR9, PL_DR10 }

/// <summary>
/// Article (PLU). Index is 0-based, Value the 1-based article number. Four price levels in cents;
/// a level without a price holds KEIN_WERT. Up to four credit slots book further articles
/// (CredPlu) with a quantity factor (CredStk) on a dispenser (CredSchank, 1-based).
/// </summary>
public class StammPLU : StammBase {
    public const string strSection = "PLU";
    public const string strCsvHead = "Index;Enable;Value;Name;Preis1;Preis2;Preis3;Preis4;Warengruppe;Sparte;CockTail;ConvPlu;CredStk1;Credit1;CredStk2;Credit2;CredStk3;Credit3;CredStk4;Credit4;Barcode;Einheit;Menge;Nachfolge;SeiteNachfolge;Flags;EK_Preis;Schank1;Schank2;Schank3;Schank4";

    /// <summary>
    /// 32 bits, so that PL_DR10 at bit 31 fits; bit 0 holds the Enable state.
    /// </summary>
    public BitArray Flags = new BitArray(32);
    public string Display = "";
    /// <summary>
    /// Index 0 is level 1, also reachable as nPreis1.
    /// </summary>
    public int[] Preis = new int[4];
    public int nWarenGruppe;
    public int nSparte;
    /// <summary>
    /// CredPlu, CredStk and CredSchank are parallel: slot k uses element k of each.
    /// </summary>
    public int[] CredPlu = new int[4];
    public int[] CredStk = new int[4];
    public int[] CredSchank = new int[4];
    public string Barcode = "";
    public string Einheit = "";
    public int DefMenge;
    public int nPluNachfolge;
    public int nSeiteNachfolge;
    /// <summary>
    /// These only carry their columns from fromCSV to toCSV; nothing else in this class reads them.
    /// </summary>
    int nCockTail;
    int nConvPlu;
    int nEKPreis;

    public StammPLU() { Default(0); }
    public StammPLU(int i) { Default(i); }

    /// <summary>
    /// Enable has no field of its own. It is bit PL_ENA of Flags, so replacing Flags also replaces
    /// Enable.
    /// </summary>
    public override bool Enable { get { return PL_ENA; } set { PL_ENA = value; } }
    /// <summary>
    /// Max is MAXPLU itself, whereas the device records use their limit minus one.
    /// </summary>
    public override int Max { get { return Stamm.MAXPLU; } }
    public override IStamm neu(int i) { return new StammPLU(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }
    /// <summary>
    /// Short form for the partial export: number, name, prices, department and barcode.
    /// </summary>
    public override string CsvHeadKurz { get { return "Index;Enable;Value;Name;Preis1;Preis2;Preis3;Preis4;Sparte;Barcode"; } }

    public override void Default(int i) {
        if(i < 0) i = 0;
        // Flags is renewed before Enable is set; in the other order, the new array would drop the
        // Enable bit.
        Flags = new BitArray(32);
        _Index = i;
        _Value = i + 1;
        Enable = true;
        Exist = false;
        Display = "PLU " + _Value;
        // Level 1 starts at price 0, which counts as a price, while levels 2..4 have none.
        Preis = new int[] { 0, KEIN_WERT, KEIN_WERT, KEIN_WERT };
        nWarenGruppe = 0;
        nSparte = 0;
        CredPlu = new int[4];
        CredStk = new int[4];
        CredSchank = new int[4];
        Barcode = "";
        Einheit = "";
        DefMenge = 0;
        nPluNachfolge = 0;
        nSeiteNachfolge = 0;
        nCockTail = nConvPlu = nEKPreis = 0;
    }

    /// <summary>
    /// A level without a price is written as an empty column.
    /// </summary>
    static string strPreis(int p) { return p == KEIN_WERT ? "" : helper.Ziff2Komm(p, ','); }

    public override string toCSV() {
        // Each credit slot writes its quantity before its article, as in CredStk1;Credit1. The
        // dispenser numbers follow at the end, after EK_Preis.
        return CsvZeile(_Index, Enable, _Value, Display, strPreis(Preis[0]), strPreis(Preis[1]), strPreis(Preis[2]), strPreis(Preis[3]),
            nWarenGruppe, nSparte, nCockTail, nConvPlu, CredStk[0], CredPlu[0], CredStk[1], CredPlu[1], CredStk[2], CredPlu[2], CredStk[3], CredPlu[3],
            Barcode, Einheit, DefMenge, nPluNachfolge, nSeiteNachfolge, Flags, helper.Ziff2Komm(nEKPreis, ','),
            CredSchank[0], CredSchank[1], CredSchank[2], CredSchank[3]);
    }
    public override string toCSVKurz() {
        return CsvZeile(_Index, Enable, _Value, Display, strPreis(Preis[0]), strPreis(Preis[1]), strPreis(Preis[2]), strPreis(Preis[3]), nSparte, Barcode);
    }
    /// <summary>
    /// An empty price column means the level has no price.
    /// </summary>
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        // Enable is held in a local first, because the Flags column read further down replaces the
        // whole BitArray, bit PL_ENA included; the value is set back afterwards.
        bool bEna = r.Bool(Enable);
        _Value = r.Int(_Value);
        Display = r.Str(Display);
        // Prices are parsed with r.Komm. The fallback passed is KEIN_WERT when r.Has(0) is true,
        // and the stored price otherwise.
        for(int i = 0; i < 4; i++) Preis[i] = r.Komm(r.Has(0) ? KEIN_WERT : Preis[i]);
        nWarenGruppe = r.Int(nWarenGruppe);
        nSparte = r.Int(nSparte);
        nCockTail = r.Int(nCockTail);
        nConvPlu = r.Int(nConvPlu);
        for(int i = 0; i < 4; i++) {
            CredStk[i] = r.Int(CredStk[i]);
            CredPlu[i] = r.Int(CredPlu[i]);
        }
        Barcode = r.Str(Barcode);
        Einheit = r.Str(Einheit);
        DefMenge = r.Int(DefMenge);
        nPluNachfolge = r.Int(nPluNachfolge);
        nSeiteNachfolge = r.Int(nSeiteNachfolge);
        // From here on, Enable reflects bit 0 of the Flags column until bEna is applied below.
        Flags = r.Flags(Flags);
        nEKPreis = r.Komm(nEKPreis);
        for(int i = 0; i < 4; i++) CredSchank[i] = r.Int(CredSchank[i]);
        // Applying bEna last lets the Enable column win over bit 0 of the Flags column.
        Enable = bEna;
        // Names longer than Stamm.TEXTLEN are cut to that length.
        if(Display.Length > Stamm.TEXTLEN) Display = Display.Substring(0, Stamm.TEXTLEN);
        Exist = true;
    }

    #region Preise
    public int nPreis1 { get { return Preis[0]; } set { Preis[0] = value; } }
    public int nPreis2 { get { return Preis[1]; } set { Preis[1] = value; } }
    public int nPreis3 { get { return Preis[2]; } set { Preis[2] = value; } }
    public int nPreis4 { get { return Preis[3]; } set { Preis[3] = value; } }

    /// <summary>
    /// A level outside 0..3, or one holding KEIN_WERT, counts as having no price, while a price of
    /// 0 counts as a price.
    /// </summary>
    bool HatPreis(int nPreisEbene) { return nPreisEbene >= 0 && nPreisEbene < Preis.Length && Preis[nPreisEbene] != KEIN_WERT; }

    /// <summary>
    /// The price of the level, or KEIN_WERT (-9999999) when the level has none.
    /// </summary>
    public int getPreis(int nPreisEbene) { return HatPreis(nPreisEbene) ? Preis[nPreisEbene] : KEIN_WERT; }

    /// <summary>
    /// The level itself when it has a price, else the first level with a price, else -1.
    /// </summary>
    public int TryPreisEbene(int nPreisEbene) {
        // Example with Preis = {KEIN_WERT, 350, KEIN_WERT, 400}: TryPreisEbene(3) returns 3, while
        // TryPreisEbene(2) and TryPreisEbene(7) both fall back to level index 1.
        if(HatPreis(nPreisEbene)) return nPreisEbene;
        getFirstPreis(out int pe);
        return pe;
    }

    /// <summary>
    /// The price of the first level that has one and that level; KEIN_WERT and -1 when none has.
    /// </summary>
    public int getFirstPreis(out int nPreisEbene) {
        // Scans levels from 0 upward. The loop variable is the out value, so on a hit it already
        // names the level; with the example above it returns 350 and level 1.
        for(nPreisEbene = 0; nPreisEbene < Preis.Length; nPreisEbene++)
            if(HatPreis(nPreisEbene)) return Preis[nPreisEbene];
        // The loop ended at 4 without a hit, so the level is reset to -1.
        nPreisEbene = -1;
        return KEIN_WERT;
    }
    #endregion

    /// <summary>
    /// Name for lists: the line breaks ('?') of the key text become blanks.
    /// </summary>
    public string LstDisplay { get { return Display.Replace('?', ' ').Replace("  ", " ").Trim(); } }
    /// <summary>
    /// The article books credits when one of its slots has a quantity.
    /// </summary>
    public bool IsCredit { get { return Array.Exists(CredStk, s => s > 0); } }

    #region Flags
    /// <summary>
    /// Each switch below reads and writes one Flags bit at its PL_index position; PL_ENA also backs
    /// Enable.
    /// </summary>
    public bool PL_ENA { get { return Flags[(int)PL_index.PL_ENA]; } set { Flags[(int)PL_index.PL_ENA] = value; } }
    public bool PL_FPR { get { return Flags[(int)PL_index.PL_FPR]; } set { Flags[(int)PL_index.PL_FPR] = value; } }
    public bool PL_PR2 { get { return Flags[(int)PL_index.PL_PR2]; } set { Flags[(int)PL_index.PL_PR2] = value; } }
    public bool PL_PR4 { get { return Flags[(int)PL_index.PL_PR4]; } set { Flags[(int)PL_index.PL_PR4] = value; } }
    public bool PL_STK3KOM { get { return Flags[(int)PL_index.PL_STK3KOM]; } set { Flags[(int)PL_index.PL_STK3KOM] = value; } }
    public bool PL_BetragZWANG { get { return Flags[(int)PL_index.PL_BetragZWANG]; } set { Flags[(int)PL_index.PL_BetragZWANG] = value; } }
    public bool PL_EINZELN { get { return Flags[(int)PL_index.PL_EINZELN]; } set { Flags[(int)PL_index.PL_EINZELN] = value; } }
    public bool PL_FREITXT { get { return Flags[(int)PL_index.PL_FREITXT]; } set { Flags[(int)PL_index.PL_FREITXT] = value; } }
    public bool PL_LAGER_EIN { get { return Flags[(int)PL_index.PL_LAGER_EIN]; } set { Flags[(int)PL_index.PL_LAGER_EIN] = value; } }
    public bool PL_NAME_GROSS { get { return Flags[(int)PL_index.PL_NAME_GROSS]; } set { Flags[(int)PL_index.PL_NAME_GROSS] = value; } }
    public bool PL_NETTO { get { return Flags[(int)PL_index.PL_NETTO]; } set { Flags[(int)PL_index.PL_NETTO] = value; } }
    public bool PL_NichtAufRechnung { get { return Flags[(int)PL_index.PL_NichtAufRechnung]; } set { Flags[(int)PL_index.PL_NichtAufRechnung] = value; } }
    public bool PL_PRSNEG { get { return Flags[(int)PL_index.PL_PRSNEG]; } set { Flags[(int)PL_index.PL_PRSNEG] = value; } }
    public bool PL_RAB { get { return Flags[(int)PL_index.PL_RAB]; } set { Flags[(int)PL_index.PL_RAB] = value; } }
    public bool PL_SCHANK { get { return Flags[(int)PL_index.PL_SCHANK]; } set { Flags[(int)PL_index.PL_SCHANK] = value; } }
    public bool PL_STKNEG { get { return Flags[(int)PL_index.PL_STKNEG]; } set { Flags[(int)PL_index.PL_STKNEG] = value; } }
    public bool PL_TENDER { get { return Flags[(int)PL_index.PL_TENDER]; } set { Flags[(int)PL_index.PL_TENDER] = value; } }
    public bool PL_BON { get { return Flags[(int)PL_index.PL_BON]; } set { Flags[(int)PL_index.PL_BON] = value; } }
    public bool PL_DR1 { get { return Flags[(int)PL_index.PL_DR1]; } set { Flags[(int)PL_index.PL_DR1] = value; } }
    public bool PL_DR2 { get { return Flags[(int)PL_index.PL_DR2]; } set { Flags[(int)PL_index.PL_DR2] = value; } }
    public bool PL_DR3 { get { return Flags[(int)PL_index.PL_DR3]; } set { Flags[(int)PL_index.PL_DR3] = value; } }
    public bool PL_DR4 { get { return Flags[(int)PL_index.PL_DR4]; } set { Flags[(int)PL_index.PL_DR4] = value; } }
    public bool PL_DR5 { get { return Flags[(int)PL_index.PL_DR5]; } set { Flags[(int)PL_index.PL_DR5] = value; } }
    public bool PL_DR6 { get { return Flags[(int)PL_index.PL_DR6]; } set { Flags[(int)PL_index.PL_DR6] = value; } }
    public bool PL_DR7 { get { return Flags[(int)PL_index.PL_DR7]; } set { Flags[(int)PL_index.PL_DR7] = value; } }
    public bool PL_DR8 { get { return Flags[(int)PL_index.PL_DR8]; } set { Flags[(int)PL_index.PL_DR8] = value; } }
    public bool PL_DR9 { get { return Flags[(int)PL_index.PL_DR9]; } set { Flags[(int)PL_index.PL_DR9] = value; } }
    public bool PL_DR10 { get { return Flags[(int)PL_index.PL_DR10]; } set { Flags[(int)PL_index.PL_DR10] = value; } }

    /// <summary>
    /// Printer mask: each printer bit keeps its position, printer 1 = 0x00400000.
    /// </summary>
    public uint PL_DRUCK_FL {
        // Collects PL_DR1..PL_DR10 at their own bit positions 22..31, leaving PL_BON and every
        // other bit out. Example: PL_DR1 and PL_DR3 set give 0x00400000 | 0x01000000 = 0x01400000,
        // and PL_DR10 alone gives 0x80000000.
        get {
            uint flags = 0;
            for(int i = 0; i < 10; ++i)
                if(Flags[(int)PL_index.PL_DR1 + i])
                    flags |= 1u << ((int)PL_index.PL_DR1 + i);
            return flags;
        }
    }
    #endregion
}
}
