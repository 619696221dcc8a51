/*
 * EtikettPrintItem collects a label definition, its elements, the article and the number of copies
 * from Globals.StammDaten. PrintEtikettParam wraps it with the printer and a page counter for
 * BonDruEtikett.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;


namespace Kassa
{
  public class EtikettPrintItem
  {
    public int nPluVal;

    public int nEti;
    public StammPLU plu;
    public StammEtikett eti;
    public List<StammEtikettElem> elemente;
    public int nAnzahl;

    /// <summary>
    /// Uses the label's testPLU as the article. If the label or article is not found, nAnzahl
    /// becomes 0. If the label is missing, elemente stays null.
    /// </summary>
    public EtikettPrintItem(int _nEti, int _nAnzahl)
    {
      nEti = _nEti;
      eti = Globals.StammDaten.getStammEtikett(nEti, false);
      if (eti != null)
	elemente = Globals.StammDaten.getStammEtikettElements(nEti);
      plu = eti != null ? Globals.StammDaten.getStammPLU(eti.testPLU, false, true) : null;

      if (eti == null || plu == null)
	nAnzahl = 0;
      else
	nAnzahl = _nAnzahl;
    }

    /// <summary>
    /// The caller supplies the article. A null article also forces nAnzahl to 0.
    /// </summary>
    public EtikettPrintItem(int _nEti, StammPLU _plu, int _nAnzahl)
    {
      nEti = _nEti;
      
      eti = Globals.StammDaten.getStammEtikett(nEti, false);
      if (eti != null)
	elemente = Globals.StammDaten.getStammEtikettElements(nEti);
      plu = _plu;

      if (eti == null || plu == null)
	nAnzahl = 0;
      else
	nAnzahl = _nAnzahl;
    }
  };

  internal class PrintEtikettParam : PrintParam
  {
    public EtikettPrintItem printEtikett;
    public int nEtikett;  // Etikettencounter

    /// <summary>
    /// The counter starts at 0, and the inherited Seite and bFirst start a new print run.
    /// </summary>
    public PrintEtikettParam(EtikettPrintItem _printEtikett, StammDrucker _dru)
      : base()
    {
      printEtikett = _printEtikett;
      dru = _dru;
      bFirst = true;
      nEtikett = 0;
      Seite = 1;
    }
  }
}
