namespace KompaktRechner.Rechner.Lohnsteuer
{
    /// <summary>
    /// Ergebnis für alle Steuerklassen.
    /// </summary>
    public sealed class LohnsteuerTabelle
    {
        public decimal[] Lohnsteuer { get; private set; }

        public decimal[] Solidaritätszuschlag { get; private set; }

        public decimal[] Kirchensteuer { get; private set; }

        /// <summary>
        /// The PAP value BK in euros, the base the church tax row is computed from.
        /// </summary>
        public decimal[] Maßstabsteuer { get; private set; }

        public LohnsteuerTabelle()
        {
            Lohnsteuer = new decimal[6];
            Solidaritätszuschlag = new decimal[6];
            Kirchensteuer = new decimal[6];
            Maßstabsteuer = new decimal[6];
        }
    }
}
