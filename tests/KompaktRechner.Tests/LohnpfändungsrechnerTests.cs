/*
 * Checks the garnishment calculator against the § 850c ZPO table. It covers monthly incomes below,
 * between and above the limits, a weekly income, and an income built from gross pay with overtime
 * and a Christmas bonus. It also checks that an older table taken from the provider is used when
 * passed in. The cases compare the garnishable and protected parts, and where useful the allowance
 * and the excess over the maximum.
 */
using System.Linq;
using KompaktRechner.Core.Pfändung;
using KompaktRechner.Rechner.Lohnpfändung;
using Xunit;

namespace KompaktRechner.Tests
{
    /// <summary>
    /// § 850c ZPO, Tabelle ab 1.7.2025: Sockel 1555.00, Erhöhung 585.23 und 326.04 je weitere
    /// Person, Höchstbetrag 4766.99; Nettolohn auf 10 Euro (Woche 2.50) abgerundet, vom Rest über
    /// dem Freibetrag sind 7/10 pfändbar, 2/10 weniger für die erste und 1/10 für jede weitere
    /// Person.
    /// </summary>
    public class LohnpfändungsrechnerTests
    {
        /// <summary>
        /// lzz indexes the table arrays: 0 month, which is the default here, 1 week, 2 day.
        /// </summary>
        private static Lohnpfändungsrechner Rechner(decimal netto, int personen, int lzz = 0)
        {
            return new Lohnpfändungsrechner(new LohnpfändungEingabe { Arbeitseinkommen = netto, AnzahlPersonen = personen, LZZ = lzz });
        }

        [Fact]
        public void Monatlich_UnterhalbZwischenUndOberhalbDerGrenzen()
        {
            // 1500 is below the 1555 base amount, so nothing is garnishable.
            Assert.Equal(0m, Rechner(1500m, 0).Pfändbar850ZPO);

            var rechner = Rechner(2505.55m, 0);
            // (2500 - 1555) × 7/10.
            Assert.Equal(661.50m, rechner.Pfändbar850ZPO);
            // 2505.55 is rounded down to 2500. The protected part is the 1555 base, the 3/10 not
            // taken of the 945 above it (283.50), and the 5.55 lost to rounding.
            Assert.Equal(1555m + 283.50m + 5.55m, rechner.Unpfändbar850ZPO);

            // Freibetrag 1555 + 585.23 + 326.04 = 2466.27; (2500 - 2466.27) × 4/10.
            rechner = Rechner(2505.55m, 2);
            Assert.Equal(2466.27m, rechner.Freibetrag1);
            Assert.Equal(13.49m, rechner.Pfändbar850ZPO);

            // Höchstens fünf Personen zählen: 1555 + 585.23 + 4 × 326.04 = 3444.39, vom Rest 1/10.
            rechner = Rechner(4700m, 7);
            Assert.Equal(3444.39m, rechner.Freibetrag1);
            Assert.Equal(125.56m, rechner.Pfändbar850ZPO);

            // Über 4766.99 voll pfändbar, darunter (4760 - 2140.23) × 5/10.
            rechner = Rechner(6000m, 1);
            Assert.Equal(1233.01m, rechner.ÜbersteigenderBetrag);
            Assert.Equal(1233.01m + 1309.89m, rechner.Pfändbar850ZPO);
            // The two parts always add back up to the income as entered.
            Assert.Equal(6000m, rechner.Pfändbar850ZPO + rechner.Unpfändbar850ZPO);
        }

        [Fact]
        public void Wöchentlich()
        {
            // (600 - 357.87) × 7/10.
            Assert.Equal(169.49m, Rechner(601m, 0, 1).Pfändbar850ZPO);
        }

        [Fact]
        public void AusBruttolohn_MehrarbeitHalbUndWeihnachtsgeldGedeckelt()
        {
            // With MitBerechnungArbeitseinkommen set, the net income is derived from the gross
            // fields instead of Arbeitseinkommen.
            var rechner = new Lohnpfändungsrechner(new LohnpfändungEingabe
            {
                MitBerechnungArbeitseinkommen = true,
                Bruttolohn = 4400m,
                Mehrarbeitsvergütung = 400m,
                Weihnachtsvergütung = 1000m,
                MaxBruttoEK = 3000m,
                GesetzlicheAbzüge = 1100m
            });

            // Weihnachtsvergütung unpfändbar bis 1500, höchstens 780 (§ 850a Nr. 4 ZPO).
            Assert.Equal(780m, rechner.WeihnachtsvergütungMax);
            // Half the overtime pay (200), the capped Christmas bonus (780) and the legal
            // deductions (1100) come off the gross, leaving 2320. Then (2320 - 1555) × 7/10 =
            // 535.50.
            Assert.Equal(4400m - 200m - 780m - 1100m, rechner.Nettolohn);
            Assert.Equal(535.50m, rechner.Pfändbar850ZPO);
        }

        [Fact]
        public void ÄltereTabelle_NachGültigkeitGewählt()
        {
            // The provider keeps the newest table first, so Last() is the oldest one.
            var tabelle = LpfParameterProvider.Parameter().Last();
            // LZZ 2 selects the daily column of the passed table.
            var rechner = new Lohnpfändungsrechner(new LohnpfändungEingabe { Arbeitseinkommen = 100m, LZZ = 2, Tabelle = tabelle });
            // Tabelle ab 1.7.2019, täglich: (100 - 54.25) × 7/10 = 32.025, dort abgerundet.
            Assert.Equal(32.02m, rechner.Pfändbar850ZPO);
        }
    }
}
