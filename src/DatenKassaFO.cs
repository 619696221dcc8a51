using System;

namespace Kassa
{
    /// <summary>
    /// The register's RKSV and FinanzOnline data, kept in the master data's "KassaFinanz" section,
    /// one StammKassaFO record per key (a date or a text). Changes stay in memory until
    /// StammDaten.Save("KassaFinanz").
    /// </summary>
    public class DatenKassaFO
    {
        FileStamm StammDaten;
        LogFormat logDelegate;

        public DatenKassaFO(FileStamm _StammDaten, LogFormat _logDelegate)
        {
            StammDaten = _StammDaten;
            logDelegate = _logDelegate;
        }

        private void Log(string strFormat, params object[] args)
        {
            if (logDelegate != null) logDelegate(strFormat, args);
        }

        /// <summary>
        /// The key's record, made by the master data when first asked for.
        /// </summary>
        StammKassaFO Rec(StammKassaFO.Key key)
        {
            return StammDaten != null ? StammDaten.getStammKassaFO(key) : new StammKassaFO((int)key);
        }

        string Text(StammKassaFO.Key key) { return Rec(key).strValue ?? ""; }
        void Text(StammKassaFO.Key key, string value) { Rec(key).strValue = value ?? ""; }

        /// <summary>
        /// The register ID is the master data's KassenID.
        /// </summary>
        public string KassenID { get { return StammDaten != null && StammDaten.KassenID != null ? StammDaten.KassenID : ""; } }
        public string FaSte_Nummer { get { return Text(StammKassaFO.Key.FaSte_Nummer); } set { Text(StammKassaFO.Key.FaSte_Nummer, value); } }
        public string KundenInfo { get { return Text(StammKassaFO.Key.KundenInfo); } set { Text(StammKassaFO.Key.KundenInfo, value); } }
        /// <summary>
        /// The PC that holds the signature card; empty means every PC.
        /// </summary>
        public string Workstation { get { return Text(StammKassaFO.Key.Workstation); } set { Text(StammKassaFO.Key.Workstation, value); } }
        public bool RKSV_Mode { get { return helper.Bool(Text(StammKassaFO.Key.RKSV_Mode)); } set { Text(StammKassaFO.Key.RKSV_Mode, value.ToString()); } }
        public UInt64 PAKET_Nummer
        {
            get { UInt64 n; return UInt64.TryParse(Text(StammKassaFO.Key.PAKET_Nummer), out n) ? n : 0; }
            set { Text(StammKassaFO.Key.PAKET_Nummer, value.ToString()); }
        }
        /// <summary>
        /// Address of the FinanzOnline web service; empty gives the service's public address.
        /// </summary>
        public string FO_URL
        {
            get { string s = Text(StammKassaFO.Key.FO_URL); return s.Length == 0 ? FinanzOnlineSoap.DefaultURL : s; }
            set { Text(StammKassaFO.Key.FO_URL, value); }
        }

        /// <summary>
        /// new DateTime(0) means the date was never set.
        /// </summary>
        public DateTime getDate(StammKassaFO.Key key)
        {
            return Rec(key).Datum;
        }

        public void setDate(StammKassaFO.Key key, DateTime dt)
        {
            Log("KassaFO: {0} = {1:yyyy-MM-dd HH:mm:ss}", key, dt);
            Rec(key).Datum = dt;
        }

        /// <summary>
        /// Start of the register's outage. With bSetzen an unset start becomes now.
        /// </summary>
        public DateTime Ausfall_begin(bool bSetzen)
        {
            return Datum(StammKassaFO.Key.Ausfall_begin, bSetzen);
        }

        /// <summary>
        /// End of the register's outage. With bSetzen an unset end becomes now.
        /// </summary>
        public DateTime Ausfall_ende(bool bSetzen)
        {
            return Datum(StammKassaFO.Key.Ausfall_ende, bSetzen);
        }

        DateTime Datum(StammKassaFO.Key key, bool bSetzen)
        {
            DateTime dt = getDate(key);
            if (dt == new DateTime(0) && bSetzen)
            {
                dt = DateTime.Now;
                setDate(key, dt);
            }
            return dt;
        }
    }
}
