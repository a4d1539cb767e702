/*
 * JSON shape for a mesh input, with jagged arrays of points and holes serialized under lowercase
 * names.
 */
using Grasshopper.Kernel;
using Newtonsoft.Json;
using Rhino.Collections;
using Rhino.Geometry;

namespace ZalviVio.Models
{
    public class MeshInput
    {
        [JsonProperty("points")]
        public double[][] Points { get; set; }
        [JsonProperty("holes")]
        public double[][] Holes {get; set;}

    }
}
