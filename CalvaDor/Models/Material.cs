/*
 * Describes a material whose fields serialize under snake_case keys, while the base class keeps
 * Index out of the JSON. An empty constructor uses index 0. Another sets the index and name. The
 * full constructor chains to the named one and then fills the mechanical properties.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvaDor.Models
{
    public class Material: BaseSeldeZa
    {
        /// <summary>
        /// Initializes an instance of the <see cref="Material"/> class.
        /// </summary>
        public Material(int index, string name) : base(index)
        {
            Name = name;
        }

        public Material() : base(0) { }

        /// <summary>
        /// Values are stored exactly as given, with no conversion or range check; the chained
        /// constructor sets the index and name first.
        /// </summary>
        public Material(int index, string name, double elasticityModulus, double density, double poissonsRatio, double yieldStrength, double ultimateStrength, string materialClass) : this(index, name)
        {
            Elasticity_modulus = elasticityModulus;
            Density = density;
            Poissons_ratio = poissonsRatio;
            YieldStrength = yieldStrength;
            UltimateStrength = ultimateStrength;
            Class = materialClass;
        }

        [JsonProperty("version")]
        public string Version = "1";
        [JsonProperty("name")]
        public string Name = "";
        [JsonProperty("density")]
        public double Density = 0;
        [JsonProperty("elasticity_modulus")]
        public double Elasticity_modulus = 0;
        [JsonProperty("poissons_ratio")]
        public double Poissons_ratio = 0;
        [JsonProperty("class")]
        public string Class = "";
        [JsonProperty("yield_strength")]
        public double YieldStrength = 0;
        [JsonProperty("ultimate_strength")]
        public double UltimateStrength = 0;
    }
}
