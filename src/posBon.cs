namespace Kassa
{
	/// <summary>
	/// Columns of the receipt list in the reports panel; the value is the index in panelAbr.abrPos.
	/// </summary>
	public enum posBon { Datum, Beleg, Bediener, Bereich, BereichNr, Anz, Betrag, Zusatz };
}
