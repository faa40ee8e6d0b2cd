/*
 * Holds decimal detail values of a Lohnsteuer calculation in a plain mutable object. Each value
 * starts at zero and is read and written through its matching property. No property validates
 * input or computes anything.
 */
namespace KompaktRechner.Rechner.Nettolohn
{
    public class DetailsLohnsteuer
    {
        decimal vorsorgepauschale;
        decimal altersentlastungsbetrag;
        decimal maßstablohnsteuer;
        decimal versorgungsfreibetrag;
        decimal zuschlag;
        decimal summeVersorgungsfreibetragZuschlag;

        /// <summary>
        /// Assigning decimal.Zero here gives the same values as the field defaults, so a fresh
        /// instance reads 0 for every property.
        /// </summary>
        public DetailsLohnsteuer()
        {
            this.vorsorgepauschale              = decimal.Zero;
            this.altersentlastungsbetrag        = decimal.Zero;
            this.maßstablohnsteuer              = decimal.Zero;
            this.versorgungsfreibetrag          = decimal.Zero;
            this.zuschlag                       = decimal.Zero;
            this.summeVersorgungsfreibetragZuschlag = decimal.Zero;
        }

        public decimal Vorsorgepauschale
        {
            get { return this.vorsorgepauschale; }
            set { this.vorsorgepauschale = value; }
        }
        public decimal Altersentlastungsbetrag
        {
            get { return this.altersentlastungsbetrag; }
            set { this.altersentlastungsbetrag = value; }
        }
        public decimal Maßstablohnsteuer
        {
            get { return this.maßstablohnsteuer; }
            set { this.maßstablohnsteuer = value; }
        }
        public decimal Versorgungsfreibetrag
        {
            get { return this.versorgungsfreibetrag; }
            set { this.versorgungsfreibetrag = value; }
        }
        public decimal Zuschlag
        {
            get { return this.zuschlag; }
            set { this.zuschlag = value; }
        }
        /// <summary>
        /// This sum is stored on its own and is not derived from Versorgungsfreibetrag and
        /// Zuschlag, so whoever fills the object must set it. For example, setting those two to 100
        /// and 50 leaves this at 0 until it is assigned.
        /// </summary>
        public decimal SummeVersorgungsfreibetragZuschlag
        {
            get { return this.summeVersorgungsfreibetragZuschlag; }
            set { this.summeVersorgungsfreibetragZuschlag = value; }
        }
    }
}
