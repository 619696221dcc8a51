/*
 * Talks to the FinanzOnline web services by building SOAP envelopes as plain strings, posting them
 * to strURL and reading values out of the reply by text search. Login sends a session request, and
 * the session id comes back in Result.id. This class does not copy that id into the credentials,
 * so it must be stored in FO_cred.strSessionID before the rkdb operations run. Those operations
 * read tid, benid, strSessionID, strPaketNr and bTest from the same FinanzOnlineCredentials
 * object. Every public request goes through QuerySession, which turns the reply into a Result.
 */
using System;
using System.IO;
using System.Xml;
using System.Net;

namespace Kassa
{
	class FinanzOnlineSoap {

		/// <summary>
		/// Optional log sink; when it is null, Log discards everything, so logging can be switched
		/// off by passing null to the constructor.
		/// </summary>
		LogFormat logDelegate;

		public const string DefaultURL = "https://finanzonline.bmf.gv.at:443/fonws/ws/sessionService";
		/// <summary>
		/// Service address, from the register data (DatenKassaFO.FO_URL).
		/// </summary>
		public string strURL = DefaultURL;

		private void Log(string strFormat, params object [] args)
		{
			if ( logDelegate != null) logDelegate(strFormat, args);
		}

		public FinanzOnlineSoap( LogFormat _logWrite)
		{
			logDelegate = _logWrite;
		}

		/// <summary>
		/// Returns an empty string for null or empty strValue, so the element is left out of the
		/// request entirely. Example: template &lt;rkdb:kundeninfo&gt;?&lt;/rkdb:kundeninfo&gt;
		/// with value A&amp;B yields &lt;rkdb:kundeninfo&gt;A&amp;amp;B&lt;/rkdb:kundeninfo&gt;
		/// followed by a newline.
		/// </summary>
		private string Optional( string strTag, string strValue)
		{
			if ( string.IsNullOrEmpty( strValue)) return "";

			// The "?" placeholder in the template receives the value; the value is
			// XML-escaped.
			return strTag.Replace("?", System.Security.SecurityElement.Escape(strValue)) + Environment.NewLine;
		}

		/// <summary>
		/// Declares the ses prefix used by the login and logout bodies; rkdb calls use
		/// rkdbRequestEnvelope instead, which declares the rkdb prefix.
		/// </summary>
		private string SessionEnvelope( string xmlBody) {
			return  "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine +
					"<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:ses=\"https://finanzonline.bmf.gv.at/fon/ws/session\">" + Environment.NewLine +
					"<soapenv:Header/>" + Environment.NewLine +
					"<soapenv:Body>" + Environment.NewLine +
					xmlBody + Environment.NewLine +
					"</soapenv:Body>" + Environment.NewLine +
					"</soapenv:Envelope>";
		}

		/// <summary>
		/// Sends the fixed herstellerid string along with the credentials; the reply's session id
		/// arrives in Result.id and is not written back into FO_cred here.
		/// </summary>
		public Result Login( FinanzOnlineCredentials FO_cred)
		{
			return Login( FO_cred.strTID, FO_cred.strBENID, FO_cred.strPin, "YOUR_HERSTELLER_ID"	 );
		}

		private Result Login(string tid, string benid, string pin, string herstellerid)
		{
			Log("FinanzOnline: Session Login");

			string sessionBody = "<ses:loginRequest>" + Environment.NewLine +
								 "<ses:tid>" + System.Security.SecurityElement.Escape(tid) + "</ses:tid>" + Environment.NewLine +
								 "<ses:benid>" + System.Security.SecurityElement.Escape(benid) + "</ses:benid>" + Environment.NewLine +
								 "<ses:pin>" + System.Security.SecurityElement.Escape(pin) + "</ses:pin>" + Environment.NewLine +
								 "<ses:herstellerid>" + herstellerid + "</ses:herstellerid>" + Environment.NewLine +
								 "</ses:loginRequest>";

			// bLog is false so the request envelope, which contains the PIN, is not written to the
			// log; QuerySession still logs the response.
			return QuerySession(SessionEnvelope(sessionBody), false);
		}

		public Result Logout( FinanzOnlineCredentials FO_cred)
		{
			// Ends the session whose id is held in FO_cred.strSessionID; this method leaves that
			// field unchanged.
			return Logout( FO_cred.strTID, FO_cred.strBENID, FO_cred.strSessionID );
		}

		private Result Logout(string tid, string benid, string sessionId)
		{
			Log("FinanzOnline: Session Logout");

			string sessionBody = "<ses:logoutRequest>" + Environment.NewLine +
								 "<ses:tid>" + System.Security.SecurityElement.Escape(tid) + "</ses:tid>" + Environment.NewLine +
								 "<ses:benid>" + System.Security.SecurityElement.Escape(benid) + "</ses:benid>" + Environment.NewLine +
								 "<ses:id>" + sessionId + "</ses:id>" + Environment.NewLine +
								 "</ses:logoutRequest>";

			return QuerySession(SessionEnvelope(sessionBody));
		}

		private string rkdbRequestEnvelope(FinanzOnlineCredentials FO_cred, string xmlBody)
			{
			// Outer frame for every rkdb call: tid, benid and session id from FO_cred, then
			// art_uebermittlung T when bTest is set and P otherwise, followed by the caller's body
			// inside rkdbRequest.
			string request =
				"<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine +
				"<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:rkdb=\"https://finanzonline.bmf.gv.at/rkdb\">" + Environment.NewLine +
				"<soapenv:Header/>" + Environment.NewLine +
				"<soapenv:Body>" + Environment.NewLine +
				"<rkdb:rkdbRequest>" + Environment.NewLine +
				"<rkdb:tid>" + System.Security.SecurityElement.Escape(FO_cred.strTID) + "</rkdb:tid>" + Environment.NewLine +
				"<rkdb:benid>" + System.Security.SecurityElement.Escape(FO_cred.strBENID) + "</rkdb:benid>" + Environment.NewLine +
				"<rkdb:id>" + FO_cred.strSessionID + "</rkdb:id>" + Environment.NewLine +
				"<rkdb:art_uebermittlung>" + (FO_cred.bTest ? "T" : "P") + "</rkdb:art_uebermittlung>" + Environment.NewLine;

			request += xmlBody + Environment.NewLine;

			request +=
				"</rkdb:rkdbRequest>" + Environment.NewLine +
				"</soapenv:Body>" + Environment.NewLine +
				"</soapenv:Envelope>";

				return request;
			}

		/// <summary>
		/// Puts the body inside an rkdb:rkdb element headed by the package number and a creation
		/// timestamp, then passes it to rkdbRequestEnvelope; the registration, outage, resumption,
		/// decommissioning and receipt-check calls take this path.
		/// </summary>
		private string rkdbEnvelope(FinanzOnlineCredentials FO_cred, string xmlBody)
			{
			// The timestamp is the local clock, to the second, with no zone or fraction.
			string rkdb =
					"<rkdb:rkdb>" + Environment.NewLine +
				    "<rkdb:paket_nr>" + FO_cred.strPaketNr + "</rkdb:paket_nr>" + Environment.NewLine +
					"<rkdb:ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</rkdb:ts_erstellung>" + Environment.NewLine;

				rkdb += xmlBody + Environment.NewLine;

				rkdb += "</rkdb:rkdb>";

				return rkdbRequestEnvelope(FO_cred, rkdb);
			}

		public Result BelegCheck(FinanzOnlineCredentials FO_cred, string strKundenInfo, string strBeleg)
		{
			// Sends a single record, so satznr is fixed at 1; kundeninfo is left out when
			// strKundenInfo is empty.
			string rkdb =
					 "<rkdb:belegpruefung>" + Environment.NewLine +
					 "<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
					 Optional("<rkdb:kundeninfo>?</rkdb:kundeninfo>", strKundenInfo) +
					 "<rkdb:beleg>" + strBeleg + "</rkdb:beleg>" + Environment.NewLine +
					 "</rkdb:belegpruefung>";

			return QuerySession(rkdbEnvelope(FO_cred, rkdb));
		}

		public Result Status_Kasse(FinanzOnlineCredentials FO_cred, string strKassenID)
		{
			Log("FinanzOnline: Kassa-Status abfragen {0}", strKassenID);

			// Unlike most rkdb calls, this puts paket_nr and ts_erstellung into its own
			// status_kasse element and skips rkdbEnvelope.
			string rkdbBody =
				 "<rkdb:status_kasse>" + Environment.NewLine +
				 "<rkdb:paket_nr>" + FO_cred.strPaketNr + "</rkdb:paket_nr>" + Environment.NewLine +
				 "<rkdb:ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</rkdb:ts_erstellung>" + Environment.NewLine +
				 "<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
				 "<rkdb:kassenidentifikationsnummer>" + System.Security.SecurityElement.Escape(strKassenID) + "</rkdb:kassenidentifikationsnummer>" + Environment.NewLine +
				 "</rkdb:status_kasse>";

			Result ret = QuerySession(rkdbRequestEnvelope(FO_cred, rkdbBody));

			// A reply code of "-1" empties FO_cred.strSessionID, so later rkdb requests send an
			// empty id until a new one is stored.
			if (ret.rc == "-1")	FO_cred.strSessionID = "";

			return ret;
		}

		public Result Registrierung_Kasse(FinanzOnlineCredentials FO_cred, string strKassenID, string strAESKey,string strKundeninfo)
		{
			// strAESKey is inserted into benutzerschluessel as given, without XML escaping, while
			// the register id is escaped.
			string rkdbBody =
				 "<rkdb:registrierung_kasse>" + Environment.NewLine +
				 "<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
				 Optional("<rkdb:kundeninfo>?</rkdb:kundeninfo>", strKundeninfo) +
				 "<rkdb:kassenidentifikationsnummer>" + System.Security.SecurityElement.Escape(strKassenID) + "</rkdb:kassenidentifikationsnummer>" + Environment.NewLine +
				 "<rkdb:benutzerschluessel>" + strAESKey + "</rkdb:benutzerschluessel>" + Environment.NewLine +
				 "</rkdb:registrierung_kasse>";

			return QuerySession( rkdbEnvelope( FO_cred, rkdbBody));
		}

		public Result Ausfall_Kasse(FinanzOnlineCredentials FO_cred, string strKassenID, string strKundeninfo, string strZeit, string strGrund)
		{
			// strZeit goes into beginn_ausfall as given, so the caller supplies the formatted
			// time; only the reason and the register id are escaped.
			string rkdbBody =
					"<rkdb:ausfall_kasse>" + Environment.NewLine +
					"<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
					Optional("<rkdb:kundeninfo>?</rkdb:kundeninfo>", strKundeninfo) +
					"<rkdb:kassenidentifikationsnummer>" + System.Security.SecurityElement.Escape(strKassenID) + "</rkdb:kassenidentifikationsnummer>" + Environment.NewLine +

					"<rkdb:ausfall>" + Environment.NewLine +
					"<rkdb:begruendung>" + System.Security.SecurityElement.Escape(strGrund) + "</rkdb:begruendung>" + Environment.NewLine +
					"<rkdb:beginn_ausfall>" + strZeit + "</rkdb:beginn_ausfall>" + Environment.NewLine +
					"</rkdb:ausfall>" + Environment.NewLine +
					"</rkdb:ausfall_kasse>";

			return QuerySession( rkdbEnvelope( FO_cred, rkdbBody));
		}

		public Result Wiederinbetriebnahme_Kasse(FinanzOnlineCredentials FO_cred, string strKassenID, string strKundeninfo, string strZeit)
		{
			// strZeit becomes ende_ausfall as given.
			string rkdbBody =
					"<rkdb:wiederinbetriebnahme_kasse>" + Environment.NewLine +
					"<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
					Optional("<rkdb:kundeninfo>?</rkdb:kundeninfo>", strKundeninfo) +
					"<rkdb:kassenidentifikationsnummer>" + System.Security.SecurityElement.Escape(strKassenID) + "</rkdb:kassenidentifikationsnummer>" + Environment.NewLine +
					"<rkdb:ende_ausfall>" + strZeit + "</rkdb:ende_ausfall>" + Environment.NewLine +
					"</rkdb:wiederinbetriebnahme_kasse>";

			return QuerySession( rkdbEnvelope( FO_cred, rkdbBody));
		}

		public Result Ausserbetriebnahme_Kasse(FinanzOnlineCredentials FO_cred, string strKassenID, string strKundeninfo, string strGrund)
		{
			// The reason sits inside an ausserbetriebnahme element, nested in the same outer
			// element that Ausfall_Kasse uses.
			string rkdbBody =
					 "<rkdb:ausfall_kasse>" + Environment.NewLine +
					 "<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
					 Optional("<rkdb:kundeninfo>?</rkdb:kundeninfo>", strKundeninfo) +
					 "<rkdb:kassenidentifikationsnummer>" + System.Security.SecurityElement.Escape(strKassenID) + "</rkdb:kassenidentifikationsnummer>" + Environment.NewLine +
					 "<rkdb:ausserbetriebnahme>" + Environment.NewLine +
					 "<rkdb:begruendung>" + System.Security.SecurityElement.Escape(strGrund) + "</rkdb:begruendung>" + Environment.NewLine +
					 "</rkdb:ausserbetriebnahme>" + Environment.NewLine +
					 "</rkdb:ausfall_kasse>";
			return QuerySession(rkdbEnvelope(FO_cred, rkdbBody));
		}

		public Result Status_SE(FinanzOnlineCredentials FO_cred, string strSerienNummer)
		{
			// Like Status_Kasse, this carries paket_nr and ts_erstellung itself and goes straight
			// to rkdbRequestEnvelope; the serial number is sent as given, marked hex="true".
			string rkdbBody =
				 "<rkdb:status_see>" + Environment.NewLine +
				 "<rkdb:paket_nr>" + FO_cred.strPaketNr + "</rkdb:paket_nr>" + Environment.NewLine +
				 "<rkdb:ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</rkdb:ts_erstellung>" + Environment.NewLine +
				 "<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
				 "<rkdb:zertifikatsseriennummer hex = \"true\">" + strSerienNummer + "</rkdb:zertifikatsseriennummer>" + Environment.NewLine +
				 "</rkdb:status_see>";

			Result ret = QuerySession(rkdbRequestEnvelope(FO_cred, rkdbBody));

			// Same session reset as Status_Kasse on a "-1" reply code.
			if (ret.rc == "-1")	FO_cred.strSessionID = "";
			
			return ret;
		}

		public Result Registrierung_SE(FinanzOnlineCredentials FO_cred, string strAnbieter, string strSerienNummer, string strZertifikat, string strKundeninfo)
		{
			// art_se is fixed to a signature card; the serial number and the certificate are each
			// omitted when empty, while vda_id is always sent as given.
			string rkdbBody =
				 "<rkdb:registrierung_se>" + Environment.NewLine +
				 "<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
				 Optional("<rkdb:kundeninfo>?</rkdb:kundeninfo>", strKundeninfo) +
				 "<rkdb:art_se>SIGNATURKARTE</rkdb:art_se>" + Environment.NewLine +
				 "<rkdb:vda_id>" + strAnbieter + "</rkdb:vda_id>" + Environment.NewLine +
				 Optional("<rkdb:zertifikatsseriennummer hex=\"true\">?</rkdb:zertifikatsseriennummer>", strSerienNummer) +
				 Optional("<rkdb:zertifikat>?</rkdb:zertifikat>", strZertifikat) +
				 "</rkdb:registrierung_se>";

			return QuerySession(rkdbEnvelope(FO_cred, rkdbBody));
		}

		public Result Ausfall_SE(FinanzOnlineCredentials FO_cred, string strSerienNummer, string strKundeninfo, string strZeit, string strGrund)
		{
			string rkdbBody =
					"<rkdb:ausfall_se>" + Environment.NewLine +
					"<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
					Optional("<rkdb:kundeninfo>?</rkdb:kundeninfo>", strKundeninfo) +
					"<rkdb:zertifikatsseriennummer hex=\"true\">" + strSerienNummer + "</rkdb:zertifikatsseriennummer>" + Environment.NewLine +

					"<rkdb:ausfall>" + Environment.NewLine +
					"<rkdb:begruendung>" + System.Security.SecurityElement.Escape(strGrund) + "</rkdb:begruendung>" + Environment.NewLine +
					"<rkdb:beginn_ausfall>" + strZeit + "</rkdb:beginn_ausfall>" + Environment.NewLine +
					"</rkdb:ausfall>" + Environment.NewLine +
					"</rkdb:ausfall_se>";

			return QuerySession(rkdbEnvelope(FO_cred, rkdbBody));
		}

		public Result Wiederinbetriebnahme_SE(FinanzOnlineCredentials FO_cred, string strSerienNummer, string strKundeninfo, string strZeit)
		{
			string rkdbBody =
					"<rkdb:wiederinbetriebnahme_se>" + Environment.NewLine +
					"<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
					Optional("<rkdb:kundeninfo>?</rkdb:kundeninfo>", strKundeninfo) +
					"<rkdb:zertifikatsseriennummer hex=\"true\">" + strSerienNummer + "</rkdb:zertifikatsseriennummer>" + Environment.NewLine +
					"<rkdb:ende_ausfall>" + strZeit + "</rkdb:ende_ausfall>" + Environment.NewLine +
					"</rkdb:wiederinbetriebnahme_se>";

			return QuerySession(rkdbEnvelope(FO_cred, rkdbBody));
		}

		public Result Ausserbetriebnahme_SE(FinanzOnlineCredentials FO_cred, string strSerienNummer, string strKundeninfo, string strGrund)
		{
			// Same layout as Ausserbetriebnahme_Kasse, with the certificate serial number in place
			// of the register id.
			string rkdbBody =
					 "<rkdb:ausfall_se>" + Environment.NewLine +
					 "<rkdb:satznr>1</rkdb:satznr>" + Environment.NewLine +
					 Optional("<rkdb:kundeninfo>?</rkdb:kundeninfo>", strKundeninfo) +
					 "<rkdb:zertifikatsseriennummer hex=\"true\">" + strSerienNummer + "</rkdb:zertifikatsseriennummer>" + Environment.NewLine +
					 "<rkdb:ausserbetriebnahme>" + Environment.NewLine +
					 "<rkdb:begruendung>" + System.Security.SecurityElement.Escape(strGrund) + "</rkdb:begruendung>" + Environment.NewLine +
					 "</rkdb:ausserbetriebnahme>" + Environment.NewLine +
					 "</rkdb:ausfall_se>";
			return QuerySession(rkdbEnvelope(FO_cred, rkdbBody));
		}

		/// <summary>
		/// Outcome of one request: rc is the reply code as text, "0" for success and empty when
		/// none was parsed or the exchange failed; msg collects readable lines; id holds the id
		/// read from the reply.
		/// </summary>
		public class Result
		{
			public string rc;
			public string msg;
			public string detail;
			public string id;

			/// <summary>
			/// All fields start as empty strings, so callers can test Length without null checks.
			/// </summary>
			public Result()
			{
				rc = "";
				msg = "";
				id = "";
				detail = "";
			}

			public Result( string _msg)
			{
				rc = "";
				msg = _msg;
				id = "";
				detail = "";
			}

			/// <summary>
			/// Adds a separator only when msg already has text; empty input is ignored, and a msg
			/// that is just a line break is left untouched. Example: msg "A" plus "B" gives "A",
			/// newline, "B".
			/// </summary>
			public void AddMsgLine(string Msg)
			{
				if (string.IsNullOrEmpty(Msg)) return;

				if (msg == "\n") return;
				if (msg == Environment.NewLine) return;

				if ( msg.Length > 0) msg += Environment.NewLine;

				msg += Msg;
			}
		}

		/// <summary>
		/// Posts one envelope and maps the reply to a Result. Request creation and XML loading
		/// happen before the try, so a malformed envelope throws to the caller. Errors while
		/// sending or reading are caught and their message is appended to msg.
		/// </summary>
		private Result QuerySession(string xml, bool bLog = true) {

			if (bLog) Log(xml);

			Result ret = new Result();

			HttpWebRequest request = CreateRequest();
			var soapEnvelopeXml = new XmlDocument();
			// Parsing here also makes sure the hand-built string is well-formed before anything is
			// sent.
			soapEnvelopeXml.LoadXml(xml);

			try
			{
				using (Stream stream = request.GetRequestStream()) {
					soapEnvelopeXml.Save(stream);
				}

				using (WebResponse response = request.GetResponse())
				{
					using (StreamReader rd = new StreamReader(response.GetResponseStream()))
					{
						string soapResult = rd.ReadToEnd();

						// Inserts line breaks between tags only to make the logged reply readable.
						Log(soapResult.Replace( "><", ">" + Environment.NewLine + "<"));

						// Values are found by text search for ns5-prefixed tags, so a reply using
						// another prefix yields empty rc and msg.
						ret.rc	 = getNode(soapResult, "ns5:rc");
						ret.msg  = getNode(soapResult, "ns5:msg");

						if( existsNode(soapResult, "ns5:id")) ret.id = getNode(soapResult, "ns5:id");

						// A receipt-check reply adds its verification state: after " - " when msg
						// already has text, otherwise behind the Beleg Prüfung label.
						if ( existsNode(soapResult, "ns5:verificationState"))
							{
							if( ret.msg.Length > 0) ret.msg += " - "; else ret.msg = "Beleg Prüfung: ";
							ret.msg += getNode(soapResult, "ns5:verificationState" );
							}

						// For any code other than "0", the textual and detailed verification
						// messages are added; each argument starts with a line break, so it is
						// never empty and AddMsgLine always appends it.
						if ( ret.rc != "0")
							{
							string vtd = getNode(soapResult, "ns5:verificationTextualDescription");
							ret.AddMsgLine(Environment.NewLine + vtd);

							vtd = getNode(soapResult, "ns5:verificationResultDetailedMessage");
							ret.AddMsgLine(Environment.NewLine + vtd);
							}

						// A status reply nests its details in abfrage_ergebnis; the inner status
						// and timestamp tags are searched without a prefix inside that extracted
						// text.
						var abfrage_ergebnis = getNode(soapResult, "ns5:abfrage_ergebnis");

						if ( abfrage_ergebnis.Length > 0) {

							if( ret.rc == "0") ret.msg = "Übermittlung OK";

							ret.AddMsgLine("Abfrage Ergebnis: " + getNode(abfrage_ergebnis, "status"));

							// Keeps the first 19 characters (date and time to the second) and
							// replaces T with a space; a shorter value throws inside the try, and
							// its message is appended.
							if ( existsNode( abfrage_ergebnis, "ts_status"))
								ret.AddMsgLine("Status vom: " + getNode(abfrage_ergebnis, "ts_status").Substring(0, 19).Replace('T', ' '));

							if (existsNode(abfrage_ergebnis, "ts_registrierung"))
								ret.AddMsgLine("Registriert: " + getNode(abfrage_ergebnis, "ts_registrierung").Substring(0, 19).Replace('T', ' '));
							}
					}
				}
			}
			catch (Exception ex) {
				// Keeps any text already parsed, separated by a space, and clears a "0" code, so a
				// failed exchange never reports success.
				ret.msg += (ret.msg.Length > 0 ? " " : "") + ex.Message;
				if (ret.rc == "0") ret.rc = "";
			}

			// A successful reply that produced no text still gets a default message.
			if ( ret.rc == "0" && ret.msg.Length == 0)
				ret.msg = "Übermittlung OK";

			// Response text is copied raw out of the XML, so entities such as &amp; are decoded
			// only here.
			ret.msg = WebUtility.HtmlDecode(ret.msg);

			Log("FinanzOnlineSoap Query: {0} - {1}", ret.rc, ret.msg);

			return ret;
		}

		private HttpWebRequest CreateRequest() {
			// A new request is created for each call, so a changed strURL takes effect on the next
			// query.
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);

			request.Headers.Add("SOAP:Action");
			request.ContentType = "text/xml;charset=\"utf-8\"";
			request.Accept = "text/xml";
			request.Method = "POST";
			return request;
		}

		/// <summary>
		/// Matches only the exact opening tag with no attributes.
		/// </summary>
		private static bool existsNode(string xml, string node)
			{
			return ( xml.IndexOf("<" + node + ">") >= 0);
			}

		/// <summary>
		/// Returns the text between the first opening tag and the first closing tag, or "" when
		/// either is missing or out of order. Example: node "ns5:rc" in
		/// "&lt;ns5:rc&gt;0&lt;/ns5:rc&gt;": p1 is 0, len is 8, p2 is 9, so Substring(8, 1) returns
		/// "0".
		/// </summary>
		private static string getNode(string xml, string node)
			{
			int p1 = xml.IndexOf("<" + node + ">");
			int p2 = xml.IndexOf("</" + node + ">");
			if (p1 >= 0 && p2 > p1)
				{
				int len = node.Length + 2;
				return xml.Substring(p1 + len, p2 - p1 - len);
				}

			return "";
			}

		}
}
