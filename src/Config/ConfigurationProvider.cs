/*
 * Hands out the application's XML configurations as streams read from resources embedded in the
 * executing assembly, with one public getter per configuration, all routed through one shared
 * lookup by manifest resource name.
 */
using System.IO;
using System.Reflection;

namespace KompaktRechner.Config
{
    /// <summary>
    /// Der Anwendung der zur Verfügung stehenden Konfigurationen
    /// </summary>
    public static class ConfigurationProvider
    {
        /// <summary>
        /// These are manifest resource names, so each must match the embedded file's full name
        /// including its namespace prefix, or the lookup returns null instead of throwing.
        /// </summary>
        private const string EST_CONFIGURATION_FILE = "KompaktRechner.Config.est.xml";
        private const string SV_CONFIGURATION_FILE = "KompaktRechner.Config.sv.xml";
        private const string LPF_CONFIGURATION_FILE = "KompaktRechner.Config.pf.xml";

        public static Stream GetEStConfiguration()
        {
            return GetConfiguration(EST_CONFIGURATION_FILE);
        }

        public static Stream GetSVConfiguration()
        {
            return GetConfiguration(SV_CONFIGURATION_FILE);
        }

        public static Stream GetLpfConfiguration()
        {
            return GetConfiguration(LPF_CONFIGURATION_FILE);
        }

        private static Stream GetConfiguration(string configurationFile)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(configurationFile);
        }
    }
}
