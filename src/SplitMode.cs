/*
 * Declares SplitMode; alle is the zero default value.
 */
using Kassa.SESAM;

namespace Kassa
{
	public enum SplitMode { alle, fremdBereich, nurBar }
}
