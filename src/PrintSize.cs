/*
 * Declares PrintSize; kurz is an alias for schmal, so both have value zero.
 */
namespace Kassa
{
	internal enum PrintSize { schmal, mittel, lang, kurz = schmal };
}
