/*
 * Declares the DruTyp and DruFont enums, each defaulting to its first member.
 */
namespace Kassa
{
	public enum DruTyp { EPSON_ESC_P, THERMAL_LINE, STAR, STAR_8340, ANSI, ASCII };

	public enum DruFont { LARGE, SMALL };
}
