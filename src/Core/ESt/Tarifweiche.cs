/*
 * Computes income tax and the marginal rate in percent for a taxable income and an assessment year
 * from 1958 through 2025, using a zoned tariff formula for each year or group of years. A caller
 * invokes Weiche, which fetches the year's parameter set from EStParameterProvider, copies the
 * basic allowance and tariff text into properties, and then dispatches on the year to one private
 * UPTAB method. Each UPTAB method tests the income against ascending zone limits and handles the
 * first zone that matches. For that zone it computes a floored tax amount and an unrounded
 * marginal rate and writes both into the public properties. The results exist only in these
 * properties, so each call overwrites the previous call's values and a caller must read them
 * before calling again.
 */
using System;

namespace KompaktRechner.Core.ESt
{
    /// <summary>
    /// Klasse der Tarifformeln, Formeln aus EStG
    /// </summary>
    public class Tarifweiche
    {
        /// <summary>
        /// Year of the most recent Weiche call, held as a decimal although Weiche receives it as an
        /// int.
        /// </summary>
        public decimal Jahr { get; private set; }
        /// <summary>
        /// Tax from the last call. Every formula floors it to a whole unit, and it is zero for any
        /// income below the year's first zone limit, including zero or negative input.
        /// </summary>
        public decimal Einkommensteuer { get; private set; }
        /// <summary>
        /// Marginal rate in percent from the last call, so 42 means 42 percent. In progressive
        /// zones it is the derivative of the zone's tax polynomial, scaled to percent and left
        /// unrounded, so it can carry many decimals.
        /// </summary>
        public decimal Grenzbelastung { get; private set; }
        /// <summary>
        /// Copied from the year's parameter set. The tariff methods below use their own literal
        /// zone limits and do not read this value.
        /// </summary>
        public decimal Grundfreibetrag { get; private set; }
        /// <summary>
        /// Descriptive text copied unchanged from the year's parameter set.
        /// </summary>
        public string Tarifinfo { get; private set; }

        //*****************************************************************************************
        /// <summary>
        /// Weiche für die Tarifformeln, das zu versteuernde Einkommen (nach § 2 Abs. 5 EStG) 
        /// wird im Parameter zvek übergeben
        /// </summary>
        /// <param name="zvek">zu versteuernde Einkommen</param>
        /// <param name="jahr">Jahr</param>
        //*****************************************************************************************
        public void Weiche(decimal zvek, int jahr)
        {
            // The parameter lookup runs before the year is checked by the switch. For a year
            // outside the switch, whatever the lookup does happens first, and the default branch
            // throws only if the lookup returns normally.
            EStParameter ep = EStParameterProvider.Parameter(jahr);

            // These three properties are set before the formula runs. If the switch then throws,
            // they already describe the new year, while Einkommensteuer and Grenzbelastung still
            // hold the values from the previous call.
            Jahr = jahr;
            Grundfreibetrag = ep.Grundfreibetrag;
            Tarifinfo = ep.Tarifinfo;

            // The cases cover every year from 1958 to 2025 with no gaps. Years that share a tariff
            // share one method: 2025 reuses UPTAB2024, 2010 to 2012 use UPTAB2010, and 1990 to
            // 1995 use UPTAB1990.
            switch (jahr)
            {
                case 2024:
                case 2025:
                    UPTAB2024(zvek);
                    break;

                case 2023:
                    UPTAB2023(zvek);
                    break;

                case 2022:
                    UPTAB2022(zvek);
                    break;

                case 2021:
                    UPTAB2021(zvek);
                    break;

                case 2020:
                    UPTAB2020(zvek);
                    break;

                case 2019:
                    UPTAB2019(zvek);
                    break;

                case 2018:
                    UPTAB2018(zvek);
                    break;

                case 2017:
                    UPTAB2017(zvek);
                    break;

                case 2016:
                    UPTAB2016(zvek);
                    break;

                case 2015:
                    UPTAB2015(zvek);
                    break;

                case 2014:
                    UPTAB2014(zvek);
                    break;

                case 2013:
                    UPTAB2013(zvek);
                    break;

                case 2010:
                case 2011:
                case 2012:
                    UPTAB2010(zvek);
                    break;

                case 2009:
                    UPTAB2009(zvek);
                    break;

                case 2007:
                case 2008:
                    UPTAB2007(zvek);
                    break;

                case 2005:
                case 2006:
                    UPTAB2005(zvek);
                    break;

                case 2004:
                    UPTAB2004(zvek);
                    break;

                case 2002:
                case 2003:
                    UPTAB2002(zvek);
                    break;

                case 2001:
                    UPTAB2001(zvek);
                    break;

                case 2000:
                    UPTAB2000(zvek);
                    break;

                case 1999:
                    UPTAB1999(zvek);
                    break;

                case 1998:
                    UPTAB1998(zvek);
                    break;

                case 1996:
                case 1997:
                    UPTAB1996(zvek);
                    break;

                case 1990:
                case 1991:
                case 1992:
                case 1993:
                case 1994:
                case 1995:
                    UPTAB1990(zvek);
                    break;

                case 1988:
                case 1989:
                    UPTAB1988(zvek);
                    break;

                case 1986:
                case 1987:
                    UPTAB1986(zvek);
                    break;
                                
                case 1981:
                case 1982:
                case 1983:
                case 1984:
                case 1985:
                    UPTAB1981(zvek);
                    break;

                case 1979:
                case 1980:
                    UPTAB1979(zvek);
                    break;

                case 1978:
                    UPTAB1978(zvek);
                    break;

                case 1975:
                case 1976:
                case 1977:
                    UPTAB1975(zvek);
                    break;

                case 1965:
                case 1966:
                case 1967:
                case 1968:
                case 1969:
                case 1970:
                case 1971:
                case 1972:
                case 1973:
                case 1974:
                    UPTAB1965(zvek);
                    break;

                case 1958:
                case 1959:
                case 1960:
                case 1961:
                case 1962:
                case 1963:
                case 1964:
                    UPTAB1958(zvek);
                    break;

                // Only a year before 1958 or after 2025 reaches this branch, which raises
                // ArgumentOutOfRangeException naming jahr.
                default:
                    throw new ArgumentOutOfRangeException(nameof(jahr), "Fehler: Ungültiges Jahr " + jahr.ToString());
            }
        }

        /*
         * ab hier Tarifformeln 
         */

        private void UPTAB2024(decimal x)
        {
            // Five zones: zero, two quadratic progression zones, a flat 42 percent zone and a 45
            // percent zone. Each test uses < against the zone's upper limit, so an income exactly
            // at a limit belongs to the next zone; 11785 is taxed in the first progression zone
            // and 17006 in the second.
            if (x < 11785)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 17006)
            {
                // y is the income above the zone's offset, in units of 10000. The offset 11784 is
                // one below the zone's first value, so y is at least 0.0001 inside the zone.
                decimal y = (x - 11784) / 10000;
                // Truncates y to six decimals, which only matters for fractional income. For
                // example, x = 15000.123 gives y = 0.3216123, which becomes 0.321612.
                y = Math.Floor(y * 1000000) / 1000000;
                // These lines evaluate (954.8 * y + 1400) * y in Horner form and floor the
                // product. For x = 15000: y = 0.3216, the bracket is 1707.06368, times y gives
                // 548.99, and the tax is 548.
                decimal est = y * 954.8M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                // The tax's derivative with respect to income is (2 * 954.8 * y + 1400) / 10000;
                // multiplying by 100 for percent gives this expression. For x = 15000 it yields
                // 20.14, and it starts at about 14 at the zone's lower end.
                Grenzbelastung = (1909.6M * y + 1400) / 100;
                return;
            }
            if (x < 66761)
            {
                // The second zone uses its own offset and coefficients and adds the constant
                // 991.21 after the quadratic part.
                decimal y = (x - 17005) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 181.19M;
                est = est + 2397;
                est = est * y;
                // Worked example x = 20000: y = 0.2995 and (181.19 * y + 2397) * y = 734.15.
                // Adding 991.21 gives 1725.36, so the tax is 1725, and the marginal rate is
                // (362.38 * 0.2995 + 2397) / 100 = 25.06.
                Einkommensteuer = Math.Floor(est + 991.21M);
                Grenzbelastung = (362.38M * y + 2397) / 100;
                return;
            }
            if (x < 277826)
            {
                // Linear zone: 42 percent of income minus a fixed deduction, floored. For x =
                // 100000 this is 42000 - 10636.31 = 31363.69, so the tax is 31363.
                Einkommensteuer = Math.Floor(x * 42 / 100 - 10636.31M);
                Grenzbelastung = 42;
                return;
            }
            // Top zone for every income from 277826 up. For x = 300000 this is 135000 - 18971.06 =
            // 116028.94, so the tax is 116028.
            Einkommensteuer = Math.Floor(x * 45 / 100 - 18971.06M);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same five zones, truncation and Horner evaluation as UPTAB2024, with this year's limits
        /// and coefficients. In each progression zone the marginal-rate coefficient is twice the
        /// tax coefficient, for example 2 * 979.18 = 1958.36.
        /// </summary>
        private void UPTAB2023(decimal x)
        {
            if (x < 10909)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 16000)
            {
                // The offset 10908 is one below the zero-zone limit 10909, so the first taxed
                // income gives y = 0.0001.
                decimal y = (x - 10908) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 979.18M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1958.36M * y + 1400) / 100;
                return;
            }
            if (x < 62810)
            {
                decimal y = (x - 15999) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 192.59M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 966.53M);
                Grenzbelastung = (385.18M * y + 2397) / 100;
                return;
            }
            if (x < 277826)
            {
                // For x = 100000 the 42 percent zone yields 42000 - 9972.98 = 32027.02, so the tax
                // is 32027.
                Einkommensteuer = Math.Floor(x * 42 / 100 - 9972.98M);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 18307.73M);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same structure as UPTAB2024 with this year's limits 10348, 14927, 58597 and 277826. The
        /// second zone adds 869.32 after its quadratic part.
        /// </summary>
        private void UPTAB2022(decimal x)
        {
            if (x < 10348)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 14927)
            {
                // y is cut to six decimals as in the later years; for a whole-unit income the
                // division already leaves at most four decimals, so the cut changes nothing.
                decimal y = (x - 10347) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 1088.67M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (2177.34M * y + 1400) / 100;
                return;
            }
            if (x < 58597)
            {
                decimal y = (x - 14926) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 206.43M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 869.32M);
                Grenzbelastung = (412.86M * y + 2397) / 100;
                return;
            }
            if (x < 277826)
            {
                Einkommensteuer = Math.Floor(x * 42 / 100 - 9336.45M);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 17671.2M);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same structure as UPTAB2024. Here the 45 percent zone starts at 274613 instead of
        /// 277826.
        /// </summary>
        private void UPTAB2021(decimal x)
        {
            if (x < 9745)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 14754)
            {
                decimal y = (x - 9744) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 995.21M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1990.42M * y + 1400) / 100;
                return;
            }
            // Second progression zone from 14754 up to 57918.99; its marginal rate runs from about
            // 23.97 upward as y grows.
            if (x < 57919)
            {
                decimal y = (x - 14753) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 208.85M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 950.96M);
                Grenzbelastung = (417.7M * y + 2397) / 100;
                return;
            }
            if (x < 274613)
            {
                Einkommensteuer = Math.Floor(x * 42 / 100 - 9136.63M);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 17374.99M);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same structure as UPTAB2024 with this year's limits: zero below 9409 and 45 percent from
        /// 270501.
        /// </summary>
        private void UPTAB2020(decimal x)
        {
            if (x < 9409)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 14533)
            {
                decimal y = (x - 9408) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 972.87M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1945.74M * y + 1400) / 100;
                return;
            }
            if (x < 57052)
            {
                decimal y = (x - 14532) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 212.02M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 972.79M);
                Grenzbelastung = (424.04M * y + 2397) / 100;
                return;
            }
            if (x < 270501)
            {
                // For x = 100000 this zone yields 42000 - 8963.74 = 33036.26, so the tax is 33036.
                Einkommensteuer = Math.Floor(x * 42 / 100 - 8963.74M);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 17078.74M);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same structure as UPTAB2024 with this year's limits: zero below 9169, progression up to
        /// 55960.99, and 42 percent up to 265326.99.
        /// </summary>
        private void UPTAB2019(decimal x)
        {
            if (x < 9169)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 14255)
            {
                decimal y = (x - 9168) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 980.14M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1960.28M * y + 1400) / 100;
                return;
            }
            if (x < 55961)
            {
                decimal y = (x - 14254) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 216.16M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 965.58M);
                Grenzbelastung = (432.32M * y + 2397) / 100;
                return;
            }
            if (x < 265327)
            {
                // For x = 100000 this zone yields 42000 - 8780.9 = 33219.1, so the tax is 33219.
                Einkommensteuer = Math.Floor(x * 42 / 100 - 8780.9M);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 16740.68M);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same structure as UPTAB2024 with this year's limits 9001, 13997, 54950 and 260533 and
        /// its own coefficients.
        /// </summary>
        private void UPTAB2018(decimal x)
        {
            if (x < 9001)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 13997)
            {
                decimal y = (x - 9000) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 997.8M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1995.6M * y + 1400) / 100;
                return;
            }
            if (x < 54950)
            {
                // The second-zone offset 13996 is one below the zone's first value 13997, which
                // keeps y positive inside the zone.
                decimal y = (x - 13996) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 220.13M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 948.49M);
                Grenzbelastung = (440.26M * y + 2397) / 100;
                return;
            }
            if (x < 260533)
            {
                Einkommensteuer = Math.Floor(x * 42 / 100 - 8621.75M);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 16437.7M);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same structure as UPTAB2024 with this year's limits 8821, 13770, 54058 and 256304.
        /// </summary>
        private void UPTAB2017(decimal x)
        {
            if (x < 8821)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 13770)
            {
                decimal y = (x - 8820) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 1007.27M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (2014.54M * y + 1400) / 100;
                return;
            }
            if (x < 54058)
            {
                decimal y = (x - 13769) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 223.76M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 939.57M);
                Grenzbelastung = (447.52M * y + 2397) / 100;
                return;
            }
            if (x < 256304)
            {
                Einkommensteuer = Math.Floor(x * 42 / 100 - 8475.44M);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 16164.53M);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same structure as UPTAB2024 with this year's limits 8653, 13670, 53666 and 254447.
        /// </summary>
        private void UPTAB2016(decimal x)
        {
            if (x < 8653)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 13670)
            {
                decimal y = (x - 8652) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 993.62M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1987.24M * y + 1400) / 100;
                return;
            }
            if (x < 53666)
            {
                decimal y = (x - 13669) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 225.4M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 952.48M);
                Grenzbelastung = (450.8M * y + 2397) / 100;
                return;
            }
            if (x < 254447)
            {
                Einkommensteuer = Math.Floor(x * 42 / 100 - 8394.14M);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 16027.52M);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same structure as UPTAB2024 with this year's limits 8473, 13470, 52882 and 250731. The
        /// deductions in the linear zones carry cents (8261.29 and 15783.19).
        /// </summary>
        private void UPTAB2015(decimal x)
        {
            if (x < 8473)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 13470)
            {
                decimal y = (x - 8472) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 997.6M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1995.2M * y + 1400) / 100;
                return;
            }
            if (x < 52882)
            {
                decimal y = (x - 13469) / 10000;
                y = Math.Floor(y * 1000000) / 1000000;
                decimal est = y * 228.74M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 948.68M);
                Grenzbelastung = (457.48M * y + 2397) / 100;
                return;
            }
            if (x < 250731)
            {
                Einkommensteuer = Math.Floor(x * 42 / 100 - 8261.29M);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 15783.19M);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// From this method back to UPTAB2005, y is built differently. Math.Floor is applied to the
        /// income difference before dividing, so fractional income is first cut to whole units and
        /// y has at most four decimals. Deductions and constants are whole numbers.
        /// </summary>
        private void UPTAB2014(decimal x)
        {
            if (x < 8355)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 13470)
            {
                // Example x = 9000.9: 9000.9 - 8354 = 646.9, floored to 646, so y = 0.0646. Then
                // (974.58 * y + 1400) * y = 94.51, the tax is 94, and the marginal rate is
                // (1949.16 * 0.0646 + 1400) / 100 = 15.26.
                decimal y = Math.Floor(x - 8354) / 10000;
                decimal est = y * 974.58M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1949.16M * y + 1400) / 100;
                return;
            }
            if (x < 52882)
            {
                // The second zone shares its limits and quadratic coefficients with UPTAB2013 and
                // UPTAB2010. Only the added constant differs: 971 here, against 1014 and 1038
                // there.
                decimal y = Math.Floor(x - 13469) / 10000;
                decimal est = y * 228.74M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 971);
                Grenzbelastung = (457.48M * y + 2397) / 100;
                return;
            }
            if (x < 250731)
            {
                // For x = 100000 this zone yields 42000 - 8239 = 33761.
                Einkommensteuer = Math.Floor(x * 42 / 100 - 8239);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 15761);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same as UPTAB2014 except for the zero limit 8131, the first-zone coefficients 933.7 and
        /// 1867.4, and the constants 1014, 8196 and 15718.
        /// </summary>
        private void UPTAB2013(decimal x)
        {
            if (x < 8131)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 13470)
            {
                // Flooring the difference makes x = 8130.99 fall into the zero zone and x = 8131.5
                // give y = floor(1.5) / 10000 = 0.0001.
                decimal y = Math.Floor(x - 8130) / 10000;
                decimal est = y * 933.7M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1867.4M * y + 1400) / 100;
                return;
            }
            if (x < 52882)
            {
                decimal y = Math.Floor(x - 13469) / 10000;
                decimal est = y * 228.74M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 1014);
                Grenzbelastung = (457.48M * y + 2397) / 100;
                return;
            }
            if (x < 250731)
            {
                Einkommensteuer = Math.Floor(x * 42 / 100 - 8196);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 15718);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Used for 2010, 2011 and 2012. The zones match UPTAB2013, with the zero limit 8005 and
        /// the first-zone coefficient 912.17.
        /// </summary>
        private void UPTAB2010(decimal x)
        {
            if (x < 8005)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 13470)
            {
                decimal y = Math.Floor(x - 8004) / 10000;
                decimal est = y * 912.17M;
                est = est + 1400;
                Einkommensteuer = (Math.Floor(est * y));
                Grenzbelastung = ((1824.34M * y + 1400) / 100);
                return;
            }
            if (x < 52882)
            {
                // Example x = 40000: y = 26531 / 10000 = 2.6531 and (228.74 * y + 2397) * y =
                // 7969.57. Adding 1038 gives 9007.57, so the tax is 9007, and the marginal rate is
                // (457.48 * 2.6531 + 2397) / 100 = 36.11.
                decimal y = (Math.Floor(x - 13469) / 10000);
                decimal est = y * 228.74M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = (Math.Floor(est + 1038));
                Grenzbelastung = (457.48M * y + 2397) / 100;
                return;
            }
            if (x < 250731)
            {
                // For x = 100000 this zone yields 42000 - 8172 = 33828.
                Einkommensteuer = (Math.Floor(x * 42 / 100 - 8172));
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = (Math.Floor(x * 45 / 100 - 15694));
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Same construction as UPTAB2010. Every zone limit is shifted down by 330, to 13140, 52552
        /// and 250401, except the zero limit 7835, and the first-zone coefficient is 939.68.
        /// </summary>
        private void UPTAB2009(decimal x)
        {
            if (x < 7835)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 13140)
            {
                decimal y = Math.Floor(x - 7834) / 10000;
                decimal est = y * 939.68M;
                est = est + 1400;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1879.36M * y + 1400) / 100;
                return;
            }
            if (x < 52552)
            {
                decimal y = Math.Floor(x - 13139) / 10000;
                decimal est = y * 228.74M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 1007);
                Grenzbelastung = (457.48M * y + 2397) / 100;
                return;
            }
            if (x < 250401)
            {
                // For x = 100000 this zone yields 42000 - 8064 = 33936.
                Einkommensteuer = Math.Floor(x * 42 / 100 - 8064);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 15576);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Used for 2007 and 2008. The first progression zone uses the linear term 1500 instead of
        /// 1400. Incomes up to 250000 stay in the 42 percent zone, and 45 percent starts at 250001.
        /// </summary>
        private void UPTAB2007(decimal x)
        {
            if (x < 7665)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 12740)
            {
                // The offset 7664 is one below the zero limit 7665, so y begins at 0.0001.
                decimal y = Math.Floor(x - 7664) / 10000;
                decimal est = y * 883.74M;
                est = est + 1500;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1767.48M * y + 1500) / 100;
                return;
            }
            if (x < 52152)
            {
                decimal y = Math.Floor(x - 12739) / 10000;
                decimal est = y * 228.74M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 989);
                Grenzbelastung = (457.48M * y + 2397) / 100;
                return;
            }
            if (x < 250001)
            {
                // For x = 100000 this zone yields 42000 - 7914 = 34086.
                Einkommensteuer = Math.Floor(x * 42 / 100 - 7914);
                Grenzbelastung = 42;
                return;
            }
            Einkommensteuer = Math.Floor(x * 45 / 100 - 15414);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Used for 2005 and 2006. The first three zones are identical to UPTAB2007, but there is
        /// no 45 percent zone: every income from 52152 up is taxed at 42 percent.
        /// </summary>
        private void UPTAB2005(decimal x)
        {
            if (x < 7665)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 12740)
            {
                decimal y = Math.Floor(x - 7664) / 10000;
                decimal est = y * 883.74M;
                est = est + 1500;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1767.48M * y + 1500) / 100;
                return;
            }
            if (x < 52152)
            {
                decimal y = Math.Floor(x - 12739) / 10000;
                decimal est = y * 228.74M;
                est = est + 2397;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 989);
                Grenzbelastung = (457.48M * y + 2397) / 100;
                return;
            }
            // Because there is no upper zone, x = 300000 gives 126000 - 7914 = 118086 here, while
            // UPTAB2007 gives 135000 - 15414 = 119586 for the same income.
            Einkommensteuer = Math.Floor(x * 42 / 100 - 7914);
            Grenzbelastung = 42;
        }

        /// <summary>
        /// Same zone limits as UPTAB2005, with different coefficients: 793.1 and 1600 in the first
        /// progression zone, 265.78 and 2405 in the second. From 52152 up a single 45 percent zone
        /// applies.
        /// </summary>
        private void UPTAB2004(decimal x)
        {
            if (x < 7665)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 12740)
            {
                decimal y = Math.Floor(x - 7664) / 10000;
                decimal est = y * 793.1M;
                est = est + 1600;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1586.2M * y + 1600) / 100;
                return;
            }
            if (x < 52152)
            {
                decimal y = Math.Floor(x - 12739) / 10000;
                decimal est = y * 265.78M;
                est = est + 2405;
                est = est * y;
                Einkommensteuer = Math.Floor(est + 1016);
                Grenzbelastung = (531.56M * y + 2405) / 100;
                return;
            }
            // For x = 100000 this zone yields 45000 - 8845 = 36155.
            Einkommensteuer = Math.Floor(x * 45 / 100 - 8845);
            Grenzbelastung = 45;
        }

        /// <summary>
        /// Used for 2002 and 2003. The product of y and its coefficient is truncated to three
        /// decimals before the linear term is added. The top rate is 48.5 percent, computed as x *
        /// 485 / 1000.
        /// </summary>
        private void UPTAB2002(decimal x)
        {
            if (x < 7236)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 9252)
            {
                decimal y = Math.Floor(x - 7200) / 10000;
                decimal est = Math.Floor(y * 768.85M * 1000) / 1000;
                est = est + 1990;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (1537.7M * y + 1990) / 100;
                return;
            }
            if (x < 55008)
            {
                // Example x = 30000: y = 20784 / 10000 = 2.0784, and 2.0784 * 278.65 = 579.14616
                // is cut to 579.146. Adding 2300 and multiplying by y gives 5984.017, floored to
                // 5984; adding 432 gives a tax of 6416, and the marginal rate is (557.3 * 2.0784 +
                // 2300) / 100 = 34.58.
                decimal y = Math.Floor(x - 9216) / 10000;
                decimal est = Math.Floor(y * 278.65M * 1000) / 1000;
                est = est + 2300;
                est = est * y;
                // The quadratic part is floored to a whole unit before the constant is added.
                // Since the constant is whole, the final Math.Floor has no further effect.
                est = Math.Floor(est);
                Einkommensteuer = Math.Floor(est + 432);
                Grenzbelastung = (557.3M * y + 2300) / 100;
                return;
            }
            // For x = 100000 this zone yields 48500 - 9872 = 38628.
            Einkommensteuer = Math.Floor(x * 485 / 1000 - 9872);
            Grenzbelastung = 48.5M;
        }

        /// <summary>
        /// Unlike 2002 to 2014, y here comes from the unrounded difference and is truncated to six
        /// decimals, so fractional income still affects y. The zone limits are 14094, 18090 and
        /// 107568, and the top rate is 48.5 percent.
        /// </summary>
        private void UPTAB2001(decimal x)
        {
            if (x < 14094)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 18090)
            {
                // Example x = 15000.5: (15000.5 - 14040) / 10000 = 0.09605, which has fewer than
                // six decimals and is kept.
                decimal y = Math.Floor((x - 14040) / 10000 * 1000000) / 1000000;
                decimal est = Math.Floor(y * 387.89M * 1000) / 1000;
                est = est + 1990;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (775.78M * y + 1990) / 100;
                return;
            }
            if (x < 107568)
            {
                decimal y = Math.Floor((x - 18036) / 10000 * 1000000) / 1000000;
                decimal est = Math.Floor(y * 142.49M * 1000) / 1000;
                est = est + 2300;
                est = est * y;
                est = Math.Floor(est);
                Einkommensteuer = Math.Floor(est + 857);
                Grenzbelastung = (284.98M * y + 2300) / 100;
                return;
            }
            // For x = 200000 this zone yields 97000 - 19299 = 77701.
            Einkommensteuer = Math.Floor(x * 485 / 1000 - 19299);
            Grenzbelastung = 48.5M;
        }

        /// <summary>
        /// Same construction as UPTAB2001, but y is truncated to five decimals instead of six. The
        /// top rate is 51 percent from 114696.
        /// </summary>
        private void UPTAB2000(decimal x)
        {
            if (x < 13500)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 17496)
            {
                // Five-decimal truncation: x = 15000.37 gives 0.155437, which is cut to 0.15543.
                decimal y = Math.Floor((x - 13446) / 10000 * 100000) / 100000;
                decimal est = Math.Floor(y * 262.76M * 1000) / 1000;
                est = est + 2290;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (525.52M * y + 2290) / 100;
                return;
            }
            if (x < 114696)
            {
                decimal y = Math.Floor((x - 17442) / 10000 * 100000) / 100000;
                decimal est = Math.Floor(y * 133.74M * 1000) / 1000;
                est = est + 2500;
                est = est * y;
                est = Math.Floor(est);
                Einkommensteuer = Math.Floor(est + 957);
                Grenzbelastung = (267.48M * y + 2500) / 100;
                return;
            }
            // For x = 200000 this zone yields 102000 - 20575 = 81425.
            Einkommensteuer = Math.Floor(x * 51 / 100 - 20575);
            Grenzbelastung = 51;
        }

        /// <summary>
        /// Three quadratic zones precede the 53 percent zone. Each computes y to five decimals,
        /// truncates the coefficient product to three decimals, and floors the quadratic part
        /// before adding its own constant.
        /// </summary>
        private void UPTAB1999(decimal x)
        {
            if (x < 13068)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 17064)
            {
                decimal y = Math.Floor((x - 13014) / 10000 * 100000) / 100000;
                decimal est = Math.Floor(y * 350.35M * 1000) / 1000;
                est = est + 2390;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (700.7M * y + 2390) / 100;
                return;
            }
            if (x < 66366)
            {
                decimal y = Math.Floor((x - 17010) / 10000 * 100000) / 100000;
                decimal est = Math.Floor(y * 101.31M * 1000) / 1000;
                est = est + 2670;
                est = est * y;
                est = Math.Floor(est);
                Einkommensteuer = Math.Floor(est + 1011);
                Grenzbelastung = (202.62M * y + 2670) / 100;
                return;
            }
            if (x < 120042)
            {
                // The third quadratic zone, from 66366 up to 120041.99, has its own offset 66312
                // and adds 16637.
                decimal y = Math.Floor((x - 66312) / 10000 * 100000) / 100000;
                decimal est = Math.Floor(y * 151.93M * 1000) / 1000;
                est = est + 3669;
                est = est * y;
                est = Math.Floor(est);
                Einkommensteuer = Math.Floor(est + 16637);
                Grenzbelastung = (303.86M * y + 3669) / 100;
                return;
            }
            // For x = 200000 this zone yields 106000 - 22886 = 83114.
            Einkommensteuer = Math.Floor(x * 53 / 100 - 22886);
            Grenzbelastung = 53;
        }

        /// <summary>
        /// Two quadratic zones, switching at 58644, precede the 53 percent zone from 120042. The
        /// rounding steps are the same as in UPTAB1999.
        /// </summary>
        private void UPTAB1998(decimal x)
        {
            if (x < 12366)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 58644)
            {
                // In this first quadratic zone the constant term is zero: the tax is (91.19 * y +
                // 2590) * y, floored.
                decimal y = Math.Floor((x - 12312) / 10000 * 100000) / 100000;
                decimal est = Math.Floor(y * 91.19M * 1000) / 1000;
                est = est + 2590;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (182.38M * y + 2590) / 100;
                return;
            }
            if (x < 120042)
            {
                decimal y = Math.Floor((x - 58590) / 10000 * 100000) / 100000;
                decimal est = Math.Floor(y * 151.96M * 1000) / 1000;
                est = est + 3434;
                est = est * y;
                est = Math.Floor(est);
                Einkommensteuer = Math.Floor(est + 13938);
                Grenzbelastung = (303.92M * y + 3434) / 100;
                return;
            }
            // For x = 200000 this zone yields 106000 - 22843 = 83157.
            Einkommensteuer = Math.Floor(x * 53 / 100 - 22843);
            Grenzbelastung = 53;
        }

        /// <summary>
        /// Used for 1996 and 1997. Same structure as UPTAB1998 with limits 12096, 55728 and 120042.
        /// </summary>
        private void UPTAB1996(decimal x)
        {
            if (x < 12096)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (x < 55728)
            {
                decimal y = Math.Floor((x - 12042) / 10000 * 100000) / 100000;
                decimal est = Math.Floor(y * 86.63M * 1000) / 1000;
                est = est + 2590;
                Einkommensteuer = Math.Floor(est * y);
                Grenzbelastung = (173.26M * y + 2590) / 100;
                return;
            }
            if (x < 120042)
            {
                decimal y = Math.Floor((x - 55674) / 10000 * 100000) / 100000;
                decimal est = Math.Floor(y * 151.91M * 1000) / 1000;
                est = est + 3346;
                est = est * y;
                est = Math.Floor(est);
                Einkommensteuer = Math.Floor(est + 12949);
                Grenzbelastung = (303.82M * y + 3346) / 100;
                return;
            }
            // For x = 200000 this zone yields 106000 - 22842 = 83158.
            Einkommensteuer = Math.Floor(x * 53 / 100 - 22842);
            Grenzbelastung = 53;
        }

        /// <summary>
        /// Used for 1990 to 1995. The income is first cut to one decimal into zx, and every test
        /// and formula uses zx. The zones are zero, a linear 19 percent zone, one quadratic zone
        /// and 53 percent.
        /// </summary>
        private void UPTAB1990(decimal x)
        {
            // Truncation, not rounding: 10000.37 becomes 10000.3 and 10000.99 becomes 10000.9.
            decimal zx = Math.Floor(x * 10) / 10;

            if (zx < 5617)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (zx < 8154)
            {
                // Linear zone with a fixed deduction. For zx = 8000 this gives 1520 - 1067 = 453.
                Einkommensteuer = Math.Floor(zx * 19 / 100 - 1067);
                Grenzbelastung = 19;
                return;
            }
            if (zx < 120042)
            {
                // y is rounded up to five decimals with Math.Ceiling. Each following product is
                // truncated to three decimals.
                decimal y = Math.Ceiling((zx - 8100) / 10000 * 100000) / 100000;
                decimal est = Math.Floor(y * 151.94M * 1000) / 1000;
                est = est + 1900;
                // Example x = 10000.37: zx = 10000.3 and y = 0.19003. Then 0.19003 * 151.94 is cut
                // to 28.873, plus 1900 gives 1928.873, and times y is cut to 366.543. Adding 472
                // gives a tax of 838, and the marginal rate is (303.88 * 0.19003 + 1900) / 100 =
                // 19.58.
                est = Math.Floor(est * y * 1000) / 1000;
                Einkommensteuer = Math.Floor(est + 472);
                Grenzbelastung = (303.88M * y + 1900) / 100;
                return;
            }
            // For zx = 200000 this zone yields 106000 - 22842 = 83158.
            Einkommensteuer = Math.Floor(zx * 53 / 100 - 22842);
            Grenzbelastung = 53;
        }

        /// <summary>
        /// Used for 1988 and 1989. Zones are zero below 4753, linear 22 percent, a quartic zone up
        /// to 80027.9, a quadratic zone up to 130031.9, and 56 percent above.
        /// </summary>
        private void UPTAB1988(decimal x)
        {
            decimal zx = Math.Floor(x * 10) / 10;

            if (zx < 4753)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (zx < 18036)
            {
                Einkommensteuer = Math.Floor(zx * 22 / 100 - 1045);
                Grenzbelastung = 22;
                return;
            }
            if (zx < 80028)
            {
                // y is rounded up to five decimals from the truncated zx.
                decimal x2 = Math.Ceiling((zx - 17982) / 10000 * 100000) / 100000;
                // These lines evaluate (((0.34 * y - 21.58) * y + 392) * y + 2200) * y in Horner
                // form. Each product is truncated to three decimals before the next term is added,
                // and the constant 2911 is added last.
                decimal zest = Math.Floor(x2 * 0.34M * 1000) / 1000;
                zest = zest - 21.58M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 392;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 2200;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 2911);
                // Derivative of the quartic in percent: 4 * 0.34 = 1.36, 3 * 21.58 = 64.74 and 2 *
                // 392 = 784, over the linear coefficient 2200.
                Grenzbelastung = (1.36M * x2 * x2 * x2 - 64.74M * x2 * x2 + 784M * x2 + 2200) / 100;
                return;
            }
            if (zx < 130032)
            {
                // The second progression zone is quadratic, (70 * y + 4900) * y + 26974. Its
                // marginal rate uses 2 * 70 = 140.
                decimal x2 = Math.Ceiling((zx - 79974) / 10000 * 100000) / 100000;
                decimal zest = Math.Floor(x2 * 70M * 1000) / 1000;
                zest = zest + 4900;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 26974);
                Grenzbelastung = (140 * x2 + 4900) / 100;
                return;
            }
            // For zx = 200000 this zone yields 112000 - 19561 = 92439.
            Einkommensteuer = Math.Floor(zx * 56 / 100 - 19561);
            Grenzbelastung = 56;
        }

        /// <summary>
        /// Used for 1986 and 1987. The layout matches UPTAB1988: zero below 4537, then 22 percent,
        /// quartic, quadratic and 56 percent zones at the same upper limits 18036, 80028 and
        /// 130032.
        /// </summary>
        private void UPTAB1986(decimal x)
        {
            decimal zx = Math.Floor(x * 10) / 10;

            if (zx < 4537)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (zx < 18036)
            {
                // For zx = 10000 this gives 2200 - 998 = 1202.
                Einkommensteuer = Math.Floor(zx * 22 / 100 - 998);
                Grenzbelastung = 22;
                return;
            }
            if (zx < 80028)
            {
                decimal x2 = Math.Ceiling((zx - 18000) / 10000 * 100000) / 100000;
                // The Horner chain (((2.1 * y - 56.02) * y + 600) * y + 2200) * y truncates each
                // product to three decimals. Its derivative coefficients below are 8.4, 168.06 and
                // 1200.
                decimal zest = Math.Floor(x2 * 2.1M * 1000) / 1000;
                zest = zest - 56.02M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 600;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 2200;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 2962);
                Grenzbelastung = (8.4M * x2 * x2 * x2 - 168.06M * x2 * x2 + 1200M * x2 + 2200) / 100;
                return;
            }
            if (zx < 130032)
            {
                // The quadratic zone offset 80000 is 28 below the zone's lower limit, so the first
                // income in the zone gives y = 0.0028.
                decimal x2 = Math.Ceiling((zx - 80000) / 10000 * 100000) / 100000;
                decimal zest = Math.Floor(x2 * 42M * 1000) / 1000;
                zest = zest + 5180;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 29417);
                Grenzbelastung = (84M * x2 + 5180) / 100;
                return;
            }
            // For zx = 200000 this zone yields 112000 - 16433 = 95567.
            Einkommensteuer = Math.Floor(zx * 56 / 100 - 16433);
            Grenzbelastung = 56;
        }

        /// <summary>
        /// Used for 1981 to 1985. Zones are zero below 4213, 22 percent below 18001, a quartic zone
        /// below 60000, another quartic zone below 130000, and 56 percent above.
        /// </summary>
        private void UPTAB1981(decimal x)
        {
            decimal zx = Math.Floor(x * 10) / 10;

            if (zx < 4213)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (zx < 18001)
            {
                // For zx = 10000 this gives 2200 - 926 = 1274.
                Einkommensteuer = Math.Floor(zx * 22 / 100 - 926);
                Grenzbelastung = 22;
                return;
            }
            if (zx < 60000)
            {
                // Decimal.Ceiling rounds y up to five decimals, the same operation Math.Ceiling
                // performs elsewhere.
                decimal x2 = Decimal.Ceiling((zx - 18000) / 10000 * 100000) / 100000;
                decimal zest = Math.Floor(x2 * 3.05M * 1000) / 1000;
                zest = zest - 73.76M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 695;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 2200;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 3034);
                Grenzbelastung = (12.2M * x2 * x2 * x2 - 221.28M * x2 * x2 + 1390M * x2 + 2200) / 100;
                return;
            }
            if (zx < 130000)
            {
                decimal x2 = Math.Ceiling((zx - 60000) / 10000 * 100000) / 100000;
                // The second quartic zone starts from its own offset 60000 with the chain (((0.09
                // * y - 5.45) * y + 88.13) * y + 5040) * y + 20018. Its derivative coefficients
                // are 0.36, 16.35 and 176.26.
                decimal zest = Math.Floor(x2 * 0.09M * 1000) / 1000;
                zest = zest - 5.45M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 88.13M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 5040;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 20018);
                Grenzbelastung = (36M / 100 * x2 * x2 * x2 - 16.35M * x2 * x2 + 176.26M * x2 + 5040) / 100;
                return;
            }
            // For zx = 200000 this zone yields 112000 - 14837 = 97163.
            Einkommensteuer = Math.Floor(zx * 56 / 100 - 14837);
            Grenzbelastung = 56;
        }

        /// <summary>
        /// Used for 1979 and 1980. The limits 16000.5 and 129995.5 are compared with the
        /// one-decimal zx: zx = 16000.4 is still in the 22 percent zone, and zx = 129995.5 is in
        /// the last quartic zone.
        /// </summary>
        private void UPTAB1979(decimal x)
        {
            decimal zx = Math.Floor(x * 10) / 10;

            if (zx < 3691)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (zx < 16000.5M)
            {
                // For zx = 10000 this gives 2200 - 812 = 1388.
                Einkommensteuer = Math.Floor(22M / 100 * zx - 812);
                Grenzbelastung = 22;
                return;
            }
            if (zx < 48000)
            {
                // The first quartic zone's derivative coefficients are 4 * 10.86 = 43.44, 3 *
                // 154.42 = 463.26 and 2 * 925 = 1850.
                decimal x2 = Math.Ceiling((zx - 16000) / 10000 * 100000) / 100000;
                decimal zest = Math.Floor(x2 * 10.86M * 1000) / 1000;
                zest = zest - 154.42M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 925;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 2200;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 2708);
                Grenzbelastung = (43.44M * x2 * x2 * x2 - 463.26M * x2 * x2 + 1850M * x2 + 2200) / 100;
                return;
            }
            // This is the only test in this method that uses <=, so the limit value 129995.5
            // itself still belongs to the quartic zone.
            if (zx <= 129995.5M)
            {
                decimal x2 = Math.Ceiling((zx - 48000) / 10000 * 100000) / 100000;
                decimal zest = Math.Floor(x2 * 1M / 10 * 1000) / 1000;
                zest = zest - 6.07M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 109.95M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 4800;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 15298);
                Grenzbelastung = (4M / 10 * x2 * x2 * x2 - 18.21M * x2 * x2 + 219.9M * x2 + 4800) / 100;
                return;
            }
            // For zx = 200000 this zone yields 112000 - 13644 = 98356.
            Einkommensteuer = Math.Floor(56M / 100 * zx - 13644);
            Grenzbelastung = 56;
        }

        /// <summary>
        /// Every zone test here uses &lt;=, so each limit value belongs to the lower zone. For
        /// example, zx = 3329 gives zero tax, while zx = 3329.1 gives floor(732.402 - 726) = 6.
        /// </summary>
        private void UPTAB1978(decimal x)
        {
            decimal zx = Math.Floor(x * 10) / 10;

            if (zx <= 3329)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (zx <= 16019)
            {
                Einkommensteuer = Math.Floor(22M / 100 * zx - 726);
                Grenzbelastung = 22;
                return;
            }
            if (zx <= 47999)
            {
                // A cubic zone, ((-49.2 * y + 505.3) * y + 3077) * y + 2792, with three-decimal
                // truncation after each product. Its derivative gives -147.6, 1010.6 and 3077.
                decimal x2 = Math.Ceiling((zx - 16000) / 10000 * 100000) / 100000;
                decimal zest = Math.Floor(-49.2M * x2 * 1000) / 1000;
                zest = zest + 505.3M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 3077;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 2792);
                Grenzbelastung = (-147.6M * x2 * x2 + 1010.6M * x2 + 3077) / 100;
                return;
            }
            if (zx <= 130019)
            {
                // This quartic chain matches the upper zone of UPTAB1979 except for the final
                // constant, 16200 instead of 15298.
                decimal x2 = Math.Ceiling((zx - 48000) / 10000 * 100000) / 100000;
                decimal zest = Math.Floor(x2 * 1M / 10 * 1000) / 1000;
                zest = zest - 6.07M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 109.95M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 4800;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 16200);
                Grenzbelastung = (4M / 10 * x2 * x2 * x2 - 18.21M * x2 * x2 + 219.9M * x2 + 4800) / 100;
                return;
            }
            // For zx = 200000 this zone yields 112000 - 12742 = 99258.
            Einkommensteuer = Math.Floor(56M / 100 * zx - 12742);
            Grenzbelastung = 56;
        }

        /// <summary>
        /// Used for 1975 to 1977. Zone limits and coefficients match UPTAB1978, with the zero limit
        /// 3029 and the constants 660, 2858, 16266 and 12676. Unlike the later methods, y is
        /// truncated with Math.Floor rather than rounded up.
        /// </summary>
        private void UPTAB1975(decimal x)
        {
            decimal zx = x;
            zx = Math.Floor(zx * 10) / 10;

            if (zx <= 3029)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (zx <= 16019)
            {
                // For zx = 10000 this gives 2200 - 660 = 1540.
                Einkommensteuer = Math.Floor(22M / 100 * zx - 660);
                Grenzbelastung = 22;
                return;
            }
            if (zx <= 47999)
            {
                decimal x2 = (zx - 16000) / 10000;
                // Truncating y to five decimals means zx = 16000.9 gives y = 0.00009 here, whereas
                // rounding up as in UPTAB1978 would give 0.0001.
                x2 = Math.Floor(x2 * 100000) / 100000;
                decimal zest = Math.Floor(-49.2M * x2 * 1000) / 1000;
                zest = zest + 505.3M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 3077;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                Einkommensteuer = Math.Floor(zest + 2858);
                Grenzbelastung = (-147.6M * x2 * x2 + 1010.6M * x2 + 3077) / 100;
                return;
            }
            if (zx <= 130019)
            {
                decimal x2 = (zx - 48000) / 10000;
                x2 = Math.Floor(x2 * 100000) / 100000;
                decimal zest = Math.Floor(1M / 10 * x2 * 1000) / 1000;
                zest = zest - 6.07M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 109.95M;
                zest = Math.Floor(zest * x2 * 1000) / 1000;
                zest = zest + 4800;
                // The last product is truncated to three decimals in the property itself, then
                // 16266 is added and the sum floored. This yields the same value as the
                // single-line form used in the other methods.
                Einkommensteuer = zest * x2;
                Einkommensteuer = Math.Floor(Einkommensteuer * 1000) / 1000;
                Einkommensteuer = Einkommensteuer + 16266;
                Einkommensteuer = Math.Floor(Einkommensteuer);
                Grenzbelastung = (4M / 10 * x2 * x2 * x2 - 18.21M * x2 * x2 + 219.9M * x2 + 4800) / 100;
                return;
            }
            // For zx = 200000 this zone yields 112000 - 12676 = 99324.
            Einkommensteuer = Math.Floor(56M / 100 * zx - 12676);
            Grenzbelastung = 56;
        }

        /// <summary>
        /// Used for 1965 to 1974. The income is cut to whole units, and y counts thousands above
        /// each zone's offset. Each zone's marginal rate is the derivative of its polynomial,
        /// divided by 10 to turn a per-1000 slope into percent.
        /// </summary>
        private void UPTAB1965(decimal x)
        {
            decimal zxx = Math.Floor(x);

            if (zxx < 1680)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (zxx <= 8009)
            {
                // The 19 percent applies only to the part above 1680. For example, zxx = 5000
                // gives 0.19 * 3320 = 630.8, so the tax is 630.
                Einkommensteuer = Math.Floor(19M / 100 * (zxx - 1680));
                Grenzbelastung = 19;
                return;
            }
            if (zxx <= 29999)
            {
                decimal y = (zxx - 8000) / 1000;
                // Example zxx = 20000: y = 12 and 1201 + 2280 + 1118.016 - 148.608 = 4450.408, so
                // the tax is 4450. The marginal rate is (190 + 15.528 * 12 - 0.258 * 144) / 10 =
                // 33.92.
                Einkommensteuer = Math.Floor(1201M + 190M * y + 7764M / 1000 * y * y - 86M / 1000 * y * y * y);
                // The coefficients are the derivative of the tax polynomial: 15528 / 1000 = 2 *
                // 7.764 and 258 / 1000 = 3 * 0.086.
                Grenzbelastung = (190M + 15528M / 1000 * y - 258M / 1000 * y * y) / 10;
                return;
            }
            if (zxx <= 77999)
            {
                decimal y = (zxx - 30000) / 1000;
                // The zone from 30000 to 77999 restarts y at 30000 and adds the constant 8223.
                Einkommensteuer = Math.Floor(8223M + 407M * y + 182M / 100 * y * y - 12M / 1000 * y * y * y);
                Grenzbelastung = (407M + 364M / 100 * y - 36M / 1000 * y * y) / 10;
                return;
            }
            if (zxx <= 110039)
            {
                decimal y = (zxx - 24000) / 1000;
                Einkommensteuer = Math.Floor(6358M + 382M * y + 1572M / 1000 * y * y - 6M / 1000 * y * y * y);
                Grenzbelastung = (382M + 3144M / 1000 * y - 18M / 1000 * y * y) / 10;
                return;
            }
            // For zxx = 200000 this zone yields 106000 - 11281 = 94719.
            Einkommensteuer = Math.Floor(53M / 100 * zxx - 11281);
            Grenzbelastung = 53;
        }

        /// <summary>
        /// Used for 1958 to 1964. The income is cut to whole units and taxed by a flat 20 percent
        /// zone above 1680, a quadratic zone, a cubic zone and a 53 percent zone.
        /// </summary>
        private void UPTAB1958(decimal x)
        {
            decimal zxx = Math.Floor(x);

            if (zxx < 1680)
            {
                Einkommensteuer = decimal.Zero;
                Grenzbelastung = decimal.Zero;
                return;
            }
            if (zxx <= 8009)
            {
                decimal y = zxx - 1680;
                // For zxx = 5000 this gives 0.2 * 3320 = 664.
                Einkommensteuer = Math.Floor(2M / 10 * y);
                Grenzbelastung = 20;
                return;
            }
            if (zxx <= 23999)
            {
                decimal y = (zxx - 8000) / 1000;
                // Example zxx = 10000: y = 2 and 1264 + 544 + 11.6 = 1819.6, so the tax is 1819.
                // The marginal rate is (5.8 * 2 + 272) / 10 = 28.36.
                Einkommensteuer = Math.Floor(12640M / 10 + 272M * y + 2.9M * y * y);
                Grenzbelastung = (58M / 10 * y + 272) / 10;
                return;
            }
            if (zxx <= 110039)
            {
                decimal y = (zxx - 24000) / 1000;
                // Example zxx = 50000: y = 26 and 6358 + 9932 + 1062.672 - 105.456 = 17247.216, so
                // the tax is 17247. The marginal rate is (382 + 3.144 * 26 - 0.018 * 676) / 10 =
                // 45.16.
                Einkommensteuer = Math.Floor(6358M + 382M * y + 1572M / 1000 * y * y - 6M / 1000 * y * y * y);
                Grenzbelastung = (382M + 3144M / 1000 * y - 18M / 1000 * y * y) / 10;
                return;
            }
            // For zxx = 200000 this zone yields 106000 - 11281 = 94719.
            Einkommensteuer = Math.Floor(53M / 100 * zxx - 11281);
            Grenzbelastung = 53;
        }

    }
}
