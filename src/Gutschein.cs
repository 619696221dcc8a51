/*
 * Records voucher sales and redemptions as rows in daily CSV files in a folder under
 * Globals.LfdPath, and reads them back. The receipt-level Write walks a bon list, picks the
 * voucher-relevant bons and payment types, and passes each to the row-level Write. Files are named
 * from KassenID and the current date. Read scans every file that Files finds and turns the data
 * rows into GutscheinItem objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Kassa
{
    public class Gutschein
    {
        const string szGutscheinFileHeader = "Verkauf;Datum;Betrag;Nummer;Text;Storno;Beleg\r\n";
        const string szGutExtention = "_Gutscheine.csv";
        const string szGutDir = "Gutschein";

        /// <summary>
        /// Writes nothing if strText is null or empty. With no number given, the number is taken as
        /// the part before "/" inside the text's "&lt;...&gt;" tag.
        /// </summary>
        public static void Write(bool bVerkauf, long nBetrag, string strText, string strNummer, bool bStor, string strBeleg)
        {
            if (String.IsNullOrEmpty(strText))
            {
                return;
            }
            string Betrag = helper.Ziff2Komm(nBetrag, ','); // Komma Dezimalanzeiger
            if (String.IsNullOrEmpty(strNummer))
            {
                strNummer = helper.strBetween(helper.strBetween(strText, "<>", helper.BETWEEN.Inner), "/", helper.BETWEEN.Left);
            }

            string GutDir = Path.Combine(Globals.LfdPath, szGutDir);

            try
            {
                if (!Directory.Exists(GutDir))
                {
                    Directory.CreateDirectory(GutDir);
                }
                // CSV File:  203_2020-09-09_Gutscheine.csv
                string file = Path.Combine(GutDir, Globals.StammDaten.KassenID + "_" + DateTime.Now.ToString("yyyy-MM-dd") + szGutExtention);

                if (!File.Exists(file))
                {
                    File.WriteAllText(file, szGutscheinFileHeader);
                }
                // Text mit < löschen
                string szWriteText = strText.IndexOf('<') >= 0 ? helper.strBetween(strText, "<>", helper.BETWEEN.Left) : strText;
                // The text is cut at its tag and each row puts "<nummer/betrag>" after it, so every
                // row carries the voucher tag once.
                File.AppendAllText(file, String.Format("{0};{1:yyyy-MM-dd HH:mm:ss};{2};{3};{4}<{5}/{6}>;{7};{8}\r\n",
                    bVerkauf, DateTime.Now, Betrag, strNummer, szWriteText, strNummer, Betrag, (bStor ? "True" : ""), strBeleg));
            }

            catch (Exception ex)
            {
                // Any IO failure is only logged: the row is lost and the caller is not told.
                Globals.KassaLog.Error("KassaAktion.cs WriteGutschein: " + ex.Message + "\n" + GutDir);
            }
        }

        /// <summary>
        /// Sale rows (bVerkauf true) come from the bons, then redemption rows from the beleg's
        /// payment types. With bStorno, amounts are negated and rows are marked as cancelled.
        /// </summary>
        public static void Write(BonListe bonListe, bool bStorno = false)
        {
            List<StammZahlArt> zarts = Globals.StammDaten.getIStammDaten("ZahlArt").Cast<StammZahlArt>().ToList();

            Beleg beleg = new Beleg(-2, Globals.StammDaten.sysNetto);
            beleg.Add(bonListe.Bons, ZahlArt.none, true);
            // Holds the first non-empty receipt number among the bons. Rows written before a bon
            // carrying one is reached get an empty Beleg column.
            string strBelegNum = "";
            bonListe.ForEach((b) =>
            {
                if (String.IsNullOrEmpty(strBelegNum) && !String.IsNullOrEmpty(b.strBelegNum))
                {
                    strBelegNum = b.strBelegNum;
                }
                if ((b.TPLU_RC || b.TSPA_RC))
                {
                    StammSparte sz = Globals.StammDaten.getStammSparte(b.Sparte, false);
                    if (sz != null && sz.SP_Export)
                    {
                        // For auto-numbered Sparten, a bon whose tag lacks a number gets a fresh
                        // one from FileBon.NeueBelegNummer. Its text is rebuilt as "
                        // <number/amount>", which changes the bon itself.
                        if ( sz.SP_AutoNum && String.IsNullOrEmpty(helper.strBetween(helper.strBetween(b.Text, "<>", helper.BETWEEN.Inner), "/", helper.BETWEEN.Left)))
                        {
                            long lfdNum = FileBon.NeueBelegNummer(BereichArt.BAR, sz.Display, false);
                            b.Text = helper.strBetween(b.Text, "<>", helper.BETWEEN.Left) + String.Format(" <{0}/{1}>", lfdNum, helper.Ziff2Komm(b.BetragGesamt, ','));
                        }
                    Write(true, bStorno ? (-1 * b.BetragGesamt) : b.BetragGesamt, b.Text, null, bStorno, strBelegNum);
                    }
                }
            });

            beleg.ZahlArten.ForEach((za) =>
            {
                string strCmp = helper.strBetween(za.Text, "<", helper.BETWEEN.Left);
                bool bGut = (zarts.Find(z => z.Display == strCmp)?.GUTSCHEIN_CSV ?? false);

                // A payment type qualifies if its name before "<" matches a ZahlArt flagged
                // GUTSCHEIN_CSV, or if its text contains any "<".
                if (bGut || (za.Text.IndexOf('<') >= 0) )   // Gutschein  oder zweckgebunden
                {
                    Write(false, bStorno ? (-1 * za.Betrag) : za.Betrag, za.Text, null, bStorno, strBelegNum);
                }
            });
        }

        public static List<GutscheinItem> Read(int FilterNummer)
        {
            List<GutscheinItem> items = new List<GutscheinItem>();
            Files().ForEach(f =>
            {
                string[] lines = File.ReadAllLines(f);
                // Starts at 1 to skip each file's header. Rows whose parsed Nummer is 0 are
                // dropped, and FilterNummer 0 keeps all other rows.
                for (int i=1; i<lines.Count();i++ )
                {
                    GutscheinItem gi = new GutscheinItem();
                    gi.fromCSV(lines[i]);
                    if (gi.Nummer != 0)
                    {
                        if (FilterNummer == 0 || gi.Nummer == FilterNummer)
                            items.Add(gi);

                    }

                }
            });
            return items;
        }


        /// <summary>
        /// Returns an empty list when the folder is missing. Otherwise it matches the files of all
        /// dates and all registers.
        /// </summary>
        public static List<string> Files()
        {
            List<string> files = new List<string>();
            string GutDir = Path.Combine(Globals.LfdPath, szGutDir);
            if (Directory.Exists(GutDir))
            {
                files = Directory.GetFiles(GutDir, "*"+szGutExtention).ToList();
            }
            return files;
        }
    }
}
