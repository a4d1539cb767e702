/*
 * Maps one material record to and from JSON with Newtonsoft.Json, each property under the
 * snake_case key given in its attribute.
 */
using Newtonsoft.Json;
using Rhino.Geometry;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorMaterialDefinition
    {

        public CalvaDorMaterialDefinition()
        {
        }
        [JsonProperty("id")]
        public int id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("density")]
        public double Density { get; set; }

        [JsonProperty("elasticity_modulus")]
        public double ElasticityModulus { get; set; }

        [JsonProperty("poissons_ratio")]
        public double PoissonsRatio { get; set; }

        [JsonProperty("yield_strength")]
        public double YieldStrength { get; set; }

        [JsonProperty("ultimate_strength")]
        public double UltimateStrength { get; set; }

        [JsonProperty("class")]
        public string Class { get; set; }
    }
}
