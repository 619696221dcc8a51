/*
 * Holds a fixed table of currency rows, each pairing a country label and currency name with a
 * three-letter alpha code and a numeric code, and translates between the two code forms. The rows
 * live in one static list shared by every instance and by both static lookups. The instance
 * constructor and each Code overload fill that list when it is null or empty, so no setup call is
 * needed and the static methods work without an instance. Code(string) returns the stored number
 * for an alpha code and Code(uint) returns the alpha code for a stored number. Both take the first
 * matching row in insertion order, and fall back to 0 or an empty string when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kassa
{
    /// <summary>
    /// Internal, so only code in the same assembly can reach the lookups. An instance carries no
    /// state of its own: constructing one only makes sure the shared static table is filled, which
    /// the static Code overloads also do for themselves.
    /// </summary>
    internal class ISO4217
    {
        /// <summary>
        /// One table row. Rows are built only in Init4217 and read only by the two Code lookups,
        /// which compare alphaCode and numCode; country and name are stored, but no code here reads
        /// them.
        /// </summary>
        private class ISO4217Elem
        {
            /// <summary>
            /// Country label as written in the table. Several rows share a label, for example
            /// BHUTAN, CHILE or ZIMBABWE, so it is not a unique key.
            /// </summary>
            public string country;
            /// <summary>
            /// Currency name; stored only and never compared by the lookups in this class.
            /// </summary>
            public string name;
            /// <summary>
            /// Alpha code matched case-insensitively by Code(string). It may be empty, as on the
            /// ANTARCTICA row. The same code can sit on several rows, for example EUR on many
            /// country rows and PEN on two PERU rows, and only the first of them decides a lookup.
            /// </summary>
            public string alphaCode;
            /// <summary>
            /// Filled from the fourth constructor argument by the hex parse below, not by reading
            /// the digits as decimal. It stays 0 when that string is empty.
            /// </summary>
            public uint numCode;
            /// <summary>
            /// Takes all four values as strings. The first three are stored as given; the number
            /// string is converted.
            /// </summary>
            public ISO4217Elem(string c, string n, string a, string nc)
            {
                country = c;
                name = n;
                alphaCode = a;
                // Reads the digits as hexadecimal. "978" becomes 0x978, which is 2424; "840"
                // becomes 2112; "8" stays 8. When parsing fails, as for the empty strings on some
                // rows, TryParse returns false and sets numCode to 0. The return value is ignored,
                // so a bad number string never throws and quietly gives 0. Every number string in
                // the table has at most three digits, so the largest result, from "999", is 2457
                // and fits easily in a uint.
                uint.TryParse(nc, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out numCode);
            }
        }

        /// <summary>
        /// Shared by the whole process and null until first use. Every entry point tests for null
        /// or empty before reading, so the first constructor call or Code call builds it. No code
        /// in this class clears it once it is filled.
        /// </summary>
        static List<ISO4217Elem> ISO4217List;

        /// <summary>
        /// Creating an instance only triggers the lazy fill. Later constructions find a non-empty
        /// list and do nothing.
        /// </summary>
        public ISO4217()
        {
            // The ?. turns a null list into a null count and ?? 0 maps that to 0, so both the
            // never-built case and the empty case lead to Init4217. Count() is the LINQ extension,
            // which is why System.Linq is imported.
            if ((ISO4217List?.Count() ?? 0) == 0)
            {
                Init4217();
            }
        }

        /// <summary>
        /// Builds the table from scratch. It assigns a fresh list rather than appending, so calling
        /// it again replaces the rows instead of duplicating them. Row order matters: both lookups
        /// return the first match. Moving a row earlier can change which number an alpha code
        /// gives, or which alpha code a number gives.
        /// </summary>
        private static void Init4217()
        {
            // Assigned before any row is added, so the Add calls below write straight into the
            // shared field.
            ISO4217List = new List<ISO4217Elem>();
                        // The first run of rows goes roughly A to Z by country and ends with the
                        // ZZ metal rows. Because it comes first, its rows win every lookup for a
                        // code or number string that appears again later.
                        ISO4217List.Add(new ISO4217Elem("AFGHANISTAN", "Afghani", "AFN", "971"));
            // The first row with EUR and "978". Code("EUR") returns 2424 from here, and Code(2424)
            // returns "EUR" from here, ahead of the many later Euro rows.
            ISO4217List.Add(new ISO4217Elem("ISLAND", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("ALBANIA", "Lek", "ALL", "8"));
            ISO4217List.Add(new ISO4217Elem("ALGERIA", "Algerian Dinar", "DZD", "12"));
            // The first row with USD and "840". Code("USD") returns 0x840 = 2112 from here, and
            // Code(2112) returns "USD" here before any other dollar row is reached.
            ISO4217List.Add(new ISO4217Elem("AMERICAN SAMOA", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("ANDORRA", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("ANGOLA", "Kwanza", "AOA", "973"));
            ISO4217List.Add(new ISO4217Elem("ANGUILLA", "East Caribbean Dollar", "XCD", "951"));
            // Both code strings are empty, so alphaCode is "" and numCode is 0. As the first such
            // row, it is what Code("") matches, returning 0, and what Code(0) matches, returning
            // "".
            ISO4217List.Add(new ISO4217Elem("ANTARCTICA", "No universal currency", "", ""));
            ISO4217List.Add(new ISO4217Elem("ANTIGUA AND BARBUDA", "East Caribbean Dollar", "XCD", "951"));
            ISO4217List.Add(new ISO4217Elem("ARGENTINA", "Argentine Peso", "ARS", "32"));
            ISO4217List.Add(new ISO4217Elem("ARMENIA", "Armenian Dram", "AMD", "51"));
            ISO4217List.Add(new ISO4217Elem("ARUBA", "Aruban Florin", "AWG", "533"));
            // Code("AUD") returns 0x36 = 54 from this row. The later AUD rows carry the same
            // values and never decide a lookup.
            ISO4217List.Add(new ISO4217Elem("AUSTRALIA", "Australian Dollar", "AUD", "36"));
            ISO4217List.Add(new ISO4217Elem("AUSTRIA", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("AZERBAIJAN", "Azerbaijan Manat", "AZN", "944"));
            ISO4217List.Add(new ISO4217Elem("BAHAMAS", "Bahamian Dollar", "BSD", "44"));
            ISO4217List.Add(new ISO4217Elem("BAHRAIN", "Bahraini Dinar", "BHD", "48"));
            ISO4217List.Add(new ISO4217Elem("BANGLADESH", "Taka", "BDT", "50"));
            ISO4217List.Add(new ISO4217Elem("BARBADOS", "Barbados Dollar", "BBD", "52"));
            ISO4217List.Add(new ISO4217Elem("BELARUS", "Belarusian Ruble", "BYN", "933"));
            ISO4217List.Add(new ISO4217Elem("BELGIUM", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("BELIZE", "Belize Dollar", "BZD", "84"));
            ISO4217List.Add(new ISO4217Elem("BENIN", "CFA Franc BCEAO", "XOF", "952"));
            ISO4217List.Add(new ISO4217Elem("BERMUDA", "Bermudian Dollar", "BMD", "60"));
            // BHUTAN has two rows with different codes. Lookups go by code, so INR reaches this
            // row and BTN reaches the next one.
            ISO4217List.Add(new ISO4217Elem("BHUTAN", "Indian Rupee", "INR", "356"));
            ISO4217List.Add(new ISO4217Elem("BHUTAN", "Ngultrum", "BTN", "64"));
            ISO4217List.Add(new ISO4217Elem("BOLIVIA (PLURINATIONAL STATE OF)", "Boliviano", "BOB", "68"));
            ISO4217List.Add(new ISO4217Elem("BOLIVIA (PLURINATIONAL STATE OF)", "Mvdol", "BOV", "984"));
            ISO4217List.Add(new ISO4217Elem("BONAIRE, SINT EUSTATIUS AND SABA", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("BOSNIA AND HERZEGOVINA", "Convertible Mark", "BAM", "977"));
            ISO4217List.Add(new ISO4217Elem("BOTSWANA", "Pula", "BWP", "72"));
            ISO4217List.Add(new ISO4217Elem("BOUVET ISLAND", "Norwegian Krone", "NOK", "578"));
            ISO4217List.Add(new ISO4217Elem("BRAZIL", "Brazilian Real", "BRL", "986"));
            ISO4217List.Add(new ISO4217Elem("BRITISH INDIAN OCEAN TERRITORY", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("BRUNEI DARUSSALAM", "Brunei Dollar", "BND", "96"));
            ISO4217List.Add(new ISO4217Elem("BULGARIA", "Bulgarian Lev", "BGN", "975"));
            ISO4217List.Add(new ISO4217Elem("BURKINA FASO", "CFA Franc BCEAO", "XOF", "952"));
            ISO4217List.Add(new ISO4217Elem("BURUNDI", "Burundi Franc", "BIF", "108"));
            ISO4217List.Add(new ISO4217Elem("CABO VERDE", "Cabo Verde Escudo", "CVE", "132"));
            ISO4217List.Add(new ISO4217Elem("CAMBODIA", "Riel", "KHR", "116"));
            ISO4217List.Add(new ISO4217Elem("CAMEROON", "CFA Franc BEAC", "XAF", "950"));
            ISO4217List.Add(new ISO4217Elem("CANADA", "Canadian Dollar", "CAD", "124"));
            ISO4217List.Add(new ISO4217Elem("CAYMAN ISLANDS", "Cayman Islands Dollar", "KYD", "136"));
            ISO4217List.Add(new ISO4217Elem("CENTRAL AFRICAN REPUBLIC", "CFA Franc BEAC", "XAF", "950"));
            ISO4217List.Add(new ISO4217Elem("CHAD", "CFA Franc BEAC", "XAF", "950"));
            ISO4217List.Add(new ISO4217Elem("CHILE", "Chilean Peso", "CLP", "152"));
            // The two CHILE rows share a country label but have distinct codes and numbers, so
            // each is reachable by either lookup.
            ISO4217List.Add(new ISO4217Elem("CHILE", "Unidad de Fomento", "CLF", "990"));
            ISO4217List.Add(new ISO4217Elem("CHINA", "Yuan Renminbi", "CNY", "156"));
            ISO4217List.Add(new ISO4217Elem("CHRISTMAS ISLAND", "Australian Dollar", "AUD", "36"));
            ISO4217List.Add(new ISO4217Elem("COCOS (KEELING) ISLANDS", "Australian Dollar", "AUD", "36"));
            ISO4217List.Add(new ISO4217Elem("COLOMBIA", "Colombian Peso", "COP", "170"));
            ISO4217List.Add(new ISO4217Elem("COLOMBIA", "Unidad de Valor Real", "COU", "970"));
            ISO4217List.Add(new ISO4217Elem("COMOROS", "Comorian Franc", "KMF", "174"));
            ISO4217List.Add(new ISO4217Elem("CONGO (THE DEMOCRATIC REPUBLIC OF THE)", "Congolese Franc", "CDF", "976"));
            ISO4217List.Add(new ISO4217Elem("CONGO", "CFA Franc BEAC", "XAF", "950"));
            ISO4217List.Add(new ISO4217Elem("COOK ISLANDS", "New Zealand Dollar", "NZD", "554"));
            ISO4217List.Add(new ISO4217Elem("COSTA RICA", "Costa Rican Colon", "CRC", "188"));
            ISO4217List.Add(new ISO4217Elem("COTE D'IVOIRE", "CFA Franc BCEAO", "XOF", "952"));
            ISO4217List.Add(new ISO4217Elem("CROATIA", "Kuna", "HRK", "191"));
            ISO4217List.Add(new ISO4217Elem("CUBA", "Cuban Peso", "CUP", "192"));
            ISO4217List.Add(new ISO4217Elem("CUBA", "Peso Convertible", "CUC", "931"));
            ISO4217List.Add(new ISO4217Elem("CURACAO", "Netherlands Antillean Guilder", "ANG", "532"));
            ISO4217List.Add(new ISO4217Elem("CYPRUS", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("CZECHIA", "Czech Koruna", "CZK", "203"));
            ISO4217List.Add(new ISO4217Elem("DENMARK", "Danish Krone", "DKK", "208"));
            ISO4217List.Add(new ISO4217Elem("DJIBOUTI", "Djibouti Franc", "DJF", "262"));
            ISO4217List.Add(new ISO4217Elem("DOMINICA", "East Caribbean Dollar", "XCD", "951"));
            ISO4217List.Add(new ISO4217Elem("DOMINICAN REPUBLIC", "Dominican Peso", "DOP", "214"));
            ISO4217List.Add(new ISO4217Elem("ECUADOR", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("EGYPT", "Egyptian Pound", "EGP", "818"));
            ISO4217List.Add(new ISO4217Elem("EL SALVADOR", "El Salvador Colon", "SVC", "222"));
            ISO4217List.Add(new ISO4217Elem("EL SALVADOR", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("EQUATORIAL GUINEA", "CFA Franc BEAC", "XAF", "950"));
            ISO4217List.Add(new ISO4217Elem("ERITREA", "Nakfa", "ERN", "232"));
            ISO4217List.Add(new ISO4217Elem("ESTONIA", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("ESWATINI", "Lilangeni", "SZL", "748"));
            ISO4217List.Add(new ISO4217Elem("ETHIOPIA", "Ethiopian Birr", "ETB", "230"));
            // A further EUR row with the same number as the first Euro row. It cannot change any
            // result, because the ISLAND row above matches first for both lookups.
            ISO4217List.Add(new ISO4217Elem("EUROPEAN UNION", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("FALKLAND ISLANDS", "Falkland Islands Pound", "FKP", "238"));
            ISO4217List.Add(new ISO4217Elem("FAROE ISLANDS", "Danish Krone", "DKK", "208"));
            ISO4217List.Add(new ISO4217Elem("FIJI", "Fiji Dollar", "FJD", "242"));
            ISO4217List.Add(new ISO4217Elem("FINLAND", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("FRANCE", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("FRENCH GUIANA", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("FRENCH POLYNESIA", "CFP Franc", "XPF", "953"));
            ISO4217List.Add(new ISO4217Elem("FRENCH SOUTHERN TERRITORIES", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("GABON", "CFA Franc BEAC", "XAF", "950"));
            ISO4217List.Add(new ISO4217Elem("GAMBIA", "Dalasi", "GMD", "270"));
            ISO4217List.Add(new ISO4217Elem("GEORGIA", "Lari", "GEL", "981"));
            ISO4217List.Add(new ISO4217Elem("GERMANY", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("GHANA", "Ghana Cedi", "GHS", "936"));
            ISO4217List.Add(new ISO4217Elem("GIBRALTAR", "Gibraltar Pound", "GIP", "292"));
            ISO4217List.Add(new ISO4217Elem("GREECE", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("GREENLAND", "Danish Krone", "DKK", "208"));
            ISO4217List.Add(new ISO4217Elem("GRENADA", "East Caribbean Dollar", "XCD", "951"));
            ISO4217List.Add(new ISO4217Elem("GUADELOUPE", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("GUAM", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("GUATEMALA", "Quetzal", "GTQ", "320"));
            ISO4217List.Add(new ISO4217Elem("GUERNSEY", "Pound Sterling", "GBP", "826"));
            ISO4217List.Add(new ISO4217Elem("GUINEA", "Guinean Franc", "GNF", "324"));
            ISO4217List.Add(new ISO4217Elem("GUINEA-BISSAU", "CFA Franc BCEAO", "XOF", "952"));
            ISO4217List.Add(new ISO4217Elem("GUYANA", "Guyana Dollar", "GYD", "328"));
            ISO4217List.Add(new ISO4217Elem("HAITI", "Gourde", "HTG", "332"));
            ISO4217List.Add(new ISO4217Elem("HAITI", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("HEARD ISLAND AND McDONALD ISLANDS", "Australian Dollar", "AUD", "36"));
            ISO4217List.Add(new ISO4217Elem("HOLY SEE", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("HONDURAS", "Lempira", "HNL", "340"));
            ISO4217List.Add(new ISO4217Elem("HONG KONG", "Hong Kong Dollar", "HKD", "344"));
            // The number string "348" parses to 0x348 = 840, so Code(840) returns "HUF" from this
            // row, the first whose stored value is 840.
            ISO4217List.Add(new ISO4217Elem("HUNGARY", "Forint", "HUF", "348"));
            ISO4217List.Add(new ISO4217Elem("ICELAND", "Iceland Krona", "ISK", "352"));
            ISO4217List.Add(new ISO4217Elem("INDIA", "Indian Rupee", "INR", "356"));
            ISO4217List.Add(new ISO4217Elem("INDONESIA", "Rupiah", "IDR", "360"));
            ISO4217List.Add(new ISO4217Elem("INTERNATIONAL MONETARY FUND (IMF)", "SDR (Special Drawing Right)", "XDR", "960"));
            ISO4217List.Add(new ISO4217Elem("IRAN", "Iranian Rial", "IRR", "364"));
            ISO4217List.Add(new ISO4217Elem("IRAQ", "Iraqi Dinar", "IQD", "368"));
            ISO4217List.Add(new ISO4217Elem("IRELAND", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("ISLE OF MAN", "Pound Sterling", "GBP", "826"));
            ISO4217List.Add(new ISO4217Elem("ISRAEL", "New Israeli Sheqel", "ILS", "376"));
            ISO4217List.Add(new ISO4217Elem("ITALY", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("JAMAICA", "Jamaican Dollar", "JMD", "388"));
            ISO4217List.Add(new ISO4217Elem("JAPAN", "Yen", "JPY", "392"));
            ISO4217List.Add(new ISO4217Elem("JERSEY", "Pound Sterling", "GBP", "826"));
            ISO4217List.Add(new ISO4217Elem("JORDAN", "Jordanian Dinar", "JOD", "400"));
            ISO4217List.Add(new ISO4217Elem("KAZAKHSTAN", "Tenge", "KZT", "398"));
            ISO4217List.Add(new ISO4217Elem("KENYA", "Kenyan Shilling", "KES", "404"));
            ISO4217List.Add(new ISO4217Elem("KIRIBATI", "Australian Dollar", "AUD", "36"));
            ISO4217List.Add(new ISO4217Elem("KOREA (THE DEMOCRATIC PEOPLE'S REPUBLIC OF)", "North Korean Won", "KPW", "408"));
            ISO4217List.Add(new ISO4217Elem("KOREA (THE REPUBLIC OF)", "Won", "KRW", "410"));
            ISO4217List.Add(new ISO4217Elem("KUWAIT", "Kuwaiti Dinar", "KWD", "414"));
            ISO4217List.Add(new ISO4217Elem("KYRGYZSTAN", "Som", "KGS", "417"));
            ISO4217List.Add(new ISO4217Elem("LAO PEOPLE'S DEMOCRATIC REPUBLIC", "Lao Kip", "LAK", "418"));
            ISO4217List.Add(new ISO4217Elem("LATVIA", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("LEBANON", "Lebanese Pound", "LBP", "422"));
            ISO4217List.Add(new ISO4217Elem("LESOTHO", "Loti", "LSL", "426"));
            // The first ZAR row, under LESOTHO. Code("ZAR") returns 0x710 = 1808 from here, before
            // the NAMIBIA and SOUTH AFRICA rows with the same values.
            ISO4217List.Add(new ISO4217Elem("LESOTHO", "Rand", "ZAR", "710"));
            ISO4217List.Add(new ISO4217Elem("LIBERIA", "Liberian Dollar", "LRD", "430"));
            ISO4217List.Add(new ISO4217Elem("LIBYA", "Libyan Dinar", "LYD", "434"));
            ISO4217List.Add(new ISO4217Elem("LIECHTENSTEIN", "Swiss Franc", "CHF", "756"));
            ISO4217List.Add(new ISO4217Elem("LITHUANIA", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("LUXEMBOURG", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("MACAO", "Pataca", "MOP", "446"));
            ISO4217List.Add(new ISO4217Elem("NORTH MACEDONIA", "Denar", "MKD", "807"));
            ISO4217List.Add(new ISO4217Elem("MADAGASCAR", "Malagasy Ariary", "MGA", "969"));
            ISO4217List.Add(new ISO4217Elem("MALAWI", "Malawi Kwacha", "MWK", "454"));
            ISO4217List.Add(new ISO4217Elem("MALAYSIA", "Malaysian Ringgit", "MYR", "458"));
            ISO4217List.Add(new ISO4217Elem("MALDIVES", "Rufiyaa", "MVR", "462"));
            ISO4217List.Add(new ISO4217Elem("MALI", "CFA Franc BCEAO", "XOF", "952"));
            ISO4217List.Add(new ISO4217Elem("MALTA", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("MARSHALL ISLANDS", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("MARTINIQUE", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("MAURITANIA", "Ouguiya", "MRU", "929"));
            ISO4217List.Add(new ISO4217Elem("MAURITIUS", "Mauritius Rupee", "MUR", "480"));
            ISO4217List.Add(new ISO4217Elem("MAYOTTE", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("MEMBER COUNTRIES OF THE AFRICAN DEVELOPMENT BANK GROUP", "ADB Unit of Account", "XUA", "965"));
            ISO4217List.Add(new ISO4217Elem("MEXICO", "Mexican Peso", "MXN", "484"));
            ISO4217List.Add(new ISO4217Elem("MEXICO", "Mexican Unidad de Inversion (UDI)", "MXV", "979"));
            ISO4217List.Add(new ISO4217Elem("MICRONESIA (FEDERATED STATES OF)", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("MOLDOVA (THE REPUBLIC OF)", "Moldovan Leu", "MDL", "498"));
            ISO4217List.Add(new ISO4217Elem("MONACO", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("MONGOLIA", "Tugrik", "MNT", "496"));
            ISO4217List.Add(new ISO4217Elem("MONTENEGRO", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("MONTSERRAT", "East Caribbean Dollar", "XCD", "951"));
            ISO4217List.Add(new ISO4217Elem("MOROCCO", "Moroccan Dirham", "MAD", "504"));
            ISO4217List.Add(new ISO4217Elem("MOZAMBIQUE", "Mozambique Metical", "MZN", "943"));
            ISO4217List.Add(new ISO4217Elem("MYANMAR", "Kyat", "MMK", "104"));
            ISO4217List.Add(new ISO4217Elem("NAMIBIA", "Namibia Dollar", "NAD", "516"));
            ISO4217List.Add(new ISO4217Elem("NAMIBIA", "Rand", "ZAR", "710"));
            ISO4217List.Add(new ISO4217Elem("NAURU", "Australian Dollar", "AUD", "36"));
            ISO4217List.Add(new ISO4217Elem("NEPAL", "Nepalese Rupee", "NPR", "524"));
            ISO4217List.Add(new ISO4217Elem("NETHERLANDS", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("NEW CALEDONIA", "CFP Franc", "XPF", "953"));
            ISO4217List.Add(new ISO4217Elem("NEW ZEALAND", "New Zealand Dollar", "NZD", "554"));
            ISO4217List.Add(new ISO4217Elem("NICARAGUA", "Cordoba Oro", "NIO", "558"));
            ISO4217List.Add(new ISO4217Elem("NIGER", "CFA Franc BCEAO", "XOF", "952"));
            ISO4217List.Add(new ISO4217Elem("NIGERIA", "Naira", "NGN", "566"));
            ISO4217List.Add(new ISO4217Elem("NIUE", "New Zealand Dollar", "NZD", "554"));
            ISO4217List.Add(new ISO4217Elem("NORFOLK ISLAND", "Australian Dollar", "AUD", "36"));
            ISO4217List.Add(new ISO4217Elem("NORTHERN MARIANA ISLANDS", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("NORWAY", "Norwegian Krone", "NOK", "578"));
            ISO4217List.Add(new ISO4217Elem("OMAN", "Rial Omani", "OMR", "512"));
            ISO4217List.Add(new ISO4217Elem("PAKISTAN", "Pakistan Rupee", "PKR", "586"));
            ISO4217List.Add(new ISO4217Elem("PALAU", "US Dollar", "USD", "840"));
            // The number string "0" parses to 0, the same value the empty strings give. Code(0)
            // and Code("") both stop earlier at the ANTARCTICA row, so neither lookup ever returns
            // this row.
            ISO4217List.Add(new ISO4217Elem("PALESTINE", "No universal currency", "", "0"));
            ISO4217List.Add(new ISO4217Elem("PANAMA", "Balboa", "PAB", "590"));
            ISO4217List.Add(new ISO4217Elem("PANAMA", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("PAPUA NEW GUINEA", "Kina", "PGK", "598"));
            ISO4217List.Add(new ISO4217Elem("PARAGUAY", "Guarani", "PYG", "600"));
            ISO4217List.Add(new ISO4217Elem("PERU", "Sol", "PEN", "604"));
            ISO4217List.Add(new ISO4217Elem("PHILIPPINES", "Philippine Peso", "PHP", "608"));
            ISO4217List.Add(new ISO4217Elem("PITCAIRN", "New Zealand Dollar", "NZD", "554"));
            ISO4217List.Add(new ISO4217Elem("POLAND", "Zloty", "PLN", "985"));
            ISO4217List.Add(new ISO4217Elem("PORTUGAL", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("PUERTO RICO", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("QATAR", "Qatari Rial", "QAR", "634"));
            ISO4217List.Add(new ISO4217Elem("RÉUNION", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("ROMANIA", "Romanian Leu", "RON", "946"));
            ISO4217List.Add(new ISO4217Elem("RUSSIAN FEDERATION", "Russian Ruble", "RUB", "643"));
            ISO4217List.Add(new ISO4217Elem("RWANDA", "Rwanda Franc", "RWF", "646"));
            ISO4217List.Add(new ISO4217Elem("SAINT BARTHOLEMY", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("SAINT HELENA, ASCENSION AND TRISTAN DA CUNHA", "Saint Helena Pound", "SHP", "654"));
            ISO4217List.Add(new ISO4217Elem("SAINT KITTS AND NEVIS", "East Caribbean Dollar", "XCD", "951"));
            ISO4217List.Add(new ISO4217Elem("SAINT LUCIA", "East Caribbean Dollar", "XCD", "951"));
            ISO4217List.Add(new ISO4217Elem("SAINT MARTIN (FRENCH PART)", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("SAINT PIERRE AND MIQUELON", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("SAINT VINCENT AND THE GRENADINES", "East Caribbean Dollar", "XCD", "951"));
            ISO4217List.Add(new ISO4217Elem("SAMOA", "Tala", "WST", "882"));
            ISO4217List.Add(new ISO4217Elem("SAN MARINO", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("SAO TOME AND PRINCIPE", "Dobra", "STN", "930"));
            ISO4217List.Add(new ISO4217Elem("SAUDI ARABIA", "Saudi Riyal", "SAR", "682"));
            ISO4217List.Add(new ISO4217Elem("SENEGAL", "CFA Franc BCEAO", "XOF", "952"));
            ISO4217List.Add(new ISO4217Elem("SERBIA", "Serbian Dinar", "RSD", "941"));
            ISO4217List.Add(new ISO4217Elem("SEYCHELLES", "Seychelles Rupee", "SCR", "690"));
            ISO4217List.Add(new ISO4217Elem("SIERRA LEONE", "Leone", "SLL", "694"));
            ISO4217List.Add(new ISO4217Elem("SINGAPORE", "Singapore Dollar", "SGD", "702"));
            ISO4217List.Add(new ISO4217Elem("SINT MAARTEN (DUTCH PART)", "Netherlands Antillean Guilder", "ANG", "532"));
            ISO4217List.Add(new ISO4217Elem("SISTEMA UNITARIO DE COMPENSACION REGIONAL DE PAGOS", "Sucre", "XSU", "994"));
            ISO4217List.Add(new ISO4217Elem("SLOVAKIA", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("SLOVENIA", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("SOLOMON ISLANDS", "Solomon Islands Dollar", "SBD", "90"));
            ISO4217List.Add(new ISO4217Elem("SOMALIA", "Somali Shilling", "SOS", "706"));
            ISO4217List.Add(new ISO4217Elem("SOUTH AFRICA", "Rand", "ZAR", "710"));
            ISO4217List.Add(new ISO4217Elem("SOUTH GEORGIA AND THE SOUTH SANDWICH ISLANDS", "No universal currency", "", ""));
            ISO4217List.Add(new ISO4217Elem("SOUTH SUDAN", "South Sudanese Pound", "SSP", "728"));
            ISO4217List.Add(new ISO4217Elem("SPAIN", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("SRI LANKA", "Sri Lanka Rupee", "LKR", "144"));
            ISO4217List.Add(new ISO4217Elem("SUDAN", "Sudanese Pound", "SDG", "938"));
            ISO4217List.Add(new ISO4217Elem("SURINAME", "Surinam Dollar", "SRD", "968"));
            ISO4217List.Add(new ISO4217Elem("SVALBARD AND JAN MAYEN", "Norwegian Krone", "NOK", "578"));
            ISO4217List.Add(new ISO4217Elem("SWEDEN", "Swedish Krona", "SEK", "752"));
            ISO4217List.Add(new ISO4217Elem("SWITZERLAND", "Swiss Franc", "CHF", "756"));
            ISO4217List.Add(new ISO4217Elem("SWITZERLAND", "WIR Euro", "CHE", "947"));
            ISO4217List.Add(new ISO4217Elem("SWITZERLAND", "WIR Franc", "CHW", "948"));
            ISO4217List.Add(new ISO4217Elem("SYRIAN ARAB REPUBLIC", "Syrian Pound", "SYP", "760"));
            ISO4217List.Add(new ISO4217Elem("TAIWAN (PROVINCE OF CHINA)", "New Taiwan Dollar", "TWD", "901"));
            ISO4217List.Add(new ISO4217Elem("TAJIKISTAN", "Somoni", "TJS", "972"));
            ISO4217List.Add(new ISO4217Elem("TANZANIA", "Tanzanian Shilling", "TZS", "834"));
            ISO4217List.Add(new ISO4217Elem("THAILAND", "Baht", "THB", "764"));
            ISO4217List.Add(new ISO4217Elem("TIMOR-LESTE", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("TOGO", "CFA Franc BCEAO", "XOF", "952"));
            ISO4217List.Add(new ISO4217Elem("TOKELAU", "New Zealand Dollar", "NZD", "554"));
            ISO4217List.Add(new ISO4217Elem("TONGA", "Pa'anga", "TOP", "776"));
            ISO4217List.Add(new ISO4217Elem("TRINIDAD AND TOBAGO", "Trinidad and Tobago Dollar", "TTD", "780"));
            ISO4217List.Add(new ISO4217Elem("TUNISIA", "Tunisian Dinar", "TND", "788"));
            ISO4217List.Add(new ISO4217Elem("TURKEY", "Turkish Lira", "TRY", "949"));
            ISO4217List.Add(new ISO4217Elem("TURKMENISTAN", "Turkmenistan New Manat", "TMT", "934"));
            ISO4217List.Add(new ISO4217Elem("TURKS AND CAICOS ISLANDS", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("TUVALU", "Australian Dollar", "AUD", "36"));
            ISO4217List.Add(new ISO4217Elem("UGANDA", "Uganda Shilling", "UGX", "800"));
            ISO4217List.Add(new ISO4217Elem("UKRAINE", "Hryvnia", "UAH", "980"));
            ISO4217List.Add(new ISO4217Elem("UNITED ARAB EMIRATES", "UAE Dirham", "AED", "784"));
            ISO4217List.Add(new ISO4217Elem("UNITED KINGDOM OF GREAT BRITAIN AND NORTHERN IRELAND", "Pound Sterling", "GBP", "826"));
            ISO4217List.Add(new ISO4217Elem("UNITED STATES MINOR OUTLYING ISLANDS", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("UNITED STATES OF AMERICA", "US Dollar", "USD", "840"));
            // A second UNITED STATES OF AMERICA row with its own code and number. Code("USN")
            // returns 0x997 = 2455 from here.
            ISO4217List.Add(new ISO4217Elem("UNITED STATES OF AMERICA", "US Dollar (Next day)", "USN", "997"));
            ISO4217List.Add(new ISO4217Elem("URUGUAY", "Peso Uruguayo", "UYU", "858"));
            ISO4217List.Add(new ISO4217Elem("URUGUAY", "Uruguay Peso en Unidades Indexadas (UI)", "UYI", "940"));
            ISO4217List.Add(new ISO4217Elem("URUGUAY", "Unidad Previsional", "UYW", "927"));
            ISO4217List.Add(new ISO4217Elem("UZBEKISTAN", "Uzbekistan Sum", "UZS", "860"));
            ISO4217List.Add(new ISO4217Elem("VANUATU", "Vatu", "VUV", "548"));
            ISO4217List.Add(new ISO4217Elem("VENEZUELA (BOLIVARIAN REPUBLIC OF)", "Bolívar Soberano", "VES", "928"));
            ISO4217List.Add(new ISO4217Elem("VIET NAM", "Dong", "VND", "704"));
            ISO4217List.Add(new ISO4217Elem("VIRGIN ISLANDS (BRITISH)", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("VIRGIN ISLANDS (U.S.)", "US Dollar", "USD", "840"));
            ISO4217List.Add(new ISO4217Elem("WALLIS AND FUTUNA", "CFP Franc", "XPF", "953"));
            ISO4217List.Add(new ISO4217Elem("WESTERN SAHARA", "Moroccan Dirham", "MAD", "504"));
            ISO4217List.Add(new ISO4217Elem("YEMEN", "Yemeni Rial", "YER", "886"));
            ISO4217List.Add(new ISO4217Elem("ZAMBIA", "Zambian Kwacha", "ZMW", "967"));
            ISO4217List.Add(new ISO4217Elem("ZIMBABWE", "Zimbabwe Dollar", "ZWL", "932"));
            // Rows whose country label starts with a ZZ prefix and a sequence number. The label is
            // only data here; these rows are looked up by their alpha and number strings like any
            // other row.
            ISO4217List.Add(new ISO4217Elem("ZZ01_Bond Markets Unit European_EURCO", "Bond Markets Unit European Composite Unit (EURCO)", "XBA", "955"));
            ISO4217List.Add(new ISO4217Elem("ZZ02_Bond Markets Unit European_EMU-6", "Bond Markets Unit European Monetary Unit (E.M.U.-6)", "XBB", "956"));
            ISO4217List.Add(new ISO4217Elem("ZZ03_Bond Markets Unit European_EUA-9", "Bond Markets Unit European Unit of Account 9 (E.U.A.-9)", "XBC", "957"));
            ISO4217List.Add(new ISO4217Elem("ZZ04_Bond Markets Unit European_EUA-17", "Bond Markets Unit European Unit of Account 17 (E.U.A.-17)", "XBD", "958"));
            ISO4217List.Add(new ISO4217Elem("ZZ06_Testing_Code", "Codes specifically reserved for testing purposes", "XTS", "963"));
            ISO4217List.Add(new ISO4217Elem("ZZ07_No_Currency", "The codes assigned for transactions where no currency is involved", "XXX", "999"));
            ISO4217List.Add(new ISO4217Elem("ZZ08_Gold", "Gold", "XAU", "959"));
            ISO4217List.Add(new ISO4217Elem("ZZ09_Palladium", "Palladium", "XPD", "964"));
            ISO4217List.Add(new ISO4217Elem("ZZ10_Platinum", "Platinum", "XPT", "962"));
            ISO4217List.Add(new ISO4217Elem("ZZ11_Silver", "Silver", "XAG", "961"));
            // A second run of rows, again ordered by country, that repeats many alpha and number
            // strings from the first run. Lookups take the first hit, so any code already present
            // above still resolves to its first-run row; PEN, RON, TRY, SZL, HRK, MWK and SDG all
            // behave this way. Codes found only in this run, such as AFA, can still be reached by
            // both lookups.
            ISO4217List.Add(new ISO4217Elem("AFGHANISTAN", "Afghani", "AFA", "4"));
            // The first FIM row. Code("FIM") returns 0x246 = 582 from here, ahead of the FINLAND
            // row further down.
            ISO4217List.Add(new ISO4217Elem("ISLANDS", "Markka", "FIM", "246"));
            ISO4217List.Add(new ISO4217Elem("ALBANIA", "Old Lek", "ALK", "8"));
            ISO4217List.Add(new ISO4217Elem("ANDORRA", "Andorran Peseta", "ADP", "20"));
            ISO4217List.Add(new ISO4217Elem("ANDORRA", "Spanish Peseta", "ESP", "724"));
            // The first FRF row in the table. Code("FRF") and Code(0x250 = 592) both resolve here,
            // even though a FRANCE row appears further down.
            ISO4217List.Add(new ISO4217Elem("ANDORRA", "French Franc", "FRF", "250"));
            // AOK and AON both carry "24", which the hex parse turns into 36. Code(36) returns
            // "AOK" from this row, the first with that value, so AON can be found only by its
            // alpha code.
            ISO4217List.Add(new ISO4217Elem("ANGOLA", "Kwanza", "AOK", "24"));
            ISO4217List.Add(new ISO4217Elem("ANGOLA", "New Kwanza", "AON", "24"));
            ISO4217List.Add(new ISO4217Elem("ANGOLA", "Kwanza Reajustado", "AOR", "982"));
            ISO4217List.Add(new ISO4217Elem("ARGENTINA", "Austral", "ARA", "32"));
            ISO4217List.Add(new ISO4217Elem("ARGENTINA", "Peso Argentino", "ARP", "32"));
            ISO4217List.Add(new ISO4217Elem("ARGENTINA", "Peso", "ARY", "32"));
            // RUR appears on many rows with "810". Code("RUR") returns 0x810 = 2064 from this
            // first one, and Code(2064) also returns "RUR" here, since no earlier row has that
            // number.
            ISO4217List.Add(new ISO4217Elem("ARMENIA", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("AUSTRIA", "Schilling", "ATS", "40"));
            ISO4217List.Add(new ISO4217Elem("AZERBAIJAN", "Azerbaijan Manat", "AYM", "945"));
            ISO4217List.Add(new ISO4217Elem("AZERBAIJAN", "Azerbaijanian Manat", "AZM", "31"));
            ISO4217List.Add(new ISO4217Elem("AZERBAIJAN", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("BELARUS", "Belarusian Ruble", "BYB", "112"));
            ISO4217List.Add(new ISO4217Elem("BELARUS", "Belarusian Ruble", "BYR", "974"));
            ISO4217List.Add(new ISO4217Elem("BELARUS", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("BELGIUM", "Convertible Franc", "BEC", "993"));
            ISO4217List.Add(new ISO4217Elem("BELGIUM", "Belgian Franc", "BEF", "56"));
            ISO4217List.Add(new ISO4217Elem("BELGIUM", "Financial Franc", "BEL", "992"));
            ISO4217List.Add(new ISO4217Elem("BOLIVIA", "Peso boliviano", "BOP", "68"));
            ISO4217List.Add(new ISO4217Elem("BOSNIA AND HERZEGOVINA", "Dinar", "BAD", "70"));
            // Four BRAZIL rows share "76". Code(0x76 = 118) returns "BRB", the first of them, so
            // BRC, BRE and BRN can be reached only by their alpha codes.
            ISO4217List.Add(new ISO4217Elem("BRAZIL", "Cruzeiro", "BRB", "76"));
            ISO4217List.Add(new ISO4217Elem("BRAZIL", "Cruzado", "BRC", "76"));
            ISO4217List.Add(new ISO4217Elem("BRAZIL", "Cruzeiro", "BRE", "76"));
            ISO4217List.Add(new ISO4217Elem("BRAZIL", "New Cruzado", "BRN", "76"));
            ISO4217List.Add(new ISO4217Elem("BRAZIL", "Cruzeiro Real", "BRR", "987"));
            // Three BULGARIA rows share "100", which becomes 0x100 = 256. Code(256) returns "BGJ",
            // and the other two rows answer only alpha lookups.
            ISO4217List.Add(new ISO4217Elem("BULGARIA", "Lev A/52", "BGJ", "100"));
            ISO4217List.Add(new ISO4217Elem("BULGARIA", "Lev A/62", "BGK", "100"));
            ISO4217List.Add(new ISO4217Elem("BULGARIA", "Lev", "BGL", "100"));
            ISO4217List.Add(new ISO4217Elem("BURMA", "Kyat", "BUK", "104"));
            ISO4217List.Add(new ISO4217Elem("CROATIA", "Croatian Dinar", "HRD", "191"));
            // HRK with "191" repeats the first-run CROATIA row exactly, so this row never changes
            // a result.
            ISO4217List.Add(new ISO4217Elem("CROATIA", "Croatian Kuna", "HRK", "191"));
            ISO4217List.Add(new ISO4217Elem("CYPRUS", "Cyprus Pound", "CYP", "196"));
            ISO4217List.Add(new ISO4217Elem("CZECHOSLOVAKIA", "Krona A/53", "CSJ", "203"));
            ISO4217List.Add(new ISO4217Elem("CZECHOSLOVAKIA", "Koruna", "CSK", "200"));
            ISO4217List.Add(new ISO4217Elem("ECUADOR", "Sucre", "ECS", "218"));
            ISO4217List.Add(new ISO4217Elem("ECUADOR", "Unidad de Valor Constante (UVC)", "ECV", "983"));
            ISO4217List.Add(new ISO4217Elem("EQUATORIAL GUINEA", "Ekwele", "GQE", "226"));
            ISO4217List.Add(new ISO4217Elem("ESTONIA", "Kroon", "EEK", "233"));
            ISO4217List.Add(new ISO4217Elem("EUROPEAN MONETARY CO-OPERATION FUND (EMCF)", "European Currency Unit (E.C.U)", "XEU", "954"));
            ISO4217List.Add(new ISO4217Elem("FINLAND", "Markka", "FIM", "246"));
            ISO4217List.Add(new ISO4217Elem("FRANCE", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("FRENCH GUIANA", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("FRENCH SOUTHERN TERRITORIES", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("GEORGIA", "Georgian Coupon", "GEK", "268"));
            ISO4217List.Add(new ISO4217Elem("GEORGIA", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("GERMAN DEMOCRATIC REPUBLIC", "Mark der DDR", "DDM", "278"));
            ISO4217List.Add(new ISO4217Elem("GERMANY", "Deutsche Mark", "DEM", "276"));
            ISO4217List.Add(new ISO4217Elem("GHANA", "Cedi", "GHC", "288"));
            ISO4217List.Add(new ISO4217Elem("GHANA", "Ghana Cedi", "GHP", "939"));
            ISO4217List.Add(new ISO4217Elem("GREECE", "Drachma", "GRD", "300"));
            ISO4217List.Add(new ISO4217Elem("GUADELOUPE", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("GUINEA", "Syli", "GNE", "324"));
            ISO4217List.Add(new ISO4217Elem("GUINEA", "Syli", "GNS", "324"));
            ISO4217List.Add(new ISO4217Elem("GUINEA-BISSAU", "Guinea Escudo", "GWE", "624"));
            ISO4217List.Add(new ISO4217Elem("GUINEA-BISSAU", "Guinea-Bissau Peso", "GWP", "624"));
            ISO4217List.Add(new ISO4217Elem("HOLY SEE (VATICAN CITY STATE)", "Italian Lira", "ITL", "380"));
            ISO4217List.Add(new ISO4217Elem("ICELAND", "Old Krona", "ISJ", "352"));
            ISO4217List.Add(new ISO4217Elem("IRELAND", "Irish Pound", "IEP", "372"));
            ISO4217List.Add(new ISO4217Elem("ISRAEL", "Pound", "ILP", "376"));
            ISO4217List.Add(new ISO4217Elem("ISRAEL", "Old Shekel", "ILR", "376"));
            ISO4217List.Add(new ISO4217Elem("ITALY", "Italian Lira", "ITL", "380"));
            ISO4217List.Add(new ISO4217Elem("KAZAKHSTAN", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("KYRGYZSTAN", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("LAO", "Pathet Lao Kip", "LAJ", "418"));
            ISO4217List.Add(new ISO4217Elem("LATVIA", "Latvian Lats", "LVL", "428"));
            ISO4217List.Add(new ISO4217Elem("LATVIA", "Latvian Ruble", "LVR", "428"));
            ISO4217List.Add(new ISO4217Elem("LESOTHO", "Loti", "LSM", "426"));
            // ZAL with "991" appears here and again under SOUTH AFRICA. This LESOTHO row comes
            // first, so it answers both Code("ZAL") and Code(0x991 = 2449).
            ISO4217List.Add(new ISO4217Elem("LESOTHO", "Financial Rand", "ZAL", "991"));
            ISO4217List.Add(new ISO4217Elem("LITHUANIA", "Lithuanian Litas", "LTL", "440"));
            ISO4217List.Add(new ISO4217Elem("LITHUANIA", "Talonas", "LTT", "440"));
            ISO4217List.Add(new ISO4217Elem("LUXEMBOURG", "Luxembourg Convertible Franc", "LUC", "989"));
            ISO4217List.Add(new ISO4217Elem("LUXEMBOURG", "Luxembourg Franc", "LUF", "442"));
            ISO4217List.Add(new ISO4217Elem("LUXEMBOURG", "Luxembourg Financial Franc", "LUL", "988"));
            ISO4217List.Add(new ISO4217Elem("MADAGASCAR", "Malagasy Franc", "MGF", "450"));
            ISO4217List.Add(new ISO4217Elem("MALAWI", "Kwacha", "MWK", "454"));
            ISO4217List.Add(new ISO4217Elem("MALDIVES", "Maldive Rupee", "MVQ", "462"));
            ISO4217List.Add(new ISO4217Elem("MALI", "Mali Franc", "MLF", "466"));
            ISO4217List.Add(new ISO4217Elem("MALTA", "Maltese Lira", "MTL", "470"));
            ISO4217List.Add(new ISO4217Elem("MALTA", "Maltese Pound", "MTP", "470"));
            ISO4217List.Add(new ISO4217Elem("MARTINIQUE", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("MAURITANIA", "Ouguiya", "MRO", "478"));
            ISO4217List.Add(new ISO4217Elem("MAYOTTE", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("MEXICO", "Mexican Peso", "MXP", "484"));
            ISO4217List.Add(new ISO4217Elem("MOLDOVA", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("MONACO", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("MOZAMBIQUE", "Mozambique Escudo", "MZE", "508"));
            ISO4217List.Add(new ISO4217Elem("MOZAMBIQUE", "Mozambique Metical", "MZM", "508"));
            ISO4217List.Add(new ISO4217Elem("NETHERLANDS", "Netherlands Guilder", "NLG", "528"));
            // ANG with "532" already sits on the CURACAO row, which wins both lookups.
            ISO4217List.Add(new ISO4217Elem("NETHERLANDS ANTILLES", "Netherlands Antillean Guilder", "ANG", "532"));
            ISO4217List.Add(new ISO4217Elem("NICARAGUA", "Cordoba", "NIC", "558"));
            ISO4217List.Add(new ISO4217Elem("PERU", "Sol", "PEH", "604"));
            ISO4217List.Add(new ISO4217Elem("PERU", "Inti", "PEI", "604"));
            // PEN with "604" repeats the first-run PERU row. Code("PEN") returns 0x604 = 1540 from
            // there, and Code(1540) returns "PEN" because that row comes before PEH and PEI.
            ISO4217List.Add(new ISO4217Elem("PERU", "Nuevo Sol", "PEN", "604"));
            ISO4217List.Add(new ISO4217Elem("PERU", "Sol", "PES", "604"));
            ISO4217List.Add(new ISO4217Elem("POLAND", "Zloty", "PLZ", "616"));
            ISO4217List.Add(new ISO4217Elem("PORTUGAL", "Portuguese Escudo", "PTE", "620"));
            ISO4217List.Add(new ISO4217Elem("R\u0004UNION", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("ROMANIA", "Leu A/52", "ROK", "642"));
            ISO4217List.Add(new ISO4217Elem("ROMANIA", "Old Leu", "ROL", "642"));
            ISO4217List.Add(new ISO4217Elem("ROMANIA", "New Romanian Leu", "RON", "946"));
            ISO4217List.Add(new ISO4217Elem("RUSSIAN FEDERATION", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("SAINT MARTIN", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("SAINT PIERRE AND MIQUELON", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("SAINT-BARTH\u0004LEMY", "French Franc", "FRF", "250"));
            ISO4217List.Add(new ISO4217Elem("SAN MARINO", "Italian Lira", "ITL", "380"));
            ISO4217List.Add(new ISO4217Elem("SAO TOME AND PRINCIPE", "Dobra", "STD", "678"));
            ISO4217List.Add(new ISO4217Elem("SERBIA AND MONTENEGRO", "Serbian Dinar", "CSD", "891"));
            ISO4217List.Add(new ISO4217Elem("SERBIA AND MONTENEGRO", "Euro", "EUR", "978"));
            ISO4217List.Add(new ISO4217Elem("SLOVAKIA", "Slovak Koruna", "SKK", "703"));
            ISO4217List.Add(new ISO4217Elem("SLOVENIA", "Tolar", "SIT", "705"));
            ISO4217List.Add(new ISO4217Elem("SOUTH AFRICA", "Financial Rand", "ZAL", "991"));
            ISO4217List.Add(new ISO4217Elem("SOUTH SUDAN", "Sudanese Pound", "SDG", "938"));
            ISO4217List.Add(new ISO4217Elem("SOUTHERN RHODESIA", "Rhodesian Dollar", "RHD", "716"));
            ISO4217List.Add(new ISO4217Elem("SPAIN", "Spanish Peseta", "ESA", "996"));
            ISO4217List.Add(new ISO4217Elem("SPAIN", "Spanish Peseta", "ESP", "724"));
            ISO4217List.Add(new ISO4217Elem("SUDAN", "Sudanese Dinar", "SDD", "736"));
            ISO4217List.Add(new ISO4217Elem("SUDAN", "Sudanese Pound", "SDP", "736"));
            ISO4217List.Add(new ISO4217Elem("SURINAME", "Surinam Guilder", "SRG", "740"));
            ISO4217List.Add(new ISO4217Elem("SWAZILAND", "Lilangeni", "SZL", "748"));
            ISO4217List.Add(new ISO4217Elem("SWITZERLAND", "WIR Franc (for electronic)", "CHC", "948"));
            ISO4217List.Add(new ISO4217Elem("TAJIKISTAN", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("TAJIKISTAN", "Tajik Ruble", "TJR", "762"));
            ISO4217List.Add(new ISO4217Elem("TIMOR-LESTE", "Rupiah", "IDR", "360"));
            ISO4217List.Add(new ISO4217Elem("TIMOR-LESTE", "Timor Escudo", "TPE", "626"));
            ISO4217List.Add(new ISO4217Elem("TURKEY", "Old Turkish Lira", "TRL", "792"));
            ISO4217List.Add(new ISO4217Elem("TURKEY", "New Turkish Lira", "TRY", "949"));
            ISO4217List.Add(new ISO4217Elem("TURKMENISTAN", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("TURKMENISTAN", "Turkmenistan Manat", "TMM", "795"));
            ISO4217List.Add(new ISO4217Elem("UGANDA", "Uganda Shilling", "UGS", "800"));
            ISO4217List.Add(new ISO4217Elem("UGANDA", "Old Shilling", "UGW", "800"));
            ISO4217List.Add(new ISO4217Elem("UKRAINE", "Karbovanet", "UAK", "804"));
            ISO4217List.Add(new ISO4217Elem("UNION OF SOVIET SOCIALIST REPUBLICS", "Rouble", "SUR", "810"));
            ISO4217List.Add(new ISO4217Elem("UNITED STATES", "US Dollar (Same day)", "USS", "998"));
            ISO4217List.Add(new ISO4217Elem("URUGUAY", "Old Uruguay Peso", "UYN", "858"));
            ISO4217List.Add(new ISO4217Elem("URUGUAY", "Uruguayan Peso", "UYP", "858"));
            ISO4217List.Add(new ISO4217Elem("UZBEKISTAN", "Russian Ruble", "RUR", "810"));
            ISO4217List.Add(new ISO4217Elem("VENEZUELA", "Bolivar", "VEB", "862"));
            ISO4217List.Add(new ISO4217Elem("VENEZUELA", "Bolivar Fuerte", "VEF", "937"));
            // Three rows carry VEF with "937". The first, under the plain VENEZUELA label, decides
            // both lookups, so the different labels and names on the later rows have no effect on
            // results.
            ISO4217List.Add(new ISO4217Elem("VENEZUELA (BOLIVARIAN REPUBLIC OF)", "Bolivar", "VEF", "937"));
            ISO4217List.Add(new ISO4217Elem("VENEZUELA (BOLIVARIAN REPUBLIC OF)", "Bolívar", "VEF", "937"));
            ISO4217List.Add(new ISO4217Elem("VIETNAM", "Old Dong", "VNC", "704"));
            ISO4217List.Add(new ISO4217Elem("YEMEN", "Yemeni Dinar", "YDD", "720"));
            ISO4217List.Add(new ISO4217Elem("YUGOSLAVIA", "New Yugoslavian Dinar", "YUD", "890"));
            ISO4217List.Add(new ISO4217Elem("YUGOSLAVIA", "New Dinar", "YUM", "891"));
            ISO4217List.Add(new ISO4217Elem("YUGOSLAVIA", "Yugoslavian Dinar", "YUN", "890"));
            ISO4217List.Add(new ISO4217Elem("ZAIRE", "New Zaire", "ZRN", "180"));
            ISO4217List.Add(new ISO4217Elem("ZAIRE", "Zaire", "ZRZ", "180"));
            ISO4217List.Add(new ISO4217Elem("ZAMBIA", "Zambian Kwacha", "ZMK", "894"));
            ISO4217List.Add(new ISO4217Elem("ZIMBABWE", "Rhodesian Dollar", "ZWC", "716"));
            // ZWD appears on two rows with "716", and the RHD and ZWC rows above also carry "716".
            // Code(0x716 = 1814) returns "RHD" from the SOUTHERN RHODESIA row, which comes first.
            // Code("ZWD") returns 1814 from this row.
            ISO4217List.Add(new ISO4217Elem("ZIMBABWE", "Zimbabwe Dollar (old)", "ZWD", "716"));
            ISO4217List.Add(new ISO4217Elem("ZIMBABWE", "Zimbabwe Dollar", "ZWD", "716"));
            ISO4217List.Add(new ISO4217Elem("ZIMBABWE", "Zimbabwe Dollar (new)", "ZWN", "942"));
            ISO4217List.Add(new ISO4217Elem("ZIMBABWE", "Zimbabwe Dollar", "ZWR", "935"));
            // The last three rows have alpha codes but empty number strings, so their numCode is
            // 0. Code("XFO") therefore returns 0, the same as for an unknown code. Code(0) never
            // reaches these rows because the ANTARCTICA row matches first.
            ISO4217List.Add(new ISO4217Elem("ZZ01_Gold-Franc", "Gold-Franc", "XFO", ""));
            ISO4217List.Add(new ISO4217Elem("ZZ02_RINET Funds Code", "RINET Funds Code", "XRE", ""));
            ISO4217List.Add(new ISO4217Elem("ZZ05_UIC-Franc", "UIC-Franc", "XFU", ""));
        }
        /// <summary>
        /// Maps an alpha code to its stored number. The match ignores case under the invariant
        /// culture, so "eur", "Eur" and "EUR" all give 2424. The first row in list order wins. A
        /// code with no row, a null argument, or a row whose number string was empty all give 0, so
        /// a result of 0 cannot tell an unknown code from a known code with no number.
        /// </summary>
        public static uint Code(string code)
        {
            // Same lazy fill as the constructor, so this static method works even if no instance
            // has been created.
            if ((ISO4217List?.Count() ?? 0) == 0)
            {
                Init4217();
            }
            // List.Find walks the rows in insertion order and stops at the first whose alphaCode
            // equals the argument. Init4217 passes a string literal for every alpha code, so
            // Equals is never called on a null row value. A null argument makes Equals return
            // false for every row.
            ISO4217Elem elem = ISO4217List?.Find(c => c.alphaCode.Equals(code, StringComparison.InvariantCultureIgnoreCase));
            // A miss makes Find return null, which maps to 0; for example Code("ABC") returns 0.
            return (elem == null) ? 0 : elem.numCode;
        }

        /// <summary>
        /// Reverse lookup from a stored number to an alpha code. It compares against the values
        /// made by the hex parse, so Code(2112) returns "USD", while Code(840) returns "HUF" from
        /// the HUNGARY row.
        /// </summary>
        public static string Code(uint cc)
        {
            // The same null-or-empty check as in the constructor and Code(string), filling the
            // shared table on first use.
            if ((ISO4217List?.Count() ?? 0) == 0)
            {
                Init4217();
            }
            // Find stops at the first row with an equal numCode. When no row matches, ?. yields
            // null and ?? turns it into an empty string. Code(0) returns "" from the ANTARCTICA
            // row, so an empty result comes both from a miss and from a zero lookup.
            return ISO4217List?.Find(c => c.numCode == cc)?.alphaCode ?? "";
        }
    }
}
