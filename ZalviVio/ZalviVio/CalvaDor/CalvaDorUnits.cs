/*
 * Maps a unit system name to the unit strings written to JSON. It also keeps JsonIgnore display
 * variants, which differ only in capitalization for metric units. The string constructor fills
 * every unit field for "Metric" or "Imperial". The parameterless constructor chains to "Metric",
 * so Newtonsoft.Json deserialization starts from metric values and then overwrites only the keys
 * that are present.
 */
using Newtonsoft.Json;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorUnits
    {
        [JsonProperty("length")]
        public string Length;//"ft" or "m"
        [JsonProperty("section_length")]
        public string SectionLength;//"in" or "mm"
        [JsonProperty("material_strength")]
        public string MaterialStrength;//"ksi" or "mpa"
        [JsonProperty("density")]
        public string Density;//"lb/ft3" or "kg/m3"
        [JsonProperty("force")]
        public string Force;//"kip" or "kn"
        /// <summary>
        /// Display strings are excluded from JSON, so after deserialization they keep whatever the
        /// constructor assigned.
        /// </summary>
        [JsonIgnore]
        public string ForceDisplay;//"kip" or "kN"
        [JsonProperty("moment")]
        public string Moment;//"kip-ft" or "kn-m"
        [JsonIgnore]
        public string MomentDisplay;
        [JsonProperty("pressure")]
        public string Pressure;//"ksf" or "kpa"
        [JsonIgnore]
        public string PressureDisplay;//"ksf" or "kPa"
        [JsonProperty("mass")]
        public string Mass;//"kip" or "kg"
        [JsonProperty("translation")]
        public string Translation;//"in" or "mm"
        [JsonProperty("stress")]
        public string Stress;//"ksi" or "mpa"
        /// <summary>
        /// This initializer runs first, but the constructor always overwrites Name with its
        /// argument.
        /// </summary>
        [JsonIgnore]
        public string Name = "Metric";
        public CalvaDorUnits(string unitSystem)
        {
            Name = unitSystem;
            // String.Equals is ordinal and case-sensitive: "metric" matches neither branch,
            // leaving every unit field null while Name keeps "metric". A null argument throws
            // here.
            if(Name.Equals("Metric"))
            {
                Length = "m";
                SectionLength = "mm";
                MaterialStrength = "mpa";
                Density = "kg/m3";
                Force = "kn";
                ForceDisplay = "kN";
                Moment = "kn-m";
                Pressure = "kpa";
                PressureDisplay = "kPa";
                Mass = "kg";
                Translation = "mm";
                Stress = "mpa";
            }
            else if(Name.Equals("Imperial"))
            {
                Length = "ft";
                SectionLength = "in";
                MaterialStrength = "ksi";
                Density = "lb/ft3";
                Force = "kip";
                // Imperial display strings reuse the JSON values, since "kip" and "ksf" need no
                // recapitalizing.
                ForceDisplay = Force;
                Moment = "kip-ft";
                Pressure = "ksf";
                PressureDisplay = Pressure;
                Mass = "kip";
                Translation = "in";
                Stress = "ksi";
            }
        }

        /// <summary>
        /// Newtonsoft.Json uses this public parameterless constructor when it creates the object.
        /// </summary>
        public CalvaDorUnits() : this("Metric")
        {

        }
    }
}
