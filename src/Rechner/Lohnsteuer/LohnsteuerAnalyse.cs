/*
 * Carries one result set for the chosen tax class, filled by Lohnsteuerrechner: amounts in euros
 * rounded to cents, plus average and marginal burden as fractions of pay.
 */
using KompaktRechner.Domain;

namespace KompaktRechner.Rechner.Lohnsteuer
{
    /// <summary>
    /// Kommt vorerst aus dem Lohnsteuerrechner.
    /// </summary>
    public sealed class LohnsteuerAnalyse
    {
        public decimal Lohnsteuer { get; set; }

        public decimal Solidaritätszuschlag { get; set; }

        public decimal Kirchensteuer { get; set; }

        public decimal Gesamt { get; set; }

        public decimal Durchschnittsbelastung { get; set; }

        public decimal Grenzbelastung { get; set; }

        public decimal Vorsorgepauschale { get; set; }
    }
}
