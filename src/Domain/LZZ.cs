namespace KompaktRechner.Domain
{
    /// <summary>
    /// Lohnzahlungszeitraum des Programmablaufplans.
    /// </summary>
    public sealed class LZZ
    {
        private LZZ(int lzz)
        {
            Lzz = lzz;
        }

        /// <summary>
        /// Code des Programmablaufplans: 1 Jahr, 2 Monat, 3 Woche, 4 Tag.
        /// </summary>
        public int Lzz { get; }

        public static readonly LZZ Jahr = new LZZ(1);
        public static readonly LZZ Monat = new LZZ(2);
        public static readonly LZZ Woche = new LZZ(3);
        public static readonly LZZ Tag = new LZZ(4);
    }
}
