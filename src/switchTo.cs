namespace Kassa
{
	/// <summary>
	/// The view the reports panel switches to (panelAbr.SwitchTo).
	/// </summary>
	public enum switchTo { EinzelBon, Lager, Detail, Sparte, Bediener };
}
