/*
 * Holds the state of one register action (pressed key, operator, area, price level, display lines,
 * dialog results and the working lists of bons) and moves it to and from the hand-built JSON used
 * by mobile clients. FromJSONString fills the fields and forces mobile mode, DoAktion routes the
 * pressed KeyID to a Taste_ handler of the class, and ToJSONString writes the state back, first
 * composing a status line from operator, area and price level. ShowListen and ShowListe load open
 * bons or receipts into BonList, and SaveBereich stores them back under the area, printing them
 * and forwarding Schank lines through sendSchankBon. sendSchankBon builds printer bit masks per
 * Schank container and queues the lines in Globals.SchankBons. The remaining helpers format sum
 * lines, look up key definitions with operator rights, cancel or split a split bill, and append
 * Sofortstorno records to a monthly CSV file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace Kassa
{
    partial class KassaAktion
    {
        public const string szSumme = "Summe:";
        /// <summary>
        /// Copy of the DisplayR received in FromJSONString. logDisp reads it, so logs show the
        /// incoming display even after a handler has overwritten DisplayR.
        /// </summary>
        public string bakDisplay;
        public string Aktion;
        public string LogonOK;
        public bool bIsMobile;
        public bool bAktiv;
        public int KeyNum;
        public bool KeyIsZiff;
        /// <summary>
        /// Chooses the handler in DoAktion. FromJSONString falls back to KEY.ID.none when the key
        /// is missing.
        /// </summary>
        public KEY.ID KeyID;
        public bool bStartSeite;
        public int nStartSeite;
        public bool bTraining;
        public bool bSplit;
        public int nPreisEbene;
        public string strPreisEbene;
        public PreisArt preisArtExklusiv;
        public int BedNum;
        public string BedNam;
        public string VK;
        /// <summary>
        /// ClearDisplay resets it, and ToJSONString always writes it as false.
        /// </summary>
        public bool bZiffMode;
        public string DisplayR;
        public string Display2R;
        public string Display2L;
        /// <summary>
        /// Customer-display lines. The list stays null until DisplayExtClear or DisplaySummeExt
        /// creates it, and neither does anything in mobile mode.
        /// </summary>
        public List<string> DisplayExt;
        public int nDispStatusIndikator;
        public string MsgBox;
        public string strSwitchPanel;
        public bool bIsBelegListe;
        public bool bIsListeValid;
        /// <summary>
        /// -1 means no row selected. ShowListe sets it, and FromJSONString uses it as the default.
        /// </summary>
        public int SelIndex;
        /// <summary>
        /// Working list of bon lines. FromJSONString, the receipt branch of ShowListe and
        /// SplitCancel replace the instance, while other paths clear or fill its Items in place.
        /// </summary>
        public BonListe BonList;
        public BonListe StoList;
        public DialogArt dlgArt;
        public long nECR_Tip;
        public string strECR_TxId;
        public string strDlgResult;
        public string strDlgMerchant;
        public long nDlgParam;
        public DialogResult DlgResult;
        public bool bDlgReturn;
        public string strTemp;
        public StornoResult StoResult;
        public StammMobile mobile;
        string logPlatz { get { return (bIsMobile ? "Mobile" : "Local"); } }
        /// <summary>
        /// The digit-mode flag is added to the log text only while bZiffMode is true.
        /// </summary>
        string logDisp { get { return (bZiffMode ? string.Format("Disp:\"{0}\" bZiff:{1}", bakDisplay, bZiffMode) : "Disp:\"" + bakDisplay + "\""); } }
        /// <summary>
        /// Prefixes "Ziff" for digit keys, for example "ZiffT: 3 - ARTIKEL", or "T: 3 - ARTIKEL"
        /// otherwise.
        /// </summary>
        string logTaste { get { return string.Format("{0}T: {1} - {2}", (KeyIsZiff ? "Ziff" : ""), KeyNum, Enum.GetName(typeof(KEY.ID), KeyID)); } }
        private const string strKeineBerechtigung = "Keine Berechtigung";

        /// <summary>
        /// Scans by hand for "Key":[ and takes the text up to the first ']' after it, then cuts it
        /// into objects that each end at the first '}'. Bon objects therefore must not contain ']'
        /// or nested objects. An empty list or a missing key returns an empty BonListe. Example:
        /// "BonList":[{"a":1},{"b":2}] yields the two pieces {"a":1} and {"b":2}.
        /// </summary>
        public static BonListe JSON_getBonList(string strJSON, string Key)
        {
            string str = "\"" + Key + "\":[";
            BonListe bonliste = new BonListe();
            int start = strJSON.IndexOf(str);
            if (start < 0)
                return bonliste;
            start += str.Length;
            int index = strJSON.IndexOf(']', start);
            // With "[]" the closing bracket sits right at start, so an empty list comes back.
            if (index <= start)
                return bonliste;
            string bonlistJson = strJSON.Substring(start, index - start);
            index = 0;
            do
            {
                if (bonlistJson[index] == ',')
                    ++index;
                start = index;
                index = bonlistJson.IndexOf('}', start);
                if (index == -1)
                    break;
                // Index now points just past the closing brace, so the Substring includes the
                // brace.
                ++index;
                string bonJSON = bonlistJson.Substring(start, index - start);
                // Pieces of two characters or less, such as "{}", are skipped.
                if (bonJSON.Length > 2)
                {
                    // Any object whose text contains "Stk1" becomes a Splitbon carrying both split
                    // quantities. All other objects become plain Bons.
                    if (bonJSON.IndexOf("Stk1") >= 0)
                    {
                        Splitbon splitbon = new Splitbon();
                        splitbon.Stk1 = helper.JSON_getInt(bonJSON, "Stk1", 0);
                        splitbon.Stk2 = helper.JSON_getInt(bonJSON, "Stk2", 0);
                        splitbon.Bon.fromJSON(bonJSON);
                        bonliste.Add(splitbon);
                    }
                    else
                    {
                        Bon bon = new Bon();
                        bon.fromJSON(bonJSON);
                        bonliste.Add(bon);
                    }
                }
                // Steps over the comma that follows the object. The loop continues only if the
                // next character is '{', so whitespace after the comma ends the scan.
                ++index;
                if (index >= bonlistJson.Length)
                    break;
            }
            while (bonlistJson[index] == '{');
            return bonliste;
        }

        public bool FromJSONString(string strJSON, StammMobile mob)
        {
            this.Aktion = helper.JSON_getStr(strJSON, "Aktion");
            this.LogonOK = helper.JSON_getStr(strJSON, "LogonOK");
            this.bIsMobile = true;
            this.mobile = mob;
            this.bAktiv = helper.JSON_getBool(strJSON, "bAktiv", false);
            this.KeyNum = helper.JSON_getInt(strJSON, "KeyNum", 0);
            this.KeyIsZiff = helper.JSON_getBool(strJSON, "KeyIsZiff", false);
            this.KeyID = helper.JSON_getEnum<KEY.ID>(strJSON, "KeyID", KEY.ID.none);
            this.bStartSeite = helper.JSON_getBool(strJSON, "bStartSeite", false);
            this.nStartSeite = helper.JSON_getInt(strJSON, "nStartSeite", 0);
            this.bTraining = helper.JSON_getBool(strJSON, "bTraining", false);
            this.bSplit = helper.JSON_getBool(strJSON, "bSplit", false);
            this.nPreisEbene = helper.JSON_getInt(strJSON, "PreisEbene", 0);
            this.strPreisEbene = helper.JSON_getStr(strJSON, "strPreisEbene");
            this.preisArtExklusiv = helper.JSON_getEnum<PreisArt>(strJSON, "PreisExklusiv", PreisArt.normal);
            this.BedNum = helper.JSON_getInt(strJSON, "BedNum", 0);
            this.BedNam = helper.JSON_getStr(strJSON, "BedNam");
            this.VK = helper.JSON_getStr(strJSON, "VK");
            // The area is rebuilt from the three separate keys BereichArt, BereichNum and
            // BereichNam, which ToJSONString writes. BereichArt defaults to BAR.
            this.bereich = new Bereich(helper.JSON_getEnum<BereichArt>(strJSON, "BereichArt", BereichArt.BAR), helper.JSON_getStr(strJSON, "BereichNum"), helper.JSON_getStr(strJSON, "BereichNam"));
            this.bZiffMode = helper.JSON_getBool(strJSON, "bZiffMode", false);
            this.DisplayR = helper.JSON_getStr(strJSON, "DisplayR");
            this.bakDisplay = this.DisplayR;
            this.Display2R = helper.JSON_getStr(strJSON, "Display2R");
            this.Display2L = helper.JSON_getStr(strJSON, "Display2L");
            DisplayExt?.Clear();
            this.MsgBox = helper.JSON_getStr(strJSON, "MsgBox");
            // strSwitchPanel is not taken from the request. It starts empty for each action.
            this.strSwitchPanel = "";
            this.bIsBelegListe = helper.JSON_getBool(strJSON, "bIsBelegListe", false);
            this.bIsListeValid = helper.JSON_getBool(strJSON, "bIsListeValid", false);
            this.SelIndex = helper.JSON_getInt(strJSON, "SelIndex", -1);
            this.BonList?.Items.Clear();
            this.BonList = KassaAktion.JSON_getBonList(strJSON, "BonList");
            // Tags each received line with a 1-based mobile number, so mobile Index 0 becomes
            // MobileNr 1.
            this.BonList.ForEach(b => b.MobileNr = mob.Index + 1);
            this.StoList?.Items.Clear();
            this.StoList = KassaAktion.JSON_getBonList(strJSON, "StoList");
            this.dlgArt = helper.JSON_getEnum<DialogArt>(strJSON, "dlgArt", DialogArt.none);
            this.DlgResult = helper.JSON_getEnum<DialogResult>(strJSON, "DlgResult", DialogResult.OK);
            this.nDlgParam = helper.JSON_getLong(strJSON, "nDlgParam", 0L);
            this.strDlgResult = helper.JSON_getStr(strJSON, "strDlgResult");
            this.strECR_TxId = helper.JSON_getStr(strJSON, "strECR_TxId");
            this.bDlgReturn = helper.JSON_getBool(strJSON, "bDlgReturn", false);
            this.strTemp = helper.JSON_getStr(strJSON, "strTemp");
            this.StoResult = helper.JSON_getEnum<StornoResult>(strJSON, "StoResult", StornoResult.Cancel);
            return true;
        }

        /// <summary>
        /// Outside split mode it first builds a status text of the form "operator-number
        /// operator-name area-name price-level" (with '?' removed from the price level), joining
        /// only the non-empty parts. The text goes into DisplayR followed by a tab when DisplayR is
        /// empty, otherwise into Display2L when the text is non-empty. Example: BedNum 0, empty
        /// area and strPreisEbene "?2" gives "2". bereich, strPreisEbene, DisplayR and MsgBox are
        /// dereferenced and must be non-null.
        /// </summary>
        public string ToJSONString()
        {
            string strRet;
            if (!this.bSplit)
            {
                string str = "";
                if (this.BedNum > 0)
                    str = str + ((str.Length > 0) ? " " : "") + this.BedNum.ToString() + " " + Globals.StammDaten.getStammKellnerDisplay(this.BedNum);
                if (!this.bereich.IsEmpty)
                    str += ((str.Length > 0) ? " " : "") + this.bereich.Name;
                string strPreisEbene = str + ((str.Length > 0) ? " " : "") + this.strPreisEbene.Replace("?", "");
                if (this.DisplayR.Length == 0)
                    this.DisplayR = strPreisEbene + "\t";
                else if (strPreisEbene.Length > 0)
                    this.Display2L = strPreisEbene;
            }
            // MsgBox line breaks are turned into the two characters \n and carriage returns are
            // dropped before the value is written.
            string str1 = "{" + helper.JSON_KeyValue("Aktion", this.Aktion, ',') + helper.JSON_KeyValue("LogonOK", this.LogonOK, ',') + helper.JSON_KeyValue("bIsMobile", (object) this.bIsMobile, ',') + helper.JSON_KeyValue("bAktiv", (object) this.bAktiv, ',') + helper.JSON_KeyValue("KeyNum", (object) this.KeyNum, ',') + helper.JSON_KeyValue("KeyIsZiff", (object) this.KeyIsZiff, ',') + helper.JSON_KeyValue("KeyID", Enum.GetName(typeof (KEY.ID), (object) this.KeyID), ',') + helper.JSON_KeyValue("bStartSeite", (object) this.bStartSeite, ',') + helper.JSON_KeyValue("nStartSeite", (object) this.nStartSeite, ',') + helper.JSON_KeyValue("bTraining", (object) this.bTraining, ',') + helper.JSON_KeyValue("bSplit", (object) this.bSplit, ',') + helper.JSON_KeyValue("PreisEbene", (object) this.nPreisEbene, ',') + helper.JSON_KeyValue("strPreisEbene", this.strPreisEbene, ',') + helper.JSON_KeyValue("PreisExklusiv", Enum.GetName(typeof (PreisArt), (object) this.preisArtExklusiv), ',') + helper.JSON_KeyValue("BedNum", (object) this.BedNum, ',') + helper.JSON_KeyValue("BedNam", this.BedNam, ',') + helper.JSON_KeyValue("VK", this.VK, ',') + helper.JSON_KeyValue("BereichNam", this.bereich.nam, ',') + helper.JSON_KeyValue("BereichArt", Enum.GetName(typeof (BereichArt), (object) this.bereich.art), ',') + helper.JSON_KeyValue("BereichNum", this.bereich.num, ',') + helper.JSON_KeyValue("bZiffMode", (object) false, ',') + helper.JSON_KeyValue("DisplayR", this.DisplayR, ',') + helper.JSON_KeyValue("Display2R", this.Display2R, ',') + helper.JSON_KeyValue("Display2L", this.Display2L, ',') + helper.JSON_KeyValue("MsgBox", this.MsgBox.Replace("\n", "\\n").Replace("\r", string.Empty), ',') +
                           helper.JSON_KeyValue("strSwitchPanel", this.strSwitchPanel, ',') + helper.JSON_KeyValue("bIsBelegListe", (object) this.bIsBelegListe, ',') + helper.JSON_KeyValue("bIsListeValid", (object) this.bIsListeValid, ',') + helper.JSON_KeyValue("SelIndex", (object) this.SelIndex, ',');
            strRet = str1 + "\"BonList\":[";
            // Each bon is appended with a trailing comma, and the next step strips the final
            // comma. With an empty list the last character is '[', so nothing is stripped and "[]"
            // results.
            this.BonList.ForEach(b => strRet = strRet + b.toJSON() + ",");
            if (strRet.Last<char>() == ',')
                strRet = strRet.Substring(0, strRet.Length - 1);
            string str2 = strRet + "],";
            strRet = str2 + "\"StoList\":[";
            this.StoList.ForEach(b => strRet = strRet + b.toJSON() + ",");
            if (strRet.Last<char>() == ',')
                strRet = strRet.Substring(0, strRet.Length - 1);
            string str3 = strRet + "],";
            // The last pair passes a space instead of a comma as separator, so the object closes
            // without a trailing comma before '}'.
            strRet = str3 + helper.JSON_KeyValue("dlgArt", Enum.GetName(typeof (DialogArt), (object) this.dlgArt), ',') + helper.JSON_KeyValue("DlgResult", Enum.GetName(typeof (DialogResult), (object) this.DlgResult), ',') + helper.JSON_KeyValue("nDlgParam", (object) this.nDlgParam, ',') + helper.JSON_KeyValue("strDlgResult", this.strDlgResult, ',') + helper.JSON_KeyValue("strECR_TxId", this.strECR_TxId, ',') + helper.JSON_KeyValue("bDlgReturn", (object) this.bDlgReturn, ',') + helper.JSON_KeyValue("strTemp", this.strTemp, ',') + helper.JSON_KeyValue("StoResult", Enum.GetName(typeof (StornoResult), (object) this.StoResult), ' ') + "}";
            return strRet;
        }

        /// <summary>
        /// Maps the key type to its Taste_ handler and returns that handler's result. Several key
        /// types share one handler, for example BAR, STORNO, HAUS and ECR_RETURN all go to
        /// Taste_Bar. An unmapped key puts "undef. Aktion: &lt;name&gt;" in DisplayR and returns
        /// false.
        /// </summary>
        public bool DoAktion()
        {
            if (this.KeyID == KEY.ID.FIX_ARTIKEL || this.KeyID == KEY.ID.ARTIKEL || this.KeyID == KEY.ID.ENTER)
                return this.Taste_Artikel(true);
            if (this.KeyID == KEY.ID.SPLIT)
                return this.Taste_Split();
            if (this.KeyID == KEY.ID.BAR || this.KeyID == KEY.ID.STORNO || this.KeyID == KEY.ID.HAUS || this.KeyID == KEY.ID.ECR_RETURN)
            {
                return this.Taste_Bar(true);
            }
            if (this.KeyID == KEY.ID.LAGER)
                return this.Taste_Lager(true);
            if (this.KeyID == KEY.ID.BEDIENER || this.KeyID == KEY.ID.FIX_BEDIENER)
                return this.Taste_Bediener(true);
            if (this.KeyID == KEY.ID.VAR_BEDIENER)
                return this.Taste_VarBediener();
            // A negative KeyNum is passed to Taste_Bereich as false.
            if (this.KeyID == KEY.ID.BEREICH || this.KeyID == KEY.ID.FIX_BEREICH || this.KeyID == KEY.ID.ABSCHLUSS || this.KeyID == KEY.ID.SEL_BEREICH)
                return this.Taste_Bereich(this.KeyNum >= 0);
            if (this.KeyID == KEY.ID.LADE)
                return this.Taste_Lade();
            if (this.KeyID == KEY.ID.NULLBON)
                return this.Taste_NullBon();
            if (this.KeyID == KEY.ID.RABATT)
                return this.Taste_Rabatt();
            if (this.KeyID == KEY.ID.LAST_BELEG)
                return this.Taste_LastBon();
            if (this.KeyID == KEY.ID.CLR)
                return this.Taste_SofortStorno(true);
            if (this.KeyID == KEY.ID.PREIS)
                return this.Taste_PreisEbene();
            if (this.KeyID == KEY.ID.DRUCK_LISTE)
                return this.Taste_DruckListe();
            if (this.KeyID == KEY.ID.ZWISCHEN)
                return this.Taste_ZwSumme();
            this.DisplayR = "undef. Aktion: " + Enum.GetName(typeof (KEY.ID), (object) this.KeyID);
            return false;
        }

        /// <summary>
        /// Stores BonList as the open bons of the current area. It refuses (returns false) when the
        /// list is not valid, or when it still holds a List-type line; in that case it also logs
        /// the refusal and invalidates the list. For areas other than BAR it sends Schank lines and
        /// prints the two print lists before merging the area's existing bons in, so those steps
        /// see only the lines in BonList before the merge. The final call writes the area's bons
        /// with status Replace.
        /// </summary>
        public bool SaveBereich(bool bSchankbursch = false)
        {
            string methodName = "SaveBereich()";
            if (!this.bIsListeValid)
                return false;
            if (BonList.Find(b => b.ZeileArt == Bon.Zeile.List) != null)
            {
                Globals.AktivLog.Write(logPlatz, VK, methodName, "BonList ist Liste", BedNum, bereich.Name);
                bIsListeValid = false;
                return false;
            }
            BonListe bonlisteAlt = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, this.bereich));
            // Remembers the operator of the bons already stored for the area, so ownership stays
            // with that operator.
            int tempBed = bonlisteAlt.Bediener;
            this.BonList.setNummer(this.bereich, true);
            if (!bSchankbursch)
            {
                // When at least one line is not PL_NURSCHL, the list keeps the stored operator, or
                // takes the current BedNum when none was stored (0). bSchankbursch skips this and
                // leaves the operator unchanged.
                if (this.BonList.Find(b => !b.PL_NURSCHL) != null)
                {
                    this.BonList.Bediener = tempBed == 0 ? this.BedNum : tempBed;
                }
            }
            if (this.bereich.art != BereichArt.BAR)
            {
                sendSchankBon();
                BonListe Liste = this.BonList.getDruckListe(false, false);
                Globals.bonDruck.DruckBon(Liste);
                Liste = this.BonList.getDruckListe(true, false);//kl. Service
                Globals.bonDruck.DruckBon(Liste);
                bonlisteAlt.MergeInto(ref this.BonList, bereich, false);
                BonList.PL_NURSCHL = true;
            }
            Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Replace, bereich, BonList.Bons);
            return true;
        }

        /// <summary>
        /// Sets the first display line to the argument, empties both second-line parts and leaves
        /// digit mode.
        /// </summary>
        public void ClearDisplay(string DispR = "")
        {
            this.DisplayR = DispR;
            this.Display2R = "";
            this.Display2L = "";
            this.bZiffMode = false;
        }

        /// <summary>
        /// Fills BonList either with open area bons (bBonFile false) or with stored receipts
        /// (bBonFile true). It always starts by dropping the selection and validity flags and
        /// emptying BonList, and it ends with an empty area and a sum line without discount.
        /// TestBediener may write into DisplayR. An operator number above 0 that resolves to no
        /// operator clears the area and returns before any list is loaded.
        /// </summary>
        public void ShowListe(BereichArt bereichArt, int nBediener, bool bBonFile, ZahlArt za)
        {
            this.SelIndex = -1;
            this.bIsListeValid = false;
            this.bIsBelegListe = false;
            this.BonList.Items.Clear();
            if (this.bereich == null)
                this.bereich = new Bereich();
            this.ClearDisplay("");
            StammBediener bediener = TestBediener(nBediener, ref this.DisplayR);
            if (!bBonFile)
            {
                if (StammBediener.IsNullOrEmpty(bediener) && nBediener > 0)
                {
                    this.bereich.Clear();
                    return;
                }
                // offene Bons durchlaufen (nach Personal gefiltert) und in der BonList sammeln
                if (bereichArt == BereichArt.BAR && !StammBediener.IsNullOrEmpty(bediener))
                {
                    // BAR view with a known operator. It reads all open BAR-list bons unfiltered,
                    // then keeps a bon only if its area has no Kel, the Kel matches, or the
                    // operator is KB_OBER. In addition the area must be BAR or Lieferschein, the
                    // bon must belong to the operator, the operator must be KB_OBER, or the
                    // operator must not be limited to own bons for that area type.
                    BonListe bonlistTmp = new BonListe(Globals.OffeneBons.getListe(BereichArt.BAR, 0, bBonFile, za));
                    bonlistTmp.ForEach((Bon t) =>
                    {
                        if (!t.bereich.HasKel || t.bereich.Kel == nBediener || bediener.KB_OBER)
                            if (t.bereich.art == BereichArt.BAR || t.bereich.art == BereichArt.Lieferschein
                                || t.Bediener == nBediener || bediener.KB_OBER || !bediener.bNurEigene(t.bereich.art))
                                BonList.Add(t);
                    });
                }
                else
                {
                    // The query is filtered by operator only when the operator is limited to own
                    // bons for this area type. With no operator 0 is passed. Afterwards only bons
                    // whose area has no Kel, or whose Kel equals nBediener, are kept.
                    BonListe bonlistTmp = new BonListe(Globals.OffeneBons.getListe(
                        bereichArt, (bediener?.bNurEigene(bereichArt) ?? false) ? nBediener : 0, bBonFile, za));
                    bonlistTmp.ForEach((Bon t) =>
                    {
                        if (!t.bereich.HasKel)
                            BonList.Add(t);
                        else if (t.bereich.Kel == nBediener)
                            BonList.Add(t);
                    });
                }
                BonList.SortBereich();
                BonList.ForEach(b => b.TOFFEN_RC = true);
            }
            else
            {
                // By default receipts are listed only when operator entry is not compulsory and
                // the system receipt list is on. A known operator's KB_BONLISTE overrides this,
                // and a KB_OBER operator sees the receipts of every operator (number 0).
                bool bBonFiles = !Globals.StammDaten.KellPflicht && Globals.StammDaten.sysBonliste;
                if (!StammBediener.IsNullOrEmpty(bediener))
                {
                    bBonFiles = bediener.KB_BONLISTE;
                    if (bediener.KB_OBER)
                        nBediener = 0;
                }
                if (bBonFiles)
                {
                    List<Bon> bonlist = Globals.BonDaten.getListe(BereichArt.BAR, nBediener, true, za);
                    if (bonlist.Count() > 0)
                    {
                        BonList = new BonListe(bonlist);
                        if (Globals.StammDaten.BonlisteUmdrehen)
                            BonList?.Reverse();
                        bIsBelegListe = true;
                    }
                }
            }
            this.bereich = new Bereich();
            this.DisplaySumme(false);
        }

        //liste mit offenen belegen/aufträge anzeigen
        public void ShowListen(int nBed, BereichArt art, bool bBelege, bool bListe, ZahlArt za = ZahlArt.none)
        {
            BonList.Items.Clear();
            bIsListeValid = false;
            bIsBelegListe = false;
            preisArtExklusiv = PreisArt.normal;
            bereich.Clear();
            StammBediener bediener = TestBediener(nBed, ref DisplayR);

            if (bediener != null)
                bereich = bediener.getDefaultBereich(StammBediener.DefArt.auto);
            if (!bListe)
                return;
            ClearDisplay("");
            if (bBelege)
            {
                if (bediener != null && bediener.KB_BONLISTE || bediener == null && Globals.StammDaten.sysBonliste)
                    ShowListe(BereichArt.BAR, nBed, true, za);
            }
            else
            {
                bool bShow = true;
                if (bediener != null && !bediener.KB_OBER)
                    bShow = bediener.KB_BEREICHLISTE;
                if (bShow)
                    ShowListe(art, nBed, false, za);
            }
        }

        /// <summary>
        /// Turns an operator given as a string, a StammBediener or an int into log text. A string
        /// is used as is. A StammBediener gives its Display plus its 1-based index. An int above 0
        /// gives the master-data name plus the number, or "Bediener " plus the number when no
        /// master data is loaded. Null, an int of 0 or less, or any other type gives "". The type
        /// checks compare exact types.
        /// </summary>
        static string BedienerText(object bediener)
        {
            string strRet = ""; 
            if (bediener?.GetType() == typeof(string))
                strRet = (string)bediener; 
            if (bediener?.GetType() == typeof(StammBediener))
                strRet = ((StammBediener)bediener).Display + " " + (((StammBediener)bediener).Index + 1);
            if (bediener?.GetType() == typeof(int))
            {
                int bedInt = (int)bediener;
                if (bedInt > 0)
                {
                    if (Globals.StammDaten != null)
                        strRet = Globals.StammDaten.getStammKellnerDisplay(bedInt) + " ";
                    else
                        strRet = "Bediener ";
                    strRet += bedInt.ToString();
                }
            }
            return strRet;
        }

        /// <summary>
        /// Appends one semicolon-separated record to a file in Globals.FinanzProt, named by the
        /// current month with the pattern yyyy_MM_S.csv. The directory and a header line are
        /// created first when missing. Both times are written as yyyy-MM-dd HH:mm:ss, and the
        /// column order matches the header. Any exception is logged with the directory path and not
        /// rethrown.
        /// </summary>
        public static void WriteSofortStorno(string strDirekt, string strText, object StoBediener, DateTime bonDatum, object BonBediener, string strBereich, int nPlu, int nSparte, string strPLU, string strMenge, string strBetrag)
        {
            string strDir = Globals.FinanzProt;
            try
            {
                string strStoBediener = BedienerText(StoBediener);
                string strBonBediener = BedienerText(BonBediener);
                if (!Directory.Exists(strDir)) Directory.CreateDirectory(strDir);
                string strFile = Path.Combine(strDir, string.Format("{0:yyyy_MM}_S.csv", DateTime.Now));
                if (!File.Exists(strFile)) File.WriteAllText(strFile, "Direkt;Datum;StoBediener;BonDatum;BonBediener;Bereich;PLU;Menge;Betrag;Text;PLU-Nummer;SPA-Nummer\r\n");
                File.AppendAllText(strFile, string.Format("{0};{1:yyyy-MM-dd HH:mm:ss};{2};{3:yyyy-MM-dd HH:mm:ss};{4};{5};{6};{7};{8};{9};{10};{11}\r\n",
                    strDirekt, DateTime.Now, strStoBediener, bonDatum, strBonBediener, strBereich, strPLU, strMenge, strBetrag, strText, nPlu, nSparte));
            }
            catch (Exception ex)
            {
                Globals.KassaLog.Error("KassaAktion.cs WriteSofortStorno: " + ex.Message + "\n" + strDir);
            }
        }

        /// <summary>
        /// Looks up the current key. When nothing is found and an operator is set, DisplayR shows
        /// "Keine Berechtigung". Without an operator, DisplayR is left as the lookup set it.
        /// </summary>
        StammTaste getStammTaste()
        {
            StammTaste stamm = getStammTaste(this.KeyNum, this.BedNum, this.KeyIsZiff, this.bIsMobile, ref this.DisplayR);
            if (stamm == null && this.BedNum > 0)
                this.DisplayR = KassaAktion.strKeineBerechtigung;
            return stamm;
        }

        /// <summary>
        /// Searches the key-layout section for the mobile or local layout for the entry whose Index
        /// equals nKeyNum. A key marked NUR_CHEF_BEDIENER requires, when an operator number above 0
        /// is given, that the operator exists and is KB_OBER. With operator 0 that check is
        /// skipped. A matching key that is disabled or does not exist ends the search with null.
        /// </summary>
        public static StammTaste getStammTaste(int nKeyNum, int nBedNum, bool bIsZiff, bool bMobile, ref string strDisplayR)
        {
            StammTaste stamm = new StammTaste(0, bIsZiff);
            ProgListElement element = Globals.StammDaten.getProgListElement(stamm.Section(bMobile ? LayoutFilter.mobile : LayoutFilter.local));
            if (element != null)
            {
                foreach (IStamm istamm in element.Daten)
                {
                    if (istamm.Index == nKeyNum)
                    {
                        StammTaste stammTaste = istamm as StammTaste;
                        if (istamm == null)
                            return null;
                        if (stammTaste.NUR_CHEF_BEDIENER && nBedNum > 0)
                        {
                            StammBediener stammBediener = TestBediener(nBedNum, ref strDisplayR);
                            if (stammBediener == null)
                                return null;
                            if (!stammBediener.KB_OBER)
                                return null;
                        }
                        if (!stammTaste.Enable || !stammTaste.Exist)
                            break;
                        return stammTaste;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing on mobile. Otherwise it creates or empties DisplayExt, resets the status
        /// indicator and clears the customer display.
        /// </summary>
        void DisplayExtClear()
        {
            if (bIsMobile) return;
            if (this.DisplayExt == null) this.DisplayExt = new List<string>();
            else this.DisplayExt.Clear();
            this.nDispStatusIndikator = 0;
            Globals.Display.Clear(StammDisplay.DispType.Kunden);
        }

        /// <summary>
        /// Writes the total to DisplayR and returns it. With bRabatt the list discount is read, and
        /// a discount above 0 switches the calculation to the discounted sum. The percentage is
        /// shown as a whole number when divisible by 100 (1000 gives "10% Rabatt"); otherwise
        /// helper.Ziff2Komm formats it. Display2R then shows the Brutto sum, or is emptied when
        /// there is no discount.
        /// </summary>
        long DisplaySumme(bool bRabatt = true)
        {
            int nRabatt = 0;
            if (bRabatt)
                nRabatt = BonList.Rabatt();
            long sum = BonList.CalcSumme(nRabatt > 0, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);
            if (nRabatt > 0)
            {
                string strProz = nRabatt % 100 == 0 ? (nRabatt / 100).ToString() : helper.Ziff2Komm(nRabatt, ',');
                DisplayR = strProz + "% Rabatt\t" + helper.Ziff2Komm(sum, ',');
            }
            else
                DisplayR = "Summe:\t" + helper.Ziff2Komm(sum, ',');
            Display2R = nRabatt > 0 ? "Brutto\t" + helper.Ziff2Komm(BonList.CalcSumme(true, ZahlArt.BAR, true, Globals.StammDaten.sysNetto)) : "";
            return sum;
        }

        /// <summary>
        /// Builds the same sum text as DisplaySumme, plus the Brutto line when discounted, and
        /// inserts them at the front of DisplayExt. Earlier lines are not removed, so
        /// DisplayExtClear has to empty the list. Does nothing on mobile.
        /// </summary>
        void DisplaySummeExt(string strSumme = null)
        {
            if (bIsMobile) return;
            if (DisplayExt == null)
                this.DisplayExt = new List<string>();
            int nRabatt = BonList.Rabatt();
            long sum = BonList.CalcSumme(nRabatt > 0, ZahlArt.BAR, false, Globals.StammDaten.sysNetto);
            string brutto = "";
            if (nRabatt > 0)
            {
                strSumme = (nRabatt % 100 == 0 ? (nRabatt / 100).ToString() : helper.Ziff2Komm(nRabatt, ',')) + "% Rabatt\t" + helper.Ziff2Komm(sum, ',');
                brutto = "Brutto\t" + helper.Ziff2Komm(BonList.CalcSumme(true, ZahlArt.BAR, true, Globals.StammDaten.sysNetto));
            }
            else
                strSumme = "Summe:\t" + helper.Ziff2Komm(sum, ',');
            DisplayExt.Insert(0, strSumme);
            if (!string.IsNullOrEmpty(brutto)) DisplayExt.Insert(1, brutto);
            nDispStatusIndikator = 0;
        }

        /// <summary>
        /// Forwards the Schank lines of BonList, meaning lines that are TSCHANK and not PL_NURSCHL.
        /// It returns early when no Schank entry is configured, when none is enabled and existing,
        /// when no line qualifies, or when the license check fails; the license case is logged. The
        /// selected lines get the list's table number as area, table lines are marked TGAST_RC, and
        /// the list operator is passed on.
        /// </summary>
        public void sendSchankBon()
        {
            ProgListElement elemSchank;
            int tisch;

            if (((elemSchank = Globals.StammDaten.getProgListElement(StammSchank.strSection))?.Daten?.Count ?? 0) == 0)
                return;
            if (elemSchank.Daten.Find(s => s.Enable && s.Exist) == null)
                return;
            BonListe bonList = new BonListe(this.BonList.FindAll(b => !b.PL_NURSCHL && b.TSCHANK), true);
            if (bonList == null || bonList.Count == 0)
                return;
            if (!Globals.IsNurKomplett())
            {
                if (BonList.Count > 0)
                    Globals.KassaLog.Error("KassaAktion.sendSchankBon: Schank in dieser Lizenz nicht Erlaubt!");
                return;
            }
            tisch = this.BonList.TischNummer;
            bonList.setNummer(new Bereich(this.bereich.art, tisch), false);    // Tischnummer des Bons setzen
            bonList.ForEach(b => { if (b.bereich.art == BereichArt.Tisch) b.TGAST_RC = true; });
            sendSchankBon(bonList, BonList.Bediener);
        }

        /// <summary>
        /// Senden von Schank-Buchungen an den entsprechenden VPOS Schanktreiber
        /// Die Drucker-Nummer des Bons bestimmen VPOS Schanktreiber.
        /// </summary>
        public static void sendSchankBon(BonListe bonList, int nBediener = -1)
        {
            if (nBediener >= 0)
                bonList.Bediener = nBediener;
            List<Bon>[] blist = new List<Bon>[4];
            uint[] nDrucker = new uint[4];
            uint[] nHoldBon = new uint[4];
            uint nDruckBit;
            for (int i = 0; i < 4; ++i)
            {
                blist[i] = new List<Bon>();
                nHoldBon[i] = nDrucker[i] = 0;
            }
            nDruckBit = 0x00400000;
            for (int n = 1; n <= Stamm.MAXDRU; ++n)                 // 25 Drucker
            {
                StammDrucker stDru = Globals.StammDaten.getStammDrucker(n - 1, false);
                if (stDru != null && stDru.Enable)
                {
                    if (stDru.Extern != 0)
                    {
                        StammSchank stSchank = Globals.StammDaten.getStammSchank(stDru.Extern - 1, false);
                        if (stSchank != null && stSchank.Enable)
                        {
                            if (stSchank.Protokoll == StammSchank.Prot.SESAM)
                            {
                                nDrucker[stDru.Extern - 1] |= nDruckBit;
                                if (!stDru.Einzel)
                                    nHoldBon[stDru.Extern - 1] |= nDruckBit;  // Bon zusammen ausgegeben
                            }
                        }
                    }
                }
                nDruckBit <<= 1;
            }
            // alle sendSchank - Buchungen in die einzelnen BonList's verteilen
            foreach (Bon bon in bonList.Bons)
            {
                // A line produces one copy per credit slot whose CredSchank names container 1 to 4
                // and whose CredStk is above 0. The copy takes the CredPlu, or the article's
                // 1-based index when CredPlu is 0, and its quantity is multiplied by CredStk; Stk
                // 2 with CredStk 3 gives 6. Its printer bits are limited to that container's
                // printers. Containers with no SchankBons queue are skipped.
                if (bon.ZeileArt != Bon.Zeile.Info && bon.TSCHANK)
                {
                    StammPLU stPlu = Globals.StammDaten.getStammPLU(bon.Plu, false, true);
                    if (stPlu != null && stPlu.Enable)
                    {
                        for (int n = 0; n < 4; ++n)
                        {
                            int s = stPlu.CredSchank[n] - 1;
                            if ((s >= 0) && (s < 4) && (stPlu.CredStk[n] > 0))
                            {
                                if (Globals.SchankBons[s] != null)
                                {
                                    uint whichCred = nDrucker[s] & bon.PL_DRUCK_FL;  // Drucker Bit Feld
                                    Bon bonNew = new Bon(bon);
                                    bonNew.Plu = (stPlu.CredPlu[n] > 0) ? stPlu.CredPlu[n] : stPlu.Index + 1;
                                    bonNew.setStk(bon.Stk * ((stPlu.CredStk[n] > 0) ? stPlu.CredStk[n] : 1));
                                    if (stPlu.CredStk[n] == 0)
                                        bonNew.TCRED_RC = false;
                                    bonNew.PL_DRUCK_FL = whichCred;
                                    blist[s].Add(bonNew);
                                }
                            }
                        }
                    }
                }
            }
            // gesammelte Schank - Buchungen je VPOS Schanktreiber-Container schicken
            for (int n = 0; n < 4; ++n)
            {
                StammSchank stSchank = Globals.StammDaten.getStammSchank(n, false);
                if (stSchank != null && stSchank.Enable && stSchank.Exist && stSchank.Credit)
                {
                    if (Globals.SchankBons[n] != null)
                    {
                        uint lastCred = 0;
                        if (blist[n].Count > 0)
                        {
                            foreach (Bon bon in blist[n])
                            {
                                lastCred |= bon.PL_DRUCK_FL & nDrucker[n];      // Drucker ermitteln
                                // Single-line batches, or containers without hold bits, get head
                                // and end on every line, so each prints as its own bon. Otherwise
                                // the lines are queued without setting these flags here, and one
                                // closing BonEnde line is appended with the union of their printer
                                // bits.
                                if (blist[n].Count == 1 || nHoldBon[n] == 0)    // ist dies der einzige Artikel im Bon, bzw. sollen alle als ein einzelner Bon gedruckt werden
                                {
                                    bon.PL_HEAD = true;                         // dann Kopf und ...
                                    bon.PL_END = true;                          // und ... Ende drucken
                                }
                                Globals.SchankBons[n].addLast(bon);
                            }
                            if (blist[n].Count > 1 && lastCred != 0 && nHoldBon[n] != 0)
                            {
                                Bon bonSchankEnde = new Bon();
                                bonSchankEnde.bonArt = Bon.BonArt.Bar;
                                bonSchankEnde.ZeileArt = Bon.Zeile.BonEnde;
                                bonSchankEnde.PL_DRUCK_FL = lastCred;
                                bonSchankEnde.PL_END = true;
                                Globals.SchankBons[n].addLast(bonSchankEnde);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always returns true, and does nothing else when not in split mode. With more than one
        /// line it reloads the area's open bons with status Unblock; otherwise it just empties the
        /// list. It then leaves split mode and redraws both sum displays.
        /// </summary>
        public bool SplitCancel(bool bAsk = true) 
        {
            Globals.AktivLog.Write(logPlatz, VK, "Split abbrechen", string.Format("bSplit = {0}, BonListe: {1} Items", bSplit, BonList.Count));
            if (!bSplit) return true;
            if (BonList.Count > 1)
                BonList = new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.Unblock, bereich), false, true);
            else
                BonList.Items.Clear();
            bSplit = false;
            Display2L = "";
            DisplaySumme(true);
            DisplaySummeExt(null);
            return true;
        }

        /// <summary>
        /// Builds the bons for one side of a split from the Splitbon entries whose bonArt is not
        /// none; other entries are skipped. The first Leer line is copied to the front once, and
        /// later Leer lines are ignored. The left side takes lines with Stk1 above 0 and the right
        /// side those with Stk2 above 0, with the quantity set to that side's count unless the
        /// line's Stk is 0. Example: Stk 5 split 2/3 gives 2 on the left and 3 on the right.
        /// </summary>
        public BonListe SplitRechtsLinks(bool bRechts)
        {
            BonListe retList = new BonListe();
            bool bFoundLeer = false;
            for (int n = 0; n < BonList.Count; ++n)
            {
                Splitbon bon = BonList[n] as Splitbon;
                if (bon != null && bon.bonArt != Bon.BonArt.none)
                {
                    if (bon.bonArt == Bon.BonArt.Leer)
                    {
                        if (!bFoundLeer)
                            retList.Insert(0, new Bon(bon.Bon));
                        bFoundLeer = true;
                    }
                    else
                    {
                        if (!bRechts && bon.Stk1 > 0)
                        {
                            Bon bonneu = new Bon(bon.Bon);
                            if (bon.Stk != 0)
                                bonneu.setStk(bon.Stk1);
                            retList.Add(bonneu);
                        }
                        if (bRechts && bon.Stk2 > 0)
                        {
                            Bon bonneu = new Bon(bon.Bon);
                            if (bon.Stk != 0)
                                bonneu.setStk(bon.Stk2);
                            retList.Add(bonneu);
                        }
                    }
                }
            }
            return retList;
        }
    }

}
