/*
 * Declares TerminArt; Adresse is first, so unset values equal Adresse.
 */
namespace Kassa
{
	public enum TerminArt { Adresse, Termin, Adresse_Termin, Info, Kunde }
}
