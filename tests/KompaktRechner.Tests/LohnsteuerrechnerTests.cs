/*
 * Checks the wage tax calculator against results of the official flow charts. It covers the
 * monthly table for all six classes with its analysis, and the factor method, care supplement and
 * child allowances acting only on the chosen class. It also covers the solidarity surcharge above
 * its exemption and the plan chosen by year and by the partial-year flags. The rest are east
 * pension insurance, the Vorsorgepauschale and the rejection of a year without a plan.
 */
using System;
using KompaktRechner.Domain;
using KompaktRechner.Rechner.Lohnsteuer;
using Xunit;

namespace KompaktRechner.Tests
{
    /// <summary>
    /// Erwartete Werte: Ergebnisse der amtlichen Programmablaufpläne (../shared/reference-cases.md).
    /// </summary>
    public class LohnsteuerrechnerTests
    {
        /// <summary>
        /// All cases share a monthly period, the year 2025 and a KVZ of 2.5, given as a percentage.
        /// </summary>
        private static Lohnsteuerrechner Rechner2025(decimal bruttolohn, StKl stkl)
        {
            return new Lohnsteuerrechner(new LohnsteuerEingabe
            {
                Jahr = 2025,
                LZZ = LZZ.Monat,
                Bruttolohn = bruttolohn,
                KVZ = 2.5m,
                StKl = stkl
            });
        }

        [Fact]
        public void Monatstabelle2025_AlleSteuerklassenUndAnalyse()
        {
            var rechner = Rechner2025(3500m, StKl.I);

            Assert.Equal(new[] { 431.00m, 328.50m, 137.83m, 431.00m, 805.00m, 849.08m }, rechner.Tabelle.Lohnsteuer);
            // new decimal[6] is six zeros: no class reaches the surcharge at 3500.
            Assert.Equal(new decimal[6], rechner.Tabelle.Solidaritätszuschlag);
            // 8 % der Maßstabsteuer, auf Cent abgerundet: 1102.64 Cent werden 11.02 Euro.
            Assert.Equal(new[] { 34.48m, 26.28m, 11.02m, 34.48m, 64.40m, 67.92m }, rechner.Tabelle.Kirchensteuer);

            Assert.Equal(431.00m, rechner.Analyse.Lohnsteuer);
            Assert.Equal(34.48m, rechner.Analyse.Kirchensteuer);
            Assert.Equal(465.48m, rechner.Analyse.Gesamt);
            // The average burden is a fraction, 465.48 / 3500 ≈ 0.133, not a percentage.
            Assert.Equal(465.48m / 3500m, rechner.Analyse.Durchschnittsbelastung);
            // 60 Euro mehr: 445.33 Lohnsteuer und 8 % von 445.33 Kirchensteuer.
            Assert.Equal((445.33m * 1.08m - 465.48m) * 100 / 6000, rechner.Analyse.Grenzbelastung);
        }

        [Fact]
        public void Faktorverfahren_KinderUndPflegezuschlag_WirkenAufDieEigeneKlasse()
        {
            var rechner = Rechner2025(3500m, StKl.IV);
            // AF has to be switched on for F to act. The result 387.83 differs from the table's
            // 431.00 for class IV.
            rechner.AF = true;
            rechner.F = 0.9m;
            Assert.Equal(387.83m, rechner.Analyse.Lohnsteuer);
            // Die Tabelle rechnet immer ohne Faktor.
            Assert.Equal(431.00m, rechner.Tabelle.Lohnsteuer[3]);

            rechner = Rechner2025(3500m, StKl.I);
            // The supplement for childless persons lowers the wage tax from 431.00 to 424.75.
            rechner.Pflegeversicherung = Pflegeversicherung.MIT_ZUSCHLAG_FÜR_KINDERLOSE;
            Assert.Equal(424.75m, rechner.Analyse.Lohnsteuer);

            rechner = Rechner2025(3500m, StKl.I);
            rechner.ZKF = 1;
            Assert.Equal(431.00m, rechner.Analyse.Lohnsteuer);
            // Kinderfreibeträge mindern nur die Maßstabsteuer: 8 % von 209.16.
            Assert.Equal(16.73m, rechner.Analyse.Kirchensteuer);
        }

        [Fact]
        public void SolidaritätszuschlagOberhalbDerFreigrenze()
        {
            var rechner = Rechner2025(9000m, StKl.I);
            Assert.Equal(2302.16m, rechner.Tabelle.Lohnsteuer[0]);
            Assert.Equal(94.16m, rechner.Tabelle.Solidaritätszuschlag[0]);
        }

        [Fact]
        public void Programmablaufplan_NachJahrUndZeitraum()
        {
            // With no flags set, 2024 uses the plan for January to November. The flags live on the
            // input, so a new calculator is built after each change.
            var eingabe = new LohnsteuerEingabe { Jahr = 2024, Bruttolohn = 3500m, KVZ = 1.7m };
            var rechner = new Lohnsteuerrechner(eingabe);
            Assert.Equal(439.00m, rechner.Tabelle.Lohnsteuer[0]);
            Assert.Equal(147.50m, rechner.Tabelle.Lohnsteuer[2]);

            // The December 2024 plan gives less tax on the same pay: 405.00 instead of 439.00.
            eingabe.Dezember2024 = true;
            rechner = new Lohnsteuerrechner(eingabe);
            Assert.Equal(405.00m, rechner.Tabelle.Lohnsteuer[0]);
            Assert.Equal(79.50m, rechner.Tabelle.Lohnsteuer[2]);

            eingabe = new LohnsteuerEingabe { Jahr = 2023, Bruttolohn = 3000m, KVZ = 1.6m };
            Assert.Equal(342.50m, new Lohnsteuerrechner(eingabe).Tabelle.Lohnsteuer[0]);
            // BisJuli2023 selects the plan for the first part of 2023, which gives 344.00 instead
            // of 342.50.
            eingabe.BisJuli2023 = true;
            Assert.Equal(344.00m, new Lohnsteuerrechner(eingabe).Tabelle.Lohnsteuer[0]);

            rechner = new Lohnsteuerrechner(new LohnsteuerEingabe { Jahr = 2016, Bruttolohn = 3000m, KVZ = 1.1m });
            Assert.Equal(441.83m, rechner.Tabelle.Lohnsteuer[0]);
            // 2016 still levies the surcharge at this pay: 5.5 % of 441.83 = 24.30.
            Assert.Equal(24.30m, rechner.Tabelle.Solidaritätszuschlag[0]);
        }

        [Fact]
        public void Rentenversicherung2025_OstVersichertUndNichtVersichert()
        {
            var rechner = Rechner2025(4000m, StKl.I);
            // 48000 is 12 × 4000. Thüringen gives the same 2025 result as a western state.
            rechner.Bundesland = Bundesland.Thüringen;
            // Wie im Westen: zvE 48000 - 1266 - 4464 - 4824 = 37446.
            Assert.Equal(553.91m, rechner.Analyse.Lohnsteuer);

            // Without statutory pension insurance, the 4464 pension share drops out: 37446 + 4464
            // = 41910.
            rechner.RVGesetzlich = false;
            // Ohne Rentenanteil: zvE 48000 - 1266 - 4824 = 41910.
            Assert.Equal(673.66m, rechner.Analyse.Lohnsteuer);
        }

        [Fact]
        public void Vorsorgepauschale_ZumEingegebenenLohn()
        {
            // 36000 × 9,3 % + 36000 × (7 % + 1,25 % + 1,8 %).
            Assert.Equal(6966m, Rechner2025(3000m, StKl.I).Analyse.Vorsorgepauschale);
        }

        [Fact]
        public void JahrAußerhalbDerProgrammablaufpläne_WirdAbgelehnt()
        {
            var eingabe = new LohnsteuerEingabe { Jahr = 2015, Bruttolohn = 3000m };
            // The constructor itself rejects a year without a plan.
            var fehler = Assert.Throws<ArgumentException>(() => new Lohnsteuerrechner(eingabe));
            Assert.Contains("Ungültiges Jahr", fehler.Message);
        }
    }
}
