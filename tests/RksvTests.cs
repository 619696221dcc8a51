/*
 * Exercises the RKSV receipt path end to end in a per-test temp directory. Each test books
 * receipts through the global FileBon, then reads the stored JWS strings back through
 * SignaturStatus to check the signature, the chaining, the turnover counter, outage marking, the
 * DEP export, and FinanzOnline XML and web calls. The constructor points the shared Globals,
 * signature card and master data at fresh paths and a random till ID. Dispose resets the outage
 * flag and deletes the directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using SCard;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// RKSV: receipts booked through FileBon.AddListe are signed by the signature card stand-in,
	/// chained and entered into the DEP; the outage path; the DEP export; FinanzOnline against the
	/// web service stand-in.
	/// </summary>
	[Collection("Globals")]
	public class RksvTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own empty directory.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "rksv_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Random till ID made of K plus eight hex characters. It names the LFD file, and for the
		/// first receipt its SHA-256 is the chain start.
		/// </summary>
		readonly string kassenID = "K" + Guid.NewGuid().ToString("N").Substring(0, 8);

		public RksvTests()
		{
			Directory.CreateDirectory(dir);
			Globals.iniVar.LfdPath = Path.Combine(dir, "lfd") + Path.DirectorySeparatorChar;
			Globals.iniVar.FinanzPath = Path.Combine(dir, "Finanz") + Path.DirectorySeparatorChar;
			// Keeps the card's key file inside the directory that Dispose deletes.
			SignaturKarte.KeyFile = Path.Combine(dir, "karte.key");
			// The card is inserted and working, so bookings are signed unless a test sets
			// Ausgefallen.
			SignaturKarte.Ausgefallen = false;
			SignaturKarte.Eingesteckt = true;
			Globals.StammDaten = new FileStamm { FileName = Path.Combine(dir, "kassa.prg") };
			Globals.StammDaten.KassenID = kassenID;
			// The object is not kept; it is built only to set RKSV_Mode with Globals.StammDaten
			// passed in.
			new DatenKassaFO(Globals.StammDaten, null).RKSV_Mode = true;
			SignaturStatus.StammDaten = Globals.StammDaten;
			// Fixed 32-byte key in Base64; the turnover check decrypts with this same key.
			Bon.AES_KEY = Convert.ToBase64String(Enumerable.Range(1, 32).Select(i => (byte)i).ToArray());
			Globals.BonDaten = new FileBon { FilePfadLFD = Globals.iniVar.LfdPath, FileNameEnd = "kassa_" + kassenID + ".lfd", FileName_Monat = true };
		}

		public void Dispose()
		{
			// Ausgefallen is static, so it is reset here in case a test stopped before switching
			// it back.
			SignaturKarte.Ausgefallen = false;
			// Deletion errors are swallowed so a locked file cannot fail the run after the
			// asserts.
			try { Directory.Delete(dir, true); } catch (Exception) { }
		}

		static SignaturRet Buche(long preis)
		{
			return Buche(preis, out BonListe l);
		}

		/// <summary>
		/// Builds a receipt with one item priced preis cents and a cash end line for the same
		/// total, and books it as an invoice. The list is returned for printing: 420 shows up as
		/// "4,20".
		/// </summary>
		static SignaturRet Buche(long preis, out BonListe l)
		{
			l = new BonListe();
			l.Add(new Bon(1, 1, false, (int)preis, MwstTyp.Normal, "Kaffee") { bonArt = Bon.BonArt.Bar, ZeileArt = Bon.Zeile.BonZeile, TPLU_RC = true, PL_BON = true });
			l.Add(new Bon(Bon.BonArt.Bar, Bon.Zeile.BonEnde, "Bar", preis) { PL_BON = true });
			return Globals.BonDaten.AddListe(l, FileBon.BonArt.Rechnung);
		}

		static byte[] Sha256(string s)
		{
			using (SHA256Managed sha = new SHA256Managed()) return sha.ComputeHash(Encoding.UTF8.GetBytes(s));
		}

		[Fact]
		public void Beleg_ist_signiert_verkettet_und_zaehlt_den_Umsatz()
		{
			SignaturRet r1 = Buche(350);
			SignaturRet r2 = Buche(420);
			Assert.True(r1.success && r1.signiert && r2.success && r2.signiert);

			// The JWS strings are read back from the store by till ID and receipt number, not
			// taken from the return value.
			string jws1 = SignaturStatus.JWS(kassenID, r1.bon.BelegNummer);
			string jws2 = SignaturStatus.JWS(kassenID, r2.bon.BelegNummer);
			string[] t = jws2.Split('.');
			string[] f = SignaturStatus.Felder(jws2);
			// The signature part holds raw r and s, 32 bytes each, read below as unsigned big
			// integers.
			byte[] sig = Crypt.base64urldecode(t[2]);

			// Signatur prüft mit dem öffentlichen Schlüssel der Karte
			X509Certificate cert = new X509CertificateParser().ReadCertificate(SignaturKarte.ReadCertificate(SignaturKarte.ReaderName));
			// ECDSA check over the SHA-256 of header.payload, the JWS signing input.
			ECDsaSigner v = new ECDsaSigner();
			v.Init(false, (ECPublicKeyParameters)cert.GetPublicKey());
			Assert.True(v.VerifySignature(Sha256(t[0] + "." + t[1]), new BigInteger(1, sig, 0, 32), new BigInteger(1, sig, 32, 32)));
			Assert.Equal(Convert.ToBase64String(sig), r2.bon.Base64Signatur);
			// The QR text is the payload fields joined by '_', then the standard Base64 signature.
			Assert.Equal(r2.bon.QR(CODIERUNG.Base64), string.Join("_", f) + "_" + r2.bon.Base64Signatur);

			// Kette: Sig-Voriger-Beleg des zweiten Belegs = erste 8 Byte von SHA-256 des ersten JWS
			Assert.Equal(Convert.ToBase64String(Sha256(jws1).Take(8).ToArray()), f[12]);
			// The first receipt of a fresh till chains to the first 8 bytes of SHA-256 of the till
			// ID itself.
			Assert.Equal(Convert.ToBase64String(Sha256(kassenID).Take(8).ToArray()), SignaturStatus.Felder(jws1)[12]);
			Assert.Equal("4,20", f[5]);

			// Umsatzzähler (AES-256-ICM) = 3,50 + 4,20
			byte[] u = Crypt.crypt_icm(Convert.FromBase64String(f[10]), kassenID + r2.bon.BelegNummer, Bon.AES_KEY);
			// The counter is big-endian, so it is reversed for BitConverter on a little-endian
			// machine: 350 + 420 = 770.
			Array.Reverse(u);
			Assert.Equal(770, BitConverter.ToInt64(u, 0));
		}

		[Fact]
		public void Ausfall_der_Karte_wird_markiert_erfasst_und_gedruckt()
		{
			// A signed receipt first, so the failed one is not the first in the chain.
			Buche(100);
			SignaturKarte.Ausgefallen = true;
			SignaturRet r = Buche(200, out BonListe l);
			// Switched off before the asserts so the next booking signs normally again.
			SignaturKarte.Ausgefallen = false;

			// cansign without signiert: the receipt is still booked, but with a failure marker
			// instead of a signature.
			Assert.True(r.success && r.cansign && !r.signiert);
			Assert.Equal(Bon.AusgefallenB64, r.bon.Base64Signatur);
			Assert.NotEqual(new DateTime(0), SignaturStatus.AusfallBeginn);
			// During an outage the JWS signature part carries the failure text in base64url
			// instead of signature bytes.
			Assert.Equal("Sicherheitseinrichtung ausgefallen", Encoding.UTF8.GetString(Crypt.base64urldecode(SignaturStatus.JWS(kassenID, r.bon.BelegNummer).Split('.')[2])));

			// der Bon druckt den Ausfall
			BonBuffer bf = new BonDruck().GenerateRawBon(l, new StammDrucker(0) { QR_Code = true }, -1, true);
			// Only the first bf.Length bytes of the buffer hold the print.
			Assert.Contains("Sicherheitseinrichtung ausgefallen", Encoding.UTF8.GetString(bf.Bytes, 0, (int)bf.Length));

			// die nächste Signatur beendet den Ausfall und kettet an den markierten Beleg
			SignaturRet r2 = Buche(300);
			Assert.True(r2.signiert);
			// DateTime(0) means no outage is open.
			Assert.Equal(new DateTime(0), SignaturStatus.AusfallBeginn);
			// The chain value is the hash of the marked receipt's JWS, so failed receipts stay in
			// the chain.
			Assert.Equal(Convert.ToBase64String(Sha256(SignaturStatus.JWS(kassenID, r.bon.BelegNummer)).Take(8).ToArray()),
				SignaturStatus.Felder(SignaturStatus.JWS(kassenID, r2.bon.BelegNummer))[12]);
		}

		[Fact]
		public void DEP_Export_schreibt_die_Belege_des_Monats()
		{
			SignaturRet r1 = Buche(100);
			SignaturRet r2 = Buche(250);
			// From the first of the current month to one second before the next month.
			DateTime von = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
			ExportDEP_Thread exp = new ExportDEP_Thread(kassenID, von, von.AddMonths(1).AddSeconds(-1), ExportFlags.Keine);
			bool? ok = null;
			exp.Fertig += (s, e) => ok = e.bOK;
			Assert.True(exp.Start());
			// Waits up to 10 s; on timeout ok is still null, and Assert.True(ok) fails.
			SpinWait.SpinUntil(() => ok.HasValue, 10000);

			Assert.True(ok);
			string json = File.ReadAllText(exp.strFile);
			Assert.Equal(2, exp.nBelege);
			// Each JWS appears as a quoted JSON string, and the card certificate appears in
			// Base64.
			Assert.Contains("\"" + SignaturStatus.JWS(kassenID, r1.bon.BelegNummer) + "\"", json);
			Assert.Contains("\"" + SignaturStatus.JWS(kassenID, r2.bon.BelegNummer) + "\"", json);
			Assert.Contains(Convert.ToBase64String(SignaturKarte.ReadCertificate(SignaturKarte.ReaderName)), json);
		}

		[Fact]
		public void Monatsbeleg_XML_fuer_FinanzOnline()
		{
			// A zero-amount single-line receipt booked as Beleg gives a signed month receipt.
			BonListe l = new BonListe(new Bon(Bon.BonArt.Null, Bon.Zeile.BonEinzel, "Monatsbeleg", 0) { PL_BON = true });
			Assert.True(Globals.BonDaten.AddListe(l, FileBon.BonArt.Beleg).signiert);
			DatenKassaFO fo = new DatenKassaFO(Globals.StammDaten, null) { FaSte_Nummer = "123456789" };

			// Writes the file under FinanzPath and returns its text. The name is the till ID,
			// today's date, 7 padded to 007, and the kind.
			string xml = new FinanzOnlineXML(FinanzOnline.ART.Monatsbeleg, null, fo).ErstelleXML(7, l[0].QR(CODIERUNG.Base64), kassenID, out string strFile);

			Assert.Equal(kassenID + "_" + DateTime.Now.ToString("yyyyMMdd") + "_007_Monatsbeleg.xml", strFile);
			Assert.Equal(xml, File.ReadAllText(Path.Combine(Globals.FinanzPath, strFile)));
			Assert.Contains("<beleg>_R1-AT8_" + kassenID + "_" + l[0].BelegNummer + "_", xml);
			Assert.Contains("<fastnr>123456789</fastnr>", xml);

			// A till's failure notice with '&' and '<' in the customer info and the reason
			fo.KundenInfo = "Müller & Söhne <Filiale>";
			xml = new FinanzOnlineXML(FinanzOnline.ART.KAS_AUSFALL, null, fo).ErstelleXML(8, "Strom < 1 h & weg", kassenID, out strFile);
			// Parsing succeeds and the values come back unchanged, which shows '&' and '<' were
			// escaped.
			System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Parse(xml);
			Assert.Equal(new[] { "Müller & Söhne <Filiale>", "Strom < 1 h & weg" }, new[] { "kundeninfo", "begruendung" }.Select(s => doc.Descendants(doc.Root.Name.Namespace + s).Single().Value));
		}

		/// <summary>
		/// Starts the thread and waits up to 20 s for Fertig. On timeout it returns null, and the
		/// caller then fails when reading bOK.
		/// </summary>
		static FinanzOnlineEventArgs Sende(FinanzOnlineThread th)
		{
			FinanzOnlineEventArgs ret = null;
			th.Fertig += (s, e) => ret = e;
			Assert.True(th.Start());
			SpinWait.SpinUntil(() => ret != null, 20000);
			return ret;
		}

		[Fact]
		public void FinanzOnline_Registrierung_und_Ausfall_mit_Sonderzeichen()
		{
			// Local server with one participant; finally stops it even when an assert fails.
			FinanzOnlineServer server = new FinanzOnlineServer();
			server.AddTeilnehmer("TID12345", "BENID1", "PIN123");
			server.Start();
			try
			{
				DatenKassaFO fo = new DatenKassaFO(Globals.StammDaten, null) { FO_URL = server.URL, KundenInfo = "Wirt & Söhne <Bar>" };
				FinanzOnlineCredentials cred = new FinanzOnlineCredentials { strTID = "TID12345", strBENID = "BENID1", strPin = "PIN123" };
				FinanzOnlineThread th = new FinanzOnlineThread();
				th.SendParam = new FinanzOnlineStartParam { KassaFO = fo, art = FinanzOnline.ART.KAS_REGISTRIEREN, FO_cred = cred };
				// Registration first; the failure notice then uses the same credentials and a
				// reason containing '&'.
				Assert.True(Sende(th).bOK);
				th = new FinanzOnlineThread();
				th.SendParam = new FinanzOnlineStartParam { KassaFO = fo, art = FinanzOnline.ART.KAS_AUSFALL, FO_cred = cred, strParam = "Strom & Netz weg" };
				Assert.True(Sende(th).bOK);
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void FinanzOnline_Registrierung_und_Status()
		{
			FinanzOnlineServer server = new FinanzOnlineServer();
			server.AddTeilnehmer("TID12345", "BENID1", "PIN123");
			server.Start();
			try
			{
				DatenKassaFO fo = new DatenKassaFO(Globals.StammDaten, null) { FO_URL = server.URL };
				FinanzOnlineCredentials cred = new FinanzOnlineCredentials { strTID = "TID12345", strBENID = "BENID1", strPin = "PIN123" };
				FinanzOnlineThread th = new FinanzOnlineThread();
				th.SendParam = new FinanzOnlineStartParam { KassaFO = fo, art = FinanzOnline.ART.KAS_REGISTRIEREN, FO_cred = cred };
				Assert.True(Sende(th).bOK);
				// cred holds a session ID after registering, and the status call passes the same
				// cred object.
				Assert.NotEqual("", cred.strSessionID);

				// The same thread object and start parameters are sent again with only the kind
				// changed.
				th.SendParam.art = FinanzOnline.ART.KAS_STATUS;
				FinanzOnlineEventArgs status = Sende(th);
				Assert.True(status.bOK);
				// The status reply text lands in cred.strMsg.
				Assert.Contains("REGISTRIERT", cred.strMsg);
			}
			finally
			{
				server.Stop();
			}
		}
	}
}
