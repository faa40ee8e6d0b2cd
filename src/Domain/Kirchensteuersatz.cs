/*
 * Offers three fixed church tax rates as fractions of the base. KiStSatzOhne is zero, so a run
 * without church tax goes through the same multiplication and yields 0; with KiStSatz8, 431.00
 * gives 34.48.
 */
namespace KompaktRechner.Domain
{
    /// <summary>
    /// Kirchensteuersatz.
    /// </summary>
    public sealed class Kirchensteuersatz
    {
        /// <summary>
        /// Private, so only the three rates below can exist.
        /// </summary>
        private Kirchensteuersatz(decimal prozentsatz)
        {
            Prozentsatz = prozentsatz;
        }

        /// <summary>
        /// Der Satz als Anteil der Bemessungsgrundlage, 0.08 für 8 %.
        /// </summary>
        public decimal Prozentsatz { get; }

        public static readonly Kirchensteuersatz KiStSatzOhne = new Kirchensteuersatz(0m);
        public static readonly Kirchensteuersatz KiStSatz8 = new Kirchensteuersatz(0.08m);
        public static readonly Kirchensteuersatz KiStSatz9 = new Kirchensteuersatz(0.09m);
    }
}
