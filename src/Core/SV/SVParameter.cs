using System.Xml.Serialization;

namespace KompaktRechner.Core.SV
{
    /// <summary>
    /// Parameter der Sozialversicherung für ein Jahr
    /// </summary>
    [XmlType("Parameter")]
    public class SVParameter
    {
        /// <summary>
        /// Jahr is read as an attribute and all other properties as child elements named exactly
        /// like the properties. Beitragssätze are fractions; the ceilings are yearly, [0] west and
        /// [1] east; BetriebsrentenFB is monthly.
        /// </summary>
        [XmlAttribute]
        public int Jahr { get; set; }

        public decimal[] BBGRV { get; set; }

        public decimal[] BBGAV { get; set; }

        public decimal[] BBGPV { get; set; }

        public decimal[] BBGKV { get; set; }

        public decimal BeitragssatzRV { get; set; }

        public decimal BeitragssatzAV { get; set; }

        public decimal BeitragssatzKV { get; set; }

        public decimal BeitragssatzPV1 { get; set; }

        public decimal BeitragssatzPV2 { get; set; }

        /// <summary>
        /// Indexed by the Pflegeversicherung value, like BeitragssatzPVAG and
        /// BeitragssatzPVAGSachsen.
        /// </summary>
        public decimal[] BeitragssatzPV { get; set; }

        public decimal[] BeitragssatzPVAG { get; set; }

        public decimal[] BeitragssatzPVAGSachsen { get; set; }

        public decimal U3 { get; set; }

        public decimal Faktor { get; set; }

        public decimal BetriebsrentenFB { get; set; }
    }
}
