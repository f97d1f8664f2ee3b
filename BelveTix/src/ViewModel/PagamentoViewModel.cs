/*
 * Posts the caller's AcessoDTO as JSON to the API's Pagamento route and reads the reply as a list
 * of orders. The base URL comes from Config and depends on the Debug flag. Each call builds its
 * own HttpClient, and the class has no fields, so calls share no state.
 */
using BelveTix.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BelveTix.ViewModel
{
    public class PagamentoViewModel
    {
        /// <summary>
        /// Same contract as HistoricoPedido: it posts Dados with route segment 0. An empty list
        /// means a non-success status or a null body, and null means an exception was thrown.
        /// </summary>
        public async Task<List<PedidoDTO>> Pagamento(bool Debug, AcessoDTO Dados)
        {
            try
            {
                List<PedidoDTO> Retorno = new List<PedidoDTO>();
                // The 0 is concatenated as text, so the path always ends in "/Pagamento/0"
                // whatever Dados holds.
                Uri Uri = new Uri(new Config().GetApiUrl(Debug) + new Config().VersaoApi() + "/Pagamento/" + 0);

                System.Diagnostics.Debug.WriteLine("Url pagamento:" + new Config().GetApiUrl(Debug) + new Config().VersaoApi() + "/Pagamento/" + 0);

                HttpClient client = new HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                StringContent StoreContent = new StringContent(JsonConvert.SerializeObject(Dados), Encoding.UTF8, "application/Json");

                var response = await client.PostAsync(Uri, StoreContent);
                if (response.IsSuccessStatusCode)
                {
                    var obj = JsonConvert.DeserializeObject<List<PedidoDTO>>(await response.Content.ReadAsStringAsync());

                    // A body of the literal JSON null deserializes to null; this check keeps the
                    // empty list instead.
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
