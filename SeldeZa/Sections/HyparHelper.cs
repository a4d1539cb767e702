/*
 * Region-specific helper that turns a source name into a three-part path into the section JSON and
 * scores candidate sections against it. The only state is the region code set at construction, and
 * it drives both the first two path parts and the shape table name. The scoring branch is picked
 * from the name's leading letters together with that shape table. Scores are relative differences,
 * so lower is better.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace SeldeZa.Sections
{
    public class HyparHelper : Helper
    {
        const string USA = "USA";
        const string UK = "UK";
        const string Europe = "Europe";
        const string Australia = "Australia";
        const string W = "W";
        const string RHS = "RHS";
        const string SHS = "SHS";
        const double _inches2mm = 25.4;
        const double _poundsPerFoot2KilogramsPerMetre = 1.48816;

        /// <summary>
        /// _region is USA, UK, Europe
        /// </summary>
        string _region;

        public HyparHelper(string region)
        {
            _region = region;
        }

        /// <summary>
        /// Only US names starting with W map directly, and Mapper then returns the input name
        /// without scoring or caching.
        /// </summary>
        public override bool HasOneToOneMapping(string name)
            => (_region == USA && GetProfile(name) == W);

        public override (string, string, string) GetPath(string name)
        {
            (string region, string type) = MapRegionAndType();

            return (region, type,
                MapShape(name));
        }

        (string, string) MapRegionAndType()
        {
            // UK and Europe share the British/Steel tables, while Australia and any unknown region
            // fall back to American/AISC.
            switch (_region)
            {
                case USA: return ("American", "AISC");
                case UK: return ("British", "Steel");
                case Europe: return ("British", "Steel");
                case Australia: return ("American", "AISC");
                default: return ("American", "AISC");
            }
        }
    

    string MapShape(string name)
        {
            string profile = GetProfile(name);

            // Any other region takes the default branch and so reads US table names, and an
            // unrecognised profile falls back to the beam table in either family.
            switch (_region)
            {
                case USA:
                case Australia:
                default:
                    {
                        return profile switch
                        {
                            W => "W shapes",
                            RHS => "Rectangular HSS",
                            SHS => "Square HSS",
                            _ => "W shapes"
                        };
                    }
                case UK:
                case Europe:
                    {
                        return profile switch
                        {
                            W => "Universal beams",
                            RHS => "Rectangular hollow sections",
                            SHS => "Square hollow sections",
                            _ => "Universal beams"
                        };
                    }
            }
        }

        public override double[] ParseDimensions(string name)
        {
            // Every digit run becomes one value, so a decimal splits in two: "3.5" gives 3 and 5.
            var sections = Regex.Matches(name, @"\d+").Cast<Match>()
                .Select(match => double.Parse(match.Value)).ToArray();

            // With an underscore, the third value is divided by the fourth and anything after it
            // is dropped, e.g. "X12_6_1_2" gives {12, 6, 0.5}; fewer than four digit runs throws.
            if (name.Contains("_"))
                 return new[] { sections[0], sections[1],sections[2] / sections[3]  };
            else
                return sections;
        }

        /// <summary>
        /// The third score is 0 whenever only two dimensions are compared. Any profile and table
        /// pair not listed throws, and Mapper turns that into "NotSupported".
        /// </summary>
        public override (double, double, double) CalculateMatchQuality(string name, double[] dims, double[] seldeZaDims)
        {
            if (GetProfile(name) == SHS && MapShape(name) == "Square HSS")
            {
                // Here the candidate values are multiplied by 25.4 before comparison, while the
                // source values are used as parsed, with dims[0] as thickness and dims[2] as
                // width.
                double t = dims[0];
                double b = dims[2];
                double skyCivt = seldeZaDims[0] * _inches2mm;
                double skyCivb = seldeZaDims[2] * _inches2mm;
                return (Percent(skyCivt, t), Percent(skyCivb, b), 0);
            }
            else if (GetProfile(name) == RHS && MapShape(name) == "Rectangular HSS")
            {
                double t = dims[0];
                double h = dims[1];
                double b = dims[2];
                double skyCivt = seldeZaDims[0] * _inches2mm;
                double skyCivh = seldeZaDims[1] * _inches2mm;
                double skyCivb = seldeZaDims[2] * _inches2mm;
                return (Percent(skyCivt, t), Percent(skyCivh, h), Percent(skyCivb, b));
            }
            else if (GetProfile(name) == W && MapShape(name) == "Universal beams")
            {
                // In this branch the source is converted instead, e.g. dims {12, 26} become 304.8
                // for depth and about 38.69 for weight per metre. They are compared with candidate
                // entries 0 and 2.
                double h = dims[0] * _inches2mm;
                double weightPerLm = dims[1] * _poundsPerFoot2KilogramsPerMetre;
                double skyCivh = seldeZaDims[0];
                double seldeZaWeightPerLm = seldeZaDims[2];
                return (Percent(skyCivh, h), Percent(seldeZaWeightPerLm, weightPerLm), 0);
            }
            else if (GetProfile(name) == SHS && MapShape(name) == "Square hollow sections")
            {
                double t = dims[0];
                double b = dims[2];
                // Square hollow sections take the candidate width from index 1, while the US
                // square table uses index 2.
                double skyCivt = seldeZaDims[0];
                double skyCivb = seldeZaDims[1];
                return (Percent(skyCivt, t), Percent(skyCivb, b), 0);
            }
            else if (GetProfile(name) == RHS && MapShape(name) == "Rectangular hollow sections")
            {
                double t = dims[0];
                double h = dims[1];
                double b = dims[2];
                double skyCivt = seldeZaDims[0];
                double skyCivh = seldeZaDims[1];
                double skyCivb = seldeZaDims[2];
                return (Percent(skyCivt, t), Percent(skyCivh, h), Percent(skyCivb, b));
            }
            throw new InvalidOperationException("Sections cannot be matched");
        }

        public override JToken GetSections((string, string, string) path, JObject Json)
        {
          // A missing last key yields null, which Mapper reports as "NotSupported". A missing
          // first or second key makes the next indexer throw, which Mapper's catch also maps to
          // "NotSupported".
          JToken sections = Json[path.Item1][path.Item2][path.Item3];

            
            return sections;
        }

        /// <summary>
        /// Relative difference measured against the reference: a candidate of 110 against 100 gives
        /// 0.1. A zero reference gives infinity or NaN.
        /// </summary>
        internal static double Percent(double candidate, double reference)
            => (Math.Abs(candidate - reference)) / reference;
    }
}
