/*
 * Holds one year's income tax parameters as an XML-serializable record: the element is named
 * Parameter, Jahr is read from an attribute, and the remaining properties from child elements of
 * the same name.
 */
using System.Xml.Serialization;

namespace KompaktRechner.Core.ESt
{
    /// <summary>
    /// Parameter der ESt-Berechnung für ein Jahr
    /// </summary>
    [XmlType("Parameter")]
    public class EStParameter
    {
        [XmlAttribute]
        public int Jahr { get; set; }

        /// <summary>
        /// Decimal keeps amounts and rates exact when read from XML.
        /// </summary>
        public decimal KinderFB { get; set; }

        public decimal BetreuFB { get; set; }

        public decimal Kindergeld1 { get; set; }

        public decimal Kindergeld2 { get; set; }

        public decimal Kindergeld3 { get; set; }

        public decimal Kindergeld4 { get; set; }

        public decimal Eigenverdienstgrenze { get; set; }

        public decimal Grundfreibetrag { get; set; }

        public decimal SolidaritätszuschlagSatz { get; set; }

        public decimal SolidaritätszuschlagFB { get; set; }

        public string Tarifinfo { get; set; }
    }
}
