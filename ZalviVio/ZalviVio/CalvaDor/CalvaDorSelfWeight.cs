/*
 * Holds a load group and x, y, z magnitudes in public fields, which Newtonsoft.Json serializes
 * under the short keys LG, x, y and z.
 */
using Newtonsoft.Json;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorSelfWeight
    {
        [JsonProperty("LG")]
        public string LoadGroup;

        [JsonProperty("x")]
        public double XMag;

        [JsonProperty("y")]
        public double YMag;

        [JsonProperty("z")]
        public double ZMag;

        public CalvaDorSelfWeight()
        {
        }
    }
}
