/*
 * Authenticates a login against the configured API by sending a GET with the login as the last
 * path segment and reading the JSON reply as a UsuarioDTO. The Debug flag only picks which base
 * URL Config returns.
 */
using BelveTix.DTO;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelveTix.ViewModel
{
    class AutenticaoViewModel
    {
        public async Task<UsuarioDTO> Autenticacao(bool Debug, string Login)
        {
            try
            {
                // This empty DTO is the result on a non-success status or a null deserialization,
                // while any exception returns null, so callers can tell the two cases apart.
                UsuarioDTO Retorno = new UsuarioDTO();
                Uri Uri = new Uri(new Config().GetApiUrl(Debug) + new Config().VersaoApi() + "/Autenticar/" + Login);

                System.Diagnostics.Debug.WriteLine("Url autenticacao :" + new Config().GetApiUrl(Debug) + new Config().VersaoApi() + "/Autenticar/" + Login);
                HttpClient client = new HttpClient { MaxResponseContentBufferSize = int.MaxValue };

                // ConfigureAwait(false) lets the rest of this method resume off the caller's
                // synchronization context.
                var response = await client.GetAsync(Uri).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    var obj = JsonConvert.DeserializeObject<UsuarioDTO>(await response.Content.ReadAsStringAsync());

                    if (obj != null)
                        Retorno = obj;
                }
                return Retorno;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                System.Diagnostics.Debug.WriteLine(ex.StackTrace);
                System.Diagnostics.Debug.WriteLine(ex.GetType().FullName);
                return null;
            }

        }
    }
}
