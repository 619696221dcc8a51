using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// Background services on a copy of the example client data/kassa.prg: the file watcher between
	/// two tills on one shared folder, the backup and the mobile web server.
	/// </summary>
	[Collection("Globals")]
	public class ServicesTests : IDisposable
	{
		readonly string dir = Beispiel.Kopie("svc");
		readonly string prg;

		public ServicesTests()
		{
			prg = Path.Combine(dir, "kassa.prg");
			// A handheld on this machine's loopback address and its layout: one page with two
			// articles and the cash key.
			File.AppendAllText(prg, "\r\n[Mobile]\r\nIndex;Enable;Value;Name;IP;Bediener;Drucker\r\n0;True;1;Handy 1;127.0.0.1;0;0\r\n");
			File.WriteAllText(Path.Combine(dir, "kassa_Mobile.prg"),
				"[SeiteMobile]\r\nIndex;Enable;Font;Zeilen;Spalten;BackColor;ForeColor;Text;TastOff;FreiPos;Fullscreen;Image;Flags\r\n" +
				"0;True;0;2;5;FFF5F5F5;FF000000;Getränke;0;False;False;;#00000000\r\n\r\n" +
				"[TasteMobile]\r\nIndex;Enable;KeyID;Value;Mode;Font;BackColor;ForeColor;Text;DoubleX;DoubleY;PosX;PosY;Flags;BorderColor\r\n" +
				"0;True;FIX_ARTIKEL;0;0;0;FFF0E68C;FF000000;;1;1;0;0;#0100000000000000;FF696969\r\n" +
				"1;True;FIX_ARTIKEL;1;0;0;FFF0E68C;FF000000;;1;1;0;0;#0100000000000000;FF696969\r\n" +
				"2;True;BAR;0;0;0;FF90EE90;FF000000;Bar;1;1;0;0;#0000000000000000;FF696969\r\n");
			Beispiel.Mandant(dir);
			Globals.MachineNameTaste = "";
		}

		public void Dispose()
		{
			FileWatcher.StopWatcher();
			FileWatcher.sReloadFromStamm = null;
			FileWatcher.sReloadFromTisch = null;
			Globals.webServer?.Stop();
			Globals.webServer = null;
			Globals.anzMobile = 0;
			Globals.StopAllThreads();
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		[Fact]
		public void Aenderung_einer_anderen_Kassa_laedt_Stammdaten_und_Tische_neu()
		{
			// This till: the master data and the watcher as MainForm starts them.
			Globals.LoadStamm(prg, false);
			var stamm = new ManualResetEventSlim();
			var tische = new ManualResetEventSlim();
			FileWatcher.sReloadFromStamm = () => stamm.Set();
			FileWatcher.sReloadFromTisch = () => tische.Set();
			FileWatcher.StartWatcher(Globals.StammDaten.FileName, null, Path.Combine(Globals.OffeneBons.FilePfadLFD, Path.GetFileName(Globals.OffeneBons.FileNameEnd)), Globals.StammDaten.ImportExportPfadLang);

			// The other till: its own master data on the same file renames an article and saves.
			FileStamm andere = new FileStamm { FileName = prg };
			andere.Init();
			andere.Load("");
			andere.getStammPLU(0, false, false).Display = "Espresso";
			andere.Save("Global");

			Assert.True(stamm.Wait(5000), "kein Neuladen der Stammdaten");
			Assert.Equal("Espresso", Globals.StammDaten.getStammPLU(0, false, false).Display);

			// The mobile layout lives in kassa_Mobile.prg, watched on its own.
			stamm.Reset();
			StammSeite seite = (StammSeite)andere.getIStammElement(StammSeite.strSectionMobile, 0, true);
			seite.Text = "Terrasse";
			seite.Exist = true;
			andere.Save(Globals.strMobileSection);

			Assert.True(stamm.Wait(5000), "kein Neuladen des Handy-Layouts");
			Assert.Equal("Terrasse", ((StammSeite)Globals.StammDaten.getIStammElement(StammSeite.strSectionMobile, 0)).Text);

			// The other till puts an order on table 3: the open tables are read again.
			FileBon offen = new FileBon() { FilePfadLFD = Globals.OffeneBons.FilePfadLFD, FileNameEnd = "kassa.tbl", FileName_Monat = false };
			BonListe bestellung = new BonListe(new[] { new Bon(2, 1, false, 320, MwstTyp.Normal, "Cola") { TPLU_RC = true, MWST = 2000, PL_BON = true } });
			Bereich tisch = new Bereich(BereichArt.Tisch, 3, "Tisch 3");
			bestellung.setNummer(tisch, false);
			offen.getByBereichNum(FileBon.BereichStatus.Replace, tisch, bestellung.Bons);

			Assert.True(tische.Wait(5000), "kein Neuladen der Tische");
		}

		[Fact]
		public void Tages_und_Monatssicherung_im_Stammordner_sichern_einander_nicht_mit()
		{
			// The default backup folders BAK_TAG and BAK_MON both lie in the master data folder.
			Globals.iniVar.BackupPath = "BAK_TAG";
			Globals.iniVar.BackupPathMon = "BAK_MON";
			string strTag, strMon;
			Assert.True(DatenSicherung.CheckBackupPath(null, Globals.iniVar.BackupPath, false, out strTag));
			Assert.Equal(2, DatenSicherung.BackupAll(Globals.ActualStammPath, strTag));
			Assert.True(DatenSicherung.CheckBackupPath(null, Globals.iniVar.BackupPathMon, false, out strMon));
			Assert.Equal(2, DatenSicherung.BackupAll(Globals.ActualStammPath, strMon));
			Assert.Equal(2, DatenSicherung.BackupAll(Globals.ActualStammPath, strTag));
			Assert.True(File.Exists(Path.Combine(strTag, "kassa_Mobile.prg")));
			Assert.False(Directory.Exists(Path.Combine(strTag, "BAK_MON")));
		}

		[Fact]
		public void Handy_meldet_Bediener_an_liest_Seiten_und_Tasten_und_bucht_einen_Verkauf()
		{
			Globals.LoadStamm(prg, false);
			Globals.bonDruck = new BonDruck();
			// The licence is in force: without the phone licence there is no server.
			Assert.False(Globals.webServerStart());
			Assert.Null(Globals.webServer);

			// Behind that check: the server as webServerStart creates it, on a free loopback port.
			TcpListener frei = new TcpListener(IPAddress.Loopback, 0);
			frei.Start();
			MobileSetup S = Globals.StammDaten.getStammSystem(StammSystem.Key.Mobile).mobile;
			S.Port = ((IPEndPoint)frei.LocalEndpoint).Port;
			frei.Stop();
			List<string> urls = WebServer.GetAddress(S.Port, true, S.bHTTPS);
			Globals.webServer = new WebServer(WebServer.SendResponse, urls.ToArray());
			Globals.webServer.Run();

			WebClient web = new WebClient() { Encoding = Encoding.UTF8 };
			string url = string.Format("http://127.0.0.1:{0}/kassa/", S.Port);
			// Even then the server serves only as many handhelds as the licence counts (none in
			// demo mode); the test takes the count the phone licence would give.
			Assert.Contains("nicht angemeldet", web.DownloadString(url + "version"));
			Globals.anzMobile = 1;

			// The handheld's page comes from the html folder beside the master data.
			Directory.CreateDirectory(Path.Combine(dir, "html"));
			File.WriteAllText(Path.Combine(dir, "html", "kassa.html"), "<html>Handy</html>");
			Assert.Equal("<html>Handy</html>", web.DownloadString(url));
			// A path that climbs out of the html folder is refused: here the master data beside it.
			using (TcpClient tc = new TcpClient("127.0.0.1", S.Port))
			{
				NetworkStream ns = tc.GetStream();
				byte[] req = Encoding.ASCII.GetBytes("GET /kassa/kassa/../kassa.prg HTTP/1.0\r\nHost: 127.0.0.1\r\n\r\n");
				ns.Write(req, 0, req.Length);
				Assert.DoesNotContain("[PLU]", new StreamReader(ns).ReadToEnd());
			}

			string logon = web.DownloadString(url + "logon?PIN=1111");
			Assert.Contains("\"ret\":\"OK\"", logon);
			Assert.Contains("\"BedNum\":1", logon);
			Assert.Contains("\"ret\":\"fehler\"", web.DownloadString(url + "logon?pin=9999"));

			Assert.Contains("\"Text\":\"Getränke\"", web.DownloadString(url + "seiten"));
			string tasten = web.DownloadString(url + "tasten?Seite=0&bed=1");
			Assert.Contains("FIX_ARTIKEL_0_1", tasten);
			Assert.Contains("\"Text\":\"Kaffee\"", tasten);

			// A coffee, then cash: the handheld sends back the receipt list it got.
			string antwort = web.UploadString(url + "aktion", "{\"KeyID\":\"FIX_ARTIKEL\",\"KeyNum\":0,\"BedNum\":1,\"DisplayR\":\"\",\"BonList\":[]}");
			Assert.Contains("Kaffee", antwort);
			antwort = web.UploadString(url + "aktion", antwort.Replace("\"KeyID\":\"FIX_ARTIKEL\"", "\"KeyID\":\"BAR\"").Replace("\"KeyNum\":0", "\"KeyNum\":2"));

			Bon letzter = FileBon.LastBon(Globals.BonDaten.getFileName());
			Assert.Equal(Bon.Zeile.BonEnde, letzter.ZeileArt);
			Assert.Equal(280, letzter.Umsatz);
			Assert.Equal(1, letzter.Bediener);
		}
	}
}
