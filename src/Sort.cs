/*
 * Declares Sort; SPA is first and thus the zero default.
 */
using Kassa.SESAM;

namespace Kassa
{
	public enum Sort { SPA, PLU, NAME, MENGE, SUMME };
}
