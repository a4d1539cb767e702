/*
 * Holds a moment load for JSON output through Newtonsoft.Json under snake_case keys. One set of
 * constructors places it on a node by type and node id, and another places it on a member at a
 * position. The seven-argument form chains through the node form before it sets the magnitudes and
 * the load group.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvaDor.Models
{
    /// <summary>
    /// Moment applied at a node, identified by Node. Type defaults to "n".
    /// </summary>
    public class Moment : BaseSeldeZa
    {
        [JsonProperty("type")]
        public string Type { get; set; } = "n";
        /// <summary>
        /// Initializes an instance of the <see cref="Moment"/> class.
        /// </summary>
        /// <param name="index"></param>
        public Moment(int index) : base(index) { }
        public Moment(int index, string name) : base(index) { Name = name; }
        public Moment() : base(0) { }
        /// <summary>
        /// The type passed in replaces the default "n".
        /// </summary>
        public Moment(int index, string type, int node) : base(index) { Type = type; Node = node; }
        public Moment(int index, string type, int node, double x, double y, double z, string loadGroup) : this(index, type, node)
        {
            XMag = x;
            YMag = y;
            ZMag = z;
            LoadGroup = loadGroup;
        }
        /// <summary>
        /// This form leaves Node at 0, and the node form leaves Member and position at 0. These
        /// ints are not nullable, so the unused keys are still written as 0.
        /// </summary>
        public Moment(int index, string type, int member, double position) : base(index) { Type = type; Member = member; this.position = position; }

        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("x_mag")]
        public double XMag { get; set; }
        [JsonProperty("y_mag")]
        public double YMag { get; set; }
        [JsonProperty("z_mag")]
        public double ZMag { get; set; }
        /// <summary>
        /// Only the seven-argument constructor or a direct set replaces this "LG" default.
        /// </summary>
        [JsonProperty("load_group")]
        public string LoadGroup { get; set; } = "LG";
        [JsonProperty("node")]
        public int Node { get; set; }
        [JsonProperty("member")]
        public int Member { get; set; }
        [JsonProperty("position")]
        public double position { get; set; }
    }
}
