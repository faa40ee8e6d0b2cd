using KompaktRechner.Core.ESt;
using Xunit;

namespace KompaktRechner.Tests
{
    /// <summary>
    /// Tarifformeln nach § 32a EStG des jeweiligen Jahres.
    /// </summary>
    public class TarifweicheTests
    {
        [Fact]
        public void Zonenkonstanten()
        {
            var weiche = new Tarifweiche();

            // 2004: (265.78 z + 2405) z + 1016 mit z = 3.7261.
            weiche.Weiche(50000m, 2004);
            Assert.Equal(13667m, weiche.Einkommensteuer);

            // 1999: (101.31 y + 2670) y + 1011 mit y = 1.299.
            weiche.Weiche(30000m, 1999);
            Assert.Equal(4650m, weiche.Einkommensteuer);
        }

        [Fact]
        public void Grenzsteuersatz_IstDieAbleitungDerFormel()
        {
            var weiche = new Tarifweiche();

            // 2014: Ableitung von (974.58 y + 1400) y ist 1949.16 y + 1400, y = 0.4646.
            weiche.Weiche(13000m, 2014);
            Assert.Equal(23.05579736m, weiche.Grenzbelastung);

            // 1965: Ableitung von -12/1000 y³ ist -36/1000 y², y = 47.94.
            weiche.Weiche(77940m, 1965);
            Assert.Equal(49.87648304m, weiche.Grenzbelastung);

            // 2021: am Grundfreibetrag ist weder Steuer noch Grenzsteuersatz.
            weiche.Weiche(9744m, 2021);
            Assert.Equal(0m, weiche.Einkommensteuer);
            Assert.Equal(0m, weiche.Grenzbelastung);
        }
    }
}
