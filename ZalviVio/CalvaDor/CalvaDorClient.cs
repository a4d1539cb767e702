/*
 * Builds request bodies for the remote v3 API and posts them. A CalvaDorObject serializes to an
 * auth block and an ordered functions array, each entry naming an API function with its arguments.
 * Main sends a session start through SetAndSolve. SolveByAPI sends a session start followed by a
 * model set that carries a CalvaDorModel, and also saves that JSON to disk.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvaDor
{
    /// <summary>
    /// Argument bag for one API function; under default serializer settings null properties are
    /// still written, so a bare session start carries all three keys as null.
    /// </summary>
    public class Arguments
    {
        public List<string> section_map { get; set; }
        public Dictionary<string,object> model { get; set; }

        /// <summary>
        /// Typed as object, so whatever model is assigned, such as a CalvaDorModel, is serialized
        /// as it stands under the key s3d_model.
        /// </summary>
        [JsonProperty("s3d_model")]
        
        public object S3dModel { get; set; }

    }

    public class FunctionObject
    {
        public string function { get; set; }
        public Arguments arguments { get; set; }
    }
    public class CalvaDorAuth
    {
        [JsonProperty("username")]
        public string username { get; set; }
        [JsonProperty("key")]
        public string key { get; set; }

        /// <summary>
        /// Has no JsonProperty, so it is written under its own name; neither request built here
        /// sets it, so it goes out as null.
        /// </summary>
        public string session_id { get; set; }

        public CalvaDorAuth()
        {

        }
    
    }
    public class CalvaDorClient
    {
        /// <summary>
        /// One HttpClient is shared by every call from this class for the life of the process.
        /// </summary>
        static HttpClient client = new HttpClient();
        /// <summary>
        /// Sends a request whose first function is a session start, with the credentials set just
        /// below.
        /// </summary>
        public static void Main(string[] args)
        {
            CalvaDorObject calvaDorObject = new CalvaDorObject();
            CalvaDorAuth calvaDorAuth = new CalvaDorAuth();
            calvaDorAuth.username = "test.user@example.com";
            calvaDorAuth.key = "YOUR_API_KEY";


            FunctionObject[] functions = new FunctionObject[10];
            FunctionObject startFunction = new FunctionObject();
            startFunction.function = "S3D.session.start";
            Arguments arguments = new Arguments();
            startFunction.arguments = arguments;
            functions[0] = startFunction;

            calvaDorObject.auth = calvaDorAuth;
            calvaDorObject.functions = functions;

            SetAndSolve(calvaDorObject);
            

        }

        /// <summary>
        /// Posts to the port-8085 endpoint and blocks on .Result for the response, then prints the
        /// body; EnsureSuccessStatusCode runs after the print, so an error body is still shown
        /// before the exception.
        /// </summary>
        private async static void SetAndSolve(CalvaDorObject calvaDorObject)
        {
            var json = JsonConvert.SerializeObject(calvaDorObject);
            var req = new StringContent(json);
            client.Timeout = TimeSpan.FromMinutes(2);

            HttpResponseMessage response = client.PostAsync("https://api.skyciv.com:8085/v3", req).Result;
            string contents = await response.Content.ReadAsStringAsync();
            System.Console.WriteLine(contents);
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Puts the session start before S3D.model.set in one request, so the model is sent
        /// together with the call that opens the session.
        /// </summary>
        public async static void SolveByAPI(CalvaDorModel obj)
        {
            CalvaDorObject calvaDorObject = new CalvaDorObject();
            CalvaDorAuth calvaDorAuth = new CalvaDorAuth();
            calvaDorAuth.username = "api.user@example.com";
            calvaDorAuth.key = "YOUR_API_KEY";


            FunctionObject[] functions = new FunctionObject[2];
            FunctionObject startFunction = new FunctionObject();
            startFunction.function = "S3D.session.start";
            Arguments arguments = new Arguments();
            startFunction.arguments = arguments;

            FunctionObject modelSetFunction = new FunctionObject();
            modelSetFunction.function = "S3D.model.set";
            Arguments modelSetArguments = new Arguments();
            modelSetArguments.S3dModel = obj;
            modelSetFunction.arguments = modelSetArguments;
            functions[0] = startFunction;
            functions[1] = modelSetFunction;

            calvaDorObject.auth = calvaDorAuth;
            calvaDorObject.functions = functions;

            // The JSON sent is kept in the user's SC folder, replacing the previous call's; the
            // response is then requested and released.
            var request = (HttpWebRequest)WebRequest.Create("https://api.skyciv.com/v3");
            request.Method = "POST";
            // The one serialized string feeds both the request body and the saved file.
            string json =JsonConvert.SerializeObject(calvaDorObject);
            var byteArray = System.Text.Encoding.UTF8.GetBytes(json);
            request.ContentType = "application/json";
            // ContentLength is the UTF-8 byte count, not the character count, so non-ASCII text in
            // the model still gives a matching length.
            request.ContentLength = byteArray.Length;
            var dataStream = request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Close();
            // The folder is created first because File.WriteAllText does not create missing
            // directories; CreateDirectory does nothing when the folder exists.
            string pathString = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SC", "Family.json");
            Directory.CreateDirectory(Path.GetDirectoryName(pathString));
            File.WriteAllText(pathString,json);
            // The response is closed without being read; GetResponse throws a WebException for an
            // error status.
            request.GetResponse().Close();
           
        }
    }

    /// <summary>
    /// Top-level request body, serialized as an object with the keys auth and functions.
    /// </summary>
    public class CalvaDorObject
    {
        [JsonProperty("auth")]
        public CalvaDorAuth auth { get; set; }
        [JsonProperty("functions")]
        public FunctionObject[] functions { get; set; }

    }
}
