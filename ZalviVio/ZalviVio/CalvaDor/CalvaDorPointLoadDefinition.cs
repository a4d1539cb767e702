/*
 * Holds one point load for JSON serialization with Newtonsoft.Json, placed by one of three
 * constructors: on a node, at a position along a member, or at x, y, z coordinates. Each
 * constructor sets the index, type, magnitudes and load group. The placement fields of the other
 * two forms stay at 0.
 */
using Newtonsoft.Json;
using System;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorPointLoadDefinition : CalvaDorGenericLoadDefinition
    {

        public CalvaDorPointLoadDefinition()
        {
        }

        public CalvaDorPointLoadDefinition(int index, string type, int node, double xMag, double yMag, double zMag, string loadGroup) : base()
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
        /// Node stays 0 here; Member and Position give the location along the member.
        /// </summary>
        public CalvaDorPointLoadDefinition(int index, string type, int member, double position, double xMag, double yMag, double zMag, string loadGroup) : base()
        {
            this.Index = index;
            this.Type = type;
            this.Member = member;
            this.Position = position;
            this.XMag = xMag;
            this.YMag = yMag;
            this.ZMag = zMag;
            this.LoadGroup = loadGroup;
        }
        /// <summary>
        /// The coordinates have to be mapped to a node or member before the load is sent.
        /// </summary>
        public CalvaDorPointLoadDefinition(int index, string type, double xPos, double yPos, double zPos, double xMag, double yMag, double zMag, string loadGroup) : base()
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
        /// Hides the base Type. The constructors set this one, so reading the object as a
        /// CalvaDorGenericLoadDefinition gives the base property instead.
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
        /// <summary>
        /// These lack JsonIgnore, so they are not excluded the way the moment class excludes its
        /// coordinates.
        /// </summary>
        public double XPos { get; set; }

        public double YPos { get; set; }

        public double ZPos { get; set; }

        /// <summary>
        /// SubType and SelectAll are kept in memory only.
        /// </summary>
        [JsonIgnore]
        public string SubType { get; set; }
    }
}
