/*
 * Converts SESAM operator records between a 42-byte binary block, a 48-character LSV2 text line
 * and a StammBediener object. SESAM_defbase sets the contract that record types fill, and KELDEF
 * implements it for operators, keeping their permissions as bits in one uint flag. Default,
 * fromRaw or fromLSV2 fill the private fields, and toRaw, toLSV2 and getStammKEL read them back,
 * so one of the fill methods must run first. The CSV methods throw for this type.
 */
using System;
using System.Windows.Forms;
using Kassa.SESAM;

namespace Kassa.SESAM {
	/// <summary>
	/// Base for SESAM record types: each subclass reports its count, minimum index, byte size and
	/// partition, and converts one record to and from binary and LSV2 text; nIndex is zero-based.
	/// </summary>
	public	abstract  class SESAM_defbase{
		public	int		nIndex;
		public	int		nNode;
		public	abstract int	anz{get;}
		public	abstract int	min{get;}
		public	abstract bool	nods{get;}
		public	abstract int	size {get;}
		public	abstract SESPAR	par{get;}
		public	abstract void Default(int nInd);
		public	abstract void fromRaw(byte[] raw);
		public	abstract byte[] toRaw();
		public	abstract void fromLSV2(string raw);
		public	abstract	string	toLSV2();
		public	abstract	string	CsvHeader();
		public	abstract	string	CsvDaten();
		/// <summary>
		/// The LSV2 header is positional: characters 0-1 give the node, 4-5 the partition cast to
		/// SESPAR, 6-9 the one-based index toLSV2 writes. int.Parse throws on a short or
		/// non-numeric line.
		/// </summary>
		protected int	lsv2Node(string raw){return int.Parse(raw.Substring(0, 2));}
		protected SESPAR lsv2Par(string raw){return (SESPAR)int.Parse(raw.Substring(4, 2));}
		protected int	lsv2Index(string raw){return int.Parse(raw.Substring(6, 4));}
	}
	/// <summary>
	/// Operator record; flag is tested against the KB_ constants, so flag 0x00000011 means KB_ENA
	/// and KB_STOR are set.
	/// </summary>
	public class KELDEF :  SESAM_defbase{
//-----------------------------------------------------------------------------
// Eigenschaften und Berechtigungen der Bediener
private		uint	flag;	
	public const uint	KPC_HAUS	=0x00000001U;
	public const uint	KPC_TRAIN	=0x00000002U;
	public const uint	KB_ENA		=0x00000001U;	// Bediener ist gueltig
	public const uint	KB_OBER		=0x00000002U;	// Bediener ist Manager
	public const uint	KB_HAUS		=0x00000004U;	// Bediener hat Hausausweis
	public const uint	KB_TIZW		=0x00000008U;	// Interval Zwischenabschluss
	public const uint	KB_STOR		=0x00000010U;	// Storno erlaubt
	public const uint	KB_FREI		=0x00000020U;	// freie einstellige Preiseingabe
	public const uint	KB_TIAB		=0x00000040U;	// max. Tisch Abschalt-Intervall
	public const uint	KB_TIOF		=0x00000080U;	// max. Tisch Offen-Intervall
	public const uint	KB_ABRE		=0x00000100U;	// Abmeldung endet zum Ende der Bestellung
	public const uint	KB_DRUCK	=0x00000200U;	// Vorlaeufiger Abschluss
	public const uint	KB_CLEAR	=0x00000400U;	// Rechnung Loeschen
	public const uint	KB_PSEUD	=0x00000800U;	// Anmeldung als Pseudo-Kellner geschuetzt moeglich
	public const uint	KB_PRE2		=0x00001000U;	// Vorlauefiger Abschluss2
	public const uint	KB_SUP2		=0x00002000U;	// Uebernahme Ausdruck SKY2
	public const uint	KB_EINST	=0x00004000U;	// Einstellungen erlaubt
	public const uint	KB_KASS		=0x00008000U;	// Kassenabschluss erlaubt
	public const uint	KB_ALTI		=0x00010000U;	// Alte Bediener Identifikation gueltig
	public const uint	KB_CRDZ		=0x00020000U;	// KKLO ZW-Abschluss erlaubt
	public const uint	KB_CRDB		=0x00040000U;	// CC BATCH Final
	public const uint	KB_CRDA		=0x00080000U;	// CC Abschluss
	public const uint	KB_STOE		=0x00100000U;	// erweitertes Storno
	public const uint	KB_BODR		=0x00200000U;	// Blingg-Detail moeglich
	public const uint	KB_LAGD		=0x00400000U;	// Lager-Detail moeglich
	public const uint	KB_SYST		=0x00800000U;	// Systemkellner
	public const uint	KB_REIN		=0x01000000U;	// Reinigungsmodus
	public const uint	KB_ALTAS	=0x02000000U;	// Alternativ-Abschlussbildschirm
	public const uint	KB_DEFT		=0x10000000U;	// Defaulttaster
	public const uint	KB_TIAK		=0x20000000U;	// Tastenbelegung gesetzt
	public const uint	KB_ANGE		=0x40000000U;	// MWSt-Angemeldet
	public const uint	KB_WECHS	=0x80000000U;	// Zahlung default Wechsel
	public const uint	KB_HAND		=0x00000100U;	// Handy-Erzeugen unterdruecken	SKY5.9
	public const uint	KB_CHEF		=0x00000200U;
	public override SESPAR	par{get {return SESPAR.KELPAR;}}
// statisch	
	public		static	int	Anz{get {return 127;}}
// virtuell	
	public		override int	anz{get {return 127;}}
	public		override int	min{get {return 0;}}
	public		override bool	nods{get {return false;}} 
	public		override int	size {get{return 42;}}
private		uint	pcflg;
private		int		tnr;
private		int		dienst;
private		string		Name;
private		int		tilow;
private		int		tihigh;
private		int		tiakt;
private		byte[]	karte;
		/// <summary>
		/// Presets record nInd. Indices above Anz throw; the rest get the range 1 to 9999 and a
		/// fixed permission set without KB_STOR.
		/// </summary>
		public		override void Default(int nInd){
			nIndex = nInd;
			if (nIndex > Anz) throw new IndexOutOfRangeException("Kellner Default: nIndex = " + nIndex.ToString() + " zu gross");
			// Twelve characters, the width of the name field: nIndex 14 gives "**KELN0015**".
			Name = "**KELN" + (nIndex + 1).ToString("0000") + "**";
			tilow = 1;
			tihigh = 9999;
			flag = KB_TIZW | KB_FREI | KB_TIOF | KB_ABRE | KB_KASS | KB_CRDB | KB_BODR; // ohne storno, ...
			// Only one-based record 15 (nIndex 14) gets KB_EINST.
			if (nIndex + 1== 15) flag |= KB_EINST;
			// Only indices 0 to 15 start enabled.
			if (nIndex < 16) flag |= KB_ENA;
		}
		/// <summary>
		/// Reads the fields in the order and widths toRaw writes them, with each FileHelper call
		/// advancing pos, so both methods must change together.
		/// </summary>
		public		override void fromRaw(byte[] raw){
			int pos = 2;
			flag = (uint)FileHelper.dword(raw, ref pos);
			pcflg = (uint)FileHelper.dword(raw, ref pos);
			tnr = FileHelper.byt(raw, ref pos);
			dienst = FileHelper.byt(raw, ref pos);
			Name = FileHelper.str(raw, ref pos, 12);
			// Two bytes between the name and tilow are skipped in both directions.
			pos += 2;
			tilow = FileHelper.word(raw, ref pos);
			tihigh = FileHelper.word(raw, ref pos);
			tiakt = FileHelper.word(raw, ref pos);
			// karte is allocated once and overwritten on later reads; raw needs eight bytes past
			// pos or the loop throws.
			if (karte == null) karte = new byte[8];
			for (int i = 0; i < 8; i++)
				karte[i] = raw[pos + i];
		}
		/// <summary>
		/// Writes into a fresh size-byte array, so the first two and the skipped bytes stay zero;
		/// tnr and dienst are cast to a byte.
		/// </summary>
		public		override byte[]	toRaw(){
			byte[] bc = new byte[size];
			int pos = 2;
			FileHelper.dword(bc, (int)flag, ref pos);
			FileHelper.dword(bc, (int)pcflg, ref  pos);
			FileHelper.byt(bc, (byte)tnr, ref  pos);
			FileHelper.byt(bc, (byte)dienst, ref  pos);
			FileHelper.str(bc, Name, ref  pos, 12);
			pos += 2;
			FileHelper.word(bc, tilow, ref  pos);
			FileHelper.word(bc, tihigh, ref  pos);
			FileHelper.word(bc, tiakt, ref  pos);
			for (int i= 0; i <8; i++)
				bc[pos + i] =(byte)(karte == null ? 0 : karte[i]);
			return bc;
		}
		/// <summary>
		/// Reads the layout toLSV2 writes: flag as eight hex digits at 10, tnr at 18, the
		/// 12-character name at 21, five-digit times at 33, 38 and 43. nIndex and karte are left
		/// unchanged.
		/// </summary>
		public		override void fromLSV2(string raw){
			flag = (uint)int.Parse(raw.Substring(10, 8), System.Globalization.NumberStyles.HexNumber);
			// The line carries no pcflg or dienst, so both reset to zero.
			pcflg = 0;
			tnr = int.Parse(raw.Substring(18, 3));
			dienst = 0;
			Name = raw.Substring(21, 12);
			tilow = int.Parse(raw.Substring(33, 5));
			tihigh = int.Parse(raw.Substring(38, 5));
			tiakt = int.Parse(raw.Substring(43, 5));
		}
		/// <summary>
		/// Gives 48 characters; nIndex 14 becomes "0015" at 6-9. A tnr above 999 or a time above
		/// 99999 widens its field and shifts all later ones.
		/// </summary>
		public		override string		toLSV2(){
			string str = Name;
			// Longer names are cut and shorter ones padded, so the name always fills 12
			// characters.
			if (Name.Length > 12) str = Name.Substring(0, 12);
			return	"0005"
					+ ((int)par).ToString("00")			// partition KELDEF
					+ (nIndex + 1).ToString("0000")
					+ flag.ToString("X8")				// boolean attributes
					+ tnr.ToString("000")
					+ str.PadRight(12)	// Name
					+ tilow.ToString("00000")
					+ tihigh.ToString("00000")
					+ tiakt.ToString("00000");
		}
		public override string CsvHeader(){throw new NotImplementedException("SESAM KELDEF: CsvHeader");}
		public override string CsvDaten(){throw new NotImplementedException("SESAM KELDEF: CsvDaten");}
		/// <summary>
		/// Value is the one-based number, KB_SYST picks the system key type and KB_ABRE the default
		/// logout mode; pcflg and karte are not passed on.
		/// </summary>
		public	StammBediener getStammKEL(){
			return new StammBediener(nIndex){Index = nIndex, Value = nIndex + 1, Enable = (flag & KB_ENA) != 0, Display = Name, LstDisplay = Name, 
				Dienst = dienst, TiLow = tilow, TiHigh = tihigh, TiAkt = tiakt.ToString(),
				bereichAkt = BereichArt.Tisch,
				schlTyp = (flag & KB_SYST) == 0 ? StammBediener.SchlTyp.Normal : StammBediener.SchlTyp.System,
				KB_OBER = (flag & KB_OBER) != 0,
				KB_HAUS = (flag & KB_HAUS) != 0,
				KB_TIZW = (flag & KB_TIZW) != 0,
				KB_STOR = (flag & KB_STOR) != 0,
				KB_FREI = (flag & KB_FREI) != 0,
				AbrMode = (flag & KB_ABRE) != 0 ? StammBediener.ABR.Default : StammBediener.ABR.Normal, 
				KB_DRUCK = (flag & KB_DRUCK) != 0,
				KB_CRDZ = (flag & KB_CRDZ) != 0,
				};
		}
	}
}
