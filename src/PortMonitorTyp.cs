/*
 * Declares PortMonitorTyp, the first argument of the PortMonitorShow delegate; Display is zero.
 */
using System.Windows.Forms;

namespace Kassa
{
	public enum PortMonitorTyp { Display, Schloss, Scanner, ExtGeraet, SchankModul };
}
