/*
 * Holds one printer record of the master data: the connection (RawPort with serial settings,
 * network address, file path or printer name), page and font layout, head and foot lines, QR
 * settings and limits, plus 46 print switches in a 48-bit BitArray addressed through DR_index.
 * Default, toCSV and fromCSV keep the 36 columns of strCsvHead in one order. fromCSV reads through
 * the base class's CsvLeser, so an absent column keeps the current value. IsDruEna uses Exist,
 * Enable, RawPort, DruName and BonPrt to decide whether the printer takes part in raw receipt
 * printing or in A4 printing.
 */
using System;
using System.Collections;
using System.IO.Ports;

namespace Kassa {
/// <summary>
/// Member positions are the bit numbers in Flags and are saved in that order, so a new member only
/// keeps old files readable at the end; the 46 members fit the 48 bits.
/// </summary>
public enum DR_index { AbrSeiteNummer, AddBarcode, Adresse, BedienerGross, BedienerNr, BereichNr, BereichNrGross, BonCut, BonCutArt, BonDatum,
    BonEinzelPreis, BonKopf, BonLade, BonNameBreit, BonNummer, BonPluNummer, BonPrt, BonSteuern, BonSumme, BonZeileSumme,
    DRUCK_BON_KURZ, Einzel, EinzelPerStk, Etikett, FootCenter, GUTSCHEIN_GROSS, GUTSCHEIN_QR, GutEinzelSpa, HeadCenter, KopfCenter,
    KopfRechts, Landscape, LieferBetrag, PLU_KopfPlatzKunde, PLU_ersteZeile, PrintGSv0, QR_Code, QR_CodeESC, Termin, Unterschrift,
    Zahlungart, Zeile_Begruendung, Zeile_Unterschrift, print2zeilen, print2zeilenAuto, printEUR }

/// <summary>
/// Printer (index 0-based; settings and receipts count printers from 1). BonPrt printers get the
/// raw receipt through RawPort (serial, LPT, UDP/TCP to UDPPort "ip:port", or the spooler printer
/// DruName); the others print through the Windows printer DruName (A4). RawPort DATEI writes the
/// receipts as text into FilePath (a folder, ".\" relative to the master-data file).
/// </summary>
public class StammDrucker : StammBase {
    /// <summary>
    /// Stored by name in the RawPort column; on reading, a value that is not a member keeps the
    /// current port.
    /// </summary>
    public enum RAWPORT { DATEI, RS232, LPT1, LPT2, UDP, TCP }

    public const string strSection = "Drucker";
    /// <summary>
    /// QR_Font value that prints the receipt code as a QR graphic instead of text in a font.
    /// </summary>
    public const string QR = "QR";
    /// <summary>
    /// 36 columns, matched one to one by toCSV and fromCSV; Name holds DruName, Papier holds
    /// nPapier and Logo holds strLogo.
    /// </summary>
    public const string strCsvHead = "Index;Enable;Value;Name;Flags;RawPort;DruTyp;DruFont;ComPort;Baud;Parity;StopBits;UDPPort;FilePath;CodePage;Breite;LineFeed;Papier;Extern;FontName;FontSize;MarginL;MarginT;MarginR;MarginB;HeadLine1;HeadLine2;FootLine1;FootLine2;FootLine3;QR_Font;QR_Size;QR_Size2;BarLimit;ECRLimit;Logo";

    /// <summary>
    /// 48 bits, as set by Default; reading the bit string uses the current array's length, so all
    /// DR_index switches have room.
    /// </summary>
    public BitArray Flags = new BitArray(48);
    public string DruName = "";
    public RAWPORT RawPort;
    public DruTyp druTyp;
    public DruFont druFont;
    public string ComPort = "";
    public int Baud;
    /// <summary>
    /// Parity and StopBits are the System.IO.Ports enums and are stored by member name, such as
    /// None and One.
    /// </summary>
    public Parity Parity;
    public StopBits StopBits;
    public string UDPPort = "";
    public string FilePath = "";
    public int CodePage;
    public int Breite;
    public int LineFeed;
    public int nPapier;
    public int Extern;
    public string FontName = "";
    /// <summary>
    /// Written with invariant culture. On reading, a comma counts as the decimal point, so "10,5"
    /// and "10.5" both give 10.5.
    /// </summary>
    public float FontSize;
    public int MarginL, MarginT, MarginR, MarginB;
    public string HeadLine1 = "", HeadLine2 = "";
    public string FootLine1 = "", FootLine2 = "", FootLine3 = "";
    public string QR_Font = "";
    public int QR_Size;
    public int QR_Size2;
    /// <summary>
    /// BarLimit and ECRLimit are read as plain whole numbers; text with a decimal comma, such as
    /// "12,50", does not parse and keeps the current value.
    /// </summary>
    public long BarLimit;
    public long ECRLimit;
    public string strLogo = "";

    public StammDrucker() { Default(0); }
    public StammDrucker(int i) { Default(i); }

    public override int Max { get { return Stamm.MAXDRU - 1; } }
    public override IStamm neu(int i) { return new StammDrucker(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    /// <summary>
    /// True only while global master data is loaded and its DruckLocal is set; without master data
    /// it is false.
    /// </summary>
    public override bool bLocalFile { get { return Globals.StammDaten != null && Globals.StammDaten.DruckLocal; } }
    public override string CsvHead { get { return strCsvHead; } }

    public override void Default(int i) {
        // A negative index is treated as 0.
        if(i < 0) i = 0;
        Flags = new BitArray(48);
        _Index = i;
        _Value = i + 1;
        Enable = true;
        // Unlike waiters, no printer exists until a row for it is read.
        Exist = false;
        DruName = "";
        // With RawPort DATEI and no DruName, a fresh printer fails IsDruEna in both modes.
        RawPort = RAWPORT.DATEI;
        druTyp = DruTyp.ANSI;
        druFont = DruFont.LARGE;
        ComPort = "COM1";
        Baud = 9600;
        Parity = Parity.None;
        StopBits = StopBits.One;
        UDPPort = "";
        FilePath = "";
        CodePage = 0;
        Breite = 40;
        LineFeed = 5;
        nPapier = 0;
        Extern = 0;
        FontName = "Courier New";
        FontSize = 10;
        MarginL = MarginT = MarginR = MarginB = 0;
        HeadLine1 = HeadLine2 = "";
        FootLine1 = FootLine2 = FootLine3 = "";
        // A new printer prints the receipt code as a QR graphic.
        QR_Font = QR;
        QR_Size = 3;
        QR_Size2 = 0;
        BarLimit = 0;
        ECRLimit = 0;
        strLogo = "";
        // BonPrt is not among the default switches, so a default printer that is given a name
        // counts as an A4 printer in IsDruEna.
        BonKopf = BonDatum = BonNummer = BonSumme = BonSteuern = BedienerNr = BereichNr = Zahlungart = BonZeileSumme = QR_Code = true;
    }

    public override string toCSV() {
        // Values follow strCsvHead one to one. A value moved here must also move in the header and
        // in fromCSV, or saved rows are read into the wrong fields.
        return CsvZeile(_Index, Enable, _Value, DruName, Flags, RawPort, druTyp, druFont, ComPort, Baud, Parity, StopBits, UDPPort, FilePath,
            CodePage, Breite, LineFeed, nPapier, Extern, FontName, FontSize, MarginL, MarginT, MarginR, MarginB,
            HeadLine1, HeadLine2, FootLine1, FootLine2, FootLine3, QR_Font, QR_Size, QR_Size2, BarLimit, ECRLimit, strLogo);
    }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        // Leser has already taken the Index column and, for the own file, applied Default. Each
        // read then keeps the default or, on import, the current value when its column is absent.
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable);
        _Value = r.Int(_Value);
        DruName = r.Str(DruName);
        Flags = r.Flags(Flags);
        // Enum reads accept a name in any case and keep the current value for a name or number
        // that is not a defined member.
        RawPort = r.Enum(RawPort);
        druTyp = r.Enum(druTyp);
        druFont = r.Enum(druFont);
        ComPort = r.Str(ComPort);
        Baud = r.Int(Baud);
        Parity = r.Enum(Parity);
        StopBits = r.Enum(StopBits);
        UDPPort = r.Str(UDPPort);
        FilePath = r.Str(FilePath);
        CodePage = r.Int(CodePage);
        Breite = r.Int(Breite);
        LineFeed = r.Int(LineFeed);
        nPapier = r.Int(nPapier);
        Extern = r.Int(Extern);
        FontName = r.Str(FontName);
        FontSize = r.Float(FontSize);
        MarginL = r.Int(MarginL);
        MarginT = r.Int(MarginT);
        MarginR = r.Int(MarginR);
        MarginB = r.Int(MarginB);
        HeadLine1 = r.Str(HeadLine1);
        HeadLine2 = r.Str(HeadLine2);
        FootLine1 = r.Str(FootLine1);
        FootLine2 = r.Str(FootLine2);
        FootLine3 = r.Str(FootLine3);
        QR_Font = r.Str(QR_Font);
        QR_Size = r.Int(QR_Size);
        QR_Size2 = r.Int(QR_Size2);
        BarLimit = r.Long(BarLimit);
        ECRLimit = r.Long(ECRLimit);
        strLogo = r.Str(strLogo);
        // Any row read marks the printer as existing.
        Exist = true;
    }

    /// <summary>
    /// bA4 false: the raw receipt goes out (BonPrt); true: the printer prints through the Windows
    /// printer driver. A file-port printer without a printer name only writes its file.
    /// </summary>
    public bool IsDruEna(bool bA4) {
        // Example: with Exist and Enable set, RawPort RS232 and BonPrt on, IsDruEna(false) is true
        // and IsDruEna(true) is false; with BonPrt off the two results swap. A DATEI printer that
        // has a DruName is judged by BonPrt like any other.
        if(!Exist || !Enable) return false;
        if(RawPort == RAWPORT.DATEI && string.IsNullOrEmpty(DruName)) return false;
        return bA4 ? !BonPrt : BonPrt;
    }

    #region Flags
    /// <summary>
    /// Private get and set of the bit at a DR_index position in the current Flags; every property
    /// below goes through them.
    /// </summary>
    bool F(DR_index i) { return Flags[(int)i]; }
    void F(DR_index i, bool b) { Flags[(int)i] = b; }
    public bool AbrSeiteNummer { get { return F(DR_index.AbrSeiteNummer); } set { F(DR_index.AbrSeiteNummer, value); } }
    public bool AddBarcode { get { return F(DR_index.AddBarcode); } set { F(DR_index.AddBarcode, value); } }
    public bool Adresse { get { return F(DR_index.Adresse); } set { F(DR_index.Adresse, value); } }
    public bool BedienerGross { get { return F(DR_index.BedienerGross); } set { F(DR_index.BedienerGross, value); } }
    public bool BedienerNr { get { return F(DR_index.BedienerNr); } set { F(DR_index.BedienerNr, value); } }
    public bool BereichNr { get { return F(DR_index.BereichNr); } set { F(DR_index.BereichNr, value); } }
    public bool BereichNrGross { get { return F(DR_index.BereichNrGross); } set { F(DR_index.BereichNrGross, value); } }
    public bool BonCut { get { return F(DR_index.BonCut); } set { F(DR_index.BonCut, value); } }
    public bool BonCutArt { get { return F(DR_index.BonCutArt); } set { F(DR_index.BonCutArt, value); } }
    public bool BonDatum { get { return F(DR_index.BonDatum); } set { F(DR_index.BonDatum, value); } }
    public bool BonEinzelPreis { get { return F(DR_index.BonEinzelPreis); } set { F(DR_index.BonEinzelPreis, value); } }
    public bool BonKopf { get { return F(DR_index.BonKopf); } set { F(DR_index.BonKopf, value); } }
    public bool BonLade { get { return F(DR_index.BonLade); } set { F(DR_index.BonLade, value); } }
    public bool BonNameBreit { get { return F(DR_index.BonNameBreit); } set { F(DR_index.BonNameBreit, value); } }
    public bool BonNummer { get { return F(DR_index.BonNummer); } set { F(DR_index.BonNummer, value); } }
    public bool BonPluNummer { get { return F(DR_index.BonPluNummer); } set { F(DR_index.BonPluNummer, value); } }
    public bool BonPrt { get { return F(DR_index.BonPrt); } set { F(DR_index.BonPrt, value); } }
    public bool BonSteuern { get { return F(DR_index.BonSteuern); } set { F(DR_index.BonSteuern, value); } }
    public bool BonSumme { get { return F(DR_index.BonSumme); } set { F(DR_index.BonSumme, value); } }
    public bool BonZeileSumme { get { return F(DR_index.BonZeileSumme); } set { F(DR_index.BonZeileSumme, value); } }
    public bool DRUCK_BON_KURZ { get { return F(DR_index.DRUCK_BON_KURZ); } set { F(DR_index.DRUCK_BON_KURZ, value); } }
    public bool Einzel { get { return F(DR_index.Einzel); } set { F(DR_index.Einzel, value); } }
    public bool EinzelPerStk { get { return F(DR_index.EinzelPerStk); } set { F(DR_index.EinzelPerStk, value); } }
    public bool Etikett { get { return F(DR_index.Etikett); } set { F(DR_index.Etikett, value); } }
    public bool FootCenter { get { return F(DR_index.FootCenter); } set { F(DR_index.FootCenter, value); } }
    public bool GUTSCHEIN_GROSS { get { return F(DR_index.GUTSCHEIN_GROSS); } set { F(DR_index.GUTSCHEIN_GROSS, value); } }
    public bool GUTSCHEIN_QR { get { return F(DR_index.GUTSCHEIN_QR); } set { F(DR_index.GUTSCHEIN_QR, value); } }
    public bool GutEinzelSpa { get { return F(DR_index.GutEinzelSpa); } set { F(DR_index.GutEinzelSpa, value); } }
    public bool HeadCenter { get { return F(DR_index.HeadCenter); } set { F(DR_index.HeadCenter, value); } }
    public bool KopfCenter { get { return F(DR_index.KopfCenter); } set { F(DR_index.KopfCenter, value); } }
    public bool KopfRechts { get { return F(DR_index.KopfRechts); } set { F(DR_index.KopfRechts, value); } }
    public bool Landscape { get { return F(DR_index.Landscape); } set { F(DR_index.Landscape, value); } }
    public bool LieferBetrag { get { return F(DR_index.LieferBetrag); } set { F(DR_index.LieferBetrag, value); } }
    public bool PLU_KopfPlatzKunde { get { return F(DR_index.PLU_KopfPlatzKunde); } set { F(DR_index.PLU_KopfPlatzKunde, value); } }
    public bool PLU_ersteZeile { get { return F(DR_index.PLU_ersteZeile); } set { F(DR_index.PLU_ersteZeile, value); } }
    public bool PrintGSv0 { get { return F(DR_index.PrintGSv0); } set { F(DR_index.PrintGSv0, value); } }
    public bool QR_Code { get { return F(DR_index.QR_Code); } set { F(DR_index.QR_Code, value); } }
    public bool QR_CodeESC { get { return F(DR_index.QR_CodeESC); } set { F(DR_index.QR_CodeESC, value); } }
    public bool Termin { get { return F(DR_index.Termin); } set { F(DR_index.Termin, value); } }
    public bool Unterschrift { get { return F(DR_index.Unterschrift); } set { F(DR_index.Unterschrift, value); } }
    public bool Zahlungart { get { return F(DR_index.Zahlungart); } set { F(DR_index.Zahlungart, value); } }
    public bool Zeile_Begruendung { get { return F(DR_index.Zeile_Begruendung); } set { F(DR_index.Zeile_Begruendung, value); } }
    public bool Zeile_Unterschrift { get { return F(DR_index.Zeile_Unterschrift); } set { F(DR_index.Zeile_Unterschrift, value); } }
    public bool print2zeilen { get { return F(DR_index.print2zeilen); } set { F(DR_index.print2zeilen, value); } }
    public bool print2zeilenAuto { get { return F(DR_index.print2zeilenAuto); } set { F(DR_index.print2zeilenAuto, value); } }
    public bool printEUR { get { return F(DR_index.printEUR); } set { F(DR_index.printEUR, value); } }
    #endregion
}
}
