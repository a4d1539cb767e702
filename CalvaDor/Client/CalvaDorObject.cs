/*
 * Posts a request object to a web API through SkyCivWebClient, then returns its parsed result, or
 * a new response holding only the status when no result arrived.
 */
using CalvaDor.Models;
using CalvaDor.Services;
using Newtonsoft.Json;

namespace CalvaDor.Client
{
    public class CalvaDorObject
    {
        public CalvaDorResponse Request(SkyCivRequestObject requestObj)
        {
            // The endpoint comes from CALVADOR_API_URL, falling back to the fixed URL when unset.
            var client = new SkyCivWebClient(URL: System.Environment.GetEnvironmentVariable("CALVADOR_API_URL") ?? "https://api.skyciv.com:8085/v3");
            int timeout = requestObj.options.Timeout;
            var response = client.PostRequest(requestObj, timeout);

            CalvaDorResponse apiResponse = new CalvaDorResponse();
            if (response != null && response.Result != null)
            {
                apiResponse = response.Result;
            }else
            {
                // A null response leaves Status null.
                apiResponse.Status = response?.Status.ToString();
            }

            return apiResponse;
        }
    }
}
