/*
 * Builds printer byte streams for receipts and reports, and sends them out from one background
 * thread. The public Druck* methods put a list on one of thirteen ConcurrentQueues: a Schloss and
 * an Abrechnung queue for each of six report kinds, plus one label queue. Each then adds one to
 * EventCount, makes sure the worker is running and sets the auto-reset EnterQueueEvent. DoDruck
 * drains the queues in a fixed order, looks up the printer record in Globals.StammDaten, renders
 * with a GenerateRaw* method into a BonBuffer, and then sends it through DruckBonMode, appends it
 * to text files through DruckFile, or hands it to BonDruckA4. The generators share the fields
 * bEuro, druTyp, druFont and nCodePage, which the control-code properties read, so each generator
 * sets them before its first Add.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using static Kassa.BonDruEtikett;

namespace Kassa
{
    public class BonDruck
    {
        /// <summary>
        /// Native CreateFile import. DruckBonMode uses it, and nothing else does, to open the
        /// LPT1:/LPT2: device names as a write handle. The parallel ports are not reached through
        /// FileStream paths.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern SafeFileHandle CreateFile(string lpFileName, FileAccess dwDesiredAccess,
               uint dwShareMode, IntPtr lpSecurityAttributes, FileMode dwCreationDisposition,
               uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        /// Worker thread that runs DoDruck. The constructor creates one but does not start it.
        /// StartDruckThread replaces it with a fresh thread whenever the field is null or the
        /// thread has ended, so a stopped worker is restarted by the next enqueue.
        /// </summary>
        Thread druckThread = null;

        /// <summary>
        /// Auto-reset event that wakes DoDruck. Several Set calls made before the worker waits
        /// collapse into one signal, which is why EventCount is kept as well; the counter lets the
        /// worker make extra passes without losing requests.
        /// </summary>
        EventWaitHandle EnterQueueEvent = null;
        /// <summary>
        /// Enqueue signals not yet consumed. Every enqueue method raises it with
        /// Interlocked.Increment. DoDruck lowers it by one after each full pass over all queues and
        /// waits only once it reaches zero.
        /// </summary>
        long EventCount = 0;

        /// <summary>
        /// Copied from the current printer record by each generator and passed to ESCP.INIT through
        /// the INIT property.
        /// </summary>
        bool bEuro;
        int nCodePage;
        /// <summary>
        /// Banner texts used by GenerateRawBon. strTraining is printed wide when any line has
        /// TRAIN_RC set. strStorno is printed centred, red and at double size when any line has
        /// TSTOR_RC set.
        /// </summary>
        public static string strTraining = "Training Bon:";
        public static string strStorno = "STORNO Bon:";
        public static string strHaus = "Haus Bon:";

        /// <summary>
        /// Printer type and font of the printer being rendered. Every control-code property below
        /// reads them, so a generator must set them before its first Add(INIT); otherwise the codes
        /// would be built for the previously rendered printer.
        /// </summary>
        DruTyp druTyp;
        DruFont druFont;

        enum DruMode
        {
            INIT, FONT, BREIT_on, BREIT_off, FETT_on, FETT_off,
            CUT_full, CUT_part, LADE,
        }

        /// <summary>
        /// Builds a prefix from the head line's flags: "Storno " for TSTOR_RC and "Haus " for
        /// THAUS_RC, in that order. With both set it returns "Storno Haus ", and with neither it
        /// returns an empty string, which GenerateRawBon still prints as a wide line.
        /// </summary>
        public static string HeadBonArt(Bon bon)
        {
            string str = "";
            if (bon.TSTOR_RC) str += "Storno ";
            if (bon.THAUS_RC) str += "Haus ";

            return str;
        }

        /// <summary>
        /// The control-code properties ask ESCP for a fresh byte sequence on every read, using the
        /// current druTyp/druFont and nothing cached. Switching printers between two generator
        /// calls therefore takes effect at once.
        /// </summary>
        byte[] INIT { get { return ESCP.INIT(druTyp, druFont, bEuro, nCodePage); } }
        byte[] FONT { get { return ESCP.FONT(druTyp, druFont); } }
        byte[] BREIT_on { get { return ESCP.BREIT(druTyp, true); } }
        byte[] BREIT_off { get { return ESCP.BREIT(druTyp, false); } }
        byte[] FETT_on { get { return ESCP.FETT(druTyp, true); } }
        byte[] FETT_off { get { return ESCP.FETT(druTyp, false); } }

        /// <summary>
        /// Red print on and off. Used for Storno banners and for Beilage/Tender item text in
        /// DruckBonZeile.
        /// </summary>
        byte[] RED_on { get { return ESCP.RED(druTyp, true); } }
        byte[] RED_off { get { return ESCP.RED(druTyp, false); } }

        /// <summary>
        /// Every generator picks one of these at its end: CUT_full when dru.BonCutArt is set,
        /// CUT_part otherwise. Either is added only when BonCut is enabled and the output is not a
        /// file.
        /// </summary>
        byte[] CUT_full { get { return ESCP.CUT(druTyp, true); } }
        byte[] CUT_part { get { return ESCP.CUT(druTyp, false); } }
        byte[] LADE { get { return ESCP.LADE(druTyp); } }
        byte[] LEFT { get { return ESCP.LEFT(druTyp); } }
        byte[] CENTER { get { return ESCP.CENTER(druTyp); } }
        byte[] RIGHT { get { return ESCP.RIGHT(druTyp); } }

        /// <summary>
        /// Creates the worker thread object and the event but does not start the thread;
        /// StartDruckThread, called from the first enqueue, does that. EventCount begins at zero,
        /// so the first pass after a single enqueue ends in a wait.
        /// </summary>
        public BonDruck()
        {
            druckThread = new Thread(new ThreadStart(DoDruck));

            EnterQueueEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
            EventCount = 0;
        }

        /// <summary>
        /// nDru is a zero-based printer index; callers pass the one-based setting minus 1, and the
        /// log messages add the 1 back. It returns false and writes a WARN entry when the record is
        /// missing, or when it exists but is not Exist or not Enable.
        /// </summary>
        bool CheckDrucker(int nDru)
        {
            StammDrucker dru = Globals.StammDaten.getStammDrucker(nDru, false);

            if(dru == null)
            {
                Globals.KassaLog.write(log.level.WARN, string.Format("CheckDrucker Stammdrucker({0}) returns NULL", nDru + 1));
                return false;
            }

            if (!dru.Exist || !dru.Enable)
            {
                Globals.KassaLog.write(log.level.WARN, string.Format("CheckDrucker Stammdrucker({0}) Exists = {1}, Enable = {2}", nDru + 1, dru.Exist, dru.Enable));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether a receipt is printed. The return value covers the cash amount and
        /// bPrintECR covers card payments, and callers print when either is true. The result is
        /// true (print) for a null printer, for lists with Null/RegKassa/RegSig/Start receipts, for
        /// copies marked with dlgEinzelBon.strBelegKopie, when BarLimit is 0, and when any payment
        /// is neither cash nor card.
        /// </summary>
        bool CheckBarLimit(StammDrucker dru, BonListe bonListe, out bool bPrintECR)
        {
            bPrintECR = true;

            if (dru == null)
                return true;

            if (bonListe.Find((Bon bon) => {
                return (bon.bonArt == Bon.BonArt.Null || bon.bonArt == Bon.BonArt.RegKassa
                    || bon.bonArt == Bon.BonArt.RegSig || bon.bonArt == Bon.BonArt.Start);
            }) != null) return true;

            if (bonListe.Find((Bon bon) => { return (bon.ZeileArt == Bon.Zeile.Info && bon.Text == dlgEinzelBon.strBelegKopie); }) != null) return true;

            if (dru.BarLimit == 0) return true;

            // A Beleg built for this printer's index collects the payment totals per ZahlArt from
            // the list's lines.
            Beleg bl = new Beleg(dru.Index, Globals.StammDaten.sysNetto);
            bl.Add(bonListe.Bons, ZahlArt.none, true);

            long lBar = 0, lECR = 0, lOther = 0;

            // Sorts payment amounts into three buckets. BAR goes to lBar; BANKCARD, CREDITCARD and
            // KARTE go to lECR; every other kind goes to lOther, and any nonzero lOther forces
            // printing below.
            bl.ZahlArten.ForEach((z) => {
                if (z.zahlArt == ZahlArt.BAR) lBar += z.Betrag;
                else if (z.zahlArt == ZahlArt.BANKCARD || z.zahlArt == ZahlArt.CREDITCARD || z.zahlArt == ZahlArt.KARTE) lECR += z.Betrag;
                else lOther += z.Betrag;
            });
            if(lOther != 0)
            {
                return true;
            }

            // Amounts from zero up to the limit are suppressed. Example: BarLimit 1000, ECRLimit
            // 500, lBar 800, lECR 0 gives bPrintECR false and a false return, so nothing prints.
            // With lECR 600, bPrintECR stays true and callers still print. A negative total
            // (refund) is never within a limit, so it always prints.
            if ((lECR >= 0) && (lECR <= dru.ECRLimit)) bPrintECR = false;
            if ((lBar >= 0) && (lBar <= dru.BarLimit)) return false;
            
            return true;
        }

        #region Queues

        /// <summary>
        /// One queue pair per report kind: "schl" feeds the Schloss printer, "abre" feeds the
        /// Abrechnung printer. DoDruck drains them in declaration order, schl before abre, with
        /// labels last. A job stays at the head of its queue while it prints (TryPeek, then
        /// TryDequeue), so Count stays above zero until it is done.
        /// </summary>
        ConcurrentQueue<List<Bon>> schlQueueEinzelBon = new ConcurrentQueue<List<Bon>>();
        ConcurrentQueue<List<Bon>> abreQueueEinzelBon = new ConcurrentQueue<List<Bon>>();

        ConcurrentQueue<List<Bon>> schlQueueBonListe = new ConcurrentQueue<List<Bon>>();
        ConcurrentQueue<List<Bon>> abreQueueBonListe = new ConcurrentQueue<List<Bon>>();

        ConcurrentQueue<List<DetailItem>> schlQueueDetail = new ConcurrentQueue<List<DetailItem>>();
        ConcurrentQueue<List<DetailItem>> abreQueueDetail = new ConcurrentQueue<List<DetailItem>>();

        ConcurrentQueue<List<LagerItem>> schlQueueLager = new ConcurrentQueue<List<LagerItem>>();
        ConcurrentQueue<List<LagerItem>> abreQueueLager = new ConcurrentQueue<List<LagerItem>>();

        ConcurrentQueue<List<BedienerItem>> schlQueueBediener = new ConcurrentQueue<List<BedienerItem>>();
        ConcurrentQueue<List<BedienerItem>> abreQueueBediener = new ConcurrentQueue<List<BedienerItem>>();

        ConcurrentQueue<List<Bon>> schlQueueSparte = new ConcurrentQueue<List<Bon>>();
        ConcurrentQueue<List<Bon>> abreQueueSparte = new ConcurrentQueue<List<Bon>>();

        /// <summary>
        /// Label jobs. The printer is not fixed per queue; DoDruck reads it from each item's
        /// eti.nDrucker.
        /// </summary>
        ConcurrentQueue<List<EtikettPrintItem>> etikettQueue = new ConcurrentQueue<List<EtikettPrintItem>>();

        #endregion

        /// <summary>
        /// Static and volatile, so one flag is shared by every BonDruck instance and the worker
        /// reads it without caching. RequestStop sets it and StartDruckThread clears it. DoDruck's
        /// loops and the RS232 send loop in the static DruckBonMode both check it.
        /// </summary>
        private static volatile bool _RequestStop = false;

        /// <summary>
        /// Every enqueue method calls this. It clears the stop flag, so an enqueue after
        /// RequestStop resumes printing. It recreates the event if it is null, and it starts a new
        /// thread only when none is alive; while the worker runs, a call changes nothing but the
        /// flag.
        /// </summary>
        public void StartDruckThread()
        {
            _RequestStop = false;

            if(EnterQueueEvent == null) EnterQueueEvent = new EventWaitHandle(false, EventResetMode.AutoReset);

            if (druckThread == null || druckThread.IsAlive == false)
            {
                druckThread = new Thread(new ThreadStart(DoDruck));
                druckThread.Start();
            }
        }

        /// <summary>
        /// OfType keeps only EtikettPrintItem entries, dropping other types and nulls, and ToList
        /// queues a list built here. The count is raised before the event is set, so the woken
        /// worker sees a pending request.
        /// </summary>
        public void DruckEtikett(System.Collections.IList list) { etikettQueue.Enqueue(list.OfType<EtikettPrintItem>().ToList()); Interlocked.Increment(ref EventCount); StartDruckThread(); EnterQueueEvent.Set(); }

        /// <summary>
        /// Copies the Bon entries of an untyped list into a new list and queues it for the Schloss
        /// or Abrechnung printer. Empty results are not filtered here; DoDruck dequeues empty lists
        /// without printing.
        /// </summary>
        public void DruckBon(System.Collections.IList list, bool bSchlDrucker = true)
        {
            if (bSchlDrucker)
                schlQueueEinzelBon.Enqueue(list.OfType<Bon>().ToList());
            else
                abreQueueEinzelBon.Enqueue(list.OfType<Bon>().ToList());

            Interlocked.Increment(ref EventCount);
            StartDruckThread();
            EnterQueueEvent.Set();
        }

        /// <summary>
        /// Nothing is queued for a null or empty list, or when every line is an Adresse or Kunde
        /// line. Example: one Kunde and one Adresse line gives nCnt 0, so the call returns. Unlike
        /// the IList overload, it queues bonListe.Bons as returned, with no ToList here.
        /// </summary>
        public void DruckBon(BonListe bonListe, bool bSchlDrucker = true)
        {
            if (bonListe == null) return;
            if (bonListe.Count == 0) return;

            int nCnt = 0;

            bonListe.ForEach((b) => { if (b.ZeileArt != Bon.Zeile.Adresse && b.ZeileArt != Bon.Zeile.Kunde) nCnt++; });

            if (nCnt == 0) return;

            if (bSchlDrucker)
                schlQueueEinzelBon.Enqueue(bonListe.Bons);
            else
                abreQueueEinzelBon.Enqueue(bonListe.Bons);

            Interlocked.Increment(ref EventCount);
            StartDruckThread();
            EnterQueueEvent.Set();
        }

        /// <summary>
        /// The printer checked is chosen by bSchlDrucker alone; settings hold one-based numbers,
        /// hence the -1. The queue also depends on BonAufAbrDruck: a Schloss request goes to the
        /// Abrechnung queue whenever that setting is on. The same pattern repeats in the Det,
        /// Lager, Bediener and Spa methods below.
        /// </summary>
        public void DruckListeBon(List<Bon> BonListe, bool bSchlDrucker = false)
        {
            if (!CheckDrucker((bSchlDrucker ? Globals.StammDaten.SchlossDrucker : Globals.StammDaten.AbrechnungDrucker) - 1)) return;

            if (bSchlDrucker && !Globals.StammDaten.BonAufAbrDruck)
                schlQueueBonListe.Enqueue(BonListe);
            else
                abreQueueBonListe.Enqueue(BonListe);

            Interlocked.Increment(ref EventCount);
            StartDruckThread();
            EnterQueueEvent.Set();
        }

        /// <summary>
        /// Detail report request. It is checked and routed as in DruckListeBon and is printed by
        /// GenerateRawDetail or BonDruckA4.printDetListe.
        /// </summary>
        public void DruckListeDet(List<DetailItem> DetListe, bool bSchlDrucker = false)
        {
            if (!CheckDrucker((bSchlDrucker ? Globals.StammDaten.SchlossDrucker : Globals.StammDaten.AbrechnungDrucker) - 1)) return;

            if (bSchlDrucker && !Globals.StammDaten.BonAufAbrDruck)
                schlQueueDetail.Enqueue(DetListe);
            else
                abreQueueDetail.Enqueue(DetListe);

            Interlocked.Increment(ref EventCount);
            StartDruckThread();
            EnterQueueEvent.Set();
        }

        /// <summary>
        /// Stock report request. It is checked and routed as in DruckListeBon and is rendered by
        /// GenerateRawLager.
        /// </summary>
        public void DruckListeLager(List<LagerItem> LagerListe, bool bSchlDrucker = false)
        {
            if (!CheckDrucker((bSchlDrucker ? Globals.StammDaten.SchlossDrucker : Globals.StammDaten.AbrechnungDrucker) - 1)) return;

            if (bSchlDrucker && !Globals.StammDaten.BonAufAbrDruck)
                schlQueueLager.Enqueue(LagerListe);
            else
                abreQueueLager.Enqueue(LagerListe);

            Interlocked.Increment(ref EventCount);
            StartDruckThread();
            EnterQueueEvent.Set();
        }

        /// <summary>
        /// Bediener report request. It is checked and routed as in DruckListeBon and is rendered by
        /// GenerateRawBediener.
        /// </summary>
        public void DruckListeBediener(List<BedienerItem> BedListe, bool bSchlDrucker = false)
        {
            if (!CheckDrucker((bSchlDrucker ? Globals.StammDaten.SchlossDrucker : Globals.StammDaten.AbrechnungDrucker) - 1)) return;

            if (bSchlDrucker && !Globals.StammDaten.BonAufAbrDruck)
                schlQueueBediener.Enqueue(BedListe);
            else
                abreQueueBediener.Enqueue(BedListe);

            Interlocked.Increment(ref EventCount);
            StartDruckThread();
            EnterQueueEvent.Set();
        }

        /// <summary>
        /// Converts to List&lt;Bon&gt; and delegates. The typed overload already counts and signals
        /// when its printer check passes, so this overload adds one more count and signal. DoDruck
        /// absorbs extra counts by making another pass over the queues before it waits.
        /// </summary>
        public void DruckListeSpa(System.Collections.IList list, bool bSchlDrucker = false)
        {
            DruckListeSpa(list.OfType<Bon>().ToList(), bSchlDrucker);

            Interlocked.Increment(ref EventCount);
            StartDruckThread();
            EnterQueueEvent.Set();
        }

        /// <summary>
        /// Sparte report request. Unlike its siblings, it logs at Info level when the printer check
        /// fails, and the logged number is the one-based setting.
        /// </summary>
        public void DruckListeSpa(List<Bon> SpaListe, bool bSchlDrucker = false)
        {
            int index = bSchlDrucker ? Globals.StammDaten.SchlossDrucker : Globals.StammDaten.AbrechnungDrucker;
            if (!CheckDrucker(index-1)) {
                Globals.KassaLog.InfoFormat($"BonDruck.DruckListeSpa::CheckDrucker(Dru:{index} - 1) returns FALSE");
                return;
            }
            if (bSchlDrucker && !Globals.StammDaten.BonAufAbrDruck)
                schlQueueSparte.Enqueue(SpaListe);
            else
                abreQueueSparte.Enqueue(SpaListe);

            Interlocked.Increment(ref EventCount);
            StartDruckThread(); 
            EnterQueueEvent.Set();
        }

        /// <summary>
        /// Sets the stop flag, wakes a waiting worker, then loops on Application.DoEvents until the
        /// thread leaves the Running and WaitSleepJoin states, so the calling UI thread keeps
        /// handling messages meanwhile. It returns at once when no thread is alive. Because the
        /// flag is static, a running RS232 transfer also stops.
        /// </summary>
        public void RequestStop()
        {
            _RequestStop = true;

            if (druckThread == null || druckThread.IsAlive == false) return;

            EnterQueueEvent.Set();

            System.Threading.ThreadState ts = System.Threading.ThreadState.Running;

            while(ts == System.Threading.ThreadState.Running || ts == System.Threading.ThreadState.WaitSleepJoin)
            {
                Application.DoEvents();
                ts = druckThread.ThreadState;
            }
        }

        #region RAW Drucken

        /// <summary>
        /// Prints the shop header from Globals.DruHead. The first entry is printed wide, and empty
        /// entries are skipped without a blank line. The UID_Nummer follows when set. It ends by
        /// selecting LEFT, so the centring chosen by KopfCenter does not carry over into the
        /// receipt body.
        /// </summary>
        void DruckeHeader(BonBuffer bonBuff)
        {
            if (bonBuff.dru.KopfCenter) bonBuff.Add(CENTER);

            for (int i = 0; i < Globals.DruHead.Length; i++)
            {
                if (Globals.DruHead[i].Length > 0)
                {
                    if (i == 0) bonBuff.Add(BREIT_on);
                    bonBuff.AddSplitLine(Globals.DruHead[i], "");
                    if (i == 0) bonBuff.Add(BREIT_off);
                }
            }
            if (Globals.StammDaten.UID_Nummer.Length > 0) bonBuff.AddLine(Globals.StammDaten.UID_Nummer);
            bonBuff.Add(LEFT);
        }

        /// <summary>
        /// The logo is added only when BonKopf is set, strLogo names an existing file and the
        /// printer type is ASCII or THERMAL_LINE. The shop header prints when BonKopf is set or the
        /// caller passes bText. HeadLine1/2 print when BonKopf or bText is set or QR_Code is off.
        /// The return value is true whenever a header was printed or a HeadLine is configured, even
        /// if it was skipped, and callers use it to decide on a separator.
        /// </summary>
        bool DruckBonHeader(BonBuffer bonBuff, bool bText)
        {
            bool bLine = false;

            if (bonBuff.dru.BonKopf && !string.IsNullOrEmpty(bonBuff.dru.strLogo))
                if ((bonBuff.druTyp == DruTyp.ASCII || bonBuff.druTyp == DruTyp.THERMAL_LINE) && File.Exists(bonBuff.dru.strLogo))
                    bonBuff.AddImage(bonBuff.dru.strLogo);

            if (bonBuff.dru.BonKopf || bText)
            {
                DruckeHeader(bonBuff);

                // With no HeadLine configured, a blank line separates the shop header from what
                // follows; otherwise the HeadLine block below adds its own.
                if (string.IsNullOrEmpty(bonBuff.dru.HeadLine1) && string.IsNullOrEmpty(bonBuff.dru.HeadLine2))
                    bonBuff.AddNewLine();

                bLine = true;
            }

            if (!string.IsNullOrEmpty(bonBuff.dru.HeadLine1) || !string.IsNullOrEmpty(bonBuff.dru.HeadLine2))
            {
                if (bonBuff.dru.BonKopf || bText || bonBuff.dru.QR_Code == false)
                {
                    if (bonBuff.dru.HeadCenter) bonBuff.Add(CENTER);
                    if (bonBuff.dru.HeadLine1.Length > 0) bonBuff.AddSplitLine(bonBuff.dru.HeadLine1, "");
                    if (bonBuff.dru.HeadLine2.Length > 0) bonBuff.AddSplitLine(bonBuff.dru.HeadLine2, "");
                    bonBuff.Add(LEFT);
                    bonBuff.AddNewLine();
                }
                bLine = true;
            }

            return bLine;
        }

        /// <summary>
        /// Two columns on one line when they fit within Breite. Otherwise first goes on its own
        /// line and second on the next one with an empty left part. Example: Breite 32, a
        /// 20-character first and a 19-character second give 39 &gt; 32, so two lines.
        /// </summary>
        void DruckSparte2Zeilen(BonBuffer bonBuff, string first, string second)
        {
            if (first.Length + second.Length <= bonBuff.Breite)
                bonBuff.AddLine(first, second, false);
            else
            {
                bonBuff.AddLine(first);
                bonBuff.AddLine("", second, false);
            }
        }

        /// <summary>
        /// Column heading for Sparte tables. The amount label reads Netto or Betrag depending on
        /// sysNetto, padded to match the widths used in DruckSparteZeile.
        /// </summary>
        void DruckSparteHead(BonBuffer bonBuff)
        {
            DruckSparte2Zeilen(bonBuff, "Spa Name", Globals.StammDaten.sysNetto ? "MWST        Netto" : "MWST       Betrag");
            bonBuff.AddSeparator(45);
        }

        /// <summary>
        /// The Sparte number is shown one-based and right-aligned in 2 columns, so Sparte 4 prints
        /// as " 5". The rate takes 5 columns before "%", and the amount plus the currency suffix
        /// bonBuff.E is right-aligned in 13.
        /// </summary>
        void DruckSparteZeile(BonBuffer bonBuff, Bon bon)
        {
            string first = string.Format("{0,2} {1}", bon.Sparte + 1, bon.Text);
            string second = string.Format("{0,5}% {1,13}", helper.Ziff2Komm(bon.MWST, ','), helper.Ziff2Komm(bon.BetragGesamt, ',') + bonBuff.E);

            DruckSparte2Zeilen(bonBuff, first, second);
        }

        /// <summary>
        /// Looks for the first SpaSum or AbrSum line whose Sparte equals the integer value of
        /// sumFilter and prints its text and amount, with an optional separator above and bold.
        /// Nothing is printed when no such line exists.
        /// </summary>
        void DruckSparteSumme(BonBuffer bonBuff, BonListe bonList, Stamm.SPA sumFilter, bool bSeperator, bool bFett)
        {
            Bon bt = bonList.Find((Bon b) => {
                return ((b.ZeileArt == Bon.Zeile.SpaSum || b.ZeileArt == Bon.Zeile.AbrSum) && b.Sparte == (int)sumFilter);
            });

            if (bt != null)
            {
                if (bSeperator) bonBuff.AddSeparator(45);
                if (bFett) bonBuff.Add(FETT_on);
                bonBuff.AddLine(bt.Text, helper.Ziff2Komm(bt.BetragGesamt, ',') + bonBuff.E, false);
                if (bFett) bonBuff.Add(FETT_off);
            }
        }

        /// <summary>
        /// Below 52 columns the three figures get widths 10 and 11 after a leading space and go
        /// through DruckSparte2Zeilen, so they may wrap under the label. From 52 columns up they
        /// get widths 11 and 12 on the label's own line.
        /// </summary>
        void DruckSteuerTxt(BonBuffer bonBuff, string strFirst, string strNetto, string strSteuer, string strBrutto)
        {
            if(bonBuff.Breite < 52)
            {
                string txt = string.Format(" {0}{1,10}{2,11}", strNetto, strSteuer, strBrutto);
                DruckSparte2Zeilen(bonBuff, strFirst, txt);
            }
            else
                bonBuff.AddLine(strFirst, string.Format("{0}{1,11}{2,12}", strNetto, strSteuer, strBrutto), false);
        }

        /// <summary>
        /// Optional title line, then the column heading and a separator. DruckSteuer calls it just
        /// before the per-rate rows.
        /// </summary>
        void DruckSteuerHead(BonBuffer bonBuff, string strUeb = null)
        {
            if (!string.IsNullOrEmpty(strUeb)) bonBuff.AddLine(strUeb);
            DruckSteuerTxt(bonBuff, "MWST Summen:", "Netto", "Steuer", "Brutto");
            bonBuff.AddSeparator(45);
        }

        /// <summary>
        /// Builds the label for one tax row. For mwst &gt;= 0, a printer narrower than 38 columns
        /// shows just the rate and "% ", while wider printers show the type string and the rate
        /// right-aligned in 6. A negative mwst gives "Summe:" on narrow printers and an empty label
        /// otherwise.
        /// </summary>
        void DruckSteuer(BonBuffer bonBuff, string typ, long mwst, long steuer, long netto, long brutto)
        {
            string strMwst = "";

            if (mwst >= 0)
            {
                if (bonBuff.Breite < 38)
                    strMwst = helper.Ziff2Komm(mwst, ',') + "% ";
                else
                    strMwst = string.Format("{0} {1,6}", typ, helper.Ziff2Komm(mwst, ',') + "%");
            }
            else
            {
                if (bonBuff.Breite < 38)
                    strMwst = "Summe:";
            }

            DruckSteuerTxt(bonBuff, strMwst, helper.Ziff2Komm(netto, ',')+bonBuff.E, helper.Ziff2Komm(steuer, ',') + bonBuff.E, helper.Ziff2Komm(brutto, ',') + bonBuff.E);
        }

        /// <summary>
        /// An empty list prints nothing, not even a heading. The list is sorted in place, so the
        /// caller's list is reordered. A total row appears only with more than one rate, because a
        /// single rate's row already is the total.
        /// </summary>
        void DruckSteuer(BonBuffer bonBuff, SteuerItemList steuern, string strUeb = null)
        {
            if (steuern.Count == 0) return;

            long netto = 0, ste = 0, brutto = 0;

            steuern.Sort();

            DruckSteuerHead(bonBuff, strUeb);

            steuern.ForEach((SteuerItem s) => {
                DruckSteuer(bonBuff, s.TypString, (long)s.MWST, s.Steuer, s.Netto, s.Brutto);

                netto += s.Netto; brutto += s.Brutto; ste += s.Steuer;
            });

            if (steuern.Count > 1)
            {
                bonBuff.AddSeparator(45);
                DruckSteuerTxt(bonBuff, "Summe:", helper.Ziff2Komm(netto, ',')+bonBuff.E, helper.Ziff2Komm( ste, ',') + bonBuff.E, helper.Ziff2Komm(brutto, ',') + bonBuff.E);
            }

            bonBuff.AddNewLine();
        }

        /// <summary>
        /// The filter keeps SONSTIGE entries when barTyp is SONSTIGE, non-SONSTIGE entries for any
        /// other barTyp, and everything for alle. The kept entries go through AddItem into a new
        /// list, and an empty result prints nothing.
        /// </summary>
        void DruckZahlArt(BonBuffer bonBuff, ZahlArtItemList zahlArtList, BarTyp barTyp)
        {
            if (zahlArtList.Count == 0) return;

            long sumZahlArt = 0;
            ZahlArtItemList tmpZahlArtList = new ZahlArtItemList();

            zahlArtList.FindAll((z) => { return (z.barTyp == BarTyp.SONSTIGE && barTyp == BarTyp.SONSTIGE || z.barTyp != BarTyp.SONSTIGE && barTyp != BarTyp.SONSTIGE || barTyp == BarTyp.alle); }).ForEach((z) => { tmpZahlArtList.AddItem(z, true); });

            if (tmpZahlArtList.Count == 0) return;

            // Copies ZwSumme from each entry's StammZahlArt record, when one is found, for the
            // grouping below, and totals all amounts for the final Summe row.
            tmpZahlArtList.ForEach((z) => {
                StammZahlArt sza = Globals.StammDaten.getStammZahlArt((int)z.zahlArt, false);
                if (sza != null) z.ZwSumme = sza.ZwSumme;
                sumZahlArt += z.Betrag;
            });

            bonBuff.AddNewLine();
            bonBuff.Add(FETT_on);
            bonBuff.AddLine(barTyp == BarTyp.BAR ? "Zahlart Verkauf" : barTyp == BarTyp.SONSTIGE ? "Zahlart Sonstige" : "Zahlungsarten");
            bonBuff.Add(FETT_off);
            // Groups by ZwSumme, highest group number first. Example: entries with ZwSumme 1, 1
            // and 0 form two groups. Group 1 prints first, with a "1 " prefix and a "Zw. Summe"
            // row; group 0 follows with a plain " " prefix and no subtotal.
            var grp = from z in tmpZahlArtList group z by z.ZwSumme into y orderby y.Max(z => z.ZwSumme) descending select y;

            if (grp.Count() > 1)
            {
                foreach (var bonByBereich in grp)
                {
                    bool bSum = false;
                    long sum = 0;
                    bonByBereich.OrderBy(z => z.zahlArt).ThenBy(z => z.Text).ToList().ForEach((b) => {
                        bonBuff.AddLine((b.ZwSumme > 0 ? string.Format("{0} ", b.ZwSumme) : " ") + b.Text, helper.Ziff2Komm(b.Betrag, ',')+bonBuff.E, true);
                        sum += b.Betrag;
                        if (b.ZwSumme > 0) bSum = true;
                    });
                    // A subtotal appears only for a group with a positive ZwSumme and more than
                    // one entry; a one-entry group's row already shows its sum.
                    if(bSum && bonByBereich.Count() > 1)
                    {
                        bonBuff.AddSeparator(45);
                        bonBuff.AddLine("Zw. Summe", helper.Ziff2Komm(sum, ',')+bonBuff.E, true);
                        bonBuff.AddNewLine();
                    }
                }
            }
            else
            {
                // Single group: a plain list in the original order, where the third AddLine
                // argument is true only for BAR.
                foreach (ZahlArtItem z in tmpZahlArtList)
                    bonBuff.AddLine(" " + z.Text, helper.Ziff2Komm(z.Betrag, ',')+bonBuff.E, z.zahlArt == ZahlArt.BAR);
            }

            // The grand total appears only when more than one payment kind was listed.
            if (tmpZahlArtList.Count > 1)
            {
                bonBuff.AddSeparator(45);
                bonBuff.AddLine("Summe", helper.Ziff2Komm( sumZahlArt, ',')+bonBuff.E, true);
            }
            bonBuff.AddNewLine();
        }

        /// <summary>
        /// Bold subtotal between separators. An empty text falls back to "Zw Summe:". The two
        /// trailing spaces after the amount match the other total lines in this file.
        /// </summary>
        void DruckZwSumme(BonBuffer bonBuff, string strText, long zwSum)
        {
            if (string.IsNullOrEmpty(strText)) strText = "Zw Summe:";
            bonBuff.AddSeparator(45);
            bonBuff.Add(FETT_on);
            bonBuff.AddLine(strText, helper.Ziff2Komm(zwSum, ',') + bonBuff.E + "  ", false);
            bonBuff.Add(FETT_off);
            bonBuff.AddNewLine();
        }

        /// <summary>
        /// Bold heading line for a ZwText marker, between a separator and a blank line. An empty
        /// text falls back to "Zw Text:".
        /// </summary>
        void DruckZwText(BonBuffer bonBuff, string strText)
        {
            if (string.IsNullOrEmpty(strText)) strText = "Zw Text:";
            bonBuff.AddSeparator(45);
            bonBuff.Add(FETT_on);
            bonBuff.AddLine(strText, "", false);
            bonBuff.Add(FETT_off);
            bonBuff.AddNewLine();
        }

        /// <summary>
        /// With a discount (nRabatt nonzero), it first prints the full-price subtotal and the
        /// discount as a negative amount. The bold total takes nSumTraining for training receipts,
        /// else nSumHaus for Haus receipts, else nSumTotal. With sysNetto on, "Netto" is appended
        /// to the label with no space.
        /// </summary>
        void DruckBelegSumme(BonBuffer bonBuff, BelegSumme sum, bool bTraining, bool bHaus)
        {
            bonBuff.AddSeparator(61);

            if (sum.nRabatt != 0)
            {
                bonBuff.AddLine("Zw. Summe", helper.Ziff2Komm(sum.nSumVollPreis, ',') + bonBuff.E + "  ", false);
                bonBuff.AddLine(sum.strRabatt + "% Rabatt", helper.Ziff2Komm(0 - sum.nSumRabatt, ',') + bonBuff.E + "  ", false);
            }
            bonBuff.Add(FETT_on);
            bonBuff.AddLine("Beleg Summe" + (Globals.StammDaten.sysNetto ? "Netto" : ""),
                            helper.Ziff2Komm(bTraining ? sum.nSumTraining : bHaus ? sum.nSumHaus : sum.nSumTotal, ',') + bonBuff.E + "  ", false);
            bonBuff.Add(FETT_off);

            bonBuff.AddNewLine();
        }

        /// <summary>
        /// True for lines that are neither List nor BonEinzel lines and not IsZeile.
        /// </summary>
        public static bool SkipBon(Bon bon)
        {
            return (bon.ZeileArt != Bon.Zeile.List && bon.IsZeile == false && bon.ZeileArt != Bon.Zeile.BonEinzel);
        }

        /// <summary>
        /// Renders one receipt list for printer nDru. With bFile true it builds the log-file
        /// variant: a print-date header, no LADE and no cut, and a closing separator. It returns
        /// early for a lone text line, for "Keine Daten", for Null/Start/RegKassa/RegSig receipts
        /// and for list prints. Otherwise the order is: header, RKSV item lines and total,
        /// RKSV-free lines, TextMono lines, taxes, payments, change, signature QR, footer, cut.
        /// </summary>
        public BonBuffer GenerateRawBon(BonListe bonList, StammDrucker dru, int nDru, bool bFile)
        {
            BonBuffer bonBuff = new BonBuffer(dru, bFile);

            // druTyp comes from the BonBuffer created for this printer and bFile, not directly
            // from dru, so the control codes match the buffer's output type.
            bEuro = dru.printEUR; druTyp = bonBuff.druTyp; druFont = dru.druFont; nCodePage = dru.CodePage;

            bonBuff.Add(INIT);

            // bKeinBody (DRUCK_BON_KURZ) suppresses the item lines, the header separator and the
            // RKSV-free section. Totals, taxes and payments still print.
            bool bListe = false, bListePrint = false, bText = false, bLager = false, bLieferschein = false, bNurMono = false;
            bool bKeinBody = dru.DRUCK_BON_KURZ;

            // A line of bonArt Liste makes this a list print (bListePrint); a line of ZeileArt
            // List only marks the output as a list (bListe).
            if(bonList.Find((Bon bon) => { return bon.bonArt == Bon.BonArt.Liste; }) != null)
            {
                bListePrint = true;
                bListe = true;
            }

            if (bonList.Find((Bon bon) => { return (bon.ZeileArt == Bon.Zeile.List); }) != null) bListe = true;
            // bText is set by any Text-type receipt line that is not TextMono.
            if (bonList.Find((Bon bon) => { return (bon.bonArt == Bon.BonArt.Text && bon.ZeileArt != Bon.Zeile.TextMono); }) != null)
                bText = true;

            if (bonList.Find((Bon bon) => { return bon.bonArt == Bon.BonArt.Lager; }) != null) bLager = true;

            if (bonList.Find((Bon bon) => { return bon.bereich.art == BereichArt.Lieferschein; }) != null)
                bLieferschein = true;


            // bNurMono is true when every line is TextMono or ECR_TxId, and also for an empty
            // list. Header, totals, taxes and footer are then skipped and only the mono lines
            // print.
            if (bonList.Find((Bon b) => { return (!(b.ZeileArt == Bon.Zeile.TextMono || b.ZeileArt == Bon.Zeile.ECR_TxId)); }) == null)
                bNurMono = true;

            // For lists the Beleg gets -2 instead of nDru as its printer index. It supplies
            // headBon, endBon, sums, taxes and payments for everything below.
            Beleg bl = new Beleg(bListe ? -2 : nDru, Globals.StammDaten.sysNetto);
            bl.Add(bonList.Bons, ZahlArt.none, true);

            if (bFile)
            {
                bonBuff.AddLine("\nDruck-Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);
                bonBuff.AddSeparator(46);
            }

            // LADE is sent only for a real printer run of a normal receipt: not mono-only, not
            // stock, not a file and not a list, with BonLade enabled.
            if (bNurMono == false && bLager == false && bFile == false && bonBuff.dru.BonLade && !bListe && !bListePrint) bonBuff.Add(LADE);

            // A lone text line prints as a short slip: header, current date, optional Bediener,
            // the text at normal size, line feed and cut. The footer is never printed here.
            if (bText && bonList.Count == 1)
            {
                DruckBonHeader(bonBuff, false);
                Bon b = bonList[0];

                bonBuff.AddLine("Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);

                if (b.Bediener > 0)
                    bonBuff.AddHalbBreitLine("Bediener:", b.Bediener.ToString() + " - " + Globals.StammDaten.getStammKellnerDisplay(b.Bediener), false, false);


                // QUAT(1,1) sets normal size before the text.
                bonBuff.Add(ESCP.QUAT(druTyp, 1, 1));
                bonBuff.AddLine(b.Text);

                bonBuff.AddNewLine(bonBuff.dru.LineFeed + 1);
                if (bFile == false && bonBuff.dru.BonCut)
                {
                    if (bonBuff.dru.BonCutArt)
                        bonBuff.Add(CUT_full);
                    else
                        bonBuff.Add(CUT_part);
                }
                return bonBuff;
            }
            // First printable line of a kind that makes a real receipt: PLU, Sparte, Start, Null
            // or Text.
            Bon it = bonList.Find((Bon b) => { return (b.CanPrint(nDru) && (b.TPLU_RC || b.TSPA_RC || b.bonArt == Bon.BonArt.Start || b.bonArt == Bon.BonArt.Null || b.bonArt == Bon.BonArt.Text)); });
            // Without such a line, a slip reading "Keine Daten" is printed, so a job with nothing
            // printable still leaves paper evidence instead of nothing.
            if (bNurMono == false && it == null)
            {
                DruckBonHeader(bonBuff, false);
                bonBuff.AddLine("Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);
                bonBuff.AddNewLine(2);
                bonBuff.Add(ESCP.QUAT(druTyp, 1, 1));
                bonBuff.AddLine("Keine Daten");

                bonBuff.AddNewLine(bonBuff.dru.LineFeed + 1);
                if (bFile == false && bonBuff.dru.BonCut)
                {
                    if (bonBuff.dru.BonCutArt)
                        bonBuff.Add(CUT_full);
                    else
                        bonBuff.Add(CUT_part);
                }
                return bonBuff;
            }

            bool bLine = false;

            // bLine records whether any header content was printed; it later decides whether a
            // separator closes the header block.
            if (!bNurMono) bLine = DruckBonHeader(bonBuff, bText);

            if (bonList.Find((Bon b) => { return b.TRAIN_RC; }) != null)
            {
                bonBuff.Add(BREIT_on);
                bonBuff.AddLine(strTraining);
                bonBuff.Add(BREIT_off);
            }
            // The Storno banner switches to double size and back to QUAT(1,1), and to red and
            // back, before the newline, so only the banner text is affected. LEFT restores
            // alignment.
            if (bonList.Find((Bon b) => { return b.TSTOR_RC; }) != null)
            {
                bonBuff.Add(CENTER);
                bonBuff.Add(RED_on);
                bonBuff.Add(ESCP.QUAT(druTyp, 2, 2));
                bonBuff.Add(strStorno);
                bonBuff.Add(ESCP.QUAT(druTyp, 1, 1));
                bonBuff.Add(RED_off);
                bonBuff.AddNewLine();
                bonBuff.Add(LEFT);
            }

            if (!bNurMono && bl.headBon != null)
            {
                // The buffer name uses the BelegNummer, or the ReNummer when the BelegNummer is 0.
                bonBuff.setBonName(bl.headBon.BelegNummer != 0 ? bl.headBon.BelegNummer : bl.headBon.ReNummer);

                if (dru.BonDatum || bText)
                {
                    // A list print shows the current time; other receipts show the receipt's own
                    // date and time.
                    bonBuff.AddLine("Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", bListePrint ? DateTime.Now : bl.headBon.BelegDatumUhrzeit), false);
                    bLine = true;
                }
                if (bListe == false)
                {
                    // With both numbers present, a second line is printed from a copy of the head
                    // line whose BelegNummer is set to 0, and the original head line is left
                    // untouched.
                    if (dru.BonNummer && !bListePrint)
                    {
                        if (!string.IsNullOrEmpty(bl.headBon.strBelegTxt))
                        {
                            bonBuff.AddHalbBreitLine(bl.headBon.strBelegTxt + ":", bl.headBon.strBelegNum, false, false);
                            bLine = true;
                            if ((bl.headBon.BelegNummer > 0) && (bl.headBon.ReNummer > 0))
                            {
                                Bon bon = new Bon(bl.headBon);
                                bon.BelegNummer = 0;
                                bonBuff.AddHalbBreitLine(bon.strBelegTxt + ":", bon.strBelegNum, false, false);
                            }
                        }
                    }
                    else
                    {
                        bonBuff.Add(BREIT_on);
                        if (bl.headBon.TSTOR_RC) bonBuff.Add(RED_on);
                        bonBuff.AddLine(HeadBonArt(bl.headBon));
                        if (bl.headBon.TSTOR_RC) bonBuff.Add(RED_off);
                        bonBuff.Add(BREIT_off);
                    }
                }
                if (bListePrint)
                {
                    bonBuff.Add(BREIT_on);
                    bonBuff.AddLine(bl.headBon.bereich.Name + " Liste");
                    bonBuff.Add(BREIT_off);
                    bLine = true;
                }
                // Every head line sets bLine, even when its kind prints nothing under this
                // printer's settings. Adresse and Kunde lines print only when dru.Adresse is set
                // and their text is not empty, with continuation lines indented by four spaces.
                bonList.HeadBons().ForEach((Bon bonHead) => {
                    bLine = true;
                    if (bonHead.ZeileArt == Bon.Zeile.Head)
                    {
                        bonBuff.Add(ESCP.BREIT(druTyp, true));
                        bonBuff.AddSplitLine(bonHead.Text, "");
                        bonBuff.Add(ESCP.BREIT(druTyp, false));
                    }
                    else if (bonHead.ZeileArt == Bon.Zeile.Info)
                    {
                        // The match ignores case. Substring(10) drops the 9-character "Referenz:"
                        // plus one more character, so "Referenz: 4711" prints "4711" under the
                        // label.
                        if (bonHead.Text.StartsWith("Referenz:", StringComparison.InvariantCultureIgnoreCase))
                        {
                            bonBuff.AddNewLine();
                            bonBuff.AddHalbBreitLine("Referenz:", "", false, false);
                            bonBuff.AddSplitLine(bonHead.Text.Substring(10), "    ");
                        }
                        else
                            bonBuff.AddLine(bonHead.Text);
                    }
                    else if (bonHead.ZeileArt == Bon.Zeile.Adresse && dru.Adresse && bonHead.Text.Length > 0)
                    {
                        bonBuff.AddHalbBreitLine("Adr.:", "", false, false);
                        bonBuff.AddSplitLine(bonHead.arrTextLF, "    ");
                    }
                    else if (bonHead.ZeileArt == Bon.Zeile.Termin && dru.Termin)
                    {
                        bonBuff.AddHalbBreitLine("Termin:", bonHead.Text, false, false);
                    }
                    else if (bonHead.ZeileArt == Bon.Zeile.Kunde && dru.Adresse && bonHead.Text.Length > 0)
                    {
                        bonBuff.AddHalbBreitLine("Kunde:", "", false, false);
                        bonBuff.AddSplitLine(bonHead.arrTextLF, "    ");
                    }
                });


                // With no Kunde line, and PLU_KopfPlatzKunde set while KopfRechts is off, three
                // dotted placeholder lines are printed under each of "Kunde:" and "Adr.:".
                Bon bonAdress = bonList.Find((Bon b) => { return b.ZeileArt == Bon.Zeile.Kunde; });
                if (bonAdress == null && dru.PLU_KopfPlatzKunde && !dru.KopfRechts)
                {
                    string[] arrKunde = new string[3] {" .  .  .  .  .  .  .  .  .", " .  .  .  .  .  .  .  .  .", " .  .  .  .  .  .  .  .  ."};

                    bonBuff.AddLine("Kunde:", "", false);
                    bonBuff.AddSplitLine(arrKunde, "    ");
                    bonBuff.AddLine("Adr.:", "", false);
                    bonBuff.AddSplitLine(arrKunde, "    ");
                }


                // The Bereich is shown only on normal receipts with BereichNr enabled. A Bar
                // Bereich is shown only with a nonzero number, so the plain Bar Bereich is left
                // out.
                if (bLager == false && bListePrint == false && dru.BereichNr && !bl.headBon.bereich.IsEmpty)
                {
					if (!bl.headBon.bereich.IsBar || bl.headBon.bereich.nNum != 0)
					{
						// BereichNrGross prints the name centred at triple size, then returns to
						// normal size and LEFT.
						if (dru.BereichNrGross)
						{
							bonBuff.Add(CENTER);
							bonBuff.Add(ESCP.QUAT(druTyp, 3, 3));
							bonBuff.Add(bl.headBon.bereich.Name);
							bonBuff.Add(ESCP.QUAT(druTyp, 1, 1));
							bonBuff.AddNewLine();
							bonBuff.Add(LEFT);
						}
						else
							bonBuff.AddHalbBreitLine("Bereich:", bl.headBon.bereich.Name, false, true);
						bLine = true;
					}
                }
                // BedienerGross writes the number line through raw Add, so it pads Margin spaces
                // itself first. The name then prints centred at triple size.
                if (bListePrint == false && dru.BedienerNr && bl.headBon.Bediener > 0)
                {
                    if (dru.BedienerGross)
                    {
                        for (int i = 0; i < bonBuff.Margin; i++)
                            bonBuff.Add(" ");
                        bonBuff.Add($"Bediener: {bl.headBon.Bediener}\n");
                        bonBuff.Add(CENTER);
                        bonBuff.Add(ESCP.QUAT(druTyp, 3, 3));
                        bonBuff.Add(Globals.StammDaten.getStammKellnerDisplay(bl.headBon.Bediener));
                        bonBuff.Add(ESCP.QUAT(druTyp, 1, 1));
                        bonBuff.AddNewLine();
                        bonBuff.Add(LEFT);
                    }
                    else
                        bonBuff.AddHalbBreitLine("Bediener:", bl.headBon.Bediener.ToString() + " - " + Globals.StammDaten.getStammKellnerDisplay(bl.headBon.Bediener), false, true);
                    bLine = true;
                }

                // The closing separator needs printed header content and a visible body.
                if (bLine && !bKeinBody) bonBuff.AddSeparator(45);
            }
            // Plain Text lines printable on this printer, with "€" replaced by bonBuff.E so the
            // currency sign suits the printer setting.
            bonList.FindAll((Bon b) => { return (b.CanPrint(nDru) && b.ZeileArt == Bon.Zeile.Text); })?.ForEach((b) => {
                bonBuff.AddLine(b.Text.Replace("€", bonBuff.E), "", false);
            });

            bool bNullbon = false;

            // Null and Start receipts get a centred double-size title, with spaced-out text and
            // extra blank lines in the file variant. The line's own text is printed unless it
            // begins with "_R1-AT", and literal "\n" sequences in it show as "?".
            bonList.FindAll(b => { return (b.CanPrint(nDru) && (b.bonArt == Bon.BonArt.Null || b.bonArt == Bon.BonArt.Start)); }).ForEach((b) => {
                bNullbon = true;

                bonBuff.Add(CENTER);
                bonBuff.Add(ESCP.QUAT(druTyp, 2, 2));
                if (b.bonArt == Bon.BonArt.Null)
                    bonBuff.AddLine(bFile ? "\n\n" + b.NullBonText() + "\n\n" : "\n" + b.NullBonText() + "\n");
                else
                    bonBuff.AddLine(bFile ? "\n\nS t a r t   -   B e l e g\n\n" : "\nStart - Beleg\n");
                bonBuff.Add(ESCP.QUAT(druTyp, 1, 1));

                bonBuff.Add(LEFT);

                string str = b.Text;

                if (str.Length > 0 && !str.StartsWith("_R1-AT"))
                    bonBuff.AddSplitLine(str.Replace("\\n", "?"), "");

                bonBuff.AddNewLine(3);

                // A text beginning with "_R1-AT" is kept as the QR content. Otherwise the content
                // comes from b.QR, called with 0 when QR_Font is StammDrucker.QR and with
                // CODIERUNG.OHNE_CHECKSUMME when it is not.
                if(str.Length == 0 || !str.StartsWith("_R1-AT"))
                    str = b.QR(bonBuff.dru.QR_Font == StammDrucker.QR ? 0 : CODIERUNG.OHNE_CHECKSUMME);

                if (dru.QR_Code && str.Length > 0)
                {
                    bonBuff.AddHalbBreitLine("Kassen ID:", b.KassenID, false, false);

                    // Printers whose QR_Font is not StammDrucker.QR get the content as a text
                    // line; the others get a centred QR image at QR_Size2.
                    if (bonBuff.dru.QR_Font != StammDrucker.QR)
                        bonBuff.AddLine(str);
                    else if (bonBuff.dru.QR_Code)
                    {
                        bonBuff.Add(CENTER);
                        bonBuff.AddQR(str, dru.QR_Size2);
                    }
                }

                bonBuff.AddNewLine(dru.LineFeed + 1);
            });

            // Null/Start and RegKassa/RegSig receipts end here: no items, taxes or footer. The
            // printer variant cuts, and sends LADE only for Null/Start receipts.
            if (bNullbon || bonList.Find((Bon b) => { return (b.bonArt == Bon.BonArt.RegKassa || b.bonArt == Bon.BonArt.RegSig); }) != null)
            {
                if (bFile)
                    bonBuff.AddSeparator(46);
                else
                {
                    bonBuff.AddNewLine(bonBuff.dru.LineFeed + 1);
                    if (dru.BonCut)
                    {
                        if (dru.BonCutArt)
                            bonBuff.Add(CUT_full);
                        else
                            bonBuff.Add(CUT_part);
                    }
                    if (dru.BonLade && bNullbon) bonBuff.Add(LADE);
                }
                return bonBuff;
            }
            // List print: one row per Liste line. Closed entries (TOFFEN_RC false) show their
            // BelegNummer. Open ones show "*" plus the Bereich name when the Bereich has a Kel, is
            // not Bar and its StammBereich sets BEDIENER_EXTRA; otherwise they show the Bereich
            // number. The total follows, then the cut or the file separator.
            if (bListePrint)
            {
                long nSum = 0;
                bonList.FindAll((Bon b) => { return (b.CanPrint(nDru) && b.bonArt == Bon.BonArt.Liste); }).ForEach((b) => {
                    string strText = "";
                    if (b.TOFFEN_RC == false)
                        strText = b.BelegNummer.ToString();
                    else
                    {
                        if (b.bereich.HasKel && !b.bereich.IsBar)
                        {
                            StammBereich stmBer = Globals.StammDaten.getStammBereich(b.bereich.art);
                            if (stmBer != null ? stmBer.BEDIENER_EXTRA : false)
                                strText = "*" + b.bereich.Name;
                        }
                        if (string.IsNullOrEmpty(strText))
                            strText = b.bereich.nNum.ToString();
                    }
                    bonBuff.AddLine(string.Format("{0,-10} {1}", b.Text, strText), helper.Ziff2Komm(b.BetragGesamt, ',') + bonBuff.E + "  ", false);
                    nSum += b.BetragGesamt;
                });
                bonBuff.AddSeparator(45);
                bonBuff.Add(FETT_on);
                bonBuff.AddLine("Summe:", helper.Ziff2Komm(nSum, ',') + bonBuff.E + "  ", false);
                bonBuff.Add(FETT_off);
                bonBuff.AddNewLine();

                if (bFile)
                    bonBuff.AddSeparator(46);
                else
                {
                    bonBuff.AddNewLine(bonBuff.dru.LineFeed + 1);
                    if (bonBuff.dru.BonCut)
                    {
                        if (bonBuff.dru.BonCutArt)
                            bonBuff.Add(CUT_full);
                        else
                            bonBuff.Add(CUT_part);
                    }
                }
                return bonBuff;
            }
            long sumZwSumme = 0;
            bool bZwSumme = false;

            int nRKSVPositionen = 0;
            // Training and Haus flags select which BelegSumme figure is printed as the total.
            bool bTrain = bonList.Find((Bon b) => { return b.TRAIN_RC; }) != null, 
                 bHaus  = bonList.Find((Bon b) => { return b.THAUS_RC;  }) != null;

            // RKSV positions are printable PLU, Sparte and Beilage lines and ZwSumme/ZwText
            // markers, excluding Gutschein and Kassa lines and lines flagged KEIN_RKSV_RC. They
            // are counted even when bKeinBody hides them, because the count later decides whether
            // totals, signature and QR appear.
            bonList.FindAll((Bon b) => { return (b.CanPrint(nDru) && b.ZeileArt != Bon.Zeile.Gutschein && b.ZeileArt != Bon.Zeile.Kassa && !b.KEIN_RKSV_RC && (b.TPLU_RC || b.TSPA_RC || b.TBEI_RC || b.ZeileArt == Bon.Zeile.ZwSumme || b.ZeileArt == Bon.Zeile.ZwText)); }).ForEach((b) => {
                nRKSVPositionen++;
                if (!bKeinBody)
                {
                    if (b.ZeileArt != Bon.Zeile.ZwSumme && b.ZeileArt != Bon.Zeile.ZwText)
                    {
                        DruckBonZeile(dru, bFile, bonBuff, b);
                        sumZwSumme += b.BetragGesamt;
                    }
                    else
                    {
                        // A ZwSumme marker prints the running sum only when it is positive, then
                        // resets it. Example: items 300 and 200, then a marker, then item 100:
                        // "500" prints at the marker and "100" after the loop. Without any marker
                        // no subtotal prints at all.
                        if (b.ZeileArt == Bon.Zeile.ZwSumme && sumZwSumme > 0)
                        {
                            if (dru.BonSumme)
                                DruckZwSumme(bonBuff, b.Text, sumZwSumme);
                            bZwSumme = true;
                            sumZwSumme = 0;
                        }
                        else if (b.ZeileArt == Bon.Zeile.ZwText)
                            DruckZwText(bonBuff, b.Text);
                    }
                }
            });


            // The trailing subtotal appears only if at least one marker printed earlier, so a
            // single block without markers is not subtotalled twice. The non-short-circuit & gives
            // the same result as && here.
            if (!bKeinBody & bZwSumme && sumZwSumme > 0 && dru.BonSumme) DruckZwSumme(bonBuff, "", sumZwSumme);

            // The sum and flag are reset so the RKSV-free section keeps its own subtotals.
            int nNonKSVBons = 0;

            sumZwSumme = 0;
            bZwSumme = false;

            if (!bNurMono && !bLager)
            {
                // Total of the RKSV positions only, from bl.SumRKSV; the RKSV-free lines get their
                // own total further down.
                if (nRKSVPositionen > 0 && dru.BonSumme) DruckBelegSumme(bonBuff, bl.SumRKSV, bTrain, bHaus);

				if (!bKeinBody)
					{

                // RKSV-free lines are KEIN_RKSV_RC lines of the item or marker kinds, plus every
                // Gutschein and Kassa line. This count does not check CanPrint, unlike the RKSV
                // filter.
                nNonKSVBons = (bonList.FindAll((Bon b) => { return (b.KEIN_RKSV_RC && (b.TPLU_RC || b.TSPA_RC || b.TBEI_RC || b.ZeileArt == Bon.Zeile.ZwSumme || b.ZeileArt == Bon.Zeile.ZwText)) || (b.ZeileArt == Bon.Zeile.Gutschein || b.ZeileArt == Bon.Zeile.Kassa); }))?.Count ?? 0 ;

                // The section heading appears only when both kinds of lines exist, so a receipt
                // made only of RKSV-free lines starts without it.
                if (nNonKSVBons > 0 && nRKSVPositionen > 0 && dru.BonSumme)
                {
                    bonBuff.AddNewLine();
                    bonBuff.AddLine("RKSV freie Positionen:");
                    bonBuff.AddSeparator(45);
                }


                bonList.FindAll((Bon b) => {
                    return ((b.KEIN_RKSV_RC &&
                            (b.TPLU_RC || b.TSPA_RC || b.TBEI_RC || b.ZeileArt == Bon.Zeile.ZwSumme || b.ZeileArt == Bon.Zeile.ZwText)) ||
                              (b.ZeileArt == Bon.Zeile.Gutschein || b.ZeileArt == Bon.Zeile.Kassa)
                           );
                }).ForEach((b) => {
                    if (b.ZeileArt == Bon.Zeile.ZwSumme)
                    {
                        if (sumZwSumme > 0)
                        {
                            if (dru.BonSumme)
                                DruckZwSumme(bonBuff, b.Text, sumZwSumme);
                            bZwSumme = true;
                            sumZwSumme = 0;
                        }
                    }
                    else if (b.ZeileArt == Bon.Zeile.ZwText)
                    {
                        DruckZwText(bonBuff, b.Text);
                    }
                    else if (b.ZeileArt == Bon.Zeile.Text)
                    {
                        // IndexOf > 0 means a "<" at index 0 does not count. Such text is printed
                        // as a centred QR code of the whole text instead of as words.
                        if (b.Text.IndexOf('<') > 0)
                        {
                            bonBuff.AddNewLine();
                            bonBuff.Add(CENTER);
                            bonBuff.AddQR(b.Text, dru.QR_Size);
                            bonBuff.AddNewLine();
                        }
                        else
                        {
                            bonBuff.Add(LEFT);
                            bonBuff.AddSplitLine(b.Text.Replace("€", bonBuff.E), "");
                        }
                    }
                    else if (b.ZeileArt == Bon.Zeile.Gutschein || b.ZeileArt == Bon.Zeile.Kassa)
                    {
                        sumZwSumme += b.BetragGesamt;
                        // GUTSCHEIN_GROSS prints the voucher centred and wide. For text containing
                        // "<", the part left of "<" is printed, prefixed with "Stk * " when Stk >
                        // 1. Then the part helper.strBetween returns for the "<>" delimiters, cut
                        // again at "/", is printed in angle brackets. The amount uses a literal
                        // "€" or " EUR" per printEUR instead of bonBuff.E.
                        if (dru.GUTSCHEIN_GROSS)
                        {
                            bonBuff.Add(CENTER);
                            bonBuff.Add(BREIT_on);
                            bonBuff.AddNewLine(2);
                            if (b.Text.IndexOf('<') > 0)
                            {
                                string s = helper.strBetween(b.Text, "<", helper.BETWEEN.Left);
                                if (b.Stk > 1) s = b.strStk + " * " + s;
                                bonBuff.AddSplitLine(s.Replace("€", bonBuff.E), "");

                                s = helper.strBetween(b.Text, "<>", helper.BETWEEN.Inner);
                                s = helper.strBetween(s, "/", helper.BETWEEN.Left);

                                if (!string.IsNullOrEmpty(s)) bonBuff.AddLine("<" + s + ">");
                            }
                            else
                            {
                                string s = b.Text.Replace("€", bonBuff.E);
                                if (b.Stk > 1) s = b.strStk + " * " + s;
                                bonBuff.AddSplitLine(s, "");
                            }
                            bonBuff.AddLine(helper.Ziff2Komm(b.BetragGesamt, ',') + (dru.printEUR ? "€" : " EUR"));
                            bonBuff.Add(BREIT_off);
                            bonBuff.AddNewLine();
                            bonBuff.Add(LEFT);
                        }
                        else
                            DruckBonZeile(dru, bFile, bonBuff, b);

                        // Independently of the large layout, GUTSCHEIN_QR adds a QR code of the
                        // full voucher text when it contains "<".
                        if (dru.GUTSCHEIN_QR && b.Text.IndexOf('<') > 0)
                        {
                            bonBuff.AddNewLine();
                            bonBuff.Add(CENTER);
                            bonBuff.AddQR(b.Text, dru.QR_Size2);
                            bonBuff.AddNewLine();
                            bonBuff.Add(LEFT);
                        }
                    }
                    else if (b.ZeileArt == Bon.Zeile.BonEinzel || b.ZeileArt == Bon.Zeile.Begruendung)
                    {
                            sumZwSumme += b.BetragGesamt;
                            DruckBonZeile(dru, bFile, bonBuff, b);
                    }
                    else
                    {
                        if (b.ZeileArt != Bon.Zeile.ZwText) sumZwSumme += b.BetragGesamt;
                        bonBuff.Add(LEFT);
                        bonBuff.AddSplitLine(b.Text.Replace("€", bonBuff.E), "");
                    }
                });

                // Closing subtotal for the RKSV-free section, with the same rule as the RKSV
                // block: only after an earlier marker printed.
                if (bZwSumme && sumZwSumme > 0 && dru.BonSumme) DruckZwSumme(bonBuff, "", sumZwSumme);

                if (nNonKSVBons > 0 && dru.BonSumme)
                {
                    // The RKSV-free total combines bl.SumUnBar and bl.SumSonstige in a new
                    // BelegSumme and prints through the same training/Haus selection.
                    BelegSumme sum = new BelegSumme(bl.SumUnBar);
                    sum.Add(bl.SumSonstige);
                    DruckBelegSumme(bonBuff, sum, bTrain, bHaus);
                }
				}
			}
			
			// TextMono lines go out through AddECR_Line, framed by blank lines only when there are
			// any. They print even for mono-only lists, which skip everything else.
			BonListe mono = bonList.FindAll((Bon b) => { return (b.CanPrint(nDru) && b.ZeileArt == Bon.Zeile.TextMono); });
			if ((mono?.Count ?? 0) > 0)
				bonBuff.AddNewLine();
			 
			bonList.FindAll((Bon b) => { return (b.CanPrint(nDru) && b.ZeileArt == Bon.Zeile.TextMono); })?.ForEach((b) => {
				bonBuff.AddECR_Line(b.Text);
			});
			
			 if ((mono?.Count ?? 0) > 0)
				bonBuff.AddNewLine();


            if (!bNurMono && !bLager)
            {
                // Delivery notes (Lieferschein) skip taxes, payments and change unless the printer
                // has LieferBetrag set.
                if (bLieferschein == false || bonBuff.dru.LieferBetrag)
                {
                    if (!bListe && !bListePrint && bonBuff.dru.BonSteuern)
                    {
                        // Cash taxes first, then invoice taxes; DruckSteuer prints nothing for an
                        // empty list.
                        DruckSteuer(bonBuff, bl.SteuernBar, null);
                        DruckSteuer(bonBuff, bl.SteuernRechnung, null);
                    }

                    // The overall total is printed only when both RKSV and RKSV-free lines exist,
                    // because otherwise the section total already equals it.
                    if (nRKSVPositionen > 0 && nNonKSVBons > 0)
                    {
                        if (dru.BonSumme || dru.Zahlungart)
                        {
                            bonBuff.Add(FETT_on);
                            bonBuff.AddLine("Summe gesamt", helper.Ziff2Komm(bl.nSumTotal, ',') + bonBuff.E+"  ", false);
                            bonBuff.Add(FETT_off);
                            bonBuff.AddNewLine();
                        }
                    }
                    // Payment lines are left out on Einzel printers and on lists. Entries with a
                    // nonzero amount are indented by 2 spaces and zero entries by 4, and the third
                    // AddLine argument is true only for nonzero amounts.
                    if (dru.Zahlungart && bl.ZahlArten.Count > 0 && !bonBuff.dru.Einzel && !bListe)
                    {
                        if (bl.ZahlArten.Count > 1) bonBuff.AddLine("Zahlungsarten");

                        bl.ZahlArten.ForEach((z) => { bonBuff.AddLine((z.Betrag != 0 ? "  " : "    ") + z.Text, helper.Ziff2Komm(z.Betrag, ',')+bonBuff.E, z.Betrag != 0); });

                        bonBuff.AddNewLine();
                    }
                    if (dru.BonSumme)
                    {
                        // Change block. Restwert shows nCashBack. Retour = Gegeben + CashBack -
                        // total + all non-cash payments. Example: total 1250, card 500, Gegeben
                        // 1000, no cashback: 1000 + 0 - 1250 + 500 = 250.
                        if (bl.nGegeben != 0 || bl.nCashBack != 0)
                        {
                            if (!bonBuff.dru.Einzel && !bListe)
                            {
                                if (bl.nCashBack != 0) bonBuff.AddLine("Restwert:", helper.Ziff2Komm(bl.nCashBack, ',') + bonBuff.E + "  ", false);
                                if (bl.nGegeben != 0)
                                {
                                    long sumOhneBar = 0;

                                    bl.ZahlArten.ForEach((z) => {
                                        if (z.zahlArt != ZahlArt.BAR)
                                            sumOhneBar += z.Betrag;
                                    });

                                    bonBuff.AddLine("Gegeben:", helper.Ziff2Komm(bl.nGegeben, ',') + bonBuff.E + "  ", false);
                                    bonBuff.AddLine("Retour:",  helper.Ziff2Komm(bl.nGegeben + bl.nCashBack - bl.nSumTotal + sumOhneBar, ',') + bonBuff.E + "  ", false);
                                }
                                bonBuff.AddNewLine();
                            }
                        }
                    }
                    // The signature block needs RKSV positions and an end line, and is skipped for
                    // lists and when QR_Code is off.
                    if (nRKSVPositionen > 0 && bl.endBon != null)
                    {
                        if (bListe == false)
                        {
                            if (dru.QR_Code)
                            {
                                // The stored signature is Base64, decoded here as UTF-8 text. A
                                // decoded text starting with "Sicher" is printed as a line, and an
                                // empty one leads to "Keine Signatur" instead of a QR code.
                                string sig = Encoding.UTF8.GetString(System.Convert.FromBase64String(bl.endBon.Base64Signatur));
                                if(sig.StartsWith("Sicher")) bonBuff.AddLine(sig);

                                bonBuff.AddHalbBreitLine("Kassen ID:", bl.endBon.KassenID, false, false);

                                if (sig.Length > 0)
                                {
                                    // QR content comes from endBon.QR with the same QR_Font choice
                                    // as on Null/Start receipts. Printers whose QR_Font is not
                                    // StammDrucker.QR print it as text.
                                    string strQR = bl.endBon.QR(bonBuff.dru.QR_Font == StammDrucker.QR ? 0 : CODIERUNG.OHNE_CHECKSUMME);

                                    if (strQR.Length > 0)
                                    {
                                        if (bonBuff.dru.QR_Font != StammDrucker.QR)
                                            bonBuff.AddLine(strQR);
                                        else if (bonBuff.dru.QR_Code)
                                        {
                                            bonBuff.Add(CENTER);
                                            bonBuff.AddQR(strQR, bonBuff.dru.QR_Size);
                                        }
                                    }
                                }
                                else
                                    bonBuff.AddLine("Keine Signatur", "", false);
                            }
						}
                    }
                    bonBuff.Add(LEFT);
                    // Voucher sales (nSumGutscheinVK nonzero) add a Begründung label followed by
                    // four blank lines when Zeile_Begruendung is set.
                    if (bl.nSumGutscheinVK != 0 && dru.Zeile_Begruendung)
                    {
                        bonBuff.AddNewLine(1);
                        bonBuff.AddLine("Begründung:");
                        bonBuff.AddNewLine(4);
                    }
                    // The signature line appears for voucher sales when Zeile_Unterschrift is set,
                    // and on every receipt when Unterschrift is set.
                    if ((bl.nSumGutscheinVK != 0 && dru.Zeile_Unterschrift) || dru.Unterschrift)
                    {
                        bonBuff.AddNewLine(4);
                        bonBuff.AddLine("Unterschrift:");
                        bonBuff.AddSeparator(46);
                    }
                }
            }
            // The footer is printed on normal receipts and delivery notes but not on plain lists.
            // The extra blank line after it appears only if a footer line is configured.
            if (!bNurMono && (bLieferschein || !bListe))
            {
                bonBuff.AddNewLine(1);
                if (dru.FootCenter) bonBuff.Add(dru.FootCenter ? CENTER : LEFT);
                bonBuff.AddSplitLine(dru.FootLine1, "");
                bonBuff.AddSplitLine(dru.FootLine2, "");
                bonBuff.AddSplitLine(dru.FootLine3, "");
                if (!string.IsNullOrEmpty(dru.FootLine1) || !string.IsNullOrEmpty(dru.FootLine2) || !string.IsNullOrEmpty(dru.FootLine3))
                    bonBuff.AddNewLine(1);
                bonBuff.Add(LEFT);
            }

            // The file variant ends with a separator instead of feed and cut, so consecutive
            // receipts stay apart in the log file.
            if (bFile)
                bonBuff.AddSeparator(46);
            else
            {
                bonBuff.AddNewLine(dru.LineFeed + 1);
                if (dru.BonCut)
                {
                    if (dru.BonCutArt)
                        bonBuff.Add(CUT_full);
                    else
                        bonBuff.Add(CUT_part);
                }
            }
            return bonBuff;
        }

        /// <summary>
        /// Whether the unit-price column is shown for a line. It needs BonEinzelPreis, and is off
        /// for non-tender Beilage, Sparte and ZwText lines, for stock lists and for delivery notes
        /// without LieferBetrag.
        /// </summary>
        public static bool IsEprs(StammDrucker dru, Bon bon)
        {
            if (dru.BonEinzelPreis == false) return false;
            if (!bon.TENDER_RC && (bon.TBEI_RC || bon.TSPA_RC || bon.ZeileArt == Bon.Zeile.ZwText)) return false;
            if (bon.bonArt == Bon.BonArt.Lager) return false;
            if (bon.bonArt == Bon.BonArt.Lieferschein && dru.LieferBetrag == false) return false;
            return true;
        }
        /// <summary>
        /// Whether the line amount is shown. The rules match IsEprs, except that Sparte lines keep
        /// their amount.
        /// </summary>
        public static bool IsSum(StammDrucker dru, Bon bon)
        {
            if (dru.BonZeileSumme == false) return false;
            if (!bon.TENDER_RC && (bon.TBEI_RC || bon.ZeileArt == Bon.Zeile.ZwText)) return false;
            if (bon.bonArt == Bon.BonArt.Lager) return false;
            if (bon.bonArt == Bon.BonArt.Lieferschein && dru.LieferBetrag == false) return false;
            return true;
        }
        /// <summary>
        /// Whether taxes apply. It needs BonSteuern and is off for stock lists and for delivery
        /// notes without LieferBetrag.
        /// </summary>
        public static bool IsSte(StammDrucker dru, Bon bon)
        {
            if (dru.BonSteuern == false) return false;
            if (bon.bonArt == Bon.BonArt.Lager) return false;
            if (bon.bonArt == Bon.BonArt.Lieferschein && dru.LieferBetrag == false) return false;
            return true;
        }

        /// <summary>
        /// Whether end totals apply. It needs BonSumme, under the same stock and delivery-note
        /// exclusions.
        /// </summary>
        public static bool IsEndSum(StammDrucker dru, Bon bon)
        {
            if (dru.BonSumme == false) return false;
            if (bon.bonArt == Bon.BonArt.Lager) return false;
            if (bon.bonArt == Bon.BonArt.Lieferschein && dru.LieferBetrag == false) return false;
            return true;
        }

        /// <summary>
        /// Word-wraps lines to nWidth, with the first input line shortened by nOff. The test is
        /// strict "&lt;", so output lines hold at most width-1 characters. Example: width 10, "aaa
        /// bbbb cccccc" becomes "aaa bbbb" and "cccccc".
        /// </summary>
        public static string[] reSplit(string[] str, int nOff, int nWidth)
        {
            List<string> newStr = new List<string>();

            for (int i = 0; i < str.Length; i++)
            {
                int nBreite = nWidth;
                if (i == 0) nBreite -= nOff;
                // Lines already short enough are kept trimmed and not re-wrapped.
                if (str[i].Trim().Length < nBreite)
                {
                    newStr.Add(str[i].Trim());
                    continue;
                }
                string tmp = "";

                string[] parts = str[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                for (int j = 0; j < parts.Length; j++)
                {
                    if (tmp.Length + 1 + parts[j].Length < nBreite)
                        tmp += " " + parts[j];
                    else
                    {

                        // A word too long for a line of its own fills the rest of the current line
                        // and carries its remainder. Example: width 6, "ab cdefghij": nRest =
                        // 6-3-1 = 2 gives "ab cd", and the remainder "efghij" is split at the end
                        // into "efghi" and "j".
                        if (parts[j].Trim().Length < nBreite)
                        {
                            newStr.Add(tmp.Trim());
                            tmp = parts[j];
                        }
                        else
                        {
                            int nRest = nBreite - tmp.Length - 1;
                            newStr.Add((tmp + " " + parts[j].Substring(0, nRest)).Trim());
                            tmp = parts[j].Substring(nRest);
                        }
                        // After the first break, later output lines get the full width, without
                        // the first-line offset.
                        nBreite = nWidth;
                    }
                }
                if (tmp.Trim().Length > 0)
                {
                    if (tmp.Trim().Length < nBreite)
                    {
                        newStr.Add(tmp.Trim());
                    }
                    else
                    {
                        int nRest = nBreite - 1;
                        newStr.Add(tmp.Substring(0, nRest).Trim());
                        newStr.Add(tmp.Substring(nRest));
                    }
                }
            }
            return newStr.ToArray();
        }

        /// <summary>
        /// Renders one item line. The name, quantity prefix, PLU number, unit price and amount
        /// share Breite, and the line switches to a multi-line layout when the name does not fit.
        /// </summary>
        void DruckBonZeile(StammDrucker dru, bool bFile, BonBuffer bonBuff, Bon bon)
        {
            bool bNetto = Globals.StammDaten.sysNetto;
            bool bEprs = IsEprs(dru, bon);
            bool bSum = IsSum(dru, bon);

            bool bZweiZeile = dru.print2zeilen;

            string strFirst = "";
            string strSecond = "";

            string[] strLines = bon.arrText;

            // PLU_ersteZeile keeps only the first part of the split text; AddBarcode adds the
            // barcode as an extra name line.
            if (dru.PLU_ersteZeile)
            {
                string[] p = helper.Split(bon.Text, true);
                strLines = new string[] { p[0] };
            }
            if(dru.AddBarcode && !string.IsNullOrEmpty(bon.Barcode))
            {
                List<string> strList = strLines.ToList();
                strList.Add(bon.Barcode);

                strLines = strList.ToArray();
            }

            // Round trip through Windows-1252: characters that code page cannot hold become "?"
            // and are then removed, together with any "?" already in the text.
            for(int i = 0; i <strLines.Length; i++)
            {
                byte[] bytes = Encoding.GetEncoding("Windows-1252").GetBytes(strLines[i]);

                strLines[i] = Encoding.GetEncoding("Windows-1252").GetString(bytes,0, bytes.Length);
                strLines[i] = strLines[i].Replace("?", "");
            }

            // A name with more than one line always uses the two-line layout.
            if (strLines.Length > 1) bZweiZeile = true;

            string text = "";
            string summe = "";

            bool bLarge = false, bKN2 = false;

            // Large-name flags come from the PLU, Sparte or Beilage master record and apply only
            // to printer output. A Beilage with PL_KEIN_STK replaces the quantity with blanks.
            if (bon.TPLU_RC && bFile == false)
            {
                StammPLU stmPLU = Globals.StammDaten.getStammPLU(bon.Plu, false, true);
                bLarge = stmPLU != null ? stmPLU.PL_NAME_GROSS : false;
            }

            if (bon.TSPA_RC && bFile == false)
            {
                StammSparte stmSpa = Globals.StammDaten.getStammSparte(bon.Sparte, false);
                bLarge = stmSpa != null ? stmSpa.SP_NAME_GROSS : false;
            }

            if (bon.TBEI_RC)
            {
                StammBeilage stmBei = Globals.StammDaten.getStammBeilage(bon.Plu - 1, false);
                if (bFile == false)
                    bLarge = stmBei != null ? stmBei.PL_NAME_GROSS : false;
                bKN2 = stmBei != null ? stmBei.PL_KEIN_STK : false;
            }

            // Per-piece Einzel tickets omit the quantity prefix entirely. With PL_STK3KOM the
            // quantity is not padded; otherwise it is right-aligned in 3. Example: quantity "2"
            // and no unit gives "  2 * ".
            if (!dru.Einzel || (dru.Einzel && !dru.EinzelPerStk))
                if (bon.TPLU_RC || bon.TSPA_RC || bon.TBEI_RC)
                {
                    if (bKN2)
                        strFirst = "   ";
                    else if (bon.TPLU_RC || bon.TBEI_RC)
                    {
                        if (bon.PL_STK3KOM)
                            strFirst = bon.strStk + " " + (bon.TEINHEIT_RC ? bon.Einheit : "*") + " ";
                        else
                            strFirst = string.Format("{0,3} {1} ", bon.strStk, bon.TEINHEIT_RC ? bon.Einheit : "*");
                    }
                    else
                        strFirst = "   ";
                }

            if (bSum)
            {
                char tc;

                // The tax letter is 'A' plus mwstTyp, so mwstTyp 1 gives 'B'. It becomes a space
                // when taxes are not printed, so the column width stays the same.
                if(dru.BonSteuern == false)
                    tc = (char) 32; // space
                else
                    tc = (char)(65 + (int)bon.mwstTyp);

                // Discounted lines show the full price here; the discount follows on its own line
                // below.
                long betrag = (bon.Rabatt > 0 ? bon.BetragVoll(bNetto) : bon.Betrag(bNetto));

                if(dru.BonEinzelPreis)
                    summe = string.Format("{0,10} {1}", helper.Ziff2Komm(betrag, ',') + bonBuff.E, tc);
                else
                    summe = string.Format("{0} {1}", helper.Ziff2Komm(betrag, ',') + bonBuff.E, tc);
            }

            // Six columns are held for the quantity prefix, and none on per-piece tickets.
            int nStp = 6;
            if (dru.Einzel && dru.EinzelPerStk)
                nStp = 0;

            // Columns taken by everything but the name: 6 + 4 for the PLU number + 7 for the unit
            // price + the amount. Example: Breite 42 with unit price and a 12-character amount
            // leaves 42-25 = 17 columns, so a 20-character name wraps when print2zeilenAuto is
            // set; it also wraps whenever fewer than 5 columns remain.
            int nFirstAbmes = nStp + (dru.BonPluNummer ? 4 : 0) + (bEprs ? 7 : 0) + (bSum ? summe.Length : 0);
            int nFirstZeile = dru.BonNameBreit && bFile == false ? strLines[0].Length * 2 : strLines[0].Length;

            if ((bonBuff.Breite - nFirstAbmes) < nFirstZeile)
                if (dru.print2zeilenAuto || (bonBuff.Breite - nFirstAbmes) < 5)
                    bZweiZeile = true;

            if (dru.BonPluNummer)
                strSecond = string.Format("{0,4} ", bon.TPLU_RC || bon.TBEI_RC ? bon.Plu.ToString() : bon.TSPA_RC ? bon.Sparte.ToString() : " ");

            // Only PLU lines get a unit price, as VollEPreis shown net or gross per sysNetto.
            if (bEprs) text = bon.TPLU_RC ? helper.Ziff2Komm(bNetto ? bon.Netto(bon.VollEPreis) : bon.Brutto(bon.VollEPreis), ',') + bonBuff.E : "";

            if (bZweiZeile)
            {
                // In the two-line layout the name gets Breite minus the prefix reserve. nOff is
                // the prefix length beyond the 6-column indent of continuation lines, and both
                // values are halved for wide names.
                int maxZeile = bonBuff.Breite - nStp;

                int nOff = strSecond.Length + strFirst.Length - (dru.Einzel && dru.EinzelPerStk ? 0 : 6);

                if (dru.BonNameBreit && bFile == false)
                { maxZeile /= 2; nOff /= 2; }

                strLines = reSplit(strLines, nOff, maxZeile);

                for (int i = 0; i < strLines.Length; i++)
                {
                    // Each wrapped line is cut to fit; the first one also leaves room for the PLU
                    // number.
                    int off = (i == 0 ? strSecond : "").Length;
                    if (off + strLines[i].Length > maxZeile)
                        strLines[i] = strLines[i].Substring(0, maxZeile - off);
                }
            }
            else
            {
                // In the single-line layout the name gets whatever the prefix, unit price and
                // amount leave, halved for wide printing.
                int nAnz = bonBuff.Breite - strFirst.Length - strSecond.Length - text.Length - summe.Length;
                if (dru.BonNameBreit && bFile == false)
                    nAnz /= 2;

                if (strLines[0].Length > nAnz) strLines[0] = strLines[0].Substring(0, nAnz);
            }


            for (int i = 0; i < strLines.Length; i++)
            {
                strLines[i] = strLines[i].Replace("€", bonBuff.E);
            }

            if (bZweiZeile)
            {
                for (int i = 0; i < strLines.Length; i++)
                {
                    // The first row carries the prefixes, in bold for Beilage and Tender lines.
                    // Continuation rows are indented 6 spaces, or not at all on per-piece tickets.
                    if (i == 0)
                    {
                        if (bon.TBEI_RC || bon.TENDER_RC) bonBuff.Add(FETT_on);
                        bonBuff.Add(strFirst);
                        bonBuff.Add(strSecond);
                        if (bon.TBEI_RC || bon.TENDER_RC) bonBuff.Add(FETT_off);
                    }
                    else
                        bonBuff.Add(dru.Einzel && dru.EinzelPerStk ? "" : "      ");

                    if (bon.TBEI_RC || bon.TENDER_RC) bonBuff.Add(RED_on);
                    if (dru.BonNameBreit && bFile == false)
                    {
                        bonBuff.Add(BREIT_on);
                        bonBuff.Add(strLines[i]);
                        bonBuff.Add(BREIT_off);
                    }
                    else
                        bonBuff.Add(strLines[i]);

                    if (bon.TBEI_RC || bon.TENDER_RC) bonBuff.Add(RED_off);

                    bonBuff.AddNewLine();
                }

                // The figures go on a line of their own below the name, except for Beilage lines,
                // which show none.
                if (bon.TBEI_RC == false && (bEprs || bSum))
                    bonBuff.AddLine(((dru.Einzel && dru.EinzelPerStk) ? "" : "      ") + text, summe, false);
            }
            else
            {
                int nAbmes = strFirst.Length + strSecond.Length;
                // The single-line layout writes raw parts, so it adds the left margin itself.
                bonBuff.AddChars(bonBuff.Margin, ' ');
                if ((dru.BonNameBreit || bLarge) && bFile == false)
                {

                    bonBuff.Add(FETT_on); bonBuff.Add(strFirst); bonBuff.Add(strSecond); bonBuff.Add(FETT_off);

                    if(bLarge)
                        bonBuff.Add(ESCP.QUAT(druTyp, 2, 2));
                    else
                        bonBuff.Add(BREIT_on);
                    bonBuff.Add(strLines[0]);
                    if (bLarge)
                        bonBuff.Add(ESCP.QUAT(druTyp, 1, 1));
                    else
                        bonBuff.Add(BREIT_off);
                    // Wide or large names count double toward the used width, because the padding
                    // below is measured in normal-width columns.
                    nAbmes += strLines[0].Length * 2;
                }
                else
                {
                    int nAnz = bonBuff.Breite - nAbmes - text.Length - summe.Length;
                    if (strLines[0].Length > nAnz) strLines[0] = strLines[0].Substring(0, nAnz);

                    bonBuff.Add(strFirst);
                    bonBuff.Add(strSecond);
                    if (bon.TBEI_RC || bon.TENDER_RC) bonBuff.Add(RED_on);
                    bonBuff.Add(strLines[0]);
                    if (bon.TBEI_RC || bon.TENDER_RC) bonBuff.Add(RED_off);
                    nAbmes += strLines[0].Length;
                }
                // Padding pushes the unit price and amount to the right edge. Beilage lines end
                // after the name.
                if (bon.TBEI_RC == false)
                {
                    bonBuff.AddChars(bonBuff.Breite - nAbmes - text.Length - summe.Length, ' ');
                    bonBuff.Add(text);
                    bonBuff.Add(summe);
                }
                bonBuff.AddNewLine();
            }

            // Discount row: the rate with a decimal comma when RABATT_KOMMA is set, else as a
            // whole number, and the discount amount from strRabattBetrag.
            if (bSum && bon.EINZEL_RABATT && bon.Rabatt > 0)
            {
                string strRabat = bon.RABATT_KOMMA ? helper.Ziff2Komm(bon.Rabatt, ',') : bon.Rabatt.ToString();

                bonBuff.AddLine(strRabat + "% Rabatt", bon.strRabattBetrag(bNetto) + bonBuff.E + "  ", false);
            }
        }

        /// <summary>
        /// One row of the receipt list: date and time (two-digit year at 42 columns or fewer), the
        /// text padded or cut to fill, then the amount and a 3-wide flag suffix. Example: Breite
        /// 42, a 6-character amount and suffix "S": 15 + 10 = 25 columns are used and the text gets
        /// 17.
        /// </summary>
        string strBonListZeile(int Breite, Bon bon, string strText, string strBetrag, string strZusatz)
        {
            string strTmp = string.Format(Breite <= 42 ? "{0:dd.MM.yy HH:mm} " : "{0:dd.MM.yyyy HH:mm} ", bon.BelegDatumUhrzeit);
            string strTmp2 = string.Format(" {0}{1,3}", strBetrag, strZusatz);

            int nAbmes = strTmp.Length + strTmp2.Length;

            if ((strText.Length + nAbmes) > Breite)
                strText = strText.Substring(0, Breite - nAbmes);

            // The pad width is built into the format string, for example "{1,-17}", so the text
            // always fills the gap exactly.
            return string.Format("{0}{1,-" + (Breite - nAbmes).ToString() + "}{2}", strTmp, strText, strTmp2);
        }

        /// <summary>
        /// Receipt list report. The file variant forces DruTyp.ANSI for its control codes. The
        /// first entry gives the title and the buffer name, and the column heading depends on the
        /// width. Training and Haus amounts get separate totals; Storno amounts stay in Summe and
        /// are shown again on their own line.
        /// </summary>
        public BonBuffer GenerateRawBonListe(BonListe bonList, StammDrucker dru, bool bFile = false)
        {
            BonBuffer bonBuff = new BonBuffer(dru, bFile);

            bEuro = dru.printEUR; druTyp = bFile ? DruTyp.ANSI : dru.druTyp; druFont = dru.druFont; nCodePage = dru.CodePage;

            bonBuff.Add(INIT);

            if (bFile)
            {
                bonBuff.AddLine("\nDruck-Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);
                bonBuff.AddSeparator(46);
            }
            if (bFile == false && bonBuff.dru.BonLade) bonBuff.Add(LADE);

            DruckBonHeader(bonBuff, false);
            bonBuff.AddNewLine();
            bonBuff.AddLine("Kassen ID: " + Globals.StammDaten.KassenID);
            bonBuff.AddLine("Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);

            long sumBar = 0;
            long sumStorno = 0;
            long sumHaus = 0;
            long sumTraining = 0;

            // A Filter line with a payment kind makes the rows show only that kind's share through
            // BetragZahlArt.
            Bon filter = bonList.Find((Bon b) => { return (b.ZeileArt == Bon.Zeile.Filter && (b.zahlArt != ZahlArt.none)); });
            ZahlArt filterZA = filter != null ? filter.zahlArt : ZahlArt.none;

            for (int i = 0; i < bonList.Count; i++)
            {
                Bon bon = bonList[i];

                if (i == 0)
                {
                    bonBuff.AddLine(bon.Text);
                    bonBuff.Name = bonBuff.PrFilePrefix(dru.Index, bon.Text);
                    bonBuff.AddNewLine();
                    if (bon.Bediener > 0)
                        bonBuff.AddLine("Bediener: " + bon.Bediener.ToString() + " - " + Globals.StammDaten.getStammKellnerDisplay(bon.Bediener));
                    if (bonBuff.Breite < 42) bonBuff.AddLine("Datum  Uhrzeit Beleg  Summe");
                    else if (bonBuff.Breite == 42) bonBuff.AddLine("Datum\tUhrzeit   Beleg Anz.\tSumme");
                    else bonBuff.AddLine("Datum\t Uhrzeit\t Beleg  Anz.", "Summe\t");

                    bonBuff.AddSeparator(45);
                    bonBuff.Add(FETT_on);

                    // All Filter lines are printed in bold under the heading, whatever their
                    // position in the list.
                    for (int j = 0; j < bonList.Count; j++)
                    {
                        Bon b = bonList[j];
                        if (b.ZeileArt == Bon.Zeile.Filter)
                        {
                            bonBuff.AddLine(b.Text);
                        }
                    }
                    bonBuff.Add(FETT_off);
                    // A Head entry at index 0 is the title only and gets no row of its own.
                    if (bon.ZeileArt == Bon.Zeile.Head) continue;
                }

                string strPrefix = "";

                if (bon.TRAIN_RC) strPrefix += "T";
                if (bon.TSTOR_RC) strPrefix += "S";
                if (bon.THAUS_RC) strPrefix += "H";
                // The Tag and Mon markers replace any T/S/H letters instead of adding to them.
                if (bon.bonArtTag) strPrefix = "Tag";
                if (bon.bonArtMon) strPrefix = "Mon";

                if (bon.ZeileArt != Bon.Zeile.Filter && bon.ZeileArt != Bon.Zeile.Head && bon.ZeileArt != Bon.Zeile.Info)
                {
                    if (bon.KEIN_RKSV_RC)
                    {
                        bonBuff.Add(FETT_on);
                        bonBuff.AddLine(strBonListZeile(bonBuff.Breite, bon, bon.Text.Replace('?', ' ').Replace("  ", " "), helper.Ziff2Komm(bon.BetragGesamt, ',') + bonBuff.E, strPrefix));
                        bonBuff.Add(FETT_off);
                    }
                    else if (bon.bonArt == Bon.BonArt.Start)
                        bonBuff.AddLine(strBonListZeile(bonBuff.Breite, bon, string.Format("{0,6}", bon.BelegNummer), "Start-Beleg", strPrefix));
                    else if (bon.bonArt == Bon.BonArt.Null)
                        bonBuff.AddLine(strBonListZeile(bonBuff.Breite, bon, string.Format("{0,6}", bon.BelegNummer), bon.Display, strPrefix));
                    else if (bon.bonArtAbr)
                        bonBuff.AddLine(strBonListZeile(bonBuff.Breite, bon, string.Format("{0,6}", (bon.BelegNummer > 0 ? bon.BelegNummer.ToString() : (bon.Bediener > 0 ? "Bed" + bon.Bediener.ToString() : ""))),
                                                        helper.Ziff2Komm(bon.BetragGesamt, ',') + bonBuff.E, strPrefix));
                    else
                    {
                        string strSum = helper.Ziff2Komm(filterZA == ZahlArt.none ? bon.BetragGesamt : bon.BetragZahlArt(filterZA), ',');
                        bonBuff.AddLine(strBonListZeile(bonBuff.Breite, bon, string.Format("{0,6}", bon.BelegNummer), strSum + bonBuff.E, strPrefix));

                    }

                    // Only Bar, ReLs and Liste entries count toward the totals. Storno entries are
                    // in sumBar and sumStorno both, and the Storno line prints 0 - sumStorno,
                    // flipping the sign.
                    if (bon.Bar || bon.ReLs || bon.bonArt == Bon.BonArt.Liste)
                    {
                        if (bon.TRAIN_RC)
                            sumTraining += bon.BetragGesamt;
                        else if (bon.THAUS_RC)
                            sumHaus += bon.BetragGesamt;
                        else
                        {
                            if (bon.TSTOR_RC)
                                sumStorno += bon.BetragGesamt;
                            sumBar += bon.BetragGesamt;
                        }
                    }
                }
            }

            bonBuff.AddSeparator(45);
            bonBuff.AddLine("Summe:", helper.Ziff2Komm(sumBar, ',') + bonBuff.E + "   ", false);
            bonBuff.AddLine("Storno:", helper.Ziff2Komm(0 - sumStorno, ',') + bonBuff.E + "   ", false);
            if (sumHaus > 0) bonBuff.AddLine("Haus:", helper.Ziff2Komm(sumHaus, ',') + bonBuff.E + "   ", false);
            if (sumTraining > 0) bonBuff.AddLine("Training:", helper.Ziff2Komm(sumTraining, ',') + bonBuff.E + "   ", false);

            bonBuff.AddNewLine(dru.LineFeed + 1);

            if (bFile)
                bonBuff.AddSeparator(46);
            else if (dru.BonCut)
            {
                if (dru.BonCutArt)
                    bonBuff.Add(CUT_full);
                else
                    bonBuff.Add(CUT_part);
            }

            return bonBuff;
        }

        /// <summary>
        /// Column headings per width class, and for stock reports, where the amount columns become
        /// Menge.
        /// </summary>
        void printUeberschrift(BonBuffer bonBuff, bool bLager)
        {
            if (bLager)
                bonBuff.AddLine(" PLU Name", "Menge   ");
            else if (bonBuff.Breite <= 42)
                bonBuff.AddLine("Stk  Name", "Summe   ");
            else if (bonBuff.Breite <= 48)
                bonBuff.AddLine(" PLU Name", "Stück\t Summe   ");
            else
                bonBuff.AddLine(" PLU Name", "Stück     Preis       Summe   ");

            bonBuff.AddSeparator(45);

        }

        /// <summary>
        /// Detail report. Rows are grouped by their training/Haus flags, and the flags of the first
        /// Zeile item set the first group. When the flags change, a subtotal labelled for the
        /// previous group prints and the heading repeats. If any item is a stock item (bLager),
        /// amounts are left out and no totals print.
        /// </summary>
        public BonBuffer GenerateRawDetail(List<DetailItem> bonList, StammDrucker dru, bool bFile = false)
        {
            BonBuffer bonBuff = new BonBuffer(dru, bFile);


            bEuro = dru.printEUR; druTyp = bonBuff.druTyp; druFont = dru.druFont; nCodePage = dru.CodePage;

            bonBuff.Add(INIT);

            bool bLager = bonList.Find((DetailItem d) => { return d.bLager; }) != null;
            bool bNetto = Globals.StammDaten.sysNetto;

            if (bFile)
            {
                bonBuff.AddLine("\nDruck-Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);
                bonBuff.AddSeparator(46);
            }

            DruckBonHeader(bonBuff, false);

            bonBuff.AddLine("Kassen ID: " + Globals.StammDaten.KassenID);
            bonBuff.AddLine("Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);

            // Each Head item prints as a title and sets the buffer name, so with several Head
            // items the last one names the buffer.
            bonList.FindAll(d => { return d.typ == DetailItem.Typ.Head; })?.ForEach(det => {
                bonBuff.Name = bonBuff.PrFilePrefix(dru.Index, det.Name.Replace('?', ' ').Replace("  ", " "));
                bonBuff.AddSplitLine(det.Name, "");
                bonBuff.AddNewLine();
            }
            );

            bonList.FindAll(d => { return d.typ == DetailItem.Typ.Filter; })?.ForEach(det => {
                bonBuff.AddLine(det.Name.Replace("/@", " ").Replace("\\n", " ").Replace('?', ' ').Replace("  ", " "));
            }
            );

            printUeberschrift(bonBuff, bLager);
            SteuerItemList steList = new SteuerItemList();
            bool bTraining = false, bHaus = false, bLine = false;

            long sumSumme = 0;
            long sumStorno = 0;
            long sumHaus = 0;
            long sumTraining = 0, sumZwSumme = 0;

            DetailItem di = bonList.Find((DetailItem d) => { return d.typ == DetailItem.Typ.Zeile; });
            if (di != null)
            {
                bTraining = di.TRAINING;
                bHaus = di.HAUS;
            }

            for (int i = 0; i < bonList.Count; i++)
            {
                DetailItem detail = bonList[i];


                if (detail.typ != DetailItem.Typ.Head && detail.typ != DetailItem.Typ.Filter)
                {
                    string strPrefix = "";

                    if (detail.TRAINING) strPrefix += "T";
                    if (detail.STORNO) strPrefix += "S";
                    if (detail.HAUS) strPrefix += "H";

                    if (bLager == false)
                    {
                        // Example: normal, normal, training. A "Zw.Summe:" line prints with the
                        // two normal amounts, then the training rows follow; at the end bLine
                        // causes a final "Training:" subtotal.
                        if (detail.TRAINING != bTraining || detail.HAUS != bHaus)
                        {
                            bonBuff.AddSeparator(45);
                            bonBuff.AddLine(bTraining && bHaus ? "Training Haus:" : bTraining ? "Training:" : bHaus ? "Haus:" : "Zw.Summe:",
                                helper.Ziff2Komm(sumZwSumme, ',') + bonBuff.E + "   ", false);
                            bTraining = detail.TRAINING;
                            bHaus = detail.HAUS;
                            sumZwSumme = 0;
                            bLine = true;
                            bonBuff.AddNewLine();
                            printUeberschrift(bonBuff, bLager);
                        }
                    }

                    string strStk = detail.strStk;
                    string strPlu = detail.PluNummer.ToString();
                    string strSum = (bLager ? "" : detail.strBetrag(bNetto) + bonBuff.E);
                    string strEpr = (bLager ? "" : detail.strEPreis(bNetto) + bonBuff.E);
                    // Names split into lines at "/@" and at literal "\n" sequences, and "?"
                    // becomes a space.
                    string[] str = detail.Name.Replace('?', ' ').Split(new string[] { "/@", "\\n" }, StringSplitOptions.RemoveEmptyEntries);

                    // Columns left for the name on the last line in each width class, after the
                    // number column (5) and the quantity, price, amount and flag widths. Earlier
                    // name lines are cut at Breite-6 instead.
                    int nAnz = bonBuff.Breite;
                    if (bonBuff.Breite <= 42) nAnz = bonBuff.Breite - 5 - strSum.Length - 1 - 3;
                    else if (bonBuff.Breite <= 48) nAnz = bonBuff.Breite - 5 - 1 - strStk.Length - 12 - 3;
                    else nAnz = bonBuff.Breite - 5 - 1 - strStk.Length - 10 - 12 - 3;

                    for (int j = 0; j < str.Length; j++)
                    {
                        // Continuation lines drop the quantity on narrow printers and the PLU
                        // number on wider ones, so those values appear once per item.
                        if (j != 0 && bonBuff.Breite <= 42) strStk = "";
                        if (j != 0 && bonBuff.Breite > 42) strPlu = "";

                        if ((j + 1) == str.Length)
                        {
                            // When the last name line is too long for the figures beside it, the
                            // name gets its own row and the figures go on the next one.
                            if (str[j].Length > nAnz)
                            {
                                if (str[j].Length > bonBuff.Breite - 6) str[j] = str[j].Substring(0, bonBuff.Breite - 6);
                                if (bLager == false)
                                {
                                    bonBuff.AddLine(string.Format("{0,4} {1}", bonBuff.Breite <= 42 ? strStk : strPlu, str[j]));
                                    if (bonBuff.Breite <= 42)
                                        bonBuff.AddLine("", string.Format("{0}{1,3}", strSum, strPrefix));
                                    else if (bonBuff.Breite <= 48)
                                        bonBuff.AddLine("", string.Format("{0}{1,12}{2,3}", strStk, strSum, strPrefix));
                                    else
                                        bonBuff.AddLine("", string.Format("{0}{1,10}{2,12}{3,3}", strStk, strEpr, strSum, strPrefix));
                                }
                                else
                                {
                                    bonBuff.AddLine(string.Format("{0,4} {1}", strPlu, str[j]));
                                    bonBuff.AddLine("", string.Format("{0}{1,3}", strStk, strPrefix));
                                }
                            }
                            else
                            {
                                if (bLager == false)
                                {
                                    if (bonBuff.Breite <= 42)
                                        bonBuff.AddLine(string.Format("{0,4} {1}", strStk, str[j]), strSum + string.Format( "{0,3}", strPrefix));
                                    else if (bonBuff.Breite <= 48)
                                        bonBuff.AddLine(string.Format("{0,4} {1}", strPlu, str[j]), string.Format("{0}{1,12}{2,3}", strStk, strSum, strPrefix));
                                    else
                                        bonBuff.AddLine(string.Format("{0,4} {1}", strPlu, str[j]), string.Format("{0}{1,10}{2,12}{3,3}", strStk, strEpr, strSum, strPrefix));
                                }
                                else
                                {
                                    bonBuff.AddLine(string.Format("{0,4} {1}", strPlu, str[j]), string.Format("{0}{1,3}", strStk, strPrefix));
                                }
                            }
                        }
                        else
                        {
                            if (str[j].Length > bonBuff.Breite - 6) str[j] = str[j].Substring(0, bonBuff.Breite - 6);
                            bonBuff.AddLine(string.Format("{0,4} {1}", bonBuff.Breite <= 42 ? strStk : strPlu, str[j]));
                        }
                    }

                    // Totals: training and Haus items are kept apart, and Storno items count both
                    // in Storno and in Summe. The Storno line prints the sum with no sign change,
                    // unlike the receipt list.
                    if (bLager == false)
                    {
                        long nSum = detail.Betrag(bNetto);
                        sumZwSumme += nSum;

                        if (detail.TRAINING) sumTraining += nSum;
                        else if (detail.HAUS) sumHaus += nSum;
                        else
                        {
                            if (detail.STORNO) sumStorno += nSum;
                            sumSumme += nSum;
                            // Non-training, non-Haus items also go into steList as SteuerItems
                            // built from their rate, type and PL_NETTO amount.
                            steList.AddItem(new SteuerItem(detail.MWST, detail.mwstTyp, detail.Betrag(detail.PL_NETTO), detail.PL_NETTO));
                        }
                    }
                }
            }

            if (bLager == false)
            {
                if (bLine)
                {
                    bonBuff.AddSeparator(45);
                    bonBuff.AddLine(bTraining && bHaus ? "Training Haus:" : bTraining ? "Training:" : bHaus ? "Haus:" : "Zw.Summe:", helper.Ziff2Komm(sumZwSumme, ',') + bonBuff.E + "   ", false);
                    bonBuff.AddNewLine();
                }
                bonBuff.AddSeparator(45);
                bonBuff.AddLine("Summe:", helper.Ziff2Komm(sumSumme, ',') + bonBuff.E + "   ", false);
                bonBuff.AddNewLine();
                bonBuff.AddLine("Storno:", helper.Ziff2Komm(sumStorno, ',') + bonBuff.E + "   ", false);
                bonBuff.AddLine("Haus:", helper.Ziff2Komm(sumHaus, ',') + bonBuff.E + "   ", false);
                bonBuff.AddLine("Training:", helper.Ziff2Komm(sumTraining, ',') + bonBuff.E + "   ", false);
            }
            bonBuff.AddNewLine(dru.LineFeed + 1);

            if (bFile)
                bonBuff.AddSeparator(46);
            else if (dru.BonCut)
            {
                if (dru.BonCutArt)
                    bonBuff.Add(CUT_full);
                else
                    bonBuff.Add(CUT_part);
            }

            return bonBuff;
        }
        
        /// <summary>
        /// Stock report. Each item prints its name lines (PLU right-aligned in 4 on the first, 5
        /// spaces of indent on the rest, cut to Breite) and then a row with start, in, out and end
        /// values. Those columns are 8 wide below 45 columns and 10 wide otherwise.
        /// </summary>
        public BonBuffer GenerateRawLager(List<LagerItem> bonList, StammDrucker dru, bool bFile = false)
        {
            BonBuffer bonBuff = new BonBuffer(dru, bFile);

            bEuro = dru.printEUR; druTyp = bonBuff.druTyp; druFont = dru.druFont; nCodePage = dru.CodePage;

            bonBuff.Add(INIT);

            if (bFile)
            {
                bonBuff.AddLine("\nDruck-Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);
                bonBuff.AddSeparator(46);
            }

            DruckBonHeader(bonBuff, false);

            bonBuff.AddLine("Kassen ID: " + Globals.StammDaten.KassenID);
            bonBuff.AddLine("Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);

            // Head items set the buffer name and print as titles; Filter items print with "/@",
            // literal "\n" and "?" turned into spaces and double spaces collapsed.
            bonList.FindAll(l => { return l.typ == LagerItem.Typ.Head; }).ForEach(h => {
                bonBuff.Name = bonBuff.PrFilePrefix(dru.Index, h.Name.Replace('?', ' ').Replace("  ", " "));
                bonBuff.AddSplitLine(h.Name, "");
                bonBuff.AddNewLine();
            });

            bonList.FindAll(l => { return l.typ == LagerItem.Typ.Filter; }).ForEach(f => {
                bonBuff.AddLine(f.Name.Replace("/@", " ").Replace("\\n", " ").Replace('?', ' ').Replace("  ", " "));
            });

            if (bonBuff.Breite <= 42)
            {
                bonBuff.AddLine(" Plu Name", "");
                bonBuff.AddLine("", "  Anfang  Zugang  Abgang  Endst.");
            }
            else
            {
                bonBuff.AddLine(" Plu Name", "");
                bonBuff.AddLine("", "   Anfang    Zugang    Abgang  Endstand");
            }

            bonBuff.AddSeparator(45);

            for (int i = 0; i < bonList.Count; i++)
            {
                LagerItem lager = bonList[i];

                if (lager.typ != LagerItem.Typ.Head && lager.typ != LagerItem.Typ.Filter)
                {
                    string strPlu = lager.PluNummer.ToString().PadLeft(4) + " ";
                    string[] str = lager.Name.Replace('?', ' ').Split(new string[] { "/@", "\\n" }, StringSplitOptions.RemoveEmptyEntries);

                    for (int j = 0; j < str.Length; j++)
                    {
                        string strZeile = (j == 0 ? strPlu : "     ");

                        strZeile += str[j];
                        if (strZeile.Length > bonBuff.Breite)
                            strZeile = strZeile.Substring(0, bonBuff.Breite);

                        bonBuff.AddLine(strZeile);
                    }

                    if(bonBuff.Breite < 45)
                        bonBuff.AddLine("", string.Format("{0,8}{1,8}{2,8}{3,8}", lager.strAnfang, lager.strZugang, lager.strAbgang, lager.strEndstand));
                    else
                        bonBuff.AddLine("", string.Format("{0,10}{1,10}{2,10}{3,10}", lager.strAnfang, lager.strZugang, lager.strAbgang, lager.strEndstand));
                    
                }
            }

            bonBuff.AddNewLine(dru.LineFeed + 1);

            if (bFile)
                bonBuff.AddSeparator(46);
            else if (dru.BonCut)
            {
                if (dru.BonCutArt)
                    bonBuff.Add(CUT_full);
                else
                    bonBuff.Add(CUT_part);
            }

            return bonBuff;
        }

        /// <summary>
        /// Bediener report: one row per Bediener with the number (blank when 0), the name, cash
        /// plus non-cash turnover and flags H/S/T. Training and Haus turnover get separate totals.
        /// Storno turnover stays in the cash and non-cash totals and also shows on its own line.
        /// </summary>
        public BonBuffer GenerateRawBediener(List<BedienerItem> bonList, StammDrucker dru, bool bFile = false)
        {
            BonBuffer bonBuff = new BonBuffer(dru, bFile);

            bEuro = dru.printEUR; druTyp = bonBuff.druTyp; druFont = dru.druFont; nCodePage = dru.CodePage;

            bonBuff.Add(INIT);

            if (bFile)
            {
                bonBuff.AddLine("\nDruck-Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);
                bonBuff.AddSeparator(46);
            }

            DruckBonHeader(bonBuff, false);

            bonBuff.AddLine("Kassen ID: " + Globals.StammDaten.KassenID);
            bonBuff.AddLine("Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);

            // The head item is found by comparing typ with DetailItem.Typ.Head. Its name, with
            // "Bediener_" in front, gives the buffer name.
            BedienerItem beli = bonList.Find((BedienerItem d) => { return d.typ == DetailItem.Typ.Head; });
            if (beli != null)
            {
                bonBuff.Name = bonBuff.PrFilePrefix(dru.Index, "Bediener_" + beli.Name);
                bonBuff.AddSplitLine(beli.Name, "");
                bonBuff.AddNewLine();
            }

            for (int i = 0; i < bonList.Count; i++)
            {
                beli = bonList[i];
               
                if (beli.typ == DetailItem.Typ.Filter)
                {
                    bonBuff.AddLine(beli.Name);
                }
            }

            bonBuff.AddLine("Nr.  Name", "Summe   ");
            bonBuff.AddSeparator(45);

            long sumBar = 0;
            long sumUnBar = 0;
            long sumHaus = 0;
            long sumTraining = 0;
            long sumStorno = 0;

            for (int i = 0; i < bonList.Count; i++)
            {
                string strZusatz = "";

                beli = bonList[i];
                if (beli.typ != DetailItem.Typ.Head && beli.typ != DetailItem.Typ.Filter)
                {
                    if (beli.KB_HAUS) strZusatz += "H";
                    if (beli.KB_STOR) strZusatz += "S";
                    if (beli.KB_TRAIN) strZusatz += "T";

                    bonBuff.AddLine(string.Format("{0,3} {1}", beli.nBediener > 0 ? beli.nBediener.ToString() : "", beli.Name), helper.Ziff2Komm(beli.BarUmsatz + beli.UnBarUmsatz, ',') + string.Format("{0,3}", strZusatz));

                    if (beli.KB_TRAIN) sumTraining    += beli.BarUmsatz + beli.UnBarUmsatz;
                    else if (beli.KB_HAUS) sumHaus    += beli.BarUmsatz + beli.UnBarUmsatz;
                    else
                    {
                        if (beli.KB_STOR) sumStorno   += beli.BarUmsatz + beli.UnBarUmsatz;
                        sumBar                        += beli.BarUmsatz;
                        sumUnBar                      += beli.UnBarUmsatz;
                    }
                }
            }

            bonBuff.AddSeparator(45);
            // The cash and non-cash split appears only when some non-cash turnover exists;
            // otherwise the single Summe line is enough.
            if (sumUnBar != 0)
            {
                bonBuff.AddLine("Summe BAR:", helper.Ziff2Komm(sumBar, ',') + bonBuff.E + "   ", false);
                bonBuff.AddLine("Summe UnBAR:", helper.Ziff2Komm(sumUnBar, ',') + bonBuff.E + "   ", false);
            }
            bonBuff.AddLine("Summe:", helper.Ziff2Komm(sumBar + sumUnBar, ',') + bonBuff.E + "   ", false);
            bonBuff.AddNewLine();
            bonBuff.AddLine("Storno:", helper.Ziff2Komm(sumStorno, ',') + bonBuff.E + "   ", false);
            bonBuff.AddLine("Haus:", helper.Ziff2Komm(sumHaus, ',') + bonBuff.E + "   ", false);
            bonBuff.AddLine("Training:", helper.Ziff2Komm(sumTraining, ',') + bonBuff.E + "   ", false);

            bonBuff.AddNewLine(dru.LineFeed + 1);

            if (bFile)
                bonBuff.AddSeparator(46);
            else if (dru.BonCut)
            {
                if (dru.BonCutArt)
                    bonBuff.Add(CUT_full);
                else
                    bonBuff.Add(CUT_part);
            }

            return bonBuff;
        }

        /// <summary>
        /// Sparte report. Its date comes from the BonEnde line when present, else the current time.
        /// It prints Sparte sales and other bookings with their totals, the Storno/Haus/Training
        /// totals, tax blocks per BarTyp, payments, single vouchers, the closing QR code and the
        /// mono text. The printer variant sends LADE both at the start and after the cut when
        /// BonLade is set.
        /// </summary>
        public BonBuffer GenerateRawSparte(BonListe bonList, StammDrucker dru, bool bFile = false)
        {
            BonBuffer bonBuff = new BonBuffer(dru, bFile);

            bEuro = dru.printEUR; druTyp = bonBuff.druTyp; druFont = dru.druFont; nCodePage = dru.CodePage;

            bonBuff.Add(INIT);

            if (bFile)
            {
                bonBuff.AddLine("\nDruck-Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", DateTime.Now), false);
                bonBuff.AddSeparator(46);
            }

            if (bFile == false && bonBuff.dru.BonLade) bonBuff.Add(LADE);

            Bon bonEnd = bonList.Find((Bon b) => { return b.ZeileArt == Bon.Zeile.BonEnde; });
            DruckBonHeader(bonBuff, false);

            bonBuff.AddNewLine();
            bonBuff.AddLine("Kassen ID: " + Globals.StammDaten.KassenID);
            bonBuff.AddLine("Datum:", string.Format("{0:dd.MM.yyyy HH:mm}", bonEnd != null ? bonEnd.BelegDatumUhrzeit : DateTime.Now), false);

            bonList.ForEach((b) => { if (b.ZeileArt == Bon.Zeile.Info) bonBuff.AddLine(b.Text); });

            bonList.FindAll((Bon b) => { return b.ZeileArt == Bon.Zeile.Head; })?.ForEach((b) => {
                bonBuff.Name = bonBuff.PrFilePrefix(dru.Index, b.Text);
                bonBuff.AddNewLine();
                bonBuff.Add(FETT_on);
                // Titles shorter than half the printer width are printed wide as well as bold.
                if (b.Text.Length < bonBuff.dru.Breite/2)
                    bonBuff.Add(BREIT_on);

                bonBuff.AddSplitLine(b.Text, "");

                bonBuff.Add(BREIT_off);
                bonBuff.Add(FETT_off);

                if (b.BelegNummer > 0)
                    bonBuff.AddHalbBreitLine("Beleg:", b.BelegNummer.ToString(), false, false);
                if (b.Bediener > 0)
                    bonBuff.AddHalbBreitLine("Bediener:", b.Bediener.ToString(), false, false);

                bonBuff.AddNewLine();
            });

            // Filter lines mentioning "Bediener" are left out when the line has a positive
            // Bediener.
            bonList.ForEach((Bon b) => { if(b.ZeileArt == Bon.Zeile.Filter) if(b.Bediener <= 0 || !b.Text.Contains("Bediener")) bonBuff.AddLine(b.Text); });

            SteuerItemList steList;
            ZahlArtItemList zaList, gut;

            // AbrSparte.prepareDruckZahlarten derives the tax list, the payment list and the
            // single-voucher list from the report lines, with dru.GutEinzelSpa passed in.
            AbrSparte.prepareDruckZahlarten(bonList, dru.GutEinzelSpa, out steList, out zaList, out gut);

            // Sparte rows are those with a Sparte from 0 to 239. They print ordered by Sparte,
            // followed by the bold SUMVERKAUF total.
            if ((bonList.FindAll((Bon b) => { return (b.Sparte >= 0 && b.Sparte < 240 && b.ZeileArt == Bon.Zeile.SpaZeile);})?.Count??0) > 0)
            {
                DruckSparteHead(bonBuff);
                BonListe spaBons = bonList.FindAll((Bon b) => { return (b.Sparte >= 0 && b.Sparte < 240 && b.ZeileArt == Bon.Zeile.SpaZeile); });

                if (spaBons != null)
                    spaBons.Bons.OrderBy((Bon b) => { return b.Sparte; }).ToList().ForEach((b) => { DruckSparteZeile(bonBuff, b); });

                DruckSparteSumme(bonBuff, bonList, Stamm.SPA.SUMVERKAUF, true, true);
                bonBuff.AddNewLine();
            }

            // Other bookings are SpaKassa rows in the same Sparte range. They print under their
            // own heading with the SUMKASS total and then the ENDSUM total.
            BonListe kassBons = bonList.FindAll((Bon b) => {
                return ((b.Sparte >= 0 && b.Sparte < 240) && (b.ZeileArt == Bon.Zeile.SpaKassa));});

            if (kassBons.Count > 0)
            {
                bonBuff.AddNewLine();
                bonBuff.Add(FETT_on);
                bonBuff.AddLine("Sonstige Buchungen");
                bonBuff.Add(FETT_off);
                DruckSparteHead(bonBuff);

                kassBons.Bons.OrderBy((Bon b) => { return b.Sparte; }).ToList().ForEach((b) => { DruckSparteZeile(bonBuff, b); });

                DruckSparteSumme(bonBuff, bonList, Stamm.SPA.SUMKASS, true, true);
                bonBuff.AddNewLine();

                DruckSparteSumme(bonBuff, bonList, Stamm.SPA.ENDSUM, false, true);
                bonBuff.AddNewLine();
            }

            DruckSparteSumme(bonBuff, bonList, Stamm.SPA.STORNO, false, false);
            DruckSparteSumme(bonBuff, bonList, Stamm.SPA.HAUS, false, false);
            DruckSparteSumme(bonBuff, bonList, Stamm.SPA.TRAINING, false, false);

            SteuerItemList steuerList = new SteuerItemList();

            // Tax items are split into cash, invoice, other and delivery-note blocks, each ordered
            // by type and rate. A block prints only when it has items, and DruckSteuer sorts each
            // block again in place.
            steList.FindAll(b => { return b.barTyp == BarTyp.BAR; }).OrderBy(b => { return b.Typ; }).ThenBy(b => { return b.MWST; }).ToList().ForEach((b) => { steuerList.Add(b); });
            if (steuerList.Count > 0)
            {
                bonBuff.AddNewLine();
                bonBuff.AddLine("Barverkauf");
                DruckSteuer(bonBuff, steuerList, null);
            }

            steuerList.Clear();
            steList.FindAll(b => { return b.barTyp == BarTyp.UNBAR; }).OrderBy(b => { return b.Typ; }).ThenBy(b => { return b.MWST; }).ToList().ForEach((b) => { steuerList.Add(b); });
            if (steuerList.Count > 0)
            {
                bonBuff.AddNewLine();
                bonBuff.AddLine("Rechnung");
                DruckSteuer(bonBuff, steuerList, null);
            }

            steuerList.Clear();
            steList.FindAll(b => { return b.barTyp == BarTyp.SONSTIGE; }).OrderBy(b => { return b.Typ; }).ThenBy(b => { return b.MWST; }).ToList().ForEach((b) => { steuerList.Add(b); });
            if (steuerList.Count > 0)
            {
                bonBuff.AddNewLine();
                bonBuff.AddLine("Sonstige");
                DruckSteuer(bonBuff, steuerList, null);
            }

            steuerList.Clear();
            steList.FindAll(b => { return b.barTyp == BarTyp.LIEFER; }).OrderBy(b => { return b.Typ; }).ThenBy(b => { return b.MWST; }).ToList().ForEach((b) => { steuerList.Add(b); });
            if (steuerList.Count > 0)
            {
                bonBuff.AddNewLine();
                bonBuff.AddLine("Lieferschein");
                DruckSteuer(bonBuff, steuerList, null);
            }

            // The payment summary includes every payment kind (BarTyp.alle).
            DruckZahlArt(bonBuff, zaList, Kassa.BarTyp.alle);

            if (gut.Count > 0)
            {
                long sum = 0;

                bonBuff.AddNewLine();
                bonBuff.Add(FETT_on);
                bonBuff.AddLine("Einzel Gutscheine:");
                bonBuff.Add(FETT_off);

                foreach (ZahlArtItem z in gut)
                {
                    sum += z.Betrag;
                    bonBuff.AddLine("   " + z.Text, helper.Ziff2Komm(z.Betrag, ',') + bonBuff.E, false);

                }
                // The voucher total appears only with more than one voucher.
                if (gut.Count > 1)
                {
                    bonBuff.AddSeparator(45);
                    bonBuff.Add(FETT_on);
                    bonBuff.AddLine("Summe:", helper.Ziff2Komm(sum, ',') + bonBuff.E, true);
                    bonBuff.Add(FETT_off);
                    bonBuff.AddNewLine();
                }
            }

            if (dru.QR_Code)
            {
                string strQR = "";
                bonBuff.AddNewLine();
                Bon bonQR = bonList.Find((Bon b) => { return b.ZeileArt == Bon.Zeile.BonEnde; });
                // The QR code needs a BonEnde line with a positive BelegNummer. Monthly reports
                // get a "Monatsbeleg" label, and yearly ones, which also count as monthly, get
                // "Jahresbeleg " instead.
                if (bonQR != null ? (bonQR.BelegNummer > 0) : false)
                    strQR = bonQR.QR(bonBuff.dru.QR_Font == StammDrucker.QR ? 0 : CODIERUNG.OHNE_CHECKSUMME);

                if (strQR.Length > 0)
                {
                    if(bonList.IsMonat)
                    {
                        string strType = "Monatsbeleg";
                        if (bonList.IsJahr)
                            strType = "Jahresbeleg ";

                        bonBuff.AddHalbBreitLine(strType,"", false, false);
                    }
                    bonBuff.AddHalbBreitLine("Kassen ID:", bonQR.KassenID, false, false);
                    if (bonBuff.dru.QR_Font != StammDrucker.QR)
                        bonBuff.AddLine(strQR);
                    else if (bonBuff.dru.QR_Code)
                    {
                        bonBuff.Add(CENTER);
                        bonBuff.AddQR(strQR, bonBuff.dru.QR_Size2);
                        bonBuff.Add(LEFT);
                    }
                    bonBuff.AddNewLine();
                }
            }
            bonList.ForEach((Bon b) => { if (b.ZeileArt == Bon.Zeile.Text) bonBuff.AddLine(b.Text); });

            BonListe monoBon = bonList.FindAll((Bon b) => { return b.ZeileArt == Bon.Zeile.TextMono; });

            // When mono lines exist, a cash register ID line precedes them, with two blank lines
            // before it and one after the mono block.
            if ((monoBon?.Count ?? 0) > 0)
            {
                bonBuff.AddNewLine();
                bonBuff.AddNewLine();
                bonBuff.AddLine("Kassa: " + Globals.StammDaten.KassenID);
            }
            
            bonList.FindAll((Bon b) => { return b.ZeileArt == Bon.Zeile.TextMono; })?.ForEach((b) => { bonBuff.AddECR_Line(b.Text); });

            if ((monoBon?.Count ?? 0) > 0)
                bonBuff.AddNewLine();

            bonBuff.AddNewLine(dru.LineFeed + 1);

            if (bFile)
                bonBuff.AddSeparator(46);
            else
            {
                if (dru.BonCut)
                {
                    if (dru.BonCutArt)
                        bonBuff.Add(CUT_full);
                    else
                        bonBuff.Add(CUT_part);
                }
                if (dru.BonLade)
                    bonBuff.Add(LADE);
            }

            return bonBuff;
        }

        /// <summary>
        /// Indexes from 25 up always count as printable. Below that, at least one line must allow
        /// printing on nDru.
        /// </summary>
        bool DruckInBons(BonListe bons, int nDru)
        {
            if (nDru >= 25) return true;

            for(int i=0; i<bons.Count; i++)
            {
                if (bons[i].CanPrint(nDru)) return true;
            }

            return false;
        }

        /// <summary>
        /// Passes over nDru from -1 to 24. Pass -1 prints on the main printer worked out from the
        /// settings; passes 0 to 24 print on printer nDru for the lines that allow it. Each pass
        /// needs an existing, enabled printer and a line printable on nDru.
        /// </summary>
        void DruckEinzelBon(BonDruckA4 A4, BonListe bonList, bool bSchlDrucker)
        {
            for (int nDru = -1; nDru < 25; nDru++)
            {
                int nDruNum = nDru;

                if (nDru == -1)
                {
                    nDruNum = (bSchlDrucker ? Globals.StammDaten.SchlossDrucker : Globals.StammDaten.AbrechnungDrucker) - 1;

                    // On the main pass, a positive MobileNr without PL_BON1 picks the printer of
                    // that mobile record when it exists, is enabled and names a printer. A
                    // negative MobileNr is a printer index itself: -3 gives index 2.
                    int nMob = bonList.MobileNr;

                    if (nMob > 0 && bonList.PL_BON1 == false)
                    {
                        StammMobile mob = Globals.StammDaten.getStammMobile(nMob - 1);
                        if (mob != null && mob.Exist && mob.Enable && mob.Drucker > 0) nDruNum = mob.Drucker - 1;
                    }

                    if (nMob < 0) nDruNum = 0 - nMob - 1;

                    // PL_BON1 overrides both rules, using MobileNr-1 when positive, else the
                    // Schloss printer.
                    if (bonList.PL_BON1)
                    {
                        if (bonList.MobileNr > 0)
                            nDruNum = bonList.MobileNr - 1;
                        else
                            nDruNum = Globals.StammDaten.SchlossDrucker - 1;
                    }
                }

                if (nDruNum >= 0)
                {
                    StammDrucker dru = Globals.StammDaten.getStammDrucker(nDruNum);

                    if ((dru != null ? dru.Exist && dru.Enable : false) && DruckInBons(bonList, nDru))
                    {
                        // Einzel printers, except for lists, get one ticket per BonEinzel,
                        // Gutschein, Kassa or IsZeile line, and each ticket carries the list's
                        // head lines.
                        if (dru.Einzel && bonList[0].bonArt != Bon.BonArt.Liste)
                        {
                            BonListe headerBons = bonList.HeadBons();
                            for (int nIndex = 0; nIndex < bonList.Count; nIndex++)
                            {
                                if (bonList[nIndex].ZeileArt == Bon.Zeile.BonEinzel ||
                                    bonList[nIndex].ZeileArt == Bon.Zeile.Gutschein || bonList[nIndex].ZeileArt == Bon.Zeile.Kassa || bonList[nIndex].IsZeile)
                                {
                                    if (bonList[nIndex].CanPrint(nDru))
                                    {
                                        // EinzelPerStk gives one ticket per piece with Stk set to
                                        // +1 or -1. Example: Stk -3 gives three tickets with Stk
                                        // -1, and Stk 0 gives none. IsZeile copies become
                                        // BonEinzel lines.
                                        if (dru.EinzelPerStk)
                                        {
                                            int nStkCount = bonList[nIndex].Stk;
                                            if (nStkCount < 0) nStkCount = 0 - nStkCount;
                                            for (int i = 0; i < nStkCount; i++)
                                            {
                                                BonListe tmp = new BonListe(headerBons, true, false);
                                                Bon b = new Bon(bonList[nIndex]);

                                                b.Stk = bonList[nIndex].Stk > 0 ? 1 : -1;
                                                if (b.IsZeile) b.ZeileArt = Bon.Zeile.BonEinzel;

                                                tmp.Add(b);
                                                if (dru.BonPrt)
                                                    DruckBonRawOrFile(tmp, dru, nDru);
                                                else
                                                {
                                                    DruckFile(GenerateRawBon(tmp, dru, nDru, true), Globals.FinanzProt, nDruNum);
                                                    // Printers without BonPrt get the log-file copy in
                                                    // Globals.FinanzProt. They print through BonDruckA4
                                                    // only when IsDruEna(true) holds and the bar limit
                                                    // allows.
                                                    if (dru.IsDruEna(true) && (CheckBarLimit(dru, tmp, out bool bPE) || bPE)) A4.printEinzelBon(tmp, dru, nDru);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            BonListe tmp = new BonListe(headerBons, true, false);
                                            Bon b = new Bon(bonList[nIndex]);
                                            if (b.IsZeile) b.ZeileArt = Bon.Zeile.BonEinzel;
                                            tmp.Add(b);

                                            // Following Beilage and Tender lines join the same
                                            // ticket, and nIndex moves past them so the outer loop
                                            // does not print them again.
                                            while(nIndex + 1 < bonList.Count)
                                            {
                                                Bon bonH = bonList[nIndex + 1];

                                                if (bonH.TBEI_RC == false && bonH.TENDER_RC == false) break;

                                                nIndex++;

                                                Bon bon = new Bon(bonList[nIndex]);

                                                tmp.Add(bon);
                                            }

                                            if (dru.BonPrt)
                                                DruckBonRawOrFile(tmp, dru, nDru);
                                            else
                                            {
                                                DruckFile(GenerateRawBon(tmp, dru, nDru, true), Globals.FinanzProt, nDruNum);
                                                if (dru.IsDruEna(true) && (CheckBarLimit(dru, tmp, out bool bPE) || bPE)) A4.printEinzelBon(tmp, dru, nDru);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                            if (dru.BonPrt) DruckBonRawOrFile(bonList, dru, nDru); else
                        {
                            DruckFile(GenerateRawBon(bonList, dru, nDru, true), Globals.FinanzProt, nDru);
                            if (dru.IsDruEna(true) && (CheckBarLimit(dru, bonList, out bool bPE) || bPE)) A4.printEinzelBon(bonList, dru, nDru);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Worker loop. Each pass drains every queue in turn and then waits unless more signals are
        /// pending. Every job is read with TryPeek and removed with TryDequeue only after it
        /// prints, so it stays queued meanwhile. On an exception the job is logged as Fatal and
        /// removed, so a job that fails is not retried on every pass.
        /// </summary>
        private void DoDruck()
        {
            // One BonDruckA4 and one BonDruEtikett instance serve every job of this thread.
            BonDruckA4 A4 = new BonDruckA4();
            BonDruEtikett etikett = new BonDruEtikett();
            List<Bon> bonL;
            List<DetailItem> detL;
            List<LagerItem> lagL;
            List<BedienerItem> bedL;

            while (!_RequestStop)
            {
                while (schlQueueEinzelBon.Count > 0)
                {
                    try
                    {
                        if (schlQueueEinzelBon.TryPeek(out bonL))
                        {
                            if (bonL == null) continue;
                            // Empty lists are removed without printing.
                            if (bonL.Count == 0)
                            {
                                schlQueueEinzelBon.TryDequeue(out bonL);
                                continue;
                            }

                            BonListe bonList = new BonListe(bonL, false, false);

                            DruckEinzelBon(A4, bonList, true);
                            schlQueueEinzelBon.TryDequeue(out bonL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Kassabon Drucken: {0}\n{1}", ex.Message, ex.StackTrace);
                        schlQueueEinzelBon.TryDequeue(out bonL);
                    }
                }
                while (abreQueueEinzelBon.Count > 0)
                {
                    try
                    {
                        if (abreQueueEinzelBon.TryPeek(out bonL))
                        {
                            if (bonL == null) continue;
                            if (bonL.Count == 0)
                            {
                                abreQueueEinzelBon.TryDequeue(out bonL);
                                continue;
                            }

                            BonListe bonList = new BonListe(bonL, false, false);

                            DruckEinzelBon(A4, bonList, false);
                            abreQueueEinzelBon.TryDequeue(out bonL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Kassabon Abre Drucken: {0}\n{1}", ex.Message, ex.StackTrace);
                        abreQueueEinzelBon.TryDequeue(out bonL);
                    }
                }
                while (schlQueueBonListe.Count > 0)
                {
                    try
                    {
                        if (schlQueueBonListe.TryPeek(out bonL))
                        {
                            if (bonL == null) continue;
                            if (bonL.Count == 0)
                            {
                                schlQueueBonListe.TryDequeue(out bonL);
                                continue;
                            }

                            BonListe bonList = new BonListe(bonL, false, false);

                            // Schloss receipt lists always go to a file first: the printer's
                            // FilePath, or Globals.FinanzProt when that is empty. Raw printing
                            // comes next, with IsDruEna(false), and BonDruckA4 is used only when
                            // raw printing is not enabled.
                            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.SchlossDrucker - 1, true);

                            if (dru.Exist && dru.Enable)
                            {
                                DruckFile(GenerateRawBonListe(bonList, dru, true), (!string.IsNullOrEmpty(dru.FilePath) ? dru.FilePath : Globals.FinanzProt), dru.Index);
                                if (dru.IsDruEna(false))
                                {
                                    BonBuffer bonBuff = GenerateRawBonListe(bonList, dru, false);
                                    if (bonBuff != null) DruckBonMode(dru, bonBuff);
                                }
                                else if (dru.IsDruEna(true))
                                    A4.printBonListe(bonList, dru, 0);
                            }
                            schlQueueBonListe.TryDequeue(out bonL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception KassabonListe Schlossdrucker Drucken: {0}\n{1}", ex.Message, ex.StackTrace);
                        schlQueueBonListe.TryDequeue(out bonL);
                    }
                }
                while (abreQueueBonListe.Count > 0)
                {
                    try
                    {
                        if (abreQueueBonListe.TryPeek(out bonL))
                        {
                            if (bonL == null) continue;
                            if (bonL.Count == 0)
                            {
                                abreQueueBonListe.TryDequeue(out bonL);
                                continue;
                            }

                            BonListe bonList = new BonListe(bonL, false, false);

                            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker - 1, true);

                            if (dru.Exist && dru.Enable)
                            {
                                // As the other report lists, the receipt list is written to a file too.
                                DruckFile(GenerateRawBonListe(bonList, dru, true), (!string.IsNullOrEmpty(dru.FilePath) ? dru.FilePath : Globals.FinanzProt), dru.Index);
                                if (dru.IsDruEna(false))
                                {
                                    BonBuffer bonBuff = GenerateRawBonListe(bonList, dru, false);
                                    if (bonBuff != null) DruckBonMode(dru, bonBuff);
                                }
                                else if (dru.IsDruEna(true))
                                    A4.printBonListe(bonList, dru, 0);
                            }

                            // Abrechnung jobs are also printed on AbrechnungDrucker2 when it
                            // exists and is enabled, without another file copy.
                            dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker2 - 1);

                            if (dru != null && dru.Exist && dru.Enable)
                            {
                                if (dru.IsDruEna(false))
                                {
                                    BonBuffer bonBuff = GenerateRawBonListe(bonList, dru, false);
                                    if (bonBuff != null) DruckBonMode(dru, bonBuff);
                                }
                                else if (dru.IsDruEna(true))
                                    A4.printBonListe(bonList, dru, 0);
                            }

                            abreQueueBonListe.TryDequeue(out bonL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception KassabonListe Drucken: {0}\n{1}", ex.Message, ex.StackTrace);
                        abreQueueBonListe.TryDequeue(out bonL);
                    }
                }

                while (schlQueueDetail.Count > 0)
                {
                    try
                    {
                        if (schlQueueDetail.TryPeek(out detL))
                        {
                            if (detL == null) continue;
                            if (detL.Count == 0)
                            {
                                schlQueueDetail.TryDequeue(out detL);
                                continue;
                            }

                            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.SchlossDrucker - 1, true);

                            // BonPrt printers go through DruckDetailRawOrFile. The others get the
                            // FinanzProt copy and, when IsDruEna(true) holds, the BonDruckA4
                            // print.
                            if (dru.BonPrt)
                                DruckDetailRawOrFile(detL, dru);
                            else
                            {
                                DruckFile(GenerateRawDetail(detL, dru, true), Globals.FinanzProt, dru.Index);
                                if (dru.IsDruEna(true))
                                    A4.printDetListe(detL, dru, 0);
                            }

                            schlQueueDetail.TryDequeue(out detL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Detail Liste Schloss Druck: {0}\n{1}", ex.Message, ex.StackTrace);
                        schlQueueDetail.TryDequeue(out detL);
                    }
                }
                while (abreQueueDetail.Count > 0)
                {
                    try
                    {
                        if (abreQueueDetail.TryPeek(out detL))
                        {
                            if (detL == null) continue;
                            if (detL.Count == 0)
                            {
                                abreQueueDetail.TryDequeue(out detL);
                                continue;
                            }

                            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker - 1, true);

                            if (dru.BonPrt)
                                DruckDetailRawOrFile(detL, dru);
                            else
                            {
                                DruckFile(GenerateRawDetail(detL, dru, true), Globals.FinanzProt, dru.Index);
                                if (dru.IsDruEna(true))
                                    A4.printDetListe(detL, dru, 0);
                            }

                            // Second Abrechnung printer for detail reports, used the same way but
                            // without the FinanzProt copy in the BonDruckA4 case.
                            dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker2 - 1);
                            if (dru != null)
                            {
                                if (dru.BonPrt)
                                    DruckDetailRawOrFile(detL, dru);
                                else if (dru.IsDruEna(true))
                                    A4.printDetListe(detL, dru, 0);
                            }

                            abreQueueDetail.TryDequeue(out detL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Detail Liste Drucken: {0}\n{1}", ex.Message, ex.StackTrace);
                        abreQueueDetail.TryDequeue(out detL);
                    }
                }

                while (schlQueueLager.Count > 0)
                {
                    try
                    {
                        if (schlQueueLager.TryPeek(out lagL))
                        {
                            if (lagL == null) continue;
                            if (lagL.Count == 0)
                            {
                                schlQueueLager.TryDequeue(out lagL);
                                continue;
                            }

                            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.SchlossDrucker - 1, true);
                            // Stock reports follow the same BonPrt-or-file-and-BonDruckA4 pattern
                            // as detail reports.
                            if (dru.BonPrt)
                                DruckLagerRawOrFile(lagL, dru);
                            else
                            {
                                DruckFile(GenerateRawLager(lagL, dru, true), Globals.FinanzProt, dru.Index);
                                if (dru.IsDruEna(true))
                                    A4.printLagerListe(lagL, dru, 0);
                            }

                            schlQueueLager.TryDequeue(out lagL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Lager Liste Schloss Druck: {0}\n{1}", ex.Message, ex.StackTrace);
                        schlQueueLager.TryDequeue(out lagL);
                    }
                }
                while (abreQueueLager.Count > 0)
                {
                    try
                    {
                        if (abreQueueLager.TryPeek(out lagL))
                        {
                            if (lagL == null) continue;
                            if (lagL.Count == 0)
                            {
                                abreQueueLager.TryDequeue(out lagL);
                                continue;
                            }

                            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker - 1, true);

                            if (dru.BonPrt)
                                DruckLagerRawOrFile(lagL, dru);
                            else
                            {
                                DruckFile(GenerateRawLager(lagL, dru, true), Globals.FinanzProt, dru.Index);
                                if (dru.IsDruEna(true))
                                    A4.printLagerListe(lagL, dru, 0);
                            }

                            // Second Abrechnung printer for stock reports.
                            dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker2 - 1);
                            if (dru != null)
                            {
                                if (dru.BonPrt)
                                    DruckLagerRawOrFile(lagL, dru);
                                else if (dru.IsDruEna(true))
                                    A4.printLagerListe(lagL, dru, 0);
                            }

                            abreQueueLager.TryDequeue(out lagL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Lager Liste Drucken: {0}\n{1}", ex.Message, ex.StackTrace);
                        abreQueueLager.TryDequeue(out lagL);
                    }
                }

                while (schlQueueBediener.Count > 0)
                {
                    try
                    {
                        if (schlQueueBediener.TryPeek(out bedL))
                        {
                            if (bedL == null) continue;
                            if (bedL.Count == 0)
                            {
                                schlQueueBediener.TryDequeue(out bedL);
                                continue;
                            }

                            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.SchlossDrucker - 1, true);
                            // Bediener reports follow the same pattern, with
                            // BonDruckA4.printKellnerListe for the page output.
                            if (dru.BonPrt)
                                DruckBedienerRawOrFile(bedL, dru);
                            else
                            {
                                DruckFile(GenerateRawBediener(bedL, dru, true), Globals.FinanzProt, dru.Index);
                                if (dru.IsDruEna(true))
                                    A4.printKellnerListe(bedL, dru, 0);
                            }

                            schlQueueBediener.TryDequeue(out bedL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Bediener Liste Schloss Druck: {0}\n{1}", ex.Message, ex.StackTrace);
                        schlQueueBediener.TryDequeue(out bedL);
                    }
                }
                while (abreQueueBediener.Count > 0)
                {
                    try
                    {
                        if (abreQueueBediener.TryPeek(out bedL))
                        {
                            if (bedL == null) continue;
                            if (bedL.Count == 0)
                            {
                                abreQueueBediener.TryDequeue(out bedL);
                                continue;
                            }

                            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker - 1, true);

                            if (dru.BonPrt)
                                DruckBedienerRawOrFile(bedL, dru);
                            else
                            {
                                DruckFile(GenerateRawBediener(bedL, dru, true), Globals.FinanzProt, dru.Index);
                                if (dru.IsDruEna(true))
                                    A4.printKellnerListe(bedL, dru, 0);
                            }

                            // Second Abrechnung printer for Bediener reports.
                            dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker2 - 1);
                            if (dru != null)
                            {
                                if (dru.BonPrt)
                                    DruckBedienerRawOrFile(bedL, dru);
                                else if (dru.IsDruEna(true))
                                    A4.printKellnerListe(bedL, dru, 0);
                            }

                            abreQueueBediener.TryDequeue(out bedL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Bediener Liste Drucken: {0}\n{1}", ex.Message, ex.StackTrace);
                        abreQueueBediener.TryDequeue(out bedL);
                    }
                }

                while (schlQueueSparte.Count > 0)
                {
                    try
                    {
                        if (schlQueueSparte.TryPeek(out bonL))
                        {
                            if (bonL == null) continue;
                            if (bonL.Count == 0)
                            {
                                schlQueueSparte.TryDequeue(out bonL);
                                continue;
                            }

                            BonListe bonList = new BonListe(bonL, false, false);

                            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.SchlossDrucker - 1, true);

                            // Sparte reports follow the same pattern, with BonDruckA4.printSparten
                            // for the page output.
                            if (dru.BonPrt)
                                DruckSparteRawOrFile(bonList, dru);
                            else
                            {
                                DruckFile(GenerateRawSparte(bonList, dru, true), Globals.FinanzProt, dru.Index);
                                if (dru.IsDruEna(true))
                                    A4.printSparten(bonList, dru, 0);
                            }
                            schlQueueSparte.TryDequeue(out bonL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Sparte Liste Schloss Drucken: {0}\n{1}", ex.Message, ex.StackTrace);
                        schlQueueSparte.TryDequeue(out bonL);
                    }
                }
                while (abreQueueSparte.Count > 0)
                {
                    try
                    {
                        if (abreQueueSparte.TryPeek(out bonL))
                        {
                            if (bonL == null) continue;
                            if (bonL.Count == 0)
                            {
                                abreQueueSparte.TryDequeue(out bonL);
                                continue;
                            }

                            BonListe bonList = new BonListe(bonL, false, false);

                            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker - 1, true);

                            if (dru.BonPrt)
                                DruckSparteRawOrFile(bonList, dru);
                            else
                            {
                                DruckFile(GenerateRawSparte(bonList, dru, true), Globals.FinanzProt, dru.Index);
                                if (dru.IsDruEna(true))
                                    A4.printSparten(bonList, dru, 0);
                            }

                            // Second Abrechnung printer for Sparte reports.
                            dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker2 - 1);
                            if (dru != null)
                            {
                                if (dru.BonPrt)
                                    DruckSparteRawOrFile(bonList, dru);
                                else if (dru.IsDruEna(true))
                                    A4.printSparten(bonList, dru, 0);
                            }
                            abreQueueSparte.TryDequeue(out bonL);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Sparte Liste Drucken: {0}\n{1}", ex.Message, ex.StackTrace);
                        abreQueueSparte.TryDequeue(out bonL);
                    }
                }

                // Unlike the other queues, labels stop being processed as soon as a stop is
                // requested.
                while (!_RequestStop && etikettQueue.Count > 0)
                {
                    try
                    {
                        if (etikettQueue.TryPeek(out List<EtikettPrintItem> eti))
                        {
                            if (eti == null) continue;
                            if (eti.Count == 0)
                            {
                                etikettQueue.TryDequeue(out eti);
                                continue;
                            }

                            // Items are removed from the queued list one by one as they print.
                            // Each one goes to its own printer (eti.nDrucker, one-based) and is
                            // skipped when that printer is missing or IsDruEna(true) fails.
                            while (eti.Count > 0)
                            {
                                EtikettPrintItem etiItem = eti.First();
                                eti.RemoveAt(0);

                                StammDrucker stmDru = Globals.StammDaten.getStammDrucker(etiItem.eti.nDrucker - 1, false);
                                if (stmDru != null ? stmDru.IsDruEna(true) : false)
                                    etikett.printEtikett(etiItem, stmDru);
                            }

                            etikettQueue.TryDequeue(out eti);
                        }
                        else
                            if (_RequestStop) break;
                    }
                    catch (Exception ex)
                    {
                        Globals.KassaLog.FatalFormat("Exception Etikett Druck: {0}\n{1}", ex.Message, ex.StackTrace);
                        etikettQueue.TryDequeue(out List<EtikettPrintItem> etiFehler);
                    }
                }

                if (_RequestStop) break;

                // A pass ends with a wait when no signal is pending; otherwise one signal is
                // consumed and another pass runs. Example: three enqueues give count 3, then
                // passes at 2, 1 and 0, and a wait at 0. The || short-circuit decrements only a
                // positive count, so it never drops below zero here.
                if (Interlocked.Read(ref EventCount) <= 0 || Interlocked.Decrement(ref EventCount) <= 0)
                {
                    EnterQueueEvent.WaitOne();
                    if (_RequestStop) break;
                }
            }
        }

        /// <summary>
        /// Appends a buffer to a text log. A null or empty buffer writes nothing. A name starting
        /// with ".\" is resolved against the folder of the StammDaten file, and an empty name means
        /// that folder. A name not ending in ".txt" counts as a folder and gets a monthly file
        /// "&lt;year&gt;_&lt;month&gt;_BonDruck_NN.txt" with NN = nDru+1 in two digits.
        /// </summary>
        public static void DruckFile(BonBuffer bf, string FileName, int nDru)
        {
            if (bf == null) return;

            if (bf.Length == 0) return;

            string strFileName = FileName;

            if (strFileName.StartsWith(".\\")) strFileName = Path.Combine(Path.GetDirectoryName(Globals.StammDaten.FileName), strFileName.Substring(2));

            if (strFileName.Length == 0) strFileName = Path.GetDirectoryName(Globals.StammDaten.FileName);

            if (strFileName.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase) == false)
                strFileName = Path.Combine(strFileName, DateTime.Now.ToString("yyyy_MM") + String.Format("_BonDruck_{0:00}.txt", nDru + 1));

            string strPath = Path.GetDirectoryName(strFileName);
            Stream f;

            // A failure to create the folder is only logged; the open below then decides whether
            // anything is written.
            try
            {
                if (!Directory.Exists(strPath)) Directory.CreateDirectory(strPath);
            }
            catch (Exception ex1)
            {
                Globals.KassaLog.Error("Bondruck.cs DruckFile: " + ex1.Message + "\n" + strPath);
            }

            // The file is opened for appending with FileShare.None through SafeReadWrite.Open. A
            // null stream means nothing is written and no exception is raised.
            f = SafeReadWrite.Open(strFileName, FileMode.Append, FileAccess.Write, FileShare.None);
            if (f == null) return;

            var sw = new StreamWriter(f, Encoding.UTF8);

            // The raw bytes, control codes included, are decoded as UTF-8 and written back out as
            // UTF-8 text.
            sw.Write(Encoding.UTF8.GetString(bf.Bytes, 0, (int)bf.Length));

            sw.Close();
            f.Close();

            sw.Dispose();
            f.Dispose();
        }

        /// <summary>
        /// A printer must exist and be enabled. The raw print goes out when IsDruEna(false) holds
        /// and CheckBarLimit allows. A DATEI port with a FilePath gets its own file copy, and the
        /// FinanzProt copy is always written. GenerateRawBon runs once per output, and each run
        /// resets the shared printer fields.
        /// </summary>
        void DruckBonRawOrFile(BonListe tmp, StammDrucker dru, int nDru)
        {
            if (dru == null) return;

            if (!dru.Exist || !dru.Enable) return;

            if (dru.IsDruEna(false))
            {
                BonBuffer bonBuff = GenerateRawBon(tmp, dru, nDru, false);

                bool bPrint = CheckBarLimit(dru, tmp, out bool bPrintECR);
                if (bonBuff != null && (bPrint || bPrintECR)) DruckBonMode(dru, bonBuff);
            }

            if (dru.RawPort == StammDrucker.RAWPORT.DATEI && !string.IsNullOrEmpty(dru.FilePath))
            {
                DruckFile(GenerateRawBon(tmp, dru, nDru, true), dru.FilePath, nDru  );
            }

            DruckFile(GenerateRawBon(tmp, dru, nDru, true), Globals.FinanzProt, nDru);
        }

        /// <summary>
        /// Same steps for Sparte reports, except that the extra file copy depends only on FilePath,
        /// not on the port type, and there is no bar-limit check.
        /// </summary>
        void DruckSparteRawOrFile(BonListe tmp, StammDrucker dru)
        {
            if (dru == null) return;

            if (!dru.Exist || !dru.Enable) return;

            if (dru.IsDruEna(false))
            {
                BonBuffer bonBuff = GenerateRawSparte(tmp, dru, false);

                if (bonBuff != null) DruckBonMode(dru, bonBuff);
            }

            if (string.IsNullOrEmpty(dru.FilePath) == false)
                DruckFile(GenerateRawSparte(tmp, dru, true), dru.FilePath, dru.Index);

            DruckFile(GenerateRawSparte(tmp, dru, true), Globals.FinanzProt, dru.Index);
        }

        /// <summary>
        /// Same steps for detail reports: raw print, optional FilePath copy, FinanzProt copy.
        /// </summary>
        void DruckDetailRawOrFile(List<DetailItem> tmp, StammDrucker dru)
        {
            if (dru == null) return;

            if (!dru.Exist || !dru.Enable) return;

            if (dru.IsDruEna(false))
            {
                BonBuffer bonBuff = GenerateRawDetail(tmp, dru, false);

                if (bonBuff != null) DruckBonMode(dru, bonBuff);
            }

            if (string.IsNullOrEmpty(dru.FilePath) == false)
                DruckFile(GenerateRawDetail(tmp, dru, true), dru.FilePath, dru.Index);

            DruckFile(GenerateRawDetail(tmp, dru, true), Globals.FinanzProt, dru.Index);
        }


        /// <summary>
        /// Same steps for stock reports.
        /// </summary>
        void DruckLagerRawOrFile(List<LagerItem> tmp, StammDrucker dru)
        {
            if (dru == null) return;

            if (!dru.Exist || !dru.Enable) return;

            if (dru.IsDruEna(false))
            {
                BonBuffer bonBuff = GenerateRawLager(tmp, dru, false);

                if (bonBuff != null) DruckBonMode(dru, bonBuff);
            }

            if (string.IsNullOrEmpty(dru.FilePath) == false)
                DruckFile(GenerateRawLager(tmp, dru, true), dru.FilePath, dru.Index);

            DruckFile(GenerateRawLager(tmp, dru, true), Globals.FinanzProt, dru.Index);
        }

        /// <summary>
        /// Same steps for Bediener reports.
        /// </summary>
        void DruckBedienerRawOrFile(List<BedienerItem> tmp, StammDrucker dru)
        {
            if (dru == null) return;

            if (!dru.Exist || !dru.Enable) return;

            if (dru.IsDruEna(false))
            {
                BonBuffer bonBuff = GenerateRawBediener(tmp, dru, false);

                if (bonBuff != null) DruckBonMode(dru, bonBuff);
            }

            if (string.IsNullOrEmpty(dru.FilePath) == false)
                DruckFile(GenerateRawBediener(tmp, dru, true), dru.FilePath, dru.Index);

            DruckFile(GenerateRawBediener(tmp, dru, true), Globals.FinanzProt, dru.Index);
        }

        /// <summary>
        /// Sends a finished buffer to the printer's port. It is static, so it reads only dru, the
        /// buffer and the static stop flag. Send errors are logged and never thrown. The buffer is
        /// disposed at the end of every port path but not on the early returns.
        /// </summary>
        static void DruckBonMode(StammDrucker dru, BonBuffer bonBuff)
        {
            if (bonBuff == null) return;
            if (bonBuff.Length == 0) return;

            if (!dru.Exist || !dru.Enable) return;

            if (dru.RawPort == StammDrucker.RAWPORT.RS232)
            {
                SerialPort myPort = null;

                try
                {
                    // Serial settings: 8 data bits, parity, stop bits and baud from the record, no
                    // handshake, with RTS and DTR raised.
                    myPort = new SerialPort(dru.ComPort, dru.Baud, dru.Parity, 8, dru.StopBits);
                    myPort.Handshake = Handshake.None;

                    myPort.RtsEnable = true;
                    myPort.DtrEnable = true;
                    myPort.WriteBufferSize = 512;
                    // 512-byte chunks with a timeout of 512 * 5 = 2560 ms per write.
                    myPort.WriteTimeout = Convert.ToInt32(myPort.WriteBufferSize * 5);

                    myPort.Open();

                    int nSend = (int)bonBuff.Length;
                    int nOff = 0;

                    // Example: 1300 bytes go out as 512, 512 and 276. After each chunk the loop
                    // spins until BytesToWrite reaches 0, and a stop request ends the transfer
                    // early.
                    while (nOff < (int)bonBuff.Length && _RequestStop == false)
                    {
                        int nWrite = myPort.WriteBufferSize;

                        if (nWrite > nSend) nWrite = nSend;

                        myPort.Write(bonBuff.Bytes, nOff, nWrite);

                        do
                        {
                            // Auf senden warten
                        }
                        while (myPort.BytesToWrite > 0 && _RequestStop == false);

                        nSend -= nWrite;
                        // The offset moves by the full chunk size; only the final chunk is
                        // shorter, so this equals nWrite on every earlier step.
                        nOff += myPort.WriteBufferSize;
                    }
                    myPort.Close();
                    myPort = null;
                }
                catch (Exception ex)
                {
                    if (myPort != null)
                    {
                        myPort.Close();
                        myPort = null;
                    }
                    Globals.KassaLog.ErrorFormat(String.Format("DoDruck RS232: \'{0}\' {1},{2},8,{3}\n{4}", dru.ComPort, dru.Baud, dru.Parity, dru.StopBits, ex.Message));
                }
            }
            else if (dru.RawPort == StammDrucker.RAWPORT.LPT1 || dru.RawPort == StammDrucker.RAWPORT.LPT2)
            {
                try
                {
                    // Opens the device name with no sharing. An invalid handle skips the write
                    // without a log entry.
                    SafeFileHandle safeHandle = CreateFile(dru.RawPort == StammDrucker.RAWPORT.LPT1 ? "LPT1:" : "LPT2:", FileAccess.Write, 0, IntPtr.Zero, FileMode.OpenOrCreate, 0, IntPtr.Zero);

                    if (!safeHandle.IsInvalid)
                    {
                        var _fileStream = new FileStream(safeHandle, FileAccess.ReadWrite);

                        _fileStream.Write(bonBuff.Bytes, 0, (int)bonBuff.Length);
                        _fileStream.Close();
                    }
                }
                catch (Exception ex)
                {
                    Globals.KassaLog.ErrorFormat("DoDruck LPT: {0}", ex.Message);
                }
            }
            else if (dru.RawPort == StammDrucker.RAWPORT.UDP)
            {
                Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                try
                {
                    // UDPPort holds "address:port". IPAddress.Parse accepts only literal
                    // addresses, and a port that does not parse becomes 0. With fewer than two
                    // parts nothing is sent.
                    String[] split = dru.UDPPort.Split(new Char[] { ':' });
                    if (split.Length >= 2)
                    {
                        IPAddress serverAddr = IPAddress.Parse(split[0]);
                        int nPort = 0;
                        Int32.TryParse(split[1].Trim(), out nPort);
                        IPEndPoint endPoint = new IPEndPoint(serverAddr, nPort);

                        // The whole buffer goes out as a single datagram.
                        sock.SendTo(bonBuff.Bytes, (int)bonBuff.Length, SocketFlags.None, endPoint);
                    }
                }
                catch (Exception ex)
                {
                    Globals.KassaLog.ErrorFormat("DoDruck UDP: \'" + dru.UDPPort + "\' " + ex.Message);
                }
                sock.Close();
            }
            else if (dru.RawPort == StammDrucker.RAWPORT.TCP)
            {
                try
                {
                    // TCP reads the same UDPPort setting. It connects, writes the whole buffer and
                    // closes the stream and the client.
                    String[] split = dru.UDPPort.Split(new Char[] { ':' });
                    if (split.Length >= 2)
                    {
                        IPAddress serverAddr = IPAddress.Parse(split[0]);
                        int nPort = 0;
                        Int32.TryParse(split[1].Trim(), out nPort);
                        TcpClient tcpClientSocket = new TcpClient();
                        tcpClientSocket.Connect(serverAddr, nPort);
                        NetworkStream networkStream = tcpClientSocket.GetStream();

                        networkStream.Write(bonBuff.Bytes, 0, (int)bonBuff.Length);
                        networkStream.Close();
                        tcpClientSocket.Close();
                    }
                }
                catch (Exception ex)
                {
                    Globals.KassaLog.ErrorFormat("DoDruck TCP: \'" + dru.UDPPort + "\' " + ex.Message);
                }
            }
            else
                try
                {
                    // Spooler path: the byte array is pinned so its address stays fixed while
                    // RawPrinterHelper.SendBytesToPrinter reads it. bonBuff.Name is passed along
                    // with DruName.
                    var gch = GCHandle.Alloc(bonBuff.Bytes, GCHandleType.Pinned);

                    var pnt = gch.AddrOfPinnedObject();
                    RawPrinterHelper.SendBytesToPrinter(dru.DruName, pnt, (int)bonBuff.Length, bonBuff.Name);

                    gch.Free();
                }
                catch (Exception ex)
                {
                    Globals.KassaLog.ErrorFormat("DoDruck \"{0}\": {1}\r\n{2}", dru.DruName, ex.Message, ex.StackTrace);
                }
            // Disposes the buffer after sending; callers must not use it afterwards.
            bonBuff.Dispose();
        }

        #endregion
    }
}
