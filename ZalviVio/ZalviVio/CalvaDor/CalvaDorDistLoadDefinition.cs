/*
 * Carries one distributed load on a member for JSON serialization with Newtonsoft.Json. The _A and
 * _B keys hold the magnitudes and positions at the two ends of the load. The node coordinates and
 * SelectAll stay out of the JSON. DeepCopy returns a copy whose coordinate objects are separate
 * from the original's.
 */
using GhcSkyCivPlugin;
using Newtonsoft.Json;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorDistLoadDefinition : CalvaDorGenericLoadDefinition
    {
        public CalvaDorDistLoadDefinition()
        {
        }
        [JsonProperty("member")]
        public int Member { get; set; }

        [JsonIgnore]
        public NodeCoordinates startNodeCoords { get; set; }
        [JsonIgnore]
        public NodeCoordinates endNodeCoords { get; set; }

        [JsonProperty("x_mag_A")]
        public double XStart { get; set; }

        [JsonProperty("y_mag_A")]
        public double YStart { get; set; }

        [JsonProperty("z_mag_A")]
        public double ZStart { get; set; }

        [JsonProperty("position_A")]
        public double StartAt { get; set; }

        [JsonProperty("x_mag_B")]
        public double XEnd { get; set; }

        [JsonProperty("y_mag_B")]
        public double YEnd { get; set; }

        [JsonProperty("z_mag_B")]
        public double ZEnd { get; set; }

        [JsonProperty("position_B")]
        public double EndAt { get; set; }

        [JsonProperty("load_group")]
        public string LoadGroup { get; set; }

        [JsonIgnore]
        public bool SelectAll { get; set; }

        [JsonProperty("axes")]
        public string Axes { get; set; }

        public CalvaDorDistLoadDefinition DeepCopy()
        {
            // MemberwiseClone copies every field, so reference-type members of the copy still
            // point at the original's objects. Strings are immutable, so sharing LoadGroup and
            // Axes cannot carry an edit from one copy to the other.
            CalvaDorDistLoadDefinition other = (CalvaDorDistLoadDefinition)this.MemberwiseClone();
            if (startNodeCoords != null)
            {
                // Rebuilt from x, y and z, so moving the copy's end point leaves the original
                // alone. A null coordinate stays null in the copy.
                other.startNodeCoords = new NodeCoordinates(startNodeCoords.x, startNodeCoords.y, startNodeCoords.z);
            }
            if (endNodeCoords != null)
            {
                other.endNodeCoords = new NodeCoordinates(endNodeCoords.x, endNodeCoords.y, endNodeCoords.z);
            }
            return other;
        }
    }
}
