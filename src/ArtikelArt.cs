/*
 * Declares ArtikelArt; PLU comes first, so it is the zero default value.
 */
namespace Kassa
{
	public enum ArtikelArt { PLU, SPARTE, BEILAGE, GETRAENK }
}
