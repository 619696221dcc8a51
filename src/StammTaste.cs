using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Kassa {
public enum TA_index { NUR_CHEF_BEDIENER, TEXT_UEBERNAHME, FREITEXT, TRANSPARENT, KEIN_RAND, ABRUNDUNG, RUND, KEIN_PREIS, KUNDENTEXT, BEREICH_LISTE, NR_LINKS }

/// <summary>
/// One key of the layout: a page key (section strSection, numbers per page from the page's
/// TastOff, 10 per row) or a key of the digit block (strSectionZiff). KeyID is the function, Mode
/// and Value its parameters (e.g. FIX_ARTIKEL: Mode = ArtikelArt, Value = 0-based record index).
/// SizeX/SizeY and PosX/PosY size and shift the key within its grid cell.
/// </summary>
public class StammTaste : StammBase {
    public const string strSection = "Taste";
    public const string strSectionZiff = "Ziff";
    public const string strSectionMobile = "TasteMobile";
    public const string strSectionZiffMobile = "ZiffMobile";
    public const string strCsvHead = "Index;Enable;KeyID;Value;Mode;Font;BackColor;ForeColor;Text;DoubleX;DoubleY;PosX;PosY;Flags;BorderColor";

    public BitArray Flags = new BitArray(16);
    public KEY.ID KeyID;
    public int Mode;
    public int nFont;
    public Color BackColor;
    public Color ForeColor;
    public Color BorderColor;
    public string Text = "";
    public int SizeX;
    public int SizeY;
    public int PosX;
    public int PosY;
    bool _IsZiff;

    public StammTaste() { Default(0); }
    public StammTaste(int i, bool bZiff) { _IsZiff = bZiff; Default(i); }

    public bool IsZiff { get { return _IsZiff; } }
    public override int Max { get { return Stamm.MAXTASTE; } }
    public override IStamm neu(int i) { return new StammTaste(i, _IsZiff); }
    public override string Section(LayoutFilter filt) {
        if(filt == LayoutFilter.mobile) return _IsZiff ? strSectionZiffMobile : strSectionMobile;
        return _IsZiff ? strSectionZiff : strSection;
    }
    public override bool bLayout { get { return true; } }
    public override string CsvHead { get { return strCsvHead; } }

    public override void Default(int i) {
        if(i < 0) i = 0;
        Flags = new BitArray(16);
        _Index = i;
        _Value = 0;
        Enable = true;
        Exist = false;
        KeyID = KEY.ID.none;
        Mode = 0;
        nFont = 0;
        BackColor = Color.LightGray;
        ForeColor = Color.Black;
        BorderColor = Color.DimGray;
        Text = "";
        SizeX = 1;
        SizeY = 1;
        PosX = 0;
        PosY = 0;
    }

    public override string toCSV() {
        return CsvZeile(_Index, Enable, KeyID, _Value, Mode, nFont, BackColor, ForeColor, Text, SizeX, SizeY, PosX, PosY, Flags, BorderColor);
    }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable);
        KeyID = r.Enum(KeyID);
        _Value = r.Int(_Value);
        Mode = r.Int(Mode);
        nFont = r.Int(nFont);
        BackColor = r.Farbe(BackColor);
        ForeColor = r.Farbe(ForeColor);
        Text = r.Str(Text);
        SizeX = r.Int(SizeX);
        SizeY = r.Int(SizeY);
        PosX = r.Int(PosX);
        PosY = r.Int(PosY);
        Flags = r.Flags(Flags);
        BorderColor = r.Farbe(BorderColor);
        Exist = true;
    }

    /// <summary>
    /// Takes over the other key; with bIndex false this key keeps its own number.
    /// </summary>
    public void Copy(StammTaste other, bool bIndex) {
        int nIndex = _Index;
        bool bZiff = _IsZiff;
        Copy(other);
        if(!bIndex) {
            _Index = nIndex;
            _IsZiff = bZiff;
        }
    }

    /// <summary>
    /// For a FIX_BEREICH key (Mode = BereichArt, Value = 0-based area number): when the area is
    /// open in Bereiche (one list per BereichArt, BAR areas per waiter), nIndex is its position,
    /// the key takes the colours of the waiter who holds it (if he has his own colours),
    /// strName gets the area's name and the open amount is returned; otherwise "".
    /// </summary>
    public static string GetBereichColors(StammTaste taste, int nKellner, List<BereichBed>[] Bereiche, ref int nIndex, ref Color back, ref Color text, out string strName) {
        strName = "";
        if(taste == null || Bereiche == null) return "";
        int nArt = taste.Mode;
        if(nArt < 0 || nArt >= Bereiche.Length || Bereiche[nArt] == null) return "";
        int nNum = taste.Value + 1;
        nIndex = Bereiche[nArt].FindIndex(b => b.bereich.nNum == nNum && ((BereichArt)nArt != BereichArt.BAR || b.bereich.Kel == nKellner));
        if(nIndex < 0) return "";
        BereichBed bb = Bereiche[nArt][nIndex];
        StammBediener bed = bb.bereich.Kel > 0 ? Globals.StammDaten.getStammKellner(bb.bereich.Kel, false, true) : null;
        if(!StammBediener.IsNullOrEmpty(bed) && bed.KB_COLOR) {
            back = bed.KelColor;
            text = bed.KelFontColor;
        }
        strName = bb.bereich.Name;
        return bb.strBetrag;
    }

    #region Flags
    public bool NUR_CHEF_BEDIENER { get { return Flags[(int)TA_index.NUR_CHEF_BEDIENER]; } set { Flags[(int)TA_index.NUR_CHEF_BEDIENER] = value; } }
    public bool TEXT_UEBERNAHME { get { return Flags[(int)TA_index.TEXT_UEBERNAHME]; } set { Flags[(int)TA_index.TEXT_UEBERNAHME] = value; } }
    public bool FREITEXT { get { return Flags[(int)TA_index.FREITEXT]; } set { Flags[(int)TA_index.FREITEXT] = value; } }
    public bool TRANSPARENT { get { return Flags[(int)TA_index.TRANSPARENT]; } set { Flags[(int)TA_index.TRANSPARENT] = value; } }
    public bool KEIN_RAND { get { return Flags[(int)TA_index.KEIN_RAND]; } set { Flags[(int)TA_index.KEIN_RAND] = value; } }
    public bool ABRUNDUNG { get { return Flags[(int)TA_index.ABRUNDUNG]; } set { Flags[(int)TA_index.ABRUNDUNG] = value; } }
    public bool RUND { get { return Flags[(int)TA_index.RUND]; } set { Flags[(int)TA_index.RUND] = value; } }
    public bool KEIN_PREIS { get { return Flags[(int)TA_index.KEIN_PREIS]; } set { Flags[(int)TA_index.KEIN_PREIS] = value; } }
    public bool KUNDENTEXT { get { return Flags[(int)TA_index.KUNDENTEXT]; } set { Flags[(int)TA_index.KUNDENTEXT] = value; } }
    public bool BEREICH_LISTE { get { return Flags[(int)TA_index.BEREICH_LISTE]; } set { Flags[(int)TA_index.BEREICH_LISTE] = value; } }
    public bool NR_LINKS { get { return Flags[(int)TA_index.NR_LINKS]; } set { Flags[(int)TA_index.NR_LINKS] = value; } }

    /// <summary>
    /// The switches that mean something for the key's function (used by the key setup).
    /// </summary>
    public bool canFREITEXT { get { return KeyID == KEY.ID.FIX_ARTIKEL || KeyID == KEY.ID.ARTIKEL || KeyID == KEY.ID.Termin; } }
    public bool canKUNDENTEXT { get { return KeyID == KEY.ID.BEREICH || KeyID == KEY.ID.FIX_BEREICH; } }
    public bool canPREIS { get { return KeyID == KEY.ID.FIX_ARTIKEL || KeyID == KEY.ID.FIX_BEREICH || KeyID == KEY.ID.FIX_BEDIENER || KeyID == KEY.ID.VAR_BEDIENER; } }
    public bool canBEREICH_LISTE { get { return KeyID == KEY.ID.BEREICH || KeyID == KEY.ID.FIX_BEREICH || KeyID == KEY.ID.SEL_BEREICH || KeyID == KEY.ID.BAR || KeyID == KEY.ID.CLR || KeyID == KEY.ID.FIX_BEDIENER || KeyID == KEY.ID.VAR_BEDIENER; } }
    #endregion
}

/// <summary>
/// One page of keys: Size is columns × rows of the grid, TastOff the number of its first key.
/// </summary>
public class StammSeite : StammBase {
    public const string strSection = "Seite";
    public const string strSectionMobile = "SeiteMobile";
    public const string strCsvHead = "Index;Enable;Font;Zeilen;Spalten;BackColor;ForeColor;Text;TastOff;FreiPos;Fullscreen;Image;Flags";

    enum SE_index { TastClose, Mobile, Liste }

    public BitArray Flags = new BitArray(8);
    public int nFont;
    public Size Size;
    public Color BackColor;
    public Color ForeColor;
    public string Text = "";
    public int TastOff;
    /// <summary>
    /// Keys are placed freely instead of in the grid.
    /// </summary>
    public bool FreiPos;
    public bool FullScreen;
    public string BKImage = "";

    public StammSeite() { Default(0); }
    public StammSeite(int i) { Default(i); }

    public override int Max { get { return Stamm.MAXPAGE + Stamm.EXTRAPAGE - 1; } }
    public override IStamm neu(int i) { return new StammSeite(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? strSectionMobile : strSection; }
    public override bool bLayout { get { return true; } }
    public override string CsvHead { get { return strCsvHead; } }

    /// <summary>
    /// A page holds 120 keys (10 × 12), so page n starts at key n * 120.
    /// </summary>
    public override void Default(int i) {
        if(i < 0) i = 0;
        Flags = new BitArray(8);
        _Index = i;
        _Value = i + 1;
        Enable = true;
        Exist = false;
        nFont = 0;
        Size = new Size(Stamm.PLUHORIZONTAL, Stamm.PLUVERTICAL);
        BackColor = Color.WhiteSmoke;
        ForeColor = Color.Black;
        Text = "Seite " + _Value;
        TastOff = i * Stamm.PLUHORIZONTAL * Stamm.PLUVERTICAL;
        FreiPos = false;
        FullScreen = false;
        BKImage = "";
    }

    public override string toCSV() {
        return CsvZeile(_Index, Enable, nFont, Size.Height, Size.Width, BackColor, ForeColor, Text, TastOff, FreiPos, FullScreen, BKImage, Flags);
    }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable);
        nFont = r.Int(nFont);
        Size.Height = r.Int(Size.Height);
        Size.Width = r.Int(Size.Width);
        BackColor = r.Farbe(BackColor);
        ForeColor = r.Farbe(ForeColor);
        Text = r.Str(Text);
        TastOff = r.Int(TastOff);
        FreiPos = r.Bool(FreiPos);
        FullScreen = r.Bool(FullScreen);
        BKImage = r.Str(BKImage);
        Flags = r.Flags(Flags);
        _Value = _Index + 1;
        Exist = true;
    }

    /// <summary>
    /// A key closes the page again; the page is meant for the mobile devices; the page shows a
    /// list.
    /// </summary>
    public bool TastClose { get { return Flags[(int)SE_index.TastClose]; } set { Flags[(int)SE_index.TastClose] = value; } }
    public bool Mobile { get { return Flags[(int)SE_index.Mobile]; } set { Flags[(int)SE_index.Mobile] = value; } }
    public bool Liste { get { return Flags[(int)SE_index.Liste]; } set { Flags[(int)SE_index.Liste] = value; } }
}

/// <summary>
/// One of the eight numbered fonts (nFont of keys, pages and screen elements).
/// </summary>
public class StammFont : StammBase {
    /// <summary>
    /// Fonts with a fixed meaning: NORMAL is font 0.
    /// </summary>
    public enum Key { NORMAL }

    public const string strSection = "Font";
    public const string strSectionMobile = "FontMobile";
    public const string strCsvHead = "Index;Enable;Name;Size;Style";

    public string FontName = "Arial";
    public float FontSize = 12;
    public FontStyle FontStyle;

    /// <summary>
    /// The font as set up: name, size and style.
    /// </summary>
    public Font font {
        get {
            try { return new Font(FontName, FontSize, FontStyle); }
            catch(Exception) { return new Font(FontFamily.GenericSansSerif, FontSize, FontStyle); }
        }
        set {
            FontName = value.Name;
            FontSize = value.Size;
            FontStyle = value.Style;
        }
    }

    public StammFont() { Default(0); }
    public StammFont(int i) { Default(i); }

    public override int Max { get { return Stamm.MAXFONT - 1; } }
    public override IStamm neu(int i) { return new StammFont(i); }
    public override string Section(LayoutFilter filt) { return filt == LayoutFilter.mobile ? strSectionMobile : strSection; }
    public override bool bLayout { get { return true; } }
    public override string CsvHead { get { return strCsvHead; } }

    static readonly float[] DefSize = { 12, 9, 16, 20, 24, 10, 14, 28 };
    /// <summary>
    /// All eight fonts exist from the start, each in its own size.
    /// </summary>
    public override void Default(int i) {
        if(i < 0) i = 0;
        _Index = i;
        _Value = i + 1;
        Enable = true;
        Exist = i < Stamm.MAXFONT;
        FontName = "Arial";
        FontSize = DefSize[i % DefSize.Length];
        FontStyle = i == 2 || i == 3 ? FontStyle.Bold : FontStyle.Regular;
    }
    public override string toCSV() {
        return CsvZeile(_Index, Enable, FontName, FontSize, FontStyle);
    }
    public override void fromCSV(string[] str, int off, int[] ind = null) {
        CsvLeser r = Leser(str, off, ind);
        Enable = r.Bool(Enable);
        FontName = r.Str(FontName);
        FontSize = r.Float(FontSize);
        FontStyle = r.Enum(FontStyle);
        Exist = true;
    }
}
}
