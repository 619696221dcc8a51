using System;
using System.Collections;
using System.Drawing;
using System.IO.Ports;

namespace Kassa {
/// <summary>
/// Colours and font number of one screen element.
/// </summary>
public class CtrlColor : ICloneable {
    public Color BackGround = Color.White;
    public Color ForeGround = Color.Black;
    public Color Border = Color.Black;
    public int nFont;
    public object Clone() { return MemberwiseClone(); }
}

/// <summary>
/// Serial barcode scanner (StammSystem.Key.SCANNER / SCANNER2): port settings, the prefix the
/// scanner puts before each code, and whether scale codes book a department (IsSparte) or an
/// article.
/// </summary>
public class ScannerSetup : ICloneable {
    public bool bEnable;
    public string ComPort = "COM1";
    public int Baud = 9600;
    public Parity parity = Parity.None;
    public string Prefix = "";
    public bool IsSparte;
    public object Clone() { return MemberwiseClone(); }
    public override string ToString() { return string.Join("|", bEnable, ComPort, Baud, parity, Prefix, IsSparte); }
    public void Parse(string s) {
        string[] t = (s ?? "").Split('|');
        if(t.Length < 6) return;
        bEnable = CSV.Bool(t[0], bEnable);
        ComPort = t[1];
        Baud = helper.Ziff(t[2], Baud);
        Enum.TryParse(t[3], true, out parity);
        Prefix = t[4];
        IsSparte = CSV.Bool(t[5], IsSparte);
    }
}

/// <summary>
/// Web server for the mobile devices (StammSystem.Key.Mobile): it runs on the machine named
/// MachineName (any machine when empty), unless bServer hands it to the server program.
/// </summary>
public class MobileSetup : ICloneable {
    public bool bEnable;
    public bool bServer;
    public string MachineName = "";
    public int Port = 8080;
    public bool bHTTPS;
    public object Clone() { return MemberwiseClone(); }
    public override string ToString() { return string.Join("|", bEnable, bServer, MachineName, Port, bHTTPS); }
    public void Parse(string s) {
        string[] t = (s ?? "").Split('|');
        if(t.Length < 5) return;
        bEnable = CSV.Bool(t[0], bEnable);
        bServer = CSV.Bool(t[1], bServer);
        MachineName = t[2];
        Port = helper.Ziff(t[3], Port);
        bHTTPS = CSV.Bool(t[4], bHTTPS);
    }
}

/// <summary>
/// Import of another system's receipts (StammSystem.Key.XML_Import), run on the machine named
/// MachineName (any machine when empty), unless bServer hands it to the server program.
/// </summary>
public class XML_ImportSetup : ICloneable {
    public bool FremdImportEnable;
    public bool bServer;
    public string MachineName = "";
    public object Clone() { return MemberwiseClone(); }
    public override string ToString() { return string.Join("|", FremdImportEnable, bServer, MachineName); }
    public void Parse(string s) {
        string[] t = (s ?? "").Split('|');
        if(t.Length < 3) return;
        FremdImportEnable = CSV.Bool(t[0], FremdImportEnable);
        bServer = CSV.Bool(t[1], bServer);
        MachineName = t[2];
    }
}

public enum SY_index { Abr_Auto, Abr_Backup, Abr_BonNum, Abr_Detail, Abr_Druck, Abr_ECRAbre, Abr_KellAlle, Abr_KellSpa, Abr_NullBon, Abr_NurTagende, Abr_Schank, Abr_Sparten, Export_AfterExport, GutscheinDetail, KassaServer }

/// <summary>
/// One system setting, addressed by its Key: a number (Value), a text (strValue), colours and font
/// (ctrlColor), switches (Flags, e.g. the Abr_* of the closings) and, for some keys, the setup of
/// a device. The key decides the section: settings of the screen layout go to
/// strSectionLayout (per machine when the layout is local), settings of this machine to
/// strSectionLocal, the mobile layout to strSectionMobile, all others to strSection.
/// </summary>
public class StammSystem : StammBase {
    /// <summary>
    /// Several names stand for one setting (e.g. DISPLAY, AnzeigeFarbe, ButtonTechL and Display are
    /// the display colours of a local layout); they share the value and so the record.
    /// </summary>
    public enum Key {
        // Layout
        Gesamt, Remote, Display, DisplayRemote, Training, TrainingRemote, Liste, ListeRemote, ListeFertig, ListeFertigRemote,
        ListeSel, ListeRemoteSel, ButtonDialog, ButtonDialogRemote, eLocal, eLayout,
        AnzZiff_X, AnzZiff_Y, AnzZiff_Xlocal, AnzZiff_Ylocal, SeiteAnz, SeiteAnzLocal, SeiteStart, SeiteStartLocal,
        SeiteTabLinks, SeiteTabLinksLocal, SeiteTabVorh, SeiteTabVorhLocal, TabHoehe, TabHoeheGlobal, LayoutType,
        DisplayHoehe, DisplayZeilen, BonListHoehe, BonListZeilen, BonListEinzelPreis, DlgBackColor,
        MainSplitPosSenkrAL, MainSplitPosSenkrAG, MainSplitPosWaagrAL, MainSplitPosWaagrAG, MainButtonFontAL, MainButtonFontAG,
        // Local (this machine)
        MainPosX, MainPosY, MainWidth, MainHeight, MainIsMaximized, TastLocal, TastPreis, TastPluNr, DruckLocal, ExtLocal, CheckBackupUSB,
        KassenID, VK_Stelle,
        // Global
        TagAbschluss, MonAbschluss, AbrechnungAnsicht, AbrUKHinweisTag, AbrUKHinweisMonat, AbrMachineName, KellPflicht,
        SCANNER, SCANNER2, Mobile, XML_Import,
        Netto, RabattRundung, SchlossDrucker, AbrechnungDrucker, AbrechnungDrucker2, BonPWD, AbrPWD, ProgPWD,
        SchlPflicht, Bonliste, BonlisteUmdrehen, TagEnde, TagEnde24h, SplitMode, LagerBelegAuto, LagerDruck, LagerDrucker,
        AusfallMeldung, UID_Nummer, BonAufAbrDruck, DefBediener, ExportUTF8, ImportExportPfad, KellDienstAbr, OnScreen, SperrSchirm, TastenTon,

        GlobalFarbe = Gesamt, CtrlColorMobile = Remote, BackColor = Gesamt,
        DISPLAY = Display, DISPLAY_ONLINE = DisplayRemote, DISPLAY_TRAINING = Training, DISPLAY_ONLINE_TRAINING = TrainingRemote,
        AnzeigeFarbe = Display, AnzeigeFarbeGlobal = DisplayRemote, AnzeigeFarbeTraining = Training, AnzeigeFarbeTrainingGlob = TrainingRemote,
        ButtonTechL = Display, ButtonTechn = DisplayRemote, ButtonTrainL = Training, ButtonTrain = TrainingRemote,
        DisplayLayout = Display, TrainingLayout = Training, BonListe = Liste, BonListeGlobal = ListeRemote,
        BonListLayout = Liste, BonListLayoutFertig = ListeFertig, BonListSelLayout = ListeSel,
        Scanner1 = SCANNER
    }

    public const string strSection = "System";
    public const string strSectionLocal = "Local";
    public const string strSectionLayout = "SystemLayout";
    public const string strSectionMobile = "SystemMobile";
    public const string strCsvHead = "Index;Key;Value;String;Flags;BackColor;ForeColor;Border;Font;Setup";
    public const string strCsvHeadKurz = "Index;Key;Value";

    public Key key;
    public string strValue = "";
    public CtrlColor ctrlColor = new CtrlColor();
    public ScannerSetup scanner;
    public MobileSetup mobile;
    public XML_ImportSetup XmlImport;
    public BitArray Flags = new BitArray(32);

    public bool Abr_Auto { get { return Flags[(int)SY_index.Abr_Auto]; } set { Flags[(int)SY_index.Abr_Auto] = value; } }
    public bool Abr_Backup { get { return Flags[(int)SY_index.Abr_Backup]; } set { Flags[(int)SY_index.Abr_Backup] = value; } }
    public bool Abr_BonNum { get { return Flags[(int)SY_index.Abr_BonNum]; } set { Flags[(int)SY_index.Abr_BonNum] = value; } }
    public bool Abr_Detail { get { return Flags[(int)SY_index.Abr_Detail]; } set { Flags[(int)SY_index.Abr_Detail] = value; } }
    public bool Abr_Druck { get { return Flags[(int)SY_index.Abr_Druck]; } set { Flags[(int)SY_index.Abr_Druck] = value; } }
    public bool Abr_ECRAbre { get { return Flags[(int)SY_index.Abr_ECRAbre]; } set { Flags[(int)SY_index.Abr_ECRAbre] = value; } }
    public bool Abr_KellAlle { get { return Flags[(int)SY_index.Abr_KellAlle]; } set { Flags[(int)SY_index.Abr_KellAlle] = value; } }
    public bool Abr_KellSpa { get { return Flags[(int)SY_index.Abr_KellSpa]; } set { Flags[(int)SY_index.Abr_KellSpa] = value; } }
    public bool Abr_NullBon { get { return Flags[(int)SY_index.Abr_NullBon]; } set { Flags[(int)SY_index.Abr_NullBon] = value; } }
    public bool Abr_NurTagende { get { return Flags[(int)SY_index.Abr_NurTagende]; } set { Flags[(int)SY_index.Abr_NurTagende] = value; } }
    public bool Abr_Schank { get { return Flags[(int)SY_index.Abr_Schank]; } set { Flags[(int)SY_index.Abr_Schank] = value; } }
    public bool Abr_Sparten { get { return Flags[(int)SY_index.Abr_Sparten]; } set { Flags[(int)SY_index.Abr_Sparten] = value; } }
    public bool Export_AfterExport { get { return Flags[(int)SY_index.Export_AfterExport]; } set { Flags[(int)SY_index.Export_AfterExport] = value; } }
    public bool GutscheinDetail { get { return Flags[(int)SY_index.GutscheinDetail]; } set { Flags[(int)SY_index.GutscheinDetail] = value; } }
    public bool KassaServer { get { return Flags[(int)SY_index.KassaServer]; } set { Flags[(int)SY_index.KassaServer] = value; } }

    public StammSystem() { Default(0); }
    public StammSystem(Key k) { Default((int)k); }

    /// <summary>
    /// The section a key belongs to, see the class summary.
    /// </summary>
    public static string KeySection(Key k, bool bMobile) {
        if(bMobile) return strSectionMobile;
        if(k <= Key.MainButtonFontAG) return strSectionLayout;
        if(k <= Key.VK_Stelle) return strSectionLocal;
        return strSection;
    }

    public override IStamm neu(int i) { return new StammSystem((Key)i); }
    public override string Section(LayoutFilter filt) {
        if(filt == LayoutFilter.mobile) return strSectionMobile;
        return KeySection(key, false);
    }
    public override bool bLayout { get { return KeySection(key, false) == strSectionLayout; } }
    public override bool bLocalFile { get { return KeySection(key, false) == strSectionLocal; } }
    public override string CsvHead { get { return strCsvHead; } }
    public override string CsvHeadKurz { get { return strCsvHeadKurz; } }

    /// <summary>
    /// Every key exists with its default; the defaults give a readable screen without any
    /// programming.
    /// </summary>
    public override void Default(int i) {
        _Index = i;
        key = (Key)i;
        Exist = true;
        Enable = true;
        strValue = "";
        Flags = new BitArray(32);
        ctrlColor = new CtrlColor();
        scanner = key == Key.SCANNER || key == Key.SCANNER2 ? new ScannerSetup() : null;
        mobile = key == Key.Mobile ? new MobileSetup() : null;
        XmlImport = key == Key.XML_Import ? new XML_ImportSetup() : null;
        switch(key) {
            case Key.Gesamt: case Key.Remote: ctrlColor.BackGround = Color.LightGray; break;
            case Key.Display: case Key.DisplayRemote: ctrlColor.BackGround = Color.Black; ctrlColor.ForeGround = Color.Lime; ctrlColor.nFont = 2; break;
            case Key.Training: case Key.TrainingRemote: ctrlColor.BackGround = Color.DarkRed; ctrlColor.ForeGround = Color.White; ctrlColor.nFont = 2; break;
            case Key.ListeFertig: case Key.ListeFertigRemote: ctrlColor.BackGround = Color.Honeydew; break;
            case Key.ListeSel: case Key.ListeRemoteSel: ctrlColor.BackGround = Color.LightSkyBlue; break;
            case Key.ButtonDialog: case Key.ButtonDialogRemote: ctrlColor.BackGround = Color.LightSteelBlue; break;
            case Key.eLocal: case Key.eLayout: ctrlColor.BackGround = Color.Gainsboro; break;
            case Key.DlgBackColor: ctrlColor.BackGround = Color.WhiteSmoke; break;
            case Key.AnzZiff_X: case Key.AnzZiff_Xlocal: Value = 4; break;
            case Key.AnzZiff_Y: case Key.AnzZiff_Ylocal: Value = 5; break;
            case Key.SeiteAnz: case Key.SeiteAnzLocal: case Key.SeiteStart: case Key.SeiteStartLocal: Value = 1; break;
            case Key.SeiteTabVorh: case Key.SeiteTabVorhLocal: Value = 1; break;
            case Key.TabHoehe: case Key.TabHoeheGlobal: Value = 40; break;
            case Key.DisplayHoehe: Value = 60; break;
            case Key.DisplayZeilen: Value = 2; break;
            case Key.BonListHoehe: Value = 4; break;
            case Key.BonListZeilen: Value = 1; break;
            case Key.MainSplitPosSenkrAL: case Key.MainSplitPosSenkrAG: Value = Stamm.SPLITTER_DEF_S; break;
            case Key.MainSplitPosWaagrAL: case Key.MainSplitPosWaagrAG: Value = Stamm.SPLITTER_DEF_W; break;
            case Key.MainWidth: Value = 1024; break;
            case Key.MainHeight: Value = 768; break;
            case Key.ExportUTF8: Value = 1; break;
            default: Value = 0; break;
        }
    }

    /// <summary>
    /// Field order must match strCsvHead; the first three columns are the short form of
    /// strCsvHeadKurz.
    /// </summary>
    public override string toCSV() {
        string setup = scanner != null ? scanner.ToString() : mobile != null ? mobile.ToString() : XmlImport != null ? XmlImport.ToString() : "";
        return CsvZeile(_Index, key, Value, strValue, Flags, ctrlColor.BackGround, ctrlColor.ForeGround, ctrlColor.Border, ctrlColor.nFont, setup);
    }
    public override string toCSVKurz() {
        return CsvZeile(_Index, key, Value);
    }
    /// <summary>
    /// The key is read by name; a row without a Key column takes it from Index.
    /// </summary>
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Key k = r.Enum((Key)_Index);
        if(k != key) { Default((int)k); }
        Value = r.Int(Value);
        strValue = r.Str(strValue);
        Flags = r.Flags(Flags);
        ctrlColor.BackGround = r.Farbe(ctrlColor.BackGround);
        ctrlColor.ForeGround = r.Farbe(ctrlColor.ForeGround);
        ctrlColor.Border = r.Farbe(ctrlColor.Border);
        ctrlColor.nFont = r.Int(ctrlColor.nFont);
        string setup = r.Str("");
        if(scanner != null) scanner.Parse(setup);
        if(mobile != null) mobile.Parse(setup);
        if(XmlImport != null) XmlImport.Parse(setup);
        Exist = true;
    }
}
}
