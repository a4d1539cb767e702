/*
 * Defines the Newtonsoft.Json shapes of a request (auth, options and a list of functions) and of a
 * support, which carries a node, a support type, direction and restraint codes and six numeric
 * values. JsonProperty attributes fix the JSON keys regardless of the C# member names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalvaDor.Models
{
    public class SkyCivRequestObject
    {
        [JsonProperty("auth")]
        public Authentication Auth { get; set; }

        [JsonProperty("options")]
        public RequestOptions options { get; set; }

        [JsonProperty("functions")]
        public List<Function> Functions { get; set; }
        /// <summary>
        /// Creates all three members up front, so callers can add functions directly and
        /// serialization never writes them as null.
        /// </summary>
        public SkyCivRequestObject()
        {
            Auth = new Authentication();
            options = new RequestOptions();
            Functions = new List<Function>();
        }
    }
    public class Support: BaseSeldeZa
    {
        [JsonProperty("node")]
        public int Node = 0;
        /// <summary>
        /// "node" for a support on Node, "line" for one along the nodes listed in Nodes.
        /// </summary>
        [JsonProperty("type")]
        public string Type = "node";
        /// <summary>
        /// Left null for a node support, and then the key is omitted from the JSON.
        /// </summary>
        [JsonProperty("nodes", NullValueHandling = NullValueHandling.Ignore)]
        public string Nodes;
        [JsonProperty("direction_code")]
        public string DirectionCode = "BBBBBB";

        [JsonProperty("restraint_code")]
        public string RestraintCode = "RRRRRR";

        [JsonProperty("tx")]
        public double Tx = 0;
        [JsonProperty("ty")]
        public double Ty = 0;
        [JsonProperty("tz")]
        public double Tz = 0;
        [JsonProperty("rx")]
        public double Rx = 0;
        [JsonProperty("ry")]
        public double Ry = 0;
        [JsonProperty("rz")]
        public double Rz = 0;

        /// <summary>
        /// Keeps index 0 and every field default, and lets Newtonsoft.Json construct the object
        /// when deserializing.
        /// </summary>
        public Support() : base(0) { }

        /// <summary>
        /// Type and direction code keep their defaults, and all six numeric values stay 0.
        /// </summary>
        public Support(int index, int node, string restraint_Code): base(index)
        {
            Node = node;
            RestraintCode = restraint_Code;
        }

        /// <summary>
        /// The this. prefix is required because the parameters share the field names.
        /// </summary>
        public Support(int index, int node, string restraint_Code, double Tx, double Ty, double Tz, double Rx, double Ry, double Rz) : base(index)
        {
            Node = node;
            RestraintCode = restraint_Code;

            this.Tx = Tx;
            this.Ty = Ty;
            this.Tz = Tz;
            this.Rx = Rx;
            this.Ry = Ry;
            this.Rz = Rz;
        }

    }
}
