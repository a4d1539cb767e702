/*
 * Models a structural model for JSON export. CalvaDorModel maps each JSON section to a dictionary
 * keyed by string id. MemberDefinition links two node ids with a section id, while its coordinate
 * fields, left out of the JSON, decide equality, so the same segment with the same section matches
 * in either direction.
 */
using System;
using System.Collections.Generic;
using ZalviVio.CalvaDor;

namespace CalvaDor
{
    /// <summary>
    /// Node ids and section id go to the JSON; the coordinate fields never do and serve only
    /// comparison and hashing.
    /// </summary>
    public class MemberDefinition : IComparable
    {
        [Newtonsoft.Json.JsonProperty("node_A")]
        public int startNodeId;
        [Newtonsoft.Json.JsonIgnore]
        public GhcSkyCivPlugin.NodeCoordinates startNodeCoordinates;
        [Newtonsoft.Json.JsonProperty("node_B")]
        public int endNodeId;
        [Newtonsoft.Json.JsonIgnore]
        public GhcSkyCivPlugin.NodeCoordinates endNodeCoordinates;
        [Newtonsoft.Json.JsonProperty("section_id")]
        public int sectionId;

        /// <summary>
        /// Returns 0 for the same segment and section in either direction and -1 for anything else,
        /// null and other types included; it never returns 1, so it works as a match test, not an
        /// ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is MemberDefinition other)
            {
                // Example: a member from (0,0,0) to (5,0,0) with section 2 matches one from
                // (5,0,0) to (0,0,0) with section 2, but not one with section 3.
                if ((startNodeCoordinates.Equals(other.startNodeCoordinates) 
                    && endNodeCoordinates.Equals(other.endNodeCoordinates)
                    ||(startNodeCoordinates.Equals(other.endNodeCoordinates) 
                    && endNodeCoordinates.Equals(other.startNodeCoordinates)))
                    && sectionId == other.sectionId)
                    return 0;
                else
                    return -1;
            }
            else
                return -1;
        }

        /// <summary>
        /// Mirrors CompareTo and ignores node ids, so two members with equal coordinates and
        /// section are equal even when their node_A and node_B differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as MemberDefinition;
            return other != null &&
                   (startNodeCoordinates.Equals(other.startNodeCoordinates) 
                    && endNodeCoordinates.Equals(other.endNodeCoordinates)
                    || (startNodeCoordinates.Equals(other.endNodeCoordinates)
                    && endNodeCoordinates.Equals(other.startNodeCoordinates)))
                   && sectionId == other.sectionId;
        }

        /// <summary>
        /// Direction is ignored here as by Equals: the end hashes are added without order, so A to
        /// B and B to A hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -247052026;
            hashCode = hashCode * -1521134295 + startNodeCoordinates.GetHashCode();
            hashCode += endNodeCoordinates.GetHashCode();
            hashCode = hashCode * -1521134295 + sectionId.GetHashCode();
            return hashCode;
        }

       
    }
    /// <summary>
    /// One section entry: the load_section string array and the id of the material it uses.
    /// </summary>
    public class CalvaDorLoadSection
    {
        public CalvaDorLoadSection()
        {

        }
        [Newtonsoft.Json.JsonProperty("load_section")]
        public string[] sectionArr { get; set; }

        [Newtonsoft.Json.JsonProperty("material_id")]
        public int MaterialId { get; set; }

    }

    /// <summary>
    /// Each part of the exported model is a dictionary keyed by string id, the keys becoming JSON
    /// object keys; a dictionary left unset is written as null under default serializer settings.
    /// </summary>
    public class CalvaDorModel
    {
        [Newtonsoft.Json.JsonProperty("settings")]
        public CalvaDorSettings Settings { get; set; }
        [Newtonsoft.Json.JsonProperty("nodes")]
        public Dictionary<string, GhcSkyCivPlugin.NodeCoordinates> Nodes { get; set; }
        [Newtonsoft.Json.JsonProperty("members")]
        public Dictionary<string, MemberDefinition> Members { get; set; }
        [Newtonsoft.Json.JsonProperty("sections")]
        public Dictionary<string, CalvaDorLoadSection> Sections { get; set; }
        [Newtonsoft.Json.JsonProperty("materials")]
        public Dictionary<string, CalvaDorMaterialDefinition> Materials { get; set; }
        [Newtonsoft.Json.JsonProperty("supports")]
        public Dictionary<string, CalvaDorSupportObj> Supports { get; set; }
        [Newtonsoft.Json.JsonProperty("point_loads")]
        public Dictionary<string, CalvaDorPointLoadDefinition> Pointloads { get; set; }
        [Newtonsoft.Json.JsonProperty("distributed_loads")]
        public Dictionary<string, CalvaDorDistLoadDefinition> DistLoads { get; set; }
        [Newtonsoft.Json.JsonProperty("plates")]
        public Dictionary<string,CalvaDorPlateDefinition> PlateDict { get; set; }
        [Newtonsoft.Json.JsonProperty("pressures")]
        public Dictionary<string,CalvaDorPressureDefinition> PlatePressures { get; set; }
        [Newtonsoft.Json.JsonProperty("self_weight")]
        public Dictionary<string,CalvaDorSelfWeight> SelfWeights { get; set; }

        public CalvaDorModel()
        {

        }

    }
}
