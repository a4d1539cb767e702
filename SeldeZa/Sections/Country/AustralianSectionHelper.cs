/*
 * Maps Australian weldment profiles to database shape names and turns section names into arrays of
 * numbers. MapShape first has GetProfile read the section family from the parent folder of the
 * path held in WeldmentProfilePath. MapAustralianShape then turns that family into a table name,
 * using the caller's grade string only for rectangular and square hollow sections. GetType gives a
 * grade string from the same path, and GetDimensionsArray picks a parser by the mapped shape name.
 */
namespace SeldeZa.Sections.Country
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    public class AustralianSectionHelper : SectionHelper
    {
        public AustralianSectionHelper()
        {
        }
        public AustralianSectionHelper(string weldmentProfilePath) : base(weldmentProfilePath)
        {
        }

        public override string MapShape(string type, string name)
        {
            // GetProfile reads only the path, so for one instance every name maps to the same
            // shape; in this class the name only matters to the dimension parsers.
            string profile = GetProfile(name, WeldmentProfilePath);
            return MapAustralianShape(type, profile);
        }

        /// <summary>
        /// Hides object.GetType with a grade string. The same C350/C250 order and 300-grade default
        /// are used as in SolidWorksHelper.MapRegionAndType.
        /// </summary>
        public override string GetType()
        {
            // The checks are case-sensitive, so a path with "c350" or "c250" in lower case takes
            // the default 300 grade.
            if (WeldmentProfilePath.Contains("C350"))
            {
                return "Steel (300 Grade)";
            }
            else if (WeldmentProfilePath.Contains("C250"))
            {
                return "Steel (250 Grade)";
            }
            else
            {
                return "Steel (300 Grade)";
            }
        }

        /// <summary>
        /// Uses the parent folder name, so it needs at least one path separator. Unknown folders
        /// give "", which MapAustralianShape passes on unchanged.
        /// </summary>
        public override string GetProfile(string name, string weldmentProfilePath)
        {
            var paths = weldmentProfilePath.Split(Path.DirectorySeparatorChar);
            // For example, with the Windows separator, "...\Rectangular Hollow Section\C350
            // RHS.sldlfp" gives the folder "Rectangular Hollow Section" and so the family "RHS".
            var folderName = paths[paths.Length - 2];
            string section = "";
            // The tests are plain case-sensitive substring checks tried in order, and the first
            // folder phrase found decides the family.
            if (folderName.Contains("Circular Hollow Section"))
            {
                section = "CHS";
            }
            else if (folderName.Contains("Equal Angle"))
            {
                section = "Equal angles";
            }
            else if (folderName.Contains("Parallel Flange Channel"))
            {
                section = "Parallel flange channels";
            }
            else if (folderName.Contains("Tapered Flange Channel"))
            {
                section = "Taper flange channels";
            }
            else if (folderName.Contains("Parallel Flange Channel"))
            {
                section = "Parallel flange channels";
            }
            else if (folderName.Contains("Rectangular Hollow Section"))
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
            else if (folderName.Contains("Universal Column"))
            {
                section = "Universal columns";
            }
            else if (folderName.Contains("Welded Beam"))
            {
                section = "Welded beams";
            }
            else if (folderName.Contains("Welded Column"))
            {
                section = "Welded columns";
            }
            return section;
        }

        private string MapAustralianShape(string section_type, string profile)
        {
            // Starts empty, so a null profile, or an RHS or SHS whose type names neither grade,
            // returns "" rather than null.
            string seldeZaShape = "";
            if (profile != null)
            {
                // Only the hollow-section families are renamed; equal angles, channels, beams,
                // columns and any other family keep their name, so "Universal beams" stays
                // "Universal beams".
                if (profile.Contains("CHS"))
                {
                    // Every CHS maps to the 350-grade table regardless of the path's grade. The
                    // lookup then falls back through the aliases in SolidWorksHelper.GetSections.
                    seldeZaShape = "CHS (Grade 350)";

                }
                else if (profile.Contains("Equal angles"))
                {
                    seldeZaShape = "Equal angles";
                }
                else if (profile.Contains("RHS"))
                {
                    // Both checks run in turn, so if the type holds both "300" and "250", the 250
                    // result wins. If it holds neither, the shape stays "".
                    if (section_type != null && section_type.Contains("300"))
                    {
                        seldeZaShape = "RHS (Grade 350)";
                    }
                    if (section_type != null && section_type.Contains("250"))
                    {
                        seldeZaShape = "Rect hollow sections(350)";
                    }
                }
                else if (profile.Contains("SHS"))
                {
                    // Both grade checks give the same table, so an SHS maps to "SHS (Grade 350)"
                    // whenever the type holds "300" or "250". With neither, as with a null type,
                    // the shape stays "".
                    if (section_type != null && section_type.Contains("300"))
                    {
                        seldeZaShape = "SHS (Grade 350)";
                    }
                    if (section_type != null && section_type.Contains("250"))
                    {
                        seldeZaShape = "SHS (Grade 350)";
                    }
                }
                else
                {
                    seldeZaShape = profile;
                }
            }
            return seldeZaShape;
        }

        /// <summary>
        /// Every parser is the same number split, so the switch only matters if the parsers become
        /// different.
        /// </summary>
        public double[] GetDimensionsArray(string shape, string name)
        {
            double[] dims = null;
            // The case labels must equal MapAustralianShape's outputs exactly; names such as "RHS
            // (Grade 350)" or "Universal beams" take the default parser.
            switch (shape)
            {
                case "CHS (Grade 350)": dims = ParseAustralianHollowSection(name); break;
                case "Equal angles": dims = ParseAustralianEASection(name); break;
                case "Parallel flange channels": dims = ParseAustralianFCSection(name); break;
                case "Taper flange channels": dims = ParseAustralianFCSection(name); break;
                default:
                    dims = ParseAustralianSection(name);
                    break;
            }
            return dims;

        }

        /// <summary>
        /// Splits on runs of anything but digits and dots and drops empty pieces. For example
        /// "168.3x4.8CHS" splits into "168.3", "4.8" and a trailing "", giving [168.3, 4.8]. A
        /// piece with two dots, such as "1.2.3", makes double.Parse throw.
        /// </summary>
        private static double[] ParseAustralianHollowSection(string section) => Regex.Split(section, @"[^0-9.]+").Where(c => c != "." && c.Trim() != "").Select(match => double.Parse(match, CultureInfo.InvariantCulture)).ToArray();
        private static double[] ParseAustralianEASection(string section) => Regex.Split(section, @"[^0-9.]+").Where(c => c != "." && c.Trim() != "").Select(match => double.Parse(match, CultureInfo.InvariantCulture)).ToArray();
        private static double[] ParseAustralianFCSection(string section) => Regex.Split(section, @"[^0-9.]+").Where(c => c != "." && c.Trim() != "").Select(match => double.Parse(match, CultureInfo.InvariantCulture)).ToArray();

        private static double[] ParseAustralianSection(string section) => Regex.Split(section, @"[^0-9.]+").Where(c => c != "." && c.Trim() != "").Select(match => double.Parse(match, CultureInfo.InvariantCulture)).ToArray();

    }
}
