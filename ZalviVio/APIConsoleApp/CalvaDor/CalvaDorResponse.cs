/*
 * Shapes a service reply as a root object wrapping one response that holds data strings, a
 * message, a status code and a session id.
 */
using System.Collections.Generic;

namespace APIConsoleApp.CalvaDor
{
    class CalvaDorRootResponse
    {
        public CalvaDorResponse response { get; set; }
    }
    class CalvaDorResponse
    {
        public List<string> data { get; set; }
        public string msg { get; set; }

        public int status { get; set; }
        public string session_id { get; set; }
    }

}
