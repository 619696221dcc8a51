/*
 * Maps keyboard input to the till's own key IDs, and supplies each ID's button text, description,
 * mode names and key sound. A single static table, TillKeys, holds one KeyCnv row per supported
 * ID. IsTillKey searches it by Windows key and Control state, while KeyCnvFromID, KeyCode, Display
 * and EnumBezeichnung search it by ID. Every lookup takes the first matching row, and an ID
 * without a row yields null, Keys.None or an empty label.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Kassa.Properties;
using System.IO;

namespace Kassa
{
    /// <summary>
    /// One row of the key table: the Windows key and whether Control must be held, the till ID, the
    /// button text, a description used in lists, and the mode names that Display indexes by mode
    /// number (null when the key has none).
    /// </summary>
    public class KeyCnv
    {
        public Keys winKey;
        public bool control;
        public KEY.ID tillKey;
        public string Text;
        public string Beschreibung;
        public List<string> Modes;

        public KeyCnv(Keys win, bool bControl, KEY.ID till, string s, string b, List<string> m)
        {
            control = bControl;
            winKey = win;
            tillKey = till;
            Text = s;
            Beschreibung = b;
            Modes = m;
        }
    }

    public class KEY
    {
        /// <summary>
        /// Not every value has a row in TillKeys: SEL_BEREICH, ECR_RETURN and ITEM have none, so
        /// lookups for them find nothing.
        /// </summary>
        public enum ID
        {
            none,
            ARTIKEL,
            FIX_ARTIKEL,
            ENTER,
            BAR,
            STORNO,
            PREIS,
            RABATT,
            HAUS,
            TRAINING,
            NULLBON,
            ZIFF,
            COMMA,
            MULTIPLY,
            UP,
            DOWN,
            BS,
            CLR,
            BEREICH,
            FIX_BEREICH,
            SEL_BEREICH,
            ABSCHLUSS,
            LADE,
            Termin,
            ABR,
            PROG,
            BACKUP,
            ENDE,
            BEDIENER,
            FIX_BEDIENER,
            VAR_BEDIENER,
            DRUCK_LISTE,
            SPLIT,
            SEITE,
            IMPORT,
            LEER,
            LAGER,
            ZWISCHEN,
            EXPORT,
            ECR_RETURN,
            FKT_ENABLE,
            RUN_CMD,
            LAST_BELEG, ITEM
        }

        /// <summary>
        /// Gives the member name, e.g. "BAR" for ID.BAR. Enum.GetName returns null for a value
        /// outside the enum.
        /// </summary>
        public static string strID(ID KeyID)
        {
            return Enum.GetName(typeof(KEY.ID), KeyID);
        }
        /// <summary>
        /// Row order matters for IsTillKey, which takes the first row with the pressed key and
        /// Control state. Many rows use Keys.None without Control, and the first row, ID.none,
        /// catches that combination. A leading "?" in Text is replaced by the current mode name in
        /// Display; a "?" elsewhere, as in "PLU?Sparte", is left as it is. Mode lists built from
        /// enums follow the order Enum.GetNames returns.
        /// </summary>
        static readonly List<KeyCnv> TillKeys = new List<KeyCnv>()
        {
            new KeyCnv (Keys.None     , false, KEY.ID.none       , ""      , "Nicht vorhanden"         , null),
            new KeyCnv (Keys.Space    , true , KEY.ID.BAR        , "BAR"   , "Bon Abschließen"           , new List<string>(Enum.GetNames(typeof(ZahlArt)))),
            new KeyCnv (Keys.S        , true , KEY.ID.STORNO     , "Storno", "Bon Stornieren"            , new List<string>(Enum.GetNames(typeof(ZahlArt)))),
            new KeyCnv (Keys.Return   , false, KEY.ID.ENTER      , "PLU?Sparte", "Barcode, Kellner Schloss"    , null),
            new KeyCnv (Keys.P        , true , KEY.ID.ARTIKEL    , "PLU?Sparte", "Artikel bonieren"      , new List<string>(Enum.GetNames(typeof(ArtikelArt)))),
            new KeyCnv (Keys.None     , false, KEY.ID.FIX_ARTIKEL, ""      , "Fix - Taste"             , new List<string>(Enum.GetNames(typeof(ArtikelArt)))),
            new KeyCnv (Keys.None     , false, KEY.ID.LADE       , "Lade"  , "Lade öffnen"             , null),
            new KeyCnv (Keys.E        , true , KEY.ID.PREIS      , "Preis" , "Preisebene umschalten"   , new List<string>() {"Preis 1","Preis 2","Preis 3","Preis 4"}  ),
            new KeyCnv (Keys.R        , true , KEY.ID.RABATT     , "Rabatt", "Rabatt anwenden"           , new List<string>() {"Bon Gesamt", "Einzel", "Betrag"}  ),
            new KeyCnv (Keys.H        , true , KEY.ID.HAUS       , "Haus"  , "Bonierung auf Haus"        , new List<string>() {"System", "Preis 1", "Preis 2", "Preis 3", "Preis 4" }),
            new KeyCnv (Keys.None     , false, KEY.ID.TRAINING   , "Training","Trainingsmode umschalten", null ),
            new KeyCnv (Keys.None     , false, KEY.ID.NULLBON    , ""      ,"Kontrollbon erstellen"    , new List<string>() {"Nullbon", "Monatsbeleg", "Jahresbeleg" }),
            new KeyCnv (Keys.Oemcomma , false, KEY.ID.COMMA      , ","     , "Komma Taste"             , null),
            new KeyCnv (Keys.Multiply , false, KEY.ID.MULTIPLY   , "*"     , "* Mal Taste"             , null),
            new KeyCnv (Keys.Up       , false, KEY.ID.UP         , char.ConvertFromUtf32(0x2191), "Scroll Up"               , null),
            new KeyCnv (Keys.Down     , false, KEY.ID.DOWN       , char.ConvertFromUtf32(0x2193), "Scroll Down"             , null),
            new KeyCnv (Keys.Back     , false, KEY.ID.BS         , char.ConvertFromUtf32(0x2190)+"Lö", "Zeichen löschen"         , null),
            new KeyCnv (Keys.Delete   , false, KEY.ID.CLR        , "Löschen" , "Bonzeile löschen - Sofortstorno", null),
            new KeyCnv (Keys.T        , true , KEY.ID.Termin     , "Adresse?Termin" , "Adresse, Termin, Info vergeben", new List<string>(Enum.GetNames(typeof(TerminArt)))),
            new KeyCnv (Keys.K        , true , KEY.ID.BEDIENER   , "Bediener"  ,"Bedienernummer"         , null),
            new KeyCnv (Keys.None     , false, KEY.ID.FIX_BEDIENER, ""  ,"Fix - Bediener"         , null),
            new KeyCnv (Keys.None     , false, KEY.ID.VAR_BEDIENER, ""  ,"Variabel - Bediener"         , null),
            new KeyCnv (Keys.None     , false, KEY.ID.ABSCHLUSS  , "Buchen", "Positionen buchen"        , null),
            new KeyCnv (Keys.None     , false, KEY.ID.BEREICH    , ""      , "Bereich öffnen"              , new List<string>(Enum.GetNames(typeof(BereichArt)))),
            new KeyCnv (Keys.None     , false, KEY.ID.FIX_BEREICH, ""      , "Fix-Bereich öffnen"          , new List<string>(Enum.GetNames(typeof(BereichArt)))),
            new KeyCnv (Keys.D        , true , KEY.ID.DRUCK_LISTE, "Druck?Liste",  "Liste ausdrucken"   , null),
            new KeyCnv (Keys.None     , false, KEY.ID.SPLIT      , "Split" , "Aufteilen"                 , null),
            new KeyCnv (Keys.A        , true , KEY.ID.ABR        , "??Abrechnung", "Abrechnung aufrufen"     , new List<string>() {"", "Tag - Abschluss", "Monat - Abschluss", "Tag - Detail", "Bediener - Sparte", "Bediener - Detail", "Tag - Sparte", "Tag - Lager", "Bediener - Lager", "ECR-Terminal", "Bediener - Abschluss" }),
            new KeyCnv (Keys.Y        , true , KEY.ID.PROG       , "??Prog", "Programmierung aufrufen", new List<string>() {"Tasten","System","Preis","Etikett Wahl"} ),
            new KeyCnv (Keys.None     , false, KEY.ID.BACKUP     , "Sichern", "Daten - Sicherung"       , new List<string>() {"Tag","Monat", "Einzeln", "OneDrive" }  ),
            new KeyCnv (Keys.None     , false, KEY.ID.ENDE       , "Beenden", "Kassa beenden", new List<string>() {"Kassa","PC ausschalten" }),
            new KeyCnv (Keys.None     , false, KEY.ID.ZIFF       , ""        , "Ziffern Taste"              , null),
            new KeyCnv (Keys.None     , false, KEY.ID.SEITE      , "Seite"   , "Tischplan"                 , null ),
            new KeyCnv (Keys.None     , false, KEY.ID.IMPORT     , "Import"  , "Stamm Import"              , new List<string>(Enum.GetNames(typeof(ImportArt)))),
            new KeyCnv (Keys.None     , false, KEY.ID.LEER       , ""        , "Beschriftung"              , new List<string>() { "Text", "Datum-Zeit", "Display" }),
            new KeyCnv (Keys.None     , false, KEY.ID.LAGER      , "Lager"   , "Lager Eingang"             , new List<string> () { "Eingang", "Inventur", "Anfang" }),
            new KeyCnv (Keys.None     , false, KEY.ID.ZWISCHEN   , "Zw.Summe", "Zwischen Summe"             , null),
            new KeyCnv (Keys.None     , false, KEY.ID.EXPORT     , "Export"  , "Stamm Export"              , new List<string>(Enum.GetNames(typeof(ImportArt)))),
            new KeyCnv (Keys.None     , false, KEY.ID.FKT_ENABLE , "Sperre"  , "Sperre"                    , new List<string>(Enum.GetNames(typeof(EnableArt)))),
            new KeyCnv (Keys.None     , false, KEY.ID.RUN_CMD    , "Ausführen" , "Command"                   , null),
            new KeyCnv (Keys.None     , false, KEY.ID.LAST_BELEG , "Beleg"   , "Nachbon"                    , new List<string>() { "Druck", "Anzeige" }),
        };

        /// <summary>
        /// Digit keys get one resource per value 0 to 9, three other keys get their own, and
        /// everything else falls back to the default resource. That includes a digit key whose
        /// value is outside 0–9.
        /// </summary>
        public static System.IO.Stream SoundFromKey(KEY.ID KeyID, int value)
        {
            if (KeyID == KEY.ID.ZIFF)
            {
                if (value == 0) return (Resources._0);
                if (value == 1) return (Resources._1);
                if (value == 2) return (Resources._2);
                if (value == 3) return (Resources._3);
                if (value == 4) return (Resources._4);
                if (value == 5) return (Resources._5);
                if (value == 6) return (Resources._6);
                if (value == 7) return (Resources._7);
                if (value == 8) return (Resources._8);
                if (value == 9) return (Resources._9);
            }
            if (KeyID == KEY.ID.FIX_ARTIKEL)
            {
                return (Resources.C);
            }
            if (KeyID == KEY.ID.MULTIPLY)
            {
                return (Resources.s);
            }
            if (KeyID == KEY.ID.COMMA)
            {
                return (Resources.p);
            }
            return (Resources.B);
        }
        /// <summary>
        /// Linear search that returns the first row with the ID, or null when there is none, as for
        /// ITEM.
        /// </summary>
        public static KeyCnv KeyCnvFromID(ID KeyID)
        {
            for (int i = 0; i < TillKeys.Count; i++)
            {
                KeyCnv cnv = TillKeys[i];
                if (cnv.tillKey == KeyID)
                {
                    return cnv;
                }
            }
            return null;
        }
        /// <summary>
        /// Yields one entry per enum value that has a row, in enum order rather than table order,
        /// e.g. "BAR - Bon Abschließen", with "none - Nicht vorhanden" first. IDs without a row are
        /// skipped, so from SEL_BEREICH on a list position no longer equals the enum value.
        /// </summary>
        public static List<string> EnumBezeichnung()
        {
            List<string> list = new List<string>();
            foreach (ID i in Enum.GetValues(typeof(ID)))
            {
                KeyCnv cnv = KeyCnvFromID(i);
                if (cnv != null)
                {
                    list.Add(Enum.GetName(typeof(ID), cnv.tillKey) + " - " + cnv.Beschreibung);
                }
            }
            return list;
        }

        /// <summary>
        /// Keys.None means either that the ID has no row or that its row has no default key, as for
        /// LADE.
        /// </summary>
        public static Keys KeyCode(ID KeyID)
        {
            KeyCnv cnv = KeyCnvFromID(KeyID);
            if (cnv != null)
            {
                return cnv.winKey;
            }
            return Keys.None;
        }
        /// <summary>
        /// Text without a leading "?" is returned unchanged; with one, the "?" is replaced by
        /// Modes[nMode]. Example: ABR's "??Abrechnung" with mode 1 gives "Tag -
        /// Abschluss?Abrechnung". With mode 0, whose name is empty, it gives "?Abrechnung", and the
        /// final check strips that to "Abrechnung". A negative or too-large mode number, a null
        /// mode list, or an ID with no row yields "".
        /// </summary>
        public static string Display(ID KeyID, int nMode)
        {
            string text = "";
            KeyCnv cnv = KeyCnvFromID(KeyID);
            if (cnv != null)
            {
                if (cnv.Text.StartsWith("?"))
                {
                    if (cnv.Modes != null && nMode >= 0 && cnv.Modes.Count > nMode)
                        text = cnv.Modes[nMode] + cnv.Text.Substring(1);
                }
                else
                {
                    text = cnv.Text;
                }
            }
            if (text.StartsWith("?"))
                text = text.Substring(1);
            return text;
        }
        /// <summary>
        /// The numeric-pad decimal key and the period key both count as the comma whatever the
        /// Control state, before the table is searched. No match returns ID.none: Control+S gives
        /// STORNO, but plain S gives none.
        /// </summary>
        public static ID IsTillKey(Keys KeyCode, bool bControl)
        {
            if (KeyCode == Keys.Decimal) return ID.COMMA;
            if (KeyCode == Keys.OemPeriod) return ID.COMMA;
            foreach (KeyCnv cnv in TillKeys)
            {
                if (cnv.winKey == KeyCode && cnv.control == bControl)
                {
                    return cnv.tillKey;
                }
            }
            return ID.none;
        }
    }
}
