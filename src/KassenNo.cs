/*
 * Declares three status and encoding enums, each defaulting to its first member: kein, KEIN and
 * Base64.
 */
namespace Kassa
{
	public enum CHECKSIG { kein, vorhanden, registriert }
	public enum FO_STATUS { KEIN, REGISTRIERT, AUSFALL, WIEDERINBETRIEB, AUSSERBETRIEB }
	public enum CODIERUNG { Base64, Base64URL, Base32, OHNE_CHECKSUMME, V2, V2_PUR, Reg };
}
