/*
 * Defines the master record for a department ("Sparte"), with a 32-bit flag set and a semicolon
 * CSV form, plus parsers from text to enums and a static class of limits, labels and a key-file
 * search. Default seeds a record from its index. fromCSV maps columns through an offset array, and
 * when no array is given it resets the record to Default first. toCSV writes the same ten columns
 * in the order of strCsvHead, and Copy duplicates a record including its own Flags array. When
 * fromCSV gets no offset array, it builds a static column map once and every instance then shares
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;


namespace Kassa {
/// <summary>
/// Bit positions of StammSparte.Flags; SP_BON and SP_DR1..SP_DR10 sit on the bits of the SESAM
/// SPADEF flags (0x00200000..0x80000000), the printer mask of the receipt line.
/// </summary>
public enum SP_index { SP_ENA, SP_KEINE_RKSV, SP_KEINE_RKSV2, SP_BETRAG_NEG, SP_Frei, SP_Nummern, SP_AutoNum, SP_Export, SP_NETTO, SP_NAME_GROSS, SP_BON = 21, SP_DR1 = 22, SP_DR2, SP_DR3, SP_DR4, SP_DR5, SP_DR6, SP_DR7, SP_DR8, SP_DR9, SP_DR10 }

/// <summary>
/// Records sort by Index alone through CompareTo, so two records with equal Index compare as equal
/// whatever their other fields hold.
/// </summary>
public class StammSparte : IStamm, System.IComparable {
    public enum BarTyp {
        BAR,
        GUTSCHEIN,
        KASSA
    }

    public const string strSection = "Sparte";
    public const string strCsvHead = "Index;Enable;Value;Flags;MWST;BEDG;ALKST;GEST;MWST_TYP;Name";
    public const string strFlagHead = "";
    /// <summary>
    /// The argument is cast to IStamm, so an object of another type throws InvalidCastException and
    /// null throws NullReferenceException.
    /// </summary>
    public int CompareTo(object other) {
        if(Index < ((IStamm)other).Index) return -1;
        if(Index > ((IStamm)other).Index) return 1;
        return 0;
    }
    public IStamm neu(int _Index) {
        return new StammSparte(_Index);
    }
    /// <summary>
    /// Column offsets for strCsvHead, built on the first fromCSV call that passes a null offset
    /// array and then reused by every instance.
    /// </summary>
    static int[] HeadInd = null;
    public bool Exist   { get; set; }

    bool _Enable;
    /// <summary>
    /// The setter writes the value into both _Enable and the SP_ENA bit. Default and fromCSV assign
    /// _Enable directly, which leaves SP_ENA as it was.
    /// </summary>
    public bool Enable  { get { return _Enable; } set { SP_ENA = _Enable = value; } }

    public int Min      { get { return 0; } }
    /// <summary>
    /// Matches Stamm.MAXSPARTE.
    /// </summary>
    public int Max      { get { return 240; } }

    int _Value;
    int _Index;
    /// <summary>
    /// The setter discards its value, so Index changes only through Default, fromCSV or Copy.
    /// </summary>
    public int Index    { get { return _Index; } set { } }
    public int Value    { get { return _Value; } set { _Value = value; } }

    /// <summary>
    /// Only the local filter yields a section name; any other filter gets null.
    /// </summary>
    public string Section(LayoutFilter filt) { if(filt == LayoutFilter.local) return strSection; return null; }

    public bool bLayout { get { return false; } }
    public bool bLocalFile { get { return false; } }
    public string CsvHead       { get { return strCsvHead; } }
    public string CsvHeadKurz   { get { return strCsvHead; } }
    public string CsvFlagHead   { get { return strFlagHead; } }
    public string toCSVKurz()   { return toCSV(); }

    /// <summary>
    /// Negative indexes are clamped to 0. For example, i = 0 gives Value 1, display "Sparte 1",
    /// nMWST 2000, enabled and Exist. i = 1 differs only in nMWST 1000. i = 7 gives disabled, nMWST
    /// 0, mwstTyp numeric 3 and Exist false. All 32 flags start cleared, so SP_ENA is false even
    /// when _Enable is true.
    /// </summary>
    public void Default(int i) {
        if(i < 0) i = 0;
        Flags = new BitArray(32);
        Flags.SetAll(false);
        _Enable = i < 5;
        _Index  = i;
        _Value  = i + 1;
        strDisplay = "Sparte " + _Value;
        nMWST = (i == 0 ? 2000 : (i == 1 ? 1000 : 0));
        nBEDG = (0);
        nALKST = (0);
        nGEST = (0);
        mwstTyp = (MwstTyp)(i < 5 ? 0 : 3);
        Exist = i < 5;

    }
    /// <summary>
    /// Column order must match strCsvHead, because fromCSV with the default map reads positions by
    /// that header.
    /// </summary>
    public string toCSV() {
        return string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9}"
            , _Index
            , _Enable
            , _Value
            , helper.BitArray(Flags)
            , helper.Ziff2Komm(nMWST, ',')
            , helper.Ziff2Komm(nBEDG, ',')
            , helper.Ziff2Komm(nALKST, ',')
            , helper.Ziff2Komm(nGEST, ',')
            , Enum.GetName(typeof(MwstTyp), mwstTyp)
            , strDisplay
        );
    }
    /// <summary>
    /// str is the split row and off is the first slot in ind to use. ind maps each column to a
    /// position in str, with negative meaning absent. With a null ind the record is reset by
    /// Default; with a given ind, columns that are absent keep their current values, except the
    /// ones with explicit fallbacks below.
    /// </summary>
    public void fromCSV(string[] str, int off, int[] ind) {
        bool bDef = ind == null;
        if(ind == null) {
            if(HeadInd == null) CSV.CSV_offsets(CsvHead, CsvHead, out HeadInd);
            ind = HeadInd;
        }
        int z = 0;
        // z comes from the Index column, with 0 as the fallback. In this branch only Default, when
        // run, applies z to _Index.
        if(ind[off] >= 0) {
            if(str.Length > ind[off]) z = helper.Ziff(str[ind[off]], 0);
        } else if(ind[off + 2] >= 0) {// bei fromNative
            if(str.Length > ind[off + 2]) z = helper.Ziff(str[ind[off + 2]], 0);
            if(z > 0) {
                z--;
                _Index = z;
            }
        }
        ++off;
        // Default has to run after z is known, so the reset uses this row's index rather than 0.
        if(bDef) Default(z);
        // After Enable, off is stepped twice so that the Value column is skipped. _Value is never
        // read from the row and keeps its Default or earlier value.
        if(ind[off] >= 0 && str.Length > ind[off]) _Enable = CSV.Bool(str[ind[off]], _Enable); ++off; ++off; // Value
        // Flags are parsed to the current length. Without a Flags column the Enable setter sets
        // both _Enable and SP_ENA, and SP_BON is set too.
        if(ind[off] >= 0 && str.Length > ind[off]) Flags = helper.BitArray(str[ind[off]], Flags.Length); else { Enable = true; SP_BON = true; } ++off;

        // A missing MWST column forces 2000, even when the record was not reset by Default.
        if(ind[off] >= 0 && str.Length > ind[off]) nMWST = helper.Ziff2Komm(str[ind[off]]); else { nMWST = 2000; } ++off;
        if(ind[off] >= 0 && str.Length > ind[off]) nBEDG = helper.Ziff2Komm(str[ind[off]]); ++off;
        if(ind[off] >= 0 && str.Length > ind[off]) nALKST = helper.Ziff2Komm(str[ind[off]]); ++off;
        if(ind[off] >= 0 && str.Length > ind[off]) nGEST = helper.Ziff2Komm(str[ind[off]]); ++off;
        // A missing column resets mwstTyp to Normal rather than keeping the earlier value.
        if(ind[off] >= 0 && str.Length > ind[off]) mwstTyp = parseEnum.mwstTyp(str[ind[off]]); else { mwstTyp = MwstTyp.Normal; } ++off;
        if(ind[off] >= 0 && str.Length > ind[off]) strDisplay = helper.Str(str[ind[off]]); ++off;
        // Names are cut to 50 characters, the same as Stamm.TEXTLEN.
        if(strDisplay.Length > 50) strDisplay = strDisplay.Substring(0, 50);
        // Every row that reaches this point marks the record as existing, even when most of its
        // columns were missing.
        Exist = true;
    }
    /// <summary>
    /// Passing something other than a StammSparte gives null from the as-cast, and the next line
    /// then throws.
    /// </summary>
    public void Copy(IStamm o) {
        StammSparte s = o as StammSparte;
        Exist = s.Exist;
        _Index = s._Index;
        _Enable = s._Enable;
        _Value = s._Value;
        // A fresh BitArray is built so that later flag changes on either record don't affect the
        // other.
        Flags = new BitArray(s.Flags);

        nMWST = s.nMWST;
        nBEDG = s.nBEDG;
        nALKST = s.nALKST;
        nGEST = s.nGEST;
        mwstTyp = s.mwstTyp;
        strDisplay = s.strDisplay;
    }

    #region Flags

    /// <summary>
    /// Each flag property reads or writes the single bit of Flags at its SP_index position. The two
    /// KEINE_RKSV bits are private and are reached only through SP_BARTYP.
    /// </summary>
    public bool SP_ENA { get { return Flags[(int)SP_index.SP_ENA]; } set { Flags[(int)SP_index.SP_ENA] = value; } }
    bool SP_KEINE_RKSV { get { return Flags[(int)SP_index.SP_KEINE_RKSV]; } set { Flags[(int)SP_index.SP_KEINE_RKSV] = value; } }
    bool SP_KEINE_RKSV2 { get { return Flags[(int)SP_index.SP_KEINE_RKSV2]; } set { Flags[(int)SP_index.SP_KEINE_RKSV2] = value; } }
    public bool SP_BETRAG_NEG { get { return Flags[(int)SP_index.SP_BETRAG_NEG]; } set { Flags[(int)SP_index.SP_BETRAG_NEG] = value; } }
    public bool SP_Frei { get { return Flags[(int)SP_index.SP_Frei]; } set { Flags[(int)SP_index.SP_Frei] = value; } }
    public bool SP_Nummern { get { return Flags[(int)SP_index.SP_Nummern]; } set { Flags[(int)SP_index.SP_Nummern] = value; } }
    public bool SP_AutoNum { get { return Flags[(int)SP_index.SP_AutoNum]; } set { Flags[(int)SP_index.SP_AutoNum] = value; } }
    public bool SP_Export { get { return Flags[(int)SP_index.SP_Export]; } set { Flags[(int)SP_index.SP_Export] = value; } }
    public bool SP_NETTO { get { return Flags[(int)SP_index.SP_NETTO]; } set { Flags[(int)SP_index.SP_NETTO] = value; } }
    public bool SP_NAME_GROSS { get { return Flags[(int)SP_index.SP_NAME_GROSS]; } set { Flags[(int)SP_index.SP_NAME_GROSS] = value; } }
    public bool SP_BON { get { return Flags[(int)SP_index.SP_BON]; } set { Flags[(int)SP_index.SP_BON] = value; } }
    public bool SP_DR1 { get { return Flags[(int)SP_index.SP_DR1]; } set { Flags[(int)SP_index.SP_DR1] = value; } }
    public bool SP_DR2 { get { return Flags[(int)SP_index.SP_DR2]; } set { Flags[(int)SP_index.SP_DR2] = value; } }
    public bool SP_DR3 { get { return Flags[(int)SP_index.SP_DR3]; } set { Flags[(int)SP_index.SP_DR3] = value; } }
    public bool SP_DR4 { get { return Flags[(int)SP_index.SP_DR4]; } set { Flags[(int)SP_index.SP_DR4] = value; } }
    public bool SP_DR5 { get { return Flags[(int)SP_index.SP_DR5]; } set { Flags[(int)SP_index.SP_DR5] = value; } }
    public bool SP_DR6 { get { return Flags[(int)SP_index.SP_DR6]; } set { Flags[(int)SP_index.SP_DR6] = value; } }
    public bool SP_DR7 { get { return Flags[(int)SP_index.SP_DR7]; } set { Flags[(int)SP_index.SP_DR7] = value; } }
    public bool SP_DR8 { get { return Flags[(int)SP_index.SP_DR8]; } set { Flags[(int)SP_index.SP_DR8] = value; } }
    public bool SP_DR9 { get { return Flags[(int)SP_index.SP_DR9]; } set { Flags[(int)SP_index.SP_DR9] = value; } }
    public bool SP_DR10 { get { return Flags[(int)SP_index.SP_DR10]; } set { Flags[(int)SP_index.SP_DR10] = value; } }

    /// <summary>
    /// Gathers the ten printer bits at their own positions, 22 to 31. For example, SP_DR1 and
    /// SP_DR3 set gives (1 &lt;&lt; 22) | (1 &lt;&lt; 24) = 0x01400000. SP_DR10 yields 0x80000000,
    /// which fits because the mask is unsigned. The SP_BON bit, 21, is not included.
    /// </summary>
    public uint SP_DRUCK_FL {
        get {
            // Druckerflags
            uint flags = 0;
            for(int i = 0; i < 10; ++i) {
                if(Flags[(int)SP_index.SP_DR1 + i])
                    flags |= 1u << ((int)SP_index.SP_DR1 + i);
            }
            return flags;
        }
    }

    /// <summary>
    /// Two bits encode three types: neither set is BAR, the first alone is GUTSCHEIN, both set is
    /// KASSA. The second bit alone still reads as BAR, because the getter tests the first bit
    /// before it.
    /// </summary>
    public BarTyp SP_BARTYP {
        get {
            if(SP_KEINE_RKSV) {
                if(SP_KEINE_RKSV2) return BarTyp.KASSA;
                return BarTyp.GUTSCHEIN;
            }
            return BarTyp.BAR;
        }
        set {
            switch(value) {
                case BarTyp.BAR:
                    SP_KEINE_RKSV = false;
                    SP_KEINE_RKSV2 = false;
                    break;
                case BarTyp.GUTSCHEIN:
                    SP_KEINE_RKSV = true;
                    SP_KEINE_RKSV2 = false;
                    break;
                case BarTyp.KASSA:
                    SP_KEINE_RKSV = true;
                    SP_KEINE_RKSV2 = true;
                    break;
            }
        }
    }
    #endregion

    public int nMWST;
    public int nBEDG;
    public int nGEST;
    public int nALKST;
    public MwstTyp mwstTyp;
    /// <summary>
    /// Default, fromCSV and Copy replace this array, so a reference held from earlier may no longer
    /// be the record's flags.
    /// </summary>
    public BitArray Flags;
    string strDisplay;
    /// <summary>
    /// Bezeichnung der Sparte.
    /// </summary>
    public string Display { get { return strDisplay; } set { strDisplay = value; } }

    /// <summary>
    /// Both constructors run Default, so Flags and strDisplay are set before any other member is
    /// used.
    /// </summary>
    public StammSparte() {
        Default(0);
    }
    public StammSparte(int s) {
        Default(s);
    }
}

public static class parseEnum
{
    /// <summary>
    /// Accepts a member name in any case or its digit, 0 to 4. Any other text, including an empty
    /// string, falls back to Normal, and a null string throws on Equals.
    /// </summary>
    public static MwstTyp mwstTyp(string str)
    {
        if(str.Equals("Normal", StringComparison.CurrentCultureIgnoreCase) || str == "0")
            return MwstTyp.Normal;
        if(str.Equals("Erm1", StringComparison.CurrentCultureIgnoreCase) || str == "1")
            return MwstTyp.Erm1;
        if(str.Equals("Erm2", StringComparison.CurrentCultureIgnoreCase) || str == "2")
            return MwstTyp.Erm2;
        if(str.Equals("Null", StringComparison.CurrentCultureIgnoreCase) || str == "3")
            return MwstTyp.Null;
        if(str.Equals("Besonders", StringComparison.CurrentCultureIgnoreCase) || str == "4")
            return MwstTyp.Besonders;
        return MwstTyp.Normal;
    }

    /// <summary>
    /// Alle Zahlarten, für Übersetzung in Stamm: Zahlart=Bar, Karte, etc.
    /// </summary>
    public static ZahlArt zahlArt(string strName)
    {
        // Names match case-insensitively, and "LIEFER" is accepted as an alias. An unknown name
        // returns BAR instead of failing.
        if(strName.Equals("BAR", StringComparison.CurrentCultureIgnoreCase))
        {
            return ZahlArt.BAR;
        }
        if(strName.Equals("KARTE", StringComparison.CurrentCultureIgnoreCase))
        {
            return ZahlArt.KARTE;
        }
        if(strName.Equals("BANKCARD", StringComparison.CurrentCultureIgnoreCase))
        {
            return ZahlArt.BANKCARD;
        }
        if(strName.Equals("CREDITCARD", StringComparison.CurrentCultureIgnoreCase))
        {
            return ZahlArt.CREDITCARD;
        }
        if(strName.Equals("GUTSCHEIN", StringComparison.CurrentCultureIgnoreCase))
        {
            return ZahlArt.GUTSCHEIN;
        }
        if(strName.Equals("EINLADUNG", StringComparison.CurrentCultureIgnoreCase))
        {
            return ZahlArt.EINLADUNG;
        }
        if(strName.Equals("RECHNUNG", StringComparison.CurrentCultureIgnoreCase))
        {
            return ZahlArt.RECHNUNG;
        }
        if(strName.Equals("LIEFERSCHEIN", StringComparison.CurrentCultureIgnoreCase))
        {
            return ZahlArt.LIEFERSCHEIN;
        }
        if(strName.Equals("LIEFER", StringComparison.CurrentCultureIgnoreCase))// in Zahlelsen (Zuwenig) wurde dieser Wert für LIEFERSCHEIN verwendet
        {
            return ZahlArt.LIEFERSCHEIN;
        }
        return ZahlArt.BAR;  // None; weil lesen der zahlarten.csv (Config)
    }

    /// <summary>
    /// Same scheme as zahlArt: case-insensitive names with "Liefer" as an alias, and BAR for
    /// anything unknown.
    /// </summary>
    public static BereichArt bereichArt(string str)
    {
        if(str.Equals("BAR", StringComparison.CurrentCultureIgnoreCase))
        {
            return BereichArt.BAR;
        }
        if(str.Equals("Tisch", StringComparison.CurrentCultureIgnoreCase))
        {
            return BereichArt.Tisch;
        }
        if(str.Equals("Kunde", StringComparison.CurrentCultureIgnoreCase))
        {
            return BereichArt.Kunde;
        }
        if(str.Equals("Zimmer", StringComparison.CurrentCultureIgnoreCase))
        {
            return BereichArt.Zimmer;
        }
        if(str.Equals("Auftrag", StringComparison.CurrentCultureIgnoreCase))
        {
            return BereichArt.Auftrag;
        }
        if(str.Equals("Lieferschein", StringComparison.CurrentCultureIgnoreCase))
        {
            return BereichArt.Lieferschein;
        }
        if(str.Equals("Liefer", StringComparison.CurrentCultureIgnoreCase))// in Zahlelsen (Zuwenig) wurde dieser Wert für LIEFERSCHEIN verwendet
        {
            return BereichArt.Lieferschein;
        }

        return BereichArt.BAR;
    }
}

/// <summary>
/// Shared limits, fixed label texts and helpers used across the program.
/// </summary>
public class Stamm {

    public const string EUR = "€";
    public const string strGegeben = "Gegeben";
    public const string strRetour = "Retour";
    public const string strCashBack = "Restwert";
    public const string strTip = "TIP";
    public const string strBegruendung = "Begründung:";
    public const string strUnterschrift = "Unterschrift:";
    public const string strBuchen = "Aufzaehlen";
    public const string strStorno = "Storno";
    public const string strSonstige = "Sonstige";
    public const string strBuchung = "Buchungen";

    public const string strSumEndsum = "gesamt";
    public const string strSumVerkauf = "Verkauf";
    public const string strSumVerkaufNetto = "Summe Verkauf Netto";

    public const string strSteuBar = "Barverkauf";
    public const string strSteuRechnung = "Rechnung";
    public const string strSteuLiefer = "Lieferschein";


    public const string strZahlSumme = "Summe";
    public const string strZahlZwSumme = "Zw. Summe";
    public const string strZahlBrutto = "Brutto";
    public const string strZahlNetto = "Netto";
    public const string strZahlRabatt = "% Rabatt";
    public const string strZahlArt = "Zahlungsarten";
    public const string strZahlBar = "Zahlart Verkauf";
    public const string strZahlSonst = "Zahlart Sonstige";

    public const int MAXWAIT = 5;

    public const int MAXFONT = 8;
    public const int MAXCOLOR = 16;

    public const int KEYHORIZONTAL = 10;
    public const int KEYVERTICAL = 20;
    public const int MAXPAGE = 15;
    public const int EXTRAPAGE = 45;

    public const int PLUHORIZONTAL = 10;
    public const int PLUVERTICAL = 12;

    public const int MAXTASTE = 7200;
    public const int MAXPLUSESAM = 1000;
    public const int MAXPLU = 10000;
    public const int MAXLAGER = -1;// Lager-module gelöscht
    public const int MAXSPARTE = 240;
    public const int MAXKEL = 250;
    public const int MAXGETRAENK = -1; // Lager-module gelöscht
    public const int MAXVENTIL = 60;
    public const int MAXECR = 10;
    public const int MAXBEILAGE = -1;// Lager-module gelöscht
    public const int MAXDRU = 25;
    public const int MAXSCHANK = 4;
    public const int MAXSCHLOSS = 1;
    public const int MAXSCANNER = 2;
    public const int MAXDISPLAY = 10;
    public const int MAXSCREEN = 1;
    public const int MAXSMART = -1;
    public const int MAXZAHLART = -1;
    public const int MAXSCHEDULE = -1;

    public const int MAXETIKETT = 100;
    public const int MAXETIKETTITEM = 1000;

    /// <summary>
    /// Read from Globals on each access, so it follows the current configuration instead of being a
    /// constant.
    /// </summary>
    public static int MAXMOBILE { get { return Globals.anzMobile; } }
    /// <summary>
    /// The count follows the number of BereichArt members. arrBereich returns a new array on every
    /// call, so callers may change it freely.
    /// </summary>
    public static int MAXBEREICH { get { return Enum.GetValues(typeof(BereichArt)).Length; } }
    public static BereichArt[] arrBereich {
        get {
            return (BereichArt[])Enum.GetValues(typeof(BereichArt));
        }
    }
    /// <summary>
    /// BAR with bClrBar gives an empty label. Otherwise the configured name is used when StammDaten
    /// is loaded, and the enum member name when it is not.
    /// </summary>
    public static string BereichName(BereichArt bereichArt, bool bClrBar) {
        if(bereichArt == BereichArt.BAR & bClrBar)
            return "";
        if(Globals.StammDaten != null)
            return Globals.StammDaten.getStammBereichName(bereichArt);
        return Enum.GetName(typeof(BereichArt), bereichArt);
    }

    public const int TEXTLEN = 50;
    //
    // SonderArtikelnummern Tisch,Schank usw
    //
    public enum SPA {
        /// <summary>
        /// Numbered from 251 upward, above both MAXSPARTE (240) and MAXKEL (250).
        /// </summary>
        SUMVERKAUF = 251,
        SUMKASS = 252,
        ENDSUM = 253,
        STORNO = 254,
        HAUS = 255,
        TRAINING = 256,
        RECHNUNG = 257,
        LIEFER = 258,
    }

    public const int TAB_HOEHE = 80;

    public const int SPLITTER_DEF_W = 350;
    public const int SPLITTER_DEF_S = 540;

    /// <summary>
    /// Depth-first: subfolders are searched before this folder's own .key files are added, so
    /// deeper files come first in file_list. Each try block swallows its own errors, so an
    /// unreadable folder is skipped and a failed subfolder listing still lets this folder's files
    /// through. Results are appended to the caller's list without removing duplicates.
    /// </summary>
    public static void SearchDirectory(DirectoryInfo dir_info, List<String> file_list)
    {
        try
        {
            foreach(DirectoryInfo sub_dir_info in dir_info.GetDirectories())
            {
                SearchDirectory(sub_dir_info, file_list);
            }
        }
        catch { }

        try
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            foreach(FileInfo file_info in dir_info.GetFiles("*.key"))
            {
                // The test wraps the name in separators on both sides and looks at the full path,
                // so any folder named SESAM or install anywhere above the file excludes it, in any
                // letter case. A path ending in \SESAM\a.key is dropped, while \SESAM2\a.key is
                // kept.
                if(file_info.FullName.IndexOf(sep + "SESAM" + sep, StringComparison.CurrentCultureIgnoreCase) < 0)
                    if(file_info.FullName.IndexOf(sep + "install" + sep, StringComparison.CurrentCultureIgnoreCase) < 0)
                        file_list.Add(file_info.FullName);
            }
        }
        catch { }
    }
}

}
