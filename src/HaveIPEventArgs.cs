using System;

namespace Kassa
{
    /// <summary>
    /// The address of a client that sent a request to the mobile web server.
    /// </summary>
    public class HaveIPEventArgs : EventArgs
    {
        public string strIP;

        public HaveIPEventArgs(string _strIP)
        {
            strIP = _strIP;
        }
    }
}
