/*
 * Turns a weldment profile file path and a section name into a three-part key (library, material
 * or standard, shape) for a JSON section database, and scores how closely a parsed section matches
 * a database entry. Region is derived once from the path, and region plus path pick a per-country
 * helper from SectionTypeFactory, which is rebuilt on every MapShape, CalculateMatchQuality and
 * GetSections fallback call. GetPath joins MapRegionAndType's first two keys with the helper's
 * shape name, and GetSections walks the JSON with that key, trying other Australian grade keys
 * before asking the helper. ParseDimensions turns a name into numbers that CalculateMatchQuality
 * compares as relative deviations.
 */
namespace SeldeZa.Sections
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using SeldeZa.Sections;
    using SeldeZa.Sections.factory;
    using SeldeZa.Sections.Country;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    public class SolidWorksHelper : Helper
    {
        private const string USA = "USA";
        private const string UK = "UK";
        private const string Europe = "Europe";
        private const string Australia = "Australia";
        /// <summary>
        /// Set only by the path constructor. After the parameterless constructor both Region and
        /// the path are null, so MapRegionAndType falls to its default ("", "") while any member
        /// that reads the path's contents throws.
        /// </summary>
        public string Region { get; }
        private const string W = "W";
        private const string RHS = "RHS";
        private const string SHS = "SHS";
        private const double _inches2mm = 25.4;
        /// <summary>
        /// One pound per foot equals 1.48816 kilograms per metre; the W/UB branch of
        /// CalculateMatchQuality uses this to bring the name's weight into metric before comparing.
        /// </summary>
        private const double _poundsPerFoot2KilogramsPerMetre = 1.48816;
        /// <summary>
        /// Drives the region, the Australian grade choice, the helper picked by the factory, and
        /// the parent folder name read by GetProfile.
        /// </summary>
        private string weldmentProfilePath;

        private string section_type;
        private const string CHS = "CHS";
        private const string EQUAL_ANGLES = "Equal angles";
        private const string PFC = "Parallel flange channels";
        private const string TFC = "Taper flange channels";
        private const string UB = "Universal beams";
        private const string UC = "Universal columns";
        private const string WB = "Welded beams";
        private const string WC = "Welded columns";
        private const string Channels = "Channels";
        private const string UBP = "Universal bearing piles";
        private const string UBT = "Universal beam tees";
        private const string UCT = "Universal column tees";
        private const string M = "M shapes";
        private const string W_SECTION = "W shapes";
        private const string WT_SECTION = "WT shapes";
        private const string WWF_SECTION = "WWF: Welded Wide Flange";
        private const string RECTANGULAR_TUBES_OB = "Rectangular tubes (obsolete)";
        private const string SQUARE_TUBES_OB = "Square tubes (obsolete)";
        private const string PIPES_OB = "Pipes (obsolete)";


        public SolidWorksHelper()
        {
        }
        /// <summary>
        /// Region is computed once here and is get-only, so a helper instance stays tied to the
        /// region of the path it was built with.
        /// </summary>
        public SolidWorksHelper(string weldmentProfilePath) { this.weldmentProfilePath = weldmentProfilePath; Region = GetRegion(weldmentProfilePath); }

        /// <summary>
        /// Only the "ISO" region is rejected; an empty region from a path with no known code still
        /// counts as valid and later maps to ("", "") and a CustomSectionHelper.
        /// </summary>
        public override bool IsValidRegion()
        {
            if (Region == "ISO")
                return false;
            return true;
        }
        public override bool HasOneToOneMapping(string name) => false;

        /// <summary>
        /// MapRegionAndType is evaluated three times, and its second item doubles as the type
        /// passed to MapShape. Example: Region "UK" gives ("British", "Steel",
        /// helper.MapShape("Steel", name)).
        /// </summary>
        public override (string, string, string) GetPath(string name) => (MapRegionAndType().Item1, MapRegionAndType().Item2, MapShape(MapRegionAndType().Item2, name));

        /// <summary>
        /// Australian paths choose a grade by substring: "C350" gives the 300 grade, "C250" the 250
        /// grade, and anything else also the 300 grade. "Canada" is a literal that must match the
        /// value GetRegion stores; China, Germany, India, ISO and the empty region all get ("",
        /// "").
        /// </summary>
        private (string, string) MapRegionAndType()
        {
            switch (Region)
            {
                case Australia:
                    // "C350" is tested first, so a path containing both codes resolves to the 300
                    // grade.
                    if (weldmentProfilePath.Contains("C350"))
                    {
                        return ("Australian", "Steel (300 Grade)");
                    }
                    else if (weldmentProfilePath.Contains("C250"))
                    {
                        return ("Australian", "Steel (250 Grade)");
                    }
                    else
                    {
                        return ("Australian", "Steel (300 Grade)");
                    }
                case UK:
                    return ("British", "Steel");
                case USA:
                    return ("American", "AISC");
                case "Canada":
                    return ("Canadian", "CISC");
                default:
                    return ("", "");
            }
        }

        /// <summary>
        /// Delegates to the region's helper with the type key from MapRegionAndType and records
        /// that key in section_type as a side effect.
        /// </summary>
        private string MapShape(string type, string name)
        {
            var sectionHelper = SectionTypeFactory.GetSectionHelper(Region, weldmentProfilePath);
            string shape = null;
            if (sectionHelper == null)
            {
                return "";
            }
            shape = sectionHelper.MapShape(type, name);
            section_type = type;
            return shape;
        }
        /// <summary>
        /// Hands the helper its own runtime Type object instead of a type key string; in the shown
        /// code only the RHS branch of CalculateMatchQuality reaches this overload.
        /// </summary>
        private string MapShape(string name)
        {
            var sectionHelper = SectionTypeFactory.GetSectionHelper(Region, weldmentProfilePath);
            if (sectionHelper == null)
            {
                return "";
            }
            var typename = sectionHelper.GetType();
            return sectionHelper.MapShape(typename, name);
        }

        /// <summary>
        /// Maps the short W, RHS and SHS codes to AISC shape group names, and any other code falls
        /// back to W shapes.
        /// </summary>
        private static string MapUSAShape(string shape)
        {
            string seldeZaShape = null;
            switch (shape)
            {
                case W:
                    seldeZaShape = W_SECTION;
                    break;
                case RHS:
                    seldeZaShape = "Rectangular HSS";
                    break;
                case SHS:
                    seldeZaShape = "Square HSS";
                    break;
                default:
                    seldeZaShape = W_SECTION;
                    break;
            }
            return seldeZaShape;
        }
        /// <summary>
        /// British counterpart of MapUSAShape; unknown codes fall back to universal beams.
        /// </summary>
        private static string MapUKShape(string shape)
        {
            return shape switch
            {
                W => UB,
                RHS => "Rectangular hollow sections",
                SHS => "Square hollow sections",
                _ => UB,
            };
        }

        /// <summary>
        /// Splits on every run of characters other than digits and dots, drops blank and lone "."
        /// pieces, and parses the rest with the invariant culture. Example: "100x50x4.0" gives
        /// [100, 50, 4.0]. A piece such as "1.2.3" throws FormatException, and a name with no
        /// digits yields an empty array.
        /// </summary>
        public override double[] ParseDimensions(string name)
        {
            double[] dims = Regex.Split(name, @"[^0-9.]+").Where(c => c != "." && c.Trim() != "").Select(match => double.Parse(match, CultureInfo.InvariantCulture)).ToArray();
            // With an underscore the third value becomes dims[2] / dims[3] and later values are
            // dropped. Example: "20x3_1_2" parses to [20, 3, 1, 2] and returns [20, 3, 0.5]. Fewer
            // than four numbers here throws IndexOutOfRangeException.
            if (name.Contains("_")) 
                return new double[] {dims[0], dims[1], dims[2]/dims[3] };
            else
                return dims;
            
        }

        /// <summary>
        /// Returns up to three relative deviations and puts 0 in any slot a branch does not use.
        /// The helper's GetProfile and MapShape give the profile and shape, and the first branch
        /// whose pair matches wins, so branch order matters. The reference, and so the divisor, is
        /// always a value parsed from the name. An unmatched pair throws InvalidOperationException.
        /// </summary>
        public override (double, double, double) CalculateMatchQuality(string name, double[] dims, double[] seldeZaDims)
        {
            // Example: deviation(105, 100) = 5 / 100 = 0.05. A zero reference gives infinity or
            // NaN rather than an exception, because this is double division.
            static double deviation(double candidate, double reference) => Math.Abs(candidate - reference) / reference;
            var sectionHelper = SectionTypeFactory.GetSectionHelper(Region, weldmentProfilePath);
            string profile = sectionHelper.GetProfile(name, weldmentProfilePath);
            var typename = sectionHelper.GetType();
            var shape = sectionHelper.MapShape(typename, name);
            // The database holds imperial HSS sizes, so its values are scaled by 25.4 before
            // comparing. Example: 4 in becomes 101.6 mm, and against a 100 mm name that gives
            // 0.016.
            if (profile == SHS && shape == "Square HSS")
            {
                double D = dims[0];
                double t = dims[2];
                double ISeldeZaD = seldeZaDims[0] * _inches2mm;
                double ISkyCivt = seldeZaDims[2] * _inches2mm;

                return (deviation(ISeldeZaD, D), deviation(ISkyCivt, t), 0);
            }else if(profile == RHS && shape == "Rectangular HSS" || (profile == RHS && (shape.StartsWith("Rect") || MapShape(name).Contains(RHS)))){
                double D = dims[0];
                double B = dims[1];
                double t = dims[2];
                double k = shape == "Rectangular HSS" ? _inches2mm : 1;
                double SeldeZaD = seldeZaDims[0] * k;
                double SeldeZaB = seldeZaDims[1] * k;
                double SkyCivt = seldeZaDims[2] * k;

                return (deviation(SeldeZaD, D), deviation(SeldeZaB, B), deviation(SkyCivt, t));
            }else if(profile == W && shape == UB){
                double h = dims[0] * _inches2mm;
                double W = dims[1] * _poundsPerFoot2KilogramsPerMetre;
                double SkyCivh = seldeZaDims[0];
                double SeldeZaW = seldeZaDims[2];

                return (deviation(SkyCivh, h), deviation(SeldeZaW, W), 0);   
            }else if (profile == SHS && (shape == "Square hollow sections" || shape.Contains(SHS)))
            {
                double D = dims[0];
                double t = dims[2];
                double SeldeZaD = seldeZaDims[0];
                double SkyCivt = seldeZaDims[1];

                return (deviation(SeldeZaD, D), deviation(SkyCivt, t), 0);
            }
            else if (profile == CHS && (shape == "CHS (Grade 350)" || shape == "Circular hollow sections"))
            {
                double D = dims[0];
                double t = dims[1];
                double SeldeZaD = seldeZaDims[0];
                double SkyCivt = seldeZaDims[1];

                return (deviation(SeldeZaD, D), deviation(SkyCivt, t), 0);   
            }
            else if(profile == EQUAL_ANGLES && shape == EQUAL_ANGLES)
            {
                double R = dims[0];
                double r = dims[1];
                double SeldeZaR = seldeZaDims[0];
                double SkyCivr = seldeZaDims[1];

                return (deviation(SeldeZaR, R), deviation(SkyCivr, r), 0); 
            }
            else if((profile == PFC || profile == TFC) && (shape == PFC || shape == TFC))
            {
                double D = dims[0];
                double Dmax = seldeZaDims[0];


                return (deviation(Dmax, D), 0, 0);

            }
            else if((profile == UB || profile == UC || profile == WB || profile == WC) && (shape == UB || shape == UC || shape == WB || shape == WC))
            {
                double h = dims[0];
                double W = dims[dims.Length - 1];
                double skycivh = seldeZaDims[0];
                double seldezaW = seldeZaDims[seldeZaDims.Length - 1];

                return (deviation(skycivh, h), deviation(seldezaW, W), 0);

            }else if((profile == Channels || profile == "American standard channels" || profile == "HP shapes" || profile == "Miscellaneous channels" || profile == "C shapes") && (shape == Channels || shape == "American standard channels" || shape == "HP shapes" || shape == "Miscellaneous channels" || shape == "C shapes"))
            {
                double h = dims[0];
                double W = dims[1];
                double skyCivh = seldeZaDims[0];
                double seldeZaW = seldeZaDims[1];

                return (deviation(skyCivh, h), deviation(seldeZaW, W), 0);

            }else if(profile == UBP && shape == UBP)
            {
                double D = dims[0];
                double t = dims[1];
                double T = dims[2];
                double seldezaD = seldeZaDims[0];
                double skycivt = seldeZaDims[1];
                double seldezaT = seldeZaDims[2];

                return (deviation(seldezaD, D), deviation(skycivt, t), deviation(seldezaT, T));

            }
            else if(profile == UBT && shape == UBT)
            {
                double D = dims[1];
                double m = dims[0];
                double T = dims[2];
                double seldezaD = seldeZaDims[0];
                double skycivm = seldeZaDims[1];
                double seldezaT = seldeZaDims[2];

                return (deviation(seldezaD, D), deviation(skycivm, m), deviation(seldezaT, T));

            }else if(profile == UCT && shape == UCT)
            {
                double D = dims[0];
                double m = dims[1];
                double T = dims[2];
                double seldezaD = seldeZaDims[0];
                double skycivm = seldeZaDims[1];
                double seldezaT = seldeZaDims[2];

                return (deviation(seldezaD, D), deviation(skycivm, m), deviation(seldezaT, T));

            }else if(profile == EQUAL_ANGLES && shape == "American equal angles")
            {
                double R = dims[0];
                double r = dims[1];
                double v = dims[2];

                double seldezaR = seldeZaDims[0];
                double skycivr = seldeZaDims[1];
                double skycivv = seldeZaDims[2];

                return (deviation(seldezaR, R), deviation(skycivr, r), deviation(skycivv, v));
            }
            else if(profile == M && shape == M)
            {
                double h = dims[0];
                double W = dims[1];
                double skycivh = seldeZaDims[0];
                double seldezaW = seldeZaDims[1];

                return (deviation(skycivh, h), deviation(seldezaW, W), 0);

            }else if((profile == "MT shapes" || profile == "S shapes" || profile == "ST shapes") && (shape == "MT shapes" || shape == "S shapes" || shape == "ST shapes"))
            {
                double h = dims[0];
                double W = dims[1];
                
                double skycivh = seldeZaDims[0];
                double seldezaW = seldeZaDims[1];

                return (deviation(skycivh, h), deviation(seldezaW, W), 0);
            }
            else if((profile == W_SECTION || profile == WT_SECTION || profile == "WWT: Structural Tees" || profile == WWF_SECTION || profile == PIPES_OB) && (shape == W_SECTION || shape == WT_SECTION || shape == "WWT: Structural Tees" || shape == WWF_SECTION || shape == PIPES_OB))
            {
                double h = dims[0];
                var skycivh = seldeZaDims[0];
                if(dims.Length == 2)
                {
                    double t = dims[1];
                    var skycivt = seldeZaDims[1];
                    return (deviation(skycivh, h), deviation(skycivt, t), 0);
                }
                else
                {
                    return (deviation(skycivh, h), 0, 0);
                }


            }
            else if(profile == RECTANGULAR_TUBES_OB || profile == SQUARE_TUBES_OB)
            {
                double OD1 = dims[0];
                double OD2 = dims[1];
                var skyI = seldeZaDims[0];
                var skyO = seldeZaDims[1];
                // With exactly three parsed numbers, each position is compared with the same
                // database position.
                if(dims.Length == 3)
                {
                    double t = dims[2];
                    var skyt = seldeZaDims[2];

                    return (deviation(skyI, OD1), deviation(skyO, OD2), deviation(skyt, t));
                }
                else
                {
                    var skyt = seldeZaDims[2];
                    return (deviation(skyI, OD1), deviation(skyI, OD1), deviation(skyt, OD2));
                }
            }
            else
                throw new InvalidOperationException("Sections cannot be matched");

        }

        /// <summary>
        /// Returns the region of the first entry, in the dictionary's enumeration order, whose key
        /// occurs in the path as a case-sensitive substring, or "" when none does. Both "ANSI" and
        /// "ansi" lead to USA. A CISC path also contains "IS", but the CISC entry is tried earlier.
        /// A null path throws NullReferenceException.
        /// </summary>
        internal string GetRegion(string weldmentPath)
        {
            Dictionary<string, string> regionMap = new Dictionary<string, string>();
            regionMap.Add("AS", Australia);
            regionMap.Add("BSI", UK);
            regionMap.Add("CISC", "Canada");
            regionMap.Add("GB", "China");
            regionMap.Add("DIN", "Germany");
            regionMap.Add("IS", "India");
            regionMap.Add("ANSI", USA);
            regionMap.Add("iso",  "ISO");
            regionMap.Add("ansi",  USA);
            string region = "";
            foreach (KeyValuePair<string, string> s in regionMap)
            {
                if (weldmentPath.Contains(s.Key))
                {
                    region = s.Value;
                    break;
                }
            }
            return region;
        }


        /// <summary>
        /// Reads the second-to-last segment of the path, split on the platform's directory
        /// separator, and maps it by substring to a profile constant, or "" when nothing matches. A
        /// path with fewer than two segments throws IndexOutOfRangeException. CalculateMatchQuality
        /// uses the helper's GetProfile, not this method.
        /// </summary>
        public string GetProfile(string name)
        {
            var paths = weldmentProfilePath.Split(Path.DirectorySeparatorChar);
            var folderName = paths[paths.Length - 2];
            string section = "";
            if (folderName.Contains("Circular Hollow Section"))
            {
                section = CHS;
            }
            else if (folderName.Contains("Equal Angle"))
            {
                section = EQUAL_ANGLES;
            }
            else if (folderName.Contains("Parallel Flange Channel"))
            {
                section = PFC;
            }
            else if (folderName.Contains("Tapered Flange Channel"))
            {
                section = TFC;
            }
            else if (folderName.Contains("Parallel Flange Channel"))
            {
                section = PFC;
            }
            else if (folderName.Contains("Rectangular Hollow Section"))
            {
                section = RHS;
            }
            else if (folderName.Contains("Square Hollow Section"))
            {
                section = SHS;
            }
            else if (folderName.Contains("Universal Beam"))
            {
                section = UB;
            }
            else if (folderName.Contains("Universal Column"))
            {
                section = UC;
            }
            else if (folderName.Contains("Welded Beam"))
            {
                section = WB;
            }
            else if (folderName.Contains("Welded Column"))
            {
                section = WC;
            }
            return section;
        }

        /// <summary>
        /// A missing JSON property yields null, while indexing into that null throws; the catch
        /// below swallows such exceptions, leaves sections null, and hands the lookup to the
        /// region's helper.
        /// </summary>
        public override JToken GetSections((string, string, string) path, JObject Json)
        {
            JToken sections = null;
            try
            {
                sections = Json[path.Item1][path.Item2][path.Item3];
                if (sections == null)
                {
                    // Australian circular hollow names are swapped between the "Circular hollow
                    // sections (n)" and "CHS (Grade n)" forms under the 300 grade. Rectangular and
                    // square names are kept but looked up under the 300 grade.
                    if (path.Item1 == "Australian")
                    {
                        if (path.Item3.Contains("Circular hollow sections (250)"))
                        {
                            sections = Json[path.Item1]["Steel (300 Grade)"]["CHS (Grade 250)"];
                        }
                        else if (path.Item3.Contains("Circular hollow sections (350)"))
                        {
                            sections = Json[path.Item1]["Steel (300 Grade)"]["CHS (Grade 350)"];
                        }
                        else if (path.Item3.Contains("CHS (Grade 250)"))
                        {
                            sections = Json[path.Item1]["Steel (300 Grade)"]["Circular hollow sections (250)"];
                        }
                        else if (path.Item3.Contains("CHS (Grade 350)"))
                        {
                            sections = Json[path.Item1]["Steel (300 Grade)"]["Circular hollow sections (350)"];
                        }
                        else if (path.Item3.Contains("Rect hollow sections (350)"))
                        {
                            sections = Json[path.Item1]["Steel (300 Grade)"]["Rect hollow sections (350)"];
                        }
                        else if (path.Item3.Contains("Rect hollow sections (450)"))
                        {
                            sections = Json[path.Item1]["Steel (300 Grade)"]["Rect hollow sections (450)"];
                        }
                        else if (path.Item3.Contains("RHS (Grade 350)"))
                        {
                            sections = Json[path.Item1]["Steel (300 Grade)"]["RHS (Grade 350)"];
                        }
                        else if (path.Item3.Contains("RHS (Grade 450)"))
                        {
                            sections = Json[path.Item1]["Steel (300 Grade)"]["RHS (Grade 450)"];
                        }
                        else if (path.Item3.Contains("SHS (Grade 350)"))
                        {
                            sections = Json[path.Item1]["Steel (300 Grade)"]["SHS (Grade 350)"];
                        }
                        else if (path.Item3.Contains("SHS (Grade 450)"))
                        {
                            sections = Json[path.Item1]["Steel (300 Grade)"]["SHS (Grade 450)"];
                        }

                    }
                }
                // Last direct attempt: the same shape name under the 250 grade. An empty shape
                // skips it, because Region had no mapping.
                if (sections == null && path.Item3 != "")
                {
                    if (path.Item1 == "Australian")
                    {
                        sections = Json[path.Item1]["Steel (250 Grade)"][path.Item3];
                    }
                }
            }
            catch (Exception)
            {

            }
            // Covers an unmatched region, a missing key, and any swallowed exception.
            if (sections == null)

            {
                var sectionHelper = SectionTypeFactory.GetSectionHelper(Region, weldmentProfilePath);
                sections = sectionHelper.GetSections(path, Json);
            }
            return sections;
        }

    }
}
