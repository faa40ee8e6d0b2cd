namespace KompaktRechner.Domain
{
    /// <summary>
    /// Entgeltabrechnungszeitraum des Nettolohnrechners; die Jahreswerte der Sozialversicherung
    /// werden mit Tage / 360 auf den Zeitraum umgerechnet.
    /// </summary>
    public sealed class NettolohnLZZ : Zeitraum
    {
        private NettolohnLZZ(string name, int tage, int lzz)
            : base(name, tage)
        {
            Lzz = lzz;
        }

        /// <summary>
        /// Code des Programmablaufplans: 1 Jahr, 2 Monat, 3 Woche, 4 Tag.
        /// </summary>
        public int Lzz { get; }

        public static readonly NettolohnLZZ Jahr = new NettolohnLZZ("Jahr", 360, 1);
        public static readonly NettolohnLZZ Monat = new NettolohnLZZ("Monat", 30, 2);
        public static readonly NettolohnLZZ Woche = new NettolohnLZZ("Woche", 7, 3);
        public static readonly NettolohnLZZ Tag = new NettolohnLZZ("Tag", 1, 4);
    }
}
