/*
 * Turns British steel weldment profile files into section family names and dimension arrays.
 * MapShape takes the parent folder of the profile path held in WeldmentProfilePath, and GetProfile
 * matches that folder against known folder names to get a family. MapBritishShape then expands the
 * hollow-section abbreviations into full shape names. GetDimensionsArray takes such a shape name
 * and pulls the numbers out of a section name with a regular-expression split.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SeldeZa.Sections.Country
{
    public class BritishSectionHelper : SectionHelper
    {
        public BritishSectionHelper()
        {
        }
        public BritishSectionHelper(string weldmentProfilePath) : base(weldmentProfilePath)
        {
        }
        public override string MapShape(string type, string name)
        {
            // GetProfile reads only the path, so the family depends on the profile's folder and
            // not on name, which is passed on but not used there.
            var profile = GetProfile(name, WeldmentProfilePath);
            return MapBritishShape(type, profile);
        }
        public override string GetType()
        {
            // Reports the material as the fixed string "Steel" whatever the profile.
            return "Steel";
        }
        /// <summary>
        /// Maps British weldment profile folders to section family names. Both long folder names
        /// and abbreviated ones (RSA, RSC, UBP and so on) map onto the same families.
        /// </summary>
        public override string GetProfile(string name, string weldmentProfilePath)
        {
            // Splitting on the platform separator makes the last segment the profile file and the
            // one before it the folder that names the family.
            var paths = weldmentProfilePath.Split(Path.DirectorySeparatorChar);
            // As with the other helpers, the path needs at least two segments.
            var parentFilePath = paths[paths.Length - 2];
            // Stays empty when no folder name matches, so callers get "" rather than null.
            var profile = "";
            // Tests run in order, and the long names are checked before the abbreviations; the
            // first match wins.
            if (parentFilePath.Contains("Circular Hollow Section") || parentFilePath.Contains("CHS"))
            {
                // Contains is case-sensitive and matches anywhere in the folder name, so a folder
                // such as "CHS Tubes" also lands here.
                profile = "CHS";
            }
            else if (parentFilePath.Contains("Equal Angle"))
            {
                profile = "Equal angles";
            }
            else if (parentFilePath.Contains("Parallel Flange Channel"))
            {
                profile = "Parallel flange channels";
            }
            else if (parentFilePath.Contains("Tapered Flange Channel"))
            {
                profile = "Taper flange channels";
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
            else if (parentFilePath.Contains("Universal Column"))
            {
                profile = "Universal columns"; 
            }
            else if (parentFilePath.Contains("Welded Beam"))
            {
                profile = "Welded beams"; 
            }
            else if (parentFilePath.Contains("Welded Column"))
            {
                profile = "Welded columns";
            }
            else if (parentFilePath.Contains("RECT Tube")){
                // Both "RECT Tube" and the long "Rectangular Hollow Section" folder end up as
                // "RHS", so both expand to the same shape in MapBritishShape.
                profile = "RHS";
            } else if(parentFilePath.Contains("RSA Angle"))
            {
                profile = "Equal angles";
            } else if (parentFilePath.Contains("RSC Channel"))
            {
                // This maps to "Channels", unlike the "Parallel flange channels" and "Taper flange
                // channels" families above.
                profile = "Channels";
            } else if (parentFilePath.Contains("RSJ Beam"))
            {
                profile = "Universal beams";
            } else if (parentFilePath.Contains("SQ Tube"))
            {
                profile = "SHS";
            } else if (parentFilePath.Contains("UBP Beam"))
            {
                profile = "Universal bearing piles";
            } else if (parentFilePath.Contains("UBT Tee"))
            {
                profile = "Universal beam tees";
            } else if (parentFilePath.Contains("UC Beam"))
            {
                profile = "Universal columns";
            } else if (parentFilePath.Contains("UCT Tee"))
            {
                profile = "Universal column tees";
            }
            return profile;
        }
        private string MapBritishShape(string section_type, string profile)
        {
            // Comes back empty when profile is null; an empty profile falls through to the else
            // branch and also comes back empty.
            var section_shape = "";
            if (profile != null)
            {
                // "Equal angles" keeps its name here; the American helper renames it instead.
                if (profile.Contains("CHS"))
                {
                    section_shape = "Circular hollow sections";
                }
                else if (profile.Contains("Equal angles"))
                {
                    section_shape = "Equal angles";
                }
                else if (profile.Contains("RHS"))
                {
                    section_shape = "Rectangular hollow sections";
                }
                else if (profile.Contains("SHS"))
                {
                    section_shape = "Square hollow sections";
                }
                else
                {
                    // Families without an abbreviation, such as "Universal beams" or "Channels",
                    // pass through unchanged.
                    section_shape = profile;
                }

            }
            return section_shape;
        }
        public double[] GetDimensionsArray(string shape, string name)
        {
            double[] dimensions;

            // Only the circular and rectangular names come from MapBritishShape's hollow-section
            // branches; "Square hollow sections" and all other families take the default branch.
            // Both parsers split the same way, so "SHS 100x100x5" gives [100, 100, 5] on either
            // branch.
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
        /// Returns every number in the name, e.g. "CHS 60.3x5" gives [60.3, 5]. Fractions are not
        /// converted, and "1/2" comes back as [1, 2].
        /// </summary>
        private static double[] ParseHollowSection(string section) =>
            Regex.Split(section, @"[^0-9.]+")
            .Where(c => c != "." && c.Trim() != "")
            .Select(match => double.Parse(match, CultureInfo.InvariantCulture))
            .ToArray();
        /// <summary>
        /// The split leaves an empty first piece when the name starts with letters: "UB 203x133x25"
        /// gives "", "203", "133", "25". That is why empty and lone "." pieces are dropped before
        /// parsing. A piece such as "1.2.3" makes double.Parse throw.
        /// </summary>
        private static double[] ParseSection(string section) =>
            Regex.Split(section, @"[^0-9.]+")
            .Where(c => c != "." && c.Trim() != "")
            .Select(match => double.Parse(match, CultureInfo.InvariantCulture))
            .ToArray();

    }
}
