/*
 * Holds one section entry: a string selection map, named dimensions and a shape, serialized under
 * lower-case keys. Selection is a separate typed form with family code, family name, section name
 * and name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalvaDor.Models
{
    public class SectionSubItem
    {
        [JsonProperty("selection")]
        public Dictionary<string, string> selection;
        [JsonProperty("dimensions")]
        public Dictionary<string, double> Dimensions { get; set; }
        [JsonProperty("shape")]
        public string Shape = "";
    }

    public class Selection
    {
        [JsonProperty("family_code")]
        public string familyCode { get; set; }
        [JsonProperty("family_name")]
        public string familyName { get; set; }
        [JsonProperty("section_name")]
        public string sectionName { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
    }
}
