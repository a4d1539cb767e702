/*
 * Models the plates of a structure for JSON serialization with Newtonsoft.Json. CalvaDorPlates
 * wraps a string-keyed dictionary of CalvaDorPlateDefinition, written under "plates". Each
 * definition carries its node list, material id and plate settings. Material names, node lookups,
 * corner nodes and the quad and triangle flags live only in memory.
 */
using ZalviVio.CalvaDor;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorPlates
    {

        public CalvaDorPlates()
        {
        }
        [JsonProperty("plates")]
        public Dictionary<string, CalvaDorPlateDefinition> PlateDict { get; set; }

        [JsonIgnore]
        public string MaterialSection { get; set; }
        [JsonIgnore]
        public double Thickness { get; set; }
        /// <summary>
        /// Declared without override, so it runs only when called through a CalvaDorPlates
        /// reference. A null PlateDict throws. A key "3" with Nodes "5,6,7" gives the line
        /// "3@5,6,7".
        /// </summary>
        public string ToString()
        {
            System.Text.StringBuilder plateText = new System.Text.StringBuilder("");
            foreach (KeyValuePair<string, CalvaDorPlateDefinition> kvPair in this.PlateDict)
            {
                plateText.Append(kvPair.Key).Append("@").Append(kvPair.Value.Nodes).Append(Environment.NewLine);
            }
            return plateText.ToString();
        }
    }

    public class CalvaDorPlateDefinition
    {

        [JsonProperty("nodes")]
        public string Nodes { get; set; }

        /// <summary>
        /// Not serialized; of the node data, only the Nodes string reaches the JSON.
        /// </summary>
        [JsonIgnore]
        public Dictionary<int, global::CalvaDor.Models.Node> NodeDict { get; set; }

        [JsonProperty("material_id")]
        public int MaterialId { get; set; }
        [JsonIgnore]

        public string Material { get; set; }
        /// <summary>
        /// Unless set otherwise, a plate goes out 5.0 thick, meshed, unrotated, of type mindlin,
        /// with offset 0 and in state stress.
        /// </summary>
        [JsonProperty("thickness")]

        public double Thickness { get; set; } = 5.0;
        [JsonProperty("isMeshed")]

        public bool Meshed { get; set; } = true;
        [JsonProperty("rotZ")]

        public int RotZ { get; set; } = 0;
        [JsonProperty("type")]

        public string Type { get; set; } = "mindlin";
        [JsonProperty("offset")]

        public double Offset { get; set; } = 0.0;
        [JsonProperty("state")]

        public string State { get; set; } = "stress";
        [JsonIgnore]
        public bool Quad { get; set; } = false;
        [JsonIgnore]
        public bool Triangle { get; set; } = false;

        [JsonIgnore]
        public global::CalvaDor.Models.Node NodeCoordinatesA { get; set; }
        [JsonIgnore]
        public global::CalvaDor.Models.Node NodeCoordinatesB { get; set; }
        [JsonIgnore]
        public global::CalvaDor.Models.Node NodeCoordinatesC { get; set; }

        [JsonIgnore]
        public global::CalvaDor.Models.Node NodeCoordinatesD { get; set; }
    }
}
