/*
 * Checks the historical tariff calculator over its whole range of years. Euro years get exact
 * formula values without a table. DM years first round the income down to the lower edge of a
 * table step. The 1993 and 1994 additional table for reduced tax is in steps. Each year's
 * displayed Grundfreibetrag is the true edge of its zero zone. Years outside the range are
 * rejected both in the constructor and in the Jahr setter.
 */
using System;
using KompaktRechner.Domain;
using KompaktRechner.Rechner.Einkommensteuertarife;
using Xunit;

namespace KompaktRechner.Tests
{
    public class EinkommensteuertarifeTests
    {
        /// <summary>
        /// The helper shares its name with Domain.Tarif, which is why that type has to be written
        /// out in full further down.
        /// </summary>
        private static Einkommensteuertarife Tarif(int jahr, decimal zvek)
        {
            return new Einkommensteuertarife(new EinkommensteuertarifeEingabe { Jahr = jahr, ZvEk = zvek });
        }

        [Fact]
        public void Euro2024_ExakterWertOhneTabelle()
        {
            var tarif = Tarif(2024, 50000m);

            // (181.19 z + 2397) z + 991.21 mit z = (50000 - 17005) / 10000.
            Assert.Equal(10872m, tarif.Einkommensteuer);
            // The marginal rate is the derivative of the formula per euro: (2 × 181.19 × 3.2995 +
            // 2397) / 10000.
            Assert.Equal((362.38m * 3.2995m + 2397) / 10000, tarif.Grenzbelastung);
            Assert.Equal(11784m, tarif.Grundfreibetrag);
            // Euro years compute directly, so there are no step bounds and no additional table.
            Assert.False(tarif.MitTabelle);
            Assert.False(tarif.MitZusatzTabelle);
        }

        [Fact]
        public void DM1990_TabellenstufeVon54DM()
        {
            var tarif = Tarif(1990, 30000m);

            // Abgerundet auf 29970: (151.94 y + 1900) y + 472 mit y = 2.187.
            Assert.Equal(5354m, tarif.Einkommensteuer);
            Assert.True(tarif.MitTabelle);
            // The step runs from 29970 to 30023, 54 DM wide, and the tax of its lower edge applies
            // to all of it.
            Assert.Equal(29970m, tarif.TabelleVon);
            Assert.Equal(30023m, tarif.TabelleBis);
            Assert.Contains("DM", tarif.Tarifinfo);

            // Setting Tarif recomputes the existing object. Each half becomes 15000, is rounded
            // down to 14958, and is taxed and doubled, so the step widens to 108 DM, 29916 to
            // 30023.
            tarif.Tarif = Domain.Tarif.Splittingtarif;
            // Je Splittinghälfte 14958: (151.94 y + 1900) y + 472 mit y = 0.6858, verdoppelt.
            Assert.Equal(3692m, tarif.Einkommensteuer);
            Assert.Equal(29916m, tarif.TabelleVon);
            Assert.Equal(30023m, tarif.TabelleBis);
        }

        [Fact]
        public void Zusatztabelle1993Und1994_In54DMStufen()
        {
            var tarif = Tarif(1993, 10560m);
            // An income of 10560 DM in 1993 lies in the range where the additional table applies,
            // so a reduced tax of 30 is shown together with its label.
            Assert.True(tarif.MitZusatzTabelle);
            Assert.Equal(30m, tarif.GemilderteEinkommensteuer);
            Assert.Equal("Gemilderte Einkommensteuer:", tarif.ZusatzTabelleBeschriftung);

            // Stufen von 33 DM: 882, 915, 948.
            Assert.Equal(915m, Tarif(1994, 12550m).GemilderteEinkommensteuer);
        }

        [Fact]
        public void JedesJahrVon1958Bis2025_HatParameterUndTarif()
        {
            for (int jahr = Einkommensteuertarife.MIN_JAHR; jahr <= Einkommensteuertarife.MAX_JAHR; jahr++)
            {
                var tarif = Tarif(jahr, 50000m);
                Assert.Contains(jahr.ToString(), tarif.Tarifinfo);
                Assert.True(tarif.Einkommensteuer > 0m);

                // Der angezeigte Grundfreibetrag ist die Nullzone des Tarifs dieses Jahres.
                Assert.Equal(0m, Tarif(jahr, tarif.Grundfreibetrag).Einkommensteuer);
                Assert.True(Tarif(jahr, tarif.Grundfreibetrag + 60m).Einkommensteuer > 0m, jahr.ToString());
            }
        }

        [Fact]
        public void JahrAußerhalb1958Bis2025_WirdAbgelehnt()
        {
            var fehler = Assert.Throws<ArgumentOutOfRangeException>(() => Tarif(1957, 30000m));
            Assert.StartsWith("Fehler: Für das Jahr 1957 sind keine ESt-Parameter vorhanden.", fehler.Message);
            Assert.Equal("jahr", fehler.ParamName);
            var tarif = Tarif(2025, 30000m);
            // The setter rejects an out-of-range year with the same ArgumentOutOfRangeException
            // and message as the constructor.
            fehler = Assert.Throws<ArgumentOutOfRangeException>(() => tarif.Jahr = 2026);
            Assert.StartsWith("Fehler: Für das Jahr 2026", fehler.Message);
        }
    }
}
