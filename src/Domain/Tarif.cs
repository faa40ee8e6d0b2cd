namespace KompaktRechner.Domain
{
    /// <summary>
    /// Einkommensteuertarif.
    /// </summary>
    public sealed class Tarif
    {
        private Tarif(int splitting)
        {
            Splitting = splitting;
        }

        /// <summary>
        /// 1 beim Grundtarif, 2 beim Splittingtarif: das Einkommen wird dadurch geteilt und die
        /// Steuer damit vervielfacht.
        /// </summary>
        public int Splitting { get; }

        public static readonly Tarif Grundtarif = new Tarif(1);
        public static readonly Tarif Splittingtarif = new Tarif(2);
    }
}
