using System;

namespace BelveTix
{
    public class Config
    {
        public string VersaoApi()
        {
            return "v1";
        }

        /// <summary>
        /// Picks the API base URL in priority order: the BELVETIX_API_URL environment variable,
        /// then the debug host when Debug is true, otherwise the production host; every returned
        /// URL ends in "/api/".
        /// </summary>
        public string GetApiUrl(bool Debug)
        {
            try
            {
                string Retorno = string.Empty;

                string Url = "https://dev-tunnel.example";
                string UrlLocal = Environment.GetEnvironmentVariable("BELVETIX_API_URL");

                // A variable set to an empty string counts as unset, so Debug decides.
                if (!string.IsNullOrEmpty(UrlLocal))
                {
                    Retorno = $"{UrlLocal}/api/";
                }
                else if (Debug == true)
                {
                    Retorno = $"{Url}/api/";
                }
                else
                {
                    //Produção
                    Retorno = $"https://app-service.example/servico/api/";
                }

                return Retorno;
            }
            catch (Exception)
            {
                // Any exception yields an empty string instead of a URL.
                return string.Empty;
            }
        }
    }
}
