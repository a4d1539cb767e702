/*
 * Holds one plate for the model's plates table. NodeCoordArr and nodesStr are JsonIgnore and are
 * not serialized; only nodes, the ids, is sent, and it is written as null until set. Unlike the
 * Section model, the three thickness overrides are nullable without NullValueHandling.Ignore, so
 * an unset one is written as JSON null rather than left out.
 */
using Newtonsoft.Json;

namespace CalvaDor.Models
{
    /// <summary>
    /// A plate over three or four nodes. NodeCoordArr holds the corners until the nodes are
    /// numbered; nodes then holds their ids.
    /// </summary>
    public class Plate
    {
        [JsonIgnore]
        public Node[] NodeCoordArr { get; set; }
        [JsonProperty("nodes")]
        public int[] nodes { get; set; }
        [JsonIgnore]
        public string nodesStr { get; set; }
        [JsonProperty("material_id")]
        public int MaterialId { get; set; }
        [JsonProperty("thickness")]
        public double Thickness { get; set; }
        [JsonProperty("is_meshed")]
        public bool is_meshed { get; set; }
        [JsonProperty("rotZ")]
        public double rotZ { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; } = "auto";
        [JsonProperty("offset")]
        public double Offset { get; set; }
        [JsonProperty("diaphragm")]
        public string Diaphragm { get; set; } = "no";
        [JsonProperty("membrane_thickness")]
        public double? MembraneThickness { get; set; }
        [JsonProperty("shear_thickness")]
        public double? ShearThickness { get; set; }
        [JsonProperty("bending_thickness")]
        public double? BendingThickness { get; set; }
        [JsonProperty("drilling_stiffness_factor")]
        public double DrillStiffFact { get; set; } = 1;
        [JsonProperty("state")]
        public string State { get; set; } = "stress";
        /// <summary>
        /// Holes starts as an empty array, so a plate with no holes sends [] rather than null.
        /// </summary>
        [JsonProperty("holes")]
        public string[] Holes { get; set; } = new string[0];
    }
}
