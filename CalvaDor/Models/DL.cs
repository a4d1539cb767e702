/*
 * Holds one distributed load for the model's distributed_loads table. Every property is always
 * written, and the defaults make a new instance cover the whole member (Position_A 0 to Position_B
 * 100) in global axes under load group "LG".
 */
using Newtonsoft.Json;

namespace CalvaDor.Models
{
    /// <summary>
    /// Distributed load on a member, from position A to position B (percent of its length).
    /// </summary>
    public class DL
    {
        [JsonProperty("member")]
        public int Member { get; set; }
        [JsonProperty("x_mag_A")]
        public double X_mag_A { get; set; }
        [JsonProperty("y_mag_A")]
        public double Y_mag_A { get; set; }
        [JsonProperty("z_mag_A")]
        public double Z_mag_A { get; set; }
        [JsonProperty("x_mag_B")]
        public double X_mag_B { get; set; }
        [JsonProperty("y_mag_B")]
        public double Y_mag_B { get; set; }
        [JsonProperty("z_mag_B")]
        public double Z_mag_B { get; set; }
        [JsonProperty("position_A")]
        public double Position_A { get; set; }
        [JsonProperty("position_B")]
        public double Position_B { get; set; } = 100;
        /// <summary>
        /// The JSON key comes from the attribute, so the lower-case C# name has no effect on what
        /// is sent.
        /// </summary>
        [JsonProperty("load_group")]
        public string load_group { get; set; } = "LG";
        [JsonProperty("axes")]
        public string Axes { get; set; } = "global";
    }
}
