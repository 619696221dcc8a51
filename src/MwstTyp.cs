/*
 * Declares MwstTyp; Normal has value zero and is the default.
 */
using Kassa.SESAM;

namespace Kassa
{
	public enum MwstTyp { Normal, Erm1, Erm2, Null, Besonders }
}
