
/*
 * Flat row copying a StammLager's PLU link, factor and enable flag, plus the display text that is
 * looked up for it.
 */
namespace Kassa
{
    public class ListLager
    {
        public string Text;
        public int PLU;
        public int LagePLU;
        public int Faktor;
        public bool bEna;

        public ListLager()
        {

        }

        public ListLager(StammLager l)
        {
            LagePLU = l.LagePLU;
            PLU = l.PLU;
            Faktor = l.Faktor;
            bEna = l.Enable;
            // Text is taken from the entry for LagePLU, not PLU, and is an empty string when the
            // lookup returns null.
            Text = Globals.StammDaten.getStammPLU(LagePLU, false, true)?.LstDisplay ?? "";
        }
    }
}
