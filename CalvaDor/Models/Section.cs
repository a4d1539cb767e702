/*
 * Holds one section for the model's sections table and hands its index to the BaseSeldeZa
 * constructor. The fields for the different ways of defining a section are all nullable with
 * NullValueHandling.Ignore, so only those that are set are sent. MaterialId, a plain int, is
 * always written, as 0 if not set.
 */
using Newtonsoft.Json;

namespace CalvaDor.Models
{
    /// <summary>
    /// A library section (LoadSection: country, family, shape, size), a custom shape
    /// (SectionSubItem) or a section given by its properties.
    /// </summary>
    public class Section : BaseSeldeZa
    {
        public Section() : base(0) { }

        /// <summary>
        /// loadSection is stored by reference, not copied, so later changes to the caller's array
        /// show up in this section and in what it serializes.
        /// </summary>
        public Section(int index, string name, string[] loadSection, int materialId) : base(index)
        {
            Name = name;
            LoadSection = loadSection;
            MaterialId = materialId;
        }

        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("load_section", NullValueHandling = NullValueHandling.Ignore)]
        public string[] LoadSection { get; set; }
        [JsonProperty("material_id")]
        public int MaterialId { get; set; }
        [JsonProperty("custom_shape", NullValueHandling = NullValueHandling.Ignore)]
        public SectionSubItem SectionSubItem { get; set; }
        [JsonProperty("version", NullValueHandling = NullValueHandling.Ignore)]
        public string Version { get; set; }
        [JsonProperty("area", NullValueHandling = NullValueHandling.Ignore)]
        public double? Area { get; set; }
        [JsonProperty("Iy", NullValueHandling = NullValueHandling.Ignore)]
        public double? Iy { get; set; }
        [JsonProperty("Iz", NullValueHandling = NullValueHandling.Ignore)]
        public double? Iz { get; set; }
        [JsonProperty("J", NullValueHandling = NullValueHandling.Ignore)]
        public double? J { get; set; }
        [JsonProperty("shear_area_y", NullValueHandling = NullValueHandling.Ignore)]
        public double? Shear_Area_Y { get; set; }
        [JsonProperty("shear_area_z", NullValueHandling = NullValueHandling.Ignore)]
        public double? Shear_Area_Z { get; set; }
        /// <summary>
        /// Aux is typed object, so Newtonsoft.Json writes whatever value it holds in that value's
        /// own shape, or leaves the key out while it is null.
        /// </summary>
        [JsonProperty("aux", NullValueHandling = NullValueHandling.Ignore)]
        public object Aux { get; set; }
    }
}
