/*
 * Holds one waiter record of the master data: its switches in a 32-bit BitArray addressed through
 * KB_index, its default and last-used area, colours, PIN and counters. Default fills every field,
 * toCSV writes them in the column order of strCsvHead, and fromCSV reads them back in that same
 * order through the base class's CsvLeser, where an absent column keeps the value already there.
 * getDefaultBereich and setAktbereich work as a pair through bereichAkt and TiAkt, and bNurEigene
 * combines the own-bills switches for each kind of area.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Kassa {
/// <summary>
/// Each member's position is its bit number in Flags, and Flags is saved as a bit string in that
/// order, so inserting or reordering members shifts the meaning of every saved switch; the 29
/// members fit the 32 bits of Flags.
/// </summary>
public enum KB_index { KB_AKTBEREICH, KB_BEREICHLISTE, KB_BEREICH_SCHLIESSEN, KB_BONLISTE, KB_COLOR, KB_CRDZ, KB_DRUCK, KB_FREI, KB_HAUS, KB_HAUSENA,
    KB_LAGD, KB_LAGER, KB_NUREIGENE_AUFTR, KB_NUREIGENE_KUNDE, KB_NUREIGENE_TIAB, KB_NUREIGENE_TISCH, KB_NUREIGENE_ZIMMER, KB_NURVORH_TISCH,
    KB_OBER, KB_PIN, KB_PREISEBENE_FIX, KB_PREIS_BEHALTEN, KB_PREIS_EXKLUSIV, KB_PROG, KB_SCHANK_BURSCH, KB_SOFORTSTORNO, KB_STOR,
    KB_TAST_KONTEXT, KB_TIZW }

/// <summary>
/// Waiter / operator. Index is 0-based, Value the 1-based waiter number used on receipts and keys.
/// The default area is defBereich with the number DefNummer; the area left open at the last logout
/// is bereichAkt with the number TiAkt (KB_AKTBEREICH brings it back at the next login).
/// </summary>
public class StammBediener : StammBase {
    /// <summary>
    /// Stored by name in the AbrMode column; on reading, a name or number that is not a member
    /// keeps the current value.
    /// </summary>
    public enum ABR { Default, Normal, Aus, NurEigene, Tag, TagMon, alle }
    public enum DefArt { auto, defBereich }
    public enum SchlTyp { Normal, System, Abrechnung, CHEF }

    public const string strSection = "Bediener";
    /// <summary>
    /// The column order here, in toCSV and in fromCSV must agree. Several columns are named apart
    /// from their fields: Name is Display, KelPreis is PreisEbene, Bereich and Nummer are
    /// defBereich and DefNummer, and Farbe and FarbeFont are KelColor and KelFontColor.
    /// </summary>
    public const string strCsvHead = "Index;Enable;Value;Name;Flags;SchlTyp;KelPreis;Dienst;TiLow;TiHigh;TiAkt;Dallas;Bereich;Nummer;Farbe;BereichAkt;PIN;FarbeFont;LastBeleg;AbrMode";

    /// <summary>
    /// Default and Copy give this field a new array, and the KB_ properties index whatever array it
    /// holds at the time.
    /// </summary>
    public BitArray Flags = new BitArray(32);
    public string Display = "";
    public SchlTyp schlTyp;
    public int PreisEbene;
    public int Dienst;
    public int TiLow;
    public int TiHigh;
    /// <summary>
    /// Number of the area left open, kept as text; getDefaultBereich treats an empty value as no
    /// stored area.
    /// </summary>
    public string TiAkt = "";
    public string Dallas = "";
    public BereichArt defBereich;
    public int DefNummer;
    public Color KelColor = Color.LightGray;
    public BereichArt bereichAkt;
    public string PIN = "";
    public Color KelFontColor = Color.Black;
    public long LastBeleg;
    public ABR AbrMode;
    /// <summary>
    /// Not a CSV column; Default clears it, so LstDisplay falls back to Display until code sets it
    /// again.
    /// </summary>
    string _LstDisplay;

    /// <summary>
    /// Both constructors run Default, so the parameterless one gives index 0, which is waiter 1 and
    /// already exists.
    /// </summary>
    public StammBediener() { Default(0); }
    public StammBediener(int i) { Default(i); }

    public override int Max { get { return Stamm.MAXKEL; } }
    public override IStamm neu(int i) { return new StammBediener(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }

    /// <summary>
    /// Waiters 1 and 2 exist from the start, so a new till can log in.
    /// </summary>
    public override void Default(int i) {
        // A negative index is treated as 0, giving waiter 1.
        if(i < 0) i = 0;
        // A fresh array drops every switch left from earlier contents, so the five set at the end
        // of Default are the only ones on.
        Flags = new BitArray(32);
        _Index = i;
        _Value = i + 1;
        Enable = true;
        Exist = i < 2;
        Display = "Bediener " + _Value;
        _LstDisplay = null;
        schlTyp = SchlTyp.Normal;
        PreisEbene = 0;
        Dienst = 0;
        TiLow = 1;
        TiHigh = 9999;
        TiAkt = "";
        Dallas = "";
        defBereich = BereichArt.BAR;
        DefNummer = 0;
        KelColor = Color.LightGray;
        KelFontColor = Color.Black;
        bereichAkt = BereichArt.BAR;
        PIN = "";
        LastBeleg = 0;
        AbrMode = ABR.Default;
        // A row with a non-empty Flags column reads the switches from it; an empty or absent Flags
        // column keeps these five.
        KB_FREI = KB_STOR = KB_SOFORTSTORNO = KB_BONLISTE = KB_HAUSENA = true;
    }

    public override string toCSV() {
        // Values follow strCsvHead one to one, 20 in all; a value moved here without moving it in
        // the header and in fromCSV puts saved data into the wrong fields.
        return CsvZeile(_Index, Enable, _Value, Display, Flags, schlTyp, PreisEbene, Dienst, TiLow, TiHigh, TiAkt, Dallas, defBereich, DefNummer,
            KelColor, bereichAkt, PIN, KelFontColor, LastBeleg, AbrMode);
    }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        // Leser has already taken the Index column, or derived it from Value (Value 5 gives index
        // 4), and, when reading the own file, run Default. Each read below then falls back to the
        // default or, on import, to the current value.
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable);
        // Value is read on its own, so a file can give a waiter number other than Index + 1.
        _Value = r.Int(_Value);
        Display = r.Str(Display);
        Flags = r.Flags(Flags);
        schlTyp = r.Enum(schlTyp);
        PreisEbene = r.Int(PreisEbene);
        Dienst = r.Int(Dienst);
        TiLow = r.Int(TiLow);
        TiHigh = r.Int(TiHigh);
        TiAkt = r.Str(TiAkt);
        Dallas = r.Str(Dallas);
        defBereich = r.Enum(defBereich);
        DefNummer = r.Int(DefNummer);
        KelColor = r.Farbe(KelColor);
        bereichAkt = r.Enum(bereichAkt);
        PIN = r.Str(PIN);
        KelFontColor = r.Farbe(KelFontColor);
        LastBeleg = r.Long(LastBeleg);
        AbrMode = r.Enum(AbrMode);
        // Any row read marks the record as existing, including waiters from 3 on, which Default
        // leaves absent.
        Exist = true;
    }

    /// <summary>
    /// Name for lists; it is the name unless set apart.
    /// </summary>
    public string LstDisplay { get { return string.IsNullOrEmpty(_LstDisplay) ? Display : _LstDisplay; } set { _LstDisplay = value; } }

    /// <summary>
    /// A record that is present but not marked Exist counts like null, so table slots and failed
    /// lookups can be tested alike.
    /// </summary>
    public static bool IsNullOrEmpty(StammBediener b) {
        return b == null || !b.Exist;
    }

    /// <summary>
    /// defBereich gives the waiter's default area; auto gives the area left open at the last
    /// logout when KB_AKTBEREICH is set and one is stored, else the default area.
    /// </summary>
    public Bereich getDefaultBereich(DefArt art) {
        // Example: with KB_AKTBEREICH set, bereichAkt Tisch and TiAkt "12", auto gives Tisch 12.
        // With TiAkt empty, the switch off, or art defBereich, the result is defBereich with
        // DefNummer.
        if(art == DefArt.auto && KB_AKTBEREICH && !string.IsNullOrEmpty(TiAkt))
            return new Bereich(bereichAkt, TiAkt);
        return new Bereich(defBereich, DefNummer);
    }
    /// <summary>
    /// Stores the area the waiter leaves, for getDefaultBereich(auto).
    /// </summary>
    public void setAktbereich(Bereich b) {
        // Null stores BAR with no number. An empty area keeps its kind but clears TiAkt, so the
        // next getDefaultBereich(auto) falls back to the default area.
        bereichAkt = b == null ? BereichArt.BAR : b.art;
        TiAkt = b == null || b.IsEmpty ? "" : b.num;
    }
    /// <summary>
    /// True when the waiter may only see and take over his own bills in this kind of area.
    /// </summary>
    public bool bNurEigene(BereichArt art) {
        // KB_NUREIGENE_TIAB applies to every kind of area; each of the other four switches applies
        // only to its own kind, and kinds such as BAR are limited only through KB_NUREIGENE_TIAB.
        return KB_NUREIGENE_TIAB ||
            (art == BereichArt.Tisch && KB_NUREIGENE_TISCH) ||
            (art == BereichArt.Kunde && KB_NUREIGENE_KUNDE) ||
            (art == BereichArt.Zimmer && KB_NUREIGENE_ZIMMER) ||
            (art == BereichArt.Auftrag && KB_NUREIGENE_AUFTR);
    }

    #region Flags
    /// <summary>
    /// Each property reads or writes the bit at its KB_index position in the current Flags array.
    /// </summary>
    public bool KB_AKTBEREICH { get { return Flags[(int)KB_index.KB_AKTBEREICH]; } set { Flags[(int)KB_index.KB_AKTBEREICH] = value; } }
    public bool KB_BEREICHLISTE { get { return Flags[(int)KB_index.KB_BEREICHLISTE]; } set { Flags[(int)KB_index.KB_BEREICHLISTE] = value; } }
    public bool KB_BEREICH_SCHLIESSEN { get { return Flags[(int)KB_index.KB_BEREICH_SCHLIESSEN]; } set { Flags[(int)KB_index.KB_BEREICH_SCHLIESSEN] = value; } }
    public bool KB_BONLISTE { get { return Flags[(int)KB_index.KB_BONLISTE]; } set { Flags[(int)KB_index.KB_BONLISTE] = value; } }
    public bool KB_COLOR { get { return Flags[(int)KB_index.KB_COLOR]; } set { Flags[(int)KB_index.KB_COLOR] = value; } }
    public bool KB_CRDZ { get { return Flags[(int)KB_index.KB_CRDZ]; } set { Flags[(int)KB_index.KB_CRDZ] = value; } }
    public bool KB_DRUCK { get { return Flags[(int)KB_index.KB_DRUCK]; } set { Flags[(int)KB_index.KB_DRUCK] = value; } }
    public bool KB_FREI { get { return Flags[(int)KB_index.KB_FREI]; } set { Flags[(int)KB_index.KB_FREI] = value; } }
    public bool KB_HAUS { get { return Flags[(int)KB_index.KB_HAUS]; } set { Flags[(int)KB_index.KB_HAUS] = value; } }
    public bool KB_HAUSENA { get { return Flags[(int)KB_index.KB_HAUSENA]; } set { Flags[(int)KB_index.KB_HAUSENA] = value; } }
    public bool KB_LAGD { get { return Flags[(int)KB_index.KB_LAGD]; } set { Flags[(int)KB_index.KB_LAGD] = value; } }
    public bool KB_LAGER { get { return Flags[(int)KB_index.KB_LAGER]; } set { Flags[(int)KB_index.KB_LAGER] = value; } }
    public bool KB_NUREIGENE_AUFTR { get { return Flags[(int)KB_index.KB_NUREIGENE_AUFTR]; } set { Flags[(int)KB_index.KB_NUREIGENE_AUFTR] = value; } }
    public bool KB_NUREIGENE_KUNDE { get { return Flags[(int)KB_index.KB_NUREIGENE_KUNDE]; } set { Flags[(int)KB_index.KB_NUREIGENE_KUNDE] = value; } }
    public bool KB_NUREIGENE_TIAB { get { return Flags[(int)KB_index.KB_NUREIGENE_TIAB]; } set { Flags[(int)KB_index.KB_NUREIGENE_TIAB] = value; } }
    public bool KB_NUREIGENE_TISCH { get { return Flags[(int)KB_index.KB_NUREIGENE_TISCH]; } set { Flags[(int)KB_index.KB_NUREIGENE_TISCH] = value; } }
    public bool KB_NUREIGENE_ZIMMER { get { return Flags[(int)KB_index.KB_NUREIGENE_ZIMMER]; } set { Flags[(int)KB_index.KB_NUREIGENE_ZIMMER] = value; } }
    public bool KB_NURVORH_TISCH { get { return Flags[(int)KB_index.KB_NURVORH_TISCH]; } set { Flags[(int)KB_index.KB_NURVORH_TISCH] = value; } }
    public bool KB_OBER { get { return Flags[(int)KB_index.KB_OBER]; } set { Flags[(int)KB_index.KB_OBER] = value; } }
    public bool KB_PIN { get { return Flags[(int)KB_index.KB_PIN]; } set { Flags[(int)KB_index.KB_PIN] = value; } }
    public bool KB_PREISEBENE_FIX { get { return Flags[(int)KB_index.KB_PREISEBENE_FIX]; } set { Flags[(int)KB_index.KB_PREISEBENE_FIX] = value; } }
    public bool KB_PREIS_BEHALTEN { get { return Flags[(int)KB_index.KB_PREIS_BEHALTEN]; } set { Flags[(int)KB_index.KB_PREIS_BEHALTEN] = value; } }
    public bool KB_PREIS_EXKLUSIV { get { return Flags[(int)KB_index.KB_PREIS_EXKLUSIV]; } set { Flags[(int)KB_index.KB_PREIS_EXKLUSIV] = value; } }
    public bool KB_PROG { get { return Flags[(int)KB_index.KB_PROG]; } set { Flags[(int)KB_index.KB_PROG] = value; } }
    public bool KB_SCHANK_BURSCH { get { return Flags[(int)KB_index.KB_SCHANK_BURSCH]; } set { Flags[(int)KB_index.KB_SCHANK_BURSCH] = value; } }
    public bool KB_SOFORTSTORNO { get { return Flags[(int)KB_index.KB_SOFORTSTORNO]; } set { Flags[(int)KB_index.KB_SOFORTSTORNO] = value; } }
    public bool KB_STOR { get { return Flags[(int)KB_index.KB_STOR]; } set { Flags[(int)KB_index.KB_STOR] = value; } }
    public bool KB_TAST_KONTEXT { get { return Flags[(int)KB_index.KB_TAST_KONTEXT]; } set { Flags[(int)KB_index.KB_TAST_KONTEXT] = value; } }
    public bool KB_TIZW { get { return Flags[(int)KB_index.KB_TIZW]; } set { Flags[(int)KB_index.KB_TIZW] = value; } }
    #endregion
}
}
