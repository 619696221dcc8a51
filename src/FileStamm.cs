using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Kassa {
/// <summary>
/// The master data of the till (Globals.StammDaten): one ProgListElement (section name and its
/// records) per kind of record, read from and written to the file FileName
/// (&lt;ActualStammPath&gt;/&lt;Mandant&gt;.prg) and, for the layout of the mobile devices, to
/// &lt;Mandant&gt;_Mobile.prg.
///
/// The file holds blocks "[Section]", each a CSV header line and one ';' row per record in the
/// form the record's toCSV writes. Blocks that belong to one machine carry its name:
/// "[Section@MACHINE]" - the local switches (strSectionLocal, KassaFinanz) always, the layout when
/// TastLocal, the printers when DruckLocal and the external devices when ExtLocal. A save rewrites
/// only the blocks of the sections saved and keeps all others (other machines, other sections).
///
/// Load and Save take a section name or a group: "" (all), "Global" (all shared data),
/// "Layout", "LayoutMobile", StammSystem.strSectionLocal ("Local": this machine's data) and
/// "NoLayout" (Global and Local).
/// </summary>
public class FileStamm {
    public string FileName = "";
    /// <summary>
    /// Set while the file is written, so the file watcher ignores the change.
    /// </summary>
    public bool bSaving;

    /// <summary>
    /// Switches in force, copied from the stored sys* switches at load (Globals.LoadStamm) and
    /// changed by the setup without being stored.
    /// </summary>
    public bool TastLocal;
    public bool TastPreis;
    public bool TastPluNr;
    public bool DruckLocal;
    public bool ExtLocal;

    static readonly string[] SectionsGlobal = { StammPLU.strSection, StammSparte.strSection, StammBeilage.strSection, StammBediener.strSection,
        StammZahlArt.strSection, StammBereich.strSection, StammSchedule.strSection, StammMobile.strSection, StammDrucker.strSection,
        StammSchank.strSection, StammSchloss.strSection, StammECR.strSection, StammDisplay.strSection, StammSignatur.strSection,
        StammEKBerater.strSection, StammEtikett.strSection, StammEtikettElem.strSection, StammLager.strSection, StammSystem.strSection };
    static readonly string[] SectionsLayout = { StammTaste.strSection, StammTaste.strSectionZiff, StammSeite.strSection, StammFont.strSection, StammSystem.strSectionLayout };
    static readonly string[] SectionsMobile = { StammTaste.strSectionMobile, StammTaste.strSectionZiffMobile, StammSeite.strSectionMobile, StammFont.strSectionMobile, StammSystem.strSectionMobile };
    static readonly string[] SectionsLocal = { StammSystem.strSectionLocal, StammKassaFO.strSection };
    static readonly string[] SectionsExtern = { StammSchank.strSection, StammSchloss.strSection, StammECR.strSection, StammDisplay.strSection };

    readonly List<ProgListElement> progList = new List<ProgListElement>();

    public FileStamm() {
        foreach(string s in SectionsGlobal.Concat(SectionsLayout).Concat(SectionsMobile).Concat(SectionsLocal))
            progList.Add(new ProgListElement(s) { Daten = Defaults(s) });
    }

    /// <summary>
    /// Record of the section's kind; null for an unknown section.
    /// </summary>
    public static IStamm newStammFromSection(string strSection) {
        switch(strSection) {
            case StammPLU.strSection: return new StammPLU(0);
            case StammSparte.strSection: return new StammSparte(0);
            case StammBeilage.strSection: return new StammBeilage(0);
            case StammBediener.strSection: return new StammBediener(0);
            case StammZahlArt.strSection: return new StammZahlArt(0);
            case StammBereich.strSection: return new StammBereich(0);
            case StammSchedule.strSection: return new StammSchedule(0);
            case StammMobile.strSection: return new StammMobile(0);
            case StammDrucker.strSection: return new StammDrucker(0);
            case StammSchank.strSection: return new StammSchank(0);
            case StammSchloss.strSection: return new StammSchloss(0);
            case StammECR.strSection: return new StammECR(0);
            case StammDisplay.strSection: return new StammDisplay(0);
            case StammSignatur.strSection: return new StammSignatur(0);
            case StammEKBerater.strSection: return new StammEKBerater(0);
            case StammEtikett.strSection: return new StammEtikett(0);
            case StammEtikettElem.strSection: return new StammEtikettElem(0);
            case StammLager.strSection: return new StammLager(0);
            case StammKassaFO.strSection: return new StammKassaFO(0);
            case StammTaste.strSection: case StammTaste.strSectionMobile: return new StammTaste(0, false);
            case StammTaste.strSectionZiff: case StammTaste.strSectionZiffMobile: return new StammTaste(0, true);
            case StammSeite.strSection: case StammSeite.strSectionMobile: return new StammSeite(0);
            case StammFont.strSection: case StammFont.strSectionMobile: return new StammFont(0);
            case StammSystem.strSection: case StammSystem.strSectionLayout: case StammSystem.strSectionLocal: case StammSystem.strSectionMobile: return new StammSystem();
        }
        return null;
    }

    /// <summary>
    /// The records a section starts with: those whose Default marks them as existing, from index
    /// 0 on (e.g. five departments, cash and card, two waiters, the areas, the eight fonts); the
    /// system sections start with every setting of theirs.
    /// </summary>
    static List<IStamm> Defaults(string strSection) {
        List<IStamm> l = new List<IStamm>();
        IStamm proto = newStammFromSection(strSection);
        if(proto is StammSystem) {
            bool bMobile = strSection == StammSystem.strSectionMobile;
            foreach(StammSystem.Key k in Enum.GetValues(typeof(StammSystem.Key)).Cast<StammSystem.Key>().Distinct())
                if(StammSystem.KeySection(k, false) == (bMobile ? StammSystem.strSectionLayout : strSection))
                    l.Add(new StammSystem(k));
            return l;
        }
        if(proto == null) return l;
        for(int i = proto.Min; i <= proto.Max; i++) {
            IStamm s = proto.neu(i);
            if(!s.Exist) break;
            l.Add(s);
        }
        return l;
    }

    /// <summary>
    /// All sections start again with their defaults.
    /// </summary>
    public void Init() {
        lock(progList) {
            foreach(ProgListElement el in progList)
                el.Daten = Defaults(el.Section);
        }
    }

    #region Datei
    string MobileFileName { get { return string.IsNullOrEmpty(FileName) ? "" : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(FileName)), Path.GetFileNameWithoutExtension(FileName) + "_Mobile.prg"); } }

    static string[] Sections(string strGruppe) {
        switch(strGruppe ?? "") {
            case "": return SectionsGlobal.Concat(SectionsLocal).Concat(SectionsLayout).Concat(SectionsMobile).ToArray();
            case "Global": return SectionsGlobal;
            case "Layout": return SectionsLayout;
            case Globals.strMobileSection: return SectionsMobile;
            case StammSystem.strSectionLocal: return SectionsLocal;
            case "NoLayout": return SectionsGlobal.Concat(SectionsLocal).ToArray();
        }
        return new[] { strGruppe };
    }

    /// <summary>
    /// The machine whose block holds the section, or "" for the shared block.
    /// </summary>
    string Maschine(string strSection) {
        string pc = (Globals.MachinePC ?? "").ToUpper();
        if(SectionsLocal.Contains(strSection)) return pc;
        if(SectionsLayout.Contains(strSection)) return TastLocal && !string.IsNullOrEmpty(Globals.MachineNameTaste) ? Globals.MachineNameTaste.ToUpper() : "";
        if(strSection == StammDrucker.strSection) return DruckLocal ? pc : "";
        if(SectionsExtern.Contains(strSection)) return ExtLocal ? pc : "";
        return "";
    }
    static string BlockName(string strSection, string strMaschine) {
        return strMaschine.Length == 0 ? strSection : strSection + "@" + strMaschine;
    }

    /// <summary>
    /// The blocks of a file in file order: name and lines (without empty lines); null when the
    /// file does not exist.
    /// </summary>
    static List<KeyValuePair<string, List<string>>> LeseBloecke(string strFile) {
        if(string.IsNullOrEmpty(strFile) || !File.Exists(strFile)) return null;
        var bloecke = new List<KeyValuePair<string, List<string>>>();
        List<string> akt = null;
        foreach(string line in File.ReadAllLines(strFile, Encoding.UTF8)) {
            string l = line.TrimEnd('\r', '\n');
            if(l.StartsWith("[") && l.TrimEnd().EndsWith("]")) {
                akt = new List<string>();
                bloecke.Add(new KeyValuePair<string, List<string>>(l.Trim().Trim('[', ']'), akt));
            } else if(akt != null && l.Trim().Length > 0)
                akt.Add(l);
        }
        return bloecke;
    }
    static List<string> Block(List<KeyValuePair<string, List<string>>> bloecke, string strName) {
        if(bloecke == null) return null;
        foreach(var b in bloecke)
            if(string.Compare(b.Key, strName, true) == 0) return b.Value;
        return null;
    }

    /// <summary>
    /// Reads the records of one block: the first line is the header, which maps the file's
    /// columns onto the record's (missing columns keep the default values).
    /// </summary>
    static List<IStamm> LeseRecords(string strSection, List<string> lines) {
        List<IStamm> l = new List<IStamm>();
        IStamm proto = newStammFromSection(strSection);
        if(proto == null || lines == null || lines.Count == 0) return l;
        int[] ind;
        CSV.CSV_offsets(proto.CsvHead, lines[0], out ind);
        for(int i = 1; i < lines.Count; i++) {
            string[] cols = lines[i].Split(';');
            IStamm s = proto.neu(ZeilenIndex(cols, ind));
            s.fromCSV(cols, 0, ind);
            l.Add(s);
        }
        l.Sort();
        return l;
    }
    /// <summary>
    /// Index of a row: the Index column, else the 1-based Value (third column) minus one.
    /// </summary>
    static int ZeilenIndex(string[] cols, int[] ind) {
        if(ind.Length > 0 && ind[0] >= 0 && ind[0] < cols.Length) return helper.Ziff(cols[ind[0]].Trim(), 0);
        if(ind.Length > 2 && ind[2] >= 0 && ind[2] < cols.Length) return Math.Max(0, helper.Ziff(cols[ind[2]].Trim(), 1) - 1);
        return 0;
    }

    /// <summary>
    /// Loads a section or group (see the class summary). A section whose block is missing gets its
    /// defaults; a machine's own layout, printers or devices not yet stored start from the shared
    /// block.
    /// </summary>
    public void Load(string strSection) {
        lock(progList) {
            var prg = LeseBloecke(FileName);
            List<KeyValuePair<string, List<string>>> mob = null;
            foreach(string s in Sections(strSection)) {
                ProgListElement el = getProgListElement(s);
                if(el == null) continue;
                var bloecke = prg;
                if(SectionsMobile.Contains(s)) bloecke = mob ?? (mob = LeseBloecke(MobileFileName));
                string m = Maschine(s);
                List<string> lines = Block(bloecke, BlockName(s, m));
                if(lines == null && m.Length > 0 && !SectionsLocal.Contains(s))
                    lines = Block(bloecke, s);
                el.Daten = lines == null ? Defaults(s) : LeseRecords(s, lines);
            }
        }
    }

    /// <summary>
    /// Saves a section or group; Load reads back what Save wrote. Only existing records are
    /// written.
    /// </summary>
    public void Save(string strSection) {
        lock(progList) {
            bSaving = true;
            try {
                string[] secs = Sections(strSection);
                SchreibeDatei(FileName, secs.Where(s => !SectionsMobile.Contains(s)));
                if(secs.Any(s => SectionsMobile.Contains(s)))
                    SchreibeDatei(MobileFileName, secs.Where(s => SectionsMobile.Contains(s)));
            } catch(Exception ex) {
                Globals.KassaLog?.ErrorFormat("FileStamm.Save({0}) {1}: {2}", strSection, FileName, ex.Message);
            } finally {
                bSaving = false;
            }
        }
    }
    void SchreibeDatei(string strFile, IEnumerable<string> secs) {
        if(string.IsNullOrEmpty(strFile) || !secs.Any()) return;
        var bloecke = LeseBloecke(strFile) ?? new List<KeyValuePair<string, List<string>>>();
        foreach(string s in secs) {
            ProgListElement el = getProgListElement(s);
            IStamm proto = newStammFromSection(s);
            if(el == null || proto == null) continue;
            List<string> lines = new List<string>() { proto.CsvHead };
            lines.AddRange(el.Daten.Where(d => d.Exist).OrderBy(d => d.Index).Select(d => d.toCSV()));
            string name = BlockName(s, Maschine(s));
            int n = bloecke.FindIndex(b => string.Compare(b.Key, name, true) == 0);
            if(n >= 0) bloecke[n] = new KeyValuePair<string, List<string>>(bloecke[n].Key, lines);
            else bloecke.Add(new KeyValuePair<string, List<string>>(name, lines));
        }
        StringBuilder sb = new StringBuilder();
        foreach(var b in bloecke) {
            sb.AppendLine("[" + b.Key + "]");
            foreach(string l in b.Value) sb.AppendLine(l);
            sb.AppendLine();
        }
        string dir = Path.GetDirectoryName(Path.GetFullPath(strFile));
        if(!Directory.Exists(dir)) Directory.CreateDirectory(dir);
        string tmp = strFile + ".tmp";
        File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
        // replaced in one step, so a till reading at the same time never finds the file missing
        if(File.Exists(strFile)) File.Replace(tmp, strFile, null);
        else File.Move(tmp, strFile);
    }

    /// <summary>
    /// "Global" and the machines that have their own layout in the file.
    /// </summary>
    public List<string> FindLocals() {
        List<string> l = new List<string>() { "Global" };
        var bloecke = LeseBloecke(FileName);
        if(bloecke != null) {
            foreach(var b in bloecke) {
                int p = b.Key.IndexOf('@');
                if(p > 0 && SectionsLayout.Contains(b.Key.Substring(0, p)) && !l.Contains(b.Key.Substring(p + 1), StringComparer.InvariantCultureIgnoreCase))
                    l.Add(b.Key.Substring(p + 1));
            }
        }
        return l;
    }
    #endregion

    #region Import / Export
    Encoding ExportEncoding { get { return ExportUTF8 ? (Encoding)new UTF8Encoding(false) : Encoding.GetEncoding(1252); } }

    /// <summary>
    /// Imports the records of one section from a CSV file (or the block "[Section]" of a file with
    /// blocks, such as a .prg or a layout export) and saves the section. strHead is the header
    /// when the file has none. bClear empties the section first; otherwise records with the same
    /// index are overwritten column by column. nVon/nBis (-1 = open) limit the indexes taken.
    /// Returns the number of records imported.
    /// </summary>
    public int Import(string strFile, string strSection, string strHead, bool bClear, int nVon = -1, int nBis = -1) {
        if(!File.Exists(strFile)) return 0;
        int n = ImportLines(File.ReadAllLines(strFile, ExportEncoding), strSection, strHead, bClear, nVon, nBis);
        if(n > 0) Save(strSection);
        return n;
    }
    /// <summary>
    /// Imports already read lines into the section without saving; b24 is -1 (not a B24 file).
    /// </summary>
    public int Import(out int b24, string strFile, string[] lines, string strSection, string strHead) {
        b24 = -1;
        return ImportLines(lines, strSection, strHead, false, -1, -1);
    }
    /// <summary>
    /// Key import from the B24 format: the key number is in the column B24KEYNR (1-based), all
    /// other columns carry the names of the key header.
    /// </summary>
    public int ImportB24(string strFile, string[] lines, string strSection) {
        List<string> l = lines.Where(s => s.Trim().Length > 0).ToList();
        if(l.Count == 0) return 0;
        string[] head = l[0].Split(';');
        int nCol = Array.FindIndex(head, h => h.Trim().Equals("B24KEYNR", StringComparison.InvariantCultureIgnoreCase));
        if(nCol < 0) return 0;
        head[nCol] = "Index";
        l[0] = string.Join(";", head);
        for(int i = 1; i < l.Count; i++) {
            string[] cols = l[i].Split(';');
            if(nCol < cols.Length) cols[nCol] = (helper.Ziff(cols[nCol].Trim(), 1) - 1).ToString();
            l[i] = string.Join(";", cols);
        }
        return ImportLines(l.ToArray(), strSection, l[0], false, -1, -1);
    }

    int ImportLines(string[] lines, string strSection, string strHead, bool bClear, int nVon, int nBis) {
        ProgListElement el = getProgListElement(strSection);
        IStamm proto = newStammFromSection(strSection);
        if(el == null || proto == null || lines == null) return 0;
        List<string> daten = new List<string>();
        if(lines.Any(s => s.StartsWith("["))) {
            bool bIn = false;
            foreach(string s in lines) {
                if(s.StartsWith("[")) bIn = string.Compare(s.Trim().Trim('[', ']'), strSection, true) == 0;
                else if(bIn && s.Trim().Length > 0) daten.Add(s);
            }
        } else
            daten.AddRange(lines.Where(s => s.Trim().Length > 0));
        if(daten.Count == 0) return 0;
        int[] ind;
        CSV.CSV_offsets(proto.CsvHead, daten[0], out ind);
        int nStart = 1;
        if(ind[0] < 0 && ind.Count(i => i >= 0) < 2) {
            // keine Kopfzeile in der Datei
            CSV.CSV_offsets(proto.CsvHead, strHead, out ind);
            nStart = 0;
        }
        int n = 0;
        lock(progList) {
            List<IStamm> liste = bClear ? new List<IStamm>() : new List<IStamm>(el.Daten);
            for(int i = nStart; i < daten.Count; i++) {
                string[] cols = daten[i].Split(';');
                int nIndex = ZeilenIndex(cols, ind);
                if((nVon >= 0 && nIndex < nVon) || (nBis >= 0 && nIndex > nBis)) continue;
                IStamm s = liste.Find(d => d.Index == nIndex);
                if(s == null) {
                    s = proto.neu(nIndex);
                    liste.Add(s);
                }
                s.fromCSV(cols, 0, ind);
                n++;
            }
            liste.Sort();
            el.Daten = liste;
        }
        return n;
    }

    /// <summary>
    /// Writes the existing records of a section (indexes nVon..nBis, -1 = open; shifted by
    /// nOffset) as CSV: all columns, or the short form for a partial export. With bAppend the
    /// file is extended, with bSection the rows go into a block "[Section]". Returns the number of
    /// records written.
    /// </summary>
    public int Export(string strFile, string strSection, bool bAlle = true, int nVon = -1, int nBis = -1, int nOffset = 0, bool bAppend = false, bool bSection = false) {
        ProgListElement el = getProgListElement(strSection);
        IStamm proto = newStammFromSection(strSection);
        if(el == null || proto == null) return 0;
        int n = 0;
        using(StreamWriter sw = new StreamWriter(strFile, bAppend, ExportEncoding)) {
            if(bSection) sw.WriteLine("[" + strSection + "]");
            sw.WriteLine(bAlle ? proto.CsvHead : proto.CsvHeadKurz);
            foreach(IStamm s in el.Daten.Where(d => d.Exist && (nVon < 0 || d.Index >= nVon) && (nBis < 0 || d.Index <= nBis)).OrderBy(d => d.Index).ToList()) {
                IStamm e = s;
                if(nOffset != 0) {
                    e = proto.neu(s.Index);
                    e.Copy(s);
                    e.Index = s.Index + nOffset;
                }
                sw.WriteLine(bAlle ? e.toCSV() : e.toCSVKurz());
                n++;
            }
            if(bSection) sw.WriteLine();
        }
        return n;
    }
    #endregion

    #region Zugriff
    public ProgListElement getProgListElement(string strSection) {
        if(strSection == null) return null;
        foreach(ProgListElement el in progList)
            if(el.Section == strSection) return el;
        return null;
    }
    public List<IStamm> getIStammDaten(string strSection) {
        return getProgListElement(strSection)?.Daten ?? new List<IStamm>();
    }
    static IStamm Finde(List<IStamm> l, int n) {
        foreach(IStamm s in l.ToArray())
            if(s.Index == n) return s;
        return null;
    }
    /// <summary>
    /// Record n (index) of the section. With bCreate a missing record is made with its defaults
    /// and added (not yet existing), so an editor can fill it in; with bNurAktiv only an existing,
    /// enabled record is returned.
    /// </summary>
    public IStamm getIStammElement(string strSection, int n, bool bCreate = false, bool bNurAktiv = false) {
        ProgListElement el = getProgListElement(strSection);
        if(el == null) return null;
        IStamm s = Finde(el.Daten, n);
        if(s == null && bCreate) {
            IStamm proto = newStammFromSection(strSection);
            if(proto == null || n < proto.Min || n > proto.Max) return null;
            s = proto.neu(n);
            s.Exist = false;
            lock(progList) {
                List<IStamm> l = new List<IStamm>(el.Daten) { s };
                l.Sort();
                el.Daten = l;
            }
        }
        if(s != null && bNurAktiv && !(s.Exist && s.Enable)) return null;
        return s;
    }
    public bool IStammExist(int n, string strSection) {
        IStamm s = getIStammElement(strSection, n);
        return s != null && s.Exist;
    }
    /// <summary>
    /// The next record from nIndex in direction nDir (+1/-1) within nMin..nMax (nMax &lt; 0 = open)
    /// that exists / is enabled when bExist / bEnable ask for it; null when there is none.
    /// </summary>
    public IStamm getNextStammElement(string strSection, int nIndex, int nDir, int nMin, int nMax, bool bExist, bool bEnable) {
        ProgListElement el = getProgListElement(strSection);
        if(el == null || nDir == 0) return null;
        IEnumerable<IStamm> l = el.Daten.ToArray().Where(s => s.Index >= nMin && (nMax < 0 || s.Index <= nMax) && (!bExist || s.Exist) && (!bEnable || s.Enable));
        return nDir > 0 ? l.Where(s => s.Index > nIndex).OrderBy(s => s.Index).FirstOrDefault()
                        : l.Where(s => s.Index < nIndex).OrderByDescending(s => s.Index).FirstOrDefault();
    }
    public void WithAll<T>(string strSection, Action<T> action) {
        foreach(T s in getIStammDaten(strSection).ToArray().OfType<T>())
            action(s);
    }

    /// <summary>
    /// Typed access: n is the 0-based index; without bCreate only existing records are returned.
    /// </summary>
    T get<T>(string strSection, int n, bool bCreate) where T : class, IStamm {
        IStamm s = getIStammElement(strSection, n, bCreate);
        if(s == null || (!bCreate && !s.Exist)) return null;
        return s as T;
    }
    T getNummer<T>(string strSection, int nNummer) where T : class, IStamm {
        foreach(IStamm s in getIStammDaten(strSection).ToArray())
            if(s.Value == nNummer && s.Exist) return s as T;
        return null;
    }

    /// <summary>
    /// With bNummer n is the article number (Value), else the index.
    /// </summary>
    public StammPLU getStammPLU(int n, bool bCreate = false, bool bNummer = true) {
        return bNummer && !bCreate ? getNummer<StammPLU>(StammPLU.strSection, n) : get<StammPLU>(StammPLU.strSection, bNummer ? n - 1 : n, bCreate);
    }
    /// <summary>
    /// With bNummer n is the waiter number (Value), else the index.
    /// </summary>
    public StammBediener getStammKellner(int n, bool bCreate = false, bool bNummer = false) {
        return bNummer && !bCreate ? getNummer<StammBediener>(StammBediener.strSection, n) : get<StammBediener>(StammBediener.strSection, bNummer ? n - 1 : n, bCreate);
    }
    public string getStammKellnerDisplay(int nNummer) {
        return getStammKellner(nNummer, false, true)?.Display ?? "";
    }
    public StammSparte getStammSparte(int n, bool bCreate = false) { return get<StammSparte>(StammSparte.strSection, n, bCreate); }
    public StammBeilage getStammBeilage(int n, bool bCreate = false) { return get<StammBeilage>(StammBeilage.strSection, n, bCreate); }
    public StammDrucker getStammDrucker(int n, bool bCreate = false) { return get<StammDrucker>(StammDrucker.strSection, n, bCreate); }
    public StammBereich getStammBereich(BereichArt art, bool bCreate = false) { return get<StammBereich>(StammBereich.strSection, (int)art, bCreate); }
    public string getStammBereichName(BereichArt art) {
        return getStammBereich(art)?.Display ?? Enum.GetName(typeof(BereichArt), art);
    }
    public StammZahlArt getStammZahlArt(int n, bool bCreate = false) { return get<StammZahlArt>(StammZahlArt.strSection, n, bCreate); }
    /// <summary>
    /// The payment type of this kind: the one at the kind's own index, else the first enabled
    /// one of that kind.
    /// </summary>
    public StammZahlArt getStammZahlArt(ZahlArt za) {
        StammZahlArt z = getStammZahlArt((int)za);
        if(z != null && z.Enable && z.zahlArt == za) return z;
        return getIStammDaten(StammZahlArt.strSection).ToArray().OfType<StammZahlArt>().FirstOrDefault(s => s.Exist && s.Enable && s.zahlArt == za);
    }
    /// <summary>
    /// The enabled payment type with this name.
    /// </summary>
    public StammZahlArt getStammZahlArt(string strName) {
        if(string.IsNullOrEmpty(strName)) return null;
        return getIStammDaten(StammZahlArt.strSection).ToArray().OfType<StammZahlArt>().FirstOrDefault(s => s.Exist && s.Enable && string.Compare(s.Display, strName.Trim(), true) == 0);
    }
    public StammECR getStammECR(int n, bool bCreate = false) { return get<StammECR>(StammECR.strSection, n, bCreate); }
    public StammSchank getStammSchank(int n, bool bCreate = false) { return get<StammSchank>(StammSchank.strSection, n, bCreate); }
    public StammSchloss getStammSchloss(int n, bool bCreate = false) { return get<StammSchloss>(StammSchloss.strSection, n, bCreate); }
    public StammMobile getStammMobile(int n) { return get<StammMobile>(StammMobile.strSection, n, false); }
    public StammEtikett getStammEtikett(int n, bool bCreate = false) { return get<StammEtikett>(StammEtikett.strSection, n, bCreate); }
    public StammEKBerater getStammEKBerater(bool bCreate) { return get<StammEKBerater>(StammEKBerater.strSection, 0, bCreate); }
    /// <summary>
    /// The elements of label n, in index order.
    /// </summary>
    public List<StammEtikettElem> getStammEtikettElements(int n) {
        return getIStammDaten(StammEtikettElem.strSection).ToArray().OfType<StammEtikettElem>().Where(e => e.Exist && e.Enable && e.nEtikett == n).OrderBy(e => e.Index).ToList();
    }
    /// <summary>
    /// The signature unit with this certificate serial number, or null; a receipt's serial in the
    /// form "provider:serial" is matched by its part after ':'.
    /// </summary>
    public StammSignatur getStammSignatur(string strSerial) {
        strSerial = strSerial?.Substring(strSerial.IndexOf(':') + 1);
        return getIStammDaten(StammSignatur.strSection).ToArray().OfType<StammSignatur>().FirstOrDefault(s => s.Exist && string.Compare(s.strSerial, strSerial, true) == 0);
    }
    /// <summary>
    /// The FinanzOnline value of this till for the key; made when first asked for.
    /// </summary>
    public StammKassaFO getStammKassaFO(StammKassaFO.Key key) {
        StammKassaFO k = (StammKassaFO)getIStammElement(StammKassaFO.strSection, (int)key, true);
        k.Exist = true;
        return k;
    }

    /// <summary>
    /// Number (Value) of the existing, enabled article with this barcode; 0 when there is none.
    /// </summary>
    public int getPluFromBarcode(string strBarcode) {
        if(string.IsNullOrEmpty(strBarcode)) return 0;
        StammPLU plu = getIStammDaten(StammPLU.strSection).ToArray().OfType<StammPLU>().FirstOrDefault(p => p.Exist && p.Enable && p.Barcode == strBarcode.Trim());
        return plu?.Value ?? 0;
    }
    /// <summary>
    /// Number (Value) of the existing, enabled waiter whose key-lock code (bDallas) or PIN (bPIN)
    /// is strPassword (ignoring case); -1 when there is none.
    /// </summary>
    public int getKellnerFromPassword(string strPassword, bool bDallas, bool bPIN) {
        if(string.IsNullOrEmpty(strPassword)) return -1;
        string pw = strPassword.Trim();
        foreach(StammBediener b in getIStammDaten(StammBediener.strSection).ToArray().OfType<StammBediener>()) {
            if(!b.Exist || !b.Enable) continue;
            if(bDallas && !string.IsNullOrEmpty(b.Dallas) && string.Compare(b.Dallas, pw, true) == 0) return b.Value;
            if(bPIN && !string.IsNullOrEmpty(b.PIN) && string.Compare(b.PIN, pw, true) == 0) return b.Value;
        }
        return -1;
    }
    /// <summary>
    /// Name of the sales point n on receipts.
    /// </summary>
    public string getVK(int n) {
        return n > 0 ? "VK " + n : "";
    }
    #endregion

    #region Layout
    string SeitenSection(bool bMobile) { return bMobile || Globals.bMobile ? StammSeite.strSectionMobile : StammSeite.strSection; }
    string TastenSection(bool bZiff) {
        if(Globals.bMobile) return bZiff ? StammTaste.strSectionZiffMobile : StammTaste.strSectionMobile;
        return bZiff ? StammTaste.strSectionZiff : StammTaste.strSection;
    }

    /// <summary>
    /// Page n of the layout in use (the mobile one while it is edited).
    /// </summary>
    public StammSeite getStammSeite(int n, bool bCreate = false, bool bMobile = false) {
        return get<StammSeite>(SeitenSection(bMobile), n, bCreate);
    }
    /// <summary>
    /// Key number n of the pages or (bZiff) of the digit block; without bCreate also keys not
    /// existing are returned, the caller tests Exist.
    /// </summary>
    public StammTaste getStammTaste(int n, bool bZiff = false, bool bCreate = false) {
        return getIStammElement(TastenSection(bZiff), n, bCreate) as StammTaste;
    }
    /// <summary>
    /// The first existing, enabled key of the pages, then of the digit block, that runs function
    /// id (one of mode nMode before the others); null when the layout has none.
    /// </summary>
    public StammTaste getStammTaste(KEY.ID id, int nMode) {
        return getIStammDaten(StammTaste.strSection).Concat(getIStammDaten(StammTaste.strSectionZiff)).OfType<StammTaste>()
            .Where(t => t.Exist && t.Enable && t.KeyID == id).OrderBy(t => t.Mode != nMode).FirstOrDefault();
    }
    /// <summary>
    /// The key in column x, row y of page nSeite (-1 = digit block); rows hold 10 keys and a
    /// page's keys start at its TastOff.
    /// </summary>
    public StammTaste getStammTaste(int x, int y, int nSeite, bool bCreate) {
        int n = y * Stamm.PLUHORIZONTAL + x;
        if(nSeite >= 0)
            n += getStammSeite(nSeite, false)?.TastOff ?? nSeite * Stamm.PLUHORIZONTAL * Stamm.PLUVERTICAL;
        return getStammTaste(n, nSeite < 0, bCreate);
    }
    public bool StammTasteExist(int n, bool bZiff) {
        StammTaste t = getStammTaste(n, bZiff, false);
        return t != null && t.Exist;
    }

    /// <summary>
    /// The font of number n; nHoehe scales it with the window height (900 = as programmed).
    /// </summary>
    public Font getStammFont(int n, bool bMobile = false, int nHoehe = 0) {
        StammFont f = getIStammElement(bMobile ? StammFont.strSectionMobile : StammFont.strSection, n) as StammFont ?? new StammFont(n);
        Font font = f.font;
        if(nHoehe <= 0) return font;
        Font skaliert = new Font(font.FontFamily, Math.Max(4f, font.Size * nHoehe / 900f), font.Style);
        font.Dispose();
        return skaliert;
    }
    public Font getStammFont(StammFont.Key key, bool bMobile, int nHoehe) {
        return getStammFont((int)key, bMobile, nHoehe);
    }

    /// <summary>
    /// Text of a key: its own text, or - with TEXT_UEBERNAHME or no text of its own - the name of
    /// the article, department, side dish, waiter, area or payment type it stands for, else the
    /// name of the key's function (KEY.Display). bAktiv is false when that record is missing or
    /// disabled. The text is the same for the till and the mobile devices (bMobile, bWeb).
    /// </summary>
    public string Taste_Text(StammTaste taste, bool bMobile, out bool bAktiv, bool bWeb = false) {
        bAktiv = true;
        if(taste == null) return "";
        string s = taste.Text ?? "";
        bool bUeber = taste.TEXT_UEBERNAHME || s.Length == 0;
        switch(taste.KeyID) {
            case KEY.ID.FIX_ARTIKEL: {
                    string name = null;
                    bool bEna = false;
                    if(taste.Mode == (int)ArtikelArt.SPARTE) { StammSparte sp = getStammSparte(taste.Value); name = sp?.Display; bEna = sp?.Enable ?? false; }
                    else if(taste.Mode == (int)ArtikelArt.BEILAGE) { StammBeilage b = getStammBeilage(taste.Value); name = b?.Display; bEna = b?.Enable ?? false; }
                    else { StammPLU p = getStammPLU(taste.Value, false, false); name = p?.Display; bEna = p?.Enable ?? false; }
                    bAktiv = bEna;
                    if(bUeber && name != null) s = name;
                    break;
                }
            case KEY.ID.FIX_BEDIENER: {
                    StammBediener b = getStammKellner(taste.Value);
                    bAktiv = !StammBediener.IsNullOrEmpty(b) && b.Enable;
                    if(bUeber && b != null) s = b.Display;
                    break;
                }
            case KEY.ID.FIX_BEREICH: {
                    StammBereich b = getStammBereich((BereichArt)taste.Mode);
                    bAktiv = b != null && b.Enable;
                    if(s.Length == 0) s = getStammBereichName((BereichArt)taste.Mode) + " " + (taste.Value + 1);
                    break;
                }
            case KEY.ID.BAR:
            case KEY.ID.STORNO: {
                    StammZahlArt z = getStammZahlArt(taste.Mode);
                    bAktiv = z != null && z.Enable;
                    if(taste.TEXT_UEBERNAHME && z != null) s = z.Display;
                    break;
                }
        }
        if(s.Length == 0)
            s = KEY.Display(taste.KeyID, taste.Mode);
        return s;
    }
    /// <summary>
    /// Name for the area of a FIX_BEREICH key: the key's own text, or null for the area's
    /// standard name.
    /// </summary>
    public string Taste_BereichText(StammTaste taste) {
        if(taste == null || string.IsNullOrEmpty(taste.Text)) return null;
        return taste.Text.Replace('?', ' ').Replace("  ", " ").Trim();
    }

    /// <summary>
    /// Colours of the dialog buttons.
    /// </summary>
    public void DlgButtonColor(Control ctrl) {
        if(ctrl == null) return;
        CtrlColor cc = getStammSystem(TastLocal || Globals.bMobile ? StammSystem.Key.ButtonDialog : StammSystem.Key.ButtonDialogRemote, Globals.bMobile).ctrlColor;
        ctrl.BackColor = cc.BackGround;
        ctrl.ForeColor = cc.ForeGround;
        if(ctrl is ButtonBase && ((ButtonBase)ctrl).FlatStyle == FlatStyle.Flat)
            ((ButtonBase)ctrl).FlatAppearance.BorderColor = cc.Border;
    }
    #endregion

    #region System
    /// <summary>
    /// The setting of the key (of the mobile layout with bMobile); made with its default when
    /// first asked for, so never null.
    /// </summary>
    public StammSystem getStammSystem(StammSystem.Key key, bool bMobile = false) {
        StammSystem s = (StammSystem)getIStammElement(StammSystem.KeySection(key, bMobile), (int)key, true);
        s.Exist = true;
        return s;
    }
    public int getStammSystemValue(StammSystem.Key key, bool bMobile) { return getStammSystem(key, bMobile).Value; }
    public string getStammSystemString(StammSystem.Key key, bool bMobile) { return getStammSystem(key, bMobile).strValue; }
    public void setStammSystemValue(StammSystem.Key key, int nValue, bool bMobile = false) { getStammSystem(key, bMobile).Value = nValue; }
    public void setStammSystemString(StammSystem.Key key, string strValue, bool bMobile = false) { getStammSystem(key, bMobile).strValue = strValue ?? ""; }

    int Wert(StammSystem.Key key) { return getStammSystemValue(key, false); }
    void Wert(StammSystem.Key key, int n) { setStammSystemValue(key, n); }
    bool Schalter(StammSystem.Key key) { return Wert(key) != 0; }
    void Schalter(StammSystem.Key key, bool b) { Wert(key, b ? 1 : 0); }
    string Text(StammSystem.Key key) { return getStammSystemString(key, false); }

    /// <summary>
    /// Layout settings: the local variant when the layout is this machine's own (or the mobile
    /// one), else the shared one.
    /// </summary>
    bool bLayoutLocal { get { return TastLocal || Globals.bMobile; } }
    int Layout(StammSystem.Key local, StammSystem.Key global) { return getStammSystemValue(bLayoutLocal ? local : global, Globals.bMobile); }
    void Layout(StammSystem.Key local, StammSystem.Key global, int n) { setStammSystemValue(bLayoutLocal ? local : global, n, Globals.bMobile); }
    int Layout(StammSystem.Key key) { return getStammSystemValue(key, Globals.bMobile); }
    void Layout(StammSystem.Key key, int n) { setStammSystemValue(key, n, Globals.bMobile); }

    public int AnzZiff_X { get { return Layout(StammSystem.Key.AnzZiff_Xlocal, StammSystem.Key.AnzZiff_X); } set { Layout(StammSystem.Key.AnzZiff_Xlocal, StammSystem.Key.AnzZiff_X, value); } }
    public int AnzZiff_Y { get { return Layout(StammSystem.Key.AnzZiff_Ylocal, StammSystem.Key.AnzZiff_Y); } set { Layout(StammSystem.Key.AnzZiff_Ylocal, StammSystem.Key.AnzZiff_Y, value); } }
    public int SeitenAnzahl { get { return Layout(StammSystem.Key.SeiteAnzLocal, StammSystem.Key.SeiteAnz); } set { Layout(StammSystem.Key.SeiteAnzLocal, StammSystem.Key.SeiteAnz, value); } }
    public int StartSeite { get { return Layout(StammSystem.Key.SeiteStartLocal, StammSystem.Key.SeiteStart); } set { Layout(StammSystem.Key.SeiteStartLocal, StammSystem.Key.SeiteStart, value); } }
    public bool SeiteTabLinks { get { return Layout(StammSystem.Key.SeiteTabLinksLocal, StammSystem.Key.SeiteTabLinks) != 0; } set { Layout(StammSystem.Key.SeiteTabLinksLocal, StammSystem.Key.SeiteTabLinks, value ? 1 : 0); } }
    public bool SeiteTabVorh { get { return Layout(StammSystem.Key.SeiteTabVorhLocal, StammSystem.Key.SeiteTabVorh) != 0; } set { Layout(StammSystem.Key.SeiteTabVorhLocal, StammSystem.Key.SeiteTabVorh, value ? 1 : 0); } }
    public int TabHoehe { get { return Layout(StammSystem.Key.TabHoehe, StammSystem.Key.TabHoeheGlobal); } set { Layout(StammSystem.Key.TabHoehe, StammSystem.Key.TabHoeheGlobal, value); } }
    public int SplitterSenkrechtDistance { get { return Layout(StammSystem.Key.MainSplitPosSenkrAL, StammSystem.Key.MainSplitPosSenkrAG); } set { Layout(StammSystem.Key.MainSplitPosSenkrAL, StammSystem.Key.MainSplitPosSenkrAG, value); } }
    public int SplitterWaagrechtDistance { get { return Layout(StammSystem.Key.MainSplitPosWaagrAL, StammSystem.Key.MainSplitPosWaagrAG); } set { Layout(StammSystem.Key.MainSplitPosWaagrAL, StammSystem.Key.MainSplitPosWaagrAG, value); } }
    public int LayoutType { get { return Layout(StammSystem.Key.LayoutType); } set { Layout(StammSystem.Key.LayoutType, value); } }
    public int DisplayHoehe { get { return Layout(StammSystem.Key.DisplayHoehe); } set { Layout(StammSystem.Key.DisplayHoehe, value); } }
    public int DisplayZeilen { get { return Layout(StammSystem.Key.DisplayZeilen); } set { Layout(StammSystem.Key.DisplayZeilen, value); } }
    public int BonListHoehe { get { return Layout(StammSystem.Key.BonListHoehe); } set { Layout(StammSystem.Key.BonListHoehe, value); } }
    public int BonListZeilen { get { return Layout(StammSystem.Key.BonListZeilen); } set { Layout(StammSystem.Key.BonListZeilen, value); } }
    public bool BonListEinzelPreis { get { return Layout(StammSystem.Key.BonListEinzelPreis) != 0; } set { Layout(StammSystem.Key.BonListEinzelPreis, value ? 1 : 0); } }
    public Color DlgBackGroundColor {
        get { return getStammSystem(StammSystem.Key.DlgBackColor, Globals.bMobile).ctrlColor.BackGround; }
        set { getStammSystem(StammSystem.Key.DlgBackColor, Globals.bMobile).ctrlColor.BackGround = value; }
    }

    // Schalter dieses Rechners (strSectionLocal)
    public bool sysTastLocal { get { return Schalter(StammSystem.Key.TastLocal); } set { Schalter(StammSystem.Key.TastLocal, value); } }
    public bool sysTastPreis { get { return Schalter(StammSystem.Key.TastPreis); } set { Schalter(StammSystem.Key.TastPreis, value); } }
    public bool sysTastPluNr { get { return Schalter(StammSystem.Key.TastPluNr); } set { Schalter(StammSystem.Key.TastPluNr, value); } }
    public bool sysDruckLocal { get { return Schalter(StammSystem.Key.DruckLocal); } set { Schalter(StammSystem.Key.DruckLocal, value); } }
    public bool sysExtLocal { get { return Schalter(StammSystem.Key.ExtLocal); } set { Schalter(StammSystem.Key.ExtLocal, value); } }
    public bool sysCheckBackupUSB { get { return Schalter(StammSystem.Key.CheckBackupUSB); } set { Schalter(StammSystem.Key.CheckBackupUSB, value); } }
    public string KassenID { get { return Text(StammSystem.Key.KassenID); } set { setStammSystemString(StammSystem.Key.KassenID, value); } }
    public int VK_Stelle { get { return Wert(StammSystem.Key.VK_Stelle); } set { Wert(StammSystem.Key.VK_Stelle, value); } }

    // gemeinsame Einstellungen (StammSystem.strSection)
    public bool sysNetto { get { return Schalter(StammSystem.Key.Netto); } set { Schalter(StammSystem.Key.Netto, value); } }
    public bool KellPflicht { get { return Schalter(StammSystem.Key.KellPflicht); } set { Schalter(StammSystem.Key.KellPflicht, value); } }
    public int RabattRundung { get { return Wert(StammSystem.Key.RabattRundung); } set { Wert(StammSystem.Key.RabattRundung, value); } }
    public int SchlossDrucker { get { return Wert(StammSystem.Key.SchlossDrucker); } set { Wert(StammSystem.Key.SchlossDrucker, value); } }
    public int AbrechnungDrucker { get { return Wert(StammSystem.Key.AbrechnungDrucker); } set { Wert(StammSystem.Key.AbrechnungDrucker, value); } }
    public int AbrechnungDrucker2 { get { return Wert(StammSystem.Key.AbrechnungDrucker2); } set { Wert(StammSystem.Key.AbrechnungDrucker2, value); } }
    public string BonPWD { get { return Text(StammSystem.Key.BonPWD); } set { setStammSystemString(StammSystem.Key.BonPWD, value); } }
    public string AbrPWD { get { return Text(StammSystem.Key.AbrPWD); } set { setStammSystemString(StammSystem.Key.AbrPWD, value); } }
    public string ProgPWD { get { return Text(StammSystem.Key.ProgPWD); } set { setStammSystemString(StammSystem.Key.ProgPWD, value); } }
    public bool SchlPflicht { get { return Schalter(StammSystem.Key.SchlPflicht); } set { Schalter(StammSystem.Key.SchlPflicht, value); } }
    public bool sysBonliste { get { return Schalter(StammSystem.Key.Bonliste); } set { Schalter(StammSystem.Key.Bonliste, value); } }
    public bool BonlisteUmdrehen { get { return Schalter(StammSystem.Key.BonlisteUmdrehen); } set { Schalter(StammSystem.Key.BonlisteUmdrehen, value); } }
    public int TagEnde { get { return Wert(StammSystem.Key.TagEnde); } set { Wert(StammSystem.Key.TagEnde, value); } }
    public bool TagEnde24h { get { return Schalter(StammSystem.Key.TagEnde24h); } set { Schalter(StammSystem.Key.TagEnde24h, value); } }
    public SplitMode splitMode { get { return (SplitMode)Wert(StammSystem.Key.SplitMode); } set { Wert(StammSystem.Key.SplitMode, (int)value); } }
    public bool LagerBelegAuto { get { return Schalter(StammSystem.Key.LagerBelegAuto); } set { Schalter(StammSystem.Key.LagerBelegAuto, value); } }
    public bool LagerDruck { get { return Schalter(StammSystem.Key.LagerDruck); } set { Schalter(StammSystem.Key.LagerDruck, value); } }
    public int LagerDrucker { get { return Wert(StammSystem.Key.LagerDrucker); } set { Wert(StammSystem.Key.LagerDrucker, value); } }
    public bool sysAusfallMeldung { get { return Schalter(StammSystem.Key.AusfallMeldung); } set { Schalter(StammSystem.Key.AusfallMeldung, value); } }
    public string UID_Nummer { get { return Text(StammSystem.Key.UID_Nummer); } set { setStammSystemString(StammSystem.Key.UID_Nummer, value); } }
    public bool BonAufAbrDruck { get { return Schalter(StammSystem.Key.BonAufAbrDruck); } set { Schalter(StammSystem.Key.BonAufAbrDruck, value); } }
    public int DefBediener { get { return Wert(StammSystem.Key.DefBediener); } set { Wert(StammSystem.Key.DefBediener, value); } }
    public bool ExportUTF8 { get { return Schalter(StammSystem.Key.ExportUTF8); } set { Schalter(StammSystem.Key.ExportUTF8, value); } }
    public bool KellDienstAbr { get { return Schalter(StammSystem.Key.KellDienstAbr); } set { Schalter(StammSystem.Key.KellDienstAbr, value); } }
    public string OnScreen { get { return Text(StammSystem.Key.OnScreen); } set { setStammSystemString(StammSystem.Key.OnScreen, value); } }
    public bool SperrSchirm { get { return Schalter(StammSystem.Key.SperrSchirm); } set { Schalter(StammSystem.Key.SperrSchirm, value); } }
    public bool TastenTon { get { return Schalter(StammSystem.Key.TastenTon); } set { Schalter(StammSystem.Key.TastenTon, value); } }
    /// <summary>
    /// Folder of the CSV import and export; without a setting the folder "ImpExp" beside the
    /// master-data file.
    /// </summary>
    public string ImportExportPfadLang {
        get {
            string s = Text(StammSystem.Key.ImportExportPfad);
            string dir = string.IsNullOrEmpty(FileName) ? Environment.CurrentDirectory : Path.GetDirectoryName(Path.GetFullPath(FileName));
            if(string.IsNullOrEmpty(s)) return Path.Combine(dir, "ImpExp");
            if(s.StartsWith(".\\") || s.StartsWith("./")) return Path.Combine(dir, s.Substring(2));
            return s;
        }
        set { setStammSystemString(StammSystem.Key.ImportExportPfad, value); }
    }
    #endregion
}
}
