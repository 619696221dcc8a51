/*
 * Hands batches of receipts from any caller to one background thread that stores each batch
 * through the receipt file, updates the signing-failure message and the last printed number, and
 * prints it. Add puts the batch on a concurrent queue, bumps a pending counter and signals an
 * auto-reset event; it also restarts the worker if needed. The worker empties the queue and only
 * blocks on the event once the counter is used up. RequestStop sets a volatile flag, wakes the
 * worker and pumps UI messages until the thread leaves its running or waiting state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Runs one worker thread that takes queued receipt batches in arrival order; Add only enqueues
    /// and signals, so storing, signing and printing all happen on the worker. It works with the
    /// master data and journal it was started with (Globals.StartAllThreads).
    /// </summary>
    public class FileBonThread
    {
        /// <summary>
        /// Written by the worker thread after each batch: a store error, the signing-unit failure
        /// text, or empty when no failure was reported.
        /// </summary>
        public string MsgAusfall = "";

        readonly FileStamm StammDaten;
        readonly FileBon BonDaten;

        public FileBonThread(FileStamm stammDaten, FileBon bonDaten)
        {
            StammDaten = stammDaten;
            BonDaten = bonDaten;
        }

        ConcurrentQueue<List<Bon>> BonQueue = new ConcurrentQueue<List<Bon>>();

        Thread queueThread;
        /// <summary>
        /// Counts Add calls not yet matched by a queue pass, so that signals arriving while the
        /// worker is busy still lead to another pass.
        /// </summary>
        long EventCount;
        EventWaitHandle EnterQueueEvent;       // event is set if something is added to the queues

        private static void Log(string strFormat, params object[] args)
        {
            logDelegate?.Invoke(strFormat, args);
        }

        public static LogFormat logDelegate;

        private volatile bool _RequestStop = false;

        public void Start()
        {
            // Clears the stop flag before the thread check, so a Start after RequestStop lets a
            // new worker run.
            _RequestStop = false;
            if (EnterQueueEvent == null)
            {
                EnterQueueEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
            }

            if (queueThread == null || !queueThread.IsAlive)
            {
                queueThread = new Thread(DoAddBonListe);
                queueThread.Start();
            }
        }

        public void RequestStop()
        {
            // Set before the event so that the woken worker sees the flag after WaitOne and
            // returns.
            _RequestStop = true;            // indicate stop to processing loop
            if (queueThread == null || !queueThread.IsAlive)
            {
                return;
            }
            EnterQueueEvent.Set();               // signal the event to finish one potential Wait
            ThreadState st = ThreadState.Running;
            // Loops until the worker is neither running nor waiting, e.g. Stopped; DoEvents keeps
            // the form's message loop working while it waits.
            while ((st == ThreadState.Running) || (st == ThreadState.WaitSleepJoin))    // wait for the end
            {
                Application.DoEvents();
                st = queueThread.ThreadState;
            }
        }

        public void Add(BonListe bonListe)
        {
            // Empty batches are dropped here, so they never reach the queue or wake the worker.
            if (bonListe.Count == 0)
            {
                return;
            }
            BonQueue.Enqueue(bonListe.Bons);
            Interlocked.Increment(ref EventCount);
            // Restarts the worker if it was stopped or has ended, before signalling.
            Start();
            EnterQueueEvent.Set();
        }

        private void DoAddBonListe()
        {
            while (!_RequestStop)
            {
                while (BonQueue.Count > 0)
                {
                    try
                    {
                        List<Bon> item;
                        if (!BonQueue.TryDequeue(out item))
                        {
                            // A failed dequeue retries the drain loop unless a stop was requested.
                            if (_RequestStop) break;
                            continue;
                        }
                        if (item == null || item.Count == 0)
                        {
                            continue;
                        }

                        BonListe bonListe = new BonListe(item, false, true);
                        FileBon.BonArt bonArt = FileBon.BonArt.Beleg;
                        // One stock receipt in the batch is enough to store the whole batch as
                        // NoSumm instead of Beleg.
                        Bon bon = bonListe.Find(b => b.bonArt == Bon.BonArt.Lager);
                        if (bon != null)
                        {
                            bonArt = FileBon.BonArt.NoSumm;
                        }

                        SignaturRet signaturRet = BonDaten.AddListe(bonListe, bonArt, false);
                        if (!signaturRet.success)
                        {
                            MsgAusfall = "Fehler beim Eintragen des Bons:\n" + signaturRet.ShortMessage;
                            Log("Fehler beim Eintragen des Bons:" + signaturRet.ShortMessage);
                        }

                        // A unit that can sign but did not sign counts as a failure; the notice
                        // text is only built when the master data allows failure messages.
                        if (signaturRet.cansign && !signaturRet.signiert)
                        {
                            // der erste Bon starten, falls notwendig Ausfall, aber nur im Signierungsbenutzer-Drucker
                            Log("Ausfall der Signatureinheit" + signaturRet.ShortMessage);
                            if (StammDaten.sysAusfallMeldung)
                            {
                                MsgAusfall = StammSignatur.AusfallMeldung(signaturRet.sig, StammDaten);
                            }
                        }
                        else
                        {
                            MsgAusfall = "";
                        }

                        // Bon im Speicher auf gedruckte BelegNummer setzen
                        if (signaturRet.bon != null && signaturRet.bon.BelegNummer > 0)
                        {
                            if (signaturRet.bon.Bediener == 0)
                            // Bediener 0 ist die Hauptkassa / gesamtheitlich Nummerierung
                            {
                                // Operator 0 writes a key made from the machine name; operator 3
                                // would write "LastBeleg-Bed 3", so each operator keeps its own
                                // sequence.
                                FileBon.SetBelegNummer(BereichArt.BAR, "LastBeleg-" + Globals.AbrMachineName, false, signaturRet.bon.BelegNummer);
                            }
                            else
                            // Bediener > 0 sind Bereichskassa, eigene Nummerierung
                            {
                                FileBon.SetBelegNummer(BereichArt.BAR, String.Format("LastBeleg-Bed {0}", signaturRet.bon.Bediener), false, signaturRet.bon.BelegNummer);
                            }
                        }

                        // Printing still happens when storing failed, since only the message is
                        // changed above.
                        Globals.bonDruck.DruckBon(bonListe); // jedesmal speichern
                    }
                    catch (Exception e)
                    {
                        // Only this batch is lost; the drain loop goes on with the next queued
                        // one.
                        Globals.KassaLog.FatalFormat("Exception FileBonThread: {0}\n{1}", e.Message, e.StackTrace);
                    }
                }
                if (_RequestStop) return;
                // Example: two Adds before the worker wakes make the count 2. After the drain it
                // drops to 1, so the worker passes again without waiting. The next pass drops it
                // to 0, and only then does the worker wait.
                if ((Interlocked.Read(ref EventCount) <= 0) || (Interlocked.Decrement(ref EventCount) <= 0))
                {

                    EnterQueueEvent.WaitOne();      // event set by add..
                    if (_RequestStop)
                    {
                        return;
                    }
                }
            }
        }
    }
}
