/*
 * Declares KasEnable and the SesEna list. Ende is the last entry, so its integer value, 25, equals
 * the number of members before it.
 */
namespace SESAMKEY
{
	public enum KasEnable { Basic, Plus, Gastro, Komplett, Server };

	public enum SesEna
	{
		enaKEYENA,
		enaLFDIMP,
		enaJOURN,
		enaTOUCH,
		enaLOTTO,
		enaGUEST,
		enaHUMS,
		enaWARE,
		enaLIGHT,
		enaAUTOABR,
		enaWAAGE,
		enaJouWeek,
		enaTEG_A9,
		enaJouCSV,
		enaLagBu,
		enaTouchPlus,
		enaTouchGastro,
		enaTouchKomplett,
		enaTouchServer,
		enaXMLImport,
		enaFTPExchange,
		enaRESTServer,
		enaMobile,
		enaECR,
		enaEtikett,
		Ende
	}
}
