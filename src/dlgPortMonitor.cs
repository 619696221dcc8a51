using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Kassa
{
	/// <summary>
	/// Port monitor (Ctrl+M): lists the traffic of the serial devices (display, waiter key lock,
	/// scanner, dispensers) as the device threads report it, filtered by device, and the coffee
	/// credits of the dispensers that keep them.
	/// </summary>
	public class dlgPortMonitor : Form
	{
		/// <summary>
		/// Opens the monitor for a device (set by MainForm).
		/// </summary>
		public static PortMonitorShow ShowMonitor;

		const int MAXZEILEN = 1000;
		static readonly List<PortMonEventArgs> listTraffic = new List<PortMonEventArgs>();
		static readonly List<string> listZeilen = new List<string>();
		/// <summary>
		/// Counts the lines ever added; an open monitor refreshes on its timer when it changed, so
		/// a device that reports hundreds of lines a second does not flood the UI thread.
		/// </summary>
		static long nZeilen;
		long nGezeigt = -1;
		Timer timerNeu;

		ComboBox cbFilter;
		ListBox lbTraffic;
		ListBox lbCredits;
		Button btnLoeschen;
		Button btnSchliessen;

		/// <summary>
		/// Keeps one reported line (any thread); an open monitor shows it within a quarter second.
		/// </summary>
		public static void Add(PortMonEventArgs e)
		{
			lock (listTraffic)
			{
				listTraffic.Add(e);
				listZeilen.Add(string.Format("{0:HH:mm:ss.fff} {1} {2}: {3}", DateTime.Now, e.typ, e.Index + 1, e.str));
				// Each device keeps its last MAXZEILEN lines, so a lock polled many times a second
				// does not push the scanner's lines out.
				if (listTraffic.Count(t => t.typ == e.typ) > MAXZEILEN)
				{
					int i = listTraffic.FindIndex(t => t.typ == e.typ);
					listTraffic.RemoveAt(i);
					listZeilen.RemoveAt(i);
				}
				nZeilen++;
			}
		}

		public dlgPortMonitor()
		{
			Text = "Port Monitor";
			ClientSize = new Size(640, 480);
			StartPosition = FormStartPosition.CenterParent;

			cbFilter = new ComboBox { Location = new Point(8, 8), Size = new Size(200, 24), DropDownStyle = ComboBoxStyle.DropDownList };
			cbFilter.Items.Add("alle");
			foreach (PortMonitorTyp t in Enum.GetValues(typeof(PortMonitorTyp)))
				if (t != PortMonitorTyp.ExtGeraet)
					cbFilter.Items.Add(t);
			cbFilter.SelectedIndex = 0;
			cbFilter.SelectedIndexChanged += (s, e) => FillList();

			btnLoeschen = new Button { Location = new Point(440, 6), Size = new Size(90, 28), Text = "Löschen" };
			btnLoeschen.Click += (s, e) => { lock (listTraffic) { listTraffic.Clear(); listZeilen.Clear(); } FillList(); };
			btnSchliessen = new Button { Location = new Point(540, 6), Size = new Size(90, 28), Text = "Schließen" };
			btnSchliessen.Click += (s, e) => Close();

			lbTraffic = new ListBox { Location = new Point(8, 40), Size = new Size(624, 330), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Font = new Font(FontFamily.GenericMonospace, 9f), HorizontalScrollbar = true };
			lbCredits = new ListBox { Location = new Point(8, 376), Size = new Size(624, 96), Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Font = new Font(FontFamily.GenericMonospace, 9f) };
			Controls.AddRange(new Control[] { cbFilter, btnLoeschen, btnSchliessen, lbTraffic, lbCredits });

			timerNeu = new Timer { Interval = 250 };
			timerNeu.Tick += (s, e) => { if (nGezeigt != System.Threading.Interlocked.Read(ref nZeilen)) FillList(); };
			timerNeu.Start();
			FormClosed += (s, e) => timerNeu.Dispose();
			FillList();
			zeigeKaffeCredits();
		}

		/// <summary>
		/// Shows the lines of one device kind; ExtGeraet shows all devices.
		/// </summary>
		public void Filter(PortMonitorTyp typ)
		{
			if (typ == PortMonitorTyp.ExtGeraet)
				cbFilter.SelectedIndex = 0;
			else
				cbFilter.SelectedItem = typ;
		}

		/// <summary>
		/// The newest line on top: Mono's ListBox shows nothing when a refilled list is scrolled to
		/// its end.
		/// </summary>
		void FillList()
		{
			List<string> zeilen;
			lock (listTraffic)
			{
				nGezeigt = nZeilen;
				zeilen = listZeilen.Where((z, i) => cbFilter.SelectedIndex <= 0 || listTraffic[i].typ.Equals(cbFilter.SelectedItem)).Reverse().ToList();
			}
			lbTraffic.BeginUpdate();
			lbTraffic.Items.Clear();
			lbTraffic.Items.AddRange(zeilen.ToArray());
			lbTraffic.EndUpdate();
		}

		/// <summary>
		/// Lists the credits of every dispenser with a credit file: one line per dispenser with
		/// the products that have credit, e.g. "Schank 1: T1=2 T3=1".
		/// </summary>
		public void zeigeKaffeCredits()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(zeigeKaffeCredits));
				return;
			}
			lbCredits.Items.Clear();
			for (int i = 0; i < 4; i++)
			{
				string strFile = FileSchank.KaffeeCreditFile(i);
				if (string.IsNullOrEmpty(strFile) || !File.Exists(strFile))
					continue;
				string strZeile = string.Format("Schank {0}:", i + 1);
				lock (FileSchank.KaffeeCreditLock)
				{
					FileSchank.ReadKaffeeCredit(strFile);
					for (int n = 0; n < FileSchank.KaffeeCreditBuff.Length / 2; n++)
					{
						int nCredit = (FileSchank.KaffeeCreditBuff[n << 1] << 8) + FileSchank.KaffeeCreditBuff[(n << 1) + 1];
						if (nCredit != 0)
							strZeile += string.Format(" T{0}={1}", n, nCredit);
					}
				}
				lbCredits.Items.Add(strZeile);
			}
		}
	}
}
