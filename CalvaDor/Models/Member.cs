using Newtonsoft.Json;

namespace CalvaDor.Models
{
    /// <summary>
    /// A member between two nodes. CoordA and CoordB hold the end points until the nodes are
    /// numbered; only the node ids are sent.
    /// </summary>
    public class Member : BaseSeldeZa
    {
        public Member() : base(0) { }

        [JsonProperty("node_A")]
        public int NodeA { get; set; }
        [JsonProperty("node_B")]
        public int NodeB { get; set; }
        [JsonIgnore]
        public Node CoordA { get; set; }
        [JsonIgnore]
        public Node CoordB { get; set; }
        [JsonProperty("section_id")]
        public int SectionId { get; set; } = 1;
        [JsonProperty("type")]
        public string Membertype { get; set; } = "normal";
        [JsonProperty("rotation_angle")]
        public double RotationAngle { get; set; }
        [JsonProperty("fixity_A")]
        public string FixityA { get; set; } = "FFFFFF";
        [JsonProperty("fixity_B")]
        public string FixityB { get; set; } = "FFFFFF";
        public string offset_Ax { get; set; } = "0";
        public string offset_Ay { get; set; } = "0";
        public string offset_Az { get; set; } = "0";
        public string offset_Bx { get; set; } = "0";
        public string offset_By { get; set; } = "0";
        public string offset_Bz { get; set; } = "0";
    }
}
