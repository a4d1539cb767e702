/*
 * Groups the vertical axis, unit system and visibility flags for JSON, defaulting to a Z axis,
 * metric units and default visibility.
 */
using Newtonsoft.Json;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorSettings
    {
        [JsonProperty("vertical_axis")]
        public string Axis { get; set; } = "Z";

        /// <summary>
        /// Newtonsoft.Json by default populates a "units" object into this existing metric
        /// instance, so any missing keys keep their metric values.
        /// </summary>
        [JsonProperty("units")]
        public CalvaDorUnits Units { get; set; } = new CalvaDorUnits("Metric");

        [JsonProperty("visibility")]
        public CalvaDorVisibility Visibility { get; set; } = new CalvaDorVisibility();
    }
}
