/*
 * Holds the configuration records of the till's devices, the signature unit, the purchasing link
 * and the label layouts, with one concrete class per CSV section. Each concrete class runs the
 * same cycle: Default(i) sets index i, number i+1 and factory values and clears Exist; fromCSV
 * reads the columns after Index in the order of its CsvHead and sets Exist; toCSV writes the
 * fields back in that order, Index first. Where a class has a Flags BitArray, its switches are
 * bits addressed through an *_index enum. The signature record also tracks the start and end of a
 * failure and has its section saved when one begins.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO.Ports;
using System.Security.Cryptography.X509Certificates;

namespace Kassa {
/// <summary>
/// Records of the devices at the till. The external devices (dispenser, key lock, card terminal,
/// display) belong to this machine when ExtLocal is set.
/// </summary>
public abstract class StammExtern : StammBase {
    /// <summary>
    /// A device record counts as local only when master data are loaded and ExtLocal is set; while
    /// Globals.StammDaten is null the result is false.
    /// </summary>
    public override bool bLocalFile { get { return Globals.StammDaten != null && Globals.StammDaten.ExtLocal; } }
    /// <summary>
    /// Device records are left out of the mobile layout: that filter gets a null section, and every
    /// other filter gets the class's SectionName.
    /// </summary>
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : SectionName; }
    /// <summary>
    /// Each device class names its section here, so Section(filt) above serves all of them.
    /// </summary>
    protected abstract string SectionName { get; }
}

/// <summary>
/// Bit positions 0..6 in StammSchank.Flags. The accessors below index Flags by these values, so
/// reordering the enum moves every switch to another bit.
/// </summary>
public enum SC_index { Credit, Disp_2Val, EPROT_AutoCredit, EPROT_CrdStk, EPROT_Kel3stellig, EPROT_Plu3stellig, SESAM_AddPlatine }

/// <summary>
/// Drinks dispenser (index 0..3). Protokoll is the dispenser's protocol, ComPort its port (or the
/// board name), WorkStation the machine it is wired to (this machine when empty); Display is the
/// index of the display showing the coffee credits, KaffeeName/KaffeeDoppel name and pair the
/// eight coffee products.
/// </summary>
public class StammSchank : StammExtern {
    public enum Prot { SESAM, CSI, GICAR, TBT, E_Prot, ELCON }

    public const string strSection = "Schank";
    /// <summary>
    /// Column order of a row. toCSV writes it from Index on, and fromCSV reads it starting after
    /// Index.
    /// </summary>
    public const string strCsvHead = "Index;Enable;Value;Name;Flags;Protokoll;ComPort;WorkStation;Drucker;Display;VKStelle;CRD_Gruppe;CRD_Node;KaffeeName;KaffeeDoppel";

    /// <summary>
    /// Sixteen switch bits, of which SC_index uses the first seven.
    /// </summary>
    public BitArray Flags = new BitArray(16);
    public string Name = "";
    public Prot Protokoll;
    public string ComPort = "";
    public string WorkStation = "";
    public int Drucker;
    public int Display;
    public int VKStelle;
    public int CRD_Gruppe;
    public int CRD_Node;
    public string[] KaffeeName = new string[8];
    public int[] KaffeeDoppel = new int[8];

    public StammSchank() { Default(0); }
    public StammSchank(int i) { Default(i); }
    public override int Max { get { return Stamm.MAXSCHANK - 1; } }
    public override IStamm neu(int i) { return new StammSchank(i); }
    protected override string SectionName { get { return strSection; } }
    public override string CsvHead { get { return strCsvHead; } }
    /// <summary>
    /// Resets the record for position i. A negative i counts as 0, the number is i+1 and the name
    /// follows it, so i = 2 gives Value 3 and "Schank 3". Exist is cleared, so the record counts as
    /// unread until fromCSV fills it. Flags and the coffee arrays are new objects, so no array is
    /// shared with the previous state.
    /// </summary>
    public override void Default(int i) {
        if(i < 0) i = 0;
        Flags = new BitArray(16);
        _Index = i; _Value = i + 1;
        Enable = true; Exist = false;
        Name = "Schank " + _Value;
        Protokoll = Prot.SESAM;
        ComPort = ""; WorkStation = "";
        Drucker = 0; Display = 0; VKStelle = 0; CRD_Gruppe = 0; CRD_Node = 0;
        KaffeeName = new string[] { "", "", "", "", "", "", "", "" };
        KaffeeDoppel = new int[8];
    }
    public override string toCSV() {
        return CsvZeile(_Index, Enable, _Value, Name, Flags, Protokoll, ComPort, WorkStation, Drucker, Display, VKStelle, CRD_Gruppe, CRD_Node, KaffeeName, KaffeeDoppel);
    }
    /// <summary>
    /// Reads the columns after Index in header order, handing each reader call the current value of
    /// its field. Exist is set last, which marks the record as read from a row.
    /// </summary>
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Name = r.Str(Name); Flags = r.Flags(Flags);
        Protokoll = r.Enum(Protokoll); ComPort = r.Str(ComPort); WorkStation = r.Str(WorkStation);
        Drucker = r.Int(Drucker); Display = r.Int(Display); VKStelle = r.Int(VKStelle);
        CRD_Gruppe = r.Int(CRD_Gruppe); CRD_Node = r.Int(CRD_Node);
        // The coffee names and their pairings come from the last two columns and are read as
        // arrays.
        KaffeeName = r.StrArr(KaffeeName); KaffeeDoppel = r.IntArr(KaffeeDoppel);
        Exist = true;
    }
    /// <summary>
    /// Each switch below reads and writes one Flags bit at its SC_index position; Credit is bit 0.
    /// </summary>
    public bool Credit { get { return Flags[(int)SC_index.Credit]; } set { Flags[(int)SC_index.Credit] = value; } }
    public bool Disp_2Val { get { return Flags[(int)SC_index.Disp_2Val]; } set { Flags[(int)SC_index.Disp_2Val] = value; } }
    public bool EPROT_AutoCredit { get { return Flags[(int)SC_index.EPROT_AutoCredit]; } set { Flags[(int)SC_index.EPROT_AutoCredit] = value; } }
    public bool EPROT_CrdStk { get { return Flags[(int)SC_index.EPROT_CrdStk]; } set { Flags[(int)SC_index.EPROT_CrdStk] = value; } }
    public bool EPROT_Kel3stellig { get { return Flags[(int)SC_index.EPROT_Kel3stellig]; } set { Flags[(int)SC_index.EPROT_Kel3stellig] = value; } }
    public bool EPROT_Plu3stellig { get { return Flags[(int)SC_index.EPROT_Plu3stellig]; } set { Flags[(int)SC_index.EPROT_Plu3stellig] = value; } }
    public bool SESAM_AddPlatine { get { return Flags[(int)SC_index.SESAM_AddPlatine]; } set { Flags[(int)SC_index.SESAM_AddPlatine] = value; } }
}

/// <summary>
/// Waiter key lock on a serial port; DALLAS locks read electronic keys, whose code is looked up
/// as the waiter's Dallas password. ENA switches the lock on.
/// </summary>
public class StammSchloss : StammExtern {
    /// <summary>
    /// _0___ is the protocol that Default sets.
    /// </summary>
    public enum Prot { _0___, WMF, TBT, POSIFLEX, ADDIMAT }

    public const string strSection = "Schloss";
    /// <summary>
    /// The Dallas and Aktiv columns carry DALLAS and ENA.
    /// </summary>
    public const string strCsvHead = "Index;Enable;Value;Protokoll;ComPort;Baud;Parity;Dallas;Aktiv";

    public Prot Protokoll;
    public string ComPort = "";
    public int Baud;
    public Parity parity;
    public bool DALLAS;
    public bool ENA;

    public StammSchloss() { Default(0); }
    public StammSchloss(int i) { Default(i); }
    public override int Max { get { return Stamm.MAXSCHLOSS - 1; } }
    public override IStamm neu(int i) { return new StammSchloss(i); }
    protected override string SectionName { get { return strSection; } }
    public override string CsvHead { get { return strCsvHead; } }
    /// <summary>
    /// Defaults to protocol _0___ on COM1 at 9600 baud with no parity, and with key reading and the
    /// lock both off; a negative i counts as 0.
    /// </summary>
    public override void Default(int i) {
        if(i < 0) i = 0;
        _Index = i; _Value = i + 1;
        Enable = true; Exist = false;
        Protokoll = Prot._0___; ComPort = "COM1"; Baud = 9600; parity = Parity.None; DALLAS = false; ENA = false;
    }
    public override string toCSV() { return CsvZeile(_Index, Enable, _Value, Protokoll, ComPort, Baud, parity, DALLAS, ENA); }
    /// <summary>
    /// Reads in header order after Index. Baud is kept as an int and parity as a
    /// System.IO.Ports.Parity value.
    /// </summary>
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Protokoll = r.Enum(Protokoll); ComPort = r.Str(ComPort);
        Baud = r.Int(Baud); parity = r.Enum(parity); DALLAS = r.Bool(DALLAS); ENA = r.Bool(ENA);
        Exist = true;
    }
}

/// <summary>
/// Bit positions 0..9 in StammECR.Flags for the receipt and HOBEX switches below.
/// </summary>
public enum ECR_index { DR_CARD_ANPASSEN, DR_CARD_HEADER, DR_CARD_KEIN_DRUCK, DR_CARD_KOPIE, DR_CARD_KURZ, DR_MERCHANT_ANPASSEN, DR_MERCHANT_HEADER, DR_MERCHANT_KEIN_DRUCK, DR_MERCHANT_KOPIE, HOBEX_SSL }

/// <summary>
/// Card terminal (index 0..9): type, address (strIP:nPort), terminal id and password; how the
/// card-holder and merchant receipts are printed (width, printer, DR_* switches); TIP_Plu is the
/// article that books a tip given at the terminal.
/// </summary>
public class StammECR : StammExtern {
    public enum ECRTyp { SIX, HOBEX_ZVT, HOBEX_TECS }

    public const string strSection = "ECR";
    /// <summary>
    /// The Name column carries Display, and TID and PW carry strTID and strPW.
    /// </summary>
    public const string strCsvHead = "Index;Enable;Value;Name;Flags;Typ;IP;Port;TID;PW;DruCWidth;DruCardHolder;DruMWidth;DruMerchand;TIP_Plu";

    public BitArray Flags = new BitArray(16);
    public string Display = "";
    public ECRTyp ecrTyp;
    public string strIP = "";
    public int nPort;
    public string strTID = "";
    public string strPW = "";
    public int DruCWidth;
    public int DruCardHolder;
    public int DruMWidth;
    public int DruMerchand;
    public int TIP_Plu;

    public StammECR() { Default(0); }
    public StammECR(int i) { Default(i); }
    public override int Max { get { return Stamm.MAXECR - 1; } }
    public override IStamm neu(int i) { return new StammECR(i); }
    protected override string SectionName { get { return strSection; } }
    public override string CsvHead { get { return strCsvHead; } }
    /// <summary>
    /// For i = 0 this gives a SIX terminal named "Terminal 1" with no address, port 0, no
    /// credentials, both receipt widths 40, receipt printers 0 and tip article 0.
    /// </summary>
    public override void Default(int i) {
        if(i < 0) i = 0;
        Flags = new BitArray(16);
        _Index = i; _Value = i + 1;
        Enable = true; Exist = false;
        Display = "Terminal " + _Value;
        ecrTyp = ECRTyp.SIX; strIP = ""; nPort = 0; strTID = ""; strPW = "";
        DruCWidth = 40; DruCardHolder = 0; DruMWidth = 40; DruMerchand = 0; TIP_Plu = 0;
    }
    public override string toCSV() {
        return CsvZeile(_Index, Enable, _Value, Display, Flags, ecrTyp, strIP, nPort, strTID, strPW, DruCWidth, DruCardHolder, DruMWidth, DruMerchand, TIP_Plu);
    }
    /// <summary>
    /// Reads in header order after Index, then sets Exist.
    /// </summary>
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Display = r.Str(Display); Flags = r.Flags(Flags);
        ecrTyp = r.Enum(ecrTyp); strIP = r.Str(strIP); nPort = r.Int(nPort); strTID = r.Str(strTID); strPW = r.Str(strPW);
        DruCWidth = r.Int(DruCWidth); DruCardHolder = r.Int(DruCardHolder); DruMWidth = r.Int(DruMWidth); DruMerchand = r.Int(DruMerchand);
        TIP_Plu = r.Int(TIP_Plu);
        Exist = true;
    }

    /// <summary>
    /// A card payment needs the terminal licence and the terminal nEcrIndex programmed and
    /// enabled; otherwise strMsg says why not.
    /// </summary>
    public static bool Test(int nEcrIndex, out string strMsg) {
        // Cleared first, so a passed check returns an empty message.
        strMsg = "";
        // The licence check comes first, so without the licence the terminal is never looked up.
        if(!Globals.IsECR()) {
            strMsg = "ECR-Terminal nicht freigeschaltet";
            return false;
        }
        // The terminal must be found, read from a row (Exist) and enabled; any one of these
        // failing gives the same message.
        StammECR ecr = Globals.StammDaten.getStammECR(nEcrIndex, false);
        if(ecr == null || !ecr.Exist || !ecr.Enable) {
            // The message counts terminals from 1, so nEcrIndex 0 reports terminal 1.
            strMsg = string.Format("ECR-Terminal {0} nicht vorhanden", nEcrIndex + 1);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each switch below maps to one Flags bit at its ECR_index position; DR_CARD_ANPASSEN is bit 0
    /// and HOBEX_SSL is bit 9.
    /// </summary>
    public bool DR_CARD_ANPASSEN { get { return Flags[(int)ECR_index.DR_CARD_ANPASSEN]; } set { Flags[(int)ECR_index.DR_CARD_ANPASSEN] = value; } }
    public bool DR_CARD_HEADER { get { return Flags[(int)ECR_index.DR_CARD_HEADER]; } set { Flags[(int)ECR_index.DR_CARD_HEADER] = value; } }
    public bool DR_CARD_KEIN_DRUCK { get { return Flags[(int)ECR_index.DR_CARD_KEIN_DRUCK]; } set { Flags[(int)ECR_index.DR_CARD_KEIN_DRUCK] = value; } }
    public bool DR_CARD_KOPIE { get { return Flags[(int)ECR_index.DR_CARD_KOPIE]; } set { Flags[(int)ECR_index.DR_CARD_KOPIE] = value; } }
    public bool DR_CARD_KURZ { get { return Flags[(int)ECR_index.DR_CARD_KURZ]; } set { Flags[(int)ECR_index.DR_CARD_KURZ] = value; } }
    public bool DR_MERCHANT_ANPASSEN { get { return Flags[(int)ECR_index.DR_MERCHANT_ANPASSEN]; } set { Flags[(int)ECR_index.DR_MERCHANT_ANPASSEN] = value; } }
    public bool DR_MERCHANT_HEADER { get { return Flags[(int)ECR_index.DR_MERCHANT_HEADER]; } set { Flags[(int)ECR_index.DR_MERCHANT_HEADER] = value; } }
    public bool DR_MERCHANT_KEIN_DRUCK { get { return Flags[(int)ECR_index.DR_MERCHANT_KEIN_DRUCK]; } set { Flags[(int)ECR_index.DR_MERCHANT_KEIN_DRUCK] = value; } }
    public bool DR_MERCHANT_KOPIE { get { return Flags[(int)ECR_index.DR_MERCHANT_KOPIE]; } set { Flags[(int)ECR_index.DR_MERCHANT_KOPIE] = value; } }
    public bool HOBEX_SSL { get { return Flags[(int)ECR_index.HOBEX_SSL]; } set { Flags[(int)ECR_index.HOBEX_SSL] = value; } }
}

/// <summary>
/// Serial display: the customer display or the coffee-credit display of a dispenser.
/// </summary>
public class StammDisplay : StammExtern {
    public enum DispType { Kunden, Kaffee }

    public const string strSection = "Display";
    public const string strCsvHead = "Index;Enable;Value;Typ;ComPort;Zeilen;Spalten";

    public DispType dispType;
    public string ComPort = "";
    public int Zeilen;
    public int Spalten;

    public StammDisplay() { Default(0); }
    public StammDisplay(int i) { Default(i); }
    public override int Max { get { return Stamm.MAXDISPLAY - 1; } }
    public override IStamm neu(int i) { return new StammDisplay(i); }
    protected override string SectionName { get { return strSection; } }
    public override string CsvHead { get { return strCsvHead; } }
    public override void Default(int i) {
        if(i < 0) i = 0;
        _Index = i; _Value = i + 1;
        Enable = true; Exist = false;
        // Defaults to a customer display on COM1 with 2 rows of 20 columns; a negative i counts as
        // 0.
        dispType = DispType.Kunden; ComPort = "COM1"; Zeilen = 2; Spalten = 20;
    }
    public override string toCSV() { return CsvZeile(_Index, Enable, _Value, dispType, ComPort, Zeilen, Spalten); }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); dispType = r.Enum(dispType); ComPort = r.Str(ComPort);
        Zeilen = r.Int(Zeilen); Spalten = r.Int(Spalten);
        Exist = true;
    }
}

/// <summary>
/// Mobile device (waiter handheld): its address, the waiter logged in by default and the printer
/// (1-based) for its receipts.
/// </summary>
public class StammMobile : StammBase {
    /// <summary>
    /// This class derives from StammBase rather than StammExtern, so its bLocalFile does not come
    /// from the ExtLocal rule, and it sets no Max of its own.
    /// </summary>
    public const string strSection = "Mobile";
    public const string strCsvHead = "Index;Enable;Value;Name;IP;Bediener;Drucker";

    public string Display = "";
    public string strIP = "";
    public int Bediener;
    public int Drucker;

    public StammMobile() { Default(0); }
    public StammMobile(int i) { Default(i); }
    public override IStamm neu(int i) { return new StammMobile(i); }
    /// <summary>
    /// Like the device records, it is left out of the mobile layout by returning null for that
    /// filter.
    /// </summary>
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }
    public override void Default(int i) {
        if(i < 0) i = 0;
        _Index = i; _Value = i + 1;
        Enable = true; Exist = false;
        // Defaults to "Mobile n" with no address, waiter 0 and printer 0.
        Display = "Mobile " + _Value; strIP = ""; Bediener = 0; Drucker = 0;
    }
    public override string toCSV() { return CsvZeile(_Index, Enable, _Value, Display, strIP, Bediener, Drucker); }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Display = r.Str(Display); strIP = r.Str(strIP);
        Bediener = r.Int(Bediener); Drucker = r.Int(Drucker);
        Exist = true;
    }
}

/// <summary>
/// Signature creation unit of the receipts (RKSV), found by the serial number of its certificate.
/// It keeps the certificate (Base64) and the time of a failure (Ausfall) and of its end.
/// </summary>
public class StammSignatur : StammBase {
    public const string strSection = "Signatur";
    public const string strCsvHead = "Index;Enable;Value;Name;Serial;Anbieter;Zertifikat;AusfallBegin;AusfallEnde";

    public string Display = "";
    public string strSerial = "";
    public string strAnbieter = "";
    public X509Certificate2 Cert;
    /// <summary>
    /// Start and end of the last failure, where DateTime.MinValue means not recorded. A failure is
    /// open while its end is not after its start.
    /// </summary>
    DateTime dtAusfallBegin;
    DateTime dtAusfallEnde;

    public StammSignatur() { Default(0); }
    public StammSignatur(int i) { Default(i); }
    public override IStamm neu(int i) { return new StammSignatur(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }
    public override void Default(int i) {
        if(i < 0) i = 0;
        _Index = i; _Value = i + 1;
        Enable = true; Exist = false;
        // A null Cert means no certificate is stored, and toCSV then writes an empty column.
        Display = "Signatur " + _Value; strSerial = ""; strAnbieter = ""; Cert = null;
        // Both times set to MinValue means no failure is recorded.
        dtAusfallBegin = dtAusfallEnde = DateTime.MinValue;
    }
    /// <summary>
    /// Writes MinValue as an empty column and any other time as yyyy-MM-ddTHH:mm:ss.
    /// </summary>
    static string Zeit(DateTime dt) { return dt == DateTime.MinValue ? "" : dt.ToString("yyyy-MM-ddTHH:mm:ss"); }
    /// <summary>
    /// Parses with the invariant culture. An empty or unreadable column gives MinValue, so the two
    /// Zeit overloads map "" and MinValue onto each other.
    /// </summary>
    static DateTime Zeit(string s) { DateTime dt; return DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt) ? dt : DateTime.MinValue; }
    public override string toCSV() {
        // The certificate is written as the Base64 text of its raw bytes (RawData).
        return CsvZeile(_Index, Enable, _Value, Display, strSerial, strAnbieter, Cert == null ? "" : Convert.ToBase64String(Cert.RawData), Zeit(dtAusfallBegin), Zeit(dtAusfallEnde));
    }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Display = r.Str(Display); strSerial = r.Str(strSerial); strAnbieter = r.Str(strAnbieter);
        // The certificate column is read with an empty fallback and is decoded only when it holds
        // text.
        string cert = r.Str("");
        if(cert.Length > 0) {
            // Text that is not valid Base64, or not a valid certificate, throws; the catch sets
            // Cert to null instead of stopping the read. An empty column leaves Cert as it was.
            try { Cert = new X509Certificate2(Convert.FromBase64String(cert)); } catch(Exception) { Cert = null; }
        }
        // The time columns are handed the current times formatted by Zeit and then parsed back, so
        // a time written by toCSV reads back to the same second.
        dtAusfallBegin = Zeit(r.Str(Zeit(dtAusfallBegin)));
        dtAusfallEnde = Zeit(r.Str(Zeit(dtAusfallEnde)));
        Exist = true;
    }

    /// <summary>
    /// Start of the current failure. With bSetzen a failure not yet recorded starts now; with
    /// bSpeichern the record is saved at once.
    /// </summary>
    public DateTime Ausfall_begin(bool bSetzen, bool bSpeichern) {
        // A new start is set only when no failure is recorded or the last one has ended (end after
        // start), so an open failure keeps its first start. Example: with start 10:00 and no end,
        // a call at 10:05 still returns 10:00. After Ausfall_ende at 10:30, a call at 11:00 sets
        // the start to 11:00, and that failure is open again because 10:30 is before it.
        if(bSetzen && (dtAusfallBegin == DateTime.MinValue || dtAusfallEnde > dtAusfallBegin)) {
            dtAusfallBegin = DateTime.Now;
            // Saves the Signatur section through the global master data, and only when a new start
            // was set; the save is skipped when no master data are loaded.
            if(bSpeichern) Globals.StammDaten?.Save(strSection);
        }
        return dtAusfallBegin;
    }
    /// <summary>
    /// End of the last failure. With bSetzen an open failure ends now.
    /// </summary>
    public DateTime Ausfall_ende(bool bSetzen) {
        // Only an open failure gets an end: a start must be recorded and the end must not be after
        // it. Otherwise the stored end is returned unchanged, or MinValue if there is none. This
        // method does not save the record.
        if(bSetzen && dtAusfallBegin != DateTime.MinValue && dtAusfallEnde <= dtAusfallBegin)
            dtAusfallEnde = DateTime.Now;
        return dtAusfallEnde;
    }
    /// <summary>
    /// Message for a receipt signed without the unit: it records the start of the failure and
    /// names the unit and the time since when it is out of order.
    /// </summary>
    public static string AusfallMeldung(StammSignatur sig, FileStamm stamm) {
        // Without a unit, the message carries no name or time, and nothing is recorded or saved.
        if(sig == null)
            return "Signaturerstellungseinheit ausgefallen";
        // Starts a failure if none is open, without saving inside; the save follows through the
        // given stamm.
        DateTime dt = sig.Ausfall_begin(true, false);
        // Saves on every call, even when the start was already recorded; a null stamm skips the
        // save.
        stamm?.Save(strSection);
        // The time is shown to the minute as day.month.year hours:minutes, and it is the recorded
        // start, not the current time.
        return string.Format("Signaturerstellungseinheit {0} ({1}) ausgefallen seit {2:dd.MM.yyyy HH:mm}", sig.Display, sig.strSerial, dt);
    }
}

/// <summary>
/// Link to the purchasing adviser: the exchange folder (Pfad) and, unless this till is the
/// server (EK_SERVER), the server's address.
/// </summary>
public class StammEKBerater : StammBase {
    public const string strSection = "EKBerater";
    public const string strCsvHead = "Index;Enable;Value;Pfad;Server;IP";

    public string Pfad = "";
    public bool EK_SERVER;
    public string EK_IP_Adr = "";

    public StammEKBerater() { Default(0); }
    public StammEKBerater(int i) { Default(i); }
    /// <summary>
    /// Max is 0 for this record, whereas the other records take their limit from Stamm.
    /// </summary>
    public override int Max { get { return 0; } }
    public override IStamm neu(int i) { return new StammEKBerater(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }
    public override void Default(int i) {
        if(i < 0) i = 0;
        _Index = i; _Value = i + 1;
        // Unlike the other records, a fresh link starts disabled.
        Enable = false; Exist = false;
        Pfad = ""; EK_SERVER = false; EK_IP_Adr = "";
    }
    public override string toCSV() { return CsvZeile(_Index, Enable, _Value, Pfad, EK_SERVER, EK_IP_Adr); }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        // The Server and IP columns carry EK_SERVER and EK_IP_Adr.
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Pfad = r.Str(Pfad); EK_SERVER = r.Bool(EK_SERVER); EK_IP_Adr = r.Str(EK_IP_Adr);
        Exist = true;
    }
}

/// <summary>
/// Label layout: the printer (1-based) and the article printed as a test.
/// </summary>
public class StammEtikett : StammBase {
    public const string strSection = "Etikett";
    public const string strCsvHead = "Index;Enable;Value;Name;Drucker;TestPLU";

    public string Display = "";
    public int nDrucker;
    public int testPLU;

    public StammEtikett() { Default(0); }
    public StammEtikett(int i) { Default(i); }
    public override int Max { get { return Stamm.MAXETIKETT - 1; } }
    public override IStamm neu(int i) { return new StammEtikett(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }
    public override void Default(int i) {
        if(i < 0) i = 0;
        _Index = i; _Value = i + 1;
        Enable = true; Exist = false;
        // Defaults to "Etikett n", printer 1 and test article 1, so a fresh layout can be
        // test-printed at once.
        Display = "Etikett " + _Value; nDrucker = 1; testPLU = 1;
    }
    public override string toCSV() { return CsvZeile(_Index, Enable, _Value, Display, nDrucker, testPLU); }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        // Reads in header order after Index, then sets Exist.
        Enable = r.Bool(Enable); _Value = r.Int(_Value); Display = r.Str(Display); nDrucker = r.Int(nDrucker); testPLU = r.Int(testPLU);
        Exist = true;
    }
}

/// <summary>
/// One element of a label (nEtikett = index of the label): a text, an article field or a
/// barcode, placed at PosX/PosY (1/100 inch from the printer margins) in Width × Height.
/// </summary>
public class StammEtikettElem : StammBase {
    /// <summary>
    /// PLU_* kinds take their text from an article and Datum from today's date. TEXT and BARCODE
    /// have no case in ItemText and print the element's own Text.
    /// </summary>
    public enum ItemArt { TEXT, PLU_Name, PLU_Preis, PLU_Nummer, PLU_Einheit, Datum, BARCODE, PLU_Barcode }

    public const string strSection = "EtikettElem";
    public const string strCsvHead = "Index;Enable;Value;Etikett;Art;Text;PosX;PosY;Width;Height;Font;FontSize;Rechts";

    public int nEtikett;
    public ItemArt itemArt;
    public string Text = "";
    public int PosX, PosY, Width, Height;
    public string strFontName = "";
    public float fFontSize;
    public bool ET_RECHTS;

    public StammEtikettElem() { Default(0); }
    public StammEtikettElem(int i) { Default(i); }
    public override int Max { get { return Stamm.MAXETIKETTITEM - 1; } }
    public override IStamm neu(int i) { return new StammEtikettElem(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? null : strSection; }
    public override string CsvHead { get { return strCsvHead; } }
    public override void Default(int i) {
        if(i < 0) i = 0;
        _Index = i; _Value = i + 1;
        Enable = true; Exist = false;
        nEtikett = 0; itemArt = ItemArt.TEXT; Text = "";
        // The default box is 200 × 50 at the origin, in the same units as PosX and PosY.
        PosX = PosY = 0; Width = 200; Height = 50;
        strFontName = "Arial"; fFontSize = 10; ET_RECHTS = false;
    }
    public override string toCSV() { return CsvZeile(_Index, Enable, _Value, nEtikett, itemArt, Text, PosX, PosY, Width, Height, strFontName, fFontSize, ET_RECHTS); }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable); _Value = r.Int(_Value); nEtikett = r.Int(nEtikett); itemArt = r.Enum(itemArt); Text = r.Str(Text);
        PosX = r.Int(PosX); PosY = r.Int(PosY); Width = r.Int(Width); Height = r.Int(Height);
        // FontSize is a float column, read with r.Float.
        strFontName = r.Str(strFontName); fFontSize = r.Float(fFontSize); ET_RECHTS = r.Bool(ET_RECHTS);
        Exist = true;
    }
    /// <summary>
    /// The text the element prints for the article.
    /// </summary>
    public string ItemText(StammPLU plu) {
        // A null article gives an empty string for every article field, while TEXT and BARCODE
        // fall to the default case and return Text.
        switch(itemArt) {
            case ItemArt.PLU_Name: return plu?.LstDisplay ?? "";
            // Only price level 1 is printed. An article without that price prints nothing;
            // otherwise the text is the formatted price, a blank and Stamm.EUR.
            case ItemArt.PLU_Preis: return plu == null || plu.nPreis1 == KEIN_WERT ? "" : helper.Ziff2Komm(plu.nPreis1, ',') + " " + Stamm.EUR;
            // Prints the 1-based article number, so Index 11 prints 12.
            case ItemArt.PLU_Nummer: return plu?.Value.ToString() ?? "";
            case ItemArt.PLU_Einheit: return plu?.Einheit ?? "";
            // Uses today's date and ignores the article.
            case ItemArt.Datum: return DateTime.Now.ToString("dd.MM.yyyy");
            case ItemArt.PLU_Barcode: return plu?.Barcode ?? "";
            default: return Text;
        }
    }
}
}
