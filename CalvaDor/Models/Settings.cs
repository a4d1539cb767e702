using Newtonsoft.Json;

namespace CalvaDor.Models
{
    /// <summary>
    /// Model settings: the vertical axis and the unit system.
    /// </summary>
    public class Settings
    {
        [JsonProperty("vertical_axis")]
        public string VerticalAxis { get; set; } = "Z";
        [JsonProperty("units")]
        public APIUnits Units { get; set; } = new APIUnits();
    }
}
