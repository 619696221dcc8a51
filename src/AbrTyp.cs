/*
 * Declares AbrTyp; its first member, none, is the zero default value.
 */
namespace Kassa
{
	public enum AbrTyp { none, JOURNAL, BONLIST, EINZELBON, SPARTE, DETAIL, BEDIENER, LAGER, LAGER_ANF, LAGER_ZUG, SUMME_TAEGLICH, BEREICHE, BEREICHLIST, ALLES };
}
