/*
 * Reads each address from the appSettings section of the program's configuration file on every
 * access, with no caching. A key missing from that file yields null, so each caller has to handle
 * a null address.
 */
using System.Configuration;

namespace SettingsAndPrefs
{
    /// <summary>The addresses of the store's web pages and manifests, from the program's config file.</summary>
    public static class UrlRedirectSettings
    {
        public static string StoreURL { get { return ConfigurationManager.AppSettings["StoreURL"]; } }
        public static string SupportURL { get { return ConfigurationManager.AppSettings["SupportURL"]; } }
        public static string AccountSettingsURL { get { return ConfigurationManager.AppSettings["AccountSettingsURL"]; } }
        public static string TermsOfServiceURL { get { return ConfigurationManager.AppSettings["TermsOfServiceURL"]; } }
        public static string UpdateLogosUrl { get { return ConfigurationManager.AppSettings["UpdateLogosUrl"]; } }
        public static string RCNUpdateURL { get { return ConfigurationManager.AppSettings["RCNUpdateURL"]; } }
        public static string BoxArtURL { get { return ConfigurationManager.AppSettings["BoxArtURL"]; } }
    }
}
