/*
 * Checks the net wage calculator from gross pay to payout and employer cost. It covers
 * contributions per insurance branch, split into employee share, employer share and total, and the
 * east ceilings in 2024. It also covers the transition ranges of 2023 and 2024, the 2022 range
 * that only applies up to its own upper bound, and a pension (Versorgungsbezug) without pension
 * and unemployment insurance. The remaining cases are Saxon care insurance, the reverse search for
 * a target net, rejection of a year without SV parameters and a change of the pay period on an
 * existing object.
 */
using KompaktRechner.Domain;
using KompaktRechner.Rechner.Nettolohn;
using Xunit;

namespace KompaktRechner.Tests
{
    /// <summary>
    /// Erwartete Beiträge aus den Sätzen und Grenzen des Jahres (KVZ als Anteil, 0.025 = 2,5 %),
    /// die Lohnsteuer 2025 aus den Ergebnissen des amtlichen Programmablaufplans.
    /// </summary>
    public class NettolohnrechnerTests
    {
        /// <summary>
        /// These copy the calculator's index constants for reading the arrays. The arrays list
        /// employee share, employer share and total, as the Saxon care values 69, 39 and 108 show.
        /// </summary>
        private const int RV = Nettolohnrechner.RV, AV = Nettolohnrechner.AV, PV = Nettolohnrechner.PV, KV = Nettolohnrechner.KV;
        private const int ANA = Nettolohnrechner.ANA, AGA = Nettolohnrechner.AGA;

        [Fact]
        public void Monatslohn2025_SteuernBeiträgeNettoAuszahlungLohnkosten()
        {
            var rechner = new Nettolohnrechner(new NettolohnEingabe
            {
                Arbeitslohn = 3500m,
                KVZ = 0.025m,
                KinderFBZahl = 1,
                KindergeldZahl = 1
            });

            Assert.Equal(431.00m, rechner.Lohnsteuer);
            Assert.Equal(0m, rechner.Solidaritätszuschlag);
            Assert.Equal(16.73m, rechner.Kirchensteuer);
            // Each line is 3500 times the rate: 9,3 % pension, 1,3 % unemployment, 7,3 % health,
            // 1,25 % additional health, 1,8 % care. Together they are 733.25.
            Assert.Equal(new[] { 325.50m, 325.50m, 651.00m }, rechner.Rentenversicherung);
            Assert.Equal(new[] { 45.50m, 45.50m, 91.00m }, rechner.Arbeitslosenversicherung);
            Assert.Equal(new[] { 255.50m, 255.50m, 511.00m }, rechner.Krankenversicherung);
            Assert.Equal(new[] { 43.75m, 43.75m, 87.50m }, rechner.KVZusatzbeitrag);
            Assert.Equal(new[] { 63.00m, 63.00m, 126.00m }, rechner.Pflegeversicherung);
            Assert.Equal(733.25m, rechner.SozialversicherungGesamt[ANA]);
            // 3500 - 431.00 - 16.73 - 733.25 = 2319.02.
            Assert.Equal(2319.02m, rechner.Nettobetrag);
            Assert.Equal(255m, rechner.Kindergeld);
            Assert.Equal(2574.02m, rechner.Auszahlungsbetrag);
            // Bruttolohn, Arbeitgeberanteil und 0,15 % Insolvenzgeldumlage.
            Assert.Equal(4238.50m, rechner.Lohnkosten);

            // A Zuschlag set on the existing object raises payout and cost by the same 100 and
            // leaves the net unchanged.
            rechner.Zuschlag = 100m;
            Assert.Equal(2674.02m, rechner.Auszahlungsbetrag);
            Assert.Equal(4338.50m, rechner.Lohnkosten);
        }

        [Fact]
        public void OberhalbDerBeitragsbemessungsgrenzenOst2024()
        {
            var rechner = new Nettolohnrechner(new NettolohnEingabe
            {
                Jahr = 2024,
                Arbeitslohn = 9000m,
                KVZ = 0.017m,
                Bundesland = Bundesland.Thüringen
            });

            // 89400 / 12 und 62100 / 12.
            Assert.Equal(7450.00m, rechner.Beitragsbemessungsgrundlage[RV]);
            Assert.Equal(5175.00m, rechner.Beitragsbemessungsgrundlage[KV]);
            // Above the ceilings each rate applies to the ceiling: 7450 × 9,3 % = 692.85. Health
            // and care use 5175 and round half cents up, for example 377.775 to 377.78.
            Assert.Equal(692.85m, rechner.Rentenversicherung[ANA]);
            Assert.Equal(96.85m, rechner.Arbeitslosenversicherung[ANA]);
            Assert.Equal(377.78m, rechner.Krankenversicherung[ANA]);
            Assert.Equal(43.99m, rechner.KVZusatzbeitrag[ANA]);
            Assert.Equal(87.98m, rechner.Pflegeversicherung[ANA]);
            // Plan Januar bis November 2024: zvE 108000 - 1266 - 14245 = 92489, 0.42 x - 10602.13.
            Assert.Equal(2353.58m, rechner.Lohnsteuer);
            Assert.Equal(100.28m, rechner.Solidaritätszuschlag);
            Assert.Equal(188.28m, rechner.Kirchensteuer);
            // 9000 minus 2642.14 taxes and 1299.45 contributions.
            Assert.Equal(5058.41m, rechner.Nettobetrag);
        }

        [Fact]
        public void Übergangsbereich2023Und2024()
        {
            var eingabe = new NettolohnEingabe { Jahr = 2023, Arbeitslohn = 1500m, KVZ = 0.016m };
            var rechner = new Nettolohnrechner(eingabe);

            // F × 520 + (2000 / 1480 - 520 / 1480 × F) × 980 mit F = 0.6922; Arbeitnehmer:
            // 2000 / 1480 × 980 = 1324.32.
            Assert.Equal(1445.93m, rechner.Beitragsbemessungsgrundlage[RV]);
            // 1324.32 × 9,3 % = 123.16. The employer pays the rest of 1445.93 × 18,6 %, which is
            // 145.78.
            Assert.Equal(123.16m, rechner.Rentenversicherung[ANA]);
            Assert.Equal(145.78m, rechner.Rentenversicherung[AGA]);
            Assert.Equal(22.51m, rechner.Pflegeversicherung[ANA]);
            Assert.Equal(270.16m, rechner.SozialversicherungGesamt[ANA]);

            eingabe.Jahr = 2024;
            eingabe.KVZ = 0.017m;
            rechner = new Nettolohnrechner(eingabe);

            // Untere Grenze 538, F = 0.6846; Arbeitnehmer: 2000 / 1462 × 962 = 1316.01.
            Assert.Equal(1441.97m, rechner.Beitragsbemessungsgrundlage[RV]);
            // 1316.01 × 9,3 % = 122.389, rounded to 122.39.
            Assert.Equal(122.39m, rechner.Rentenversicherung[ANA]);
            Assert.Equal(269.13m, rechner.SozialversicherungGesamt[ANA]);
        }

        [Fact]
        public void Gleitzone2022_NurBisZurJeweiligenObergrenze()
        {
            var rechner = new Nettolohnrechner(new NettolohnEingabe { Jahr = 2022, Arbeitslohn = 1800m, KVZ = 0.013m });

            // 1800 lies above the 2022 range, so the full pay is the base: 1800 × 9,3 % = 167.40.
            Assert.Equal(1800m, rechner.Beitragsbemessungsgrundlage[RV]);
            Assert.Equal(167.40m, rechner.Rentenversicherung[ANA]);
        }

        [Fact]
        public void Versorgungsbezug_OhneRVundAV_MitFreibetragFürBetriebsrenten()
        {
            var rechner = new Nettolohnrechner(new NettolohnEingabe
            {
                AlsVersorgungsbezug = true,
                Versorgungsbezug = 2000m,
                VFBBetragErstmonat = 2000m,
                RVGesetzlich = false,
                KVZ = 0.025m
            });

            Assert.Equal(new decimal[3], rechner.Rentenversicherung);
            Assert.Equal(new decimal[3], rechner.Arbeitslosenversicherung);
            // Krankenversicherung voll auf 2000 - 187.25 = 1812.75, Pflege voll auf 2000.
            Assert.Equal(1812.75m, rechner.Beitragsbemessungsgrundlage[KV]);
            // 1812.75 × 14,6 % = 264.66. Care at 3,6 % of 2000 (72.00) is borne by the recipient
            // alone, so the employer pays nothing.
            Assert.Equal(264.66m, rechner.Krankenversicherung[ANA]);
            Assert.Equal(45.32m, rechner.KVZusatzbeitrag[ANA]);
            Assert.Equal(72.00m, rechner.Pflegeversicherung[ANA]);
            Assert.Equal(0m, rechner.SozialversicherungGesamt[AGA]);
            // Versorgungsfreibetrag 2025: 13,2 %, höchstens 990, Zuschlag 297 im Jahr.
            Assert.Equal(82.50m, rechner.DetailsLohnsteuer.Versorgungsfreibetrag);
            Assert.Equal(24.75m, rechner.DetailsLohnsteuer.Zuschlag);
            // zvE 24000 - 990 - 102 - 36 - 297 - 2412 = 20163.
            Assert.Equal(147.16m, rechner.Lohnsteuer);
            // The 381.98 is 264.66 + 45.32 + 72.00, and 11.77 is the church tax.
            Assert.Equal(2000m - 147.16m - 11.77m - 381.98m, rechner.Nettobetrag);
        }

        [Fact]
        public void Sachsen_PflegeversicherungMitHöheremArbeitnehmeranteil()
        {
            var rechner = new Nettolohnrechner(new NettolohnEingabe
            {
                Arbeitslohn = 3000m,
                KVZ = 0.025m,
                Bundesland = Bundesland.Sachsen
            });

            // 3,6 %: Arbeitgeber 1,3 %, Arbeitnehmer 2,3 %.
            Assert.Equal(new[] { 69.00m, 39.00m, 108.00m }, rechner.Pflegeversicherung);
            // Vorsorgepauschale mit 2,3 % Pflege: zvE 36000 - 1266 - 7146 = 27588.
            Assert.Equal(310.83m, rechner.Lohnsteuer);
        }

        [Fact]
        public void BruttolohnFürNetto_TrifftDasZiel()
        {
            var rechner = new Nettolohnrechner(new NettolohnEingabe { KVZ = 0.025m });

            // The search changes Arbeitslohn until the net matches the target exactly. The test
            // only brackets the resulting gross pay.
            rechner.BruttolohnFürNetto(2500m);

            Assert.Equal(2500m, rechner.Nettobetrag);
            Assert.InRange(rechner.Arbeitslohn, 3700m, 3900m);
        }

        [Fact]
        public void JahrOhneSVParameter_WirdAbgelehnt()
        {
            // The SV parameter lookup throws here, before any wage tax plan is chosen.
            var fehler = Assert.Throws<System.ArgumentOutOfRangeException>(() => new Nettolohnrechner(new NettolohnEingabe { Jahr = 2015, Arbeitslohn = 3000m }));
            Assert.StartsWith("Fehler: Für das Jahr 2015 sind keine SV-Parameter vorhanden.", fehler.Message);
        }

        [Fact]
        public void Lohnzahlungszeitraum_WähltDenPlanNeu()
        {
            var rechner = new Nettolohnrechner(new NettolohnEingabe { Jahr = 2024, Arbeitslohn = 3500m, KVZ = 0.017m });
            Assert.Equal(439.00m, rechner.Lohnsteuer);

            // After the switch, Arbeitslohn is a yearly amount: 42000 = 12 × 3500.
            rechner.Lzz = NettolohnLZZ.Jahr;
            rechner.Arbeitslohn = 42000m;

            // Jahreslohnsteuer nach dem Tarif vom Dezember 2024 auf zvE 32817.
            Assert.Equal(5234m, rechner.Lohnsteuer);
        }
    }
}
