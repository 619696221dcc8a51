/*
 * Sums the row amounts of a document or settlement into booked, full-price, training and house
 * totals, and keeps the highest discount rate seen. AddBetraege takes one row, Add merges another
 * sum, and nSumRabatt derives the discount amount from them. Rates are held in hundredths, so
 * whole percentages are scaled by 100 and strRabatt prints them back.
 */
using System;

namespace Kassa
{
    // ===================================================================================
    public class BelegSumme
    {
        public int nRabatt = 0; // hoechste Rabattstufe im Beleg
        public Int64 nSumTotal = 0; // Endsumme (tatsächlich gebucht)
        public Int64 nSumVollPreis = 0; // wenn nRabatt > 0, tatsächlicher Rabattanteil = Vollpreissumme - Endsumme - Training - Haus
        public Int64 nSumTraining = 0; //Trainingsendsumme (tatsächlich gebucht)
        public Int64 nSumHaus = 0; // Hausendsumme (tatsächlich gebucht)

        public BelegSumme()
        {
            Clr();
        }
        public void Clr()
        {
            nRabatt = 0;
            nSumTotal = 0;
            nSumVollPreis = 0;
            nSumHaus = 0;
            nSumTraining = 0;
        }
        public BelegSumme(BelegSumme bel)
        {
            nRabatt = bel.nRabatt;
            nSumTotal = bel.nSumTotal;
            nSumVollPreis = bel.nSumVollPreis;
            nSumHaus = bel.nSumHaus;
            nSumTraining = bel.nSumTraining;
        }

        public void AddBetraege(Bon b, bool bNetto)
        {
            Int64 n2 = b.Betrag(bNetto);
            // Only rows with a discount that is not a single-item discount raise nRabatt and
            // contribute their full price. Example: Rabatt 10 without RABATT_KOMMA is stored as
            // 1000.
            if (b.Rabatt != 0 && !b.EINZEL_RABATT)
            {
                int nr = b.Rabatt;
                if (!(b.RABATT_KOMMA))
                {
                    // der höchste Rabattsatz wird behalten
                    nr = nr * 100;
                }
                if (nr > nRabatt)
                {
                    nRabatt = nr;
                }

                // Rabatt is non-zero in this branch, so BetragVoll is always used here.
                nSumVollPreis += b.Rabatt != 0 ? b.BetragVoll(bNetto) : b.Betrag(bNetto);
            }
            else
            {
                nSumVollPreis += n2;
            }
            // Every row adds to the full price, but its booked amount goes to exactly one of
            // training, house or total, and training takes precedence over house.
            if (b.TRAIN_RC)
            {
                nSumTraining += n2;
                return;
            }
            else if (b.THAUS_RC)
            {
                nSumHaus += n2;
                return;
            }
            nSumTotal += n2;
        }
        public void Add(BelegSumme other)
        {
            if (other.nRabatt > this.nRabatt)
            {
                this.nRabatt = other.nRabatt;
            }
            this.nSumTotal += other.nSumTotal;
            this.nSumVollPreis += other.nSumVollPreis;
            this.nSumTraining += other.nSumTraining;
            this.nSumHaus += other.nSumHaus;
        }
        public string strRabatt
        {
            get
            {
                // Example: 1250 goes through helper.Ziff2Komm with ',', while 1000 prints as 10.
                if (nRabatt % 100 != 0)
                {
                    return helper.Ziff2Komm(nRabatt, ',');
                }
                else
                {
                    return (nRabatt / 100).ToString();
                }
            }
        }
        public Int64 nSumRabatt
        {
            get
            {
                // Example: full price 1000, total 800, training 0, house 100 gives a discount of
                // 100.
                return nSumVollPreis - nSumTotal - nSumTraining - nSumHaus;
            }
        }
    }
}
