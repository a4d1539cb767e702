/*
 * Carries the outcome of one HTTP call: the raw response, a completion flag that starts false,
 * status text, parsed JSON and the last session id.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace CalvaDor.Models
{
    public class CalvaDorResponse
    {
        public HttpResponseMessage responseMessage { get; set; }
        public bool Completed { get; set; } = false;
        public string Msg { get; set; }
        public string Status { get; set; }
        public JObject RespJsonObject { get; set; }
        public string ResponseData { get; set; }
        public string LastSessionId { get; set; }
    }
}
