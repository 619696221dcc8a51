/*
 * Builds the XML packets for the tax authority's register database (signature card and register
 * registration, outage, return to service, shutdown, and receipt checks), writes them to
 * Globals.FinanzPath, and turns such XML back into printable Bon lines. ErstelleXML first stores
 * the packet number and the reason or receipt text in instance fields. It then chooses a builder
 * by the inherited art value. The builders read those fields, so they only give correct output
 * when called through it. PrintBonAusXML is static and works out the packet type from which
 * elements the text contains, not from an instance. SignaturRet carries the outcome of a signature
 * operation and packs part of it into a byte array and back.
 */
namespace Kassa {
	using System;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;
	using System.IO;
	using DEP;

	/// <summary>
	/// Uses the art, sig and KassaFO fields it inherits; PaketNr and GrundBeleg are per-call state
	/// that ErstelleXML overwrites on every call.
	/// </summary>
	public class FinanzOnlineXML : FinanzOnline
		{
		/// <summary>
		/// Written in full into paket_nr, while the file name only keeps the last three digits,
		/// e.g. 1042 gives "042", so packet numbers 1000 apart share a name on the same day.
		/// </summary>
		ulong PaketNr;
		/// <summary>
		/// Holds a reason code for outage and shutdown packets, where it is escaped into
		/// begruendung, or the whole receipt string for receipt packets, where it goes into beleg
		/// as is.
		/// </summary>
		string GrundBeleg;

		/// <summary>
		/// art is fixed for the life of the instance and alone decides which builder ErstelleXML
		/// runs.
		/// </summary>
		public FinanzOnlineXML(ART _art, StammSignatur _sig, DatenKassaFO _KassaFO)
			{
			art = _art;
			sig = _sig;
			KassaFO = _KassaFO;
			}

		/// <summary>
		/// Null and empty give an empty string; a code not listed here, e.g. "3", gives
		/// "undefiniert (3)" instead of failing.
		/// </summary>
		static string Grund(string strVal)
			{
			if ( strVal == null ) return ("");
			if ( strVal.Length == 0 ) return ("");
			if ( strVal == "1" ) return "Diebstahl oder sonstiger Verlust";
			if ( strVal == "2" ) return "Signaturerstellung unmöglich oder fehlerhaft";
			if ( strVal == "5" ) return "Erfassung der Geschäftsvorfälle oder Belegerstellung nicht korrekt möglich";
			if ( strVal == "6" ) return "Planmäßige Außerbetriebnahme";
			if ( strVal == "7" ) return "Außerbetriebnahme aufgrund eines irreparablen Ausfalls";
			if ( strVal == "99" ) return "Sonstiger Grund";
			return ("undefiniert (" + strVal + ")");
			}

		/// <summary>
		/// A plain text search, not an XML parser: the opening tag must match strOption exactly,
		/// including spaces, though letter case is ignored. Example: in
		/// "&lt;fastnr&gt;123&lt;/fastnr&gt;" begin moves from 0 past "&lt;", the name and "&gt;"
		/// to 8, the closing tag is at 11, giving "123". Both tags are looked up from the start of
		/// the text, so only the first element with that name is ever seen. A missing tag gives "".
		/// </summary>
		static string getXMLelement(string strXML, string strElem, string strOption = "")
			{
			string strBegin = "<" + strElem + strOption + ">";
			string strEnd = "</" + strElem + ">";
			int begin = strXML.IndexOf(strBegin, StringComparison.OrdinalIgnoreCase);
			if ( begin < 0 ) return ("");
			begin += 2 + strElem.Length + strOption.Length;
			int end = strXML.IndexOf(strEnd, StringComparison.OrdinalIgnoreCase);
			int laenge = end - begin;
			if ( end <= 0 ) return ("");
			return (strXML.Substring(begin, laenge));
			}

		/// <summary>
		/// An element only counts if it has content, and the checks run in a fixed order: signature
		/// packets first, then register packets, then receipt checks. Outage and shutdown share the
		/// same outer element and are told apart by the inner ausfall or ausserbetriebnahme
		/// element. Text without any of these leaves art undefined, so no head line is added.
		/// </summary>
		public static BonListe PrintBonAusXML(string strXML, string FileName)
			{
			BonListe bon = new BonListe();
			ART art = ART.undefined;

			if ( getXMLelement(strXML, "registrierung_se", "").Length > 0 )
				art = ART.REGISTRIEREN;
			else if ( getXMLelement(strXML, "ausfall_se", "").Length > 0 && getXMLelement(strXML, "ausfall", "").Length > 0 )
				art = ART.AUSFALL;
			else if ( getXMLelement(strXML, "wiederinbetriebnahme_se", "").Length > 0 )
				art = ART.WIEDERINBETRIEB;
			else if ( getXMLelement(strXML, "ausfall_se", "").Length > 0 && getXMLelement(strXML, "ausserbetriebnahme", "").Length > 0 )
				art = ART.AUSSERBETRIEB;
			else if ( getXMLelement(strXML, "registrierung_kasse", "").Length > 0 )
				art = ART.KAS_REGISTRIEREN;
			else if ( getXMLelement(strXML, "ausfall_kasse", "").Length > 0 && getXMLelement(strXML, "ausfall", "").Length > 0 )
				art = ART.KAS_AUSFALL;
			else if ( getXMLelement(strXML, "wiederinbetriebnahme_kasse", "").Length > 0 )
				art = ART.KAS_WIEDERINBETRIEB;
			else if ( getXMLelement(strXML, "ausfall_kasse", "").Length > 0 && getXMLelement(strXML, "ausserbetriebnahme", "").Length > 0 )
				art = ART.KAS_AUSSERBETRIEB;
			else if ( getXMLelement(strXML, "belegpruefung", "").Length > 0 )
				{
				// Receipt packets carry no type inside, so it comes from the last
				// underscore-separated part of the file name, which is where ErstelleXML puts
				// strArt(art); a name that does not parse falls back to Kontrollbeleg.
				string[] parts = Path.GetFileNameWithoutExtension(FileName).Split('_');
				try
					{
					art = (ART)Enum.Parse(typeof(ART), parts.Last());
					}
				catch ( Exception exc )
					{
					art = ART.Kontrollbeleg;
					}
				}

			string strCertSerial = "";
			// A signature packet with no serial in the hex form written by the builders returns
			// the still empty list, so nothing is printed for it.
			if ( IsSig(art) )
				{
				strCertSerial = getXMLelement(strXML, "zertifikatsseriennummer", " hex = \"true\"");
				if ( strCertSerial.Length == 0 )
					return (bon);
				bon.Add(new Bon(Bon.BonArt.RegSig, Bon.Zeile.Head, "Signaturkarte?" + strArt(art), 0));
				}
			else if ( IsKas(art) )
				bon.Add(new Bon(Bon.BonArt.RegKassa, Bon.Zeile.Head, "KASSE?" + strArt(art), 0));
			else if ( IsBeleg(art) )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Head, strArt(art), 0));

			// The first two characters are printed as the office number and the rest as the tax
			// number, e.g. "123456789" gives "12" and "3456789"; shorter values print empty parts.
			string strFaId = getXMLelement(strXML, "fastnr", "");

			bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "FA Nummer: " + (strFaId.Length >= 2 ? strFaId.Substring(0, 2) : ""), 0));
			bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Steuer Nummer: " + (strFaId.Length > 2 ? strFaId.Substring(2) : ""), 0));
			if ( getXMLelement(strXML, "paket_nr", "").Length > 0 )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Paket Nr: " + getXMLelement(strXML, "paket_nr", ""), 0));
			if ( getXMLelement(strXML, "kundeninfo", "").Length > 0 )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Kunden Info: " + getXMLelement(strXML, "kundeninfo", ""), 0));
			if ( getXMLelement(strXML, "anmerkung", "").Length > 0 )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Anmerkung: " + getXMLelement(strXML, "anmerkung", ""), 0));
			if ( getXMLelement(strXML, "art_se", "").Length > 0 )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Art der SE: " + getXMLelement(strXML, "art_se", ""), 0));
			if ( getXMLelement(strXML, "vda_id", "").Length > 0 )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Anbieter: " + Anbieter(getXMLelement(strXML, "vda_id", ""), AnbieterSelect.FromID), 0));
			if ( getXMLelement(strXML, "kassenidentifikationsnummer", "").Length > 0 )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Kassen ID: " + getXMLelement(strXML, "kassenidentifikationsnummer", ""), 0));
			// The key is printed as it stands in the XML, but the checksum is computed from
			// Globals.AES_KEY, the key currently loaded, not from the XML.
			if ( getXMLelement(strXML, "benutzerschluessel", "").Length > 0 )
				{
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "\nAES Schlüssel:", 0));
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, getXMLelement(strXML, "benutzerschluessel", ""), 0));
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "\nAES Prüfsumme:", 0));
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, AES_KEY_CHK(Globals.AES_KEY), 0));
				}
			if ( IsSig(art) )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Seriennummer: " + strCertSerial + " (hex)", 0));
			if ( getXMLelement(strXML, "begruendung", "").Length > 0 )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Begründung: " + Grund(getXMLelement(strXML, "begruendung", "")), 0));
			if ( getXMLelement(strXML, "beginn_ausfall", "").Length > 0 )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Beginn Ausfall: " + getXMLelement(strXML, "beginn_ausfall", ""), 0));
			if ( getXMLelement(strXML, "ende_ausfall", "").Length > 0 )
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "Ende Ausfall: " + getXMLelement(strXML, "ende_ausfall", ""), 0));
			// The receipt string is split on '_' and needs at least twelve fields, with field 1 at
			// least three characters long: field 2 becomes the register ID, field 3 the receipt
			// number (0 if not numeric), and field 1 from its fourth character on, joined with
			// field 11, becomes the certificate serial of every line.
			if ( IsBeleg(art) )
				{
				string strBeleg = getXMLelement(strXML, "beleg", "");
				bon.Add(new Bon(Bon.BonArt.Text, Bon.Zeile.Text, "\n\n" + strBeleg, 0));
				// Only a Startbeleg gets its own line type; every other receipt type is printed as
				// Kontrollbeleg.
				bon.Add(new Bon(art == ART.Startbeleg ? Bon.BonArt.Startbeleg : Bon.BonArt.Kontrollbeleg, Bon.Zeile.BonZeile, strBeleg, 0));
				var belegElem = strBeleg.Split('_');

				int nBelegNum = 0;
				int.TryParse(belegElem[3], out nBelegNum);
				bon.ForEach(b => b.KassenID = belegElem[2]);
				bon.ForEach(b => b.BelegNummer = nBelegNum);
				bon.ForEach(b => b.CertSerial = belegElem[1].Substring(3) + ":" + belegElem[11]);
				}
			else if ( bon.Count > 0 )
				bon.Add(new Bon(Bon.BonArt.Leer, Bon.Zeile.BonEnde, "", 0));

			DateTime datum = DateTime.Now;
			// The creation time from ts_erstellung is stamped onto every line of the list,
			// including lines added before this point.
			DateTime.TryParse(getXMLelement(strXML, "ts_erstellung", ""), out datum);

			bon.ForEach(b => b.BelegDatumUhrzeit = datum);

			return (bon);
			}

		/// <summary>
		/// Every builder repeats the same envelope: office and tax number, packet number, and a
		/// creation time in local time with no offset. Free text goes through
		/// SecurityElement.Escape, while vda_id and the hex serial are inserted as they are.
		/// </summary>
		string XMLSig_Registrierung()
			{
			return "<rkdb xmlns = \"https://finanzonline.bmf.gv.at/rkdb\">" + Environment.NewLine +
					"\t<fastnr>" + KassaFO.FaSte_Nummer + "</fastnr>" + Environment.NewLine +
					"\t<paket_nr>" + PaketNr.ToString() + "</paket_nr>" + Environment.NewLine +
					"\t<ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ts_erstellung>" + Environment.NewLine +
					"\t<registrierung_se>" + Environment.NewLine +
					"\t\t<satznr>1</satznr>" + Environment.NewLine +
					"\t\t<kundeninfo>" + System.Security.SecurityElement.Escape(sig.Display) + "</kundeninfo>" + Environment.NewLine +
					"\t\t<art_se>SIGNATURKARTE</art_se>" + Environment.NewLine +
					"\t\t<vda_id>" + sig.strAnbieter + "</vda_id>" + Environment.NewLine +
					"\t\t<zertifikatsseriennummer hex = \"true\">" + sig.strSerial + "</zertifikatsseriennummer>" + Environment.NewLine +
					"\t</registrierung_se>" + Environment.NewLine +
					"</rkdb>" + Environment.NewLine;
			}

		/// <summary>
		/// The outage begin comes from the signature master data, unlike the register outage, which
		/// keeps its own stored date in KassaFO.
		/// </summary>
		string XMLSig_Ausfall()
			{
			return "<rkdb xmlns = \"https://finanzonline.bmf.gv.at/rkdb\">" + Environment.NewLine +
					"\t<fastnr>" + KassaFO.FaSte_Nummer + "</fastnr>" + Environment.NewLine +
					"\t<paket_nr>" + PaketNr.ToString() + "</paket_nr>" + Environment.NewLine +
					"\t<ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ts_erstellung>" + Environment.NewLine +
					"\t<ausfall_se>" + Environment.NewLine +
					"\t\t<satznr>1</satznr>" + Environment.NewLine +
					"\t\t<kundeninfo>" + System.Security.SecurityElement.Escape(sig.Display) + "</kundeninfo>" + Environment.NewLine +
					"\t\t<zertifikatsseriennummer hex = \"true\">" + sig.strSerial + "</zertifikatsseriennummer>" + Environment.NewLine +
					"\t\t<ausfall>" + Environment.NewLine +
					"\t\t\t<begruendung>" + System.Security.SecurityElement.Escape(GrundBeleg) + "</begruendung>" + Environment.NewLine +
					"\t\t\t<beginn_ausfall>" + sig.Ausfall_begin(true, true).ToString("yyyy-MM-ddTHH:mm:ss") + "</beginn_ausfall>" + Environment.NewLine +
					"\t\t</ausfall>" + Environment.NewLine +
					"\t</ausfall_se>" + Environment.NewLine +
					"</rkdb>" + Environment.NewLine;
			}

		string XMLSig_WiederInbetrieb()
			{
			return "<rkdb xmlns = \"https://finanzonline.bmf.gv.at/rkdb\">" + Environment.NewLine +
					"\t<fastnr>" + KassaFO.FaSte_Nummer + "</fastnr>" + Environment.NewLine +
					"\t<paket_nr>" + PaketNr.ToString() + "</paket_nr>" + Environment.NewLine +
					"\t<ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ts_erstellung>" + Environment.NewLine +
					"\t<wiederinbetriebnahme_se>" + Environment.NewLine +
					"\t\t<satznr>1</satznr>" + Environment.NewLine +
					"\t\t<kundeninfo>" + System.Security.SecurityElement.Escape(sig.Display) + "</kundeninfo>" + Environment.NewLine +
					"\t\t<zertifikatsseriennummer hex = \"true\">" + sig.strSerial + "</zertifikatsseriennummer>" + Environment.NewLine +
					"\t\t<ende_ausfall>" + sig.Ausfall_ende(true).ToString("yyyy-MM-ddTHH:mm:ss") + "</ende_ausfall>" + Environment.NewLine +
					"\t</wiederinbetriebnahme_se>" + Environment.NewLine +
					"</rkdb>" + Environment.NewLine;
			}

		string XMLSig_Ausserbetrieb()
			{
			return "<rkdb xmlns = \"https://finanzonline.bmf.gv.at/rkdb\">" + Environment.NewLine +
					"\t<fastnr>" + KassaFO.FaSte_Nummer + "</fastnr>" + Environment.NewLine +
					"\t<paket_nr>" + PaketNr.ToString() + "</paket_nr>" + Environment.NewLine +
					"\t<ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ts_erstellung>" + Environment.NewLine +
					"\t<ausfall_se>" + Environment.NewLine +
					"\t\t<satznr>1</satznr>" + Environment.NewLine +
					"\t\t<kundeninfo>" + System.Security.SecurityElement.Escape(sig.Display) + "</kundeninfo>" + Environment.NewLine +
					"\t\t<zertifikatsseriennummer hex = \"true\">" + sig.strSerial + "</zertifikatsseriennummer>" + Environment.NewLine +
					"\t\t<ausserbetriebnahme>" + Environment.NewLine +
					"\t\t\t<begruendung>" + System.Security.SecurityElement.Escape(GrundBeleg) + "</begruendung>" + Environment.NewLine +
					"\t\t</ausserbetriebnahme>" + Environment.NewLine +
					"\t</ausfall_se>" + Environment.NewLine +
					"</rkdb>" + Environment.NewLine;
			}

		/// <summary>
		/// Building the packet stores the current time as the registration date, so each call
		/// overwrites it even if the file is never sent.
		/// </summary>
		string XMLKas_Registrierung()
			{
			KassaFO.setDate(StammKassaFO.Key.Registrierung, DateTime.Now);
			return "<rkdb xmlns = \"https://finanzonline.bmf.gv.at/rkdb\">" + Environment.NewLine +
					"\t<fastnr>" + KassaFO.FaSte_Nummer + "</fastnr>" + Environment.NewLine +
					"\t<paket_nr>" + PaketNr.ToString() + "</paket_nr>" + Environment.NewLine +
					"\t<ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ts_erstellung>" + Environment.NewLine +
					"\t<registrierung_kasse>" + Environment.NewLine +
					"\t\t<satznr>1</satznr>" + Environment.NewLine +
					"\t\t<kundeninfo>" + System.Security.SecurityElement.Escape(KassaFO.KundenInfo) + "</kundeninfo>" + Environment.NewLine +
					"\t\t<kassenidentifikationsnummer>" + System.Security.SecurityElement.Escape(KassaFO.KassenID) + "</kassenidentifikationsnummer>" + Environment.NewLine +
					"\t\t<benutzerschluessel>" + helper.Base64Encode(Globals.AES_KEY) + "</benutzerschluessel>" + Environment.NewLine +
					"\t</registrierung_kasse>" + Environment.NewLine +
					"</rkdb>" + Environment.NewLine;
			}

		/// <summary>
		/// A begin date that is already stored is reused, and only a zero DateTime is replaced by
		/// now and saved. Repeated outage packets therefore keep the first begin, while the Ausfall
		/// date is refreshed on every call.
		/// </summary>
		string XMLKas_Ausfall()
			{
			DateTime dBegin = KassaFO.getDate(StammKassaFO.Key.Ausfall_begin);
			if ( dBegin == new DateTime(0) )
				{
				dBegin = DateTime.Now;
				KassaFO.setDate(StammKassaFO.Key.Ausfall_begin, dBegin);
				}
			KassaFO.setDate(StammKassaFO.Key.Ausfall, DateTime.Now);

			return "<rkdb xmlns = \"https://finanzonline.bmf.gv.at/rkdb\">" + Environment.NewLine +
					"\t<fastnr>" + KassaFO.FaSte_Nummer + "</fastnr>" + Environment.NewLine +
					"\t<paket_nr>" + PaketNr.ToString() + "</paket_nr>" + Environment.NewLine +
					"\t<ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ts_erstellung>" + Environment.NewLine +
					"\t<ausfall_kasse>" + Environment.NewLine +
					"\t\t<satznr>1</satznr>" + Environment.NewLine +
					"\t\t<kundeninfo>" + System.Security.SecurityElement.Escape(KassaFO.KundenInfo) + "</kundeninfo>" + Environment.NewLine +
					"\t\t<kassenidentifikationsnummer>" + System.Security.SecurityElement.Escape(KassaFO.KassenID) + "</kassenidentifikationsnummer>" + Environment.NewLine +
					"\t\t<ausfall>" + Environment.NewLine +
					"\t\t\t<begruendung>" + System.Security.SecurityElement.Escape(GrundBeleg) + "</begruendung>" + Environment.NewLine +
					"\t\t\t<beginn_ausfall>" + dBegin.ToString("yyyy-MM-ddTHH:mm:ss") + "</beginn_ausfall>" + Environment.NewLine +
					"\t\t</ausfall>" + Environment.NewLine +
					"\t</ausfall_kasse>" + Environment.NewLine +
					"</rkdb>" + Environment.NewLine;
			}

		/// <summary>
		/// Same pattern as the outage: a stored end date wins, otherwise now is saved as the end,
		/// and the Wiederinbetrieb date is refreshed on each call.
		/// </summary>
		string XMLKas_WiederInbetrieb()
			{
			DateTime dEnde = KassaFO.getDate(StammKassaFO.Key.Ausfall_ende);
			if ( dEnde == new DateTime(0) )
				{
				dEnde = DateTime.Now;
				KassaFO.setDate(StammKassaFO.Key.Ausfall_ende, dEnde);
				}
			KassaFO.setDate(StammKassaFO.Key.Wiederinbetrieb, DateTime.Now);
			return "<rkdb xmlns = \"https://finanzonline.bmf.gv.at/rkdb\">" + Environment.NewLine +
					"\t<fastnr>" + KassaFO.FaSte_Nummer + "</fastnr>" + Environment.NewLine +
					"\t<paket_nr>" + PaketNr.ToString() + "</paket_nr>" + Environment.NewLine +
					"\t<ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ts_erstellung>" + Environment.NewLine +
					"\t<wiederinbetriebnahme_kasse>" + Environment.NewLine +
					"\t\t<satznr>1</satznr>" + Environment.NewLine +
					"\t\t<kundeninfo>" + System.Security.SecurityElement.Escape(KassaFO.KundenInfo) + "</kundeninfo>" + Environment.NewLine +
					"\t\t<kassenidentifikationsnummer>" + System.Security.SecurityElement.Escape(KassaFO.KassenID) + "</kassenidentifikationsnummer>" + Environment.NewLine +
					"\t\t\t<ende_ausfall>" + dEnde.ToString("yyyy-MM-ddTHH:mm:ss") + "</ende_ausfall>" + Environment.NewLine +
					"\t</wiederinbetriebnahme_kasse>" + Environment.NewLine +
					"</rkdb>" + Environment.NewLine;
			}

		/// <summary>
		/// Records the shutdown time in KassaFO whenever the packet is built.
		/// </summary>
		string XMLKas_Ausserbetrieb()
			{
			KassaFO.setDate(StammKassaFO.Key.Ausserbetrieb, DateTime.Now);
			return "<rkdb xmlns = \"https://finanzonline.bmf.gv.at/rkdb\">" + Environment.NewLine +
					"\t<fastnr>" + KassaFO.FaSte_Nummer + "</fastnr>" + Environment.NewLine +
					"\t<paket_nr>" + PaketNr.ToString() + "</paket_nr>" + Environment.NewLine +
					"\t<ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ts_erstellung>" + Environment.NewLine +
					"\t<ausfall_kasse>" + Environment.NewLine +
					"\t\t<satznr>1</satznr>" + Environment.NewLine +
					"\t\t<kundeninfo>" + System.Security.SecurityElement.Escape(KassaFO.KundenInfo) + "</kundeninfo>" + Environment.NewLine +
					"\t\t<kassenidentifikationsnummer>" + System.Security.SecurityElement.Escape(KassaFO.KassenID) + "</kassenidentifikationsnummer>" + Environment.NewLine +
					"\t\t<ausserbetriebnahme>" + Environment.NewLine +
					"\t\t\t<begruendung>" + System.Security.SecurityElement.Escape(GrundBeleg) + "</begruendung>" + Environment.NewLine +
					"\t\t</ausserbetriebnahme>" + Environment.NewLine +
					"\t</ausfall_kasse>" + Environment.NewLine +
					"</rkdb>" + Environment.NewLine;
			}

		/// <summary>
		/// Only the start receipt saves a date before building; the packet body is the same as for
		/// every other receipt type.
		/// </summary>
		string XML_StartBeleg()
			{
			KassaFO.setDate(StammKassaFO.Key.StartBeleg, DateTime.Now);
			return XML_Beleg();
			}

		string XML_NullBeleg()
			{
			return XML_Beleg();
			}

		/// <summary>
		/// GrundBeleg must already hold the full receipt string, since PrintBonAusXML splits it
		/// into at least twelve fields when reading the packet back.
		/// </summary>
		string XML_Beleg()
			{
			return "<rkdb xmlns = \"https://finanzonline.bmf.gv.at/rkdb\">" + Environment.NewLine +
					"\t<fastnr>" + KassaFO.FaSte_Nummer + "</fastnr>" + Environment.NewLine +
					"\t<paket_nr>" + PaketNr.ToString() + "</paket_nr>" + Environment.NewLine +
					"\t<ts_erstellung>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ts_erstellung>" + Environment.NewLine +
					"\t<belegpruefung>" + Environment.NewLine +
					"\t\t<satznr>1</satznr>" + Environment.NewLine +
					"\t\t<beleg>" + GrundBeleg + "</beleg>" + Environment.NewLine +
					"\t</belegpruefung>" + Environment.NewLine +
					"</rkdb>" + Environment.NewLine;
			}

		/// <summary>
		/// Returns the XML text and writes it to Globals.FinanzPath; strFileName is set on every
		/// path, and is empty only if the folder cannot be created. Example: ID "K1", packet 1042,
		/// art KAS_AUSFALL and no strZusatz give "K1_yyyyMMdd_042_Kas_" plus strArt(art) plus
		/// ".xml" for today's date.
		/// </summary>
		public string ErstelleXML(ulong _PaketNr, string _GrundBeleg, string strKassenID, out string strFileName, string strZusatz = "")
			{
			PaketNr = _PaketNr;
			GrundBeleg = _GrundBeleg;

			try
				{
				if ( !Directory.Exists(Globals.FinanzPath) )
					Directory.CreateDirectory(Globals.FinanzPath);
				}
			catch ( Exception exc )
				{
				Globals.KassaLog.Error("FinanzOnline.cs ErstelleXML: " + exc.Message + "\n" + Globals.FinanzPath);
				strFileName = "";
				return ("");
				}

			strFileName = string.Format("{0}_{1:yyyyMMdd}_{2:D3}_{3}{4}.xml",
			strKassenID,
			DateTime.Now,
			PaketNr % 1000,
			IsSig(art) ? "Sig_" : IsKas(art) ? "Kas_" : "",
			string.IsNullOrEmpty(strZusatz) ? strArt(art) : strZusatz);
			string strPath = Path.Combine(Globals.FinanzPath, strFileName);

			string strRetval = "";
			if ( art == ART.REGISTRIEREN )
				strRetval = XMLSig_Registrierung();
			else if ( art == ART.AUSFALL )
				strRetval = XMLSig_Ausfall();
			else if ( art == ART.WIEDERINBETRIEB )
				strRetval = XMLSig_WiederInbetrieb();
			else if ( art == ART.AUSSERBETRIEB )
				strRetval = XMLSig_Ausserbetrieb();
			else if ( art == ART.KAS_REGISTRIEREN )
				strRetval = XMLKas_Registrierung();
			else if ( art == ART.KAS_AUSFALL )
				strRetval = XMLKas_Ausfall();
			else if ( art == ART.KAS_WIEDERINBETRIEB )
				strRetval = XMLKas_WiederInbetrieb();
			else if ( art == ART.KAS_AUSSERBETRIEB )
				strRetval = XMLKas_Ausserbetrieb();
			else if ( art == ART.Startbeleg )
				strRetval = XML_StartBeleg();
			else if ( art == ART.Kontrollbeleg ||
					  art == ART.Monatsbeleg ||
					  art == ART.Sammelbeleg ||
					  art == ART.Schlussbeleg ||
					  art == ART.Jahresbeleg )
				{
				// Control and period receipts are named after the receipt's own date, not today.
				// Field 4 must have at least ten characters, of which the first ten split on '-'
				// into year, month and day, e.g. "YYYY-MM-DDThh:mm:ss" gives "YYYYMMDD". This name
				// has no Sig_ or Kas_ part and ignores strZusatz.
				string[] beleg = GrundBeleg.Split('_');
				String[] parts = null;

				// With five or fewer fields, parts stays null, no XML is built and the default
				// file name from above is kept.
				if ( beleg.Length > 5 )
					parts = beleg[4].Substring(0, 10).Split('-');

				if ( parts != null && parts.Length >= 3 )
					{
					strFileName = strKassenID + "_" + parts[0] + parts[1] + parts[2] + "_" + (PaketNr % 1000).ToString("D3") + "_" + strArt(art) + ".xml";
					strPath = Path.Combine(Globals.FinanzPath, strFileName);
					strRetval = XML_NullBeleg();
					}
				}

			// Nothing is written when the text is empty, as for art undefined or a receipt too
			// short to name; an existing file with the same name is overwritten in UTF-8 with a
			// byte order mark.
			if ( !String.IsNullOrEmpty(strRetval) )
				File.WriteAllText(strPath, strRetval, Encoding.UTF8);

			return (strRetval);
			}

		}

	/// <summary>
	/// toBinary carries only success, anyCard, signiert, Message, strFile and bon; cansign, sig,
	/// reader and ShortMessage do not survive a round trip.
	/// </summary>
	public class SignaturRet
		{
		public bool success;
		public bool anyCard;
		public bool signiert;
		public bool cansign;
		public StammSignatur sig;
		public CardReader reader;
		public string ShortMessage;
		public string Message;
		public string strFile;
		public Bon bon;

		public SignaturRet()
			{
			success = false;
			anyCard = false;
			signiert = false;
			cansign = false;
			sig = null;
			reader = null;
			Message = "";
			ShortMessage = "";
			bon = null;
			strFile = "";
			}

		/// <summary>
		/// str is a composite format string filled from args, so literal braces in it must be
		/// doubled. Message collects every call, one per line, while ShortMessage keeps only the
		/// latest call marked short.
		/// </summary>
		public void AddMessage(string str, bool bShort, params object[] args)
			{
			if ( Message.Length > 0 ) Message += "\n";
			Message += string.Format(str, args);

			if ( bShort )
				ShortMessage = string.Format(str, args);
			}

		/// <summary>
		/// Layout: three flag bytes, a four-byte length and the UTF-8 message, a four-byte length
		/// and the UTF-8 file name, then the Bon data in a fixed 400-byte area. Longer Bon data is
		/// cut off by the n &lt; erg.Length guard, and shorter data leaves zero bytes. Example:
		/// Message "OK" and empty strFile give 7 + 2 + 4 + 0 + 400 = 413 bytes. A null bon is
		/// replaced by an empty Bon, so bon is set after this call.
		/// </summary>
		public byte[] toBinary()
			{
			byte[] mess = Encoding.UTF8.GetBytes(Message);
			byte[] file = Encoding.UTF8.GetBytes(strFile);
			if ( bon == null )
				bon = new Bon();
			byte[] boni = bon.toBinary(0);

			byte[] erg = new byte[7 + mess.Length + 4 + file.Length + 400];
			erg[0] = (byte)( success ? 1 : 0 );
			erg[1] = (byte)( anyCard ? 1 : 0 );
			erg[2] = (byte)( signiert ? 1 : 0 );

			int n = 3;
			FileHelper.dword(erg, mess.Length, ref n);
			for ( int i = 0; i < mess.Length && n < erg.Length; i++, n++ )
				erg[n] = mess[i];
			FileHelper.dword(erg, file.Length, ref n);
			for ( int i = 0; i < file.Length && n < erg.Length; i++, n++ )
				erg[n] = file[i];

			for ( int i = 0; i < boni.Length && n < erg.Length; i++, n++ )
				erg[n] = boni[i];
			return erg;
			}

		/// <summary>
		/// Reads the same layout in the same order with the same FileHelper.dword helper, then
		/// passes the offset after the file name to Bon.fromBinary. An existing bon object is
		/// refilled rather than replaced, and fields that toBinary leaves out keep their current
		/// values.
		/// </summary>
		public void fromBinary(byte[] raw)
			{
			success = raw[0] != 0;
			anyCard = raw[1] != 0;
			signiert = raw[2] != 0;

			int n = 3;

			int nlen = FileHelper.dword(raw, ref n);
			Message = Encoding.UTF8.GetString(raw, n, nlen);
			n += nlen;

			int nlenFile = FileHelper.dword(raw, ref n);
			strFile = Encoding.UTF8.GetString(raw, n, nlenFile);
			n += nlenFile;

			if ( bon == null )
				bon = new Bon();
			bon.fromBinary(raw, 0, n, false, false);
			}

		}

	}
