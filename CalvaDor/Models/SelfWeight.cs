/*
 * Describes a self-weight load in a load group that defaults to "SW1", the same key
 * LoadCombination carries. Its magnitudes default to 0, 0 and -1, so an unchanged instance acts
 * along negative z.
 */
using Newtonsoft.Json;

namespace CalvaDor.Models
{
    public class SelfWeight: BaseSeldeZa
    {
        /// <summary>
        /// Initializes an instance of the <see cref="SelfWeight"/> class.
        /// </summary>
        public SelfWeight(int index, string name) : base(index)
        {
            Name = name;
        }

        public SelfWeight() : base(0) { }

        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("LG")]
        public string LoadGroup = "SW1" ;
        [JsonProperty("x")]
        public double XMag = 0;
        [JsonProperty("y")]
        public double YMag = 0;
        [JsonProperty("z")]
        public double ZMag = -1;
    }
}
