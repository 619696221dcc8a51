namespace Kassa
{
    /// <summary>
    /// The import of another system's data (StammSystem.Key.XML_Import, FremdImportEnable), started by
    /// Globals.StartAllThreads on the client and stopped by Globals.StopAllThreads. The program holds no import format
    /// or source for it: it is started and stopped, and imports nothing.
    /// </summary>
    public class FileXML_Import
    {
        private readonly FileStamm StammDaten;
        private readonly FileBon BonDaten;

        public FileXML_Import(FileStamm _StammDaten, FileBon _BonDaten)
        {
            StammDaten = _StammDaten;
            BonDaten = _BonDaten;
        }

        public void Start()
        {
            Globals.KassaLog.InfoFormat("FileXML_Import::Start");
        }

        public void RequestStop()
        {
            Globals.KassaLog.InfoFormat("FileXML_Import::RequestStop");
        }
    }
}
