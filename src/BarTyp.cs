/*
 * Declares BarTyp; alle comes first, so an unset BarTyp equals alle.
 */
namespace Kassa
{
	public enum BarTyp { alle, BAR, UNBAR, SONSTIGE, LIEFER }
}
