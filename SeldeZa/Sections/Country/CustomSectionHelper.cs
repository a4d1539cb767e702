/*
 * Serves as the general section helper: SectionTypeFactory returns it for every region other than
 * Australia, UK, USA and Canada. GetProfile names the section family from the profile path's
 * parent folder, or from the file name for inch folders and part files. MapShape passes that
 * family through MapCustomShape, which renames hollow sections and angles and passes the rest on.
 * GetDimensionsArray splits section names into numbers, turning inch fractions into decimals.
 * GetSectionWiseDims reads an embedded text resource named after the family and hands its lines to
 * SectionUtil, while GetSections answers only for American equal angles.
 */
namespace SeldeZa.Sections.Country
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using cs_section_mapper;
    using cs_section_mapper.util;

    public class CustomSectionHelper : SectionHelper
    {
        /// <summary>
        /// These values are database table names that SolidWorksHelper compares by exact string
        /// equality, so a change in spelling breaks matching there.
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

        public CustomSectionHelper()
        {
        }
        public CustomSectionHelper(string weldmentProfilePath) : base(weldmentProfilePath)
        {

        }

        public override string GetProfile(string name, string weldmentProfilePath)
        {
            string section = "";
            // Paths containing "Al " give no profile, which the generic helper uses to mark
            // aluminium families.
            if (section == "" && weldmentProfilePath.Contains("Al "))
            {
                return section;
            }
            var paths = weldmentProfilePath.Split(Path.DirectorySeparatorChar);
            // For example, "...\W Section\W12x26.sldlfp" gives the folder "W Section"; a path with
            // no separator makes the index -1 and throws.
            var folderName = paths[paths.Length - 2];

            // For "ansi inch" folders or part files, the file name itself names the profile, not
            // its folder.
            if (folderName.Contains("ansi inch") || folderName.ToLower().Contains(".sldlfp"))
            {
                folderName = paths[paths.Length - 1];
            }

            // "MC Channel" must be tested before the broader "Channel" test. Likewise "RHS" would
            // catch any folder name containing it. Order matters throughout this chain.
            if (folderName.Contains("MC Channel"))
            {
                section = MC_CHANNEL;
            }
            else if (folderName.Contains("Channel"))
            {
                section = "Channels";
            }
            else if (folderName.Contains("rectangular tube") || folderName == "Tube (rectangular)")
            {
                section = "Rectangular tubes";
            }
            else if (folderName.Contains("square tube") || folderName == "Tube (square)")
            {
                section = "Square tubes";
            }
            else if (folderName.Contains("HP Section"))
            {
                section = HP_SHAPES;
            }
            else if (folderName.Contains("L Angle"))
            {
                section = "Equal angles";
            }
            else if (folderName.Contains("M Section"))
            {
                section = "M shapes";
            }
            else if (folderName.Contains("Rectangular Hollow Section") || folderName.Contains("RHS"))
            {
                section = "RHS";
            }
            else if (folderName.Contains("Square Hollow Section"))
            {
                section = "SHS";
            }
            else if (folderName.Contains("Universal Beam"))
            {
                section = "Universal beams";
            }

            else if (folderName.Contains("MT Section"))
            {
                section = MT_SECTION;
            }

            else if (folderName.Contains("S Section"))
            {
                section = S_SECTION;
            }                  
            
            else if (folderName.Contains("ST Section"))
            {
                section = ST_SECTION;
            }                  
            
            else if (folderName.Contains("W Section"))
            {
                section = W_Section;
            }                  
            
            else if (folderName.Contains("WT Section"))
            {
                section = WT_SECTION;
            }          
            
            else if (folderName.Contains("pipe") || folderName.Contains("Pipe (Standard, S40)"))
            {
                section = "Pipes";
            }

            

            return section;
        }

        /// <summary>
        /// Every family handled here gets the same type string, whatever the path.
        /// </summary>
        public override string GetType()
        {
            return "Steel";
        }
        public override string MapShape(string type, string name)
        {
            string profile = GetProfile(name, WeldmentProfilePath);
            return MapCustomShape(type, profile);
        }
        private string MapCustomShape(string section_type, string profile)
        {
            string seldeZaShape = "";
            if (profile != null)
            {
                if (profile.Contains("CHS"))
                {
                    seldeZaShape = "Circular hollow sections";

                }
                else if (profile.Contains("RHS"))
                {
                    seldeZaShape = "Rectangular hollow sections";
                }
                else if (profile.Contains("SHS"))
                {
                    seldeZaShape = "Square hollow sections";
                }
                else if (profile.Contains("Equal angles")
                    || (
                        profile.ToLower().Contains("equal")
                        && !profile.ToLower().Contains("unequal")
                        && profile.ToLower().Contains("angle")
                    ))
                {
                    seldeZaShape = "Equal angles";
                }
                else if (profile.ToLower().Contains("unequal") && profile.ToLower().Contains("angle"))
                {
                    seldeZaShape = "Unequal Angles";
                }
                else
                {
                    // Any other family, including "" from an unmatched folder, passes through
                    // unchanged, so "W shapes" stays "W shapes".
                    seldeZaShape = profile;
                }
            }
            return seldeZaShape;
        }

        public double[] GetDimensionsArray(string shape, string name)
        {
            double[] dims = null;
            switch (shape)
            {
                // Only these two shapes use the plain split; square hollow sections and all others
                // go through ParseSection, which also handles fractions.
                case "Circular hollow sections": dims = ParseHollowSection(name); break;
                case "Rectangular hollow sections": dims = ParseHollowSection(name); break;
                default:
                    dims = ParseSection(name);
                    break;
            }
            return dims;
        }
        /// <summary>
        /// No fraction handling here, so "1/4" would split into 1 and 4. For example "4x2x0.25"
        /// gives [4, 2, 0.25].
        /// </summary>
        private static double[] ParseHollowSection(string section) => Regex.Split(section, @"[^0-9.]+").Where(c => c != "." && c.Trim() != "").Select(match => double.Parse(match, CultureInfo.InvariantCulture)).ToArray();
        /// <summary>
        /// Fractions are turned into decimals before splitting, so "2x2x1/4" becomes "2x2x0.25x" →
        /// [2, 2, 0.25]. Every part adds a trailing "x". Names with no "x" give an empty array.
        /// </summary>
        private static double[] ParseSection(string section) {
            var newName = "";
            if (section.ToLower().Contains("x"))
            {
                var splittedSections = section.Split('x', 'X');
                foreach (var sectionText in splittedSections)
                {
                    if (sectionText.Contains("/"))
                    {
                        // For example "L4x4x1/4" splits into "L4", "4" and "1/4"; the last becomes
                        // 0.25, giving "L4x4x0.25x" and then [4, 4, 0.25] once the letters are
                        // split away. A mixed number such as "1 1/4" makes double.Parse throw, and
                        // a zero denominator gives infinity.
                        var fractions = sectionText.Split('/');
                        Console.WriteLine("first" + fractions[0]);
                        Console.WriteLine(fractions[1]);
                        var decimalValue = (double.Parse(fractions[0], CultureInfo.InvariantCulture) / double.Parse(fractions[1], CultureInfo.InvariantCulture));
                        var decimalStr = decimalValue.ToString(CultureInfo.InvariantCulture);
                        newName = newName + decimalStr + "x";
                    }
                    else
                    {
                        // Parts without a slash are kept as text, letters included; the regex
                        // split below removes them.
                        newName = newName +sectionText + "x";
                    }
                }
            }
            double[] dims = Regex.Split(newName, @"[^0-9.]+").Where(c => c != "." && c.Trim() != "").Select(match =>
            {
                return double.Parse(match, CultureInfo.InvariantCulture);
            }).ToArray();
            return dims;
        }


        public override DimensionInfo GetSectionWiseDims(string sectionName, string materialName, string familyName)
        {
            // A missing material is filled in only for aluminium families; otherwise it stays null
            // or empty when passed on.
            if (materialName == null || "".Equals(materialName))
            {
                if (familyName.Contains("Al "))
                {
                    materialName = "Aluminium";
                }
            }
            // Resource keys are the family name with parentheses removed and spaces as
            // underscores. For example "Pipe (Standard, S40)" becomes "Pipe_Standard,_S40". A
            // missing resource gives null.
            string refinedFamilyname = familyName.Replace("(", "").Replace(")", "").Replace(" ", "_");
            string content = cs_section_mapper.Properties.Resources.ResourceManager.GetString(refinedFamilyname);
            if (content == null) {
                return null;
            }
            // Only CRLF line breaks split the resource, so LF-only content stays as one line.
            string[] strLines = content.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            DimensionInfo dimensions = SectionUtil.GetSectionWiseDims(sectionName,materialName,familyName, strLines);
            return dimensions;
        }

        /// <summary>
        /// SolidWorksHelper.GetSections calls this when its own lookup finds nothing, so a null
        /// here is what that caller returns.
        /// </summary>
        public override JToken GetSections((string, string, string) path, JObject Json)
        {
            JToken sections = null;
            try
            {
                // Only American equal angles are served here, read from the "Equal angles" table.
                // Every other shape gives null.
                if (path.Item3 == CustomSectionHelper.AMERICAN_EQUAL_ANGLES)
                {
                    // A missing region or grade key throws or gives null; the catch below turns
                    // either into a null result.
                    sections = Json[path.Item1][path.Item2]["Equal angles"];
                }
            }
            catch (Exception)
            {
            }
            return sections;
        }
    }
}
