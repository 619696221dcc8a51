/*
 * Works with EAN barcodes given as digit strings: it computes the modulo-10 check digit with
 * alternating 1 and 3 weights, rebuilds a 13-digit code from a longer scan, maps the leading two
 * or three digits to a prefix description through a static lookup table, and extracts a PLU number
 * from a code whose check digit verifies. getEAN13 and PLU_Nummer both rely on the string
 * CheckDigit overload, which skips the last character as the check-digit slot. The long overload
 * computes the same sum for a number that has no check-digit position. Every member is static, and
 * the read-only table is the only shared state.
 */
using System;

namespace Kassa
{
    class Barcode
    {
        /// <summary>
        /// One prefix range of the table; a max of 0 marks a single prefix equal to min, and
        /// Country turns it into min before comparing.
        /// </summary>
        private class eanCountry
        {
            public int min;
            public int max;
            public String country;

            public eanCountry(int mi, int ma, String s)
            {
                min = mi;
                max = ma;
                country = s;
            }
        }
        /// <summary>
        /// Ranges mix two-digit prefixes such as 20–29 with three-digit ones such as 380. Country
        /// scans the entries in order and returns the first hit. A two-digit entry can only match
        /// the first two digits and a three-digit entry only the first three, because codes
        /// starting with 0 are already caught by the first entry through their two-digit value.
        /// </summary>
        static readonly private eanCountry[] countries = {
            new eanCountry(0,13,"U.S.A. & Kanada (UCC)"),
            new eanCountry(20,29,"Kennzeichen für interne Nummerierungen"),
            new eanCountry(30,37," \tFrankreich (GENCOD-EAN France)"),
            new eanCountry(380,0," \tBulgarien (BCCI)"),
            new eanCountry(383,0,"Slowenien (SANA)"),
            new eanCountry(385,0,"Kroatien (CRO-EAN)"),
            new eanCountry(387,0,"Bosnien-Herzegowina (EAN-BIH)"),
            new eanCountry(400,440,"Deutschland (GS1 (CCG))"),
            new eanCountry(45,0,"Japan (Distribution Code Center - DCC)"),
            new eanCountry(49,0,"Japan (Distribution Code Center - DCC)"),
            new eanCountry(460,469,"Russian Federation UNISCAN - EAN Russland"),
            new eanCountry(471,0,"Taiwan (CAN)"),
            new eanCountry(474,0,"EAN Estland"),
            new eanCountry(475,0,"EAN Lettland"),
            new eanCountry(476,0,"EAN Aserbeidjan"),
            new eanCountry(477,0,"EAN Litauen"),
            new eanCountry(478,0,"EAN Usbekistan"),
            new eanCountry(479,0,"EAN Sri Lanka"),
            new eanCountry(480,0,"Philippinen (PANC)"),
            new eanCountry(481,0,"EAN Belarus"),
            new eanCountry(482,0,"EAN Ukraine"),
            new eanCountry(484,0,"EAN Moldawien"),
            new eanCountry(485,0,"EAN Armenien"),
            new eanCountry(486,0,"EAN Georgien"),
            new eanCountry(487,0,"EAN Kasachstan"),
            new eanCountry(489,0,"Hongkong (HKANA)"),
            new eanCountry(50,0,"Grossbritannien (E Centre UK)"),
            new eanCountry(520,0,"Griechenland (HELLCAN - EAN HELLAS)"),
            new eanCountry(528,0,"EAN Libanon"),
            new eanCountry(529,0,"EAN Zypern"),
            new eanCountry(531,0,"Mazedonien (FYR) (EAN-MAC)"),
            new eanCountry(535,0,"Malta (MANA)"),
            new eanCountry(539,0,"EAN Irland"),
            new eanCountry(54,0,"Belgien & Luxemburg (ICODIF/EAN)"),
            new eanCountry(560,0,"Portugal (CODIPOR)"),
            new eanCountry(569,0,"EAN Island"),
            new eanCountry(57,0,"EAN Dänemark"),
            new eanCountry(590,0,"EAN Polen"),
            new eanCountry(594,0,"EAN Rumänien"),
            new eanCountry(599,0,"Ungarn (HAPMH)"),
            new eanCountry(600,601,"EAN Südafrika"),
            new eanCountry(608,0,"Bahrein"),
            new eanCountry(609,0,"EAN Mauritius"),
            new eanCountry(611,0,"EAN Marokko"),
            new eanCountry(613,0,"EAN Algerien"),
            new eanCountry(616,0,"EAN Kenia"),
            new eanCountry(619,0,"Tunesien (TUNICODE)"),
            new eanCountry(621,0,"EAN Syrien"),
            new eanCountry(622,0,"EAN Ägypten"),
            new eanCountry(624,0,"EAN Lybien"),
            new eanCountry(625,0,"EAN Jordanien"),
            new eanCountry(626,0,"EAN Iran"),
            new eanCountry(627,0,"EAN Kuwait"),
            new eanCountry(628,0,"EAN Saudi-Arabien"),
            new eanCountry(629,0,"EAN Vereinigte Arabische Emirate"),
            new eanCountry(64,0,"EAN Finnland"),
            new eanCountry(690,693,"China (Article Numbering Centre of China)"),
            new eanCountry(70,0,"EAN Norwegen"),
            new eanCountry(729,0,"EAN Israel"),
            new eanCountry(73,0,"EAN Schweden"),
            new eanCountry(740,0,"EAN Guatemala"),
            new eanCountry(741,0,"EAN El Salvador"),
            new eanCountry(742,0,"Honduras (ICCC)"),
            new eanCountry(743,0,"EAN Nicaragua"),
            new eanCountry(744,0,"EAN Costa Rica"),
            new eanCountry(745,0,"EAN Panama"),
            new eanCountry(746,0,"EAN Dominikanische Republik"),
            new eanCountry(750,0,"Mexiko (AMECE)"),
            new eanCountry(759,0,"EAN Venezuela"),
            new eanCountry(76,0,"EAN Schweiz (Suisse, Svizzera) und Liechtenstein"),
            new eanCountry(770,0,"Kolumbien (IAC)"),
            new eanCountry(773,0,"EAN Uruguay"),
            new eanCountry(775,0,"EAN Peru"),
            new eanCountry(777,0,"EAN Bolivien"),
            new eanCountry(779,0,"EAN Argentinien"),
            new eanCountry(780,0,"EAN Chile"),
            new eanCountry(784,0,"EAN Paraguay"),
            new eanCountry(786,0,"Ecuador (ECOP)"),
            new eanCountry(789,0,"EAN Brasilien"),
            new eanCountry(80,83,"Italien (INDICOD)"),
            new eanCountry(84,0,"Spanien (AECOC)"),
            new eanCountry(850,0,"Kuba (CCRC)"),
            new eanCountry(858,0,"EAN Slowakei"),
            new eanCountry(859,0,"EAN Tschechien"),
            new eanCountry(860,0,"Jugoslawien (EAN YU)"),
            new eanCountry(867,0,"Nord Korea (EAN DPR Korea)"),
            new eanCountry(869,0,"Türkei (UCCT)"),
            new eanCountry(87,0,"EAN Niederlande"),
            new eanCountry(880,0,"Südkorea (EAN Korea)"),
            new eanCountry(885,0,"EAN Thailand"),
            new eanCountry(888,0,"Singapur (SANC)"),
            new eanCountry(890,0,"EAN Indien"),
            new eanCountry(893,0,"EAN Vietnam"),
            new eanCountry(899,0,"EAN Indonesien"),
            new eanCountry(90,91,"EAN Österreich"),
            new eanCountry(93,0,"EAN Australien"),
            new eanCountry(94,0,"EAN Neuseeland"),
            new eanCountry(950,0,"EAN Headquarter"),
            new eanCountry(955,0,"Malaysia (Malaysian Article Numbering Council)"),
            new eanCountry(958,0,"EAN Makao"),
            new eanCountry(977,0,"Zeitschriften (Periodicals) (ISSN)"),
            new eanCountry(978,979,"Bücher (ISBN)"),
            new eanCountry(980,0,"RückgabeboncodesGutscheincodes (refund receipts)"),
            new eanCountry(981,982,"Common Currency Coupons"),
            new eanCountry(99,0,"Gutscheincodes (coupons)")
        };

        /// <summary>
        /// Codes of 13 characters or fewer come back unchanged. For longer input, the 12 characters
        /// ending one before the last are kept and a freshly computed check digit is appended, so
        /// any leading surplus and the final character are dropped. For example, 94006381333937
        /// becomes 4006381333931.
        /// </summary>
        public static String getEAN13(String strBC)
        {
            if (strBC.Length <= 13) return strBC;

            // Appending "0" fills the check-digit slot that the string CheckDigit overload never
            // reads, so its value does not affect the sum.
            String s = strBC.Substring(strBC.Length - 13, 12);
            int   cd = CheckDigit(s + "0");

            return s + cd.ToString();
        }

        /// <summary>
        /// Sums digits from the least significant end with weights 3, 1, 3, ..., so label must be
        /// the payload without its check digit. For example, 400638133393 gives a weighted sum of
        /// 89, hence (10 - 9) % 10 = 1. Leading zeros change nothing, and zero or a negative label
        /// yields 0.
        /// </summary>
        public static int CheckDigit(long label)
        {
            int result = 0;
            bool weightByThree = true;

            while (label > 0)
            {
                if (weightByThree)
                    result += (int)(label % 10) * 3;
                else
                    result += (int)(label % 10);

                weightByThree = !weightByThree;
                label /= 10;
            }
            // The outer % 10 turns a sum already divisible by ten into check digit 0 instead of
            // 10.
            return (10 - (result % 10)) % 10;
        }

        /// <summary>
        /// Gives the same check digit as the long overload, but from a full code string whose last
        /// character is the check-digit slot and is not read. Weighting starts at 1 from the left,
        /// except for 8-character codes where it starts at 3. In both EAN-13 and EAN-8, the digit
        /// just left of the check digit therefore gets weight 3. An empty or one-character string
        /// gives 0.
        /// </summary>
        public static int CheckDigit(String strBarcode)
        {
            int accsum = 0;
            int digit = 0;
            bool weightByThree=false;

            if (strBarcode.Length == 8) weightByThree = true;

            for (int i = 0; i < strBarcode.Length - 1; i++)
            {
                // Masking the low four bits turns '0' to '9' into 0 to 9; other characters are not
                // rejected and contribute their low nibble.
                digit = strBarcode.ToCharArray()[i] & 0x0f;

                if (weightByThree) accsum += digit * 3;  // 3, 1, 3, 1, 3, ...
                else accsum += digit;                    // 1, 3, 1, 3, 1, ...

                weightByThree = !weightByThree;
            }

            return (10 - (accsum % 10)) % 10;
        }

        public static String Country(String strBarcode)
        {
            // Shorter strings yield an empty result; Int32.Parse below throws a FormatException if
            // the first two or three characters are not numeric.
            if (strBarcode.Length < 13) return "";

            // a is the two-digit prefix and b the three-digit prefix; for example, 4006381333931
            // gives a = 40 and b = 400, which first matches the 400–440 entry through b.
            int a = Int32.Parse(strBarcode.Substring(0, 2));
            int b = Int32.Parse(strBarcode.Substring(0, 3));

            for (int i = 0; i < countries.Length; i++)
            {
                int min = countries[i].min;
                int max = countries[i].max;
                if (max == 0) max = min;

                // Both prefixes are tried against each entry before moving on, so table order
                // decides which entry wins.
                if (a >= min && a <= max) return countries[i].country;
                if (b >= min && b <= max) return countries[i].country;
            }

            return "";
        }

        // return PluNo wenn checksum gut
        public static int PLU_Nummer(String strBarcode, int PLUlen)
        {
            // Requires at least three characters besides the PLU digits. Since 0 is also returned
            // when the check digit fails, a PLU of 0 cannot be told apart from a rejected code.
            if (PLUlen > strBarcode.Length - 3) return 0;   // logikfehler

            // The check digit is recomputed from all but the last character and compared with the
            // last character's digit value.
            int cd = CheckDigit(strBarcode);
            int a = strBarcode.ToCharArray()[strBarcode.Length - 1] & 0x0f;
            if (cd != a) return 0;

            // The PLU is the PLUlen characters directly before the check digit; for a 13-character
            // code with PLUlen 5 this is Substring(7, 5), characters 7 to 11.
            return Int32.Parse(strBarcode.Substring(strBarcode.Length - PLUlen - 1, PLUlen));
        }
    }
}
