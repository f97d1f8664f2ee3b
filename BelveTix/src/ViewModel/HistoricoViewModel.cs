/*
 * Loads the order history by POSTing the caller's AcessoDTO as UTF-8 JSON to the configured API
 * and reading back a list of PedidoDTO. The path segment after /Historico/ is always the literal
 * 0, and the request body carries the access data.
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
    public class HistoricoViewModel
    {
        public async Task<List<PedidoDTO>> HistoricoPedido(bool Debug, AcessoDTO Dados)
        {
            try
            {
                // A non-success status or a null body leaves this empty list as the result; only
                // an exception makes the method return null.
                List<PedidoDTO> Retorno = new List<PedidoDTO>();
                Uri Uri = new Uri(new Config().GetApiUrl(Debug) + new Config().VersaoApi() + "/Historico/" + 0);

                System.Diagnostics.Debug.WriteLine("Url historico de pedidos:" + new Config().GetApiUrl(Debug) + new Config().VersaoApi() + "/Historico/" + 0);

                HttpClient client = new HttpClient
                {
                    MaxResponseContentBufferSize = int.MaxValue
                };
                // Because Json.NET serializes Dados here, a null Dados is sent as the JSON literal
                // null.
                StringContent StoreContent = new StringContent(JsonConvert.SerializeObject(Dados), Encoding.UTF8, "application/Json");

                var response = await client.PostAsync(Uri, StoreContent);
                if (response.IsSuccessStatusCode)
                {
                    var obj = JsonConvert.DeserializeObject<List<PedidoDTO>>(await response.Content.ReadAsStringAsync());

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
