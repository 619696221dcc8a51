namespace Kassa
{
	/// <summary>
	/// Declares EnableArt; none is the last member, so the zero default is PLU, not none.
	/// </summary>
	public enum EnableArt
	{
		PLU,
		Sparte,
		ZusatzText,
		Bediener,
		Preisebene,
		Drucker,
		none
	}
}
