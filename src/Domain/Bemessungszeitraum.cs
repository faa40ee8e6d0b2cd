/*
 * Supplies a fixed set of named periods, each pairing a display name with a day count passed to
 * the Zeitraum base.
 */
using System.Collections.Generic;

namespace KompaktRechner.Domain
{
   public sealed class Bemessungszeitraum : Zeitraum
   {
       #region Private Methods

       /// <summary>
       /// Private, so the only instances are those in the static list below.
       /// </summary>
       private Bemessungszeitraum(string name, int tage)
           : base(name, tage)
       {
       }

       #endregion

       #region Public Members

       /// <summary>
       /// Entries are not sorted by length; a month counts as 30 days, and 13 weeks as 13 × 7 = 91.
       /// </summary>
       public static readonly IList<Bemessungszeitraum> Bemessungszeiträume = new List<Bemessungszeitraum>()
       {
           new Bemessungszeitraum("1 Monat", 30),
           new Bemessungszeitraum("3 Monate", 90),
           new Bemessungszeitraum("1 Woche", 7),
           new Bemessungszeitraum("13 Wochen", 91),
           new Bemessungszeitraum("1 Tag", 1),
           new Bemessungszeitraum("2 Tage", 2),
           new Bemessungszeitraum("3 Tage", 3),
           new Bemessungszeitraum("4 Tage", 4),
           new Bemessungszeitraum("5 Tage", 5),
           new Bemessungszeitraum("6 Tage", 6)
       };
       #endregion
   }
}
