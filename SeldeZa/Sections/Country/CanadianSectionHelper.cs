/*
 * Maps weldment profile paths onto Canadian section family names and pulls numeric dimensions out
 * of section names. MapShape passes the stored WeldmentProfilePath to GetProfile, which matches
 * the parent folder name against a fixed list of substrings. MapCanadianShape then renames the
 * hollow and equal-angle families. GetDimensionsArray picks a parser by shape, though both parsers
 * here extract numbers in the same way.
 */
using Newtonsoft.Json.Linq;
using cs_section_mapper.util;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SeldeZa.Sections.Country
{
    public class CanadianSectionHelper : SectionHelper
    {
        public const string AMERICAN_STANDARD_CHANNELS = "American standard channels";
        public const string HP_SHAPES = "HP shapes";
        public const string CANADIAN_EQUAL_ANGLES = "American equal angles";
        public const string MC_CHANNEL = "Miscellanous channels";
        public const string MT_SECTION = "MT shapes";
        public const string S_SECTION = "S shapes";
        public const string ST_SECTION = "ST shapes";
        public const string W_Section = "W shapes";
        public const string WT_SECTION = "WT shapes";
        public const string WWT_SECTION = "WWT: Structural Tees";
        public const string WWF_SECTION = "WWF: Welded Wide Flange";
        public const string TUBE_RECTANGULAR = "HSS: Rectangular";
        public CanadianSectionHelper()
        {
        }
        public CanadianSectionHelper(string weldmentProfilePath) : base(weldmentProfilePath)
        {
        }
        public override string GetProfile(string name, string weldmentProfilePath)
        {
            // The folder is always the second-to-last segment, with no special case for the last
            // one, so the path needs at least two segments.
            var paths = weldmentProfilePath.Split(Path.DirectorySeparatorChar);
            var parentFilePath = paths[paths.Length - 2];
            var family = "";
            // Excluding "MC Channel" lets those folders fall through to their own branch further
            // down.
            if (parentFilePath.Contains("C Channel") && !parentFilePath.Contains("MC Channel"))
            {
                family = "C shapes";
            }
            else if (parentFilePath.Contains("HP Section"))
            {
                family = HP_SHAPES;
            }
            else if (parentFilePath.Contains("L Angle"))
            {
                family = "Equal angles";
            }
            else if (parentFilePath.Contains("M Section"))
            {
                family = "M shapes";
            }
            else if (parentFilePath.Contains("MC Channel"))
            {
                family = "Miscellaneous channels";
            }
            else if (parentFilePath.Contains("Rectangular Hollow Section")
                     || parentFilePath.Contains("RHS"))
            {
                family = "RHS";
            }
            else if (parentFilePath.Contains("Square Hollow Section"))
            {
                family = "SHS";
            }
            else if (parentFilePath.Contains("Universal Beam"))
            {
                family = "Universal beams";
            }
            else if (parentFilePath.Contains("MT Section"))
            {
                family = MT_SECTION;
            }
            else if (parentFilePath.Contains("S Section"))
            {
                family = S_SECTION;
            }
            else if (parentFilePath.Contains("ST Section"))
            {
                family = ST_SECTION;
            }
            else if (parentFilePath.Contains("W Section"))
            {
                family = W_Section;
            }
            else if (parentFilePath.Contains("WWT Section"))
            {
                family = WWT_SECTION;
            }
            else if (parentFilePath.Contains("WT Section"))
            {
                family = WT_SECTION;
            }
            else if (parentFilePath.Contains("WWF Section"))
            {
                family = WWF_SECTION;
            }
            else if (parentFilePath.Contains("Tube (Rectangular)"))
            {
                family = TUBE_RECTANGULAR;
            }
            // An unmatched folder gives an empty family.
            return family;
        }
        public override string GetType()
        {
            return "Steel";
        }
        public override string MapShape(string type, string name)
        {
            var profile = GetProfile(name, WeldmentProfilePath);
            return MapCanadianShape(type, profile);
        }
        private string MapCanadianShape(string section_type, string profile)
        {
            var section_shape = "";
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
                    // Equal angles map to the value of CANADIAN_EQUAL_ANGLES, which is "American
                    // equal angles".
                    section_shape = CANADIAN_EQUAL_ANGLES;
                }
                else
                {
                    section_shape = profile;
                }

            }
            return section_shape;
        }
        public double[] GetDimensionsArray(string shape, string name)
        {
            double[] dimensions;

            // Both branches reach identical extraction logic, so the chosen shape does not change
            // the numbers returned.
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
        private static double[] ParseHollowSection(string section) =>
            Regex.Split(section, @"[^0-9.]+")
            .Where(c => c != "." && c.Trim() != "")
            .Select(match => double.Parse(match, CultureInfo.InvariantCulture))
            .ToArray();
        /// <summary>
        /// Fractions are not converted, so "1/4" yields the two numbers 1 and 4. A name such as
        /// "W200x27" gives [200, 27].
        /// </summary>
        private static double[] ParseSection(string section) =>
            Regex.Split(section, @"[^0-9.]+")
            .Where(c => c != "." && c.Trim() != "")
            .Select(match => double.Parse(match, CultureInfo.InvariantCulture))
            .ToArray();
    }
}
