namespace KompaktRechner.Domain
{
    /// <summary>
    /// Art der Krankenversicherung.
    /// </summary>
    public sealed class Krankenversicherung
    {
        private Krankenversicherung(int pkv)
        {
            PKV = pkv;
        }

        /// <summary>
        /// PKV des Programmablaufplans: 0 gesetzlich, 1 privat ohne, 2 privat mit Arbeitgeberzuschuss.
        /// </summary>
        public int PKV { get; }

        public static readonly Krankenversicherung Gesetzlich = new Krankenversicherung(0);
        public static readonly Krankenversicherung PrivatOhneArbeitgeberzuschuss = new Krankenversicherung(1);
        public static readonly Krankenversicherung PrivatMitArbeitgeberzuschuss = new Krankenversicherung(2);
    }
}
