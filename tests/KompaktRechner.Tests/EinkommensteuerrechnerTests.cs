/*
 * Checks the 2024 income tax calculator for a married couple with one child at two incomes, one on
 * each side of the point where the child allowances start to pay off more than the child benefit.
 * Each test builds a fresh calculator through Rechner and reads derived properties. These are the
 * tax before allowances, the Maßstabsteuer on which the surcharges are based, and the final tax
 * chosen by that comparison, plus the Info text that names which side won.
 */
using KompaktRechner.Domain;
using KompaktRechner.Rechner.Einkommensteuer;
using Xunit;

namespace KompaktRechner.Tests
{
    /// <summary>
    /// Tarif 2024 nach § 32a EStG, Kinderfreibetrag 6612 und Betreuungsfreibetrag 2928 je Kind,
    /// Kindergeld 250 Euro im Monat; Splittingtarif für ein Ehepaar mit einem Kind.
    /// </summary>
    public class EinkommensteuerrechnerTests
    {
        /// <summary>
        /// Only the taxable income varies. No church tax rate is set here, yet the results carry 8
        /// % of the Maßstabsteuer, for example 95.20 from 1190.
        /// </summary>
        private static Einkommensteuerrechner Rechner(decimal zvek)
        {
            return new Einkommensteuerrechner(new EinkommensteuerEingabe
            {
                Jahr = 2024,
                ZvEk = zvek,
                Tarif = Tarif.Splittingtarif,
                KinderFBZahl = 1,
                BetreuFBZahl = 1,
                KindergeldZahl = 1
            });
        }

        [Fact]
        public void KindergeldGünstiger_SteuerAufUngemindertesEinkommen()
        {
            var rechner = Rechner(40000m);

            Assert.Equal(6612m, rechner.Kinderfreibetrag);
            Assert.Equal(2928m, rechner.Betreuungsfreibetrag);
            // 3000 is the yearly child benefit, 12 × 250.
            Assert.Equal(3000m, rechner.Kindergeld);
            // 2 × Tarif(20000) = 2 × 1725; mit Freibeträgen 2 × Tarif(15230) = 2 × 595.
            Assert.Equal(3450m, rechner.Einkommensteuer);
            // The Maßstabsteuer stays at the reduced amount, 2 × 595, even though the final tax is
            // the unreduced one, because the surcharges are computed from it.
            Assert.Equal(1190m, rechner.Maßstabsteuer);
            Assert.StartsWith("Der Kindergeldbetrag ist größer", rechner.Info);
            // 1190 is far below the zero bracket of 2 × 18130 used in the second test, so no
            // solidarity surcharge is due.
            Assert.Equal(0m, rechner.Solidaritätszuschlag);
            Assert.Equal(95.20m, rechner.Kirchensteuer);
            // 3450 income tax plus 0 surcharge plus 95.20 church tax.
            Assert.Equal(3545.20m, rechner.SteuernGesamt);
        }

        [Fact]
        public void FreibeträgeGünstiger_SteuerAufGemindertesEinkommenPlusKindergeld()
        {
            var rechner = Rechner(200000m);

            // 2 × Tarif(100000) = 62726, 2 × Tarif(95230) = 58720; Differenz 4006 > 3000.
            Assert.Equal(62726m, rechner.EstVorAbzugKinderUndBetreuFB);
            Assert.Equal(58720m, rechner.Maßstabsteuer);
            // 58720 plus the 3000 child benefit added back.
            Assert.Equal(61720m, rechner.Einkommensteuer);
            Assert.StartsWith("Der Kindergeldbetrag ist geringer", rechner.Info);
            // Milderungszone: 11.9 % von (58720 - 2 × 18130) statt 5.5 % von 58720.
            Assert.Equal(2672.74m, rechner.Solidaritätszuschlag);
            // 8 % of the Maßstabsteuer 58720.
            Assert.Equal(4697.60m, rechner.Kirchensteuer);
            // Grenzsteuersatz 42 % zuzüglich 8 % Kirchensteuer und 5.5 % Solidaritätszuschlag,
            // dazu das Kindergeld je Splittinghälfte.
            Assert.Equal(1.135m * (42m + 3000m * 100 / 2 / 200000m) / 100, rechner.Grenzbelastung);
        }
    }
}
