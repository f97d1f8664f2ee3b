/*
 * Client for the order API. Each method POSTs the given AcessoDTO as UTF-8 JSON to a path under
 * the base URL and API version chosen by Debug, then reads the JSON reply. Failures come back as
 * fallback values, never as exceptions. Pedido can return three distinct results, while the three
 * status-change methods collapse every failure into false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelveTix.ViewModel
{
    public class PedidoViewModel
    {
        /// <summary>
        /// Returns the order list on success. Returns an empty list on a non-success status or a
        /// JSON null body, and null only when an exception is thrown, such as a network error or
        /// invalid JSON. Callers must handle both the empty and null cases.
        /// </summary>
        public async Task<List<DTO.PedidoDTO>> Pedido(bool Debug, DTO.AcessoDTO Dados)
        {
            try
            {
                List<DTO.PedidoDTO> Retorno = new List<DTO.PedidoDTO>();
                Uri URI = new Uri((new Config().GetApiUrl(Debug)) + (new Config().VersaoApi()) + "/Pedido");

                var Http = new System.Net.Http.HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                var Conteudo = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Dados), System.Text.Encoding.UTF8, "application/Json");
                var Resposta = await Http.PostAsync(URI, Conteudo);

                if (Resposta.IsSuccessStatusCode)
                {
                    List<DTO.PedidoDTO> Pedidos = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DTO.PedidoDTO>>(await Resposta.Content.ReadAsStringAsync());

                    // A body of literally null deserializes to null, so the empty list is kept
                    // instead.
                    if (!(Pedidos is null))
                        Retorno = Pedidos;
                }

                return Retorno;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Start delivery carries no order id in the path, only the fixed 0 segment. The request
        /// body is the only input that can identify what is being started.
        /// </summary>
        public async Task<bool> IniciarEntrega(bool Debug, DTO.AcessoDTO Dados)
        {
            try
            {
                bool Retorno = false;
                Uri URI = new Uri((new Config().GetApiUrl(Debug)) + (new Config().VersaoApi()) + "/Iniciar/0");

                var Http = new System.Net.Http.HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                var Conteudo = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Dados), System.Text.Encoding.UTF8, "application/Json");
                var Resposta = await Http.PostAsync(URI, Conteudo);

                if (Resposta.IsSuccessStatusCode)
                {
                    // The body must be a JSON boolean such as true. Any other body throws, which
                    // the catch turns into false.
                    Retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await Resposta.Content.ReadAsStringAsync());
                }

                return Retorno;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Marks an order as waiting for the customer. False means either the server said no or the
        /// call failed; the two cannot be told apart.
        /// </summary>
        public async Task<bool> AguardandoCliente(bool Debug, DTO.AcessoDTO Dados, int IdPedido)
        {
            try
            {
                bool Retorno = false;
                // The id is appended after the fixed 0 segment: with IdPedido 42 the path ends in
                // /Aguardar/0/42.
                Uri URI = new Uri((new Config().GetApiUrl(Debug)) + (new Config().VersaoApi()) + "/Aguardar/0/" + IdPedido);

                var Http = new System.Net.Http.HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                var Conteudo = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Dados), System.Text.Encoding.UTF8, "application/Json");
                var Resposta = await Http.PostAsync(URI, Conteudo);

                if (Resposta.IsSuccessStatusCode)
                {
                    Retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await Resposta.Content.ReadAsStringAsync());
                }

                return Retorno;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same shape as AguardandoCliente, but for /Finalizar/0/{IdPedido}. With IdPedido 7, a
        /// success reply of true returns true, and any non-success status returns false.
        /// </summary>
        public async Task<bool> ConfirmarEntrega(bool Debug, DTO.AcessoDTO Dados, int IdPedido)
        {
            try
            {
                bool Retorno = false;
                Uri URI = new Uri((new Config().GetApiUrl(Debug)) + (new Config().VersaoApi()) + "/Finalizar/0/" + IdPedido);

                var Http = new System.Net.Http.HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                var Conteudo = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Dados), System.Text.Encoding.UTF8, "application/Json");
                var Resposta = await Http.PostAsync(URI, Conteudo);

                if (Resposta.IsSuccessStatusCode)
                {
                    Retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await Resposta.Content.ReadAsStringAsync());
                }

                return Retorno;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
