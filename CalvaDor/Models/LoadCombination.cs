using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvaDor.Models
{
    /// <summary>
    /// The load combination is a mathematically calculated weighted average between 
    /// multiple independent loading conditions applied to the structure. Extreme results for stress, 
    /// rotation, and deflection are evaluated within each load combination and, in turn, the maximum 
    /// stresses in all the load combinations are used for the beam and the connection design.
    /// 
    /// As such, a load combination specifies the intended weighted-average of seperately applied 
    /// factored loads for appropriate interaction of factored loads. The calculation for load combinations 
    /// are usually predefined in a particular building code and usually account for load reductions instead 
    /// of having the designer enter manual factors for all load cases.
    /// </summary>
    public class LoadCombination: BaseSeldeZa
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("criteria")]
        public string Criteria { get; set; }
        [JsonProperty("default")]
        public double Default { get; set; }
        /// <summary>
        /// The JSON keys DL1, SW1 and WIND1 name load groups directly. SW1 matches the default
        /// LoadGroup of SelfWeight.
        /// </summary>
        [JsonProperty("DL1")]
        public double DL1 { get; set; }
        [JsonProperty("SW1")]
        public double SW1 { get; set; }
        [JsonProperty("WIND1")]
        public double WIND1 { get; set; }

        /// <summary>
        /// Only the name is set here. All factors start at 0, so a load group is left out of the
        /// combination until its factor is set.
        /// </summary>
        public LoadCombination(int index, string name) : base(index)
        {
            Name = name;
        }

    }
}
