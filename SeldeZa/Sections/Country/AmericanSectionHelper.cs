/*
 * Maps a weldment profile file path onto a named American section family, pulls a section's
 * numeric dimensions out of its name, and loads dimension tables from embedded resources. MapShape
 * passes the stored WeldmentProfilePath to GetProfile, which picks a family from a folder name.
 * MapAmericanShape then renames a few of those families into shape names. GetDimensionsArray uses
 * the shape name to choose between two number-extracting parsers. GetSectionWiseDims turns a
 * family name into a resource key and hands the resource's lines to SectionUtil, while GetSections
 * reads only the equal-angle branch of a JSON catalogue.
 */
using Newtonsoft.Json.Linq;
using cs_section_mapper;
using cs_section_mapper.util;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SeldeZa.Sections.Country
{
    public class AmericanSectionHelper : SectionHelper
    {
        /// <summary>
        /// These family names are what GetProfile and MapAmericanShape return, and what the JSON
        /// and resource lookups are keyed on.
        /// </summary>
        public const string AMERICAN_STANDARD_CHANNELS = "American standard channels";
        public const string HP_SHAPES = "HP shapes";
        public const string AMERICAN_EQUAL_ANGLES = "American equal angles";
        public const string MC_CHANNEL = "Miscellaneous channels";
        public const string MT_SECTION = "MT shapes";
        public const string S_SECTION = "S shapes";
        public const string ST_SECTION = "ST shapes";
        public const string W_Section = "W shapes";
        public const string WT_SECTION = "WT shapes";
        public const string PIPES = "Pipes (obsolete)";

        public AmericanSectionHelper()
        {
        }
        public AmericanSectionHelper(string weldmentProfilePath) : base(weldmentProfilePath)
        {
        }
        public override string GetProfile(string name, string weldmentProfilePath)
        {
            var profile = "";
            // A path containing "Al " returns an empty profile before any folder matching, so
            // aluminium profiles get no family here.
            if(profile == "" && weldmentProfilePath.Contains("Al "))
            {
                return profile;
            }
            // The folder name is taken from the second-to-last path segment, so the path must hold
            // at least two separator-delimited segments.
            var paths = weldmentProfilePath.Split(Path.DirectorySeparatorChar);
            var parentFilePath = paths[paths.Length - 2];
            // When that segment is the "ansi inch" folder or is itself a .sldlfp file, the last
            // segment is matched instead; for example "...\ansi inch\C Channel" is matched as "C
            // Channel".
            if(parentFilePath.Contains("ansi inch") || parentFilePath.ToLower().Contains(".sldlfp"))
            {
                parentFilePath = paths[paths.Length - 1];
            }
            // "MC Channel" is tested before "C Channel" because the latter is a substring of the
            // former and would otherwise catch it.
            if (parentFilePath.Contains("MC Channel"))
            {
                profile = MC_CHANNEL;
            }
            else if (parentFilePath.Contains("C Channel"))
            {
                profile = AMERICAN_STANDARD_CHANNELS;
            }
            else if (parentFilePath.Contains("rectangular tube") || parentFilePath == "Tube (rectangular)")
            {
                profile = "Rectangular tubes (obsolete)";
            }
            else if (parentFilePath.Contains("square tube") || parentFilePath == "Tube (square)")
            {
                profile = "Square tubes (obsolete)";
            }
            else if (parentFilePath.Contains("HP Section"))
            {
                profile = HP_SHAPES;
            }
            else if (parentFilePath.Contains("L Angle"))
            {
                profile = "Equal angles";
            }
            else if (parentFilePath.Contains("M Section"))
            {
                profile = "M shapes";
            }
            else if (parentFilePath.Contains("Rectangular Hollow Section") || parentFilePath.Contains("RHS"))
            {
                profile = "RHS";
            }
            else if (parentFilePath.Contains("Square Hollow Section"))
            {
                profile = "SHS";
            }
            else if (parentFilePath.Contains("Universal Beam"))
            {
                profile = "Universal beams";
            }
            else if (parentFilePath.Contains("MT Section"))
            {
                profile = MT_SECTION;
            }
            else if (parentFilePath.Contains("S Section"))
            {
                profile = S_SECTION;
            }
            else if (parentFilePath.Contains("ST Section"))
            {
                profile = ST_SECTION;
            }
            else if(parentFilePath.Contains("W Section"))
            {
                profile = W_Section;
            }
            else if (parentFilePath.Contains("WT Section"))
            {
                profile = WT_SECTION;
            }
            else if(parentFilePath.Contains("pipe") || parentFilePath.Contains("Pipe (Standard, S40)"))
            {
                profile = PIPES;
            }
            // An unmatched folder leaves the profile empty.
            return profile;
        }
        public override string GetType()
        {
            return "Steel";
        }
        public override string MapShape(string type, string name)
        {
            var profile = GetProfile(name, WeldmentProfilePath);
            return MapAmericanShape(type, profile);
        }
        private string MapAmericanShape(string section_type, string profile)
        {
            var section_shape = "";
            // A null profile yields an empty shape rather than throwing.
            if (profile != null)
            {
                if (profile.Contains("CHS"))
                {
                    section_shape = "Circular hollow sections";
                }
                else if (profile.Contains("RHS"))
                {
                    section_shape = "Rectangular hollow sections";
                }
                else if (profile.Contains("SHS"))
                {
                    section_shape = "Square hollow sections";
                }
                else if (profile.Contains("Equal angles"))
                {
                    // The "Equal angles" family from an "L Angle" folder becomes "American equal
                    // angles", the value GetSections tests for.
                    section_shape = AMERICAN_EQUAL_ANGLES;
                }
                else
                {
                    // Any other family passes through unchanged, for example "W shapes" stays "W
                    // shapes".
                    section_shape = profile;
                }

            }
            return section_shape;
        }
        public double[] GetDimensionsArray(string shape, string name)
        {
            double[] dimensions;
            
            // Only circular and rectangular hollow names use the plain parser; every other shape,
            // square hollow sections included, goes through ParseSection.
            switch (shape)
            {
                case "Circular hollow sections":
                    dimensions = ParseHollowSection(name);
                    break;

                case "Rectangular hollow sections":
                    dimensions = ParseHollowSection(name);
                    break;

                default:
                    dimensions = ParseSection(name);
                    break;
            }
            return dimensions;
        }
        /// <summary>
        /// Splits on runs of characters that are neither digits nor dots and drops lone dots and
        /// empty pieces, so "6x4x0.25" gives [6, 4, 0.25].
        /// </summary>
        private static double[] ParseHollowSection(string section) => 
            Regex.Split(section, @"[^0-9.]+")
            .Where(c => c != "." && c.Trim() != "")
            .Select(match => double.Parse(match, CultureInfo.InvariantCulture))
            .ToArray();

        /// <summary>
        /// Names with an "x" or "X" are rebuilt piece by piece. A piece holding "/" becomes its
        /// decimal value; every piece gets a trailing "x". Names without an "x" give an empty array.
        /// </summary>
        private static double[] ParseSection(string section)
        {
            var newName = "";
            if (section.ToLower().Contains("x"))
            {
                // Both letter cases act as separators, so "W8X10" splits the same way as "w8x10".
                var splittedSections = section.Split('x', 'X');
                foreach (var sectionText in splittedSections)
                {
                    // For "L4x4x1/4" the pieces are "L4", "4" and "1/4". The name is rebuilt as
                    // "L4x4x0.25x", which the extraction below turns into [4, 4, 0.25].
                    if (sectionText.Contains("/"))
                    {
                        var fractions = sectionText.Split('/');
                        System.Console.WriteLine("first" + fractions[0]);
                        System.Console.WriteLine(fractions[1]);
                        // The invariant culture makes "." the decimal separator whatever the
                        // machine's locale.
                        var decimalValue = double.Parse(fractions[0], CultureInfo.InvariantCulture) / double.Parse(fractions[1], CultureInfo.InvariantCulture);
                        var decimalStr = decimalValue.ToString(CultureInfo.InvariantCulture);
                        newName += decimalStr + "x";
                    } else
                    {
                        newName += sectionText + "x";
                    }
                }
            }
            // This is the same number extraction as ParseHollowSection, applied to the rebuilt
            // name.
            var numbers = Regex.Split(newName, @"[^0-9.]+")
            .Where(c => c != "." && c.Trim() != "")
            .Select(match => double.Parse(match, CultureInfo.InvariantCulture))
            .ToArray();
            return numbers;
        }

        public override DimensionInfo GetSectionWiseDims(string sectionName, string materialName, string familyName)
        {
            // When the material is missing or empty and the family contains "Al ", the material
            // defaults to "Aluminium".
            if(materialName == null || "".Equals(materialName))
            {
                if(familyName.Contains("Al "))
                {
                    materialName = "Aluminium";
                }
            }
            // The resource key drops parentheses and turns spaces into underscores, so "Pipes
            // (obsolete)" becomes "Pipes_obsolete".
            string resource = familyName.Replace("(", "").Replace(")", "").Replace(" ", "_");
            var data = cs_section_mapper.Properties.Resources.ResourceManager.GetString(resource);
            // A family with no matching embedded resource yields null instead of dimensions.
            if (data == null)
            {
                return null;
            }
            var split = new string[] { "\r\n" };
            // The resource is split on CRLF with blank lines dropped, so SectionUtil receives only
            // non-empty rows.
            var splitted = data.Split(split, StringSplitOptions.RemoveEmptyEntries);
            DimensionInfo dims = SectionUtil.GetSectionWiseDims(sectionName, materialName, familyName, splitted);
            return dims;
        }


        public override JToken GetSections((string, string, string) path, JObject Json)
        {
            JToken sections = null;
            try
            {

                // Only the American equal-angle family is looked up; every other family returns
                // null. The family is read under the JSON key "Equal angles".
                if (path.Item3 == AMERICAN_EQUAL_ANGLES)
                { 
                    sections = Json[path.Item1][path.Item2]["Equal angles"];
                }
                
            }
            catch (Exception)
            {
            }
            // Any failure during the nested lookup, such as a missing key, is swallowed and leaves
            // the result null.
            return sections;
        }
    }
}
