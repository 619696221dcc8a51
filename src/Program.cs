/*
 * Runs the program as a single instance and starts it. A named mutex and a locked file beside the
 * exe decide whether this process runs; a second start only broadcasts WM_SHOWME and ends. The
 * running instance first reads an optional .PC file for the machine name and reads the ini. It
 * then points each class's log delegate at the shared logs, checks the clock, and finds the master
 * data (.prg) and the client. Finally it logs system details and refuses to start on low disk
 * space or an expired key before MainForm runs. The later abort paths write the end marker and
 * release the mutex, and both exception handlers release mutex and lock before offering a restart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Microsoft.Win32;

namespace Kassa
{
    static class Program
    {
        /// <summary>
        /// Created without initial ownership; Main takes it once with WaitOne, so a single
        /// ReleaseMutex frees it (the handler for non-UI exceptions closes it instead).
        /// </summary>
        private static Mutex mutex = new Mutex(false, "{83BCA359-DF3C-4781-A19C-F2E7B2CA6AD6}");
        /// <summary>
        /// The lock file beside the exe, locked while the program runs: under Mono the named mutex
        /// holds within one process only, the lock across processes.
        /// </summary>
        private static FileStream sperre;
		private static DateTime lastRestart = new System.DateTime(0);
        /// <summary>
        /// Closing marker of a run, written with two blank lines after it so consecutive runs stay
        /// apart in the log.
        /// </summary>
        private const string strLogENDE = "---------------------------------  ENDE Kassa  ---------------------------";
		/// <summary>
		/// {0} takes the product version and {1} the executable path; it heads both the Kassa log
		/// and the activity log.
		/// </summary>
		private const string strLogStart= "---------------------------------  START Kassa Version: {0} - {1}  -------";
		private const string strRestart = "---------------------------------> Restart";

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
			// With CatchException, UI-thread exceptions reach Application_Exception instead of the
			// default dialog; WinForms requires this mode before any control is created.
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_Exception);
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

			// Exceptions that do not pass through the UI message loop arrive here instead.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Application_UIException); // Für restliche Exceptions im Haupt-Thread

			string strExe = Application.ExecutablePath;
			// Turns a hosting-process path such as 'app.vshost.exe' back into 'app.exe', so lock,
			// log and .PC files are found beside the real exe.
			int nVsHost = strExe.IndexOf(".vshost");
			if (nVsHost > 0)
				strExe = strExe.Substring(0, nVsHost) + ".exe";
			
			string strDir = System.IO.Path.GetDirectoryName(strExe);
			string strLogDir = strDir+System.IO.Path.DirectorySeparatorChar + "log" + System.IO.Path.DirectorySeparatorChar;
			if (!Directory.Exists(strLogDir))
			{
				Directory.CreateDirectory(strLogDir);
			}

			// Year-month prefix gives a new activity and Schank log each month: for exe 'app' the
			// base is "log\<yyyy MM> app", later extended with _Prot.log and _Schank.log.
			string strLog2 = Path.Combine(strLogDir,string.Format("{0:yyyy MM} ", DateTime.Now) + Path.GetFileNameWithoutExtension(strExe));
			
			// From here strExe is the exe path without extension, the common base for the .lock,
			// .PC and .log files.
			strExe = Path.Combine(Path.GetDirectoryName(strExe), Path.GetFileNameWithoutExtension(strExe));
			// Zero timeout: a second instance never waits, it broadcasts WM_SHOWME (where user32 has it) and ends.
			if(mutex.WaitOne(TimeSpan.Zero, true) && Sperren(strExe + ".lock"))
			{
				// One line sets the machine name directly, but an empty line leaves MachinePC
				// unchanged. Several lines let the user pick, and blank lines are left out of the
				// choice.
				if (File.Exists(strExe + ".PC"))
				{
					string[] strLines = File.ReadAllLines(strExe +".PC");
					if (strLines.Length > 0)
					{
						if (strLines.Length == 1)
						{
							if (strLines[0].Length > 0)
								Globals.MachinePC = strLines[0].ToUpper();
						}
						else
						{
							dlgMachineName dlgMach = new dlgMachineName();
							foreach (string l in strLines)
							{
								if (l.Length > 0)
								dlgMach.lstWahl.Add(l);
							}
							// Cancelling the machine choice ends Main before any log or data is
							// touched.
							if (dlgMach.ShowDialog() == System.Windows.Forms.DialogResult.OK)
							{
								if(dlgMach.sel?.Length > 0)
									Globals.MachinePC = dlgMach.sel.ToUpper();
							}
							else
								return;
						}
					}
				}
				// After the ini is read, each class gets its log delegate; SafeReadWrite's Log
				// does nothing while its delegate is still null.
				Globals.ReadIni();
				Globals.IsSizing = true;
				Globals.KassaLog.strLogFile = strExe + ".log";
				SafeReadWrite.logDelegate = new LogFormat(Globals.KassaLog.ErrorFormat);
				SignaturStatus.logDelegate = new LogFormat(Globals.KassaLog.ErrorFormat);
				MyMessageBox.logDelegate = new LogFormat(Globals.KassaLog.ErrorFormat);
				MyMessageBox.logAktivDelegate = new LogAktiv(Globals.AktivLog.Write);
				Bon.logDelegate = new LogFormat(Globals.KassaLog.ErrorFormat);
				FileBon.logDelegate = new LogFormat(Globals.KassaLog.ErrorFormat);
				FileSchank.logDelegate = new LogFormat(Globals.KassaLog.ErrorFormat);
				FileSchank.logAktivDelegate = new LogAktiv(Globals.AktivLog.Write);
				FileSchank.logSchankDelegate = new LogSchank(Globals.SchankLog.write);
				Globals.AktivLog.strFile = strLog2 + "_Prot.log";
				Globals.SchankLog.strLogFile = strLog2 + "_Schank.log";

				// Only a differing machine name, compared case-insensitively, is recorded in the
				// activity log.
				if (string.Compare(Globals.MachinePC, Environment.MachineName, true) != 0)
				{
					Globals.AktivLog.Write("Start","","MaschinenName", Environment.MachineName+" --> Auswahl: "+ Globals.MachinePC);
				}
				if (File.Exists(Globals.KassaLog.strLogFile))
				{
					// A log written more than two hours "in the future" means the clock went back.
					// For example, a last write at 14:00 with the clock showing 11:30 gives 12:00
					// > 11:30, and start is refused.
					if (File.GetLastWriteTime(Globals.KassaLog.strLogFile).AddHours(-2) > System.DateTime.Now)
					{
						Globals.KassaLog.write(log.level.FATAL, "PriviTix kann nicht gestartet werden: Ungültige Systemzeit!");
						MessageBox.Show("PriviTix\nkann nicht gestartet werden:\nUngültige Systemzeit!");
						return;
					}
				}

				// The same FileStamm instance is shared with SignaturStatus, so both see one set
				// of master data.
				Globals.StammDaten = new FileStamm();
				Globals.StammDaten.bSaving = false;
				SignaturStatus.StammDaten = Globals.StammDaten;

				SplashScreen.ShowSplash(new LogFormat(Globals.KassaLog.ErrorFormat));
				try
				{
					SplashScreen.ShowLoadText("Suche Programmierung");
					// test auf Master Daten, für rDienst
					List<string> strFiles = new List<string>();

					// A StammPath pointing at a .prg file is reduced to its folder, since the
					// search works on directories.
					if (Globals.iniVar.StammPath.EndsWith(".prg"))
						Globals.iniVar.StammPath = Path.GetDirectoryName(Globals.iniVar.StammPath);

					if (Directory.Exists(Globals.iniVar.StammPath))
					{
						Stamm.SearchDirectory(new DirectoryInfo(Globals.iniVar.StammPath), strFiles);
					}
					else
					{
						// A missing UNC path aborts with exit code -1; a missing local path is
						// only logged and the exe's own folder is searched instead.
						if (Globals.iniVar.StammPath.StartsWith(new string(Path.DirectorySeparatorChar,2)))
						{ // UNC 
							Globals.KassaLog.write(log.level.FATAL, "Keine Verbindung zum Stamm Pfad:\n" + Globals.iniVar.StammPath);
							MyMessageBox.Show("Keine Verbindung zum Stamm Pfad:\n" + Globals.iniVar.StammPath);
							Globals.KassaLog.write(log.level.ALLWAYS, strLogENDE + Environment.NewLine + Environment.NewLine);
							mutex.ReleaseMutex();
							Environment.Exit(-1);
							return;
						}
						Globals.KassaLog.write(log.level.FATAL, "Stamm Pfad existiert nicht: " + Globals.iniVar.StammPath);
						Stamm.SearchDirectory(new DirectoryInfo(Path.GetDirectoryName(Application.ExecutablePath)), strFiles);
					}

					// With no .prg found, Mandant and ActualStammPath keep whatever values Globals
					// already holds.
					if (strFiles != null && strFiles.Count > 0)
					{
						if (strFiles.Count == 1)
						{
							Globals.Mandant = Path.GetFileNameWithoutExtension(strFiles[0]);
							Globals.ActualStammPath = Path.GetDirectoryName(strFiles[0]);
						}
						else
						{
							Globals.KassaLog.write(log.level.ALLWAYS, $"Auswahldialog: {strFiles.Count} Mandanden");
							strFiles.ForEach((f) => Globals.KassaLog.write(log.level.ALLWAYS, "\t" + f));
							// The splash is hidden so the client dialog is visible, and the ini
							// path is offered as the preselected entry.
							SplashScreen.Hide(true);
							dlgMandantWahl dlg = new dlgMandantWahl();
							dlg.files = strFiles;
							dlg.selFile = Globals.iniVar.StammPath;
							// Cancel closes the splash and ends Main through return, so the end
							// marker is written here and not below.
							if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
							{
								SplashScreen.CloseForm();
								Globals.KassaLog.write(log.level.ALLWAYS, "Auswahldialog: Cancel");
								Globals.KassaLog.write(log.level.ALLWAYS, strLogENDE + Environment.NewLine + Environment.NewLine);
								mutex.ReleaseMutex();
								return;
							}
							else
							{
								SplashScreen.Hide(false);
								Globals.KassaLog.write(log.level.ALLWAYS, "Auswahldialog: OK - '" + dlg.selFile + "'");
								Globals.Mandant = Path.GetFileNameWithoutExtension(dlg.selFile);
								Globals.ActualStammPath = Path.GetDirectoryName(dlg.selFile);
							}
						}
					}
					SplashScreen.ShowLoadText("Lade Programmierung:\n"+Path.Combine(Globals.ActualStammPath, Globals.Mandant) + ".prg");

					string strLog = string.Format(strLogStart, Application.ProductVersion.ToString(), Application.ExecutablePath) + Environment.NewLine;



					string strOSVersion = "";
					// Builds a line such as product name, service pack, release id and bitness;
					// each registry value that is missing is left out.
					using (RegistryKey view32 = Registry.LocalMachine)
					{
						using (RegistryKey key = view32.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
						{
							if (key != null)
							{
								string os = key.GetValue("ProductName") as string;
								if (os != null)
									strOSVersion += os;

								if (Environment.OSVersion.ServicePack.Length > 0)
									strOSVersion += " " + Environment.OSVersion.ServicePack;

								string osnr = key.GetValue("ReleaseId") as string;
								if (osnr != null)
									strOSVersion += " (" + osnr + ")";
							}
						}
					}
					strOSVersion += Environment.Is64BitOperatingSystem ? " 64-Bit" : " 32-Bit";

					strLog += strOSVersion + Environment.NewLine;

					strLog += "Machine Name = " + Environment.MachineName + Environment.NewLine;
					if (string.Compare(Globals.MachinePC, Environment.MachineName, true) != 0)
					{
						strLog += "Aendere PC Name auf: " + Globals.MachinePC + Environment.NewLine;
					}


					strLog += "IP Adressen:" + Environment.NewLine;
					try {
						// A failed name lookup is written into the log text instead of stopping
						// the start.
						foreach (var ip in Dns.GetHostEntry(Environment.MachineName).AddressList)
						{
							strLog += "    " + ip.ToString() + Environment.NewLine;
						}
									   
					} catch (Exception ex) {

						strLog += Environment.NewLine + ex.Message;
					}

					string strBaseDir = Path.GetPathRoot(Globals.ActualStammPath);
					bool bSpaceMsg = false;
					// A root starting with two separators is a UNC share; DriveInfo is not used
					// there and no space check happens.
					if (!strBaseDir.StartsWith(new string(Path.DirectorySeparatorChar,2)))
					{
						DriveInfo sysVol = new DriveInfo(strBaseDir);
						// Each step divides so two decimals remain for helper.Ziff2Komm. For
						// example, 2,500,000,000 bytes is above 10^9 and gives 2,500,000,000 /
						// 10^7 = 250 plus "GB".
						string strAVS = sysVol.AvailableFreeSpace > (1000L * 1000 * 1000 * 1000) ? helper.Ziff2Komm(sysVol.AvailableFreeSpace / (1000L * 1000 * 1000 * 10), ',') + "TB" :
								sysVol.AvailableFreeSpace > (1000L * 1000 * 1000) ? helper.Ziff2Komm(sysVol.AvailableFreeSpace / (1000L * 1000 * 10), ',') + "GB" :
								sysVol.AvailableFreeSpace > (1000L * 1000) ? helper.Ziff2Komm(sysVol.AvailableFreeSpace / (1000L * 10), ',') + "MB" :
								sysVol.AvailableFreeSpace > (1000L) ? helper.Ziff2Komm(sysVol.AvailableFreeSpace / (1000L / 100), ',') + "KB" : sysVol.AvailableFreeSpace + "Byte";
						// The threshold is decimal: 500 × 1000 × 1000 bytes.
						if (sysVol.AvailableFreeSpace < (500L * 1000 * 1000)) // min 500MB Speicher erforderlich
							bSpaceMsg = true;

						strLog += "LW: " + strBaseDir + (sysVol.IsReady ? "" : " (nicht bereit)") + " Type: " + Enum.GetName(typeof(DriveType), sysVol.DriveType) + ", " + strAVS + " Freier Speicher";
					}
					else
					{
						strLog += "LW: " + strBaseDir + " - UNC Pfad nicht unterstützt";
					}

					Globals.KassaLog.write(log.level.ALLWAYS, strLog);
					if (bSpaceMsg)
					{
						Globals.KassaLog.FatalFormat("Festplatte voll");
						MessageBox.Show("PriviTix\nkann nicht gestartet werden:\nFestplatte voll!");
						Globals.KassaLog.write(log.level.ALLWAYS, strLogENDE + Environment.NewLine + Environment.NewLine);
						mutex.ReleaseMutex();
						Environment.Exit(-1);
						return;
					}
					// The key file sits beside the .prg and shares its client name, e.g.
					// <ActualStammPath>\<Mandant>.key.
					Globals.ReadKey(Path.Combine(Globals.ActualStammPath, Globals.Mandant) + ".key");
					if (Globals.IsKeyExpired) {
						Globals.KassaLog.FatalFormat("KEY Abgelaufen");
						MessageBox.Show("PriviTix\nkann nicht gestartet werden:\nKEY Abgelaufen!");
						Globals.KassaLog.write(log.level.ALLWAYS, strLogENDE + Environment.NewLine + Environment.NewLine);
						mutex.ReleaseMutex();
						Environment.Exit(-1);
						return;
					}
					// Bon can take the AES key only after ReadKey has filled Globals.AES_KEY.
					Bon.AES_KEY = Globals.AES_KEY;
					Globals.AktivLog.Write("Start", "", string.Format(strLogStart, Application.ProductVersion.ToString(), Application.ExecutablePath), "Mandant:" + Globals.Mandant);
					// Blocks until the main form closes; only then is the mutex released.
					Application.Run(new MainForm() { TopMost = true });
					mutex.ReleaseMutex();
				}
				catch (Exception ex)
				{

					// Any exception during startup or the run is logged and ends the process with
					// -1, so the lines after the catch are skipped.
					Globals.KassaLog.FatalFormat("Exception Program: \n{0}\n{1}\n\n{2}\n{3}\n",
						ex.Message, ex.StackTrace, strLogENDE,strRestart);
					Globals.KassaLog.write(log.level.ALLWAYS, strLogENDE + Environment.NewLine + Environment.NewLine);
					mutex.ReleaseMutex();
					Environment.Exit(-1);

				}
				// Reached only when Application.Run returns normally.
				Globals.KassaLog.write(log.level.ALLWAYS, strLogENDE + Environment.NewLine + Environment.NewLine);
				Globals.AktivLog.Write("", "", strLogENDE, Globals.Mandant);
			}
			else if (NativeMethods.WM_SHOWME != -1)
				NativeMethods.PostMessage((IntPtr)NativeMethods.HWND_BROADCAST, NativeMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// Locks the first byte of strFile; false when another process holds the lock.
		/// </summary>
		static bool Sperren(string strFile)
		{
			// The stream stays in the static field so the one-byte lock lasts as long as the
			// process; Lock throws IOException when another process holds that byte.
			try { sperre = new FileStream(strFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite); sperre.Lock(0, 1); return true; }
			catch (IOException) { return false; }
		}

		/// <summary>
		/// Handles UI thread exceptions: the mutex and the lock are released before Restart so the
		/// new process does not bounce off them as a second instance.
		/// </summary>
		static void Application_Exception(object sender, ThreadExceptionEventArgs e)
		{
			// Logs the failure before any UI is shown, so the log holds it even if the dialog
			// cannot appear.
			Globals.KassaLog.FatalFormat("Exception Program: \n{0}\n{1}\n\n{2}\n{3}\n\n",
				e.Exception.Message, e.Exception.StackTrace, strLogENDE, strRestart);

			if (SplashScreen.IsVisible())
				SplashScreen.CloseForm();

			mutex.ReleaseMutex();
			sperre?.Close();
			// Yes starts a new process through Application.Restart; either way this process ends
			// with exit code 0.
			if (System.Windows.Forms.MessageBox.Show("Schwerer Fehler: " + e.Exception.Message + "\n\nNeu starten?", "Die - Kassa",
				System.Windows.Forms.MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				Application.Restart();
			}
			Environment.Exit(0);
		}

		/// <summary>
		/// Same handling for exceptions outside the UI thread; the mutex handle is closed instead
		/// of released, since this thread may not own it.
		/// </summary>
		static void Application_UIException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject is an object, so its ToString carries message and stack trace
			// together.
			Globals.KassaLog.FatalFormat("Exception Program: \n{0}\n{1}\n{2}\n\n", e.ExceptionObject.ToString(), strLogENDE, strRestart);

			if (SplashScreen.IsVisible())
				SplashScreen.CloseForm();

			mutex.Close();
			sperre?.Close();
			if (System.Windows.Forms.MessageBox.Show("Schwerer Fehler: " + e.ExceptionObject.ToString() + "\n\nNeu starten?", "Die - Kassa",
				System.Windows.Forms.MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				Application.Restart();
			}
			Environment.Exit(0);
		}
    }
}
