using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace Kassa
{
	/// <summary>
	/// One serial display (customer display or coffee-credit display): strLines holds what it
	/// shows; a thread sends the lines to its COM port whenever they change.
	/// </summary>
	public class SeriellDisplay
	{
		public StammDisplay stamm;
		public List<string> strLines = new List<string>();

		public event EventHandler<PortMonEventArgs> PortMon;

		readonly int nIndex;
		readonly object lockLines = new object();
		readonly AutoResetEvent evChanged = new AutoResetEvent(false);
		Thread DisplayThread;
		volatile bool _shouldStop;
		bool bComOpenError;

		public SeriellDisplay(int _nIndex, StammDisplay _stamm)
		{
			nIndex = _nIndex;
			stamm = _stamm;
			for (int i = 0; i < Math.Max(1, stamm.Zeilen); i++)
				strLines.Add("");
		}

		void PortMonAdd(string str)
		{
			PortMon?.Invoke(this, new PortMonEventArgs(PortMonitorTyp.Display, nIndex, str));
		}

		public void Clear()
		{
			lock (lockLines)
			{
				for (int i = 0; i < strLines.Count; i++)
					strLines[i] = "";
			}
			evChanged.Set();
		}

		/// <summary>
		/// Puts a text on line nLine (0 = first); the text is cut to the display's width. Lines
		/// outside the display are ignored.
		/// </summary>
		public void WriteLine(int nLine, string strText)
		{
			if (nLine < 0 || nLine >= strLines.Count)
				return;
			strText = strText ?? "";
			if (stamm.Spalten > 0 && strText.Length > stamm.Spalten)
				strText = strText.Substring(0, stamm.Spalten);
			lock (lockLines)
				strLines[nLine] = strText;
			evChanged.Set();
		}

		/// <summary>
		/// Left text and right-aligned value on one line, e.g. "Cola" and "3,50" on 20 columns
		/// gives "Cola            3,50". As on the operator's display a tab separates the two
		/// parts: "Summe:\t3,50" alone gives "Summe:          3,50".
		/// </summary>
		public void WriteLine(int nLine, string strLeft, string strRight)
		{
			strLeft = strLeft ?? "";
			strRight = strRight ?? "";
			int nTab = strRight.Length == 0 ? strLeft.IndexOf('\t') : -1;
			if (nTab >= 0)
			{
				strRight = strLeft.Substring(nTab + 1);
				strLeft = strLeft.Substring(0, nTab);
			}
			nTab = strRight.IndexOf('\t');
			if (nTab >= 0)
			{
				strLeft = (strLeft + " " + strRight.Substring(0, nTab)).Trim();
				strRight = strRight.Substring(nTab + 1);
			}
			int nFrei = stamm.Spalten - strLeft.Length - strRight.Length;
			if (nFrei < 1)
				WriteLine(nLine, strLeft.Substring(0, Math.Max(0, Math.Min(strLeft.Length, stamm.Spalten - strRight.Length - 1))) + " " + strRight);
			else
				WriteLine(nLine, strLeft + new string(' ', nFrei) + strRight);
		}

		/// <summary>
		/// What goes to the port: form feed (clear and home), then each line padded to the width,
		/// lines separated by CR LF.
		/// </summary>
		public string DisplayText()
		{
			lock (lockLines)
				return "\f" + string.Join("\r\n", strLines.Select(s => s.PadRight(Math.Max(0, stamm.Spalten))));
		}

		public void StartThread()
		{
			_shouldStop = false;
			if (DisplayThread == null || !DisplayThread.IsAlive)
				DisplayThread = new Thread(new ThreadStart(DoDisplay)) { IsBackground = true };
			if ((DisplayThread.ThreadState & ThreadState.Unstarted) != 0)
				DisplayThread.Start();
		}

		public void RequestStop()
		{
			_shouldStop = true;
			evChanged.Set();
			if (DisplayThread != null && DisplayThread.IsAlive)
				DisplayThread.Join(2000);
		}

		SerialPort OpenComPort()
		{
			SerialPort ComPort = null;
			try
			{
				ComPort = new SerialPort(stamm.ComPort, 9600, Parity.None, 8, StopBits.One);
				ComPort.Handshake = Handshake.None;
				ComPort.WriteTimeout = 500;
				ComPort.Encoding = Encoding.GetEncoding(437);
				ComPort.Open();
				PortMonAdd(string.Format("OpenComPort({0},9600,N,8,1)", stamm.ComPort));
			}
			catch (Exception err)
			{
				ComPort?.Dispose();
				PortMonAdd("Fehler: OpenComPort(" + stamm.ComPort + ") " + err.Message);
				if (!bComOpenError)
					Globals.KassaLog.ErrorFormat("Serielles Display OpenComPort({1}): {0}", err.Message, stamm.ComPort);
				bComOpenError = true;
				return null;
			}
			bComOpenError = false;
			return ComPort;
		}

		void DoDisplay()
		{
			SerialPort ComPort = null;
			string strSent = null;
			while (!_shouldStop)
			{
				if (ComPort == null)
				{
					ComPort = OpenComPort();
					if (ComPort == null)
					{
						evChanged.WaitOne(5000);
						continue;
					}
					strSent = null;
				}
				string str = DisplayText();
				if (str != strSent)
				{
					try
					{
						ComPort.Write(str);
						strSent = str;
						PortMonAdd(str.Replace("\f", "").Replace("\r\n", " | "));
					}
					catch (Exception err)
					{
						PortMonAdd("Fehler: " + err.Message);
						try { ComPort.Close(); } catch (Exception) { }
						ComPort = null;
						continue;
					}
				}
				evChanged.WaitOne(1000);
			}
			try { ComPort?.Close(); } catch (Exception) { }
		}
	}

	/// <summary>
	/// The till's serial displays (Globals.Display), built from the display master data when the
	/// threads start. Customer displays (DispType.Kunden) show the entry and the bill; coffee
	/// displays show the dispenser's credits (FileSchank).
	/// </summary>
	public class SeriellDisplayContainer
	{
		List<SeriellDisplay> displays = new List<SeriellDisplay>();
		EventHandler<PortMonEventArgs> portMon;

		/// <summary>
		/// The display with master-data index nIndex, or null (stamm is then null too).
		/// </summary>
		public SeriellDisplay getDisplay(int nIndex, out StammDisplay stamm)
		{
			SeriellDisplay disp = displays.Find(d => d.stamm.Index == nIndex);
			stamm = disp?.stamm;
			return disp;
		}

		IEnumerable<SeriellDisplay> OfType(StammDisplay.DispType typ)
		{
			return displays.Where(d => d.stamm.dispType == typ).ToList();
		}

		/// <summary>
		/// bStart: reads the displays from master data and starts a thread for each; otherwise the
		/// threads stop.
		/// </summary>
		public void Threads(bool bStart, EventHandler<PortMonEventArgs> PortMon = null)
		{
			displays.ForEach(d => d.RequestStop());
			if (!bStart)
				return;

			if (PortMon != null)
				portMon = PortMon;
			List<SeriellDisplay> neu = new List<SeriellDisplay>();
			Globals.StammDaten?.getIStammDaten("Display")?.OfType<StammDisplay>()
				.Where(s => s.Exist && s.Enable && !string.IsNullOrEmpty(s.ComPort))
				.ToList().ForEach(s =>
				{
					SeriellDisplay d = new SeriellDisplay(s.Index, s);
					if (portMon != null)
						d.PortMon += portMon;
					neu.Add(d);
				});
			displays = neu;
			displays.ForEach(d => d.StartThread());
		}

		public void Clear(StammDisplay.DispType typ)
		{
			foreach (SeriellDisplay d in OfType(typ))
				d.Clear();
		}

		/// <summary>
		/// A line of the till's display: left text and right-aligned value. The indicator (1 and
		/// up) marks the line with a '*' at its start.
		/// </summary>
		public void WriteBonLine(StammDisplay.DispType typ, int nLine, string strLeft, string strRight, int nIndikator = 0)
		{
			foreach (SeriellDisplay d in OfType(typ))
				d.WriteLine(nLine, (nIndikator > 0 ? "*" : "") + strLeft, strRight);
		}

		/// <summary>
		/// The last lines of the bill below the first nStart lines, the newest at the bottom.
		/// </summary>
		public void WriteBonList(StammDisplay.DispType typ, int nStart, BonListe bonList)
		{
			if (bonList == null)
				return;
			foreach (SeriellDisplay d in OfType(typ))
			{
				int nFrei = d.strLines.Count - nStart;
				if (nFrei <= 0)
					continue;
				List<Bon> bons = bonList.Bons.Where(b => b.ZeileArt == Bon.Zeile.BonZeile).ToList();
				for (int i = 0; i < nFrei; i++)
				{
					int n = bons.Count - nFrei + i;
					if (n >= 0)
						d.WriteLine(nStart + i, bons[n].Display, bons[n].strBetrag(Globals.StammDaten.sysNetto));
				}
			}
		}
	}
}
