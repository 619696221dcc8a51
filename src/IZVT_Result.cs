namespace Kassa
{
	/// <summary>
	/// Marks the parsed results of a terminal answer (ZVT_*Result), so ZvtException can carry any of them.
	/// </summary>
	interface IZVT_Result
	{
	}
}
