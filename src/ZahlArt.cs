/*
 * Declares ZahlArt; none is last, so the zero default is BAR, not none.
 */
using Kassa.SESAM;
using System.Windows.Forms;

namespace Kassa
{
	public enum ZahlArt { BAR, KARTE, BANKCARD, CREDITCARD, GUTSCHEIN, EINLADUNG, RECHNUNG, LIEFERSCHEIN, none };

}
