/*
 * Fetches the published app version with a GET to /GetVersionApp.
 */
using System;
using System.Threading.Tasks;
using BelveTix.DTO;
using Newtonsoft.Json;

namespace BelveTix.ViewModel
{
    public class VersaoAppViewModel
    {
        /// <summary>
        /// Returns empty text on a non-success status or a JSON null body, and null when an
        /// exception is thrown.
        /// </summary>
        public async Task<string> GetVersionApp(bool Debug)
        {
            try
            {
                string Retorno = string.Empty;
                Uri URI = new Uri((new Config().GetApiUrl(Debug)) + (new Config().VersaoApi()) + "/GetVersionApp");

                var Http = new System.Net.Http.HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                var Resposta = await Http.GetAsync(URI);

                if (Resposta.IsSuccessStatusCode)
                {
                    // The body must be a JSON string literal in quotes; a bare unquoted value
                    // fails to parse and ends in the catch.
                    string Versao = JsonConvert.DeserializeObject<string>(await Resposta.Content.ReadAsStringAsync());

                    if (Versao != null)
                        Retorno = Versao;
                }

                return Retorno;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
