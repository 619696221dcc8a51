using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;

namespace Kassa {
/// <summary>
/// Common part of the master-data records (IStamm): Index, Value, Enable, Exist, the sort order by
/// Index, the Copy of all fields and the reading of one CSV row through the header map. Each record
/// gives its section, its CSV header, Default and the toCSV/fromCSV of its own fields in header
/// order, as StammSparte does.
/// </summary>
public abstract class StammBase : IStamm, IComparable {
    /// <summary>
    /// Price, level or number that is not set; getPreis returns it for a missing price level.
    /// </summary>
    public const int KEIN_WERT = -9999999;

    static Dictionary<Type, int[]> HeadInd = new Dictionary<Type, int[]>();

    protected int _Index;
    protected int _Value;
    public bool Exist { get; set; }
    public virtual bool Enable { get; set; }
    public int Index { get { return _Index; } set { _Index = value; } }
    public int Value { get { return _Value; } set { _Value = value; } }
    public virtual int Min { get { return 0; } }
    public virtual int Max { get { return int.MaxValue; } }

    public abstract IStamm neu(int _Index);
    public abstract void Default(int i);
    public abstract string Section(LayoutFilter filt);
    public virtual bool bLayout { get { return false; } }
    public virtual bool bLocalFile { get { return false; } }
    public abstract string CsvHead { get; }
    public virtual string CsvHeadKurz { get { return CsvHead; } }
    public virtual string CsvFlagHead { get { return ""; } }
    public abstract string toCSV();
    public virtual string toCSVKurz() { return toCSV(); }
    public abstract void fromCSV(string[] str, int off, int[] ind = null);

    /// <summary>
    /// Sorting compares only Index.
    /// </summary>
    public int CompareTo(object other) {
        return Index.CompareTo(((IStamm)other).Index);
    }

    /// <summary>
    /// Takes over every field of a record of the same type; arrays and flag bits are copied, so the
    /// two records share no state.
    /// </summary>
    public virtual void Copy(IStamm other) {
        if(other == null || other.GetType() != GetType()) return;
        for(Type t = GetType(); t != typeof(object); t = t.BaseType) {
            foreach(FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                object wert = fi.GetValue(other);
                if(wert is BitArray) wert = new BitArray((BitArray)wert);
                else if(wert is Array) wert = ((Array)wert).Clone();
                else if(wert is ICloneable && !(wert is string)) wert = ((ICloneable)wert).Clone();
                fi.SetValue(this, wert);
            }
        }
    }

    /// <summary>
    /// Starts reading a row. Without a map (reading the own file) the default map of CsvHead is
    /// used and Default(index) is applied first, so absent columns keep the default values; with a
    /// caller map (import) the current values stay for absent columns. The first column is Index;
    /// when it is missing the third one (Value, one-based) gives it.
    /// </summary>
    protected CsvLeser Leser(string[] str, int off, int[] ind) {
        bool bDef = ind == null;
        if(ind == null) {
            lock(HeadInd) {
                if(!HeadInd.TryGetValue(GetType(), out ind)) {
                    CSV.CSV_offsets(CsvHead, CsvHead, out ind);
                    HeadInd[GetType()] = ind;
                }
            }
        }
        CsvLeser r = new CsvLeser(str, off, ind);
        int z = _Index;
        if(r.Has(0)) z = helper.Ziff(str[ind[off]].Trim(), z);
        else if(r.Has(2)) { int v = helper.Ziff(str[ind[off + 2]].Trim(), 0); if(v > 0) z = v - 1; }
        if(bDef) Default(z);
        _Index = z;
        r.Skip();
        return r;
    }

    /// <summary>
    /// Writes the fields separated by ';': bool as True/False, Color as AARRGGBB, enums by name,
    /// flag bits as "#0101...", arrays joined by ','.
    /// </summary>
    protected static string CsvZeile(params object[] felder) {
        string[] s = new string[felder.Length];
        for(int i = 0; i < felder.Length; i++) s[i] = CsvWert(felder[i]);
        return string.Join(";", s);
    }
    static string CsvWert(object o) {
        if(o == null) return "";
        if(o is Color) return ((Color)o).ToArgb().ToString("X8");
        if(o is BitArray) return helper.BitArray((BitArray)o);
        if(o is float) return ((float)o).ToString(CultureInfo.InvariantCulture);
        if(o is Enum) return Enum.GetName(o.GetType(), o) ?? Convert.ToInt64(o).ToString();
        if(o is string) return ((string)o).Replace(';', ',').Replace("\r", "").Replace("\n", "\\n");
        if(o is Array) {
            List<string> l = new List<string>();
            foreach(object e in (Array)o) l.Add(CsvWert(e));
            return string.Join(",", l.ToArray());
        }
        return o.ToString();
    }

    /// <summary>
    /// Reads the columns of one row in the order of the record's CsvHead; each call moves on one
    /// column, and a column that is absent (not in the map, or the row is too short) returns the
    /// value passed in.
    /// </summary>
    protected class CsvLeser {
        string[] str;
        int[] ind;
        int off;
        public CsvLeser(string[] _str, int _off, int[] _ind) { str = _str; off = _off; ind = _ind; }
        public bool Has(int n) { return off + n < ind.Length && ind[off + n] >= 0 && str.Length > ind[off + n]; }
        public void Skip() { ++off; }
        string Next() { string s = Has(0) ? str[ind[off]] : null; ++off; return s; }
        public string Str(string def) { string s = Next(); return s == null ? def : helper.Str(s).Replace("\\n", "\n"); }
        public int Int(int def) { string s = Next(); return s == null ? def : helper.Ziff(s.Trim(), def); }
        public long Long(long def) { string s = Next(); long l; return s != null && long.TryParse(s.Trim(), out l) ? l : def; }
        public float Float(float def) { string s = Next(); float f; return s != null && float.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : def; }
        public bool Bool(bool def) { string s = Next(); return s == null ? def : CSV.Bool(s, def); }
        /// <summary>
        /// Amount with two decimals ("12,50" gives 1250), as helper.Ziff2Komm writes it.
        /// </summary>
        public int Komm(int def) { string s = Next(); return s == null || s.Trim().Length == 0 ? def : helper.Ziff2Komm(s.Trim()); }
        public Color Farbe(Color def) { string s = Next(); return s == null || s.Trim().Length == 0 ? def : helper.GetColorFromString(s.Trim()); }
        public BitArray Flags(BitArray def) { string s = Next(); return s == null || s.Trim().Length == 0 ? def : helper.BitArray(s.Trim(), def.Length); }
        public T Enum<T>(T def) where T : struct {
            string s = Next();
            T t;
            if(s != null && (System.Enum.TryParse(s.Trim(), out t) || System.Enum.TryParse(s.Trim(), true, out t)) && System.Enum.IsDefined(typeof(T), t)) return t;
            return def;
        }
        public int[] IntArr(int[] def) {
            string s = Next();
            if(s == null) return def;
            int[] arr = (int[])def.Clone();
            string[] t = s.Split(',');
            for(int i = 0; i < arr.Length && i < t.Length; i++) arr[i] = helper.Ziff(t[i].Trim(), 0);
            return arr;
        }
        public string[] StrArr(string[] def) {
            string s = Next();
            if(s == null) return def;
            string[] arr = (string[])def.Clone();
            string[] t = s.Split(',');
            for(int i = 0; i < arr.Length && i < t.Length; i++) arr[i] = t[i].Trim();
            return arr;
        }
    }
}

/// <summary>
/// CSV helpers of the master data: the header map and the reading of switches.
/// </summary>
public static class CSV {
    /// <summary>
    /// For every column of expectedHead the position of the same name in fileHead (ignoring case
    /// and blanks), or -1 when the file lacks it; so files may miss columns or hold them in
    /// another order.
    /// </summary>
    public static void CSV_offsets(string expectedHead, string fileHead, out int[] offsets) {
        string[] exp = (expectedHead ?? "").Split(';');
        string[] fil = (fileHead ?? "").Split(';');
        offsets = new int[exp.Length];
        for(int i = 0; i < exp.Length; i++) {
            offsets[i] = -1;
            for(int j = 0; j < fil.Length; j++) {
                if(string.Compare(exp[i].Trim(), fil[j].Trim(), true) == 0) {
                    offsets[i] = j;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// "True"/"False", "1"/"0", "Y"/"N", "ja"/"nein" in any case; anything else keeps bDef.
    /// </summary>
    public static bool Bool(string str, bool bDef) {
        if(str == null) return bDef;
        str = str.Trim();
        if(str == "1" || str.Equals("true", StringComparison.InvariantCultureIgnoreCase) || str.Equals("Y", StringComparison.InvariantCultureIgnoreCase) || str.Equals("ja", StringComparison.InvariantCultureIgnoreCase))
            return true;
        if(str == "0" || str.Equals("false", StringComparison.InvariantCultureIgnoreCase) || str.Equals("N", StringComparison.InvariantCultureIgnoreCase) || str.Equals("nein", StringComparison.InvariantCultureIgnoreCase))
            return false;
        return bDef;
    }
}
}
