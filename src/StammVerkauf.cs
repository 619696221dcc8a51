/*
 * Defines master-data records for payment types, kinds of area, side dishes, time-controlled price
 * levels, stock links and the per-till FinanzOnline values, each a StammBase subclass built the
 * same way. Default(i) sets up the record for index i. toCSV writes the fields in the column order
 * of strCsvHead, and fromCSV reads them back through a CsvLeser, passing each current value to the
 * reader and marking the record as existing. On/off options are bits of a BitArray, addressed by a
 * name's position in the index enum before each class. StammSchedule also decides whether it
 * applies at a given moment, and its static Preis returns the first one that does.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Kassa {
/// <summary>
/// The position of each name is its bit number in StammZahlArt.Flags, so this order ties every
/// property below to a fixed bit.
/// </summary>
public enum ZA_index { AUTO_NUMMER, BETRAG_PFLICHT, ECR_TERMINAL, EU, GUTSCHEIN_CSV, HAUS, KEINE_RKSV, KEIN_KUECHENBON, NUMMER_PFLICHT, UEBERZAHLUNG }

/// <summary>
/// Payment type. The index of the first eight is the number of its kind (ZahlArt: 0 = BAR,
/// 1 = KARTE, ...); further types name the kind they count as. Key BAR with Mode n pays with type n.
/// </summary>
public class StammZahlArt : StammBase {
    public const string strSection = "ZahlArt";
    /// <summary>
    /// toCSV writes these columns in this order; fromCSV reads the same order after the index
    /// column.
    /// </summary>
    public const string strCsvHead = "Index;Enable;Value;Name;ZahlArt;Flags;BelegKreis;TipPLU;ZwSumme";

    /// <summary>
    /// Sixteen bits, of which ZA_index addresses the first ten.
    /// </summary>
    public BitArray Flags = new BitArray(16);
    public string Display = "";
    public ZahlArt zahlArt;
    public int BelegKreis;
    public int TipPLU;
    public int ZwSumme;

    public StammZahlArt() { Default(0); }
    public StammZahlArt(int i) { Default(i); }
    public override IStamm neu(int i) { return new StammZahlArt(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }

    /// <summary>
    /// Cash and card exist from the start.
    /// </summary>
    public override void Default(int i) {
        // A negative index is clamped to 0, so the record becomes the first payment type.
        if(i < 0) i = 0;
        Flags = new BitArray(16);
        // _Value is the 1-based number shown to the user, e.g. index 2 gives 3.
        _Index = i; _Value = i + 1;
        // Only indices 0 and 1 exist by default; the other types exist once read from CSV.
        Enable = true; Exist = i < 2;
        // Indices below ZahlArt.none count as the kind with the same number, e.g. index 1 gives
        // kind 1. Any higher index counts as BAR.
        zahlArt = i < (int)ZahlArt.none ? (ZahlArt)i : ZahlArt.BAR;
        Display = Enum.GetName(typeof(ZahlArt), zahlArt);
        BelegKreis = 0; TipPLU = 0; ZwSumme = 0;
    }
    public override string toCSV() { return CsvZeile(_Index, Enable, _Value, Display, zahlArt, Flags, BelegKreis, TipPLU, ZwSumme); }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Display = r.Str(Display);
        // The fallback text for the kind column is the current kind's name, or "BAR" when the enum
        // has no name for it.
        zahlArt = parseEnum.zahlArt(r.Str(Enum.GetName(typeof(ZahlArt), zahlArt) ?? "BAR"));
        Flags = r.Flags(Flags); BelegKreis = r.Int(BelegKreis); TipPLU = r.Int(TipPLU); ZwSumme = r.Int(ZwSumme);
        // Any record read from CSV exists, whatever Default set for its index.
        Exist = true;
    }

    /// <summary>
    /// Entry of the payment type lists: the 1-based number and the name; Val reads the number
    /// back as the index, or takes the list position when the text has none.
    /// </summary>
    public string ValDisplay { get { return _Value + " " + Display; } }
    /// <summary>
    /// Takes the number before the first space, or the whole text when there is no space, and turns
    /// it into a 0-based index. For example "3 KARTE" gives 2 and "5" gives 4. A text without a
    /// leading number, a number of 0 or less, or null returns nListIndex.
    /// </summary>
    public static int Val(string strValDisplay, int nListIndex) {
        int n;
        string s = (strValDisplay ?? "").Trim();
        int p = s.IndexOf(' ');
        if(int.TryParse(p > 0 ? s.Substring(0, p) : s, out n) && n > 0)
            return n - 1;
        return nListIndex;
    }

    /// <summary>
    /// Each flag property reads or writes the bit at its ZA_index position.
    /// </summary>
    public bool AUTO_NUMMER { get { return Flags[(int)ZA_index.AUTO_NUMMER]; } set { Flags[(int)ZA_index.AUTO_NUMMER] = value; } }
    public bool BETRAG_PFLICHT { get { return Flags[(int)ZA_index.BETRAG_PFLICHT]; } set { Flags[(int)ZA_index.BETRAG_PFLICHT] = value; } }
    public bool ECR_TERMINAL { get { return Flags[(int)ZA_index.ECR_TERMINAL]; } set { Flags[(int)ZA_index.ECR_TERMINAL] = value; } }
    public bool EU { get { return Flags[(int)ZA_index.EU]; } set { Flags[(int)ZA_index.EU] = value; } }
    public bool GUTSCHEIN_CSV { get { return Flags[(int)ZA_index.GUTSCHEIN_CSV]; } set { Flags[(int)ZA_index.GUTSCHEIN_CSV] = value; } }
    public bool HAUS { get { return Flags[(int)ZA_index.HAUS]; } set { Flags[(int)ZA_index.HAUS] = value; } }
    public bool KEINE_RKSV { get { return Flags[(int)ZA_index.KEINE_RKSV]; } set { Flags[(int)ZA_index.KEINE_RKSV] = value; } }
    public bool KEIN_KUECHENBON { get { return Flags[(int)ZA_index.KEIN_KUECHENBON]; } set { Flags[(int)ZA_index.KEIN_KUECHENBON] = value; } }
    public bool NUMMER_PFLICHT { get { return Flags[(int)ZA_index.NUMMER_PFLICHT]; } set { Flags[(int)ZA_index.NUMMER_PFLICHT] = value; } }
    public bool UEBERZAHLUNG { get { return Flags[(int)ZA_index.UEBERZAHLUNG]; } set { Flags[(int)ZA_index.UEBERZAHLUNG] = value; } }
}

/// <summary>
/// The position of each name is its bit in StammBereich.Flags.
/// </summary>
public enum BE_index { AUTO_NUMMER, BEDIENER_EXTRA, MONABSCHLUSS, NUMMER_RESET, TAGABSCHLUSS }

/// <summary>
/// Settings of one kind of area (index = BereichArt): its name, own receipt numbers
/// (AUTO_NUMMER, restarted at the closing with NUMMER_RESET), its own waiter line on receipts
/// (BEDIENER_EXTRA) and whether open areas are closed at the daily/monthly closing.
/// </summary>
public class StammBereich : StammBase {
    public const string strSection = "Bereich";
    public const string strCsvHead = "Index;Enable;Value;Name;Flags";

    public BitArray Flags = new BitArray(8);
    public string Display = "";

    public StammBereich() { Default(0); }
    public StammBereich(int i) { Default(i); }
    /// <summary>
    /// The index is the area kind itself, cast to BereichArt.
    /// </summary>
    public BereichArt bereichArt { get { return (BereichArt)_Index; } }
    /// <summary>
    /// The highest index allowed, one below MAXBEREICH.
    /// </summary>
    public override int Max { get { return Stamm.MAXBEREICH - 1; } }
    public override IStamm neu(int i) { return new StammBereich(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }
    /// <summary>
    /// Every kind of area exists, named after its kind.
    /// </summary>
    public override void Default(int i) {
        if(i < 0) i = 0;
        Flags = new BitArray(8);
        _Index = i; _Value = i + 1;
        // Every index up to Max exists by default.
        Enable = true; Exist = i < Stamm.MAXBEREICH;
        // When BereichArt has no name for the index, the name is built from the number, e.g. index
        // 7 gives "Bereich 8".
        Display = Enum.GetName(typeof(BereichArt), (BereichArt)i) ?? ("Bereich " + _Value);
    }
    public override string toCSV() { return CsvZeile(_Index, Enable, _Value, Display, Flags); }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Display = r.Str(Display); Flags = r.Flags(Flags);
        Exist = true;
    }
    /// <summary>
    /// Each flag property reads or writes the bit at its BE_index position.
    /// </summary>
    public bool AUTO_NUMMER { get { return Flags[(int)BE_index.AUTO_NUMMER]; } set { Flags[(int)BE_index.AUTO_NUMMER] = value; } }
    public bool BEDIENER_EXTRA { get { return Flags[(int)BE_index.BEDIENER_EXTRA]; } set { Flags[(int)BE_index.BEDIENER_EXTRA] = value; } }
    public bool MONABSCHLUSS { get { return Flags[(int)BE_index.MONABSCHLUSS]; } set { Flags[(int)BE_index.MONABSCHLUSS] = value; } }
    public bool NUMMER_RESET { get { return Flags[(int)BE_index.NUMMER_RESET]; } set { Flags[(int)BE_index.NUMMER_RESET] = value; } }
    public bool TAGABSCHLUSS { get { return Flags[(int)BE_index.TAGABSCHLUSS]; } set { Flags[(int)BE_index.TAGABSCHLUSS] = value; } }
}

/// <summary>
/// The position of each name is its bit in StammBeilage.Flags.
/// </summary>
public enum BL_index { PL_EINZELN, PL_FREITEXT, PL_KEIN_STK, PL_NAME_GROSS, PL_NICHT_AUFRECHNUNG }

/// <summary>
/// Side dish / extra text booked at price 0 below an article (index 0-based).
/// </summary>
public class StammBeilage : StammBase {
    public const string strSection = "Beilage";
    public const string strCsvHead = "Index;Enable;Value;Name;Flags";

    public BitArray Flags = new BitArray(8);
    public string Display = "";

    public StammBeilage() { Default(0); }
    public StammBeilage(int i) { Default(i); }
    public override IStamm neu(int i) { return new StammBeilage(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }
    public override void Default(int i) {
        if(i < 0) i = 0;
        Flags = new BitArray(8);
        _Index = i; _Value = i + 1;
        // No side dish exists until one is read from CSV.
        Enable = true; Exist = false;
        // Index 0 is named "Beilage 1".
        Display = "Beilage " + _Value;
    }
    public override string toCSV() { return CsvZeile(_Index, Enable, _Value, Display, Flags); }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Display = r.Str(Display); Flags = r.Flags(Flags);
        Exist = true;
    }
    /// <summary>
    /// Each flag property reads or writes the bit at its BL_index position.
    /// </summary>
    public bool PL_EINZELN { get { return Flags[(int)BL_index.PL_EINZELN]; } set { Flags[(int)BL_index.PL_EINZELN] = value; } }
    public bool PL_FREITEXT { get { return Flags[(int)BL_index.PL_FREITEXT]; } set { Flags[(int)BL_index.PL_FREITEXT] = value; } }
    public bool PL_KEIN_STK { get { return Flags[(int)BL_index.PL_KEIN_STK]; } set { Flags[(int)BL_index.PL_KEIN_STK] = value; } }
    public bool PL_NAME_GROSS { get { return Flags[(int)BL_index.PL_NAME_GROSS]; } set { Flags[(int)BL_index.PL_NAME_GROSS] = value; } }
    public bool PL_NICHT_AUFRECHNUNG { get { return Flags[(int)BL_index.PL_NICHT_AUFRECHNUNG]; } set { Flags[(int)BL_index.PL_NICHT_AUFRECHNUNG] = value; } }
}

/// <summary>
/// Time-controlled price level: from Ab to Bis (a time before Ab runs past midnight; both 0:00 =
/// all day) on the week days of Woche ("1111100" = Monday to Friday; empty = every day), between
/// the dates Start and Ende (empty = open); with Wiederholung the dates repeat every year. It sets
/// the price level PE (0-based), shown as Display, and the discount Prozent (1250 = 12,5 %).
/// </summary>
public class StammSchedule : StammBase {
    public const string strSection = "Schedule";
    public const string strCsvHead = "Index;Enable;Value;Name;Flags;PE;Prozent;Woche;Wiederholung;Start;Ende;Ab;Bis";

    /// <summary>
    /// The only flag, bit 0 of Flags.
    /// </summary>
    enum SH_index { Exklusiv }

    public BitArray Flags = new BitArray(8);
    public string Display = "";
    public int PreisEbene;
    public int Prozent;
    public string Woche = "";
    public bool Wiederholung;
    public string Start = "";
    public string Ende = "";
    public string Ab = "";
    public string Bis = "";

    public StammSchedule() { Default(0); }
    public StammSchedule(int i) { Default(i); }
    public override IStamm neu(int i) { return new StammSchedule(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }
    public override void Default(int i) {
        if(i < 0) i = 0;
        Flags = new BitArray(8);
        _Index = i; _Value = i + 1;
        Enable = true; Exist = false;
        // A new schedule points to the second price level (PreisEbene 1, 0-based) and is named to
        // match it.
        Display = "Pr. " + 2; PreisEbene = 1; Prozent = 0;
        Woche = ""; Wiederholung = false; Start = Ende = Ab = Bis = "";
    }
    public override string toCSV() {
        // Prozent is written as comma text through helper.Ziff2Komm, and fromCSV reads it back
        // with r.Komm.
        return CsvZeile(_Index, Enable, _Value, Display, Flags, PreisEbene, helper.Ziff2Komm(Prozent, ','), Woche, Wiederholung, Start, Ende, Ab, Bis);
    }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Display = r.Str(Display); Flags = r.Flags(Flags);
        PreisEbene = r.Int(PreisEbene); Prozent = r.Komm(Prozent); Woche = r.Str(Woche); Wiederholung = r.Bool(Wiederholung);
        Start = r.Str(Start); Ende = r.Str(Ende); Ab = r.Str(Ab); Bis = r.Str(Bis);
        Exist = true;
    }
    /// <summary>
    /// The prices of other levels must not be used while the schedule is active.
    /// </summary>
    public bool Exklusiv { get { return Flags[(int)SH_index.Exklusiv]; } set { Flags[(int)SH_index.Exklusiv] = value; } }

    /// <summary>
    /// Empty or unreadable text gives null, which IsAktiv treats as no time bound.
    /// </summary>
    static TimeSpan? Zeit(string s) {
        TimeSpan t;
        return TimeSpan.TryParse((s ?? "").Trim(), out t) ? t : (TimeSpan?)null;
    }
    /// <summary>
    /// Only the three exact formats are accepted, in the invariant culture. Anything else, empty
    /// included, gives null, meaning an open date.
    /// </summary>
    static DateTime? Datum(string s) {
        DateTime d;
        return DateTime.TryParseExact((s ?? "").Trim(), new[] { "dd.MM.yyyy", "d.M.yyyy", "yyyy-MM-dd" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d) ? d : (DateTime?)null;
    }

    /// <summary>
    /// True when the schedule applies at the given time.
    /// </summary>
    public bool IsAktiv(DateTime jetzt) {
        // A disabled schedule, or one that does not exist, never applies.
        if(!Exist || !Enable) return false;
        // DayOfWeek counts from Sunday = 0, so adding 6 mod 7 puts Monday at 0 and Sunday at 6.
        // Wednesday (3) gives 2.
        int wt = ((int)jetzt.DayOfWeek + 6) % 7;   // Montag = 0
        // A Woche shorter than the day's position rules that day out, e.g. "11111" blocks Saturday
        // (5) and Sunday (6). A Woche of only blanks means every day.
        if(Woche.Trim().Length > 0 && (wt >= Woche.Length || Woche[wt] != '1')) return false;
        DateTime? von = Datum(Start), bis = Datum(Ende);
        DateTime tag = jetzt.Date;
        if(Wiederholung) {
            // With Wiederholung the dates move into the current year, and the day is clamped to
            // the month's length, so 29.02 becomes 28.02 in a non-leap year.
            if(von.HasValue) von = new DateTime(tag.Year, von.Value.Month, Math.Min(von.Value.Day, DateTime.DaysInMonth(tag.Year, von.Value.Month)));
            if(bis.HasValue) bis = new DateTime(tag.Year, bis.Value.Month, Math.Min(bis.Value.Day, DateTime.DaysInMonth(tag.Year, bis.Value.Month)));
            // An end before the start, e.g. 01.11 to 31.01, wraps past the year end. On 15.06 the
            // day lies between the two dates and is rejected. On 10.12 it passes, and both bounds
            // are cleared so the checks below let it through.
            if(von.HasValue && bis.HasValue && bis < von) {
                if(tag < von && tag > bis) return false;
                von = bis = null;
            }
        }
        // Both date bounds are inclusive and are compared with the date part of jetzt only.
        if(von.HasValue && tag < von.Value) return false;
        if(bis.HasValue && tag > bis.Value) return false;
        TimeSpan? ab = Zeit(Ab), zu = Zeit(Bis);
        TimeSpan t = jetzt.TimeOfDay;
        // Equal times, such as both 0:00, skip this block and end up active all day.
        if(ab.HasValue && zu.HasValue && ab != zu) {
            // With Ab before Bis the range is half-open: from 08:00 to 12:00 it applies at 08:00
            // but not at 12:00.
            if(ab < zu) return t >= ab && t < zu;
            // With Ab after Bis the range runs past midnight: from 22:00 to 02:00 it applies at
            // 23:00 and at 01:00, not at 12:00.
            return t >= ab || t < zu;
        }
        // With only one time given, the other side stays open.
        if(ab.HasValue && !zu.HasValue) return t >= ab;
        if(!ab.HasValue && zu.HasValue) return t < zu;
        return true;
    }

    /// <summary>
    /// The first schedule that applies now, or null.
    /// </summary>
    public static StammSchedule Preis(FileStamm stamm) {
        if(stamm == null) return null;
        // All schedules are tested against the same moment. Where several apply, the order
        // returned by getIStammDaten decides which one wins.
        DateTime jetzt = DateTime.Now;
        foreach(IStamm s in stamm.getIStammDaten(strSection)) {
            StammSchedule sch = s as StammSchedule;
            // Records of another type in the section are skipped by the as-cast.
            if(sch != null && sch.IsAktiv(jetzt)) return sch;
        }
        return null;
    }
}

/// <summary>
/// Stock link: selling article PLU books Faktor units of the stock article LagePLU (numbers
/// 1-based).
/// </summary>
public class StammLager : StammBase {
    public const string strSection = "Lager";
    public const string strCsvHead = "Index;Enable;Value;PLU;LagePLU;Faktor";

    public int PLU;
    public int LagePLU;
    public int Faktor;

    public StammLager() { Default(0); }
    public StammLager(int i) { Default(i); }
    public override IStamm neu(int i) { return new StammLager(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }
    public override void Default(int i) {
        if(i < 0) i = 0;
        // Records start with Faktor 1 and no articles linked, and they do not exist until read
        // from CSV.
        _Index = i; _Value = i + 1;
        Enable = true; Exist = false;
        PLU = 0; LagePLU = 0; Faktor = 1;
    }
    public override string toCSV() { return CsvZeile(_Index, Enable, _Value, PLU, LagePLU, Faktor); }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); PLU = r.Int(PLU); LagePLU = r.Int(LagePLU); Faktor = r.Int(Faktor);
        Exist = true;
    }
}

/// <summary>
/// One value of the FinanzOnline data of this till (index = Key): a date and/or a text. The
/// section belongs to this machine, as the cash register is registered per till.
/// </summary>
public class StammKassaFO : StammBase {
    /// <summary>
    /// The index of a record is the position of its key here, and FO_URL, the last key, is Max.
    /// </summary>
    public enum Key { Registrierung, StartBeleg, Ausfall, Ausfall_begin, Ausfall_ende, Wiederinbetrieb, Ausserbetrieb, MonatsbelegErstellt, JahresbelegErstellt, FaSte_Nummer, KundenInfo, Workstation, RKSV_Mode, PAKET_Nummer, FO_URL }

    public const string strSection = "KassaFinanz";
    public const string strCsvHead = "Index;Key;Datum;Wert";

    public Key key;
    public DateTime Datum;
    public string strValue = "";

    public StammKassaFO() { Default(0); }
    public StammKassaFO(int i) { Default(i); }
    public override int Max { get { return (int)Key.FO_URL; } }
    public override IStamm neu(int i) { return new StammKassaFO(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override bool bLocalFile { get { return true; } }
    public override string CsvHead { get { return strCsvHead; } }
    public override void Default(int i) {
        if(i < 0) i = 0;
        // The key follows the index, e.g. index 1 is StartBeleg.
        _Index = i; _Value = i + 1; key = (Key)i;
        // Unlike the other records, every key exists from the start, with no date and an empty
        // text.
        Enable = true; Exist = true;
        Datum = DateTime.MinValue; strValue = "";
    }
    /// <summary>
    /// DateTime.MinValue stands for no date and is written as an empty column; any other date is
    /// written down to the second.
    /// </summary>
    public override string toCSV() { return CsvZeile(_Index, key, Datum == DateTime.MinValue ? "" : Datum.ToString("yyyy-MM-ddTHH:mm:ss"), strValue); }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        // The key column sets the index, so a line's key replaces the index the record was created
        // with, and _Value follows it. The current key is the reader's fallback.
        key = r.Enum((Key)_Index); _Index = (int)key; _Value = _Index + 1;
        DateTime d;
        string s = r.Str("");
        // An empty or unreadable date becomes DateTime.MinValue, the same no-date value that toCSV
        // writes as empty.
        Datum = DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        strValue = r.Str(strValue);
        Exist = true;
    }
}
}
