/*
 * A new HttpClient is created and disposed for each call, with the caller's timeout read as
 * milliseconds. The body is parsed once into a JObject. Status and Msg come from its "response"
 * object, and LastSessionId comes from the first "functions" entry named S3D.session.start; each
 * is left null when its key is absent.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CalvaDor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvaDor.Services
{
    /// <summary>
    /// Posts a request to the service as JSON and reads its reply into a CalvaDorResponse.
    /// </summary>
    public class SkyCivWebClient
    {
        private readonly string url;

        public SkyCivWebClient(string URL)
        {
            url = URL;
        }

        public async Task<CalvaDorResponse> PostRequest(SkyCivRequestObject request, int timeout)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(timeout) })
            {
                var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                HttpResponseMessage message = await client.PostAsync(url, content).ConfigureAwait(false);
                string body = await message.Content.ReadAsStringAsync().ConfigureAwait(false);
                // Parse throws when the body is not a JSON object, and a timeout or network
                // failure throws from PostAsync. Neither is caught, so Completed is set true only
                // once a reply has been parsed, whatever its HTTP status code.
                JObject reply = JObject.Parse(body);
                JToken session = reply["functions"]?.FirstOrDefault(f => (string)f["function"] == "S3D.session.start");
                return new CalvaDorResponse
                {
                    responseMessage = message,
                    Completed = true,
                    RespJsonObject = reply,
                    ResponseData = body,
                    Status = (string)reply["response"]?["status"],
                    Msg = (string)reply["response"]?["msg"],
                    LastSessionId = (string)session?["session_id"]
                };
            }
        }
    }
}
