/*
 * Fetches weather data from two sources: the app's configured API for a single summary, and a
 * fixed external weather-station service for the station list and for one station's readings.
 * EncontrarEstacaoMaisProxima connects them: a caller loads all stations, picks the code nearest a
 * coordinate, then passes that code to BuscarDadosEstacaoAsync. Each fetch returns an empty or
 * default result on a non-success status and null when an exception is thrown.
 */
using BelveTix.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelveTix.ViewModel
{
    public class ClimaViewModel
    {
        public async Task<ClimaDTO> GetClimaApp(bool Debug)
        {
            try
            {
                // On a non-success status or a body that deserializes to null, the result is this
                // empty ClimaDTO rather than null.
                ClimaDTO Retorno = new ClimaDTO();
                Uri Uri = new Uri(new Config().GetApiUrl(Debug) + new Config().VersaoApi() + "/GetClimaApp");

                System.Diagnostics.Debug.WriteLine("Url Clima:" + new Config().GetApiUrl(Debug) + new Config().VersaoApi() + "/GetClimaApp");

                HttpClient client = new HttpClient { MaxResponseContentBufferSize = int.MaxValue };

                var response = await client.GetAsync(Uri);
                if (response.IsSuccessStatusCode)
                {
                    var obj = JsonConvert.DeserializeObject<ClimaDTO>(await response.Content.ReadAsStringAsync());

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

        public async Task<List<ClimaDTO>> BuscarTodasEstacoesAsync()
        {
            try
            {
                List<ClimaDTO> Retorno = new List<ClimaDTO>();
                // The station list comes from a fixed external address rather than from Config, so
                // no Debug flag applies here.
                Uri Uri = new Uri("https://apitempo.inmet.gov.br/estacoes/T");

                Debug.WriteLine("Url Clima:" + "https://apitempo.inmet.gov.br/estacoes/T");

                HttpClient client = new HttpClient { MaxResponseContentBufferSize = int.MaxValue };

                var response = await client.GetAsync(Uri);
                if (response.IsSuccessStatusCode)
                {
                    var obj = JsonConvert.DeserializeObject<List<ClimaDTO>>(await response.Content.ReadAsStringAsync());

                    if (obj != null)
                        Retorno = obj;
                }
                return Retorno;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                Debug.WriteLine(ex.StackTrace);
                Debug.WriteLine(ex.GetType().FullName);
                return null;
            }
        }

        public async Task<DetalhesClimaDTO> BuscarDadosEstacaoAsync(string CodigoEstacao)
        {
            try
            {
                List<DetalhesClimaDTO> Retorno = new List<DetalhesClimaDTO>();
                // The date segment is built from the device's local clock in yyyy-MM-dd form, so
                // the query follows the device's local day, not UTC.
                string DataBusca = DateTime.Now.ToString("yyyy-MM-dd");
                Uri Uri = new Uri("https://apitempo.inmet.gov.br/estacao/" + DataBusca + "/" + CodigoEstacao);

                Debug.WriteLine("BuscarDadosEstacaoAsync :" + "https://apitempo.inmet.gov.br/estacao/" + DataBusca + "/" + CodigoEstacao);

                HttpClient client = new HttpClient { MaxResponseContentBufferSize = int.MaxValue };

                var response = await client.GetAsync(Uri);
                if (response.IsSuccessStatusCode)
                {
                    var obj = JsonConvert.DeserializeObject<List<DetalhesClimaDTO>>(await response.Content.ReadAsStringAsync());

                    if (obj != null)
                        Retorno = obj;
                }

                // The service answers with a list of readings and only the last element is
                // returned; an empty list gives null through LastOrDefault.
                return Retorno?.LastOrDefault();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(" BuscarDadosEstacaoAsync :" + ex.Message);
                Debug.WriteLine(ex.StackTrace);
                Debug.WriteLine(ex.GetType().FullName);
                return null;
            }
        }

        /// <summary>
        /// Returns the CODIGO of the station whose coordinates are closest to the given point. It
        /// returns null for an empty list or when any coordinate fails to parse.
        /// </summary>
        public string EncontrarEstacaoMaisProxima(List<ClimaDTO> Estacoes, double Latitude, double Longitude)
        {
            try
            {
                string CodigoMaisProximo = null;
                double MenorDistancia = double.MaxValue;

                foreach (var estacao in Estacoes)
                {
                    // Coordinates arrive as text. Replacing a comma with a dot and parsing with
                    // the invariant culture accepts both decimal styles, so "-23,5" and "-23.5"
                    // both become -23.5.
                    double latitudeEstacao = double.Parse(estacao.LATITUDE.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    double longitudeEstacao = double.Parse(estacao.LONGITUDE.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

                    // Distance is taken directly on the degree values and is only used for
                    // ranking. For example, from point (-23.5, -46.6), a station at (-23.4, -46.6)
                    // gives 0.1 and one at (-23.5, -46.8) gives 0.2, so the first wins.
                    double distancia = Math.Sqrt(Math.Pow(Latitude - latitudeEstacao, 2) + Math.Pow(Longitude - longitudeEstacao, 2));

                    // The strict comparison keeps the earlier station when two are equally close.
                    if (distancia < MenorDistancia)
                    {
                        MenorDistancia = distancia;
                        CodigoMaisProximo = estacao.CODIGO;
                    }
                }
                return CodigoMaisProximo;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(" BuscarDadosEstacaoAsync :" + ex.Message);
                Debug.WriteLine(ex.StackTrace);
                Debug.WriteLine(ex.GetType().FullName);
                return null;
            }
        }
    }
}
