/*
 * Shapes the pieces of a request body. Each step serializes as an object with a "function" name
 * and its "arguments", which are either a string map or a Report. RequestOptions adds validation,
 * data-only and timeout settings, and translator_settings carries a plate-import switch.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalvaDor.Models
{
    public class Function
    {
        [JsonProperty("function")]
        public string step { get; set; }
        [JsonProperty("arguments")]
        public Dictionary<string, string> Arguments { get; set; }

        public Function(string func_string, Dictionary<string, string> args)
        {
            this.step = func_string;
            this.Arguments = args;
        }
    }

    public class ReportFunction
    {
        [JsonProperty("function")]
        public string step { get; set; }
        [JsonProperty("arguments")]
        public Report report { get; set; }

        public ReportFunction(string func_string, Report args)
        {
            step = func_string;
            report = args;
        }
    }

    public class translator_settings
    {
        /// <summary>
        /// With no JsonProperty attribute, the property name itself, import_plates, becomes the
        /// JSON key. It defaults to true.
        /// </summary>
        public bool import_plates { get; set; } = true;

        public translator_settings() { }
    }

    public class RequestOptions
    {
        [JsonProperty("validate_input")]
        public bool ValidateInput { get; set; } = true;
        [JsonProperty("response_data_only")]
        public bool ResponseDataOnly { get; set; } = false;
        [JsonProperty("timeout")]
        public int Timeout { get; set; } = 30000;       // Default 30 seconds

        public RequestOptions() { }
    }
}
