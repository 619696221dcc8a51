/*
 * Builds the raw byte stream for a receipt printout and orders receipt records. BonBuffer collects
 * text, printer control sequences, QR codes and bitmaps in one in-memory stream, choosing the text
 * encoding and command bytes by printer type. ESCP supplies those command sequences per DruTyp and
 * returns an empty array for types it has none for, so callers can append its result without
 * checking the type. BonList_Sort orders Bon records for the various report layouts. Callers read
 * the finished output through Bytes together with Length.
 */
namespace Kassa
{
using System;
using System.Drawing;
using System.IO;
using System.Text;
/// <summary>
/// Comparer for List.Sort over Bon records; null records sort before any non-null one.
/// </summary>
public class BonList_Sort : System.Collections.Generic.IComparer<Bon>
{
/// <summary>
/// When true, all modes except NUMMER and BELEG first group records by calendar day before their
/// own keys.
/// </summary>
public bool bTaeglich;
public enum Sort
{
SPA,
PREISEBENE,
TYP,
DATUM,
BELEG,
NUMMER
}
public Sort sort;
public BonList_Sort(Sort _sort)
{
sort = _sort;
bTaeglich = false;
}
/// <summary>
/// Each mode runs its own chain of keys and returns at the first difference; modes that fall
/// through end with a text comparison.
/// </summary>
public int Compare(Bon x, Bon y)
{
if (x == null)
{
if (y != null)
{
// x is null, y is not, therefore
// return -1 indicating x < y.
return -1;
}
else
{
// x and y are equal as they are both
// null.
return 0;
}
}
else
{
//x is not null
if (y == null)
{
// y is null which means that x > y.
return 1;
}
else
{
if (sort == Sort.NUMMER)
{
// Plain subtraction of the numbers, so the sign alone carries the order.
return x.bereich.nNum - y.bereich.nNum;
}
if (sort == Sort.BELEG)
{
// BELEG orders by receipt timestamp, then receipt number, and returns 0 on a tie without
// consulting the text.
if (x.BelegDatumUhrzeit < y.BelegDatumUhrzeit)
{
return -1;
}
else
{
if (x.BelegDatumUhrzeit > y.BelegDatumUhrzeit)
{
return 1;
}
}

if (x.BelegNummer < y.BelegNummer)
{
return -1;
}
else
{
if (x.BelegNummer > y.BelegNummer)
{
return 1;
}
}
return 0;
}

// Year, month and day are compared one at a time, so the time of day never affects this step.
if (bTaeglich || sort == Sort.DATUM)
{
if (x.Year != y.Year)
{
return x.Year - y.Year;
}
if (x.Month != y.Month)
{
return x.Month - y.Month;
}
if (x.Day != y.Day)
{
return x.Day - y.Day;
}
}
// DATUM stops after the day, so two records of the same day count as equal whatever their text.
if (sort == Sort.DATUM)
{
return 0;
}

// In the remaining modes every ZahlArt row goes after every other row type.
if ((x.ZeileArt == Bon.Zeile.ZahlArt) && (y.ZeileArt != Bon.Zeile.ZahlArt))
{
return 1;
}
if ((x.ZeileArt != Bon.Zeile.ZahlArt) && (y.ZeileArt == Bon.Zeile.ZahlArt))
{
return -1;
}
// SPA orders by Sparte, then PreisEbene, then text; PREISEBENE has no block of its own and goes
// straight to the text comparison.
if (sort == Sort.SPA)
{
if (x.Sparte != y.Sparte)
{
return x.Sparte - y.Sparte;
}
if (x.PreisEbene != y.PreisEbene)
{
return x.PreisEbene - y.PreisEbene;
}
}
// TYP puts every SpaSteuer row after all others.
if (sort == Sort.TYP)
{
if (x.ZeileArt == Bon.Zeile.SpaSteuer)
{
if (y.ZeileArt != Bon.Zeile.SpaSteuer)
{
return 1;
}
// Two SpaSteuer rows are ordered by mwstTyp, then MWST rate, then rows with KEIN_RKSV_RC set
// first, then Sparte.
if (x.mwstTyp != y.mwstTyp)
{
return (int)x.mwstTyp - (int)y.mwstTyp;
}
if (x.MWST != y.MWST)
{
return x.MWST - y.MWST;
}
if (x.KEIN_RKSV_RC != y.KEIN_RKSV_RC)
{
return (y.KEIN_RKSV_RC ? 1 : 0) - (x.KEIN_RKSV_RC ? 1 : 0);
}
return x.Sparte - y.Sparte;
}
// When only y is a SpaSteuer row, x comes first.
if (y.ZeileArt == Bon.Zeile.SpaSteuer)
{
if (x.ZeileArt != Bon.Zeile.SpaSteuer)
{
return -1;
}
if (x.mwstTyp != y.mwstTyp)
{
return (int)y.mwstTyp - (int)x.mwstTyp;
}
if (x.MWST != y.MWST)
{
return y.MWST - x.MWST;
}
if (x.KEIN_RKSV_RC != y.KEIN_RKSV_RC)
{
return (x.KEIN_RKSV_RC ? 1 : 0) - (y.KEIN_RKSV_RC ? 1 : 0);
}
return x.Sparte - y.Sparte;
}
// Among rows whose Sparte is below MAXSPARTE, those flagged KEIN_RKSV_RC go after unflagged ones.
if (((x.Sparte < Stamm.MAXSPARTE) && x.KEIN_RKSV_RC) && ((y.Sparte < Stamm.MAXSPARTE) && !y.KEIN_RKSV_RC))
{
return 1;
}
if (((x.Sparte < Stamm.MAXSPARTE) && !x.KEIN_RKSV_RC) && ((y.Sparte < Stamm.MAXSPARTE) && y.KEIN_RKSV_RC))
{
return -1;
}
// A SpaKassa row goes after SpaZeile rows and after the SUMVERKAUF total, but before any Sparte
// above that total.
if (x.ZeileArt == Bon.Zeile.SpaKassa)
{
if (y.ZeileArt == Bon.Zeile.SpaZeile)
{
return 1;
}
if (y.Sparte == (int)Stamm.SPA.SUMVERKAUF)
{
return 1;
}
if (y.Sparte > (int)Stamm.SPA.SUMVERKAUF)
{
return -1;
}
}
if (y.ZeileArt == Bon.Zeile.SpaKassa)
{
if (x.ZeileArt == Bon.Zeile.SpaZeile)
{
return -1;
}
if (x.Sparte == (int)Stamm.SPA.SUMVERKAUF)
{
return -1;
}
if (x.Sparte > (int)Stamm.SPA.SUMVERKAUF)
{
return 1;
}
}
if (x.Sparte != y.Sparte)
{
return x.Sparte - y.Sparte;
}
}

// Last resort: string.CompareTo, which follows the current culture's rules.
if (x.Text != y.Text)
{
return x.Text.CompareTo(y.Text);
}

return 0;
}
}
}
}

/// <summary>
/// Static builders for printer command sequences; each method picks a byte array by DruTyp, and
/// types without a branch get an empty array.
/// </summary>
public class ESCP
{
/// <summary>
/// Each template has its font byte and code-page byte patched in place; the indexes differ because
/// THERMAL_LINE has two extra leading bytes and STAR uses longer commands. Without bEuro the
/// code-page byte is 2, or 3 for STAR. STAR_8340 ignores the font and euro arguments.
/// </summary>
static public byte[] INIT(DruTyp druTyp, DruFont druFont, bool bEuro, int nCodePage)
{
if (druTyp == DruTyp.ASCII)
{
byte[] b = new byte[] { 0x1b, (byte)'@',
0x1b, (byte)'!', 0,
0x1b, (byte)'t', 0,
0x1b, (byte)'R', 2 };
b[4] = (druFont == DruFont.SMALL) ? (byte)1 : (byte)0;
b[7] = bEuro ? (byte)nCodePage : (byte)2;
return b;
} else if (druTyp == DruTyp.THERMAL_LINE)
{
byte[] b = new byte[] { 0x1b, (byte)'@', 0x1c, (byte)'.',
0x1b, (byte)'!', 0,
0x1b, (byte)'t', 0,
0x1b, (byte)'R', 2 };
b[6] = (druFont == DruFont.SMALL) ? (byte)1 : (byte)0;
b[9] = bEuro ? (byte)nCodePage : (byte)2;
return b;
} else if (druTyp == DruTyp.STAR)
{
byte[] b = new byte[] { 0x1b, (byte)'@',
0x1b, 0x1e, (byte)'F', (byte)0,
0x1b, (byte)'\x1d', (byte)'t', 0,
0x1b, (byte)'R', 0,
0x1b, (byte)'/', 0 };
b[5] = (druFont == DruFont.SMALL) ? (byte)1 : (byte)0;
b[9] = bEuro ? (byte)nCodePage : (byte)3;
return b;
} else if (druTyp == DruTyp.STAR_8340)
{
byte[] b = new byte[] { 0x1b, (byte)'@',
0x1b, (byte)'R', 2 } ;
return b;
} else
{
return new byte[0];
}
}
/// <summary>
/// Only the SMALL font changes the parameter byte; STAR_8340 gets no font command.
/// </summary>
static public byte[] FONT(DruTyp druTyp, DruFont druFont)
{
if (druTyp == DruTyp.ASCII)
{
return new byte[] { 0x1d, (byte)'!', (druFont == DruFont.SMALL) ? (byte)0x10 : (byte)0x00 };
} else if (druTyp == DruTyp.THERMAL_LINE)
{
return new byte[] { 0x1b, (byte)'M', (druFont == DruFont.SMALL) ? (byte)0x01 : (byte)0x00 };
} else if (druTyp == DruTyp.STAR)
{
byte[] b = new byte[] { 0x1b, 0x1e, (byte)'F', (byte)0 };
b[3] = (druFont == DruFont.SMALL) ? (byte)1 : (byte)0;
return b;
} else
{
return new byte[0];
}
}
/// <summary>
/// STAR_8340 has no escape sequence here: a single control byte switches wide mode on and a
/// different one switches it off.
/// </summary>
static public byte[] BREIT(DruTyp druTyp, bool bOn)
{
if ((druTyp == DruTyp.ASCII) || (druTyp == DruTyp.THERMAL_LINE))
{
return new byte[] { 0x1d, (byte)'!', (bOn) ? (byte)0x10 : (byte)0x00 };
} else if (druTyp == DruTyp.STAR)
{
return new byte[] { 0x1b, (byte)'W', (bOn) ? (byte)0x01 : (byte)0 };
} else if (druTyp == DruTyp.STAR_8340)
{
byte[] b = new byte[] { 0 };
b[0] = (bOn) ? (byte)0x0e : (byte)0x14;
return b;
} else
{
return new byte[0];
}
}
/// <summary>
/// nV packs the height minus one into the high nibble and the width minus one into the low nibble,
/// e.g. nH=2, nW=3 gives 0x12. Values above 16 are cut to four bits. STAR sends both values
/// unmasked, and STAR_8340 can only distinguish a width above one.
/// </summary>
static public byte[] QUAT(DruTyp druTyp, int nH, int nW)
{
int nV = (((nH - 1) << 4) & 0xf0) | ((nW - 1) & 0x0f);
if ((druTyp == DruTyp.ASCII) || (druTyp == DruTyp.THERMAL_LINE))
{
return new byte[] { 0x1d, (byte)'!', (byte)nV };
} else if (druTyp == DruTyp.STAR)
{
return new byte[] { 0x1b, (byte)'i', (byte)(nH-1),(byte)(nW-1) };
} else if (druTyp == DruTyp.STAR_8340)
{
return new byte[] { (nW > 1) ? (byte)0x0e : (byte)0x14 };
} else
{
return new byte[0];
}
}
/// <summary>
/// On both STAR types the same letter pair switches emphasis on and off.
/// </summary>
static public byte[] FETT(DruTyp druTyp, bool bOn)
{
if ((druTyp == DruTyp.ASCII) || (druTyp == DruTyp.THERMAL_LINE))
{
return new byte[] { 0x1b, (byte)'E', (bOn) ? (byte)0x1 : (byte)0 };
} else if ((druTyp == DruTyp.STAR) || (druTyp == DruTyp.STAR_8340))
{
return new byte[] { 0x1b, (byte)((bOn) ? 'E' : 'F') };
} else
{
return new byte[0];
}
}
/// <summary>
/// Only STAR_8340 has a colour switch.
/// </summary>
static public byte[] RED(DruTyp druTyp, bool bOn)
{
if (druTyp == DruTyp.STAR_8340)
{
return new byte[] { 0x1b, (byte)((bOn) ? '4' : '5') };
} else
{
return new byte[0];
}
}
/// <summary>
/// On STAR types this emits exactly the bytes FETT emits.
/// </summary>
static public byte[] DOUBLE(DruTyp druTyp, bool bOn)
{
if ((druTyp == DruTyp.ASCII) || (druTyp == DruTyp.THERMAL_LINE))
{
return new byte[] { 0x1b, (byte)'G', (bOn) ? (byte)0x1 : (byte)0 };
} else if ((druTyp == DruTyp.STAR) || (druTyp == DruTyp.STAR_8340))
{
return new byte[] { 0x1b, (byte)((bOn) ? 'E' : 'F') };
} else
{
return new byte[0];
}
}
/// <summary>
/// ASCII and THERMAL_LINE start with a carriage return, and the letter chosen by bFull sits at
/// index 2. STAR_8340 ignores bFull.
/// </summary>
static public byte[] CUT(DruTyp druTyp, bool bFull)
{
if ((druTyp == DruTyp.ASCII) || (druTyp == DruTyp.THERMAL_LINE))
{
byte[] b = new byte[] { 0x0d, 0x1b, 0, 0x0a };
b[2] = (bFull) ? (byte)'i' : (byte)'m';
return b;
} else if (druTyp == DruTyp.STAR)
{
return new byte[] { 0x1b, (byte)'d', (bFull) ? (byte)1 : (byte)0 };
} else if (druTyp == DruTyp.STAR_8340)
{
return new byte[] { 0x1b, (byte)'a', 4 };
} else
{
return new byte[0];
}
}
static public byte[] LADE(DruTyp druTyp)
{
if ((druTyp == DruTyp.ASCII) || (druTyp == DruTyp.THERMAL_LINE))
{
return new byte[] { 0x1b, 0x70,
0, // pin
100, // ton on 1/10 sec
50 // ton off 1/10 sec
};
} else if (druTyp == DruTyp.STAR)
{
return new byte[] { 0x1b, 0x1d, 0x7, 0x1,
20, // on 1/10 sec
16 // off 1/10 sec
};
} else if (druTyp == DruTyp.STAR_8340)
{
return new byte[] { 0x7 };
} else
{
return new byte[0];
}
}
/// <summary>
/// ASCII and THERMAL_LINE take alignment parameters 48/49/50, STAR takes 0/1/2; the same pattern
/// holds in CENTER and RIGHT.
/// </summary>
static public byte[] LEFT(DruTyp druTyp)
{
if ((druTyp == DruTyp.ASCII) || (druTyp == DruTyp.THERMAL_LINE))
{
return new byte[] { 0x1B, (byte)'a', 48 };
} else if (druTyp == DruTyp.STAR)
{
return new byte[] { 0x1B, (byte)'\x1d', (byte)'a', 0 };
} else
{
return new byte[0];
}
}
static public byte[] CENTER(DruTyp druTyp)
{
if ((druTyp == DruTyp.ASCII) || (druTyp == DruTyp.THERMAL_LINE))
{
return new byte[] { 0x1B, (byte)'a', 49 };
} else if (druTyp == DruTyp.STAR)
{
return new byte[] { 0x1B, (byte)'\x1d', (byte)'a', 1 };
} else
{
return new byte[0];
}
}
static public byte[] RIGHT(DruTyp druTyp)
{
if ((druTyp == DruTyp.ASCII) || (druTyp == DruTyp.THERMAL_LINE))
{
return new byte[] { 0x1B, (byte)'a', 50 };
} else if (druTyp == DruTyp.STAR)
{
return new byte[] { 0x1B, (byte)'\x1d', (byte)'a', 2 };
} else
{
return new byte[0];
}
}
/// <summary>
/// Wraps one byte between two commands that set a parameter to 0 and then back to 2, which for
/// ASCII and THERMAL_LINE is the value INIT sets. Add(string) uses this for '@', '[' and ']'. Other
/// types get the byte alone.
/// </summary>
static public byte[] AT(DruTyp druTyp, byte c)
{
if ((druTyp == DruTyp.ASCII) || (druTyp == DruTyp.THERMAL_LINE))
{
return new byte[] { 0x1b, (byte)'R', 0, c,
0x1b, (byte)'R', 2 } ;
} else if (druTyp == DruTyp.STAR)
{
return new byte[] { 0x1b, (byte)'R', 0, c,
0x1b, (byte)'R', 2 } ;
}
return new byte[] { c } ;
}
}
/// <summary>
/// Accumulates one printout. Text methods prepend Margin spaces and lay out against Breite; command
/// bytes come from ESCP for druTyp.
/// </summary>
public class BonBuffer:IDisposable
{
/// <summary>
/// Empty until setBonName is called.
/// </summary>
public string Name;
public int Margin;
/// <summary>
/// Line width in characters that alignment, wrapping and separators are computed against.
/// </summary>
public int Breite;
public StammDrucker dru;
public DruTyp druTyp;
public bool bFile;
/// <summary>
/// Owned by this instance and released in Dispose.
/// </summary>
private System.IO.MemoryStream streamBon;
/// <summary>
/// In file mode the printer's margin, width and type are not read: margin 0, width 65, type ANSI.
/// </summary>
public BonBuffer( StammDrucker _dru,bool _bFile)
{
bFile = _bFile;
streamBon = new System.IO.MemoryStream();
Name = "";
dru = _dru;
Margin = bFile ? 0 : dru.MarginL;
Breite = bFile ? 65 : dru.Breite;
druTyp = (bFile) ? DruTyp.ANSI : dru.druTyp;
}

#region IDisposable Support
private bool disposedValue = false; // Dient zur Erkennung redundanter Aufrufe.

/// <summary>
/// Releases the stream only once; later calls do nothing, and writes after disposal fail because
/// the stream is closed.
/// </summary>
protected virtual void Dispose(bool disposing)
{
if (!disposedValue)
{
if (disposing)
{
streamBon.Dispose();
}

disposedValue = true;
}
}

public void Dispose()
{
Dispose(true);
}
#endregion
/// <summary>
/// Currency suffix for printed amounts: a euro sign only if the printer is set to print it.
/// </summary>
public string E
{
get { return dru.printEUR ? "€" : ""; }
}

/// <summary>
/// Joins the cash register ID, today's date as yyyyMMdd, the printer number and the type text with
/// underscores; the date comes from the local clock at call time.
/// </summary>
public string PrFilePrefix(int nDru, string strTyp)
{
    return string.Format("{0}_{1:yyyyMMdd}_{2}_{3}",
        Globals.StammDaten.KassenID,
        DateTime.Now,
        nDru, 
        strTyp);
}

/// <summary>
/// The receipt number follows the "BON_" type text directly, giving a name like
/// K1_&lt;date&gt;_2_BON_123.
/// </summary>
public void setBonName(long Beleg)
{
Name = PrFilePrefix(dru.Index, "BON_") + Beleg.ToString();
}

/// <summary>
/// Writes the bytes as they are, with no escaping or filtering, and returns their count.
/// </summary>
public int Add(byte[] b)
{
streamBon.Write(b, 0, b.Length);
return b.Length;
}
/// <summary>
/// Maps German umlauts and ß to this printer's single-byte codes. The (char)(byte) casts leave
/// these Latin-1 letters unchanged. Any other character is cut to its low byte.
/// </summary>
private byte UMLAUT_DP8340(char c)

{
    if (c == (char)(byte)'Ä') { return (byte)0xA0; }
    if (c == (char)(byte)'Ö') { return (byte)0xA1; }
    if (c == (char)(byte)'Ü') { return (byte)0xA2; }
    if (c == (char)(byte)'ä') { return (byte)0xcd; }
    if (c == (char)(byte)'ö') { return (byte)0xb9; }
    if (c == (char)(byte)'ü') { return (byte)0xbe; }

    if (c == 'ß') { return (byte)0xA3; }
    return (byte)c;
}
/// <summary>
/// Same idea for a code table that also covers the euro sign.
/// </summary>
private byte UMLAUT_TSP100(char c)

{
    if (c == (char)(byte)'Ä') { return (byte)0x8E; }
    if (c == (char)(byte)'Ö') { return (byte)0x99; }
    if (c == (char)(byte)'Ü') { return (byte)0x9A; }
    if (c == (char)(byte)'ä') { return (byte)0x84; }
    if (c == (char)(byte)'ö') { return (byte)0x94; }
    if (c == (char)(byte)'ü') { return (byte)0x81; }

    if (c == 'ß') { return (byte)0xE1; }
    if (c == '€') { return (byte)0xD5; }
    return (byte)c;
}

/// <summary>
/// Encoding is chosen in order: ASCII printers (other characters become '?'); UTF-8 for ANSI, file
/// mode or code page 0; the umlaut table for STAR_8340; otherwise code page IBM00858.
/// </summary>
public int Add(string str)
{
Encoding encEpson = Encoding.GetEncoding("IBM00858");
byte[] b;

if (druTyp == DruTyp.ASCII)
{
    b = Encoding.ASCII.GetBytes(str);
}
else if ((druTyp == DruTyp.ANSI) || bFile || (dru.CodePage==0))
{
    b = Encoding.UTF8.GetBytes(str);
}  else if ((druTyp == DruTyp.STAR_8340))
{
    b = new byte[str.Length];
    for (int i = 0; i < str.Length; i++)
    {
        b[i] = UMLAUT_DP8340(str[i]);
    }
}  else
{
    b = encEpson.GetBytes(str);
}
// '@', '[' and ']' are sent through ESCP.AT. Bytes below a space, including CR, LF and tab, are
// dropped, so line breaks must come from AddNewLine.
for (int i = 0; i < b.Length; i++)
{
	if ((b[i] == (byte)('@')) || (b[i] == (byte)('\x5b')) || (b[i] == (byte)('\x5d')))
	{
		byte[] c = ESCP.AT(druTyp, b[i]);
		streamBon.Write(c, 0, c.Length);

	}
	else if (b[i] >= ' ')
	{
	    streamBon.WriteByte(b[i]);
	}
}
// Returns the character count, not the bytes written; a UTF-8 "ä" counts 1 but writes 2 bytes.
return str.Length;
}

/// <summary>
/// Writes nAnz copies of c, one byte each, without the escaping and filtering Add(string) does; c
/// == 0 or nAnz &lt;= 0 writes nothing.
/// </summary>
public void AddChars(int nAnz, char c)
{
    Encoding encCharPage = Encoding.GetEncoding("Windows-1252");

    for (int i = 0; i < nAnz; i++)
    {
        if (c != 0)
        {
            if (druTyp == DruTyp.ASCII)
            {
                streamBon.Write(Encoding.ASCII.GetBytes(new string(c, 1)), 0, 1);
            }
            else if ((druTyp == DruTyp.ANSI) || bFile || (dru.CodePage == 0))
            {
                streamBon.Write(Encoding.UTF8.GetBytes(new string(c, 1)), 0, 1);
            }
            else if ((druTyp == DruTyp.STAR_8340))
            {
                streamBon.WriteByte(UMLAUT_DP8340(c));
            }
            else
            {
                streamBon.WriteByte( (byte)c);
            }
        } 
    }
}

/// <summary>
/// Margin spaces, the text, then CR LF; returns the text's character count.
/// </summary>
public int AddLine(string str)
{
for (int i = 0; i < Margin; i++)
{
Add(" ");
}
int n = Add(str);
AddNewLine();
return n;
}
/// <summary>
/// nach IsTrenner, ParseBonZeile inverse Funktion
/// </summary>
public void AddLine(string left, string right, bool bBreit = false)
{
// The margin is not counted in Breite, so the line is Margin + Breite wide.
for (int i = 0; i < Margin; i++)
{
Add(" ");
}
if (bBreit)
{
Add(ESCP.BREIT(druTyp, true));
}
// Right-aligns right with a composite format whose field width is Breite (halved when wide on a
// printer) minus left.Length. Example: Breite 42, left "Summe", right "12,50" gives {1,37}, so the
// line totals 42 characters.
if (string.IsNullOrEmpty(right))
{
Add(left);
}
else

Add(string.Format("{0}{1," + ((Breite / (((bBreit && !bFile) ? 2 : 1)) - left.Length)).ToString() + "}", left, right));

if (bBreit)
{
Add(ESCP.BREIT(druTyp, false));
}
AddNewLine();
}
/// <summary>
/// splitProt decides the layout: on true, s1 is printed centred and left alignment is restored.
/// Otherwise s1/s2 are read as markup.
/// </summary>
public void AddECR_Line(string str)
{
string s1, s2;
if (ECR_Base.splitProt(str, out s1, out s2))
{
    Add(ESCP.CENTER(druTyp));
AddLine(s1);
    Add(ESCP.LEFT(druTyp));
    return;
}

if (string.IsNullOrEmpty(s1))
{
AddNewLine();                                    
}
else
{
// A leading "---" makes a rule. If the text is only dashes it becomes a full separator; otherwise
// every dash is removed and the rest centred between dashes.
if (s1.StartsWith("---"))
  {
    string s3 = s1.Replace("-", string.Empty);
    if (string.IsNullOrEmpty(s3))
    {
     AddSeparator();
    }
    else
    {
    // Uses the printer's width, not Breite. Example: width 40 and "---Total---" gives "Total", i1
    // = 17, and 17 dashes on each side.
    int i1 = (dru.Breite - (s3.Length)) / 2;
    for (int i = 0; i < i1; i++)
    {
        s3 = "-" + s3 + "-";
    }
    AddLine(s3);
    }
    }
else if (s1.StartsWith("==="))
    {
        AddSeparator((byte)'=');
    }

    else if (!string.IsNullOrEmpty(s2))
    {
        AddLine(s1, s2);
    }
    else
    {
        // Plain text without a right part is wrapped to Breite and printed one line per piece.
        string[] sa = BonDruck.reSplit(new string[] { s1 }, 0, Breite);
        for (int i = 0; i < sa.Length; ++i)
        {
            AddLine(sa[i]);
        }
    }
}
}
/// <summary>
/// Prints one half in double width. Width checks count that half twice, and the margin is not
/// counted.
/// </summary>
public void AddHalbBreitLine(string left, string right, bool bRight, bool bFettUmdrehen = false)
{
    for (int i = 0; i < Margin; i++)
    {
        Add(" ");
    }

    if (!bFettUmdrehen)
    {
        Add(ESCP.BREIT(druTyp, true));
        Add(left); Add(ESCP.BREIT(druTyp, false));
        // Example: Breite 42, left "Total", right "9,90" gives 14 < 42; with bRight, 28 spaces put
        // right flush at column 42. If it does not fit, right goes on its own line.
        if ((2 * left.Length + right.Length) < Breite)
        {
            if (bRight)
            {
                AddChars(Breite - (2 * left.Length + right.Length), ' ');
            }
            else
            {
                AddChars(1, ' ');
            }
            Add(right);
            AddNewLine();
        }
        else
        {
            AddNewLine();
            AddLine(right);
        }
    }
    else
    {
        Add(left);
        if ((left.Length + 2 * right.Length) < Breite)
        {
            if (bRight)
            {
                AddChars(Breite - (left.Length + 2 * right.Length), ' ');
            }
            else
            {
                AddChars(1, ' ');
            }
            Add(ESCP.BREIT(druTyp, true));
            Add(right);
            Add(ESCP.BREIT(druTyp, false));

            AddNewLine();
        }
        else
        {
            AddNewLine();
            for (int i = 0; i < Margin; i++)
            {
                Add(" ");
            }
            Add(ESCP.BREIT(druTyp, true));
            Add(right);
            Add(ESCP.BREIT(druTyp, false));
            AddNewLine();
        }
    }
}
/// <summary>
/// Splits on '?' and prints each piece as its own indented line; empty pieces still give blank
/// lines, and a null or empty input prints nothing.
/// </summary>
public void AddSplitLine(string split, string strEinzug = "")
{
if (string.IsNullOrEmpty(split))
{
return;
}
string[] spa = split.Split('?');

foreach (string strZeile in spa)
{
AddLine(strEinzug + strZeile);
}
}
public void AddSplitLine(string[] arr, string strEinzug = "")
{
if (arr != null)
{
foreach (string strZeile in arr)
{
AddLine(strEinzug + strZeile);
}
}
}
/// <summary>
/// Each of the n lines is a space plus CR LF; n &lt;= 0 writes nothing.
/// </summary>
public void AddNewLine(int n)
{
for (int i = 0; i < n; i++)
{
Add(new byte[] { 0x20, 0x0d, 0x0a });
}
}
public void AddNewLine()
{
Add(new byte[] { 0x0d, 0x0a });
}
/// <summary>
/// Writes straight to the stream, bypassing encoding and escaping, so c goes out as given: margin
/// spaces, Breite copies, CR LF.
/// </summary>
public void AddSeparator(byte c = (byte)'-')
{
for (int i = 0; i < Margin; i++)
{
streamBon.WriteByte(0x20);
}
for (int i = 0; i < Breite; i++)
{
streamBon.WriteByte(c);
}
streamBon.WriteByte(0x0d);
streamBon.WriteByte(0x0a);
}

/// <summary>
/// Reverses the bit order of a byte, e.g. 0x01 becomes 0x80 and 0xF0 becomes 0x0F.
/// </summary>
private byte Mirr(byte b)
{
byte r = 0;
if ((b & 0x01) != 0)
{
r |= 0x80;
}
if ((b & 0x02) != 0)
{
r |= 0x40;
}
if ((b & 0x04) != 0)
{
r |= 0x20;
}
if ((b & 0x08) != 0)
{
r |= 0x10;
}
if ((b & 0x10) != 0)
{
r |= 0x8;
}
if ((b & 0x20) != 0)
{
r |= 0x4;
}
if ((b & 0x40) != 0)
{
r |= 0x2;
}
if ((b & 0x80) != 0)
{
r |= 0x1;
}
return r;
}
/// <summary>
/// Native QR command sequence. The store length is str.Length + 3 as a little-endian pair (303
/// gives 0x2F, 0x01). This equals the byte count only for ASCII text, which AddQR ensures. Size is
/// cut to four bits.
/// </summary>
public void AddQR_escpos(string str, int nSize)
{
Add(new byte[] { 0x0a, 0x0d });
Add(new byte[] { 0x1d, 0x28, 0x6b, 4, 0, 0x31, 0x41, 51, 0 });
Add(new byte[] { 0x1d, 0x28, 0x6b, 3, 0, 0x31, 0x43, (byte)(nSize & 0x0f) });
Add(new byte[] { 0x1d, 0x28, 0x6b, 3, 0, 0x31, 0x45, 49 });
Add(new byte[] { 0x1d, 0x28, 0x6b, (byte)((str.Length + 3) % 256), (byte)((str.Length + 3) / 256), 0x31, 0x50, 48 });
Add(System.Text.Encoding.UTF8.GetBytes(str));
Add(new byte[] { 0x1d, 0x28, 0x6b, 3, 0, 0x31, 0x51, 48 });
}
/// <summary>
/// Length is sent low byte, then high byte, without the +3 used in AddQR_escpos.
/// </summary>
public void AddQR_excelvan(string str, int nSize)
{
Add(ESCP.LEFT(DruTyp.THERMAL_LINE));
Add(ESCP.FETT(DruTyp.THERMAL_LINE, false));

Add(new byte[] { 0x0a, 0x0d });
Add(new byte[] { 0x1b, (byte)'Z', 0, (byte)'M', (byte)((nSize & 0x0f)) });
Add(new byte[] { (byte)((str.Length % 256)), (byte)((str.Length / 256)) });
Add(System.Text.Encoding.UTF8.GetBytes(str));
}
public void AddQR_star(string str, int nSize)
{
Add(ESCP.CENTER(DruTyp.STAR));
Add(ESCP.FETT(DruTyp.STAR, false));

Add(new byte[] { 0x1b, 0x1d, (byte)'y', (byte)'S', 48, 2 });
Add(new byte[] { 0x1b, 0x1d, (byte)'y', (byte)'S', 49, 1 });
Add(new byte[] { 0x1b, 0x1d, (byte)'y', (byte)'S', 50, (byte)(nSize & 0x0f) });
Add(new byte[] { 0x1b, 0x1d, (byte)'y', (byte)'D', 49, 0 });
Add(new byte[] { (byte)((str.Length % 256)), (byte)((str.Length / 256)) });
Add(System.Text.Encoding.UTF8.GetBytes(str));
Add(new byte[] { 0x1b, 0x1d, (byte)'y', (byte)'P' });
}
/// <summary>
/// File or ANSI output gets the content as plain text instead of a code.
/// </summary>
public void AddQR(string str, int nQrSize)
{
if (bFile || (dru.druTyp == DruTyp.ANSI))
{
Add("\n" + str);
return;
}

// The euro sign becomes "EUR", the ASCII round trip turns every other non-ASCII character into
// '?', and all '?' are then removed. Example: "5€ für" becomes "5EUR fr".
str = str.Replace("€", "EUR");
byte[] b = System.Text.Encoding.ASCII.GetBytes(str);
str = System.Text.Encoding.ASCII.GetString(b, 0, b.Length);
str = str.Replace("?", "");

// With QR_CodeESC set, the printer's own QR command is used; otherwise the code is rendered here
// as a bitmap.
if ((dru.druTyp == DruTyp.ASCII) && (dru.QR_CodeESC))
{
AddQR_escpos(str, nQrSize);
return ;
} else if ((dru.druTyp == DruTyp.THERMAL_LINE) && (dru.QR_CodeESC))
{
AddQR_excelvan(str, nQrSize);
return;
}
else if ((dru.druTyp == DruTyp.STAR) && (dru.QR_CodeESC))
{
AddQR_star(str, nQrSize);
return;
}
QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(str, QRCoder.QRCodeGenerator.ECCLevel.M);
QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData);
int n = nQrSize;
// bb's first dimension is sent as the raster height and its second as the width in bytes.
byte[,] bb = qrCode.GetPrintBytes(n, n);
int w = bb.GetLength(0);
int h = bb.GetLength(1);
if ((dru.druTyp == DruTyp.THERMAL_LINE) || (dru.druTyp == DruTyp.ASCII))
{
Add(ESCP.CENTER(dru.druTyp));
Add(ESCP.FETT(dru.druTyp, false));
Add(ESCP.DOUBLE(dru.druTyp, false));
Add(new byte[] { 0x0a, 0x0d });
int wx = h;
int hx = w;
// Raster header with width and height as little-endian 16-bit values, e.g. 25 gives 25, 0.
Add(new byte[] { 0x1d, 0x76, (byte)0x30,(byte)0x30, (byte)((wx) & 0xff), (byte)((wx>>8) & 0xff), (byte)((hx) & 0xff), (byte)((hx>>8) & 0xff) });

for (int i = 0; (i < w); i++)
{
for (int j = 0; j < h; j++)
{
// Each byte's bits are mirrored before sending.
streamBon.WriteByte(Mirr(bb[i,j]));
}
}
}
// STAR gets a notice instead of a graphic; other types get nothing after generation.
if (dru.druTyp == DruTyp.STAR)
{
Add(ESCP.CENTER(dru.druTyp));
Add(ESCP.FETT(dru.druTyp, false));
Add(ESCP.DOUBLE(dru.druTyp, false));
Add(new byte[] { 0x0a, 0x0d });
AddLine("QR Graphik Ausdruck nicht implementiert");
}
}
/// <summary>
/// A null, empty or missing path prints nothing. Types other than THERMAL_LINE and ASCII get a
/// notice. A load failure is logged and a short error line is printed.
/// </summary>
public void AddImage(string strImg)
{
    if (string.IsNullOrEmpty(strImg))
    {
        return;
    }

    if (!File.Exists(strImg))
    {
        return;
    }

    if ((dru.druTyp != DruTyp.THERMAL_LINE) && (dru.druTyp!= DruTyp.ASCII))
    {
        Add(ESCP.CENTER(dru.druTyp));
        Add(ESCP.FETT(dru.druTyp, true));
        Add(new byte[] { 0x0a, 0x0d });
        AddLine("Graphik Ausdruck nicht möglich");
        Add(new byte[] { 0x0a, 0x0d });

        Add(ESCP.FETT(dru.druTyp, false));
        Add(ESCP.LEFT(dru.druTyp));
        return;
    }
    Add(ESCP.CENTER(dru.druTyp));
    Add(ESCP.FETT(dru.druTyp, false));
    Add(ESCP.DOUBLE(dru.druTyp, false));
    Add(new byte[] { 0x0a, 0x0d });
    Bitmap bmp = null;
    try
    {
        bmp = new Bitmap(strImg);
    }
    catch (Exception e)
    {
        Globals.KassaLog.FatalFormat("printLogo A4:"+strImg+" \n" + e.Message + "\n" + e.StackTrace);
        AddLine("Graphik Ausdruck Fehler");
        Add(new byte[] { 0x0a, 0x0d });

        Add(ESCP.FETT(dru.druTyp, false));
        Add(ESCP.LEFT(dru.druTyp));
        return;
    }

    if (bmp == null) return;

    // Both sizes are rounded down to a multiple of 8, e.g. 203 becomes 200; the cut-off pixels are
    // not printed.
    int width = bmp.Width & 0xfff8;
    int height = bmp.Height & 0xfff8;
    // Bit masks by pixel position, the first pixel in the highest bit.
    byte[] bits = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };

    // Without PrintGSv0, one raster block: w1 bytes per row, each byte holding 8 horizontal
    // pixels.
    if (!dru.PrintGSv0)
    {
        int w1 = width / 8;
        Add(new byte[] { 0x1d, 0x76, (byte)0x30, (byte)0x33, (byte)((w1) & 0xff), (byte)((w1 >> 8) & 0xff), (byte)((height) & 0xff), (byte)((height >> 8) & 0xff) });

        for (int y = 0; y < height; y++)
        {
            for (int wi = 0; wi < w1; wi++)
            {
                byte b = 0;
                for (int it = 0; it < 8; it++)
                {
                    Color c = bmp.GetPixel(wi * 8 + it, y);
                    // Luminance 0.30R + 0.59G + 0.11B below 128 prints a dot: grey 100 prints,
                    // grey 200 does not.
                    if (((int)(c.R * 0.30 + c.G * 0.59 + c.B * 0.11)) < 128)
                    {
                        b |= bits[it];
                    }
                }
                streamBon.WriteByte(b);
            }
        }
    }
    else
    {
        // With PrintGSv0, line spacing is set to 8 first so consecutive bands of 8 pixel rows join
        // without gaps; the command after the loop resets it.
        Add(new byte[] { 0x1b, 0x55, 0 });
        Add(new byte[] { 0x1b, 0x33, 8 });

        int hcnt = height / 8;

        for (int h = 0; h < hcnt; h++)
        {
            Add(new byte[] { 0x1b, (byte)'*', 0, (byte)((width) & 0xff), (byte)((width >> 8) & 0xff) });
            for (int w = 0; w < width; w++)
            {
                // Every column starts with no dots set; only dark pixels set a dot.
                byte b = 0;
                for (int it = 0; it < 8; it++)
                {
                    // Within each column byte, the top pixel of the band lands in the highest bit.
                    Color c = bmp.GetPixel(w, h * 8 + it);
                    if (((int)(c.R * 0.30 + c.G * 0.59 + c.B * 0.11)) < 128)
                    {
                        b |= bits[it];
                    }
                }
                streamBon.WriteByte(b);
            }
        }
        Add(new byte[] { 0x1b, (byte)'2' });
    }
    bmp.Dispose();

    // Feeds past the image.
    Add(new byte[] { 0x0A, 0x0A, 0x0d });
}
public byte[] Bytes
{
// GetBuffer returns the whole underlying array, which can be longer than the data, so readers must
// stop at Length.
get { return streamBon.GetBuffer(); }
}
public long Length
{
get { return streamBon.Length; }
}
}
}
