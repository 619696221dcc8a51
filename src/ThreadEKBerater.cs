namespace Kassa
{
    /// <summary>
    /// The link to the purchasing adviser (StammEKBerater: Pfad, EK_SERVER, EK_IP_Adr), started by
    /// Globals.StartAllThreads and stopped by Globals.StopAllThreads. The program holds no exchange format for it: the
    /// thread is started and stopped, and exchanges nothing.
    /// </summary>
    public class ThreadEKBerater
    {
        private FileStamm StammDaten;
        private LogFormat logDelegate;
        private bool bRunning;

        public void StartThread(bool bIsServer, FileStamm _StammDaten, LogFormat _logDelegate)
        {
            StammDaten = _StammDaten;
            logDelegate = _logDelegate;
            bRunning = Globals.IsEKBerater(true);
            if (bRunning)
                Log("ThreadEKBerater::StartThread");
        }

        public void RequestStop()
        {
            if (bRunning)
                Log("ThreadEKBerater::RequestStop");
            bRunning = false;
        }

        private void Log(string strFormat, params object[] args)
        {
            logDelegate?.Invoke(strFormat, args);
        }
    }
}
