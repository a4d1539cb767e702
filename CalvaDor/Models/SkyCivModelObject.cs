/*
 * Each part table is a dictionary keyed by int, which Newtonsoft.Json writes as a JSON object with
 * the keys as text property names (key 1 becomes "1"). Every table starts empty rather than null,
 * so a kind of part the model lacks is sent as {}.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalvaDor.Models
{
    /// <summary>
    /// The model sent to the service. Every part is keyed by its 1-based id.
    /// </summary>
    public class SkyCivModelObject
    {
        [JsonProperty("settings")]
        public Settings Settings { get; set; } = new Settings();
        [JsonProperty("nodes")]
        public IDictionary<int, Node> Nodes { get; set; } = new Dictionary<int, Node>();
        [JsonProperty("members")]
        public IDictionary<int, Member> Members { get; set; } = new Dictionary<int, Member>();
        [JsonProperty("plates")]
        public IDictionary<int, Plate> Plates { get; set; } = new Dictionary<int, Plate>();
        [JsonProperty("sections")]
        public IDictionary<int, Section> Sections { get; set; } = new Dictionary<int, Section>();
        [JsonProperty("materials")]
        public IDictionary<int, Material> Materials { get; set; } = new Dictionary<int, Material>();
        [JsonProperty("supports")]
        public IDictionary<int, Support> Supports { get; set; } = new Dictionary<int, Support>();
        [JsonProperty("point_loads")]
        public IDictionary<int, PL> PointLoads { get; set; } = new Dictionary<int, PL>();
        [JsonProperty("moments")]
        public IDictionary<int, Moment> Moments { get; set; } = new Dictionary<int, Moment>();
        [JsonProperty("distributed_loads")]
        public IDictionary<int, DL> DistributedLoads { get; set; } = new Dictionary<int, DL>();
        /// <summary>
        /// AreaLoads and LoadCombinations hold dynamic values, so any object can be stored there.
        /// The serializer writes each value in its own runtime shape, while the typed tables get
        /// their keys from their classes' JsonProperty names.
        /// </summary>
        [JsonProperty("area_loads")]
        public IDictionary<int, dynamic> AreaLoads { get; set; } = new Dictionary<int, dynamic>();
        /// <summary>
        /// Some JSON keys differ from the C# names: PlatePressures is written as "pressures" and
        /// PointLoads as "point_loads", so code reading the JSON has to use the attribute names.
        /// </summary>
        [JsonProperty("pressures")]
        public IDictionary<int, PlatePressure> PlatePressures { get; set; } = new Dictionary<int, PlatePressure>();
        [JsonProperty("self_weight")]
        public IDictionary<int, SelfWeight> SelfWeight { get; set; } = new Dictionary<int, SelfWeight>();
        [JsonProperty("load_combinations")]
        public Dictionary<int, dynamic> LoadCombinations { get; set; } = new Dictionary<int, dynamic>();
    }
}
