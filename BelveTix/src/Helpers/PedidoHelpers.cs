/*
 * Sends the caller's access data as a JSON POST to one of three service routes and reduces each
 * reply to a bool. Every method builds its address the same way: base URL chosen by Debug, then
 * the API version, then the route. Each call uses its own new HttpClient. The methods share no
 * state and can be called in any order. A bad status, an unexpected body or any exception all come
 * back as false, so callers cannot tell failure from refusal.
 */
using System;
using System.Threading.Tasks;
using BelveTix.DTO;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace BelveTix.Helpers
{
    public class PedidoHelpers
    {
        /// <summary>
        /// True when the body deserializes to a non-null single PedidoDTO. The same route gives a
        /// list in PedidoViewModel, so a JSON array body throws here and yields false.
        /// </summary>
        public async Task<bool> Pedido(bool Debug, AcessoDTO Dados)
        {
            try
            {
                bool Retorno = false;
                // The three strings are joined as they are, so any slash between the base URL and
                // the version must already be in the Config values.
                Uri URI = new Uri((new Config().GetApiUrl(Debug)) + (new Config().VersaoApi()) + "/Pedido");

                var Http = new System.Net.Http.HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                var Conteudo = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Dados), System.Text.Encoding.UTF8, "application/Json");
                var Resposta = await Http.PostAsync(URI, Conteudo);

                if (Resposta.IsSuccessStatusCode)
                {
                    // A body of literal null gives a null order here, and so false.
                    PedidoDTO Pedido = Newtonsoft.Json.JsonConvert.DeserializeObject<PedidoDTO>(await Resposta.Content.ReadAsStringAsync());

                    if (!(Pedido is null))
                        Retorno = true;
                }

                return Retorno;
            }
            catch (Exception)
            {
                // This also catches a malformed address from the Config values and timeouts, so
                // those read the same as an empty reply.
                return false;
            }
        }

        /// <summary>
        /// True only when the service answers true. Failure and refusal both give false.
        /// </summary>
        public async Task<bool> AvisoSonoroNovoPedido(bool Debug, AcessoDTO Dados)
        {
            try
            {
                bool Retorno = false;
                Uri URI = new Uri((new Config().GetApiUrl(Debug)) + (new Config().VersaoApi()) + "/AvisoSonoroNovoPedido");

                var Http = new System.Net.Http.HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                var Conteudo = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Dados), System.Text.Encoding.UTF8, "application/Json");
                var Resposta = await Http.PostAsync(URI, Conteudo);

                if (Resposta.IsSuccessStatusCode)
                {
                    // A body that is not a JSON boolean fails to parse and lands in the catch, so
                    // a garbled reply and a refusal both give false.
                    bool AvisoSonoroNovoPedido = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await Resposta.Content.ReadAsStringAsync());

                    if (AvisoSonoroNovoPedido)
                        Retorno = true;
                }

                return Retorno;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors AvisoSonoroNovoPedido on the route that ends the alert, with the same true-only
        /// contract.
        /// </summary>
        public async Task<bool> EncerrarAvisoSonoroNovoPedido(bool Debug, AcessoDTO Dados)
        {
            try
            {
                bool Retorno = false;
                // Only the route differs from AvisoSonoroNovoPedido, so the body is parsed and
                // judged the same way.
                Uri URI = new Uri((new Config().GetApiUrl(Debug)) + (new Config().VersaoApi()) + "/EncerrarAvisoSonoroNovoPedido");

                var Http = new System.Net.Http.HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                var Conteudo = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Dados), System.Text.Encoding.UTF8, "application/Json");
                var Resposta = await Http.PostAsync(URI, Conteudo);

                if (Resposta.IsSuccessStatusCode)
                {
                    bool AvisoSonoroNovoPedido = Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await Resposta.Content.ReadAsStringAsync());

                    if (AvisoSonoroNovoPedido)
                        Retorno = true;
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
