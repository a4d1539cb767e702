/*
 * Holds on/off display toggles and a graphics font size, each mapped to a snake_case JSON key. By
 * default only members, plates and mesh nodes are shown.
 */
using Newtonsoft.Json;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorVisibility
    {
        [JsonProperty("nodes")]
        public bool Nodes { get; set; } = false;

        [JsonProperty("node_labels")]
        public bool NodeLabels { get; set; } = false;

        [JsonProperty("members")]
        public bool Members { get; set; } = true;

        [JsonProperty("member_labels")]
        public bool MemberLabels { get; set; } = false;

        [JsonProperty("plates")]
        public bool Plates { get; set; } = true;

        [JsonProperty("mesh_nodes")]
        public bool MeshNodes { get; set; } = true;

        [JsonProperty("mesh")]
        public bool Mesh { get; set; } = false;

        [JsonProperty("loads")]
        public bool Loads { get; set; } = false;

        [JsonProperty("local_axis")]
        public bool LocalAxis { get; set; } = false;

        /// <summary>
        /// Plain int defaulting to 3; nothing here checks its range.
        /// </summary>
        [JsonProperty("graphics_font_size")]
        public int GraphicsFontSize { get; set; } = 3;
    }
}
