using Newtonsoft.Json;

namespace CalvaDor.Models
{
    /// <summary>
    /// Point load on a node (type "n") or on a member at a position (type "m").
    /// </summary>
    public class PL : BaseSeldeZa
    {
        public PL() : base(0) { }

        [JsonProperty("type")]
        public string type { get; set; } = "n";
        [JsonProperty("node")]
        public int Node { get; set; }
        [JsonProperty("member")]
        public int Member { get; set; }
        [JsonProperty("position")]
        public double position { get; set; }
        [JsonProperty("x_mag")]
        public double X_mag { get; set; }
        [JsonProperty("y_mag")]
        public double Y_mag { get; set; }
        [JsonProperty("z_mag")]
        public double Z_mag { get; set; }
        [JsonProperty("load_group")]
        public string load_group { get; set; } = "LG";
    }
}
