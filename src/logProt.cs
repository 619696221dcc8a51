using System;

namespace Kassa
{
    /// <summary>
    /// Activity log (Protokoll) of the till: one CSV line per action with the workstation, the
    /// operator, the area, the article and the display. Write has the form of the delegate
    /// LogAktiv. Written only while iniVar.ActivLog is set; with ActivLogTaeglich each day gets its
    /// own file, the day appended to the file name.
    /// </summary>
    public class logProt
    {
        const string strHead = "PC  Platz;S;Zeit;VK;Aktion;Wert;Bediener;Bereich;PLU;Menge;Text;Display;PLU-Name;EPreis";
        private log prot = new log() { strCSVHead = strHead };
        private string _strFile;
        private object lockWrite = new object();

        public string strFile
        {
            get { return _strFile; }
            set { _strFile = value; prot.strLogFile = value; }
        }

        public void Write(string strPlatz, string VK, string Aktion, string Wert = "", object Bediener = null, string Bereich = "", object PLU = null, string Menge = "", string Text = "", string Disp = "", string pluName = "", string strEPRS = "")
        {
            if (!Globals.iniVar.ActivLog || string.IsNullOrEmpty(_strFile))
                return;
            string strBediener = Bediener is StammBediener bed ? bed.Index + " " + bed.Display : Convert.ToString(Bediener);
            string strPLU = PLU is StammPLU plu ? plu.Value + " " + plu.Display : Convert.ToString(PLU);
            string[] felder = { VK, Aktion, Wert, strBediener, Bereich, strPLU, Menge, Text, Disp, pluName, strEPRS };
            for (int i = 0; i < felder.Length; i++)
                felder[i] = (felder[i] ?? "").Replace(';', ',').Replace("\r", "").Replace('\n', ' ').Replace('\t', ' ');
            lock (lockWrite)
            {
                prot.strLogFile = Globals.iniVar.ActivLogTaeglich
                    ? System.IO.Path.ChangeExtension(_strFile, null) + DateTime.Now.ToString("_dd") + System.IO.Path.GetExtension(_strFile)
                    : _strFile;
                prot.writeLog(string.IsNullOrEmpty(strPlatz) ? " " : strPlatz, string.Join(";", felder));
            }
        }
    }
}
