/*
 * Sends a DTO to the courier-location endpoint as a fire-and-forget JSON POST, returning nothing
 * to the caller.
 */
using System;
using System.Diagnostics;

namespace BelveTix.Helpers
{
    public class LocalizacaoHelpers
    {
        /// <summary>
        /// async void, so callers cannot await it or see its outcome. Every exception is caught
        /// here and the method returns quietly.
        /// </summary>
        public async void SaveLocation(bool Debug, BelveTix.DTO.BaseDTO Dados)
        {
            try
            {
                // The address is the API base for the Debug flag, then the API version, then the
                // path. It is built the same way as in the view models.
                Uri URI = new Uri((new Config().GetApiUrl(Debug)) + (new Config().VersaoApi()) + "/LocalizacaoEntregador");

                var http = new System.Net.Http.HttpClient { MaxResponseContentBufferSize = int.MaxValue };
                // SerializeObject uses the runtime type, so a derived DTO sends all of its
                // properties, not just the two in BaseDTO.
                var content = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Dados), System.Text.Encoding.UTF8, "application/json");
                var response = await http.PostAsync(URI, content);

                if (response.IsSuccessStatusCode)
                {
                    Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
