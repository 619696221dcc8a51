/*
 * Watches the master data file, its "_Mobile.prg" sibling and the table file, and reloads data or
 * notifies the rest of the program when they change. StartWatcher builds the watchers and
 * StopWatcher tears them down. Master file events load StammDaten and then call sReloadFromStamm.
 * Table file events are held back by a 100 ms one-shot timer before sReloadFromTisch runs. On a
 * watcher error the matching watcher is rebuilt in a retry loop.
 */
using System;
using System.Timers;
using System.Threading;
using System.IO;
using System.ComponentModel;

namespace Kassa
{
    class FileWatcher
    {
        /// <summary>
        /// The callbacks are assigned by other code and may stay null. Each invocation below checks
        /// for null first, so an unassigned callback just means nobody is notified.
        /// </summary>
        public delegate void ReloadFromStamm();
        /// <summary>
        /// Invoked on the watcher's event thread after a master or mobile layout load finishes.
        /// </summary>
        public static ReloadFromStamm sReloadFromStamm;
        /// <summary>
        /// Invoked from the System.Timers.Timer callback, which runs on a thread-pool thread, not
        /// the UI thread.
        /// </summary>
        public static ReloadFromStamm sReloadFromTisch;
        public static ReloadFromStamm sReloadPLU;
        #region Datenelement
        /// <summary>
        /// watchPrg filters on the master file's own name, and watchMobile filters on
        /// "&lt;name&gt;_Mobile.prg" in the same directory. Both share watchPrg_Changed as their
        /// handler.
        /// </summary>
        private static System.IO.FileSystemWatcher watchPrg;
        private static System.IO.FileSystemWatcher watchMobile;
        private static System.IO.FileSystemWatcher watchTbl;
        private static System.IO.FileSystemWatcher watchPLU;
        /// <summary>
        /// Shared by both master watchers and volatile because their events arrive on pool threads.
        /// Any event that comes in while a load is running is dropped.
        /// </summary>
        private static volatile bool isLoading = false;
        /// <summary>
        /// True from the first table event until the timer handler finishes. Events in that window
        /// start no second timer.
        /// </summary>
        private static bool isTbl = false;
        #endregion
        #region Start/Stop
        /// <summary>
        /// Each watcher has raising turned off before its handlers are removed and it is disposed,
        /// and its field is then set to null. A second call finds every field null and does
        /// nothing.
        /// </summary>
        public static void StopWatcher()
        {
            if (watchPrg is object)
            {
                watchPrg.EnableRaisingEvents = false;
                watchPrg.Changed -= watchPrg_Changed;
                watchPrg.Renamed -= watchPrg_Changed;
                watchPrg.Dispose();
                watchPrg = null;
            }
            if (watchMobile is object)
            {
                watchMobile.EnableRaisingEvents = false;
                watchMobile.Changed -= watchPrg_Changed;
                watchMobile.Renamed -= watchPrg_Changed;
                watchMobile.Dispose();
                watchMobile = null;
            }
            if (watchTbl is object)
            {
                watchTbl.EnableRaisingEvents = false;
                watchTbl.Changed -= watchTbl_Changed;
                watchTbl.Dispose();
                watchTbl = null;
            }
            if (watchPLU is object)
            {
                watchPLU.EnableRaisingEvents = false;
                watchPLU.Changed -= watchTbl_Changed;
                watchPLU.Dispose();
                watchPLU = null;
            }
        }
        /// <summary>
        /// A watcher is only created for a non-empty path whose directory exists. Otherwise that
        /// field stays null.
        /// </summary>
        public static void StartWatcher(string strStamm, string strBon, string strTbl, string strPLU)
        {
            Globals.KassaLog.InfoFormat("StartWatcher:\nStamm: {0}\nBon:   {1}\nTische: {2}", string.IsNullOrEmpty(strStamm) ? "null" : strStamm, string.IsNullOrEmpty(strBon) ? "null" : strBon, string.IsNullOrEmpty(strTbl) ? "null" : strTbl);
            if (!string.IsNullOrEmpty(strStamm) && Directory.Exists(Path.GetDirectoryName(strStamm)))
            {
                // A missing file is created empty so the path exists once watching starts.
                if (!File.Exists(strStamm))
                {
                    File.Create(strStamm).Dispose();
                }
                watchPrg = new FileSystemWatcher(Path.GetDirectoryName(strStamm), Path.GetFileName(strStamm));
                watchPrg.Changed += watchPrg_Changed;
                // FileStamm.Save writes a temporary file and replaces the master file with it,
                // which Mono (inotify) reports as Renamed only, not as Changed.
                watchPrg.Renamed += watchPrg_Changed;
                watchPrg.Error += watchPrg_Error;
                watchPrg.EnableRaisingEvents = true;
                // The mobile file name is derived from the master path, e.g. "/data/Kasse.prg"
                // gives the filter "Kasse_Mobile.prg" in "/data". Unlike the master file, it is
                // not created if it is missing.
                watchMobile = new FileSystemWatcher(Path.GetDirectoryName(strStamm), Path.GetFileNameWithoutExtension(strStamm) + "_Mobile.prg");
                watchMobile.Changed += watchPrg_Changed;
                watchMobile.Renamed += watchPrg_Changed;
                watchMobile.Error += watchMobile_Error;
                watchMobile.EnableRaisingEvents = true;
            }
            if (!string.IsNullOrEmpty(strTbl) && Directory.Exists(Path.GetDirectoryName(strTbl)))
            {
                if (!File.Exists(strTbl))
                {
                    File.Create(strTbl).Dispose();
                }
                watchTbl = new FileSystemWatcher(Path.GetDirectoryName(strTbl), Path.GetFileName(strTbl));
                watchTbl.Changed += watchTbl_Changed;
                watchTbl.Error += watchTbl_Error;
                watchTbl.EnableRaisingEvents = true;
            }
        }
        #endregion
        /// <summary>
        /// The file that fired is decided by its "_Mobile.prg" suffix, and only that watcher is
        /// paused. Every early return below still passes through finally, which clears isLoading
        /// and re-enables the same watcher.
        /// </summary>
        public static void watchPrg_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            if (isLoading)
                return;
            try
            {
                // Raising is turned off so further writes to the same file during the load start
                // no nested handling.
                if (e.FullPath.EndsWith("_Mobile.prg"))
                    watchMobile.EnableRaisingEvents = false;
                else
                    watchPrg.EnableRaisingEvents = false;
                // A save by StammDaten itself is in progress, so the event is its own write and no
                // reload is done.
                if (Globals.StammDaten.bSaving)
                    return;
                // When MachineNameTaste is set and differs case-insensitively from MachinePC, this
                // PC does not reload.
                if  (Globals.MachineNameTaste.Length > 0 && string.Compare(Globals.MachineNameTaste, Globals.MachinePC, true) != 0)
                    return ;
                FileInfo oInfo = new FileInfo(Globals.StammDaten.FileName);
                // The length is read from StammDaten.FileName even for mobile events. An empty
                // file is treated as nothing to load.
                if (oInfo.Length == 0)
                    return;

                isLoading = true;
                Globals.KassaLog.Info("watchPrg_Changed: " + e.FullPath);
                Globals.AktivLog.Write("", "", "watchPrg_Changed", "Lade Stammdaten");
                // The mobile file loads the "LayoutMobile" section. The master file loads "Global"
                // and then "Layout". The callback runs only after the load succeeds, because an
                // exception skips it and is logged.
                if (Globals.MachineNameTaste == "" || Globals.MachineNameTaste.Equals(Globals.MachinePC, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (e.FullPath.EndsWith("_Mobile.prg"))
                        Globals.StammDaten.Load("LayoutMobile");
                    else
                    {
                        Globals.StammDaten.Load("Global");
                        Globals.StammDaten.Load("Layout");
                    }
                    if (sReloadFromStamm != null)
                        sReloadFromStamm();
                }
            }
            catch (Exception ex)
            {
                Globals.AktivLog.Write("", "", "watchPrg_Changed", ex.Message);
                Globals.KassaLog.ErrorFormat("watchPrg_Changed: {0} {1}", ex.GetType().ToString(), ex.Message);
            }
            finally
            {
                isLoading = false;
                if (e.FullPath.EndsWith("_Mobile.prg"))
                    watchMobile.EnableRaisingEvents = true;
                else
                    watchPrg.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// No exception, or no Win32Exception, is handled like native code 64. Any other code is
        /// only logged and the watcher is left as it is.
        /// </summary>
        private static void watchPrg_Error(object sender, System.IO.ErrorEventArgs e)
        {
            Win32Exception eWin32 = null;
            Exception ex = e.GetException();
            if (ex == null)
                Globals.KassaLog.ErrorFormat(string.Format("watchPrg_Error: e.GetException() returns NULL; e: {0}", e));
            else
            {
                Globals.AktivLog.Write("", "", "watchPrg_Error", ex.Message);
                Globals.KassaLog.ErrorFormat("watchPrg_Error: {0} {1}", ex.GetType().ToString(), ex.Message);
                eWin32 = ex as Win32Exception;
            }
            if ((eWin32  == null ? 64 : eWin32.NativeErrorCode) == 64)
            {
                // The placeholder watcher has raising off, so the loop condition starts false. The
                // loop then retries every 300 ms until both construction and enabling succeed. It
                // blocks the error thread for as long as that takes, with no limit.
                watchPrg = new FileSystemWatcher();
                while ((watchPrg == null ? false : watchPrg.EnableRaisingEvents) == false)
                {
                    try
                    {
                        // The rebuild uses StammDaten.FileName, not the path passed to
                        // StartWatcher.
                        watchPrg = new FileSystemWatcher(Path.GetDirectoryName(Globals.StammDaten.FileName), Path.GetFileName(Globals.StammDaten.FileName));
                        watchPrg.Changed += watchPrg_Changed;
                        watchPrg.Renamed += watchPrg_Changed;
                        watchPrg.Error += watchPrg_Error;
                        watchPrg.EnableRaisingEvents = true;
                    }
                    catch
                    {
                        Thread.Sleep(300);
                    }
                }
            }
        }
        private static void watchMobile_Error(object sender, System.IO.ErrorEventArgs e)
        {
            Win32Exception eWin32 = null;
            Exception ex = e.GetException();
            if (ex == null)
                Globals.KassaLog.ErrorFormat(string.Format("watchMobile_Error: e.GetException() returns NULL; e: {0}", e));
            else
            {
                Globals.AktivLog.Write("", "", "watchMobile_Error", ex.Message);
                Globals.KassaLog.ErrorFormat("watchMobile_Error: {0} {1}", ex.GetType().ToString(), ex.Message);
                eWin32 = ex as Win32Exception;
            }
            if ((eWin32 == null ? 64 : eWin32.NativeErrorCode) == 64)
            {
                watchMobile = new FileSystemWatcher();
                while ((watchMobile == null ? false : watchMobile.EnableRaisingEvents) == false)
                {
                    try
                    {
                        // The mobile name is derived from StammDaten.FileName in the same way
                        // StartWatcher derives it.
                        watchMobile = new FileSystemWatcher(Path.GetDirectoryName(Globals.StammDaten.FileName), Path.GetFileNameWithoutExtension(Globals.StammDaten.FileName) + "_Mobile.prg");
                        watchMobile.Changed += watchPrg_Changed;
                        watchMobile.Renamed += watchPrg_Changed;
                        watchMobile.Error += watchMobile_Error;
                        watchMobile.EnableRaisingEvents = true;
                    }
                    catch
                    {
                        Thread.Sleep(300);
                    }
                }
            }
        }
        private static void watchTbl_Error(object sender, System.IO.ErrorEventArgs e)
        {
            Win32Exception eWin32 = null;
            Exception ex = e.GetException();
            if (ex == null)
                Globals.KassaLog.ErrorFormat(string.Format("watchTbl_Error: e.GetException() returns NULL; e: {0}", e));
            else
            {
                Globals.AktivLog.Write("", "", "watchTbl_Error", ex.Message);
                Globals.KassaLog.ErrorFormat("watchTbl_Error: {0} {1}", ex.GetType().ToString(), ex.Message);
                eWin32 = ex as Win32Exception;
            }
            if ((eWin32 == null ? 64 : eWin32.NativeErrorCode) == 64)
            {
                watchTbl = new FileSystemWatcher();
                while ((watchTbl == null ? false : watchTbl.EnableRaisingEvents) == false)
                {
                    try
                    {
                        // The table watcher is rebuilt from OffeneBons.FilePfadLFD and the file
                        // name part of FileNameEnd.
                        watchTbl = new FileSystemWatcher(Globals.OffeneBons.FilePfadLFD, Path.GetFileName(Globals.OffeneBons.FileNameEnd));
                        watchTbl.Changed += watchTbl_Changed;
                        watchTbl.Error += watchTbl_Error;
                        watchTbl.EnableRaisingEvents = true;
                    }
                    catch
                    {
                        Thread.Sleep(300);
                    }
                }
            }
        }
        /// <summary>
        /// Collapses bursts of change events into one reload. The first event pauses the watcher
        /// and starts a 100 ms timer, and later events return early while isTbl is set.
        /// </summary>
        public static void watchTbl_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            // Raising is turned off before the isTbl check, so even a dropped event leaves the
            // watcher paused until the timer handler re-enables it.
            watchTbl.EnableRaisingEvents = false;
            if (isTbl == true)
                return;
            isTbl = true;
            // A new one-shot timer is created per burst. AutoReset false means Elapsed fires only
            // once, 100 ms later.
            timerTbl = new System.Timers.Timer();
            // Hook up the Elapsed event for the timer. 
            timerTbl.Elapsed += timerTblHandler;
            timerTbl.Interval = 100d;
            timerTbl.AutoReset = false;
            timerTbl.Enabled = true;
        }

        private static System.Timers.Timer timerTbl;
        /// <summary>
        /// Runs on a pool thread. The finally block clears isTbl and resumes watching even when the
        /// callback throws, so the next change starts a new cycle.
        /// </summary>
        private static void timerTblHandler(object source, ElapsedEventArgs e)
        {
            timerTbl.Stop();
            try
            {
                if (sReloadFromTisch != null)
                    sReloadFromTisch();
            }
            catch (Exception ex)
            {
                Globals.AktivLog.Write("", "", "watchTbl_Changed", ex.Message);
                Globals.KassaLog.ErrorFormat("watchTbl_Changed: {0} {1}", ex.GetType().ToString(), ex.Message);
            }
            finally
            {
                isTbl = false;
                watchTbl.EnableRaisingEvents = true;
            }
        }
    }
}
