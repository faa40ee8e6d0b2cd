using System.Xml.Serialization;

namespace KompaktRechner.Core.Pfändung
{
    /// <summary>
    /// Pfändungstabelle nach § 850c ZPO für einen Gültigkeitszeitraum
    /// </summary>
    [XmlType("Parameter")]
    public class LpfParameter
    {
        /// <summary>
        /// Gültigkeit is read as an attribute and all other properties as child elements named
        /// exactly like the properties. The arrays are indexed by the calculator's LZZ: [0] month,
        /// [1] week, [2] day.
        /// </summary>
        [XmlAttribute]
        public string Gültigkeit { get; set; }

        public decimal[] Sockelbetrag { get; set; }

        public decimal[] Erhöhungsbetrag1 { get; set; }

        public decimal[] Erhöhungsbetrag2 { get; set; }

        public decimal[] Höchstbetrag { get; set; }

        public decimal[] Sprung { get; set; }

        public decimal MaximaleWeihnachtsvergütung { get; set; }
    }
}
