/*
 * Normalises, validates and compares telephone numbers using per-country dialling rules.
 * GetIDP_NDP_CC is the rule table: for an ECountry it fills in the international dialling prefix
 * (IDP), the national dialling prefix (NDP) and the country code (CC), and returns an EResult
 * saying which of them the country has. ApplyNumberPlan cleans a number with CleanPhoneNumber and
 * then either strips a leading '+', "+00" or IDP, or swaps an NDP for the CC. It writes the result
 * back to its ref argument only when it succeeds. PhoneNumber2Country maps CC-first digits back to
 * an ECountry by the first matching prefix, IsValidPhoneNumber checks characters and digit counts
 * before calling ApplyNumberPlan, and ComparePhoneNumbers formats both inputs for one country so
 * that differently written forms of a number compare equal.
 */
namespace Cynotor.Ng.Misc
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The nested enums are reached from outside as NumberPlan.ECountry and NumberPlan.EResult;
    /// ComparePhoneNumbers itself names its parameter type that way. No fields are declared, so
    /// calls do not share data through this class.
    /// </summary>
    public static class NumberPlan
    {

        //
        // ICCP-Country Codes
        //
        public enum ECountry : int
        {
            /// <summary>
            /// Sentinel default of ApplyNumberPlan's BCountry parameter: when BCountry still equals
            /// it, the country lookup after formatting is skipped. Its value lies well below the
            /// special negative members, so passing one of those still requests the lookup.
            /// </summary>
            cDefaultBCountry = -1000,

            // Special network countries like ARMAclike etc. use negative numbers

            cARMAClikecarrier = -14,
            /// <summary>
            /// Members with negative values carry no dialling rules. cFraud has its own case in
            /// GetIDP_NDP_CC and the others reach the default case. Both paths return
            /// resNDP_CC_Unavailable with CC empty and IDP at the default "00", so ApplyNumberPlan
            /// can strip "00" from such numbers but never prepends a CC. PhoneNumber2Country does
            /// not return any of these members.
            /// </summary>
            cVpn = -13,
            cSmsSpammers = -12,
            cFraud = -10,
            cFuckers = -6,

            //
            // Standard ITU-T countries
            //
            cUnknown = 0,
            /// <summary>
            /// The numeric values identify countries and are not dialling codes: cGermany is 276,
            /// while GetIDP_NDP_CC gives it CC "49". Inside this class the values are only compared
            /// and switched on, and the members are not in numeric order (cAlandIslands, 248, sits
            /// between cAfghanistan, 4, and cAlbania, 8). A new member therefore needs a case in
            /// GetIDP_NDP_CC and, to be detected from a number, a prefix test in
            /// PhoneNumber2Country.
            /// </summary>
            cAfghanistan = 4,
            cAlandIslands = 248,
            cAlbania = 8,
            cAlgeria = 12,
            cAmericanSamoa = 16,
            cAndorra = 20,
            cAngola = 24,
            cAnguilla = 660,
            cAntarctica = 10,
            cAntiguaAndBarbuda = 28,
            cArgentina = 32,
            cArmenia = 51,
            cAruba = 533,
            cAustralia = 36,
            cAustria = 40,
            cAzerbaijan = 31,
            cBahamas = 44,
            cBahrain = 48,
            cBangladesh = 50,
            cBarbados = 52,
            cBelarus = 112,
            cBelgium = 56,
            cBelize = 84,
            cBenin = 204,
            cBermuda = 60,
            cBhutan = 64,
            cBolivia = 68,
            cBosniaAndHerzegovina = 70,
            cBotswana = 72,
            cBouvetIsland = 74,
            cBrazil = 76,
            cBritishIndianOceanTerritory = 86,
            cVirginIslands_British_ = 92,
            cBruneiDarussalam = 96,
            cBulgaria = 100,
            cBurkinaFaso = 854,
            cBurundi = 108,
            cCambodia = 116,
            cCameroon = 120,
            cCanada = 124,
            cCapeVerde = 132,
            cCaymanIslands = 136,
            cCentralAfricanRepublic = 140,
            cChad = 148,
            cChile = 152,
            cChina = 156,
            cChristmasIsland = 162,
            cCocos_Keeling_Islands = 166,
            cColombia = 170,
            cComoros = 174,
            cCongo = 178,
            cCookIslands = 184,
            cCostaRica = 188,
            cCoteDIvoire = 384,
            cCroatia = 191,
            cCuba = 192,
            cCyprus = 196,
            cCzechRepublic = 203,
            cDemocraticRepublicOfCongo = 180,
            cDenmark = 208,
            cDjibouti = 262,
            cDominica = 212,
            cDominicanRepublic = 214,
            cEcuador = 218,
            cEgypt = 818,
            cElSalvador = 222,
            cEquatorialGuinea = 226,
            cEritrea = 232,
            cEstonia = 233,
            cEthiopia = 231,
            cFalklandIslands_Malvinas_ = 238,
            cFaroeIslands = 234,
            cFiji = 242,
            cFinland = 246,
            cFrance = 250,
            cFrenchGuiana = 254,
            cFrenchPolynesia = 258,
            cFrenchSouthernTerritories = 260,
            cGabon = 266,
            cGambia = 270,
            cGeorgia = 268,
            cGermany = 276,
            cGhana = 288,
            cGibraltar = 292,
            cGreece = 300,
            cGreenland = 304,
            cGrenada = 308,
            cGuadeloupe = 312,
            cGuam = 316,
            cGuatemala = 320,
            cGuernsey = 831,
            cGuinea = 324,
            cGuineaBissau = 624,
            cGuyana = 328,
            cHaiti = 332,
            cHeardIslandAndMcdonaldIslands = 334,
            cVaticanCityState_HolySee_ = 336,
            cHonduras = 340,
            cHongKong = 344,
            cHungary = 348,
            cIceland = 352,
            cIndia = 356,
            cIndonesia = 360,
            cIran = 364,
            cIraq = 368,
            cIreland = 372,
            cIsleOfMan = 833,
            cIsrael = 376,
            cItaly = 380,
            cJamaica = 388,
            cJapan = 392,
            cJersey = 832,
            cJordan = 400,
            cKazakhstan = 398,
            cKenya = 404,
            cKiribati = 296,
            cKuwait = 414,
            cKyrgyzstan = 417,
            cLaos = 418,
            cLatvia = 428,
            cLebanon = 422,
            cLesotho = 426,
            cLiberia = 430,
            cLibyanArabJamahiriya = 434,
            cLiechtenstein = 438,
            cLithuania = 440,
            cLuxembourg = 442,
            cMacao = 446,
            cMacedonia = 807,
            cMadagascar = 450,
            cMalawi = 454,
            cMalaysia = 458,
            cMaldives = 462,
            cMali = 466,
            cMalta = 470,
            cMarshallIslands = 584,
            cMartinique = 474,
            cMauritania = 478,
            cMauritius = 480,
            cMayotte = 175, // Owned by cFrance in ISO-3166, now recognized as own country
            cMexico = 484,
            cMicronesia = 583,
            cMoldavia = 498,
            cMonaco = 492,
            cMongolia = 496,
            cMontenegro = 499,
            cMontserrat = 500,
            cMorocco = 504,
            cMozambique = 508,
            cMyanmar = 104,
            cNamibia = 516,
            cNauru = 520,
            cNepal = 524,
            cNetherlands = 528,
            cNetherlandsAntilles = 530,
            cNewCaledonia = 540,
            cNewZealand = 554,
            cNicaragua = 558,
            cNiger = 562,
            cNigeria = 566,
            cNiue = 570,
            cNorfolkIsland = 574,
            cNorthKorea = 408,
            cNorthernMarianaIslands = 580,
            cNorway = 578,
            cOman = 512,
            cPakistan = 586,
            cPalau = 585,
            cPalestina = 275,
            cPanama = 591,
            cPapuaNewGuinea = 598,
            cParaguay = 600,
            cPeru = 604,
            cPhilippines = 608,
            cPitcairn = 612,
            cPoland = 616,
            cPortugal = 620,
            cPuertoRico = 630,
            cQatar = 634,
            cReunion = 638,
            cRomania = 642,
            cRussianFederation = 643,
            cRwanda = 646,
            cSaintBarthelemy = 652,
            cSaintHelena = 654,
            cSaintKittsAndNevis = 659,
            cSaintLucia = 662,
            cSaintMartin_FrenchPart = 663,
            cSaintPierreAndMiquelon = 666,
            cSaintVincentAndTheGrenadines = 670,
            cSamoa = 882,
            cSanMarino = 674,
            cSaoTomeAndPrincipe = 678,
            cSaudiArabia = 682,
            cSenegal = 686,
            cSerbia = 688,
            cSeychelles = 690,
            cSierraLeone = 694,
            cSingapore = 702,
            cSlovakia = 703,
            cSlovenia = 705,
            /// <summary>
            /// The leading zero changes nothing: C# has no octal literals, so 090 is decimal 90.
            /// </summary>
            cSolomonIslands = 090,
            cSomalia = 706,
            cSouthAfrica = 710,
            cSouthGeorgiaAndTheSouthSandwichIslands = 239,
            cSouthKorea = 410,
            cSpain = 724,
            cSriLanka = 144,
            cSudan = 736,
            cSuriname = 740,
            cSvalbardAndJanMayen = 744,
            cSwaziland = 748,
            cSweden = 752,
            cSwitzerland = 756,
            cSyrianArabRepublic = 760,
            cTaiwan = 158,
            cTajikistan = 762,
            cTanzania = 834,
            cThailand = 764,
            cTimorLeste = 626,
            cTogo = 768,
            cTokelau = 772,
            cTonga = 776,
            cTrinidadAndTobago = 780,
            cTunisia = 788,
            cTurkey = 792,
            cTurkmenistan = 795,
            cTurksAndCaicosIslands = 796,
            cTuvalu = 798,
            cUganda = 800,
            cUkraine = 804,
            cUnitedArabEmirates = 784,
            cUnitedKingdom = 826,
            cUnitedStates = 840,
            cUnitedStatesMinorOutlyingIslands = 581,
            cUruguay = 858,
            cVirginIslands_US_ = 850,
            cUzbekistan = 860,
            cVanuatu = 548,
            cVenezuela = 862,
            cVietnam = 704,
            cWallisAndFutuna = 876,
            cWesternSahara = 732,
            cYemen = 887,
            cZambia = 894,
            cZimbabwe = 716,
        }

        /// <summary>
        /// Tells callers of GetIDP_NDP_CC which dialling parts a country has, and so which branch
        /// ApplyNumberPlan takes. resComplete means the NDP-to-CC step applies (the NDP may be
        /// empty, as for Italy). resNDP_Unavailable means there is no national prefix step.
        /// resNDP_CC_Unavailable means even the CC is unknown. resCC_Only means a CC exists but
        /// ApplyNumberPlan formats no unadorned number. The values are fixed explicitly, so
        /// reordering members does not change their int form.
        /// </summary>
        public enum EResult : int
        {
            resFailed = 0,
            resComplete = 1,
            resNDP_Unavailable = 2,
            resNDP_CC_Unavailable = 3,
            resCC_Only = 4
        }

        //
        // Checks if a given character is a readability character (parentheses, dashes, etc.)
        //
        public static bool IsReadabilityChar(char ch)
        {
            // Eight characters count as separators: space, hyphen-minus, the character with code
            // 0x96, dot, slash, both parentheses and tab (0x09). Anything else, such as a
            // non-breaking space or an underscore, returns false. IsValidPhoneNumber therefore
            // rejects a number containing it, and CleanPhoneNumber removes it even from its
            // readability output.
            if ((ch == (char)0x20) || // space
                  (ch == '-') || // dash "hyphen-minus"
                  (ch == (char)0x96) || // dash "hyphen"
                  (ch == '.') ||
                  (ch == '/') ||
                  (ch == '(') ||
                  (ch == ')') ||
                  (ch == (char)0x09))
                return true;

            return false;
        }


        //
        // Cleans phonenumber from non-readable characters, optionally with readability characters. 
        // Either CompletelyCleaned or NumberWithReadabilityChars need to be not NULL.
        //
        public static void CleanPhoneNumber(string PhoneNumber, bool LeaveInternationalPrefix,
                                             ref string CompletelyCleaned, ref string NumberWithReadabilityChars)
        {
            // With LeaveInternationalPrefix false, leading '+' and '0' characters are trimmed in
            // any mix and number, so "+0049301" and "0049301" both become "49301", the CC-first
            // form that PhoneNumber2Country expects. With true nothing is trimmed, and a '+'
            // survives the filters below when it is the first kept character.
            if (!LeaveInternationalPrefix)
                PhoneNumber = PhoneNumber.TrimStart('+', '0');

            // A null ref argument means that output is not wanted. A non-null one is only tested
            // and then overwritten, so callers pass any non-null string to request it.
            // ApplyNumberPlan passes the input string itself as the wanted output and a null local
            // as the unwanted one.
            if (CompletelyCleaned != null)
            {
                CompletelyCleaned = PhoneNumber;
                // i is the index, in the shrinking copy, of the next character to examine. The
                // foreach walks the string instance taken before the loop; reassigning
                // CompletelyCleaned makes a new string and leaves the enumerated one alone. A kept
                // character advances i, and a removed one leaves i where the following character
                // has moved to. With the prefix kept, "+49 (30) 1" keeps '+', '4', '9', drops ' '
                // and '(', keeps '3', '0', drops ')' and ' ', and keeps '1', giving "+49301".
                int i = 0;
                foreach (char ch in CompletelyCleaned)
                {
                    // i == 0 means the first kept position, not the first input character. In "
                    // +49" the space is removed first, i stays 0, and the '+' is still kept. A '+'
                    // anywhere later is removed. Char.IsDigit also accepts decimal digits of other
                    // scripts, which pass through unchanged.
                    if (((i == 0) && (LeaveInternationalPrefix) && (ch == '+')) || (Char.IsDigit(ch)))
                        i++;
                    else
                        CompletelyCleaned = CompletelyCleaned.Remove(i, 1);
                }
            }
            // Same pass with IsReadabilityChar added to the keep set, so "+49 (30) 1x" becomes
            // "+49 (30) 1". Both outputs are derived from PhoneNumber independently, and a caller
            // may ask for one, both or neither.
            if (NumberWithReadabilityChars != null)
            {
                NumberWithReadabilityChars = PhoneNumber;
                int i = 0;
                foreach (char ch in NumberWithReadabilityChars)
                {
                    if (((i == 0) && (LeaveInternationalPrefix) && (ch == '+')) ||
                         (Char.IsDigit(ch)) ||
                         (NumberPlan.IsReadabilityChar(ch)))
                        i++;
                    else
                        NumberWithReadabilityChars = NumberWithReadabilityChars.Remove(i, 1);
                }
            }
        }


        //
        // Try to format the number according to the number plans specified (ICCP)
        // http://www.itu.int/dms_pub/itu-t/opb/sp/T-SP-E.164D-2010-PDF-E.pdf
        //
        // Format according to ACountry.
        // Return if number could be formatted successfully.
        //
        // The specified ACountry should be the country known to be the country where the phone is located.
        // If BCountry is given, the country of the formatted number is determined on successful formatting.
        //
        // The international form may be written as +<CC> or +00<CC>.
        // Without a leading + the international dialling prefix (IDP) of ACountry may precede the country code (CC).
        // Each country may have a national dialling prefix (NDP) which is dialed in front of national numbers.
        // The number follows after the NDP, that's what we are actually interested in.
        //
        // Numbers can be dialed
        // 1a. International format:                   +<CC><NUM>
        // 1b. International format (alternative form): <IDP><CC><NUM>
        // 2.  National format:                         <NDP><NUM>
        //
        // If AreaCode is not empty, it is prepended to numbers without NDP.
        // 
        public static bool ApplyNumberPlan(ref string PhoneNumber, ECountry ACountry,
                                            bool AllowedReadabilityChars,
                                            ECountry BCountry = ECountry.cDefaultBCountry,
                                            string AreaCode = null)
        {
            // The method works on a copy; PhoneNumber is assigned at the end and only on success,
            // so a caller's string is untouched when false is returned.
            string ExpandedPhoneNumber = PhoneNumber;
            // Set by whichever branch recognises the number; it gates both the B-country lookup
            // and the write-back below.
            bool ppFormattingResult = false;

            // First remove invalid characters and optionally readability characters to have a clean start
            string ppnReadabilityCharacters = null;
            // ExpandedPhoneNumber is the one non-null ref in each call, so exactly one form is
            // produced into it: with readability characters when AllowedReadabilityChars is true,
            // and digits plus a leading '+' otherwise. ppnReadabilityCharacters is the null ref
            // that suppresses the other form, and it is still null afterwards. The prefix is kept
            // (true) so the '+' tests below can see it.
            if (AllowedReadabilityChars)
                CleanPhoneNumber(ExpandedPhoneNumber, true, ref ppnReadabilityCharacters, ref ExpandedPhoneNumber);
            else
                CleanPhoneNumber(ExpandedPhoneNumber, true, ref ExpandedPhoneNumber, ref ppnReadabilityCharacters);

            // Formatting rules are contained in ITU recommendations D.81 and D.82

            // Remove the international prefix ("+00" or "+")
            if (ExpandedPhoneNumber.StartsWith("+0"))
            {
                // The "+00" form is accepted with at least five characters and a fourth character
                // other than '0': "+0049301" loses "+00" and becomes "49301". "+049...", "+000..."
                // and the too-short "+004" change nothing and leave the result false. The else-if
                // chain ends at this branch, so none of the country rules below are tried for
                // them.
                if ((ExpandedPhoneNumber.Length >= 5) && (ExpandedPhoneNumber[2] == '0') && (ExpandedPhoneNumber[3] != '0'))
                {
                    // Remove(0, 3) drops the '+' and both zeros, so the result starts with the
                    // character at index 3, which was checked not to be '0'.
                    ExpandedPhoneNumber = ExpandedPhoneNumber.Remove(0, 3); // removes "+00"
                    ppFormattingResult = true;
                }
            }
            else if (ExpandedPhoneNumber.StartsWith("+"))
            {
                // A '+' must be followed by at least two characters: "+49" becomes "49" and
                // succeeds, while "+4" fails. The digits after '+' are not compared with
                // ACountry's CC, so a foreign number is accepted as it is.
                if (ExpandedPhoneNumber.Length >= 3)
                {
                    ExpandedPhoneNumber = ExpandedPhoneNumber.Remove(0, 1); // removes +
                    ppFormattingResult = true;
                }
            }
            else // regular numbers without adornment
            {
                // Apply formatting for special countries
                switch (ACountry)
                {
                    // For these eight countries, a number already beginning with the country's own
                    // CC is accepted unchanged, with no '+' or IDP. Each of them has an empty NDP
                    // in GetIDP_NDP_CC, where such a number would otherwise be treated as national
                    // and get a second CC. Spain "34911..." stops here as is, while "911..." falls
                    // through and becomes "34911...".
                    case ECountry.cCyprus:
                        if (ExpandedPhoneNumber.StartsWith("357"))
                            ppFormattingResult = true;
                        break;

                    case ECountry.cCzechRepublic:
                        if (ExpandedPhoneNumber.StartsWith("420"))
                            ppFormattingResult = true;
                        break;

                    case ECountry.cDemocraticRepublicOfCongo:
                        if (ExpandedPhoneNumber.StartsWith("243"))
                            ppFormattingResult = true;
                        break;

                    case ECountry.cEstonia:
                        if (ExpandedPhoneNumber.StartsWith("372"))
                            ppFormattingResult = true;
                        break;

                    case ECountry.cGreece:
                        if (ExpandedPhoneNumber.StartsWith("30"))
                            ppFormattingResult = true;
                        break;

                    case ECountry.cNorfolkIsland:
                        if (ExpandedPhoneNumber.StartsWith("672"))
                            ppFormattingResult = true;
                        break;


                    case ECountry.cPortugal:
                        if (ExpandedPhoneNumber.StartsWith("351"))
                            ppFormattingResult = true;
                        break;

                    case ECountry.cSpain:
                        if (ExpandedPhoneNumber.StartsWith("34"))
                            ppFormattingResult = true;
                        break;

                }

                // Reached for unadorned numbers that the special-country test did not accept, and
                // for every unadorned number of the other countries; the EResult from the rule
                // table picks the branch.
                if (!ppFormattingResult)
                {
                    // Get international dialling prefix (IDP), national dialling prefix (NDP), and country code (CC)
                    string IDP = String.Empty; // international dialling prefix
                    string NDP = String.Empty; // national dialling prefix
                    string CC = String.Empty; // country code

                    // GetIDP_NDP_CC clears the three strings and sets IDP "00" and NDP "0" before
                    // its per-country overrides. No case sets an empty IDP, so the StartsWith(IDP)
                    // tests below never match trivially, even for unlisted countries.
                    switch (GetIDP_NDP_CC(ACountry, ref IDP, ref NDP, ref CC))
                    {
                        // country had ndp + cc
                        case EResult.resComplete:
                            {
                                // first check for IDP, if it matches we probably have an international number, normal operation
                                if (ExpandedPhoneNumber.StartsWith(IDP))
                                {
                                    // The IDP is dropped, and what remains is taken to begin with
                                    // a CC; it must be longer than the local CC, but its digits
                                    // are not compared with it. Germany: "0049301" becomes
                                    // "49301", length 5 ≥ 3, success. This test comes before the
                                    // NDP test, so where IDP and NDP coincide the international
                                    // reading wins. For Samoa (both "0") and the Cook Islands
                                    // (both "00"), the NDP step below is not reached.
                                    ExpandedPhoneNumber = ExpandedPhoneNumber.Remove(0, IDP.Length);

                                    // CC.Length + 1 sets a minimum that varies with the local CC:
                                    // Germany ("49") needs three characters after the IDP, the
                                    // United States ("1") two, and Trinidad and Tobago ("1868")
                                    // five.
                                    if (ExpandedPhoneNumber.Length >= (CC.Length + 1))
                                        ppFormattingResult = true; // assume it's correctly formatted
                                }
                                else // not an international number, check if NDP matches, patch then
                                {
                                    // Countries without NDP (except Italy) get "0" as NDP
                                    // if the number starts with a single 0
                                    if ((ACountry != ECountry.cItaly) && (NDP == String.Empty) && (ExpandedPhoneNumber.Length >= 2)
                                        && (ExpandedPhoneNumber[0] == '0') && (ExpandedPhoneNumber[1] != '0'))
                                        NDP = "0";

                                    // Check for number prepended by NDP
                                    if (ExpandedPhoneNumber.StartsWith(NDP))
                                    {
                                        // With a non-empty NDP, Germany "0301234" becomes "301234"
                                        // and then "49301234". With an empty NDP (Italy, or a
                                        // no-NDP country whose number does not start with a single
                                        // 0), StartsWith("") is true, nothing is removed and the
                                        // CC is prepended: Italy "06123" keeps its 0 and becomes
                                        // "3906123". So the area-code and default-prefix branches
                                        // below are reached only for countries with a non-empty
                                        // NDP.
                                        ExpandedPhoneNumber = ExpandedPhoneNumber.Remove(0, NDP.Length);
                                        // A number that is the NDP alone, such as Germany "0", is
                                        // empty after removal and fails instead of becoming a bare
                                        // CC.
                                        if (ExpandedPhoneNumber.Length >= 1)
                                        {
                                            // The CC goes directly in front with no separator, and
                                            // readability characters kept after the NDP stay. With
                                            // AllowedReadabilityChars true, Germany "030 1234"
                                            // becomes "30 1234" and then "4930 1234".
                                            ExpandedPhoneNumber = ExpandedPhoneNumber.Insert(0, CC);
                                            ppFormattingResult = true;
                                        }

                                    }
                                    else if ((AreaCode != null) && (AreaCode != String.Empty))
                                    {
                                        // A number not starting with the NDP is read as local. An
                                        // empty one stays a failure here, so a bare area code is
                                        // not turned into a number.
                                        if (ExpandedPhoneNumber.Length >= 1)
                                        {
                                            // The area code goes in front, and the NDP test runs
                                            // on the joined string, so an area code written with
                                            // its trunk prefix loses that prefix. Germany,
                                            // AreaCode "030", "1234567": "0301234567", then
                                            // "301234567", then "49301234567"; AreaCode "30" gives
                                            // the same result with nothing stripped. Without an
                                            // AreaCode, the else below hands the number to
                                            // CheckForDefaultPrefixes, which gives a verdict but
                                            // does not change ExpandedPhoneNumber: Germany
                                            // "1234567" succeeds and is returned as "1234567".
                                            ExpandedPhoneNumber = ExpandedPhoneNumber.Insert(0, AreaCode);
                                            if (ExpandedPhoneNumber.StartsWith(NDP))
                                                ExpandedPhoneNumber = ExpandedPhoneNumber.Remove(0, NDP.Length);

                                            ExpandedPhoneNumber = ExpandedPhoneNumber.Insert(0, CC);
                                            ppFormattingResult = true;
                                        }
                                    }
                                    else
                                        ppFormattingResult = CheckForDefaultPrefixes(ExpandedPhoneNumber, CC);
                                }
                                break;
                            }

                        // NDP unavailable, but CC is
                        case EResult.resNDP_Unavailable:
                            {
                                // Same IDP handling as resComplete, but with no NDP-to-CC step.
                                // Denmark "004533123456" becomes "4533123456", while "33123456" is
                                // completed only with an AreaCode; otherwise it goes to
                                // CheckForDefaultPrefixes, which accepts it unchanged.
                                if (ExpandedPhoneNumber.StartsWith(IDP))
                                {
                                    ExpandedPhoneNumber = ExpandedPhoneNumber.Remove(0, IDP.Length);

                                    if (ExpandedPhoneNumber.Length >= (CC.Length + 1))
                                        ppFormattingResult = true;
                                }
                                else
                                {
                                    // NDP is "" for many countries with this result, and
                                    // StartsWith("") then strips nothing. Latvia keeps NDP "8",
                                    // and Andorra and Papua New Guinea keep the default "0", so
                                    // for them a matching prefix at the front of the joined string
                                    // is stripped. Denmark, AreaCode "33", "123456": "33123456",
                                    // then "4533123456".
                                    if ((AreaCode != null) && (AreaCode != String.Empty))
                                    {
                                        if (ExpandedPhoneNumber.Length >= 1)
                                        {
                                            ExpandedPhoneNumber = ExpandedPhoneNumber.Insert(0, AreaCode);
                                            if (ExpandedPhoneNumber.StartsWith(NDP))
                                                ExpandedPhoneNumber = ExpandedPhoneNumber.Remove(0, NDP.Length);

                                            ExpandedPhoneNumber = ExpandedPhoneNumber.Insert(0, CC);
                                            ppFormattingResult = true;
                                        }
                                    }
                                    else
                                        ppFormattingResult = CheckForDefaultPrefixes(ExpandedPhoneNumber, CC);
                                }
                                break;
                            }

                        // No NDP, no CC
                        case EResult.resNDP_CC_Unavailable:
                            {
                                // Check for number prepended by IDP
                                if (ExpandedPhoneNumber.StartsWith(IDP))
                                {
                                    // Unlisted countries and the negative special members arrive
                                    // here with IDP "00" and CC "". After the IDP nothing is
                                    // prepended, so "0049301" becomes "49301" and succeeds, while
                                    // "001" fails. A number without IDP goes to
                                    // CheckForDefaultPrefixes with no CC, where "0301" fails and
                                    // "301" succeeds unchanged.
                                    ExpandedPhoneNumber = ExpandedPhoneNumber.Remove(0, IDP.Length);

                                    // Who knows how long the national number is, at least 2 digits have to remain
                                    if (ExpandedPhoneNumber.Length >= 2)
                                        ppFormattingResult = true;
                                }
                                else
                                    ppFormattingResult = CheckForDefaultPrefixes(ExpandedPhoneNumber);
                                break;
                            }

                        // CC only
                        case EResult.resCC_Only:
                            // Antarctica, Aland Islands, Saint Barthelemy, Saint Martin (French
                            // part), Jersey and Guernsey get this result. Their unadorned numbers
                            // are not formatted and ApplyNumberPlan returns false, although their
                            // '+' and "+00" forms were already accepted above.
                            break;
                    }
                }
            }

            // Now set the B country (if succesful)
            if ((ppFormattingResult) && (BCountry != ECountry.cDefaultBCountry))
            {
                // The lookup runs on a digits-only copy with leading '+' and '0' trimmed
                // (LeaveInternationalPrefix false), the CC-first form PhoneNumber2Country matches
                // on. ppnReadabilityCharacters is still null, so no second form is built. Example
                // for Germany: "+49 30 1234" is formatted to "49301234", and the lookup yields
                // cGermany, stored into BCountry. A success left in local form is looked up the
                // same way, so its first digits are read as a CC.
                string PhoneNumberCopy = ExpandedPhoneNumber;
                CleanPhoneNumber(ExpandedPhoneNumber, false, ref PhoneNumberCopy, ref ppnReadabilityCharacters);
                PhoneNumber2Country(PhoneNumberCopy, out BCountry);
            }

            // Return the new calculated number in PhoneNumber
            if (ppFormattingResult)
                PhoneNumber = ExpandedPhoneNumber;

            // True means the number was recognised in one of the accepted forms, not that the
            // result begins with a CC. CheckForDefaultPrefixes can approve a number that stays in
            // local form, as with "1234567" for Germany above.
            return ppFormattingResult;
        }


        /// <summary>
        /// Converts a phone number in international format, gives back the country the number is from
        /// Normally used to aquire the local dialling prefixes for emergency numbers
        /// </summary>
        public static bool PhoneNumber2Country(string PhoneNumber, out ECountry Country)
        {
            // The input is expected as CC-first digits without '+' or IDP, as ApplyNumberPlan
            // prepares it. A '+' prefix matches none of the tests and yields cUnknown, as does an
            // empty string; both return false.
            if (PhoneNumber.Length <= 0)
            {
                Country = ECountry.cUnknown;
                return false;
            }

            // The tests run top to bottom and the first hit returns, so a longer prefix has to
            // come before any shorter one that begins it. "6189162..." is reported as Cocos
            // (Keeling) Islands although "61" later maps to Australia.
            if (PhoneNumber.StartsWith("6189162"))
            {
                Country = ECountry.cCocos_Keeling_Islands;
                return true;
            }
            
            // "441624" picks out Isle of Man ahead of the general "44". GetIDP_NDP_CC gives Isle
            // of Man CC "44", so its formatted numbers are told apart from United Kingdom ones
            // only by these further digits.
            if (PhoneNumber.StartsWith("441624"))
            {
                Country = ECountry.cIsleOfMan;
                return true;
            }

            // "619162" and "619164" share their first four digits yet map to different
            // territories. Both sit ahead of "61", and "616724" also maps to Christmas Island.
            if (PhoneNumber.StartsWith("619162"))
            {
                Country = ECountry.cCocos_Keeling_Islands;
                return true;
            }

            if (PhoneNumber.StartsWith("616724"))
            {
                Country = ECountry.cChristmasIsland;
                return true;
            }

            if (PhoneNumber.StartsWith("619164"))
            {
                Country = ECountry.cChristmasIsland;
                return true;
            }

            
            // Four-digit prefixes starting with 1 follow, separating the countries that share CC
            // 1. They must precede the bare "1" near the end, which would otherwise report
            // "1876..." as cUnitedStates instead of cJamaica.
            if (PhoneNumber.StartsWith("1264"))
            {
                Country = ECountry.cAnguilla;
                return true;
            }

            if (PhoneNumber.StartsWith("1268"))
            {
                Country = ECountry.cAntiguaAndBarbuda;
                return true;
            }

            if (PhoneNumber.StartsWith("1242"))
            {
                Country = ECountry.cBahamas;
                return true;
            }

            if (PhoneNumber.StartsWith("1246"))
            {
                Country = ECountry.cBarbados;
                return true;
            }

            if (PhoneNumber.StartsWith("1441"))
            {
                Country = ECountry.cBermuda;
                return true;
            }

            if (PhoneNumber.StartsWith("1284"))
            {
                Country = ECountry.cVirginIslands_British_;
                return true;
            }

            if (PhoneNumber.StartsWith("1767"))
            {
                Country = ECountry.cDominica;
                return true;
            }

            // Two prefixes lead to cDominicanRepublic here, and "1787" and "1939" both lead to
            // cPuertoRico below; the table maps prefixes to countries, so a country can have
            // several.
            if (PhoneNumber.StartsWith("1809"))
            {
                Country = ECountry.cDominicanRepublic;
                return true;
            }

            if (PhoneNumber.StartsWith("1829"))
            {
                Country = ECountry.cDominicanRepublic;
                return true;
            }

            if (PhoneNumber.StartsWith("1473"))
            {
                Country = ECountry.cGrenada;
                return true;
            }

            if (PhoneNumber.StartsWith("1671"))
            {
                Country = ECountry.cGuam;
                return true;
            }

            if (PhoneNumber.StartsWith("1876"))
            {
                Country = ECountry.cJamaica;
                return true;
            }

            if (PhoneNumber.StartsWith("1664"))
            {
                Country = ECountry.cMontserrat;
                return true;
            }

            if (PhoneNumber.StartsWith("1670"))
            {
                Country = ECountry.cNorthernMarianaIslands;
                return true;
            }

            if (PhoneNumber.StartsWith("1869"))
            {
                Country = ECountry.cSaintKittsAndNevis;
                return true;
            }

            if (PhoneNumber.StartsWith("1758"))
            {
                Country = ECountry.cSaintLucia;
                return true;
            }

            if (PhoneNumber.StartsWith("1784"))
            {
                Country = ECountry.cSaintVincentAndTheGrenadines;
                return true;
            }

            if (PhoneNumber.StartsWith("1868"))
            {
                Country = ECountry.cTrinidadAndTobago;
                return true;
            }

            if (PhoneNumber.StartsWith("1649"))
            {
                Country = ECountry.cTurksAndCaicosIslands;
                return true;
            }

            if (PhoneNumber.StartsWith("1340"))
            {
                Country = ECountry.cVirginIslands_US_;
                return true;
            }

            if (PhoneNumber.StartsWith("1787"))
            {
                Country = ECountry.cPuertoRico;
                return true;
            }

            if (PhoneNumber.StartsWith("1939"))
            {
                Country = ECountry.cPuertoRico;
                return true;
            }

            if (PhoneNumber.StartsWith("1345"))
            {
                Country = ECountry.cCaymanIslands;
                return true;
            }

            if (PhoneNumber.StartsWith("1684"))
            {
                Country = ECountry.cAmericanSamoa;
                return true;
            }

            // From here the 1xxx range runs in numeric order, with each area code mapped to
            // cUnitedStates or cCanada. Canadian codes such as "1204" or "1416" must be listed,
            // because a number starting with 1 that no test claims ends at the final "1" and comes
            // out as cUnitedStates.
            if (PhoneNumber.StartsWith("1201"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1202"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1203"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1204"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1205"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1206"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1207"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1208"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1209"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // A three-digit entry covers ten area codes: "121" matches 1210 through 1219, so
            // "12125551234" is cUnitedStates. A four-digit 121x entry added below it would be
            // shadowed and has to go above.
            if (PhoneNumber.StartsWith("121"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1220"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1221"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1223"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1224"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1225"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // "1226" is a Canadian code inside a run of US ones; the same pattern repeats for
            // "1250", "1289", "1306" and others below.
            if (PhoneNumber.StartsWith("1226"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1227"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1228"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1229"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("123"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1241"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1242"))
            {
                Country = ECountry.cBahamas;
                return true;
            }

            if (PhoneNumber.StartsWith("1243"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1244"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1245"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1246"))
            {
                Country = ECountry.cBarbados;
                return true;
            }

            if (PhoneNumber.StartsWith("1247"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1248"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1249"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1250"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1251"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1252"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1253"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1254"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1255"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1256"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1257"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1258"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1259"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1260"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1261"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1262"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1263"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1264"))
            {
                Country = ECountry.cAnguilla;
                return true;
            }

            if (PhoneNumber.StartsWith("1265"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1266"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1267"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1268"))
            {
                Country = ECountry.cAntiguaAndBarbuda;
                return true;
            }

            if (PhoneNumber.StartsWith("1269"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // "127" likewise stands for 1270 through 1279.
            if (PhoneNumber.StartsWith("127"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1280"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1281"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1282"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1283"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1284"))
            {
                Country = ECountry.cVirginIslands_British_;
                return true;
            }

            if (PhoneNumber.StartsWith("1285"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1286"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1287"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1288"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1289"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1300"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1301"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1302"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1303"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1304"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1305"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1306"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1307"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1308"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1309"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // "131", "132" and "133" stand for ten codes each. 134x is split into single entries
            // because "1340" and "1345" map to the US Virgin Islands and the Cayman Islands.
            if (PhoneNumber.StartsWith("131"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("132"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("133"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1340"))
            {
                Country = ECountry.cVirginIslands_US_;
                return true;
            }

            if (PhoneNumber.StartsWith("1341"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1343"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1345"))
            {
                Country = ECountry.cCaymanIslands;
                return true;
            }

            if (PhoneNumber.StartsWith("1347"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1348"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // "135", "136" and "138" follow. 137x has no entry here and reaches the final "1",
            // which also gives cUnitedStates.
            if (PhoneNumber.StartsWith("135"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("136"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("138"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1401"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1402"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1403"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1404"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1405"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1406"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1407"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1408"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1409"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1410"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1411"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1412"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1413"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1414"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1415"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1416"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1417"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1418"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1419"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // "142" stands for 1420 through 1429. 143x and 144x are listed singly because "1438"
            // maps to cCanada and "1441" to cBermuda.
            if (PhoneNumber.StartsWith("142"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1430"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1431"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1432"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1433"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1434"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1435"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1436"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1437"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1438"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1439"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1440"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1441"))
            {
                Country = ECountry.cBermuda;
                return true;
            }

            if (PhoneNumber.StartsWith("1442"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1443"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1445"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1446"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1447"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1448"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1449"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // "1450" maps to cCanada. Gaps such as 1451 to 1455 have no entry and fall through to
            // cUnitedStates at the final "1".
            if (PhoneNumber.StartsWith("1450"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1456"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1458"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1459"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // "146", and "148" below, each cover ten codes.
            if (PhoneNumber.StartsWith("146"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1473"))
            {
                Country = ECountry.cGrenada;
                return true;
            }

            if (PhoneNumber.StartsWith("1474"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1475"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1478"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1479"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("148"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1500"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1501"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1502"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1503"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1504"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1505"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // "1506", "1514" and "1519" in this block are mapped to cCanada.
            if (PhoneNumber.StartsWith("1506"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1507"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1508"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1509"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1510"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1511"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1512"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1513"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1514"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            if (PhoneNumber.StartsWith("1515"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1516"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1517"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1518"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1519"))
            {
                Country = ECountry.cCanada;
                return true;
            }

            // "152" and "153" each cover ten codes.
            if (PhoneNumber.StartsWith("152"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("153"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1540"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1541"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1542"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1544"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1545"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("1547"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // "155" to "158" close the 1xxx list. Past this point no entry begins with 16, 17, 18
            // or 19 except the fallback "1", so such numbers, unless claimed by the Caribbean
            // prefixes at the top, come out as cUnitedStates.
            if (PhoneNumber.StartsWith("155"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("156"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("157"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            if (PhoneNumber.StartsWith("158"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // 379 VATICAN CITY (Holy See); 
            //  Countries of: Europe 
            if (PhoneNumber.StartsWith("379"))
            {
                Country = ECountry.cVaticanCityState_HolySee_;
                return true;
            }


            // Three-digit country codes follow, ordered by country name rather than by number. A
            // three-digit code must stay ahead of any two-digit code that begins it: "358"
            // (Finland) would be lost if a "35" entry were placed above it.
            if (PhoneNumber.StartsWith("355"))
            {
                Country = ECountry.cAlbania;
                return true;
            }

            if (PhoneNumber.StartsWith("213"))
            {
                Country = ECountry.cAlgeria;
                return true;
            }

            if (PhoneNumber.StartsWith("376"))
            {
                Country = ECountry.cAndorra;
                return true;
            }

            if (PhoneNumber.StartsWith("244"))
            {
                Country = ECountry.cAngola;
                return true;
            }

            if (PhoneNumber.StartsWith("672"))
            {
                Country = ECountry.cAntarctica;
                return true;
            }

            if (PhoneNumber.StartsWith("374"))
            {
                Country = ECountry.cArmenia;
                return true;
            }

            if (PhoneNumber.StartsWith("297"))
            {
                Country = ECountry.cAruba;
                return true;
            }

            if (PhoneNumber.StartsWith("994"))
            {
                Country = ECountry.cAzerbaijan;
                return true;
            }

            if (PhoneNumber.StartsWith("973"))
            {
                Country = ECountry.cBahrain;
                return true;
            }

            if (PhoneNumber.StartsWith("880"))
            {
                Country = ECountry.cBangladesh;
                return true;
            }

            if (PhoneNumber.StartsWith("375"))
            {
                Country = ECountry.cBelarus;
                return true;
            }

            if (PhoneNumber.StartsWith("501"))
            {
                Country = ECountry.cBelize;
                return true;
            }

            if (PhoneNumber.StartsWith("229"))
            {
                Country = ECountry.cBenin;
                return true;
            }

            if (PhoneNumber.StartsWith("975"))
            {
                Country = ECountry.cBhutan;
                return true;
            }

            if (PhoneNumber.StartsWith("591"))
            {
                Country = ECountry.cBolivia;
                return true;
            }

            if (PhoneNumber.StartsWith("387"))
            {
                Country = ECountry.cBosniaAndHerzegovina;
                return true;
            }

            if (PhoneNumber.StartsWith("267"))
            {
                Country = ECountry.cBotswana;
                return true;
            }

            if (PhoneNumber.StartsWith("246"))
            {
                Country = ECountry.cBritishIndianOceanTerritory;
                return true;
            }

            if (PhoneNumber.StartsWith("673"))
            {
                Country = ECountry.cBruneiDarussalam;
                return true;
            }

            if (PhoneNumber.StartsWith("359"))
            {
                Country = ECountry.cBulgaria;
                return true;
            }

            if (PhoneNumber.StartsWith("226"))
            {
                Country = ECountry.cBurkinaFaso;
                return true;
            }

            if (PhoneNumber.StartsWith("257"))
            {
                Country = ECountry.cBurundi;
                return true;
            }

            if (PhoneNumber.StartsWith("855"))
            {
                Country = ECountry.cCambodia;
                return true;
            }

            if (PhoneNumber.StartsWith("237"))
            {
                Country = ECountry.cCameroon;
                return true;
            }

            if (PhoneNumber.StartsWith("238"))
            {
                Country = ECountry.cCapeVerde;
                return true;
            }

            if (PhoneNumber.StartsWith("236"))
            {
                Country = ECountry.cCentralAfricanRepublic;
                return true;
            }

            if (PhoneNumber.StartsWith("235"))
            {
                Country = ECountry.cChad;
                return true;
            }

            if (PhoneNumber.StartsWith("269"))
            {
                Country = ECountry.cComoros;
                return true;
            }

            if (PhoneNumber.StartsWith("242"))
            {
                Country = ECountry.cCongo;
                return true;
            }

            if (PhoneNumber.StartsWith("682"))
            {
                Country = ECountry.cCookIslands;
                return true;
            }

            if (PhoneNumber.StartsWith("506"))
            {
                Country = ECountry.cCostaRica;
                return true;
            }

            if (PhoneNumber.StartsWith("225"))
            {
                Country = ECountry.cCoteDIvoire;
                return true;
            }

            if (PhoneNumber.StartsWith("385"))
            {
                Country = ECountry.cCroatia;
                return true;
            }

            // "357", "420" and "243" are also the prefixes ApplyNumberPlan accepts unchanged for
            // Cyprus, the Czech Republic and DR Congo, so such numbers come back as the same
            // countries here.
            if (PhoneNumber.StartsWith("357"))
            {
                Country = ECountry.cCyprus;
                return true;
            }

            if (PhoneNumber.StartsWith("420"))
            {
                Country = ECountry.cCzechRepublic;
                return true;
            }

            if (PhoneNumber.StartsWith("243"))
            {
                Country = ECountry.cDemocraticRepublicOfCongo;
                return true;
            }

            if (PhoneNumber.StartsWith("253"))
            {
                Country = ECountry.cDjibouti;
                return true;
            }

            if (PhoneNumber.StartsWith("593"))
            {
                Country = ECountry.cEcuador;
                return true;
            }

            if (PhoneNumber.StartsWith("503"))
            {
                Country = ECountry.cElSalvador;
                return true;
            }

            if (PhoneNumber.StartsWith("240"))
            {
                Country = ECountry.cEquatorialGuinea;
                return true;
            }

            if (PhoneNumber.StartsWith("291"))
            {
                Country = ECountry.cEritrea;
                return true;
            }

            // Estonia's "372" is another prefix ApplyNumberPlan accepts without '+' for that
            // country.
            if (PhoneNumber.StartsWith("372"))
            {
                Country = ECountry.cEstonia;
                return true;
            }

            if (PhoneNumber.StartsWith("251"))
            {
                Country = ECountry.cEthiopia;
                return true;
            }

            if (PhoneNumber.StartsWith("500"))
            {
                Country = ECountry.cFalklandIslands_Malvinas_;
                return true;
            }

            if (PhoneNumber.StartsWith("298"))
            {
                Country = ECountry.cFaroeIslands;
                return true;
            }

            if (PhoneNumber.StartsWith("679"))
            {
                Country = ECountry.cFiji;
                return true;
            }

            if (PhoneNumber.StartsWith("358"))
            {
                Country = ECountry.cFinland;
                return true;
            }

            if (PhoneNumber.StartsWith("594"))
            {
                Country = ECountry.cFrenchGuiana;
                return true;
            }

            if (PhoneNumber.StartsWith("689"))
            {
                Country = ECountry.cFrenchPolynesia;
                return true;
            }

            if (PhoneNumber.StartsWith("241"))
            {
                Country = ECountry.cGabon;
                return true;
            }

            if (PhoneNumber.StartsWith("220"))
            {
                Country = ECountry.cGambia;
                return true;
            }

            if (PhoneNumber.StartsWith("995"))
            {
                Country = ECountry.cGeorgia;
                return true;
            }

            if (PhoneNumber.StartsWith("233"))
            {
                Country = ECountry.cGhana;
                return true;
            }

            if (PhoneNumber.StartsWith("350"))
            {
                Country = ECountry.cGibraltar;
                return true;
            }

            if (PhoneNumber.StartsWith("299"))
            {
                Country = ECountry.cGreenland;
                return true;
            }

            if (PhoneNumber.StartsWith("590"))
            {
                Country = ECountry.cGuadeloupe;
                return true;
            }

            if (PhoneNumber.StartsWith("502"))
            {
                Country = ECountry.cGuatemala;
                return true;
            }

            if (PhoneNumber.StartsWith("224"))
            {
                Country = ECountry.cGuinea;
                return true;
            }

            if (PhoneNumber.StartsWith("245"))
            {
                Country = ECountry.cGuineaBissau;
                return true;
            }

            if (PhoneNumber.StartsWith("592"))
            {
                Country = ECountry.cGuyana;
                return true;
            }

            if (PhoneNumber.StartsWith("509"))
            {
                Country = ECountry.cHaiti;
                return true;
            }

            if (PhoneNumber.StartsWith("504"))
            {
                Country = ECountry.cHonduras;
                return true;
            }

            if (PhoneNumber.StartsWith("852"))
            {
                Country = ECountry.cHongKong;
                return true;
            }

            if (PhoneNumber.StartsWith("354"))
            {
                Country = ECountry.cIceland;
                return true;
            }

            if (PhoneNumber.StartsWith("964"))
            {
                Country = ECountry.cIraq;
                return true;
            }

            if (PhoneNumber.StartsWith("353"))
            {
                Country = ECountry.cIreland;
                return true;
            }

            if (PhoneNumber.StartsWith("972"))
            {
                Country = ECountry.cIsrael;
                return true;
            }

            if (PhoneNumber.StartsWith("962"))
            {
                Country = ECountry.cJordan;
                return true;
            }

            if (PhoneNumber.StartsWith("254"))
            {
                Country = ECountry.cKenya;
                return true;
            }

            if (PhoneNumber.StartsWith("686"))
            {
                Country = ECountry.cKiribati;
                return true;
            }

            if (PhoneNumber.StartsWith("965"))
            {
                Country = ECountry.cKuwait;
                return true;
            }

            if (PhoneNumber.StartsWith("996"))
            {
                Country = ECountry.cKyrgyzstan;
                return true;
            }

            if (PhoneNumber.StartsWith("856"))
            {
                Country = ECountry.cLaos;
                return true;
            }

            if (PhoneNumber.StartsWith("371"))
            {
                Country = ECountry.cLatvia;
                return true;
            }

            if (PhoneNumber.StartsWith("961"))
            {
                Country = ECountry.cLebanon;
                return true;
            }

            if (PhoneNumber.StartsWith("266"))
            {
                Country = ECountry.cLesotho;
                return true;
            }

            if (PhoneNumber.StartsWith("231"))
            {
                Country = ECountry.cLiberia;
                return true;
            }

            if (PhoneNumber.StartsWith("218"))
            {
                Country = ECountry.cLibyanArabJamahiriya;
                return true;
            }

            if (PhoneNumber.StartsWith("423"))
            {
                Country = ECountry.cLiechtenstein;
                return true;
            }

            if (PhoneNumber.StartsWith("370"))
            {
                Country = ECountry.cLithuania;
                return true;
            }

            if (PhoneNumber.StartsWith("352"))
            {
                Country = ECountry.cLuxembourg;
                return true;
            }

            if (PhoneNumber.StartsWith("853"))
            {
                Country = ECountry.cMacao;
                return true;
            }

            if (PhoneNumber.StartsWith("389"))
            {
                Country = ECountry.cMacedonia;
                return true;
            }

            if (PhoneNumber.StartsWith("261"))
            {
                Country = ECountry.cMadagascar;
                return true;
            }

            if (PhoneNumber.StartsWith("265"))
            {
                Country = ECountry.cMalawi;
                return true;
            }

            if (PhoneNumber.StartsWith("960"))
            {
                Country = ECountry.cMaldives;
                return true;
            }

            if (PhoneNumber.StartsWith("223"))
            {
                Country = ECountry.cMali;
                return true;
            }

            if (PhoneNumber.StartsWith("356"))
            {
                Country = ECountry.cMalta;
                return true;
            }

            if (PhoneNumber.StartsWith("692"))
            {
                Country = ECountry.cMarshallIslands;
                return true;
            }

            if (PhoneNumber.StartsWith("596"))
            {
                Country = ECountry.cMartinique;
                return true;
            }

            if (PhoneNumber.StartsWith("222"))
            {
                Country = ECountry.cMauritania;
                return true;
            }

            if (PhoneNumber.StartsWith("230"))
            {
                Country = ECountry.cMauritius;
                return true;
            }

            if (PhoneNumber.StartsWith("269"))
            {
                Country = ECountry.cMayotte;
                return true;
            }

            if (PhoneNumber.StartsWith("691"))
            {
                Country = ECountry.cMicronesia;
                return true;
            }

            if (PhoneNumber.StartsWith("373"))
            {
                Country = ECountry.cMoldavia;
                return true;
            }

            if (PhoneNumber.StartsWith("377"))
            {
                Country = ECountry.cMonaco;
                return true;
            }

            if (PhoneNumber.StartsWith("976"))
            {
                Country = ECountry.cMongolia;
                return true;
            }

            if (PhoneNumber.StartsWith("212"))
            {
                Country = ECountry.cMorocco;
                return true;
            }

            if (PhoneNumber.StartsWith("258"))
            {
                Country = ECountry.cMozambique;
                return true;
            }

            if (PhoneNumber.StartsWith("264"))
            {
                Country = ECountry.cNamibia;
                return true;
            }

            if (PhoneNumber.StartsWith("674"))
            {
                Country = ECountry.cNauru;
                return true;
            }

            if (PhoneNumber.StartsWith("977"))
            {
                Country = ECountry.cNepal;
                return true;
            }

            if (PhoneNumber.StartsWith("599"))
            {
                Country = ECountry.cNetherlandsAntilles;
                return true;
            }

            if (PhoneNumber.StartsWith("687"))
            {
                Country = ECountry.cNewCaledonia;
                return true;
            }

            if (PhoneNumber.StartsWith("505"))
            {
                Country = ECountry.cNicaragua;
                return true;
            }

            if (PhoneNumber.StartsWith("227"))
            {
                Country = ECountry.cNiger;
                return true;
            }

            if (PhoneNumber.StartsWith("234"))
            {
                Country = ECountry.cNigeria;
                return true;
            }

            if (PhoneNumber.StartsWith("683"))
            {
                Country = ECountry.cNiue;
                return true;
            }

            if (PhoneNumber.StartsWith("672"))
            {
                Country = ECountry.cNorfolkIsland;
                return true;
            }

            if (PhoneNumber.StartsWith("850"))
            {
                Country = ECountry.cNorthKorea;
                return true;
            }

            if (PhoneNumber.StartsWith("968"))
            {
                Country = ECountry.cOman;
                return true;
            }

            if (PhoneNumber.StartsWith("680"))
            {
                Country = ECountry.cPalau;
                return true;
            }

            if (PhoneNumber.StartsWith("970"))
            {
                Country = ECountry.cPalestina;
                return true;
            }

            if (PhoneNumber.StartsWith("507"))
            {
                Country = ECountry.cPanama;
                return true;
            }

            if (PhoneNumber.StartsWith("675"))
            {
                Country = ECountry.cPapuaNewGuinea;
                return true;
            }

            if (PhoneNumber.StartsWith("595"))
            {
                Country = ECountry.cParaguay;
                return true;
            }

            if (PhoneNumber.StartsWith("693"))
            {
                Country = ECountry.cPitcairn;
                return true;
            }

            // Portugal's "351" likewise matches ApplyNumberPlan's special test for Portugal.
            if (PhoneNumber.StartsWith("351"))
            {
                Country = ECountry.cPortugal;
                return true;
            }

            if (PhoneNumber.StartsWith("974"))
            {
                Country = ECountry.cQatar;
                return true;
            }

            if (PhoneNumber.StartsWith("262"))
            {
                Country = ECountry.cReunion;
                return true;
            }

            if (PhoneNumber.StartsWith("250"))
            {
                Country = ECountry.cRwanda;
                return true;
            }

            if (PhoneNumber.StartsWith("290"))
            {
                Country = ECountry.cSaintHelena;
                return true;
            }

            if (PhoneNumber.StartsWith("508"))
            {
                Country = ECountry.cSaintPierreAndMiquelon;
                return true;
            }

            if (PhoneNumber.StartsWith("685"))
            {
                Country = ECountry.cSamoa;
                return true;
            }

            if (PhoneNumber.StartsWith("378"))
            {
                Country = ECountry.cSanMarino;
                return true;
            }

            if (PhoneNumber.StartsWith("239"))
            {
                Country = ECountry.cSaoTomeAndPrincipe;
                return true;
            }

            if (PhoneNumber.StartsWith("966"))
            {
                Country = ECountry.cSaudiArabia;
                return true;
            }

            if (PhoneNumber.StartsWith("221"))
            {
                Country = ECountry.cSenegal;
                return true;
            }

            if (PhoneNumber.StartsWith("381"))
            {
                Country = ECountry.cSerbia;
                return true;
            }

            if (PhoneNumber.StartsWith("382"))
            {
                Country = ECountry.cMontenegro;
                return true;
            }

            if (PhoneNumber.StartsWith("248"))
            {
                Country = ECountry.cSeychelles;
                return true;
            }

            if (PhoneNumber.StartsWith("232"))
            {
                Country = ECountry.cSierraLeone;
                return true;
            }

            if (PhoneNumber.StartsWith("421"))
            {
                Country = ECountry.cSlovakia;
                return true;
            }

            if (PhoneNumber.StartsWith("386"))
            {
                Country = ECountry.cSlovenia;
                return true;
            }

            if (PhoneNumber.StartsWith("677"))
            {
                Country = ECountry.cSolomonIslands;
                return true;
            }

            if (PhoneNumber.StartsWith("252"))
            {
                Country = ECountry.cSomalia;
                return true;
            }

            if (PhoneNumber.StartsWith("995"))
            {
                Country = ECountry.cSouthGeorgiaAndTheSouthSandwichIslands;
                return true;
            }

            if (PhoneNumber.StartsWith("249"))
            {
                Country = ECountry.cSudan;
                return true;
            }

            if (PhoneNumber.StartsWith("597"))
            {
                Country = ECountry.cSuriname;
                return true;
            }

            if (PhoneNumber.StartsWith("268"))
            {
                Country = ECountry.cSwaziland;
                return true;
            }

            if (PhoneNumber.StartsWith("963"))
            {
                Country = ECountry.cSyrianArabRepublic;
                return true;
            }

            if (PhoneNumber.StartsWith("886"))
            {
                Country = ECountry.cTaiwan;
                return true;
            }

            if (PhoneNumber.StartsWith("992"))
            {
                Country = ECountry.cTajikistan;
                return true;
            }

            if (PhoneNumber.StartsWith("255"))
            {
                Country = ECountry.cTanzania;
                return true;
            }

            if (PhoneNumber.StartsWith("670"))
            {
                Country = ECountry.cTimorLeste;
                return true;
            }

            if (PhoneNumber.StartsWith("228"))
            {
                Country = ECountry.cTogo;
                return true;
            }

            if (PhoneNumber.StartsWith("690"))
            {
                Country = ECountry.cTokelau;
                return true;
            }

            if (PhoneNumber.StartsWith("676"))
            {
                Country = ECountry.cTonga;
                return true;
            }

            if (PhoneNumber.StartsWith("216"))
            {
                Country = ECountry.cTunisia;
                return true;
            }

            if (PhoneNumber.StartsWith("993"))
            {
                Country = ECountry.cTurkmenistan;
                return true;
            }

            if (PhoneNumber.StartsWith("688"))
            {
                Country = ECountry.cTuvalu;
                return true;
            }

            if (PhoneNumber.StartsWith("256"))
            {
                Country = ECountry.cUganda;
                return true;
            }

            if (PhoneNumber.StartsWith("380"))
            {
                Country = ECountry.cUkraine;
                return true;
            }

            if (PhoneNumber.StartsWith("971"))
            {
                Country = ECountry.cUnitedArabEmirates;
                return true;
            }

            if (PhoneNumber.StartsWith("598"))
            {
                Country = ECountry.cUruguay;
                return true;
            }

            if (PhoneNumber.StartsWith("998"))
            {
                Country = ECountry.cUzbekistan;
                return true;
            }

            if (PhoneNumber.StartsWith("678"))
            {
                Country = ECountry.cVanuatu;
                return true;
            }

            if (PhoneNumber.StartsWith("681"))
            {
                Country = ECountry.cWallisAndFutuna;
                return true;
            }

            if (PhoneNumber.StartsWith("967"))
            {
                Country = ECountry.cYemen;
                return true;
            }

            if (PhoneNumber.StartsWith("260"))
            {
                Country = ECountry.cZambia;
                return true;
            }

            if (PhoneNumber.StartsWith("263"))
            {
                Country = ECountry.cZimbabwe;
                return true;
            }

            // Two-digit codes start here, after every longer prefix that begins with the same
            // digits, so they catch what the specific entries above left. "44" takes United
            // Kingdom numbers once "441624" has been ruled out, and "61" takes Australia after the
            // Cocos (Keeling) and Christmas Island prefixes.
            if (PhoneNumber.StartsWith("58"))
            {
                Country = ECountry.cVenezuela;
                return true;
            }

            if (PhoneNumber.StartsWith("84"))
            {
                Country = ECountry.cVietnam;
                return true;
            }

            if (PhoneNumber.StartsWith("44"))
            {
                Country = ECountry.cUnitedKingdom;
                return true;
            }

            if (PhoneNumber.StartsWith("90"))
            {
                Country = ECountry.cTurkey;
                return true;
            }

            if (PhoneNumber.StartsWith("66"))
            {
                Country = ECountry.cThailand;
                return true;
            }

            if (PhoneNumber.StartsWith("46"))
            {
                Country = ECountry.cSweden;
                return true;
            }

            if (PhoneNumber.StartsWith("41"))
            {
                Country = ECountry.cSwitzerland;
                return true;
            }

            if (PhoneNumber.StartsWith("82"))
            {
                Country = ECountry.cSouthKorea;
                return true;
            }

            // Spain's "34", and Greece's "30" further down, are the two-digit prefixes
            // ApplyNumberPlan also accepts without '+' for those countries.
            if (PhoneNumber.StartsWith("34"))
            {
                Country = ECountry.cSpain;
                return true;
            }

            if (PhoneNumber.StartsWith("94"))
            {
                Country = ECountry.cSriLanka;
                return true;
            }

            if (PhoneNumber.StartsWith("27"))
            {
                Country = ECountry.cSouthAfrica;
                return true;
            }

            if (PhoneNumber.StartsWith("65"))
            {
                Country = ECountry.cSingapore;
                return true;
            }

            if (PhoneNumber.StartsWith("40"))
            {
                Country = ECountry.cRomania;
                return true;
            }

            if (PhoneNumber.StartsWith("51"))
            {
                Country = ECountry.cPeru;
                return true;
            }

            if (PhoneNumber.StartsWith("63"))
            {
                Country = ECountry.cPhilippines;
                return true;
            }

            if (PhoneNumber.StartsWith("48"))
            {
                Country = ECountry.cPoland;
                return true;
            }

            if (PhoneNumber.StartsWith("92"))
            {
                Country = ECountry.cPakistan;
                return true;
            }

            if (PhoneNumber.StartsWith("47"))
            {
                Country = ECountry.cNorway;
                return true;
            }

            if (PhoneNumber.StartsWith("64"))
            {
                Country = ECountry.cNewZealand;
                return true;
            }

            if (PhoneNumber.StartsWith("31"))
            {
                Country = ECountry.cNetherlands;
                return true;
            }

            if (PhoneNumber.StartsWith("95"))
            {
                Country = ECountry.cMyanmar;
                return true;
            }

            if (PhoneNumber.StartsWith("52"))
            {
                Country = ECountry.cMexico;
                return true;
            }

            if (PhoneNumber.StartsWith("60"))
            {
                Country = ECountry.cMalaysia;
                return true;
            }

            if (PhoneNumber.StartsWith("81"))
            {
                Country = ECountry.cJapan;
                return true;
            }

            if (PhoneNumber.StartsWith("62"))
            {
                Country = ECountry.cIndonesia;
                return true;
            }

            if (PhoneNumber.StartsWith("98"))
            {
                Country = ECountry.cIran;
                return true;
            }

            if (PhoneNumber.StartsWith("39"))
            {
                Country = ECountry.cItaly;
                return true;
            }

            if (PhoneNumber.StartsWith("91"))
            {
                Country = ECountry.cIndia;
                return true;
            }

            if (PhoneNumber.StartsWith("36"))
            {
                Country = ECountry.cHungary;
                return true;
            }

            if (PhoneNumber.StartsWith("30"))
            {
                Country = ECountry.cGreece;
                return true;
            }

            if (PhoneNumber.StartsWith("49"))
            {
                Country = ECountry.cGermany;
                return true;
            }

            if (PhoneNumber.StartsWith("33"))
            {
                Country = ECountry.cFrance;
                return true;
            }

            if (PhoneNumber.StartsWith("20"))
            {
                Country = ECountry.cEgypt;
                return true;
            }

            if (PhoneNumber.StartsWith("45"))
            {
                Country = ECountry.cDenmark;
                return true;
            }

            if (PhoneNumber.StartsWith("53"))
            {
                Country = ECountry.cCuba;
                return true;
            }

            if (PhoneNumber.StartsWith("57"))
            {
                Country = ECountry.cColombia;
                return true;
            }

            if (PhoneNumber.StartsWith("56"))
            {
                Country = ECountry.cChile;
                return true;
            }

            if (PhoneNumber.StartsWith("86"))
            {
                Country = ECountry.cChina;
                return true;
            }

            if (PhoneNumber.StartsWith("55"))
            {
                Country = ECountry.cBrazil;
                return true;
            }

            if (PhoneNumber.StartsWith("32"))
            {
                Country = ECountry.cBelgium;
                return true;
            }

            if (PhoneNumber.StartsWith("61"))
            {
                Country = ECountry.cAustralia;
                return true;
            }

            if (PhoneNumber.StartsWith("43"))
            {
                Country = ECountry.cAustria;
                return true;
            }

            if (PhoneNumber.StartsWith("54"))
            {
                Country = ECountry.cArgentina;
                return true;
            }

            if (PhoneNumber.StartsWith("93"))
            {
                Country = ECountry.cAfghanistan;
                return true;
            }

            // Fallback for CC 1: a number starting with 1 that no entry above claimed maps to
            // cUnitedStates, e.g. "1999..." or "1600...". The one-digit codes come last because a
            // single digit would shadow every longer code beginning with it.
            if (PhoneNumber.StartsWith("1"))
            {
                Country = ECountry.cUnitedStates;
                return true;
            }

            // Numbers starting with 7 are reported as cRussianFederation; GetIDP_NDP_CC gives
            // cKazakhstan the same CC "7".
            if (PhoneNumber.StartsWith("7"))
            {
                Country = ECountry.cRussianFederation;
                return true;
            }

            if (PhoneNumber.StartsWith("7"))
            {
                Country = ECountry.cKazakhstan;
                return true;
            }

            // No prefix matched: a number starting with 0, or a combination such as "210..." that
            // no entry lists, returns cUnknown with false.
            Country = ECountry.cUnknown;
            return false;
        }

        /// <summary>
        /// Shorthand for the four-argument overload with AllowReadabilityChars true; Country's
        /// dialling rules decide the result there.
        /// </summary>
        public static bool IsValidPhoneNumber(string PhoneNumber, ECountry Country, bool AnEmptyNumberIsValid)

        {
            return IsValidPhoneNumber(PhoneNumber, Country, true, AnEmptyNumberIsValid);
        }


        /// <param name="AnEmptyNumberIsValid">That is for case like throwing X numbers at device, some numbers are invalid and the coder don't want an exception after throwing the valid ones. The result would be an empty number and unexpectedly not X successfully calls..</param>
        public static bool IsValidPhoneNumber(string PhoneNumber, ECountry Country,
                                              bool AllowReadabilityChars, bool AnEmptyNumberIsValid)
        {
            // Surrounding white space is trimmed first, so "  " counts as empty and
            // AnEmptyNumberIsValid decides. PhoneNumber is a local copy, and ApplyNumberPlan below
            // changes only that copy. A null argument makes Trim throw NullReferenceException.
            PhoneNumber = PhoneNumber.Trim();
            if (PhoneNumber == String.Empty)
            {
                if (AnEmptyNumberIsValid)
                    return true;
                else
                    return false;
            }

            // i counts accepted characters. Since a rejected character returns at once, i == 0
            // holds only at the first character, so '+' is allowed solely in front.
            // iLeadingZeroCount counts every '0' digit, not only leading ones; it serves to spot a
            // number made of zeros alone.
            int i = 0;
            int iDigitCount = 0;
            int iLeadingZeroCount = 0;
            foreach (char ch in PhoneNumber)
            {
                // '+' is allowed in the same place CleanPhoneNumber keeps it, the first character,
                // so a number passing here keeps its '+' through ApplyNumberPlan's cleaning.
                if (((i == 0) && (ch == '+')) || (Char.IsDigit(ch)) || NumberPlan.IsReadabilityChar(ch))
                {
                    i++;

                    if (Char.IsDigit(ch))
                    {
                        iDigitCount++;
                        if (ch == '0')
                            iLeadingZeroCount++;
                    }
                }
                else
                {
                    // contains invalid characters
                    return false;
                }
            }

            if (iDigitCount < 2) // precondition for number formatting check, 2 digits are minimum for number format
                return false;

            // a string of zeros isn't a valid number
            if (iLeadingZeroCount == iDigitCount)
                return false;

            // The character loop above accepts separators whatever AllowReadabilityChars says. The
            // flag only tells ApplyNumberPlan whether to keep them while formatting, and the
            // formatted copy is dropped. Germany: "+49 30 1234" passes the loop with 8 digits and
            // one zero, then ApplyNumberPlan strips the '+' and succeeds. "000" fails as all
            // zeros, and "12a" fails in the loop.
            return (ApplyNumberPlan(ref PhoneNumber, Country, AllowReadabilityChars));
        }

        // Compares two phone numbers
        // This function makes sure all numbers are of the same format, that's the reason for the ACountry
        public static bool ComparePhoneNumbers(String Number1, String Number2,
                                                NumberPlan.ECountry Country,
                                                bool EmptyNumbersDoNotMatch, bool OnlyValidNumbersCanMatch)
        {
            // With validation on, an empty number counts as valid exactly when
            // EmptyNumbersDoNotMatch is false, in line with the empty-number check below. An
            // invalid input, or an empty one when empties must not match, returns false before any
            // formatting.
            if (OnlyValidNumbersCanMatch)
            {
                if (!IsValidPhoneNumber(Number1, Country, !EmptyNumbersDoNotMatch) ||
                    !IsValidPhoneNumber(Number2, Country, !EmptyNumbersDoNotMatch))
                    return false;
            }

            // Both numbers are formatted digits-only for the same country, so written variants
            // converge. Germany: "030 1234" becomes "0301234" and then "49301234"; "+49 30 1234"
            // becomes "+49301234" and then "49301234". The bool results are not used, so a number
            // ApplyNumberPlan rejects keeps its raw form, separators included, and is compared as
            // written.
            ApplyNumberPlan(ref Number1, Country, false);
            ApplyNumberPlan(ref Number2, Country, false);

            // If both is an empty number, return no match
            if ((EmptyNumbersDoNotMatch) && (Number1 == String.Empty) && (Number2 == String.Empty)) return false;
            // ToLower and CompareTo use the current culture; for strings of ASCII digits the test
            // comes down to plain equality. When EmptyNumbersDoNotMatch is false, two empty
            // numbers compare equal and match.
            return (Number1.ToLower().CompareTo(Number2.ToLower()) == 0 ? true : false);
        }


        // performs simple cleanup and gives number a chance to match
        public static bool CheckForDefaultPrefixes(string PhoneNumber, string CC = null)
        {
            // Judges an unadorned number that fits no dialling rule. The string parameter is a
            // copy, so the bool is the method's whole output and the caller's number stays as it
            // was. Fewer than 2 characters gives false. "00" followed by at least two characters
            // ("0049") gives true, while "001" gives false. A single leading 0 gives true when CC
            // is given ("0301" with "49") and false when CC is null. Any other first character
            // gives true ("301").
            if (PhoneNumber.Length >= 2)
            {
                // assume its a local number otherwise
                if (PhoneNumber[0] == '0')
                {
                    // The "00" test is fixed and does not depend on the country's IDP, which this
                    // method is not given; for Belarus (IDP "810") a "00..." number is still
                    // judged here by it.
                    if (PhoneNumber[1] == '0')
                    {
                        // assume its a failed international number with 00CC LOCALNUM, remove 00 (normal case, assume from europe all the time)
                        PhoneNumber = PhoneNumber.Remove(0, 2);
                        // length check
                        if (PhoneNumber.Length >= 2)
                            return true;
                    }
                    else if (CC != null)
                    {
                        // assume its a local number with just one 0 (normal case in europe, US, russia, ..), remove just the 0 and prepend CC
                        PhoneNumber.Remove(0, 1);
                        PhoneNumber.Insert(0, CC);
                        return true;
                    }
                }
                else
                {
                    // who knows how to interpret this
                    return true;
                }
            }

            // Reached for strings shorter than two characters, for "00" with fewer than two
            // characters after it, and for a single leading 0 when CC is null.
            return false;
        }


        /// <summary>
        /// Removes a trunk prefix written after the country code, for countries whose rules return
        /// resComplete. Germany: "490301234" becomes "0301234", then "301234", then "49301234".
        /// Russia: "78495..." becomes "7495...". Hungary (NDP "06"): "36061234" becomes "361234".
        /// The input has to begin with the CC digits without '+'; otherwise, and for the other
        /// EResult values, PhoneNumber is left unchanged. With an empty NDP the removal is a no-op
        /// and the CC is put back as it was.
        /// </summary>
        public static void CleanNationalDialingPrefix(ref string PhoneNumber, ECountry ACountry)
        {
            string NDP = String.Empty;
            string IDP = String.Empty;
            string CC = String.Empty;
            switch (GetIDP_NDP_CC(ACountry, ref IDP, ref NDP, ref CC))
            {
                case EResult.resComplete:
                    {
                        // Check for CC
                        if (PhoneNumber.StartsWith(CC))
                        {
                            // The CC is taken off first so that the NDP test looks at the digits
                            // after it; testing the NDP on the full string would compare it
                            // against the CC digits instead.
                            PhoneNumber = PhoneNumber.Remove(0, CC.Length);
                            // Check for NDP
                            if (PhoneNumber.StartsWith(NDP))
                                PhoneNumber = PhoneNumber.Remove(0, NDP.Length);

                            // Put the CC back in place
                            PhoneNumber = PhoneNumber.Insert(0, CC);
                        }
                        break;
                    }
                // NDP doesn't exist
                case EResult.resNDP_Unavailable:
                    break;
                // NDP and CC don't exist
                case EResult.resNDP_CC_Unavailable:
                    break;
                // CC is all there is
                case EResult.resCC_Only:
                    break;
            }
        }

        //Format: COUNTRY  IDP NDP CC
        public static EResult GetIDP_NDP_CC(ECountry Country, ref string IDP, ref string NDP, ref string CC)
        {
            // The ref strings are cleared so nothing from the caller survives, then IDP "00" and
            // NDP "0" become defaults that a case keeps unless it overrides them. Cases that set
            // only CC therefore use IDP "00" and NDP "0", as Germany does with CC "49". An
            // unlisted country keeps these defaults with CC "" and gets resNDP_CC_Unavailable, and
            // ApplyNumberPlan still uses that IDP.
            IDP = String.Empty;
            NDP = String.Empty;
            CC = String.Empty;

            // Set defaults
            IDP = "00";
            NDP = "0";

            // Some cases share one rule set, such as Australia, Christmas Island and Cocos
            // (Keeling) Islands with CC "61". The EResult returned, not the strings alone, picks
            // the ApplyNumberPlan branch. NDP "" with resComplete (Cyprus, Spain) makes a bare
            // local number get the CC prepended, while NDP "" with resNDP_Unavailable leaves it
            // local unless an AreaCode is given.
            switch (Country)
            {
                case ECountry.cAfghanistan:
                    CC = "93";
                    return EResult.resComplete;

                case ECountry.cAlbania:
                    CC = "355";
                    return EResult.resComplete;

                case ECountry.cAlgeria:
                    CC = "213";
                    // A non-default NDP replaces "0", and ApplyNumberPlan strips it from national
                    // numbers: Algeria "71234567" becomes "1234567" and then "2131234567".
                    NDP = "7";
                    return EResult.resComplete;

                case ECountry.cAndorra:
                    CC = "376";
                    // resNDP_Unavailable is returned without clearing NDP, so it stays at the
                    // default "0". In ApplyNumberPlan it comes into play only when an AreaCode
                    // beginning with 0 is joined in front.
                    return EResult.resNDP_Unavailable;


                case ECountry.cAngola:
                    CC = "244";
                    return EResult.resComplete;

                case ECountry.cAntarctica:
                    CC = "672";
                    // CC only: ApplyNumberPlan accepts Antarctic numbers written with '+' or "+00"
                    // and formats no other form. CC "672" is shared with Norfolk Island and Heard
                    // Island, whose case returns resComplete.
                    return EResult.resCC_Only;

                case ECountry.cArgentina:
                    CC = "54";
                    return EResult.resComplete;

                case ECountry.cArmenia:
                    CC = "374";
                    // Armenia, Azerbaijan and several others use NDP "8" with the default IDP
                    // "00", so a national "8..." number loses the 8 and gets the CC.
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cAruba:
                    CC = "297";
                    // Typical no-NDP entry: NDP is blanked and resNDP_Unavailable is returned, so
                    // ApplyNumberPlan completes a national number with the CC only through an
                    // AreaCode.
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cAustralia:
                case ECountry.cChristmasIsland:
                case ECountry.cCocos_Keeling_Islands:
                    CC = "61";
                    return EResult.resComplete;

                case ECountry.cAustria:
                    CC = "43";
                    return EResult.resComplete;

                case ECountry.cAzerbaijan:
                    CC = "994";
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cBahrain:
                    CC = "973";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cBangladesh:
                    CC = "880";
                    return EResult.resComplete;

                case ECountry.cBelarus:
                    CC = "375";
                    // IDP "810" replaces "00", so ApplyNumberPlan strips "810" as international:
                    // "81049301234" becomes "49301234". A "00..." number no longer matches the
                    // IDP; without an AreaCode, and not starting with NDP "8", it goes to
                    // CheckForDefaultPrefixes, which accepts it without change.
                    IDP = "810";
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cBelgium:
                    CC = "32";
                    return EResult.resComplete;

                case ECountry.cBelize:
                    CC = "501";
                    return EResult.resComplete;

                case ECountry.cBenin:
                    CC = "229";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cBhutan:
                    CC = "975";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cBolivia:
                    CC = "591";
                    return EResult.resComplete;

                case ECountry.cBosniaAndHerzegovina:
                    CC = "387";
                    return EResult.resComplete;

                case ECountry.cBotswana:
                    CC = "267";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cBrazil:
                    CC = "55";
                    return EResult.resComplete;


                case ECountry.cBritishIndianOceanTerritory:
                    CC = "246";
                    NDP = "";
                    return EResult.resNDP_Unavailable;


                case ECountry.cBruneiDarussalam:
                    CC = "673";
                    return EResult.resComplete;

                case ECountry.cBulgaria:
                    CC = "359";
                    return EResult.resComplete;

                case ECountry.cBurkinaFaso:
                    CC = "226";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cBurundi:
                    CC = "257";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cCambodia:
                    CC = "855";
                    return EResult.resComplete;

                case ECountry.cCameroon:
                    CC = "237";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cCapeVerde:
                    CC = "238";
                    // With IDP "0", ApplyNumberPlan reads every unadorned number that starts with
                    // 0 as international and strips that 0.
                    IDP = "0";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cCentralAfricanRepublic:
                    CC = "236";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cChad:
                    CC = "235";
                    // Two-digit IDP "15": "1549..." loses "15", and the remainder must have at
                    // least four characters for CC "235".
                    IDP = "15";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cChile:
                    CC = "56";
                    return EResult.resComplete;

                case ECountry.cChina:
                    CC = "86";
                    return EResult.resComplete;

                case ECountry.cColombia:
                    CC = "57";
                    return EResult.resComplete;

                case ECountry.cComoros:
                    CC = "269";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cCongo:
                    CC = "242";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cCookIslands:
                    CC = "682";
                    // NDP "00" is also the default IDP, which ApplyNumberPlan tests first, so a
                    // "00..." number is read as international and the NDP-to-CC step is not
                    // reached for the Cook Islands.
                    NDP = "00";
                    return EResult.resComplete;

                case ECountry.cCostaRica:
                    CC = "506";
                    IDP = "00";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cCoteDIvoire:
                    CC = "225";
                    return EResult.resComplete;

                case ECountry.cCroatia:
                    CC = "385";
                    return EResult.resComplete;

                case ECountry.cCuba:
                    CC = "53";
                    // Cuba replaces the IDP with "119" and keeps NDP "0".
                    IDP = "119";
                    return EResult.resComplete;

                case ECountry.cCyprus:
                    CC = "357";
                    // Empty NDP with resComplete. In ApplyNumberPlan a number starting with "357"
                    // is kept as it is, one with a single leading 0 loses that 0 and gets "357",
                    // and any other gets "357" prepended: "22123456" becomes "35722123456".
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cCzechRepublic:
                    CC = "420";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cDemocraticRepublicOfCongo:
                    CC = "243";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cDenmark:
                    CC = "45";
                    // Denmark has no NDP and returns resNDP_Unavailable. Norway, further down,
                    // also has NDP "" but returns resComplete, so it gets "47" prepended to bare
                    // local numbers.
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cDjibouti:
                    CC = "253";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cEcuador:
                    CC = "593";
                    return EResult.resComplete;

                case ECountry.cEgypt:
                    CC = "20";
                    return EResult.resComplete;

                case ECountry.cElSalvador:
                    CC = "503";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cEquatorialGuinea:
                    CC = "240";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cEritrea:
                    CC = "291";
                    return EResult.resComplete;

                case ECountry.cEstonia:
                    CC = "372";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cEthiopia:
                    CC = "251";
                    return EResult.resComplete;

                case ECountry.cFalklandIslands_Malvinas_:
                    CC = "500";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cFaroeIslands:
                    CC = "298";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

				case ECountry.cFiji:
					CC = "679";
					NDP = "";
					return EResult.resNDP_Unavailable;

                case ECountry.cFinland:
                    CC = "358";
                    // Finland sets IDP "00" explicitly, the same as the default, and keeps NDP
                    // "0".
                    IDP = "00";
                    return EResult.resComplete;

                case ECountry.cAlandIslands:
                // Aland Islands and Saint Barthelemy share CC "358" with Finland but return
                // resCC_Only.
                case ECountry.cSaintBarthelemy:
                    CC = "358";
                    return EResult.resCC_Only;

                case ECountry.cFrance:
                    CC = "33";
                    return EResult.resComplete;

                case ECountry.cFrenchGuiana:
                    CC = "594";
                    // French Guiana uses IDP "011" with no NDP.
                    IDP = "011";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cFrenchPolynesia:
                    CC = "689";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cFrenchSouthernTerritories:
                    // Same CC as cFrenchPolynesia, but the default NDP "0" stays and resComplete
                    // is returned, so ApplyNumberPlan swaps a leading 0 for "689".
                    CC = "689";
                    return EResult.resComplete;

                case ECountry.cGabon:
                    CC = "241";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cGambia:
                    CC = "220";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cGeorgia:
                    CC = "995";
                    IDP = "810";
                    // Georgia uses the IDP "810" and NDP "8" pattern, shared with Belarus, Russia,
                    // Kazakhstan, Tajikistan, Turkmenistan, Ukraine, Uzbekistan and South Georgia.
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cGermany:
                    CC = "49";
                    return EResult.resComplete;

                case ECountry.cGhana:
                    CC = "233";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cGibraltar:
                    CC = "350";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cGreece:
                    CC = "30";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cGreenland:
                    CC = "299";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cGuadeloupe:
                    CC = "590";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cGuatemala:
                    CC = "502";
                    // Guatemala, like Hong Kong, Liechtenstein, Luxembourg, Niue, Singapore and
                    // the United Arab Emirates, combines NDP "" with resComplete.
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cGuinea:
                    CC = "224";
                    return EResult.resComplete;

                case ECountry.cGuineaBissau:
                    CC = "245";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cGuyana:
                    CC = "592";
                    return EResult.resComplete;

                case ECountry.cHaiti:
                    CC = "509";
                    return EResult.resComplete;


                case ECountry.cVaticanCityState_HolySee_:
                    // Vatican City uses Italy's CC "39" but returns resNDP_Unavailable, so unlike
                    // Italy a bare number gets no CC unless an AreaCode is supplied.
                    CC = "39";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cHonduras:
                    CC = "504";
                    return EResult.resComplete;

                case ECountry.cHongKong:
                    CC = "852";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cHungary:
                    CC = "36";
                    // Two-character NDP, stripped as a unit: "061234567" becomes "1234567" and
                    // then "361234567". A number starting with 0 and another digit does not match
                    // "06" and goes to the AreaCode or default-prefix branch.
                    NDP = "06";
                    return EResult.resComplete;

                case ECountry.cIceland:
                    CC = "354";
                    return EResult.resComplete;

                case ECountry.cIndia:
                    CC = "91";
                    return EResult.resComplete;

                case ECountry.cIndonesia:
                    CC = "62";
                    return EResult.resComplete;

                case ECountry.cIran:
                    CC = "98";
                    return EResult.resComplete;

                case ECountry.cIraq:
                    CC = "964";
                    return EResult.resComplete;

                case ECountry.cIreland:
                    CC = "353";
                    return EResult.resComplete;


                case ECountry.cIsrael:
                    CC = "972";
                    return EResult.resComplete;

                case ECountry.cItaly:
                    CC = "39";
                    // NDP "" with resComplete, and ApplyNumberPlan skips the single-0 substitution
                    // for Italy alone, so the leading 0 stays after the CC: "0612345678" becomes
                    // "390612345678".
                    IDP = "00";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cJapan:
                    CC = "81";
                    return EResult.resComplete;

                case ECountry.cJordan:
                    CC = "962";
                    return EResult.resComplete;


                case ECountry.cKazakhstan:
                    // Kazakhstan shares Russia's rules: CC "7", IDP "810", NDP "8".
                    CC = "7";
                    IDP = "810";
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cKenya:
                    CC = "254";
                    // Three-digit IDP "000": "00049..." loses "000". "0049..." does not match it,
                    // so it is taken as national and loses only the NDP "0": "0049301" becomes
                    // "254049301".
                    IDP = "000";
                    return EResult.resComplete;

                case ECountry.cKiribati:
                    CC = "686";
                    return EResult.resComplete;

                case ECountry.cKuwait:
                    CC = "965";
                    return EResult.resComplete;

                case ECountry.cKyrgyzstan:
                    CC = "996";
                    return EResult.resComplete;

                case ECountry.cLaos:
                    CC = "856";
                    return EResult.resComplete;

                case ECountry.cLatvia:
                    CC = "371";
                    // Latvia returns resNDP_Unavailable yet keeps NDP "8"; ApplyNumberPlan uses
                    // that NDP only to strip it from the front of an AreaCode-joined number.
                    NDP = "8";
                    return EResult.resNDP_Unavailable;

                case ECountry.cLebanon:
                    CC = "961";
                    return EResult.resComplete;

                case ECountry.cLesotho:
                    CC = "266";
                    return EResult.resComplete;

                case ECountry.cLiberia:
                    CC = "231";
                    // Multi-digit NDPs such as Liberia "22", Malta "21" and Mexico "01" are
                    // matched and removed as whole strings.
                    NDP = "22";
                    return EResult.resComplete;

                case ECountry.cLibyanArabJamahiriya:
                    CC = "218";
                    return EResult.resComplete;

                case ECountry.cLiechtenstein:
                    CC = "423";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cLithuania:
                    CC = "370";
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cLuxembourg:
                    CC = "352";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cMacao:
                    CC = "853";
                    return EResult.resComplete;

                case ECountry.cMacedonia:
                    CC = "389";
                    return EResult.resComplete;

                case ECountry.cMadagascar:
                    CC = "261";
                    return EResult.resComplete;

                case ECountry.cMalawi:
                    CC = "265";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cMalaysia:
                    CC = "60";
                    return EResult.resComplete;

                case ECountry.cMaldives:
                    CC = "960";
                    return EResult.resComplete;

                case ECountry.cMali:
                    CC = "223";
                    return EResult.resComplete;

                case ECountry.cMalta:
                    CC = "356";
                    NDP = "21";
                    return EResult.resComplete;

                case ECountry.cMarshallIslands:
                    CC = "692";
                    IDP = "011";
                    // Marshall Islands and Micronesia use the North American pattern, IDP "011"
                    // and NDP "1", with their own three-digit CCs.
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cMartinique:
                    CC = "596";
                    return EResult.resComplete;

                case ECountry.cMauritania:
                    CC = "222";
                    return EResult.resComplete;

                case ECountry.cMauritius:
                    CC = "230";
                    // Mauritius uses IDP "020" and NDP "1".
                    IDP = "020";
                    NDP = "1";
                    return EResult.resComplete;


                case ECountry.cMayotte:
                    // Mayotte is given CC "269", the same code as cComoros, with no NDP.
                    CC = "269";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cMexico:
                    CC = "52";
                    NDP = "01";
                    return EResult.resComplete;

                case ECountry.cMicronesia:
                    CC = "691";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cMoldavia:
                    CC = "373";
                    return EResult.resComplete;

                case ECountry.cMonaco:
                    CC = "377";
                    return EResult.resComplete;

                case ECountry.cMongolia:
                    CC = "976";
                    // Mongolia sets NDP "0" explicitly, the same as the default.
                    NDP = "0";
                    return EResult.resComplete;

                case ECountry.cMorocco:
                // Morocco and Western Sahara share one rule set with CC "212".
                case ECountry.cWesternSahara:
                    CC = "212";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cMozambique:
                    CC = "258";
                    return EResult.resComplete;

                case ECountry.cMyanmar:
                    CC = "95";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cNamibia:
                    CC = "264";
                    return EResult.resComplete;

                case ECountry.cNauru:
                    CC = "674";
                    return EResult.resComplete;

                case ECountry.cNepal:
                    CC = "977";
                    return EResult.resComplete;

                case ECountry.cNetherlands:
                    CC = "31";
                    return EResult.resComplete;

                case ECountry.cNetherlandsAntilles:
                    CC = "599";
                    return EResult.resComplete;

                case ECountry.cNewCaledonia:
                    CC = "687";
                    return EResult.resComplete;

                case ECountry.cNewZealand:
                    CC = "64";
                    return EResult.resComplete;

                case ECountry.cNicaragua:
                    CC = "505";
                    return EResult.resComplete;

                case ECountry.cNiger:
                    CC = "227";
                    return EResult.resComplete;

                case ECountry.cNigeria:
                    CC = "234";
                    return EResult.resComplete;

                case ECountry.cNiue:
                    CC = "683";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cNorfolkIsland:
                case ECountry.cHeardIslandAndMcdonaldIslands:
                    // Norfolk Island and Heard Island and McDonald Islands share CC "672" with NDP
                    // "" and resComplete, so their bare numbers get "672" prepended; Antarctica's
                    // case uses the same CC with resCC_Only.
                    CC = "672";
                    NDP = "";
                    return EResult.resComplete;


                case ECountry.cNorthKorea:
                    CC = "850";
                    return EResult.resComplete;


                case ECountry.cIsleOfMan:
                    // Isle of Man gets the United Kingdom's rules (CC "44", default IDP "00" and
                    // NDP "0") with resComplete, whereas Jersey and Guernsey below use CC "44"
                    // with resCC_Only.
                    CC = "44";
                    return EResult.resComplete;

                case ECountry.cNorway:
                case ECountry.cBouvetIsland:
                case ECountry.cSvalbardAndJanMayen:
                    // Norway, Bouvet Island, and Svalbard and Jan Mayen share CC "47" with NDP ""
                    // and resComplete.
                    CC = "47";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cOman:
                    CC = "968";
                    return EResult.resComplete;

                case ECountry.cPakistan:
                    CC = "92";
                    return EResult.resComplete;

                case ECountry.cPalau:
                    CC = "680";
                    // Palau uses IDP "011" with no NDP and resNDP_Unavailable.
                    IDP = "011";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cPalestina:
                    CC = "970";
                    return EResult.resComplete;

                case ECountry.cPanama:
                    CC = "507";
                    return EResult.resComplete;

                case ECountry.cPapuaNewGuinea:
                    CC = "675";
                    // Papua New Guinea sets IDP "05" and returns resNDP_Unavailable without
                    // clearing NDP, which stays "0".
                    IDP = "05";
                    return EResult.resNDP_Unavailable;

                case ECountry.cParaguay:
                    CC = "595";
                    return EResult.resComplete;

                case ECountry.cPeru:
                    CC = "51";
                    return EResult.resComplete;

                case ECountry.cPhilippines:
                    CC = "63";
                    return EResult.resComplete;

                case ECountry.cPitcairn:
                    // Pitcairn is given CC "64", the same as cNewZealand.
                    CC = "64";
                    return EResult.resComplete;

                case ECountry.cPoland:
                    CC = "48";
                    return EResult.resComplete;

                case ECountry.cPortugal:
                    CC = "351";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cQatar:
                    CC = "974";
                    return EResult.resComplete;

                case ECountry.cReunion:
                    CC = "262";
                    return EResult.resComplete;

                case ECountry.cRomania:
                    CC = "40";
                    return EResult.resComplete;

                case ECountry.cRussianFederation:
                    CC = "7";
                    IDP = "810";
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cRwanda:
                    CC = "250";
                    return EResult.resComplete;

                case ECountry.cSaintHelena:
                    CC = "290";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cSaintMartin_FrenchPart:
                    // Saint Martin (French part) gets CC "1" with resCC_Only.
                    CC = "1";
                    return EResult.resCC_Only;

                case ECountry.cSaintPierreAndMiquelon:
                    CC = "508";
                    return EResult.resComplete;

                case ECountry.cSanMarino:
                    CC = "378";
                    return EResult.resComplete;

                case ECountry.cSaoTomeAndPrincipe:
                    CC = "239";
                    return EResult.resComplete;

                case ECountry.cSaudiArabia:
                    CC = "966";
                    return EResult.resComplete;

                case ECountry.cSenegal:
                    CC = "221";
                    return EResult.resComplete;

                case ECountry.cSerbia:
                    CC = "381";
                    return EResult.resComplete;


                case ECountry.cMontenegro:
                    CC = "382";
                    return EResult.resComplete;

                case ECountry.cSeychelles:
                    CC = "248";
                    return EResult.resComplete;

                case ECountry.cSierraLeone:
                    CC = "232";
                    return EResult.resComplete;

                case ECountry.cSingapore:
                    CC = "65";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cSlovakia:
                    CC = "421";
                    return EResult.resComplete;

                case ECountry.cSlovenia:
                    CC = "386";
                    return EResult.resComplete;

                case ECountry.cSolomonIslands:
                    CC = "677";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cSomalia:
                    CC = "252";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cSouthAfrica:
                    CC = "27";
                    return EResult.resComplete;


                case ECountry.cSouthGeorgiaAndTheSouthSandwichIslands:
                    // South Georgia and the South Sandwich Islands get the same rules as cGeorgia:
                    // CC "995", IDP "810", NDP "8".
                    CC = "995";
                    IDP = "810";
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cSouthKorea:
                    CC = "82";
                    // South Korea sets IDP "00" and NDP "0" explicitly; both equal the defaults.
                    IDP = "00";
                    NDP = "0";
                    return EResult.resComplete;

                case ECountry.cSpain:
                    CC = "34";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cSriLanka:
                    CC = "94";
                    return EResult.resComplete;

                case ECountry.cSudan:
                    CC = "249";
                    return EResult.resComplete;

                case ECountry.cSuriname:
                    CC = "597";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cSwaziland:
                    CC = "268";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cSweden:
                    CC = "46";
                    return EResult.resComplete;

                case ECountry.cSwitzerland:
                    CC = "41";
                    return EResult.resComplete;

                case ECountry.cSyrianArabRepublic:
                    CC = "963";
                    return EResult.resComplete;

                case ECountry.cTaiwan:
                    CC = "886";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cTajikistan:
                    CC = "992";
                    IDP = "810";
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cTanzania:
                    CC = "255";
                    return EResult.resComplete;

                case ECountry.cThailand:
                    CC = "66";
                    return EResult.resComplete;



                case ECountry.cTimorLeste:
                    CC = "670";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cTogo:
                    CC = "228";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cTokelau:
                    CC = "690";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cTonga:
                    CC = "676";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cTrinidadAndTobago:
                    // North American members outside the shared CC "1" case carry CC strings of
                    // "1" plus their area code, matching the four-digit prefixes in
                    // PhoneNumber2Country. They use IDP "011" and NDP "1", as the United States
                    // does.
                    CC = "1868";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cTunisia:
                    CC = "216";
                    return EResult.resComplete;

                case ECountry.cTurkey:
                    CC = "90";
                    return EResult.resComplete;

                case ECountry.cTurkmenistan:
                    CC = "993";
                    IDP = "810";
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cTurksAndCaicosIslands:
                    CC = "1649";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cTuvalu:
                    CC = "688";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cUganda:
                    CC = "256";
                    return EResult.resComplete;

                case ECountry.cUkraine:
                    CC = "380";
                    IDP = "810";
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cUnitedArabEmirates:
                    CC = "971";
                    NDP = "";
                    return EResult.resComplete;

                case ECountry.cUnitedKingdom:
                    CC = "44";
                    return EResult.resComplete;

                case ECountry.cUnitedStates:
                // United States, Canada, the Dominican Republic and Puerto Rico share CC "1", IDP
                // "011" and NDP "1". In ApplyNumberPlan, "011..." is stripped as international and
                // a leading 1 is taken as the NDP: "12125551234" becomes "2125551234" and then
                // "12125551234".
                case ECountry.cCanada:
                case ECountry.cDominicanRepublic:
                case ECountry.cPuertoRico:
                    CC = "1";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;


                case ECountry.cUnitedStatesMinorOutlyingIslands:
                    // United States Minor Outlying Islands get CC "1" with the default IDP "00"
                    // and NDP "0".
                    CC = "1";
                    return EResult.resComplete;

                case ECountry.cUruguay:
                    CC = "598";
                    return EResult.resComplete;

                case ECountry.cVirginIslands_US_:
                    CC = "1340";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cUzbekistan:
                    CC = "998";
                    IDP = "810";
                    NDP = "8";
                    return EResult.resComplete;

                case ECountry.cVanuatu:
                    CC = "678";
                    IDP = "011";
                    // Vanuatu uses IDP "011" with no NDP and resNDP_Unavailable.
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cVenezuela:
                    CC = "58";
                    IDP = "00";
                    // Venezuela sets IDP "00" and NDP "0" explicitly, the same as the defaults.
                    NDP = "0";
                    return EResult.resComplete;

                case ECountry.cVietnam:
                    CC = "84";
                    return EResult.resComplete;

                case ECountry.cWallisAndFutuna:
                    CC = "681";
                    // Wallis and Futuna uses IDP "19" and no NDP.
                    IDP = "19";
                    NDP = "";
                    return EResult.resNDP_Unavailable;

                case ECountry.cYemen:
                    CC = "967";
                    return EResult.resComplete;

                case ECountry.cZambia:
                    CC = "260";
                    return EResult.resComplete;

                case ECountry.cZimbabwe:
                    CC = "263";
                    return EResult.resComplete;


                case ECountry.cJersey:
                    // Jersey and Guernsey get CC "44" with resCC_Only, so ApplyNumberPlan formats
                    // their numbers only when written with '+' or "+00".
                    CC = "44";
                    return EResult.resCC_Only;

                case ECountry.cGuernsey:
                    CC = "44";
                    return EResult.resCC_Only;

                case ECountry.cSamoa:
                    CC = "685";
                    // Samoa has IDP and NDP both "0". ApplyNumberPlan tests the IDP first, so any
                    // unadorned number starting with 0 is taken as international.
                    IDP = "0";
                    NDP = "0";
                    return EResult.resComplete;

                case ECountry.cVirginIslands_British_:
                    CC = "1284";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cSaintLucia:
                    CC = "1758";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cSaintKittsAndNevis:
                    CC = "1869";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cNorthernMarianaIslands:
                    CC = "1670";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cMontserrat:
                    CC = "1664";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cJamaica:
                    CC = "1876";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cGuam:
                    CC = "1671";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cGrenada:
                    CC = "1473";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cDominica:
                    CC = "1767";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cCaymanIslands:
                    CC = "1345";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cBermuda:
                    CC = "1441";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cBarbados:
                    CC = "1246";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cBahamas:
                    CC = "1242";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cAntiguaAndBarbuda:
                    CC = "1268";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cAnguilla:
                    CC = "1264";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cAmericanSamoa:
                    CC = "1684";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                case ECountry.cSaintVincentAndTheGrenadines:
                    CC = "1784";
                    IDP = "011";
                    NDP = "1";
                    return EResult.resComplete;

                // cFraud's explicit case gives the same result as the default below.
                case ECountry.cFraud:
                    return EResult.resNDP_CC_Unavailable;

                default:
                    // Reached by cUnknown, cDefaultBCountry, the negative members other than
                    // cFraud, and int values cast to ECountry without a member. IDP "00" and NDP
                    // "0" stay at their defaults, and CC stays "".
                    return EResult.resNDP_CC_Unavailable;
            }
        }

        /// <summary>
        /// Compares without country rules: nothing is formatted, so separators and prefixes must
        /// already agree. The match is a substring test, Number2 inside Number1, and is not
        /// symmetric: ("+49301234", "301234") matches, but the swapped pair does not. The
        /// empty-number guard covers only two empty numbers, so an empty Number2 matches a
        /// non-empty Number1 unless validation has rejected it.
        /// </summary>
        public static bool ComparePhoneNumbersNoCountry(String Number1, String Number2,
                                                        bool EmptyNumbersDoNotMatch, bool OnlyValidNumbersCanMatch)
        {
            // Same validation rule as ComparePhoneNumbers, with IsValidPhoneNumberNoCountry
            // checking only characters and digit count.
            if (OnlyValidNumbersCanMatch)
            {
                if (!IsValidPhoneNumberNoCountry(Number1, !EmptyNumbersDoNotMatch) ||
                    !IsValidPhoneNumberNoCountry(Number2, !EmptyNumbersDoNotMatch))
                    return false;
            }

            // If both is an empty number, return no match
            if ((EmptyNumbersDoNotMatch) && (Number1 == String.Empty) && (Number2 == String.Empty)) return false;
            // ToLower uses the current culture and Contains compares ordinally; for digit strings
            // the lowering has no effect.
            return Number1.ToLower().Contains(Number2.ToLower());
        }

        /// <summary>
        /// Shorthand for the three-argument overload with AllowReadabilityChars true.
        /// </summary>
        public static bool IsValidPhoneNumberNoCountry(string PhoneNumber, bool AnEmptyNumberIsValid)

        {
            return IsValidPhoneNumberNoCountry(PhoneNumber, true, AnEmptyNumberIsValid);
        }

        public static bool IsValidPhoneNumberNoCountry(string PhoneNumber, bool AllowReadabilityChars, bool AnEmptyNumberIsValid)
        {
            // Trimmed and tested for empty as in IsValidPhoneNumber; a null argument makes Trim
            // throw NullReferenceException.
            PhoneNumber = PhoneNumber.Trim();
            if (PhoneNumber == string.Empty)
            {
                if (AnEmptyNumberIsValid)
                    return true;
                else
                    return false;
            }

            // Same character rules as IsValidPhoneNumber, but zeros are not counted and no
            // dialling rule is applied: "000" and "+12" pass here, while IsValidPhoneNumber
            // rejects "000".
            int i = 0;
            int iDigitCount = 0;
            foreach (char ch in PhoneNumber)
            {
                if (((i == 0) && (ch == '+')) || (Char.IsDigit(ch)) || NumberPlan.IsReadabilityChar(ch))
                {
                    i++;

                    if (Char.IsDigit(ch))
                        iDigitCount++;
                }
                else
                {
                    // contains invalid characters
                    return false;
                }
            }

            if (iDigitCount < 2) // precondition for number formatting check, 2 digits are minimum for number format
                return false;
            // Passing means the string has a permitted shape with at least two digits, not that it
            // belongs to any country.
            return true;
        }
    }
}
