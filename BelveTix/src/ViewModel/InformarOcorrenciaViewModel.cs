/*
 * Reports an occurrence for one order by POSTing the caller's AcessoDTO as JSON to the configured
 * API and reading the reply as a boolean. The order id is the last path segment, after a literal
 * 0.
 */
using BelveTix.DTO;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelveTix.ViewModel
{
    public class InformarOcorrenciaViewModel
    {
        public async Task<bool> Ocorrencia(bool Debug, AcessoDTO Dados, int IdPedido)
        {
            try
            {
                // False covers three cases: a non-success status, a reply of false, and any
                // exception. Callers therefore cannot tell a rejection from a failed call.
                bool Retorno = false;

                Uri Uri = new Uri(new Config().GetApiUrl(Debug) + new Config().VersaoApi() + "/Ocorrencia/" + 0 + "/" + IdPedido);

                System.Diagnostics.Debug.WriteLine("Url informar ocorrencia:" + new Config().GetApiUrl(Debug) + new Config().VersaoApi() + "/Ocorrencia/" + 0 + "/" + IdPedido);

                HttpClient client = new HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                StringContent StoreContent = new StringContent(JsonConvert.SerializeObject(Dados), Encoding.UTF8, "application/Json");

                var response = await client.PostAsync(Uri, StoreContent);
                if (response.IsSuccessStatusCode)
                {
                    // A body that is not a JSON boolean, such as text or an object, makes
                    // deserialization throw, so the catch returns false.
                    Retorno = JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
                }
                return Retorno;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                System.Diagnostics.Debug.WriteLine(ex.StackTrace);
                System.Diagnostics.Debug.WriteLine(ex.GetType().FullName);
                return false;
            }
        }
    }
}
