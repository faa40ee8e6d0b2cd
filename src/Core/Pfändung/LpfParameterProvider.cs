namespace KompaktRechner.Core.Pfändung
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    using Config;

    /// <summary>
    /// Loads the garnishment tables once, in the static constructor, in the order of the
    /// configuration file: newest first.
    /// </summary>
    public static class LpfParameterProvider
    {
        private static readonly List<LpfParameter> lpfParameter;

        static LpfParameterProvider()
        {
            XmlSerializer serializer = new XmlSerializer(
                typeof(List<LpfParameter>),
                new XmlRootAttribute("ParameterLpf"));

            using (Stream lpfConfiguration = ConfigurationProvider.GetLpfConfiguration())
            {
                lpfParameter = (List<LpfParameter>)serializer.Deserialize(lpfConfiguration);
            }
        }

        public static IReadOnlyList<LpfParameter> Parameter()
        {
            return lpfParameter;
        }
    }
}
