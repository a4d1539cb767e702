/*
 * Represents a pressure on one plate, picked by PlateId, with x, y and z magnitudes, a load group
 * and axes. Type and Attributes are left out of the JSON while they are null, so a plain pressure
 * serializes without them. Attributes holds node ids, matching magnitudes and a direction.
 */
using Newtonsoft.Json;

namespace CalvaDor.Models
{
    public class PlatePressure: BaseSeldeZa
    {
        /// <summary>
        /// Initializes an instance of the <see cref="PlatePressure"/> class.
        /// </summary>
        public PlatePressure(int index, string name) : base(index)
        {
            Name = name;
        }

        public PlatePressure() : base(0) { }

        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("plate_id")]
        public int PlateId { get; set; }
        [JsonProperty("x_mag")]
        public double XMag { get; set; }
        [JsonProperty("y_mag")]
        public double YMag { get; set; }
        [JsonProperty("z_mag")]
        public double ZMag { get; set; }
        [JsonProperty("load_group")]
        public string LoadGroup { get; set; }
        [JsonProperty("axes")]
        public string Axes { get; set; }
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }
        /// <summary>
        /// Only Type and Attributes carry this setting. A null LoadGroup or Axes follows the
        /// serializer's default null handling instead.
        /// </summary>
        [JsonProperty("attributes", NullValueHandling = NullValueHandling.Ignore)]
        public PlatePressureAttributes Attributes { get; set; }
    }

    /// <summary>
    /// The three nodes and magnitudes that define a linearly varying (non-uniform) pressure.
    /// </summary>
    public class PlatePressureAttributes
    {
        [JsonProperty("nodes")]
        public int[] Nodes { get; set; }
        /// <summary>
        /// Per the summary, these magnitudes pair with the node ids in Nodes.
        /// </summary>
        [JsonProperty("mags")]
        public double[] Mags { get; set; }
        [JsonProperty("direction")]
        public string Direction { get; set; }
    }
}
