// Stand-in for the FinanzOnline web service of the tax authority (session service: login/logout;
// RKDB service: registration, outage, restart and retirement of the register and the signature
// unit, status queries, receipt check). An HttpListener on 127.0.0.1 answers the SOAP requests of
// FinanzOnlineSoap from what it is sent: it hands out session ids, refuses a wrong PIN and an
// unknown session, keeps the registrations and reports them back by status query. Point
// DatenKassaFO.FO_URL at URL to use it. A program of its own:
//     mono FinanzOnlineServer.exe --port N [--tid TID12345 --benid BENID1 --pin PIN123]
// listens on 127.0.0.1:N (the participant's credentials default to those shown).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace Kassa
{
	public class FinanzOnlineServer
	{
		enum FO_STATUS { KEIN, REGISTRIERT, AUSFALL, WIEDERINBETRIEB, AUSSERBETRIEB }
		class Eintrag { public FO_STATUS status; public DateTime tsStatus; public DateTime tsRegistrierung; }

		HttpListener listener;
		Thread thread;
		readonly object lockDaten = new object();
		/// <summary>TID to BENID and PIN.</summary>
		Dictionary<string, string[]> teilnehmer = new Dictionary<string, string[]>();
		HashSet<string> sessions = new HashSet<string>();
		Dictionary<string, Eintrag> kassen = new Dictionary<string, Eintrag>();
		Dictionary<string, Eintrag> se = new Dictionary<string, Eintrag>();

		public int Port { get; private set; }
		public string URL { get { return "http://127.0.0.1:" + Port + "/fonws/ws/sessionService"; } }

		public void AddTeilnehmer(string tid, string benid, string pin) { lock (lockDaten) teilnehmer[tid] = new[] { benid, pin }; }

		static void Main(string[] args)
		{
			FinanzOnlineServer server = new FinanzOnlineServer();
			string[] a = { "--port", "0", "--tid", "TID12345", "--benid", "BENID1", "--pin", "PIN123" };
			for (int i = 0; i + 1 < args.Length; i += 2)
				a[Array.IndexOf(a, args[i]) + 1] = args[i + 1];
			server.AddTeilnehmer(a[3], a[5], a[7]);
			server.Start(int.Parse(a[1]));
			Console.WriteLine("FinanzOnlineServer on " + server.URL);
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>Listens on the loopback port, 0 for a free one.</summary>
		public void Start(int port = 0)
		{
			TcpListener tcp = new TcpListener(IPAddress.Loopback, port);
			tcp.Start();
			Port = ((IPEndPoint)tcp.LocalEndpoint).Port;
			tcp.Stop();
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			thread = new Thread(Loop) { IsBackground = true };
			thread.Start();
		}

		public void Stop()
		{
			listener.Stop();
			listener.Close();
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				string antwort;
				try
				{
					string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(body);
					lock (lockDaten) antwort = Antwort(doc);
				}
				catch (Exception ex)
				{
					antwort = Envelope("rkdbResponse", "https://finanzonline.bmf.gv.at/rkdb", "-99", "Anfrage fehlerhaft: " + ex.Message, "");
				}
				byte[] b = Encoding.UTF8.GetBytes(antwort);
				ctx.Response.ContentType = "text/xml;charset=utf-8";
				ctx.Response.ContentLength64 = b.Length;
				ctx.Response.OutputStream.Write(b, 0, b.Length);
				ctx.Response.Close();
			}
		}

		static string Wert(XmlNode n, string name)
		{
			foreach (XmlNode c in n.SelectNodes("descendant::*"))
				if (c.LocalName == name) return c.InnerText.Trim();
			return "";
		}

		static XmlNode Element(XmlNode n, string name)
		{
			foreach (XmlNode c in n.SelectNodes("descendant::*"))
				if (c.LocalName == name) return c;
			return null;
		}

		static string Envelope(string response, string ns, string rc, string msg, string inhalt)
		{
			return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\"><S:Body>" +
				"<ns5:" + response + " xmlns:ns5=\"" + ns + "\">" + inhalt + "<ns5:rc>" + rc + "</ns5:rc>" +
				(msg.Length > 0 ? "<ns5:msg>" + WebUtility.HtmlEncode(msg) + "</ns5:msg>" : "") +
				"</ns5:" + response + "></S:Body></S:Envelope>";
		}

		string Antwort(XmlDocument doc)
		{
			const string nsSes = "https://finanzonline.bmf.gv.at/fon/ws/session";
			const string nsRkdb = "https://finanzonline.bmf.gv.at/rkdb";
			XmlNode n;
			if ((n = Element(doc, "loginRequest")) != null)
			{
				string[] t;
				if (!teilnehmer.TryGetValue(Wert(n, "tid"), out t) || t[0] != Wert(n, "benid") || t[1] != Wert(n, "pin"))
					return Envelope("loginResponse", nsSes, "-4", "Die Anmeldedaten (TID, BENID, PIN) sind ungültig.", "");
				string id = Guid.NewGuid().ToString("N").ToUpperInvariant();
				sessions.Add(id);
				return Envelope("loginResponse", nsSes, "0", "", "<ns5:id>" + id + "</ns5:id>");
			}
			if ((n = Element(doc, "logoutRequest")) != null)
			{
				sessions.Remove(Wert(n, "id"));
				return Envelope("logoutResponse", nsSes, "0", "", "");
			}
			if ((n = Element(doc, "rkdbRequest")) == null)
				return Envelope("rkdbResponse", nsRkdb, "-99", "Unbekannte Anfrage", "");
			if (!sessions.Contains(Wert(n, "id")))
				return Envelope("rkdbResponse", nsRkdb, "-1", "Die Session ID ist ungültig oder abgelaufen.", "");

			string kasse = Wert(n, "kassenidentifikationsnummer");
			string serial = Wert(n, "zertifikatsseriennummer");
			XmlNode x;
			if ((x = Element(n, "status_kasse")) != null)
				return Status(kassen, kasse, "Kasse");
			if ((x = Element(n, "status_see")) != null)
				return Status(se, serial, "Signaturerstellungseinheit");
			if (Element(n, "registrierung_kasse") != null)
				return Setze(kassen, kasse, FO_STATUS.REGISTRIERT, "Kasse");
			if (Element(n, "registrierung_se") != null)
				return Setze(se, serial.Length > 0 ? serial : Wert(n, "zertifikat"), FO_STATUS.REGISTRIERT, "Signaturerstellungseinheit");
			if (Element(n, "wiederinbetriebnahme_kasse") != null)
				return Setze(kassen, kasse, FO_STATUS.WIEDERINBETRIEB, "Kasse");
			if (Element(n, "wiederinbetriebnahme_se") != null)
				return Setze(se, serial, FO_STATUS.WIEDERINBETRIEB, "Signaturerstellungseinheit");
			FO_STATUS neu = Element(n, "ausserbetriebnahme") != null ? FO_STATUS.AUSSERBETRIEB : FO_STATUS.AUSFALL;
			if (Element(n, "ausfall_kasse") != null)
				return Setze(kassen, kasse, neu, "Kasse");
			if (Element(n, "ausfall_se") != null)
				return Setze(se, serial, neu, "Signaturerstellungseinheit");
			if (Element(n, "belegpruefung") != null)
			{
				// the receipt's register ID is the third field of the machine-readable code
				string[] f = Wert(n, "beleg").Split('_');
				Eintrag e;
				if (f.Length < 13 || !kassen.TryGetValue(f[2], out e) || e.status == FO_STATUS.AUSSERBETRIEB)
					return Envelope("rkdbResponse", nsRkdb, "-3", "", "<ns5:verificationState>FEHLER</ns5:verificationState>" +
						"<ns5:verificationTextualDescription>Kasse " + (f.Length > 2 ? f[2] : "") + " ist nicht registriert</ns5:verificationTextualDescription>");
				return Envelope("rkdbResponse", nsRkdb, "0", "", "<ns5:verificationState>OK</ns5:verificationState>");
			}
			return Envelope("rkdbResponse", nsRkdb, "-99", "Unbekannte Meldung", "");
		}

		string Setze(Dictionary<string, Eintrag> tab, string key, FO_STATUS status, string was)
		{
			Eintrag e;
			bool bDa = tab.TryGetValue(key, out e);
			if (key.Length == 0)
				return Envelope("rkdbResponse", "https://finanzonline.bmf.gv.at/rkdb", "-2",
					(was == "Kasse" ? "Kassenidentifikationsnummer" : "Zertifikatsseriennummer") + " fehlt", "");
			if (status == FO_STATUS.REGISTRIERT ? bDa : !bDa)
				return Envelope("rkdbResponse", "https://finanzonline.bmf.gv.at/rkdb", "-2",
					was + " " + key + (bDa ? " ist bereits registriert" : " ist nicht registriert"), "");
			if (!bDa) tab[key] = e = new Eintrag { tsRegistrierung = DateTime.Now };
			e.status = status;
			e.tsStatus = DateTime.Now;
			return Envelope("rkdbResponse", "https://finanzonline.bmf.gv.at/rkdb", "0", "", "");
		}

		string Status(Dictionary<string, Eintrag> tab, string key, string was)
		{
			Eintrag e;
			if (!tab.TryGetValue(key, out e))
				return Envelope("rkdbResponse", "https://finanzonline.bmf.gv.at/rkdb", "-2", was + " " + key + " ist nicht registriert", "");
			return Envelope("rkdbResponse", "https://finanzonline.bmf.gv.at/rkdb", "0", "",
				"<ns5:abfrage_ergebnis><status>" + e.status + "</status><ts_status>" + e.tsStatus.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz") +
				"</ts_status><ts_registrierung>" + e.tsRegistrierung.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz") + "</ts_registrierung></ns5:abfrage_ergebnis>");
		}
	}
}
