/*
 * Turns replies from a ZVT payment terminal into result objects. Most IZVT_Result classes take an
 * already-parsed ZVT_Data, look up specific tags and copy them into public fields, keeping
 * defaults such as status 0xFF or currency "EUR" when a tag is absent. Printer and
 * intermediate-status replies carry text lines in nested TLV containers, decoded with the reply's
 * character set and joined into one string on request. ZvtException bundles a result code, a
 * message and an optional caught exception.
 */
using System;
using System.Linq;

namespace Kassa{
	/// <summary>
	/// A plain class, not derived from Exception, so it is passed around as a value and cannot be
	/// thrown.
	/// </summary>
	class ZvtException{
		public ZvtResultCode	Result;
		public string			Message;
		public IZVT_Result		resZVT;
		public Exception		ex;
		public ZvtException(ZvtResultCode _Result, string Msg, Exception _ex) {
			Result = _Result;
			Message = Msg;
			if (_ex != null) Msg += "\n" + _ex.Message;
			ex = _ex;
		}
		/// <summary>
		/// Returns an empty string when no exception was given, so callers can concatenate it
		/// without a null check.
		/// </summary>
		public		string		ExceptionMessage{get{
			if (ex != null)	return ex.Message;
			return "";
		}}
	}


	/// <summary>
	/// ErrorResult Code 00 innerhalb einer Response
	/// </summary>
	class ZVT_ErrorResult : IZVT_Result{
		public byte			errCode;			// praktisch was hier steht
		/// <summary>
		/// Fixed at Error for this type; errCode keeps the raw byte from the reply.
		/// </summary>
		public ZvtResultCode	zvtResult = ZvtResultCode.Error;
		public ZVT_ErrorResult(byte r){ errCode = r;}
	}


	/// <summary>
	/// Diagnose Result nach Statuscode 80 0F 
	/// </summary>
	class ZVT_DiagnoseResult : IZVT_Result{
		public byte			errCode;						// praktisch was hier steht
		/// <summary>
		/// Starts as Unknown with errCode 0 and an empty status; the constructor reads no data, so
		/// callers fill the fields.
		/// </summary>
		public ZvtResultCode	zvtResult = ZvtResultCode.Unknown;
		public string			strStatus="";
		public ZVT_DiagnoseResult(){ errCode = 0;}
	}

	/// <summary>
	/// Rgistration Result nach Statuscode 06 00
	/// </summary>
	class ZVT_RegistrationResult : IZVT_Result{
		public ZVT_Data		data;
		public byte			byteStatus = 0xFF;		// praktisch was hier steht
		public string			strStatus = "";
		public string			TerminalID ="";
		public string			strCC = "EUR";
		/// <summary>
		/// Every tag is optional: without 0x19, byteStatus stays 0xFF and strStatus empty; without
		/// 0x29, TerminalID stays empty; without 0x49 the currency stays "EUR", otherwise its
		/// number goes through ISO4217.Code.
		/// </summary>
		public ZVT_RegistrationResult(ZVT_Data _data){
			data = _data;
			ZVT_elem el;
			if ((el = data.getZVT(0x19)) != null){
				byteStatus = el.byt;
				strStatus = ZVT_Data.strRegistrationStatus(byteStatus);
			}
			if ((el = data.getZVT(0x29)) != null){
				TerminalID = el.str;
			}
			if ((el = data.getZVT(0x49)) != null){
				strCC = ISO4217.Code(el.num);
			}
		}
	}

	/// <summary>
	/// Status Result nach Statuscodes  79 F0, 79 FC und 79 FD
	///
	/// </summary>
	class ZVT_StatusResult : IZVT_Result{
		public ZVT_Data	data;
		public string		strStatus;
		public byte		allowedCardTec;		// 27: 0 = no Restriction, 1 = Magnetic stripe cards and EMV only, 
											// 2 = Chip cards only, 3 = Magnetic stripe cards only
		public byte		byteStatus = 0xFF;	
		public string		TerminalID = "";
		public enum ResultCode{OK=0}
		public string		PaymentApp="";
		public string		strSWVersion="";
		/// <summary>
		/// Reads the status byte and terminal ID exactly as ZVT_RegistrationResult does;
		/// allowedCardTec, PaymentApp and strSWVersion keep their initial values here.
		/// </summary>
		public ZVT_StatusResult(ZVT_Data _data){
			data = _data;
			ZVT_elem el;
			if ((el = data.getZVT(0x19)) != null){
				byteStatus = el.byt;
				strStatus = ZVT_Data.strRegistrationStatus(byteStatus); 
			}
			if ((el = data.getZVT(0x29)) != null){
				TerminalID = el.str;
			}
		}
	}


	/// <summary>
	/// Registration Error nach Statuscode 06 64
	/// </summary>
	class ZVT_RegistrationError : IZVT_Result{
		public ZVT_Data	data;
		public string		strCC = "EUR";
		/// <summary>
		/// The currency number comes from tag 0x6F here, not 0x49; without it strCC stays "EUR".
		/// </summary>
		public ZVT_RegistrationError(ZVT_Data _data){
			data = _data;
			ZVT_elem el;
			if ((el = data.getZVT(0x6F)) != null){
				strCC = ISO4217.Code(el.num);
			}
		}
	}

	/// <summary>
	/// Betelgattribute aus Pritner Response
	/// </summary>
	class PrinterAttribute{
		byte attribute;
		public PrinterAttribute(byte attr){ attribute = attr;}
		/// <summary>
		/// 0xFF counts as no attributes, so every property is false for it although all bits are
		/// set; otherwise bits 7, 6, 5 and 4 drive the four properties, and 0xC0 gives IsLast and
		/// IsCenter.
		/// </summary>
		public bool 	IsLast{get{ return attribute == 0xFF ? false : (attribute & 0x80) != 0;}}
		public bool 	IsCenter{get{ return attribute == 0xFF ? false : (attribute & 0x40) != 0;}}
		public bool 	IsWitdh{get{ return attribute == 0xFF ? false : (attribute & 0x20) != 0;}}
		public bool 	IsHeight{get{ return attribute == 0xFF ? false : (attribute & 0x10) != 0;}}
	}

	/// <summary>
	/// Printer Result nach Statuscode 06 D1, wenn  278 Bit0 gesetzt ist
	/// </summary>
	class ZVT_PrinterResult : IZVT_Result{
		public ZVT_Data	data;
		public int		nIndex;
		public ZvtResultCode	BelegType;
		public bool		bForcePrint;
		public bool		bSig;				// Info Byte 2 Bit 1
		public bool		bNegReceipt;		// Info Byte 2 Bit 2
		public byte		CharSet = 1;
		public System.Collections.Generic.List<string>	zeilen;
		/// <summary>
		/// If the buffer yields no TLV container or an empty one, BelegType stays OK, zeilen stays
		/// empty and every flag stays false.
		/// </summary>
		public ZVT_PrinterResult(byte[] buffer, byte _CharSet){
			BelegType = ZvtResultCode.OK;
			CharSet = _CharSet;
			zeilen = new System.Collections.Generic.List<string>();
			data = new ZVT_Data(buffer, CharSet);
			if (data.TLV_Container?.Count > 0){
				TLV_Data tz = data.TLV_Container.Find(c=>{return c.tag.strTag == "1F07";});
				// A missing 1F07 tag counts as 0; byte 2 gives CardHolder, 1 or 3 give Merchant,
				// and any other value keeps OK.
				byte bz = tz != null ? tz.getByte(0) : (byte)0;
				if (bz == 0x02) BelegType = ZvtResultCode.CardHolder;
				else if (bz == 0x01 || bz == 0x03) BelegType = ZvtResultCode.Merchant;
				tz = data.TLV_Container.Find(c=>{return c.tag.strTag == "1F37";});
				if (tz != null){
// b0, 			; 0 = Print last slip 	; 1 = Do not print last slip
// b1, 			; 1 = Signature required 	; 0 = Signature not required
// b2, 			; 0 = Positive Receipt 	; 1 = Negative Receipt
// b3            ; Reserved    
// b4, b5 , b6	; Reserved for future use 
// b7			; 0 = receipt printout is options	; 1 = forced   
					bSig = (tz.getByte(0) & 0x02) != 0;
					bNegReceipt = (tz.getByte(0) & 0x04) != 0;
					bForcePrint = (tz.getByte(0) & 0x80) != 0;
				}
				tz = data.TLV_Container.Find(c=>{return c.tag.strTag == "14";});
				// Tag 14 is read before tag 25 and the ZVT_String is built afterwards, so a
				// charset from the reply applies to the lines.
				if (tz != null) {  CharSet = tz.getByte(CharSet);}
				tz = data.TLV_Container.Find(c=>{return c.tag.strTag == "25";});
				if (tz != null) {
					// subtags 06, n*07
					// Zeilen von den 07er
					ZVT_String Enc = new ZVT_String( CharSet);		// Charset wird ab n*06 berücksichtigt
					// The content of tag 25 is itself TLV-encoded; only its 07 sub-tags become
					// lines, in order, and a null parse adds none.
					ZVT_Data.parseTLV(tz.data.ToArray(), tz.data.Count, 0)
						?.FindAll(c=>{return c.tag.strTag == "07";})?.ForEach(dz=>{
							zeilen.Add(Enc.getString(dz.data));
						});
				}
				// When the info byte did not ask for a signature, any line containing
				// "Unterschrift" in any letter case still sets bSig.
				if (!bSig) zeilen.ForEach(z=>{if (z.IndexOf("Unterschrift", StringComparison.InvariantCultureIgnoreCase) >= 0) bSig = true;});
			}
		}
		/// <summary>
		/// Joins the lines with newlines and drops the last one: ["A", "B"] gives "A\nB", and no
		/// lines give an empty string.
		/// </summary>
		public		String		Beleg(){
			string strRet = "";
			zeilen?.ForEach(z=>{strRet += z + "\n";});
			if (strRet.Length > 0 && strRet.Last()  == '\n') strRet = strRet.Substring(0, strRet.Length - 1);
			return strRet;
		}
		void wg(string z){
			if (z.IndexOf("Unterschrift", StringComparison.InvariantCultureIgnoreCase) >= 0) bSig = true;
		}
	}


	/// <summary>
	/// Intermediate-Status nach Statuscode 06 FF
	/// </summary>
	class ZVT_IntermediateStatus : IZVT_Result{
		public ZVT_Data	data;
		/// <summary>
		/// Defaults to 0xFF when tag 14 is missing, unlike the default 1 in ZVT_PrinterResult.
		/// </summary>
		byte			CharSet=0xFF;
		public System.Collections.Generic.List<string>	zeilen;
		public string	strStatus;
		public byte		statusCode;
		/// <summary>
		/// buffer needs at least four bytes for statusCode at index 3; ZVT_Data gets buffer[2] - 2
		/// and 5 to parse the TLV part.
		/// </summary>
		public ZVT_IntermediateStatus(byte[] buffer){
			statusCode = buffer[3];
			strStatus = strStatusCode(statusCode);
			zeilen = new System.Collections.Generic.List<string>();
			data = new ZVT_Data(buffer, buffer[2] - 2, 5);
			if (data.TLV_Container?.Count > 0){
				TLV_Data tz = data.TLV_Container.Find(c=>{return c.tag.strTag == "14";});
				if (tz != null) {  CharSet = tz.getByte(CharSet);}
				// Lines come from tag 24 here, read like tag 25 in ZVT_PrinterResult but without
				// the signature search.
				tz = data.TLV_Container.Find(c=>{return c.tag.strTag == "24";});
				if (tz != null) {
					// subtags 06, n*07
					// Zeilen von den 07er
					ZVT_String Enc = new ZVT_String(CharSet);		// Charset wird ab n*06 berücksichtigt
					ZVT_Data.parseTLV(tz.data.ToArray(), tz.data.Count, 0)
						?.FindAll(c=>{return c.tag.strTag == "07" ;})?.ForEach(dz=>{
								zeilen.Add(Enc.getString(dz.data));
						});
				}
			}
		}
		/// <summary>
		/// Same joining rule as Beleg: newline-separated, no trailing newline, empty when there are
		/// no lines.
		/// </summary>
		public		string			strZeilen(){
			string strRet = "";
			if (zeilen?.Count > 0){
				zeilen.ForEach(z=>{strRet += z + "\n";});
				if (strRet.Last() == '\n') strRet = strRet.Remove(strRet.Length - 1);
			}
			return strRet;
		}
		#region statusCodes
		/// <summary>
		/// Built on first use by initIntermediateStatus and shared by all instances.
		/// </summary>
		static System.Collections.Generic.Dictionary<byte, string>	statusCodes;
		static void initIntermediateStatus(){
			// Most codes from 0x41 to 0x67 repeat the text of the code 0x40 lower with a
			// card-removal line added: 0x0C is "Karte nicht lesbar", 0x4C adds "Bitte Karte
			// entnehmen!". 0x4A maps to an empty string.
			if (statusCodes == null) statusCodes = new System.Collections.Generic.Dictionary<byte, string>(){
				{0x00,	"BZT wartet auf Betragbestätigung"},
				{0x01,	"Bitte Anzeigen auf dem PIN-Pad beachten"},
				{0x02,	"Bitte Anzeigen auf dem PIN-Pad beachten"},
				{0x03,	"Vorgang nicht möglich"},
				{0x04,	"BZT wartet auf Antwort vom FEP"},
				{0x05,	"BZT sendet Autostorno"},
				{0x06,	"BZT sendet Nachbuchungen"},
				{0x07,	"Karte nicht zugelassen"},
				{0x08,	"Karte unbekannt / undefiniert"},
				{0x09,	"Karte verfallen "},
				{0x0A,	"Karte einstecken"},
				{0x0B,	"Bitte Karte entnehmen!"},
				{0x0C,	"Karte nicht lesbar"},
				{0x0D,	"Vorgang abgebrochen"},
				{0x0E,	"Vorgang wird bearbeitet\nbitte warten..."},
				{0x0F,	"BZT leitet einen automatischen Kassenabschluss ein"},
				{0x10,	"Karte ungültig"},
				{0x11,	"Guthabenanzeige"},
				{0x12,	"Systemfehler"},
				{0x13,	"Zahlung nicht möglich"},
				{0x14,	"Guthaben nicht ausreichend"},
				{0x15,	"Geheimzahl falsch"},
				{0x16,	"Limit nicht ausreichend"},
				{0x17,	"Bitte warten..."},
				{0x18,	"Geheimzahl zu oft falsch"},
				{0x19,	"Kartendaten falsch"},
				{0x1A,	"Servicemodus"},
				{0x1B,	"Autorisierung erfolgt. Bitte tanken"},
				{0x1C,	"Zahlung erfolgt. Bitte Ware entnehmen"},
				{0x1D,	"Autorisierung nicht möglich"},
				{0x26,	"BZT wartet auf Eingabe der Mobilfunknummer"},
				{0x27,	"BZT wartet auf Wiederholung der Mobilfunknummer"},
				{0x28,	"Währungsauswahl\nbitte warten..."},
				{0x29,	"Sprachauswahl\nbitte warten..."},
				{0x2A,	"Zum Laden Karte einstecken"},
				{0x2B,	"Offline-Notbetrieb\nbitte warten..."},
				{0x2C,	"Auswahl Debit/Kredit\nbitte warten..."},
				{0x41,	"Bitte Anzeigen auf dem PIN-Pad beachten\nBitte Karte entnehmen!"},
				{0x42,	"Bitte Anzeigen auf dem PIN-Pad beachten\nBitte Karte entnehmen!"},
				{0x43,	"Vorgang nicht möglich\nBitte Karte entnehmen!"},
				{0x44,	"BZT wartet auf Antwort vom FEP\nBitte Karte entnehmen!"},
				{0x45,	"BZT sendet Autostorno\nBitte Karte entnehmen!"},
				{0x46,	"BZT sendet Nachbuchungen\nBitte Karte entnehmen!"},
				{0x47,	"Karte nicht zugelassen\nBitte Karte entnehmen!"},
				{0x48,	"Karte unbekannt / undefiniert\nBitte Karte entnehmen!"},
				{0x49,	"Karte verfallen\nBitte Karte entnehmen!"},
				{0x4A,	""},
				{0x4B,	"Bitte Karte entnehmen!"},
				{0x4C,	"Karte nicht lesbar\nBitte Karte entnehmen!"},
				{0x4D,	"Vorgang abgebrochen\nBitte Karte entnehmen!"},
				{0x4E,	"Vorgang wird bearbeitet\nbitte warten...\nBitte Karte entnehmen!"},
				{0x4F,	"BZT leitet einen automatischen Kassenabschluss ein\nBitte Karte entnehmen!"},
				{0x50,	"Karte ungültig\nBitte Karte entnehmen!"},
				{0x51,	"Guthabenanzeige\nBitte Karte entnehmen!"},
				{0x52,	"Systemfehler\nBitte Karte entnehmen!"},
				{0x53,	"Zahlung nicht möglich\nBitte Karte entnehmen!"},
				{0x54,	"Guthaben nicht ausreichend\nBitte Karte entnehmen!"},
				{0x55,	"Geheimzahl falsch\nBitte Karte entnehmen!"},
				{0x56,	"Limit nicht ausreichend\nBitte Karte entnehmen!"},
				{0x57,	"Bitte warten...\nBitte Karte entnehmen!"},
				{0x58,	"Geheimzahl zu oft falsch\nBitte Karte entnehmen!"},
				{0x59,	"Kartendaten falsch\nBitte Karte entnehmen!"},
				{0x5A,	"Servicemodus\nBitte Karte entnehmen!"},
				{0x5B,	"Autorisierung erfolgt.\nBitte tanken\nBitte Karte entnehmen!"},
				{0x5C,	"Zahlung erfolgt.\nBitte Ware entnehmen\nBitte Karte entnehmen!"},
				{0x5D,	"Autorisierung nicht möglich\nBitte Karte entnehmen!"},
				{0x66,	"BZT wartet auf Eingabe der Mobilfunknummer\nBitte Karte entnehmen!"},
				{0x67,	"BZT wartet auf Wiederholung der Mobilfunknummer\nBitte Karte entnehmen!"},
				{0x68,	"BZT hat Einstecken der Kundenkarte erkannt"},
				{0x69,	"Bitte DCC auswählen"},
				{0x6C,	"Abbruch durch Benutzer"},
				{0xC7,	"BZT wartet auf Eingabe des Kilometerstands"},
				{0xC8,	"BZT wartet auf Kassierer"},
				{0xC9,	"BZT leitet eine automatische Diagnose ein"},
				{0xCA,	"BZT leitet eine automatische Initialisierung ein"},
				{0xCB,	"Händlerjournal voll"},
				{0xCC,	"Lastschrift nicht möglich, PIN notwendig"},
				{0xD2,	"DFÜ-Verbindung wird hergestellt"},
				{0xD3,	"DFÜ-Verbindung besteht"},
				{0xE0,	"BZT wartet auf Anwendungsauswahl"},
				{0xE1,	"BZT wartet auf Sprachauswahl"},
				{0xE2,	"BZT fordert auf, die Reinungskarte zu benutzen"},
				{0xF1,	"Offline"},
				{0xF2,	"Online"},
				{0xF3,	"Offline-Transaktion"},
				{0xFF,	"kein geeigneter ZVT-Statuscode zu diesem Status. Siehe TLV-Tags 24 und 07"},
				};
		}
		/// <summary>
		/// A code missing from the table gives "ungültiger Status:" plus two lowercase hex digits,
		/// so 0x30 yields "ungültiger Status:30".
		/// </summary>
		public static string strStatusCode(byte statusCode){
			initIntermediateStatus();
			if (statusCodes.TryGetValue(statusCode, out string str)) return str;
			return $"ungültiger Status:{statusCode:x2}";
		}
		#endregion
	}
}
