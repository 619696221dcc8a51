/*
 * Reads barcodes from up to two serial scanners, each in its own background thread, and raises
 * HaveBarcode for each complete line. Printable bytes are collected until CR or LF. Then a
 * configured prefix is stripped, and the text is either decoded as a scale barcode by
 * Waage.FromBarcode or looked up as a PLU barcode in the master data. Each thread rereads its
 * scanner settings on every pass and reopens the port when they change. Progress and errors go to
 * the PortMon event as monitor text. InitArray stops every existing scanner before it starts
 * anything.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// nPlu is 0 for scale barcodes, the zero-based PLU index when a barcode matches, and -1 when
    /// no PLU matches.
    /// </summary>
    public class HaveBarcodeEventArgs : EventArgs
	{
        public int nScanner;
        public bool bWaage;
        public int nPlu;
        public string strWert;
        public HaveBarcodeEventArgs(int _Scanner, bool _bWaage,int _Plu, string _strWert = "")
		{
			nScanner = _Scanner;
            bWaage = _bWaage;
            nPlu = _Plu;
            strWert = _strWert;
        }
	}
	public class SeriellScanner
	{
		private int nScanner;
		private Thread SeriellScannerThread;
		/// <summary>
		/// Set by the caller's thread in RequestStop and StartThread and polled by the worker
		/// thread, hence volatile.
		/// </summary>
		private volatile bool _shouldStop;
        /// <summary>
        /// Stays true while opens keep failing, so only the first failure in a row is written to
        /// the log. A successful open resets it.
        /// </summary>
        private bool bComOpenError;

		public event EventHandler<HaveBarcodeEventArgs> HaveBarcode;
		/// <summary>
		/// Called from DoScanner, so handlers run on the scanner thread, not the UI thread.
		/// </summary>
		protected void HavePluBarcode(int nScanner, bool bWaage, int nPlu, string strWert = "")
		{
			// Copy to a temporary
			EventHandler<HaveBarcodeEventArgs> handler = HaveBarcode;
			if (handler != null)
			{
				handler(this, new HaveBarcodeEventArgs(nScanner, bWaage, nPlu, strWert));
			}
		}

        public event EventHandler<PortMonEventArgs> PortMon;

        protected void PortMonAdd(PortMonitorTyp _typ, string _str)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<PortMonEventArgs> handler = PortMon;
            if (handler != null)
                handler(this, new PortMonEventArgs(_typ, nScanner, _str));
        }

        /// <summary>
        /// Indices 0 and 1 are configured, so Globals.Scanner must hold at least two entries. When
        /// IsPlus is false, all scanners stay stopped.
        /// </summary>
        public static void InitArray(EventHandler<HaveBarcodeEventArgs> _HaveBarcode,EventHandler<PortMonEventArgs> PortMon)
        {
			for(int i=0;i<Globals.Scanner.Length;i++)
			{
				if (Globals.Scanner[i] != null)
					Globals.Scanner[i].RequestStop();
			}
			if (!Globals.IsPlus())
				return;
            for (int i = 0; i < Globals.Scanner.Length; i++)
            {
                if (Globals.Scanner[i] == null)
					Globals.Scanner[i] = new SeriellScanner(i);
            }
            for (int i = 0; i < 2; i++)
            {
                ScannerSetup scanner = Globals.StammDaten.getStammSystem(i == 0 ? StammSystem.Key.SCANNER : StammSystem.Key.SCANNER2).scanner;
                if (scanner != null)
                {
                    if (scanner.bEnable)
                    {
                        // Plain assignment replaces earlier handlers, so calling InitArray again
                        // does not subscribe the same handler twice.
                        Globals.Scanner[i].HaveBarcode = _HaveBarcode;
                        Globals.Scanner[i].PortMon = PortMon;
                        Globals.Scanner[i].StartThread();
                    }
                }
            }
        }

        /// <summary>
        /// The thread is created here but only started by StartThread.
        /// </summary>
        public SeriellScanner(int _Scanner)
        {
            nScanner = _Scanner;
            SeriellScannerThread = new Thread(new ThreadStart(DoScanner));
        }

        /// <summary>
        /// Blocks the caller until the worker leaves the Running or WaitSleepJoin state. DoEvents
        /// keeps the UI message loop going meanwhile. The starting value Running forces at least
        /// one state check.
        /// </summary>
        public void RequestStop()
        {
            _shouldStop = true;
            if (SeriellScannerThread != null)
            {
                if (SeriellScannerThread.IsAlive)
                {
                    ThreadState ts = System.Threading.ThreadState.Running;
                    while (ts == System.Threading.ThreadState.Running || ts == System.Threading.ThreadState.WaitSleepJoin)
                    {
                        Application.DoEvents();
                        ts = SeriellScannerThread.ThreadState;
                    }
                }
            }
        }
		/// <summary>
		/// A finished thread cannot be restarted, so a new one is created. A thread that is still
		/// alive keeps running with the stop flag cleared.
		/// </summary>
		public void StartThread()
		{
			_shouldStop = false;
			if (SeriellScannerThread == null || !SeriellScannerThread.IsAlive)
			{
                SeriellScannerThread = new Thread(new ThreadStart(DoScanner));
			}
			if (SeriellScannerThread.ThreadState == System.Threading.ThreadState.Unstarted)
                SeriellScannerThread.Start();
        }
		/// <summary>
		/// Returns null on failure after reporting it, so the caller can retry later.
		/// </summary>
		private System.IO.Ports.SerialPort OpenComPort(ScannerSetup Scanner)
		{
			SerialPort com = null;
			try
			{
				com = new System.IO.Ports.SerialPort(Scanner.ComPort, Scanner.Baud, Scanner.parity, 8, System.IO.Ports.StopBits.Two);
				com.Handshake = System.IO.Ports.Handshake.None;
				com.RtsEnable = true;
				com.DtrEnable = true;
				com.WriteBufferSize = 50;
				com.WriteTimeout = 300;
				com.ReadTimeout = 500;
				com.Open();
				
			}
			catch (Exception e)
			{
                if(com != null)
                {
                    com.Close();
                    com.Dispose();
                    com = null;
                }
				PortMonAdd(PortMonitorTyp.Scanner, "Fehler: OpenComPort(" + Scanner.ComPort + "," + Scanner.Baud.ToString() + "," + Scanner.parity.ToString() + ",8,2) " + e.Message);
				if(!bComOpenError)
					Globals.KassaLog.ErrorFormat("Scanner OpenComPort({1}): {0}", e.Message, Scanner.ComPort);
				bComOpenError = true;
				return null;
			}
			
			bComOpenError = false;
			return com;
		}
        
        /// <summary>
        /// Expects 'W' followed by three ASCII digits and returns 0 to 999. For example, "W042"
        /// gives 0*100 + 4*10 + 2 = 42. It returns -1 on timeout, a wrong lead byte or a non-digit.
        /// Every byte read is appended to strMon.
        /// </summary>
        private int readW(System.IO.Ports.SerialPort ComPort, ref string strMon)
        {
            int ret = 0;
            Byte b = 0;
               
            if (!ComWaitRead(ComPort, ref b))
            {
                strMon += " timeout";
                return -1;
            }
		    strMon += System.Text.Encoding.UTF8.GetString(new Byte[] { b });
			if (b != 'W')
				return -1;
            if (!ComWaitRead(ComPort, ref b))
            {
                strMon += " timeout";
                return -1;
            }
            strMon += System.Text.Encoding.UTF8.GetString(new Byte[] { b });
            if (b < '0' || b > '9')
                return -1;
            // b & 15 maps '0'..'9' (0x30..0x39) to 0..9.
            ret = (b & 15) * 100;
            if (!ComWaitRead(ComPort, ref b))
            {
                strMon += " timeout";
                return -1;
            }
            strMon += System.Text.Encoding.UTF8.GetString(new Byte[] { b });
            if (b < '0' || b > '9')
                return -1;
            ret += (b & 15) * 10;
            if (!ComWaitRead(ComPort, ref b))
            {
                strMon += " timeout";
                return -1;
            }
            strMon += System.Text.Encoding.UTF8.GetString(new Byte[] { b });
            if (b < '0' || b > '9')
                return -1;
            ret += (b & 15) ;
            return ret;
        }
        /// <summary>
        /// Polls up to 50 times with 10 ms sleeps, about 500 ms in all, and stops early when a stop
        /// is requested. On false, inp is left unchanged.
        /// </summary>
        private bool ComWaitRead(System.IO.Ports.SerialPort ComPort, ref Byte inp)
        {
            for (int n = 0; n < 50; n++)
            {
                if (ComPort.BytesToRead > 0)
                {
                    inp = (Byte)ComPort.ReadByte();
                    return true;
                }
                if (_shouldStop)
                    break;
                Thread.Sleep(10);
            }
            return false;
        }
		private void DoScanner()
		{
			SerialPort ComPort = null;
			ScannerSetup Scanner = null;
			int nBaud = 0;
			Parity parity = Parity.Space;
            Byte b = 0;
            string strMon = "";
			string strBarcode = "";
			while (!_shouldStop)
			{
                // Rereading the settings each pass lets configuration changes take effect without
                // restarting the thread.
                Scanner = Globals.StammDaten.getStammSystem(nScanner == 0 ? StammSystem.Key.SCANNER : StammSystem.Key.SCANNER2).scanner;
                if (Scanner == null || !Scanner.bEnable)
					Thread.Sleep(1000);
				else
				{
					if (ComPort != null)
					{
						if (ComPort.PortName != Scanner.ComPort || nBaud != Scanner.Baud || parity != Scanner.parity)
						{
							ComPort.Close();
							ComPort.Dispose();
							ComPort = null;
						}
					}
					if (ComPort == null)
					{
						ComPort = OpenComPort(Scanner);
						// The settings are recorded even when the open fails, so the retry uses
						// the same values.
						nBaud = Scanner.Baud;
						parity = Scanner.parity;
						// This pause also throttles reopen attempts while the port keeps failing.
						Thread.Sleep(500);
						if (ComPort == null)
							continue;
					}

					try
					{
                        if (ComWaitRead(ComPort, ref b))
						{
                            if (b >= 32 && b < 128)
							{
								strMon += System.Text.Encoding.UTF8.GetString(new Byte[] { b });
								strBarcode += System.Text.Encoding.UTF8.GetString(new Byte[] { b });
                                // Skipping the 100 ms sleep lets the bytes of one barcode be read
                                // back to back.
                                continue;
							}
                            else if (b == 13 || b == 10)
							{
								string s = Scanner.Prefix.Trim();
								int n = s == "" ? 0 : s.Length;
								// A barcode shorter than the prefix passes through unchanged.
								// Example: prefix "X1" and barcode "X14001" give "4001".
								if (n > 0 && strBarcode.Length >= n)
								{
									if (strBarcode.StartsWith(s))
									{
										strBarcode = strBarcode.Substring(n);
									}
									else
									{
										PortMonAdd(PortMonitorTyp.Scanner, strMon + " ungültiger Prefix");
										strBarcode = "";
										strMon = "";
									}
								}

								if (strBarcode.Length > 0)
								{
									int nPlu;
                                    int nPara;
									int nGewicht;
                                    int nPreis;

									// A scale barcode is reported only when it names a department
									// or PLU number above 0. Otherwise nothing is raised and the
									// buffers are cleared.
									if (Waage.FromBarcode(Scanner, strBarcode, out nPlu, out nPara, out nGewicht, out nPreis))
									{
										if (nPara > 0 || nPlu > 0)
										{
											if (Scanner.IsSparte)
											{
                                                // Numbers in the barcode are one-based, so one is
                                                // subtracted to get the index.
                                                StammSparte sparte = Globals.StammDaten.getStammSparte(nPara - 1);
												PortMonAdd(PortMonitorTyp.Scanner, strMon + string.Format("Waage: SPA: {0:000}, {1}, Preis: {2}, Gewicht: {3}, {4}", nPara, (sparte == null ? "": sparte.Display), helper.Ziff2Komm(nPreis), helper.Ziff3Komm(nGewicht), strBarcode));
                                            }
                                            else
                                            {
												StammPLU plu = Globals.StammDaten.getStammPLU(nPlu -1, false, false);
												PortMonAdd(PortMonitorTyp.Scanner, strMon + string.Format("Waage: PLU: {0:000}, {1}, Preis: {2}, Gewicht: {3}, {4}", nPlu, (plu == null ? "" : plu.Display), helper.Ziff2Komm(nPreis), helper.Ziff3Komm(nGewicht), strBarcode));
											}
											HavePluBarcode(nScanner, true, 0, strBarcode);
                                        }
                                    }
                                    else
                                    {
                                        // Needs an exact match of the whole text against a PLU
                                        // barcode. The index is zero-based and shown as index + 1.
                                        StammPLU plu = (StammPLU)Globals.StammDaten.getIStammDaten("PLU").Find(p => ((StammPLU)p).Barcode == strBarcode);
										if (plu != null)
										{
											PortMonAdd(PortMonitorTyp.Scanner, strMon + string.Format(" PLU: {0:000} {1}", plu.Index + 1, plu.Display));
                                            HavePluBarcode(nScanner, false, plu.Index, strBarcode);
                                        }
                                        else
                                        {
											PortMonAdd(PortMonitorTyp.Scanner, strMon + " PLU: nicht gefunden");
											HavePluBarcode(nScanner, false, -1, strBarcode);
										}
                                    }
									strMon = "";
									strBarcode = "";
								}
							}
							else
							{
                                // Any other control byte is shown in hex (for example 0x1B as " 1B
                                // ") and the pending text is discarded.
                                strMon += " " + b.ToString("X2") + " ";
                                PortMonAdd(PortMonitorTyp.Scanner, strMon);
                            }
							// After CR, LF or a control byte, the buffers are emptied. A CR LF
							// pair therefore yields no second, empty barcode.
							strMon = "";
							strBarcode = "";
						}

						Thread.Sleep(100);
					}
					catch (Exception ex)
					{
						PortMonAdd(PortMonitorTyp.Scanner, ex.Message);
                        Globals.KassaLog.write(log.level.INFO, "Serieller Scanner {0} Fehler: {1}", nScanner, ex.Message);
						if (ComPort != null)
						{
							ComPort.Close();
							ComPort.Dispose();
						}
                        ComPort = null;
                    }
				}
			}
			// Runs once the stop flag ends the loop, releasing the port for a later start.
			if (ComPort != null)
			{
				ComPort.Close();
				ComPort.Dispose();
				Globals.KassaLog.ErrorFormat("Serieller Scanner {0} CloseComm()", nScanner);
			}
			ComPort = null;
		}
	}

}
