/*
 * Declares LagerArt; kein is first, so an unset value equals kein.
 */
namespace Kassa
{
	public enum LagerArt { kein, verbrauch, menge, summe }
}
