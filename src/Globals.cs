/*
 * Holds the process-wide state of the register in static fields: settings from the ini file, the
 * loaded master data, the bon files, the device and service threads, and the edition flags taken
 * from the key file. The static constructor fills in demo-edition defaults. ReadIni overlays
 * stored settings onto them, and ReadKey replaces the edition when a valid key file is found.
 * LoadStamm builds StammDaten, BonDaten and OffeneBons. Until it runs, StammDaten is null, so
 * bLocal, IsMobile, webServerStart and StartAllThreads would throw a NullReferenceException.
 * StopAllThreads and StartAllThreads bracket any swap of the master data, so that worker threads
 * never see the old and new objects mixed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Kassa
{
   internal class Globals
   {
      public static FileStamm StammDaten;
      public static FileBon BonDaten;
      public static FileBon OffeneBons;
      public static FileSchank[] SchankBons;
      public static String MachinePC = Environment.MachineName;
      public static String MachineNameTaste = "";
      /// <summary>
      /// Compares MachineNameTaste with strMobile, ignoring case. An empty name gives false, and
      /// LoadStamm sets the name to either the PC name or empty.
      /// </summary>
      public static bool bMobile { get { return MachineNameTaste.Equals(strMobile, StringComparison.InvariantCultureIgnoreCase); } }
      /// <summary>
      /// StammDaten.TastLocal is read first, so this throws while StammDaten is still null.
      /// </summary>
      public static bool bLocal { get { return StammDaten.TastLocal || bMobile; } }

      public const string strMobile = "Mobile";
      public const string strGlobal = "Global";
      public const string strMobileSection = "LayoutMobile";
      public const string strLayoutSection = "Layout";
      public const string strNoLayoutSection = "NoLayout";
      /// <summary>
      /// Set from key entry 22's nMode when that entry has not expired. IsMobile requires it to be
      /// above zero.
      /// </summary>
      public static int anzMobile = 0;
      /// <summary>
      /// setDemoMode creates five lines. ReadKey then overwrites every slot without resizing,
      /// copying the key's lines and blanking any slot past the last key line.
      /// </summary>
      public static String[] DruHead;

      /// <summary>
      /// Value type: ReadIni and SaveIni pass iniVar to the IniFile helpers by value (boxed), so
      /// parsed values only take effect through the assignment back to iniVar.
      /// </summary>
      public struct Ini
      {
         public String StammPath;
         public String LfdPath;
         public String FinanzPath;
         public String BackupPath;
         public String BackupPathMon;
         public String BackupPathZip;
         public String BackupOneDrive;
         public String PW;
         public bool FullScreen;
         public bool KioskMode;
         public bool StartAbre;
         public bool ProgWahlPin;
         public int ProgPinX;
         public int ProgPinY;
         public int  MonitorX;
         public int  MonitorY;
         public bool ActivLog;
         public bool ActivLogTaeglich;
      }

      public static String AES_KEY = "";
      public static String strSerial = "DEMO-Mode";
      public static bool Demo;
      public static bool IsKeyExpired = false;


      /// <summary>
      /// Set only when key entry 17 is enabled. It stays true even when entry 18 later raises
      /// VersionEnable to Server, and IsNurKomplett relies on it.
      /// </summary>
      private static bool bIsKomplett = false;
      private static bool bIsECR = false;
      private static bool bEtikett = false;

      public static bool bRestServerEnable = false;
      /// <summary>
      /// 0 means no stock keeping. ReadKey sets 1 plus the nMode of key entry 7 when entry 14 is
      /// enabled, and IsLager maps the result.
      /// </summary>
      public static int nLager = 0;

      public static bool bFremdImport = false;

      public static log KassaLog = new log();
      public static log SchankLog = new log();
      public static logProt AktivLog = new logProt();

      public static String Mandant;
      public static String AbrMachineName;
      public static String MasterPwd;
      public static Ini iniVar;
      public static SESAMKEY.KasEnable VersionEnable;
      public static String ActualStammPath;
      public static MainForm MainFormPtr;

      public static BonDruck bonDruck;
      /// <summary>
      /// The arrays have fixed sizes of 4, 1 and 2 slots. StopAllThreads walks every slot and skips
      /// the null ones.
      /// </summary>
      public static SchankProt[] schankProt = new SchankProt[4];
      public static SeriellSchloss[] Schloss = new SeriellSchloss[1];
      public static SeriellScanner[] Scanner = new SeriellScanner[2];
      public static SeriellDisplayContainer Display;
      public static AutoAbr AutoAbr = new AutoAbr();
      public static FileXML_Import Import;
      public static WebServer webServer;
      public static ThreadEKBerater EKBerater = new ThreadEKBerater();

      /// <summary>
      /// Declared volatile, so each read from any thread fetches the current value. The static
      /// constructor starts it at true.
      /// </summary>
      public static volatile bool IsSizing;

      /// <summary>
      /// Returns a suffix for layout titles only in the Komplett or Server editions, and only for a
      /// non-empty name other than "Global". Example: MachineNameTaste "kasse2" gives " - KASSE2",
      /// while "global" gives "".
      /// </summary>
      public static String LayoutMachineName()
      {
         String str = "";
         if (IsKomplett() && !MachineNameTaste.Equals(strGlobal, StringComparison.InvariantCultureIgnoreCase) && MachineNameTaste.Length > 0)
         {
            str = " - " + MachineNameTaste.ToUpper();
         }
         return str;
      }

      /// <summary>
      /// Leading and trailing '*' are trimmed before a case-insensitive comparison, so "**abc*"
      /// matches "ABC". A null input throws.
      /// </summary>
      public static bool IsPwd(String s)
      {
         return String.Compare(s.Trim('*'), MasterPwd, true) == 0;
      }

      public static bool IsAbrPwd(String s)
      {
         String str = s.Trim('*');
         // With no configured password, the check returns false, so an empty entry can never match
         // an empty password.
         if (String.IsNullOrEmpty(StammDaten.AbrPWD)) return false;
         return String.Compare(str, StammDaten.AbrPWD, true) == 0;
      }

      public static bool IsProgPwd(String s)
      {
         String str = s.Trim('*');
         if (String.IsNullOrEmpty(StammDaten.ProgPWD)) return false;
         return String.Compare(str, StammDaten.ProgPWD, true) == 0;
      }

      public static bool CanRun()
      {
         return true;
      }

      /// <summary>
      /// A value starting with "." plus the separator is taken as relative: the first two
      /// characters are dropped and the rest is combined with ActualStammPath. For example, the
      /// default ".\lfd\" becomes ActualStammPath + "lfd\". Any other value is returned unchanged.
      /// </summary>
      public static String LfdPath
      {
         get
         {
            if (iniVar.LfdPath.StartsWith("." + Path.DirectorySeparatorChar.ToString()))
               return Path.Combine(ActualStammPath, iniVar.LfdPath.Substring(2));
            return iniVar.LfdPath;
         }
      }

      public static String FinanzPath
      {
         get
         {
            if (iniVar.FinanzPath.StartsWith("." + Path.DirectorySeparatorChar.ToString()))
               return Path.Combine(ActualStammPath, iniVar.FinanzPath.Substring(2));
            return iniVar.FinanzPath;
         }
      }

      /// <summary>
      /// The "Prot" subfolder of FinanzPath, resolved the same way.
      /// </summary>
      public static String FinanzProt
      {
         get { return Path.Combine(FinanzPath, "Prot"); }
      }

      /// <summary>
      /// Runs before the first use of any Globals member. It sets the demo edition and the defaults
      /// that ReadIni may overwrite, and it leaves StammDaten null until LoadStamm runs.
      /// </summary>
      static Globals()
      {
         setDemoMode();
         Display = new SeriellDisplayContainer();
         IsKeyExpired = false;

         IsSizing = true;
         Mandant = "kassa";
         iniVar.StammPath = Environment.CurrentDirectory;
         ActualStammPath = Environment.CurrentDirectory;

         iniVar.PW = "1543";
         MasterPwd = iniVar.PW;

         // The path starts with "./" or ".\" so that LfdPath and FinanzPath resolve it against
         // ActualStammPath.
         iniVar.LfdPath = "." + Path.DirectorySeparatorChar + "lfd" + Path.DirectorySeparatorChar;
         iniVar.FinanzPath = "." + Path.DirectorySeparatorChar + "Finanz" + Path.DirectorySeparatorChar;
         iniVar.BackupPath = "BAK_TAG";
         iniVar.BackupPathMon = "BAK_MON";
         iniVar.BackupPathZip = "";
         iniVar.BackupOneDrive = "";
         iniVar.FullScreen = true;
         iniVar.KioskMode = false;
         iniVar.StartAbre = false;
         StammDaten = null;
         iniVar.ProgWahlPin = false;
         iniVar.ProgPinX = 500;
         iniVar.ProgPinY = 100;
         iniVar.MonitorX = 10;
         iniVar.MonitorY = 10;
         iniVar.ActivLog = true;
         iniVar.ActivLogTaeglich = false;


      }

      /// <summary>
      /// Appends a trailing separator so that later string concatenation yields valid paths. Empty
      /// backup paths are left empty rather than becoming a bare separator.
      /// </summary>
      public static void checkPaths()
      {
         String sep = Path.DirectorySeparatorChar.ToString();
         if (!iniVar.StammPath.EndsWith(sep)) iniVar.StammPath += sep;
         if (!iniVar.LfdPath.EndsWith(sep)) iniVar.LfdPath += sep;
         if (!iniVar.FinanzPath.EndsWith(sep)) iniVar.FinanzPath += sep;
         if (!ActualStammPath.EndsWith(sep)) ActualStammPath += sep;
         if (!String.IsNullOrEmpty(iniVar.BackupPath) && !iniVar.BackupPath.EndsWith(sep)) iniVar.BackupPath += sep;
         if (!String.IsNullOrEmpty(iniVar.BackupPathMon) && !iniVar.BackupPathMon.EndsWith(sep)) iniVar.BackupPathMon += sep;
         if (!String.IsNullOrEmpty(iniVar.BackupPathZip) && !iniVar.BackupPathZip.EndsWith(sep)) iniVar.BackupPathZip += sep;
         if (!String.IsNullOrEmpty(iniVar.BackupOneDrive) && !iniVar.BackupOneDrive.EndsWith(sep)) iniVar.BackupOneDrive += sep;
      }

      public static void ReadIni()
      {
         String sIni = IniFile.getFileName();
         // The dictionary is first built from the current values, so keys missing from the file
         // keep their current settings. If the file does not exist, nothing changes.
         Dictionary<String, String> d = IniFile.MakeDict(iniVar);
         if (File.Exists(sIni))
         {
            d = IniFile.Read(sIni, MachinePC, d);
            iniVar = (Ini)IniFile.ParseDict(d, iniVar);
            // MasterPwd is refreshed because the file may override PW.
            MasterPwd = iniVar.PW;
         }
      }

      /// <summary>
      /// Writes the current iniVar to the same file and under the same machine name that ReadIni
      /// uses.
      /// </summary>
      public static void SaveIni()
      {
         String sIni = IniFile.getFileName();
         Dictionary<String, String> d = IniFile.MakeDict(iniVar);
         IniFile.Save(sIni, MachinePC, d);
      }

      /// <summary>
      /// Stops every worker first, so that no thread keeps using the old StammDaten or BonDaten
      /// while they are replaced.
      /// </summary>
      public static void LoadStamm(String strFilename, bool bStartThreads)
      {
         StopAllThreads();

         StammDaten = new FileStamm();
         StammDaten.FileName = strFilename;
         StammDaten.Init();
         // The first load reads only the local section. Its sys* flags are copied into the working
         // flags before the full load that follows.
         StammDaten.Load(StammSystem.strSectionLocal);
         StammDaten.TastLocal = StammDaten.sysTastLocal;
         StammDaten.TastPreis = StammDaten.sysTastPreis;
         StammDaten.TastPluNr = StammDaten.sysTastPluNr;
         StammDaten.DruckLocal = StammDaten.sysDruckLocal;
         StammDaten.ExtLocal = StammDaten.sysExtLocal;
         // The name becomes the PC name only when local keys are on; otherwise it is empty. Either
         // way, bMobile is false right after loading.
         MachineNameTaste = StammDaten.TastLocal ? MachinePC : "";
         KassaLog.write(log.level.INFO, "TastLocal: {0}\nTastPreis: {1}\nDruckLocal: {2}\nExtLocal: {3}\nMaschineNameTaste: '{4}'", StammDaten.TastLocal, StammDaten.TastPreis, StammDaten.DruckLocal, StammDaten.ExtLocal, MachineNameTaste);
         StammDaten.Load("");
         SignaturStatus.StammDaten = StammDaten;

         // Used only to read the RKSV mode and the register ID for the bon file name.
         DatenKassaFO FO = new DatenKassaFO(StammDaten, KassaLog.ErrorFormat);

         BonDaten = new FileBon();
         BonDaten.FileTagEnde = 0;
         BonDaten.FilePfadLFD = LfdPath;
         // Example: Mandant "kassa" with RKSV mode and KassenID "K1" gives "kassa_K1.lfd"; without
         // RKSV mode it gives "kassa.lfd". FileName_Monat is set to true for the bon file.
         BonDaten.FileNameEnd = Mandant + (FO.RKSV_Mode ? "_" + FO.KassenID : "") + ".lfd";
         BonDaten.FileName_Monat = true;

         OffeneBons = new FileBon();
         OffeneBons.FileTagEnde = 0;
         OffeneBons.FilePfadLFD = LfdPath;
         // Open bons use the non-monthly file "kassa.tbl" in the same lfd folder.
         OffeneBons.FileNameEnd = Mandant + ".tbl";
         OffeneBons.FileName_Monat = false;
         OffeneBons.CheckIfMonatExists(0);

         if (bStartThreads) StartAllThreads(false, $"LoadStamm({strFilename})");
      }

      /// <summary>
      /// Starts from the demo state, so a missing, rejected or unreadable key leaves demo mode in
      /// place. It returns true only after a key with entry 3 enabled has been fully applied.
      /// </summary>
      public static bool ReadKey(String strKeyFile)
      {
         setDemoMode();
         Demo = true;

         // ohne Datei 
         if (!File.Exists(strKeyFile))
         {
            KassaLog.write(log.level.INFO, "Keine Key-Datei vorhanden - Starte in DEMO-Mode.");
            return false;
         }
         try
         {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
               // The serial is the MD5 of the whole key file in Base32, with '=' padding removed.
               // It is computed before validation, so even a rejected file replaces strSerial.
               strSerial = Base32.ToString(md5.ComputeHash(File.ReadAllBytes(strKeyFile))).Replace("=", string.Empty);
            }

            SESAMKEY.SESAMKey _key = new SESAMKEY.SESAMKey();
            _key.Load(strKeyFile);

            // Returns with Demo still true.
            if (!_key.m_Ena[3].bEna) return false;         // falsche Datei im Stammdaten verzeichnis
            Demo = false;
            IsKeyExpired = _key.m_Ena[3].IsExpired;


            for (int i = 0; i < DruHead.Length; i++)
            {
               if (i < _key.m_szLine.Length)
               {
                  DruHead[i] = _key.m_szLine[i];
               }
               else
               {
                  DruHead[i] = "";
               }
            }

            // Edition entries 15 to 18 are checked in order, and a later enabled entry wins. For
            // example, with 16 and 17 both enabled the result is Komplett.
            VersionEnable = SESAMKEY.KasEnable.Basic;
            if (!_key.m_Ena[22].IsExpired) anzMobile = _key.m_Ena[22].nMode;
            // Padded on the right with '0' to at least 32 characters.
            AES_KEY = _key.m_szKennwort1.PadRight(32, '0');
            if (_key.m_Ena[15].IsEnabled) VersionEnable = SESAMKEY.KasEnable.Plus;
            if (_key.m_Ena[16].IsEnabled) VersionEnable = SESAMKEY.KasEnable.Gastro;
            if (_key.m_Ena[17].IsEnabled) { VersionEnable = SESAMKEY.KasEnable.Komplett; bIsKomplett = true; }
            if (_key.m_Ena[18].IsEnabled) VersionEnable = SESAMKEY.KasEnable.Server;
            bRestServerEnable = _key.m_Ena[21].IsEnabled;
            // Example: entry 14 enabled and entry 7 unexpired with nMode 2 gives nLager 3, which
            // IsLager maps to LagerArt.summe.
            if (_key.m_Ena[14].IsEnabled)
            {
               nLager = 1;
               if (!_key.m_Ena[7].IsExpired) nLager += _key.m_Ena[7].nMode;
            }
            if (_key.m_Ena[23].IsEnabled) bIsECR = true;
            if (_key.m_Ena[24].IsEnabled) bEtikett = true;

            KassaLog.write(log.level.INFO, "Key-Datei: {0}\n{1}\nVersion:{2}", strKeyFile, _key.m_Ena[3].ToString(), VersionEnable.ToString());
         }
         catch (Exception e) { setDemoMode(); KassaLog.FatalFormat("Exception Program: ReadKey({0}) {1}\n{2}", Path.Combine(ActualStammPath, Mandant) + ".key", e.Message, e.StackTrace); return false; }
         return true;
      }

      /// <summary>
      /// Only requests stops and does not wait for the threads. Display is not null-checked; the
      /// static constructor creates it.
      /// </summary>
      public static void StopAllThreads()
      {
         KassaLog.InfoFormat("StopAllThreads()");
         if (bonDruck != null) bonDruck.RequestStop();
         for (int i = 0; i < schankProt.Length; i++) if (schankProt[i] != null) schankProt[i].RequestStop();
         for (int i = 0; i < Schloss.Length; i++) if (Schloss[i] != null) Schloss[i].RequestStop();
         for (int i = 0; i < Scanner.Length; i++) if (Scanner[i] != null) Scanner[i].RequestStop();
         Import?.RequestStop();
         FileBon.BonThread?.RequestStop();
         AutoAbr?.RequestStop();
         Display.Threads(false);
         webServer?.Stop();
         EKBerater?.RequestStop();
      }

      /// <summary>
      /// With bTest set, a bon thread that is already running is kept. Otherwise the old one is
      /// asked to stop and a new one is started on the current StammDaten and BonDaten.
      /// </summary>
      public static void StartAllThreads(bool bTest = false, string strInfo = "")
      {
         KassaLog.InfoFormat($"StartAllThreads(bTest = {bTest}) {strInfo}");
         if (!bTest || FileBon.BonThread == null)
         {
            FileBonThread.logDelegate = KassaLog.ErrorFormat;
            FileBon.BonThread?.RequestStop();
            FileBon.BonThread = new FileBonThread(StammDaten, BonDaten);
            FileBon.BonThread?.Start();
         }

         XML_ImportSetup Setup = StammDaten.getStammSystem(StammSystem.Key.XML_Import).XmlImport;
         // The import thread starts only when foreign import is enabled, this register is not the
         // server, and the configured machine name is empty or equals this PC's name.
         if (Setup != null && Setup.FremdImportEnable && !Setup.bServer && (String.IsNullOrEmpty(Setup.MachineName) || Setup.MachineName == Environment.MachineName))
         {
            bFremdImport = Setup.FremdImportEnable;
            Import = new FileXML_Import(StammDaten, BonDaten);
            Import?.Start();
         }

         AutoAbr?.StartThread(false, StammDaten, KassaLog.ErrorFormat);
         EKBerater?.StartThread(false, StammDaten, KassaLog.ErrorFormat);
      }

      /// <summary>
      /// Runs only when IsMobile holds. The server object is created once and reused on later
      /// calls. If creating it throws, the field is reset to null, the error is logged and shown,
      /// and false is returned.
      /// </summary>
      public static bool webServerStart()
      {
         if (IsMobile())
         {
            MobileSetup S = StammDaten.getStammSystem(StammSystem.Key.Mobile).mobile;
            if (S.bServer) return false;
            if (webServer == null)
            {
               String strAdr = "";
               try
               {
                  IPHostEntry host;
                  host = Dns.GetHostEntry(Dns.GetHostName());
                  IPAddress[] IP = host.AddressList;
                  List<String> urls = WebServer.GetAddress(S.Port, true, S.bHTTPS);
                  urls.ForEach((s) => { strAdr += "\n" + s; });
                  String str = "Webserver start" + strAdr;
                  KassaLog.InfoFormat(str);
                  webServer = new WebServer(WebServer.SendResponse, urls.ToArray());
               }
               catch (Exception e)
               {
                  webServer = null;
                  KassaLog.FatalFormat("Webserver start: " + e.Message + ", \n" + e.StackTrace);
                  MyMessageBox.Show(null, "Handy Server\nkann nicht gestartet werden:\n" + e.Message + strAdr);
                  return false;
               }
            }

            webServer.Run();
            return true;
         }

         // For a non-mobile register the reference is cleared and false is returned.
         webServer = null;
         return false;
      }

      /// <summary>
      /// Each check lists every edition above it, so higher editions include lower features.
      /// </summary>
      public static bool IsBasic()
      {
         return
            VersionEnable == SESAMKEY.KasEnable.Basic ||
            VersionEnable == SESAMKEY.KasEnable.Plus ||
            VersionEnable == SESAMKEY.KasEnable.Gastro ||
            VersionEnable == SESAMKEY.KasEnable.Komplett ||
            VersionEnable == SESAMKEY.KasEnable.Server;
      }

      public static bool IsPlus()
      {
         return
            VersionEnable == SESAMKEY.KasEnable.Plus ||
            VersionEnable == SESAMKEY.KasEnable.Gastro ||
            VersionEnable == SESAMKEY.KasEnable.Komplett ||
            VersionEnable == SESAMKEY.KasEnable.Server;
      }

      public static bool IsGastro()
      {
         return
            VersionEnable == SESAMKEY.KasEnable.Gastro ||
            VersionEnable == SESAMKEY.KasEnable.Komplett ||
            VersionEnable == SESAMKEY.KasEnable.Server;
      }

      /// <summary>
      /// Gastro, Komplett and Server without a stock entry default to consumption. Otherwise nLager
      /// 1 to 3 selects a kind and any other value means none. For example, Plus with nLager 0
      /// gives kein.
      /// </summary>
      public static LagerArt IsLager()
      {
         if ((VersionEnable == SESAMKEY.KasEnable.Komplett || VersionEnable == SESAMKEY.KasEnable.Gastro || VersionEnable == SESAMKEY.KasEnable.Server) && nLager == 0)
         {
            return LagerArt.verbrauch;
         }
         switch (nLager)
         {
            case 1: return LagerArt.verbrauch;
            case 2: return LagerArt.menge;
            case 3: return LagerArt.summe;
            default: return LagerArt.kein;
         }
      }

      public static bool IsKomplett()
      {
         return
            VersionEnable == SESAMKEY.KasEnable.Komplett ||
            VersionEnable == SESAMKEY.KasEnable.Server;
      }

      /// <summary>
      /// Unlike IsKomplett, this relies on the flag set by key entry 17. In demo mode, where
      /// setDemoMode sets VersionEnable to Komplett, IsKomplett is true while this stays false
      /// unless an earlier key set the flag.
      /// </summary>
      public static bool IsNurKomplett()
      {
         return
            bIsKomplett ||
            VersionEnable == SESAMKEY.KasEnable.Server;
      }

      /// <summary>
      /// True only when anzMobile is above zero, a mobile setup exists, this register is not the
      /// server, the configured machine name is empty or matches this PC, and the setup is enabled.
      /// </summary>
      public static bool IsMobile()
      {
         if ((!bRestServerEnable && anzMobile <= 0)) return false;
         MobileSetup S = StammDaten.getStammSystem(StammSystem.Key.Mobile).mobile;
         if (S == null) return false;
         if (S.bServer) return false;
         if (!String.IsNullOrEmpty(S.MachineName) && S.MachineName != Environment.MachineName) return false;
         if (anzMobile <= 0) return false;
         return S.bEnable;
      }

      /// <summary>
      /// Without bTestPrg only the edition is checked. bTestPrg also requires an enabled adviser
      /// with a path, and bTestServer further requires a client setup with an IP address on the
      /// matching workstation.
      /// </summary>
      public static bool IsEKBerater(bool bTestPrg = false, bool bTestServer = false)
      {
         if (!IsKomplett()) return false;      // brauch ich die anderen Tests soll der Warning-Block kommen!
         if (!bTestPrg) return true;
         StammEKBerater eb = StammDaten.getStammEKBerater(false);
         if (eb == null) return false;
         if (!eb.Enable) return false;
         if (String.IsNullOrEmpty(eb.Pfad)) return false;
         if (bTestServer)
         {

            DatenKassaFO FO = new DatenKassaFO(StammDaten, null);
            if (eb.EK_SERVER) return false;
            if (String.IsNullOrEmpty(eb.EK_IP_Adr)) return false;
            if (!String.IsNullOrEmpty(FO.Workstation) && FO.Workstation != Environment.MachineName) return false;
         }
         return true;
      }

      public static bool IsECR()
      {
         return
            VersionEnable == SESAMKEY.KasEnable.Komplett ||
            VersionEnable == SESAMKEY.KasEnable.Server ||
            bIsECR;
      }

      /// <summary>
      /// Unlike IsKomplett, the Server edition alone does not qualify here; only Komplett or the
      /// flag from key entry 24 does.
      /// </summary>
      public static bool IsEtikett()
      {
         return
            VersionEnable == SESAMKEY.KasEnable.Komplett ||
            bEtikett;
      }

      /// <summary>
      /// Demo runs with the Komplett edition. bIsKomplett, bIsECR and bEtikett are not reset here.
      /// </summary>
      private static void setDemoMode()
      {
         VersionEnable = SESAMKEY.KasEnable.Komplett;
         strSerial = "DEMO - Mode";
         Demo = true;
         DruHead = new String[] { "Die Kassa - DEMO", "Max Muster - Softwareengineering", "www.kassensoftware.example", "email: info@kassensoftware.example", "Tel.: +43 000 000 0000" };
      }
   }
}
