using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Kassa
{
	/// <summary>
	/// Protocol thread of one drinks dispenser (Globals.schankProt[n]). It sends the queued lines of
	/// the dispenser's .schank file (FileSchank) over StammSchank.ComPort and reports what the
	/// dispenser books.
	/// Every message is framed STX payload ETX BCC (BCC = XOR of payload and ETX) and answered with
	/// ACK or NAK. The dispenser books a drink with a SESAM receipt message (type 07, LSV2_Bon),
	/// with the other protocols with "P ppp,sss" (article, count). On the credit dispensers (CSI,
	/// GICAR) a booking takes the drink from the credit file instead of selling it.
	/// </summary>
	public class SchankProt
	{
		public const byte STX = 0x02;
		public const byte ETX = 0x03;
		public const byte ACK = 0x06;
		public const byte NAK = 0x15;

		public event EventHandler<HavePluEventArgs> PluEmpfangen;
		public event EventHandler<PortMonEventArgs> PortMon;

		readonly int nSchank;
		readonly LogSchank logSchank;
		Thread SchankThread;
		volatile bool _shouldStop;
		bool bComOpenError;

		public SchankProt(int _nSchank, LogSchank _log)
		{
			nSchank = _nSchank;
			logSchank = _log;
		}

		void PortMonAdd(string str)
		{
			PortMon?.Invoke(this, new PortMonEventArgs(PortMonitorTyp.SchankModul, nSchank, str));
		}

		void Log(string strPre, string strFormat, params object[] args)
		{
			logSchank?.Invoke(strPre, strFormat, args);
		}

		public void StartThread()
		{
			_shouldStop = false;
			if (SchankThread == null || !SchankThread.IsAlive)
				SchankThread = new Thread(new ThreadStart(DoSchank)) { IsBackground = true };
			if ((SchankThread.ThreadState & ThreadState.Unstarted) != 0)
				SchankThread.Start();
		}

		/// <summary>
		/// Stops the thread and waits for it, pumping the UI meanwhile (as SeriellSchloss does).
		/// </summary>
		public void RequestStop()
		{
			_shouldStop = true;
			while (SchankThread != null && SchankThread.IsAlive)
			{
				Application.DoEvents();
				SchankThread.Join(10);
			}
		}

		/// <summary>
		/// Frame of one message: STX payload ETX BCC.
		/// </summary>
		public static byte[] Frame(string strPayload)
		{
			byte[] data = Encoding.ASCII.GetBytes(strPayload);
			byte[] frame = new byte[data.Length + 3];
			frame[0] = STX;
			data.CopyTo(frame, 1);
			frame[data.Length + 1] = ETX;
			frame[data.Length + 2] = BCC(data);
			return frame;
		}

		/// <summary>
		/// XOR of the payload bytes and ETX.
		/// </summary>
		public static byte BCC(byte[] data)
		{
			byte bcc = 0;
			foreach (byte b in data)
				bcc ^= b;
			return (byte)(bcc ^ ETX);
		}

		/// <summary>
		/// A booking from the dispenser: SESAM receipt message or "P ppp,sss". False for anything
		/// else. For example "P 012,2" gives article 12, count 2.
		/// </summary>
		public static bool ParseBuchung(StammSchank.Prot prot, string strPayload, out int nPlu, out ArtikelArt art, out int nStk)
		{
			nPlu = 0;
			nStk = 0;
			art = ArtikelArt.PLU;
			if (string.IsNullOrEmpty(strPayload))
				return false;

			if (prot == StammSchank.Prot.SESAM)
			{
				LSV2 msg = LSV2.FromLSV2("< STX " + strPayload + " ETX");
				if (!(msg is LSV2_Bon bon))
					return false;
				uint typ = bon.Flag & LSV2_Bon.TYP_RC;
				if (typ == LSV2_Bon.SPA_RC)
					art = ArtikelArt.SPARTE;
				else if (typ == LSV2_Bon.BEIL_RC)
					art = ArtikelArt.BEILAGE;
				else if (typ == LSV2_Bon.GET_RC)
					art = ArtikelArt.GETRAENK;
				nPlu = bon.nPlu;
				nStk = bon.nStk;
				return nPlu > 0;
			}

			if (strPayload.Length < 3 || strPayload[0] != 'P')
				return false;
			string[] p = strPayload.Substring(1).Trim().Split(',');
			if (!int.TryParse(p[0], out nPlu) || nPlu <= 0)
				return false;
			nStk = 1;
			if (p.Length > 1 && !int.TryParse(p[1], out nStk))
				return false;
			return nStk > 0;
		}

		SerialPort OpenComPort(StammSchank schank)
		{
			SerialPort ComPort = null;
			try
			{
				ComPort = new SerialPort(schank.ComPort, 9600, Parity.None, 8, StopBits.One);
				ComPort.Handshake = Handshake.None;
				ComPort.ReadTimeout = 1000;
				ComPort.WriteTimeout = 500;
				ComPort.Open();
				PortMonAdd(string.Format("OpenComPort({0},9600,N,8,1)", schank.ComPort));
			}
			catch (Exception err)
			{
				ComPort?.Dispose();
				PortMonAdd("Fehler: OpenComPort(" + schank.ComPort + ") " + err.Message);
				if (!bComOpenError)
					Globals.KassaLog.ErrorFormat("Schank {1} OpenComPort({2}): {0}", err.Message, nSchank + 1, schank.ComPort);
				bComOpenError = true;
				return null;
			}
			bComOpenError = false;
			return ComPort;
		}

		/// <summary>
		/// Reads the rest of a frame after its STX. Returns its payload, null on a bad checksum.
		/// </summary>
		string ReadFrame(SerialPort ComPort)
		{
			StringBuilder sb = new StringBuilder();
			byte bcc = 0;
			int b;
			while ((b = ComPort.ReadByte()) != ETX)
			{
				sb.Append((char)b);
				bcc ^= (byte)b;
			}
			int check = ComPort.ReadByte();
			return (byte)(bcc ^ ETX) == check ? sb.ToString() : null;
		}

		/// <summary>
		/// A frame from the dispenser (its STX already read): a booking is acknowledged and sold at
		/// the till, or taken from the credit on a credit dispenser; anything else gets NAK.
		/// </summary>
		void Empfang(SerialPort ComPort, StammSchank schank, FileSchank fifo)
		{
			string strPayload = ReadFrame(ComPort);
			if (strPayload == null)
			{
				ComPort.Write(new byte[] { NAK }, 0, 1);
				PortMonAdd("< Prüfsumme falsch NAK");
				return;
			}
			Log("<", "STX {0} ETX", strPayload);
			bool bOK = ParseBuchung(schank.Protokoll, strPayload, out int nPlu, out ArtikelArt art, out int nStk);
			if (bOK && (schank.Protokoll == StammSchank.Prot.CSI || schank.Protokoll == StammSchank.Prot.GICAR))
				bOK = Entnahme(fifo, nPlu, nStk);
			ComPort.Write(new byte[] { bOK ? ACK : NAK }, 0, 1);
			PortMonAdd("< " + strPayload + (bOK ? " ACK" : " NAK"));
			if (bOK && schank.Protokoll != StammSchank.Prot.CSI && schank.Protokoll != StammSchank.Prot.GICAR)
				PluEmpfangen?.Invoke(this, new HavePluEventArgs(nPlu, art, nStk));
		}

		void DoSchank()
		{
			SerialPort ComPort = null;
			while (!_shouldStop)
			{
				StammSchank schank = Globals.StammDaten.getStammSchank(nSchank, false);
				FileSchank fifo = Globals.SchankBons[nSchank];
				if (schank == null || fifo == null)
					break;

				if (ComPort == null)
				{
					ComPort = OpenComPort(schank);
					if (ComPort == null)
					{
						for (int i = 0; i < 50 && !_shouldStop; i++)
							Thread.Sleep(100);
						continue;
					}
				}

				try
				{
					// Queued lines go out first; a line leaves the queue only once the dispenser
					// has acknowledged it. The credit files of CSI and GICAR are no queue.
					if (schank.Protokoll != StammSchank.Prot.CSI && schank.Protokoll != StammSchank.Prot.GICAR)
					{
						string strLine = fifo.getFirst(false);
						if (!string.IsNullOrEmpty(strLine))
						{
							ComPort.Write(Frame(strLine), 0, strLine.Length + 3);
							Log(">", "STX {0} ETX", strLine);
							// A booking the dispenser sends meanwhile is taken before its answer.
							int answer;
							while ((answer = ComPort.ReadByte()) == STX)
								Empfang(ComPort, schank, fifo);
							PortMonAdd("> " + strLine + (answer == ACK ? " ACK" : " NAK"));
							if (answer == ACK)
								fifo.getFirst(true);
							continue;
						}
					}

					if (ComPort.BytesToRead > 0)
					{
						if (ComPort.ReadByte() == STX)
							Empfang(ComPort, schank, fifo);
					}
					else
						Thread.Sleep(20);
				}
				catch (TimeoutException)
				{
					PortMonAdd("timeout");
				}
				catch (Exception err)
				{
					PortMonAdd("Fehler: " + err.Message);
					Globals.KassaLog.ErrorFormat("Schank {0}: {1}", nSchank + 1, err.Message);
					try { ComPort.Close(); } catch (Exception) { }
					ComPort = null;
				}
			}
			try { ComPort?.Close(); } catch (Exception) { }
		}

		/// <summary>
		/// A drink drawn on a credit dispenser takes its credit: false when there is not enough.
		/// </summary>
		bool Entnahme(FileSchank fifo, int nPlu, int nStk)
		{
			bool bOK;
			if (fifo.schank.Protokoll == StammSchank.Prot.CSI)
				bOK = fifo.drop_CSICredit(nPlu, nStk, out int nVorh, out int nRest, out int nMultPLU);
			else
			{
				lock (FileSchank.KaffeeCreditLock)
				{
					FileSchank.ReadKaffeeCredit(fifo.FileName);
					bOK = FileSchank.PickKaffeeCredit(fifo.FileName, nPlu, nStk) >= 0;
					if (bOK)
						FileSchank.WriteKaffeeCredit(fifo.FileName);
				}
			}
			if (bOK)
			{
				fifo.wr_CrdDisplay();
				Globals.MainFormPtr?.PortMonitor?.zeigeKaffeCredits();
			}
			return bOK;
		}
	}
}
