/*
 * Defines the JSON pieces for authentication and report requests. Authentication maps credentials
 * and session to snake_case keys, and File names an output file and whether to save it. Report
 * carries a job name, load combination ids and a Sections set. Its file type is sent as text: the
 * enum property is ignored, and the read-only Type turns it into a string through
 * ToFriendlyString. Sections switches report parts on or off by default: title page, job setup,
 * Bom, nodal reactions and both displacement tables are on, and the rest are off.
 */
using Newtonsoft.Json;
using CalvaDor.Extensions;

namespace CalvaDor.Models
{
    public class Authentication
    {
        [JsonProperty("username")]
        public string Username { get; set; }
        [JsonProperty("key")]
        public string Key { get; set; }
        [JsonProperty("session_id")]
        public string SessionId { get; set; }
        [JsonProperty("source")]
        public string Source { get; set; }
    }

    // Reports
    public class File
    {
        [JsonProperty("filename")]
        public string Filename { get; set; }
        [JsonProperty("path")]
        public string Path { get; set; }
        /// <summary>
        /// SaveFile is a plain bool, so it is false unless set.
        /// </summary>
        [JsonProperty("save_file")]
        public bool SaveFile { get; set; }
    }

    public class Report
    {
        [JsonProperty("job_name")]
        public string JobName { get; set; }
        [JsonIgnore]
        public Constant.APIConstants.Enums.FileType FileType { get; set; }
        /// <summary>
        /// Json.NET still serializes a getter-only property, so file_type is recomputed from
        /// FileType each time the Report is serialized.
        /// </summary>
        [JsonProperty("file_type")]
        public string Type => FileType.ToFriendlyString();
        [JsonProperty("load_combinations")]
        public int[] LoadCombinations { get; set; }
        [JsonProperty("sections")]
        public Sections Sections { get; set; }

        public Report()
        {
            // Sections is created here, so a new Report serializes with the default section flags
            // instead of null.
            Sections = new Sections();
        }
    }

    public class Sections
    {
        [JsonProperty("title_page")]
        public bool TitlePage { get; set; } = true;
        [JsonProperty("job_setup")]
        public bool JobSetup { get; set; } = true;
        [JsonProperty("bom")]
        public bool Bom { get; set; } = true;
        [JsonProperty("nodal_reactions")]
        public bool NodalReactions { get; set; } = true;

        /// <summary>
        /// From here on, only NodalDisplacements and MemberDisplacements default to true.
        /// </summary>
        [JsonProperty("nodal_forces")]
        public bool NodalForces { get; set; } = false;
        [JsonProperty("nodal_displacements")]
        public bool NodalDisplacements { get; set; } = true;
        [JsonProperty("member_forces")]
        public bool MemberForces { get; set; } = false;
        [JsonProperty("member_displacements")]
        public bool MemberDisplacements { get; set; } = true;
        [JsonProperty("member_stresses")]
        public bool MemberStresses { get; set; } = false;
        [JsonProperty("buckling")]
        public bool Buckling { get; set; } = false;
        [JsonProperty("plate_nodal_forces")]
        public bool PlateNodalForces { get; set; } = false;
        [JsonProperty("plate_element_forces")]
        public bool PlateElementForces { get; set; } = false;
        [JsonProperty("plate_nodal_moments")]
        public bool PlateNodalMoments { get; set; } = false;
        [JsonProperty("plate_element_moments")]
        public bool PlateElementMoments { get; set; } = false;
        [JsonProperty("plate_displacements")]
        public bool PlateDisplacements { get; set; } = false;
        [JsonProperty("plate_nodal_stresses")]
        public bool PlateNodalStresses { get; set; } = false;
        [JsonProperty("plate_element_stresses")]
        public bool PlateElementStresses { get; set; } = false;
        [JsonProperty("plate_nodal_equiv_stresses")]
        public bool PlateNodalEquivStresses { get; set; } = false;
        [JsonProperty("plate_element_equiv_stresses")]
        public bool PlateElementEquivStresses { get; set; } = false;
    }
}
