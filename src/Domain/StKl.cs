namespace KompaktRechner.Domain
{
    /// <summary>
    /// Lohnsteuerklasse.
    /// </summary>
    public sealed class StKl
    {
        private StKl(int wert)
        {
            Wert = wert;
        }

        /// <summary>
        /// Die Steuerklasse als Zahl 1 bis 6 (STKL des Programmablaufplans).
        /// </summary>
        public int Wert { get; }

        public static readonly StKl I = new StKl(1);
        public static readonly StKl II = new StKl(2);
        public static readonly StKl III = new StKl(3);
        public static readonly StKl IV = new StKl(4);
        public static readonly StKl V = new StKl(5);
        public static readonly StKl VI = new StKl(6);
    }
}
