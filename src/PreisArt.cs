/*
 * Declares PreisArt; normal is first and therefore the zero default.
 */
namespace Kassa
{
	public enum PreisArt { normal, exclusiv, fixiert, fixexclusiv }
}
