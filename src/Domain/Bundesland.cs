/*
 * Provides a closed set of seventeen federal states as static instances, each carrying two small
 * integer flags that the calculators use instead of the state itself. Ost selects between west and
 * east values, such as the [0] and [1] entries of the contribution ceilings. PVS marks the single
 * state with a different split of care insurance. Since the constructor is private, these
 * instances are the only values, and they compare by reference.
 */
namespace KompaktRechner.Domain
{
    /// <summary>
    /// Bundesland des Beschäftigungsorts.
    /// </summary>
    public sealed class Bundesland
    {
        /// <summary>
        /// Private, so no caller can build a combination of flags other than the ones listed below.
        /// </summary>
        private Bundesland(int ost, int pvs)
        {
            Ost = ost;
            PVS = pvs;
        }

        /// <summary>
        /// 1 für die östlichen Länder und Berlin-Ost, sonst 0; Index der Beitragsbemessungsgrenzen
        /// und KRV des Programmablaufplans.
        /// </summary>
        public int Ost { get; }

        /// <summary>
        /// 1 nur für Sachsen (abweichende Aufteilung der Pflegeversicherung).
        /// </summary>
        public int PVS { get; }

        public static readonly Bundesland BadenWürttemberg = new Bundesland(0, 0);
        public static readonly Bundesland Bayern = new Bundesland(0, 0);
        public static readonly Bundesland BerlinWest = new Bundesland(0, 0);
        /// <summary>
        /// Berlin has two entries because its two parts differ in the Ost flag.
        /// </summary>
        public static readonly Bundesland BerlinOst = new Bundesland(1, 0);
        public static readonly Bundesland Brandenburg = new Bundesland(1, 0);
        public static readonly Bundesland Bremen = new Bundesland(0, 0);
        public static readonly Bundesland Hamburg = new Bundesland(0, 0);
        public static readonly Bundesland Hessen = new Bundesland(0, 0);
        public static readonly Bundesland MecklenburgVorpommern = new Bundesland(1, 0);
        public static readonly Bundesland Niedersachsen = new Bundesland(0, 0);
        public static readonly Bundesland NordrheinWestfalen = new Bundesland(0, 0);
        public static readonly Bundesland RheinlandPfalz = new Bundesland(0, 0);
        public static readonly Bundesland Saarland = new Bundesland(0, 0);
        /// <summary>
        /// Sachsen is the only state with PVS set. In the tests this shifts the care contribution
        /// to 2,3 % for the employee and 1,3 % for the employer out of 3,6 %, instead of equal
        /// halves.
        /// </summary>
        public static readonly Bundesland Sachsen = new Bundesland(1, 1);
        public static readonly Bundesland SachsenAnhalt = new Bundesland(1, 0);
        public static readonly Bundesland SchleswigHolstein = new Bundesland(0, 0);
        public static readonly Bundesland Thüringen = new Bundesland(1, 0);
    }
}
