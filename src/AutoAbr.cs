/*
 * Runs automatic day and month settlements from a timer. StartThread stores the master data and
 * log delegate. If this process's server/client role matches the KassaServer setting, it starts a
 * one-shot timer that first fires after 1 s; TimerAbrechnung then re-arms it every 10 s until
 * RequestStop. Each tick runs DoAbrechnung only on the machine named in Globals.AbrMachineName, or
 * on any machine if none is set. DoAbrechnung derives the day boundary from TagEnde, runs a
 * pending month settlement (preceded by a day settlement if needed), then one day settlement per
 * day, tracking LastTag between ticks.
 */
using System;
using System.Timers;

namespace Kassa
{
    class AutoAbr
    {
        /// <summary>
        /// Time of the last known day settlement; DateTime(0) means unknown, and DoAbrechnung then
        /// loads it from the month file.
        /// </summary>
        private DateTime LastTag = new DateTime(0);
        private DateTime LastMon = new DateTime(0);
        private FileStamm StammDaten = null;
        private LogFormat logDelegate = null;
        private System.Timers.Timer aTimer = null;
        /// <summary>
        /// Path of the current month file, recomputed on every DoAbrechnung.
        /// </summary>
        private string MonatFile ;

        public AutoAbr()
        {
        }
        /// <summary>
        /// Sets the stop flag before disposing, so a tick already running does not restart the
        /// timer; without a timer it returns without logging.
        /// </summary>
        public void RequestStop()
        {
            _shouldStop = true;
            if (aTimer == null)
                return;
            Log("AutoAbr::RequestStop");
            aTimer.Stop();
            aTimer.Dispose();
            aTimer = null;
        }
        /// <summary>
        /// Static, so all AutoAbr instances share it; volatile because Elapsed of a
        /// System.Timers.Timer without SynchronizingObject is raised on a thread-pool thread.
        /// </summary>
        private static volatile bool _shouldStop;
        public void StartThread(bool bIsServer, FileStamm _StammDaten, LogFormat _logDelegate)
        {
            StammDaten = _StammDaten;
            logDelegate = _logDelegate;
            _shouldStop = false;
            StammSystem stamSys = StammDaten.getStammSystem(StammSystem.Key.TagAbschluss, false);
            // Settlement runs in one role only: a server process when KassaServer is set,
            // otherwise a client process; the other role stops any running timer.
            if (bIsServer && !stamSys.KassaServer || !bIsServer && stamSys.KassaServer)
            {
                Log("Autoabrechnung --> AbrMachineName: '" + Globals.AbrMachineName + "', MachinePC: '" + Globals.MachinePC + "' - " + (bIsServer ? "Server" : "Client") + " (Request Stop)");
                RequestStop();
                return;
            }
            // A repeated StartThread with a live timer only refreshes StammDaten, logDelegate and
            // the stop flag.
            if (aTimer == null)
            {
                MonatFile = "";
                Log("AutoAbr::StartThread Abrechnung auf: AbrMachineName: '" + Globals.AbrMachineName + "', MachinePC: '" + Globals.MachinePC + "'");
                aTimer = new System.Timers.Timer();
                aTimer.Elapsed += new ElapsedEventHandler(TimerAbrechnung);
                aTimer.Interval = 1000; //ms
                // AutoReset false makes each tick one-shot; TimerAbrechnung restarts it itself, so
                // two settlements never overlap from this timer.
                aTimer.AutoReset = false;
                aTimer.Enabled = true;
            }
        }

        private void Log(string strFormat, params object[] args)
        {
            if (logDelegate != null)
                logDelegate.Invoke(strFormat, args);

        }
        /// <summary>
        /// Keeps the "nicht aufgerufen" message to one log entry per stretch of skipped ticks;
        /// reset after a run on the right machine.
        /// </summary>
        private int nTimerStart = 0;
        private void TimerAbrechnung(Object source, ElapsedEventArgs e)
        {
            // Stopped first; once a stop is requested the timer is not started again.
            aTimer.Stop();
            if (!_shouldStop)
            {
                if (helper.IsStrNull(Globals.AbrMachineName) || string.Equals(Globals.AbrMachineName, Globals.MachinePC, StringComparison.InvariantCultureIgnoreCase))
                {
                    DoAbrechnung();
                    nTimerStart = 0;
                }
                else
                {
                    if (nTimerStart == 0)
                        Log("AutoAbr::TimerAbrechnung Abrechnung auf: AbrMachineName: '" + Globals.AbrMachineName + "', MachinePC: '" + Globals.MachinePC + "' nicht aufgerufen");
                    nTimerStart = 1;
                }
                // After the first 1 s tick the check repeats every 10 s.
                aTimer.Interval = 1000 * 10;
                aTimer.Start();
            }

        }
        /// <summary>
        /// Last logged activity state (1 inactive, 2 active), so each change is logged only once.
        /// </summary>
        int nStart = 0;
        private void DoAbrechnung()
        {
            if (StammDaten == null)
                return;
            // Skips the tick while a settlement, automatic or manual, is in progress.
            if (TagMonatAbre.bIsAbrRunning)
                return;
            StammSystem stSysTag = StammDaten.getStammSystem(StammSystem.Key.TagAbschluss, false);
            StammSystem stSysMon = StammDaten.getStammSystem(StammSystem.Key.MonAbschluss, false);
            if (!stSysTag.Abr_Auto && !stSysMon.Abr_Auto)
            {
                if (nStart != 1)
                {
                    Log("AutoAbr::DoAbrechnung AutoAbr nicht Aktiv - AbrMachineName: '" + Globals.AbrMachineName + "', MachinePC: '" + Globals.MachinePC + "'");
                    nStart = 1;
                }
                return;
            }
            if (nStart != 2)
            {
                Log("AutoAbr::DoAbrechnung AutoAbr Aktiv - AbrMachineName: '" + Globals.AbrMachineName + "', MachinePC: '" + Globals.MachinePC + "'");
                nStart = 2;
            }
            DateTime now = DateTime.Now;
            // Example: TagEnde 24 gives hour 0.
            int nTagEnde = StammDaten.TagEnde % 24;
            DateTime dtMonSoll = new DateTime(now.Year, now.Month, now.Day, nTagEnde, 0, 0);

            // The day window runs 30 minutes from the day end. Example: TagEnde 4 at 10:00:
            // dtTagSoll 04:30 has passed, so both targets move to tomorrow 04:00/04:30 and
            // dtTagStart stays today 04:30; at 03:00 nothing moves and dtTagStart becomes
            // yesterday 04:30.
            DateTime dtTagSoll = dtMonSoll.AddMinutes(30);
            DateTime dtTagStart = dtTagSoll;
            if (dtTagSoll < now)
            {
                dtMonSoll = dtMonSoll.AddDays(1);
                dtTagSoll = dtTagSoll.AddDays(1);
            }
            else
            {
                dtTagStart = dtTagStart.AddDays(-1);
            }
            // Month settlement is attempted only after the first of the month at the day-end hour
            // plus 10 minutes.
            DateTime dtMonFirst = new DateTime(now.Year, now.Month, 1, nTagEnde, 10, 0);
            try
            {
                MonatFile = Globals.BonDaten.MonatFileName(nTagEnde, StammDaten.TagEnde24h, now);
                // LastTag is loaded once from the latest day settlement in the month file, if that
                // file exists.
                if (LastTag == new DateTime(0) && System.IO.File.Exists(MonatFile))
                {
                    Bon bnLast = FileBon.LastBon(MonatFile, FileBon.LastFilter.AbrTag);
                    if (bnLast?.bonArtTag == true)
                        LastTag = bnLast.BelegDatumUhrzeit;
                }
                // Monat

                if (stSysMon.Abr_Auto && now > dtMonFirst && !System.IO.File.Exists(MonatFile))
                {
                    // Entered only with automatic month settlement, after dtMonFirst and while the
                    // month file does not yet exist; the first 10 minutes after dtMonSoll are
                    // skipped, e.g. 04:00 to 04:10 for TagEnde 4.
                    if (now < dtMonSoll || now > dtMonSoll.AddMinutes(10))
                    {
                        // Matches files ending in _Mandant.lfd, or _Mandant_KassenID.lfd when
                        // KassenID is not empty.
                        string lfdFilter = "*_" + Globals.Mandant + (StammDaten.KassenID.Length > 0 ? "_" + StammDaten.KassenID : "") + ".lfd";
                        if (System.IO.Directory.Exists(Globals.LfdPath))
                        {
                            string[] lfdList = System.IO.Directory.GetFiles(Globals.LfdPath, lfdFilter, System.IO.SearchOption.TopDirectoryOnly);
                            if (lfdList.Length > 0)
                            {
                                // The last name in invariant order is the file whose last bon is
                                // read.
                                Array.Sort(lfdList, StringComparer.InvariantCulture);
                                Bon bnLast = FileBon.LastBon(lfdList[lfdList.Length - 1]);
                                // A missing last bon counts as a day closing, so it passes the
                                // Uebertrag test below.
                                Bon.BonArt bonArt = bnLast != null ? bnLast.bonArt : Bon.BonArt.Tagesabschluss;
                                // A null bnLast also enters here, so the else branch always has a
                                // non-null bnLast.
                                if (bnLast?.bonArtMon != true && bonArt != Bon.BonArt.Uebertrag)
                                {
                                    AbrStatic.BereicheSchliessen(true, "Auto-Abr");

                                    // If the last bon is not a settlement of any kind, a day
                                    // settlement, printed per the day setting, comes first.
                                    if (bnLast?.bonArtAbr != true)
                                    {
                                        // Tagesabrechnung VOR Monatsabrechnung
                                        Log("Auto Tag-Abrechnung vor Monat - AbrMachineName: '" + Globals.AbrMachineName + "', MachinePC: '" + Globals.MachinePC + "'");
                                        TagMonatAbre.Abrechnen(TagMonatAbre.ABR.Tag, new AbrParam(false) { bAbrDru = stSysTag.Abr_Druck });
                                    }
                                    // Monatsabrechnung
                                    Log("Auto Monat-Abrechnung - AbrMachineName: '" + Globals.AbrMachineName + "', MachinePC: '" + Globals.MachinePC + "'");

                                    TagMonatAbre.Abrechnen(TagMonatAbre.ABR.Monat, new AbrParam(stSysMon));

                                    LastMon = dtMonFirst;
                                    LastTag = LastMon;
                                }
                                else
                                {
                                    LastMon = bnLast.BelegDatumUhrzeit;
                                }
                            }
                        }
                    }
                }

                // Tag
                if (stSysTag.Abr_Auto)
                {
                    // Day settlement is due inside the 30-minute window after day end or, unless
                    // Abr_NurTagende, as catch-up when LastTag lies before the start of the
                    // current business day.
                    if ((now >= dtMonSoll && now < dtTagSoll) || (!stSysTag.Abr_NurTagende && LastTag < dtTagStart))
                    {
                        if (LastTag < dtMonSoll && System.IO.File.Exists(MonatFile))
                        {
                            Bon bnLast = FileBon.LastBon(MonatFile);
                            // Nothing is settled if the last bon is a day settlement by operator
                            // 0, a month settlement, or, with catch-up allowed, dated after
                            // dtTagStart before the next day end; LastTag then takes its time.
                            if ((bnLast?.bonArtTag == true && (bnLast == null || bnLast.Bediener == 0))
                                || (bnLast?.bonArtMon == true)
                                || ((bnLast != null ? bnLast.BelegDatumUhrzeit : now) > dtTagStart && now < dtMonSoll && !stSysTag.Abr_NurTagende))
                            {
                                LastTag = bnLast != null ? bnLast.BelegDatumUhrzeit : new DateTime(0);
                            }
                            else
                            {
                                Bon bnLastTag = FileBon.LastBon(MonatFile, FileBon.LastFilter.AbrTag);
                                DateTime dtLastTag = bnLastTag != null ? bnLastTag.BelegDatumUhrzeit : new DateTime(0);

                                // A last day-settlement bon of art none counts as no settlement.
                                if (bnLastTag != null && bnLastTag.bonArt == Bon.BonArt.none)
                                    dtLastTag = new DateTime(0);
                                if (dtLastTag < dtMonSoll)
                                {
                                    Log(string.Format("Auto Tag-Abrechnung - AbrMachineName: '{0}', MachinePC: '{1}' Tagesende:{2} NurTagEnde:{3}", Globals.AbrMachineName, Globals.MachinePC, nTagEnde, stSysTag.Abr_NurTagende));

                                    AbrStatic.BereicheSchliessen(false, "Auto-Abr");
                                    TagMonatAbre.Abrechnen(TagMonatAbre.ABR.Tag, new AbrParam(stSysTag));
                                    // Setting LastTag to now keeps later ticks from settling again
                                    // before the next day end.
                                    LastTag = now;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is only logged; TimerAbrechnung restarts the timer, so the next tick
                // tries again.
                Log("AutoAbrechnung Fehler: {0}\n{1}", e.Message, e.StackTrace);
            }
        }
    }
}
