/*
 * Holds one area load for the model's area_loads table. Properties marked NullValueHandling.Ignore
 * are left out of the JSON while they are null, so only the fields that a given load type sets are
 * sent.
 */
using Newtonsoft.Json;

namespace CalvaDor.Models
{
    /// <summary>
    /// Area load over the region bounded by Nodes, of one of the area load types.
    /// </summary>
    public class AreaLoad
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("nodes")]
        public int[] Nodes { get; set; }
        [JsonProperty("members", NullValueHandling = NullValueHandling.Ignore)]
        public int[] Members { get; set; }
        [JsonProperty("mag")]
        public double Mag { get; set; }
        [JsonProperty("mags", NullValueHandling = NullValueHandling.Ignore)]
        public string Mags { get; set; }
        /// <summary>
        /// Direction and LG carry defaults and have no ignore rule, so they are always written even
        /// if never set. Mag, a plain double, is always written too, as 0 when unset.
        /// </summary>
        [JsonProperty("direction")]
        public string Direction { get; set; } = "Y_projected";
        [JsonProperty("elevations", NullValueHandling = NullValueHandling.Ignore)]
        public string Elevations { get; set; }
        [JsonProperty("column_direction", NullValueHandling = NullValueHandling.Ignore)]
        public string ColumnDirection { get; set; }
        [JsonProperty("loaded_members_axis", NullValueHandling = NullValueHandling.Ignore)]
        public string LoadedMemberAxis { get; set; }
        [JsonProperty("distribution_angle", NullValueHandling = NullValueHandling.Ignore)]
        public double? DistributionAngle { get; set; }
        [JsonProperty("LG")]
        public string LG { get; set; } = "LL";
    }
}
