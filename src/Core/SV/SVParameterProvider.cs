/*
 * Deserializes a list of yearly parameters from the stream under the root element ParameterSV and
 * turns it into a lookup by the Jahr attribute. Parameter(jahr) is the only way in, and it turns a
 * missing year into an ArgumentOutOfRangeException carrying a German message that the net wage
 * tests compare.
 */
namespace KompaktRechner.Core.SV
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    using Config;

    /// <summary>
    /// Loads the social insurance parameters for all years once, in the static constructor, and
    /// keeps them keyed by year.
    /// </summary>
    public static class SVParameterProvider
    {
        private static readonly Dictionary<int, SVParameter> svParameter;

        static SVParameterProvider()
        {
            XmlSerializer serializer = new XmlSerializer(
                typeof(List<SVParameter>),
                new XmlRootAttribute("ParameterSV"));

            using (Stream svConfiguration = ConfigurationProvider.GetSVConfiguration())
            {
                // ToDictionary throws if two entries share a Jahr. Because this runs in the static
                // constructor, that failure would make every later use of the class fail with a
                // type initialization error.
                svParameter = ((List<SVParameter>)serializer.Deserialize(svConfiguration)).ToDictionary(
                    x => x.Jahr,
                    x => x);
            }
        }

        public static SVParameter Parameter(int jahr)
        {
            if (!svParameter.TryGetValue(jahr, out var parameter))
            {
                // For example, jahr 2015 gives "Fehler: Für das Jahr 2015 sind keine SV-Parameter
                // vorhanden."
                throw new System.ArgumentOutOfRangeException(nameof(jahr), "Fehler: Für das Jahr " + jahr + " sind keine SV-Parameter vorhanden.");
            }

            return parameter;
        }
    }
}
