/*
 * Checks the tax-class comparison for a married couple. It covers each spouse's monthly tax per
 * class, the four combination totals, the factor F and the cheapest pair. It also checks that
 * changing a spouse's KVZ on an existing object recalculates that spouse's values and F.
 */
using KompaktRechner.Rechner.Lohnsteuerklassenwahl;
using Xunit;

namespace KompaktRechner.Tests
{
    /// <summary>
    /// 2025, monatlich, KVZ 2.5, ohne Kirchensteuer: Ehegatte 1 verdient 3500, Ehegatte 2 2000 Euro.
    /// </summary>
    public class LohnsteuerklassenwahlTests
    {
        /// <summary>
        /// Returns a new input on each call, so the changes in the second test do not carry over.
        /// </summary>
        private static LohnsteuerklassenwahlEingabe Eingabe()
        {
            return new LohnsteuerklassenwahlEingabe
            {
                Bruttolohn1 = 3500m,
                KVZ1 = 2.5m,
                Bruttolohn2 = 2000m,
                KVZ2 = 2.5m
            };
        }

        [Fact]
        public void Paarvergleich_NenntGünstigsteKombinationUndFaktor()
        {
            var wahl = new Lohnsteuerklassenwahl(Eingabe());

            // Jahreslohnsteuer IV: 5172 und 1253 (zvE 32607 und 18090); Splittingtarif auf
            // (32607 + 18090) / 2 = 25348.5 ergibt 2 × 3117 = 6234; F = 6234 / 6425 = 0.970.
            Assert.Equal(0.970m, wahl.F);
            // Per spouse, the order is III, IV, IV with factor, V. The factor entries are the
            // class IV values times F: 431.00 × 0.970 = 418.07 and 104.41 × 0.970 = 101.28.
            Assert.Equal(new[] { 137.83m, 431.00m, 418.07m, 805.00m }, wahl.Steuerbeträge1);
            Assert.Equal(new[] { 0m, 104.41m, 101.28m, 319.66m }, wahl.Steuerbeträge2);
            // The totals run IV/IV (431.00 + 104.41), III/V (137.83 + 319.66), V/III (805.00 + 0)
            // and IV/IV with factor (418.07 + 101.28).
            Assert.Equal(new[] { 535.41m, 457.49m, 805.00m, 519.35m }, wahl.SteuerbeträgeSumme);
            // 457.49 is the smallest total, so III/V wins.
            Assert.Equal(new[] { "StKl III", "StKl V" }, wahl.GünstigsteKombination);
        }

        [Fact]
        public void ZusatzbeitragGesetzt_RechnetNeu()
        {
            var eingabe = Eingabe();
            eingabe.KVZ1 = 0m;
            eingabe.KVZ2 = 0m;
            var wahl = new Lohnsteuerklassenwahl(eingabe);

            wahl.KVZ1 = 2.5m;
            // Setting KVZ1 alone brings spouse 1 back to the value of the full input.
            Assert.Equal(431.00m, wahl.Steuerbeträge1[Lohnsteuerklassenwahl.IV]);
            wahl.KVZ2 = 2.5m;
            Assert.Equal(104.41m, wahl.Steuerbeträge2[Lohnsteuerklassenwahl.IV]);
            // F reaches 0.970 again only once both contribution rates match the full input.
            Assert.Equal(0.970m, wahl.F);
        }
    }
}
