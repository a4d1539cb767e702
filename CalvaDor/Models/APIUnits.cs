/*
 * Builds the set of unit strings sent with a request, chosen by the unit-system name passed to the
 * constructor. Fields marked JsonProperty are serialized under snake_case keys. The Display fields
 * and Name are ignored by the serializer and kept for showing units to people. The parameterless
 * constructor chains to the named one with "Metric".
 */
using System;
using Newtonsoft.Json;

namespace CalvaDor.Models
{
    public class APIUnits
    {
        [JsonProperty("length")]
        public string Length;
        [JsonProperty("section_length")]
        public string SectionLength;
        [JsonProperty("material_strength")]
        public string MaterialStrength;
        [JsonProperty("density")]
        public string Density;
        [JsonProperty("force")]
        public string Force;
        [JsonIgnore]
        public string ForceDisplay;
        [JsonProperty("moment")]
        public string Moment;
        [JsonIgnore]
        public string MomentDisplay;
        [JsonProperty("pressure")]
        public string Pressure;
        [JsonIgnore]
        public string PressureDisplay;
        [JsonProperty("mass")]
        public string Mass;
        [JsonProperty("translation")]
        public string Translation;
        [JsonProperty("stress")]
        public string Stress;
        [JsonProperty("temperature")]
        public string Temperature;
        [JsonIgnore]
        public string Name = "Metric";

        public APIUnits(string unitSystem)
        {
            Name = unitSystem;

            // Only the exact spellings "Metric"/"metric" and "Imperial"/"imperial" match. Any
            // other name, such as "METRIC", leaves every unit field null while Name keeps the
            // given text. A null unitSystem throws at this call.
            if (Name.Equals("Metric") || Name.Equals("metric"))
            {
                Length = "m";
                SectionLength = "mm";
                MaterialStrength = "mpa";
                Density = "kg/m3";
                Force = "kn";
                // The display forms differ from the serialized codes only in capitalisation, for
                // example "kn" is shown as "kN"; Moment has no display field.
                ForceDisplay = "kN";
                Moment = "kn-m";
                Pressure = "kpa";
                PressureDisplay = "kPa";
                Mass = "kg";
                Translation = "mm";
                Stress = "kpa";
                Temperature = "degc";
            }
            else if (Name.Equals("Imperial") || Name.Equals("imperial"))
            {
                Length = "ft";
                SectionLength = "in";
                MaterialStrength = "ksi";
                Density = "lb/ft3";
                Force = "kip";
                ForceDisplay= Force;        // There is no difference for "Force"
                Moment = "kip-ft";
                Pressure = "ksf";
                PressureDisplay = Pressure;   // There is no difference for "Pressure"
                Mass = "kip";
                Translation = "in";
                Stress = "ksi";
                Temperature = "degf";
            }
        }

        public APIUnits() : this("Metric")
        {
        }
    }
}
