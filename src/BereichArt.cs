/*
 * Declares BereichArt; BAR has value zero and is the default of unset fields.
 */
namespace Kassa
{
	public enum BereichArt { BAR, Tisch, Kunde, Zimmer, Auftrag, Lieferschein }
}
