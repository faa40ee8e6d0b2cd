/*
 * Loads the yearly income tax parameter records once, in the static constructor, from the XML
 * stream ConfigurationProvider returns, and serves them by year. A read or parse failure there
 * surfaces as a TypeInitializationException on first use of the class.
 */
namespace KompaktRechner.Core.ESt
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    using Config;

    public static class EStParameterProvider
    {
        private static readonly Dictionary<int, EStParameter> estParameter;

        static EStParameterProvider()
        {
            estParameter = new Dictionary<int, EStParameter>();

            XmlSerializer serializer = new XmlSerializer(
                typeof(List<EStParameter>),
                new XmlRootAttribute("ParameterESt"));

            using (Stream estConfiguration = ConfigurationProvider.GetEStConfiguration())
            {
                // The list is read under the root element ParameterESt and keyed by each record's
                // Jahr; ToDictionary throws if two records share a year.
                estParameter = ((List<EStParameter>)serializer.Deserialize(estConfiguration)).ToDictionary(
                    x => x.Jahr,
                    x => x);
            }
        }

        public static EStParameter Parameter(int jahr)
        {
            // A year with no record throws rather than returning null.
            if (!estParameter.TryGetValue(jahr, out var parameter))
            {
                throw new System.ArgumentOutOfRangeException(nameof(jahr), "Fehler: Für das Jahr " + jahr + " sind keine ESt-Parameter vorhanden.");
            }

            return parameter;
        }
    }
}
