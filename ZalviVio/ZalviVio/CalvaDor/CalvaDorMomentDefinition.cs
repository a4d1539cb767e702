/*
 * Holds one moment load for JSON serialization with Newtonsoft.Json. One constructor places it on
 * a node number. The other places it at x, y, z coordinates, which the JSON leaves out, so a
 * moment built that way keeps Node at 0 until something sets it.
 */
using Newtonsoft.Json;
using System;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorMomentDefinition : CalvaDorGenericLoadDefinition
    {

        public CalvaDorMomentDefinition()
        {
        }
        public CalvaDorMomentDefinition(int index, string type, int node, double xMag, double yMag, double zMag, string loadGroup) : base()
        {
            this.Index = index;
            this.Type = type;
            this.Node = node;
            this.XMag = xMag;
            this.YMag = yMag;
            this.ZMag = zMag;
            this.LoadGroup = loadGroup;
        }

        /// <summary>
        /// Sets no Node, Member or Position, so all three keep their default of 0.
        /// </summary>
        public CalvaDorMomentDefinition(int index, string type, double xPos, double yPos, double zPos, double xMag, double yMag, double zMag, string loadGroup)
        {
            this.Index = index;
            this.Type = type;
            this.XPos = xPos;
            this.YPos = yPos;
            this.ZPos = zPos;
            this.XMag = xMag;
            this.YMag = yMag;
            this.ZMag = zMag;
            this.LoadGroup = loadGroup;
        }

        [JsonProperty("x_mag")]
        public double XMag { get; set; }

        [JsonProperty("y_mag")]
        public double YMag { get; set; }

        [JsonProperty("z_mag")]
        public double ZMag { get; set; }

        [JsonProperty("load_group")]
        public string LoadGroup { get; set; }

        /// <summary>
        /// Hides the base Type. The constructors assign this one, so code that reads the object as
        /// a CalvaDorGenericLoadDefinition sees the base property, not this value.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("node")]
        public int Node { get; set; }
        [JsonProperty("member")]
        public int Member { get; set; }
        [JsonProperty("position")]
        public double Position { get; set; }

        [JsonIgnore]
        public bool SelectAll { get; set; }
        [JsonIgnore]
        public double XPos { get; set; }

        [JsonIgnore]
        public double YPos { get; set; }

        [JsonIgnore]
        public double ZPos { get; set; }

        [JsonIgnore]
        public string SubType { get; set; }
    }
}
