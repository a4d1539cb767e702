/*
 * Holds one pressure load on a plate as a JSON record: a plate id, x, y and z magnitudes, a load
 * group and an axes string, each under a snake_case key.
 */
using Newtonsoft.Json;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorPressureDefinition
    {
        public CalvaDorPressureDefinition()
        {
        }

        [JsonProperty("plate_id")]
        public int PlateId { get; set; }

        [JsonProperty("x_mag")]
        public double XMag { get; set; }

        [JsonProperty("y_mag")]
        public double YMag { get; set; }

        [JsonProperty("z_mag")]
        public double ZMag { get; set; }

        [JsonProperty("load_group")]
        public string LoadGroup { get; set; }

        [JsonProperty("axes")]
        public string Axes { get; set; }
    }
}
