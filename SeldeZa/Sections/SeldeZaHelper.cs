/*
 * Turns a catalogue section name into an array of numbers, chosen by the region and shape strings
 * that form the first and third keys of the catalogue path. Mapper passes these for the stored
 * first entry and for every candidate, then scores the arrays with
 * HyparHelper.CalculateMatchQuality. American rectangular and square HSS names are parsed here as
 * inch values. Every other American shape, and each British, Australian or Canadian shape, goes to
 * a new region helper's GetDimensionsArray. Any other region string throws, and Mapper reports
 * that as "NotSupported".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SeldeZa.Sections.Country;

namespace SeldeZa.Sections
{
    public static class SeldeZaHelper
    {
        /// <summary>
        /// Region and shape names must equal the JSON keys exactly, case included. "American",
        /// "AISC", "British" and "Steel" match the pairs from HyparHelper.MapRegionAndType.
        /// </summary>
        internal const string American = "American";
        //AmericanParsing is to parse wide flange section 
        internal const string AISC = "AISC";
        /// <summary>
        /// These three strings match what HyparHelper.MapShape returns for the American tables.
        /// </summary>
        internal const string Wshapes = "W shapes";
        internal const string RectangularHSS = "Rectangular HSS";
        internal const string SquareHSS = "Square HSS";
        //end
        //BritishParsing parse universal beams 
        internal const string British = "British";
        internal const string Steel = "Steel";
        /// <summary>
        /// These three strings match what HyparHelper.MapShape returns for the British tables used
        /// by UK and Europe.
        /// </summary>
        internal const string UniversalBeams = "Universal beams";
        internal const string RectangularHollowSections = "Rectangular hollow sections";
        internal const string SquareHollowSections = "Square hollow sections";
        //end

        //Australian parsing 
        internal const string Australian = "Australian";
        /// <summary>
        /// These shape names are passed on unchanged to the region helpers' GetDimensionsArray.
        /// </summary>
        internal const string CircularHollowSections250 = "CHS (Grade 250)";
        internal const string CircularHollowSections350 = "CHS (Grade 350)";
        internal const string CircularHollowSections = "Circular hollow sections";
        internal const string EqualAngles = "Equal angles";
        internal const string PFC = "Parallel flange channels";
        internal const string TFC = "Taper flange channels";
        internal const string RectangularHollowSections350 = "RHS (Grade 350)";
        internal const string RectangularHollowSections450 = "RHS (Grade 450)";
        internal const string RectHollowSections350 = "Rect hollow sections(350)";
        internal const string SquareHollowSections350 = "SHS (Grade 350)";
        internal const string SquareHollowSections450 = "SHS (Grade 450)";
        internal const string UniversalColumns = "Universal columns";
        internal const string WeldedBeams = "Welded beams";
        internal const string WeldedColumns = "Welded columns";
        internal const string Channels = "Channels";
        internal const string UniversalBeamPiles = "Universal bearing piles";
        internal const string UniversalBeamTees = "Universal beam tees";
        internal const string UniversalColumnTees = "Universal column tees";
        internal const string AmericanStandardChannels = "American standard channels";
        internal const string AmericanHPShapes = "HP shapes";
        internal const string M_SHAPES = "M shapes";
        internal const string MC_CHANNEL = "Miscellaneous channels";
        internal const string MT_SHAPES = "MT shapes";
        internal const string S_SHAPES = "S shapes";
        internal const string ST_SHAPES = "ST shapes";
        internal const string WT_SHAPES = "WT shapes";
        internal const string WWT_TEES = "WWT:Structural Tees";

        //End 


        internal static double[] ParseDimensions(string region, string shape, string name)
        {
            // Each branch either sets this from a helper or returns or throws first.
            double[] values = null;
            switch (region)
            {
                case American:
                    {
                        // Only the two HSS shapes return early; every other American shape leaves
                        // this switch and uses the American helper.
                        switch (shape)
                        {
                            case RectangularHSS:
                            case SquareHSS:
                                { // this is for RHS
                                    // The result is in inches; HyparHelper multiplies it by 25.4
                                    // before comparing.
                                    return ParseAmericanInch(name);
                                }

                        }

                        // A new helper is made on each call, so nothing is kept between names.
                        var helper = new AmericanSectionHelper();

                        values = helper.GetDimensionsArray(shape, name);
                        break;
                    }


                case British:
                    {
                        var helper = new BritishSectionHelper();

                        values = helper.GetDimensionsArray(shape, name);
                        break;
                    }
                case Australian:
                    {
                        var helper = new AustralianSectionHelper();

                        values = helper.GetDimensionsArray(shape, name);
                        break;
                    }
                case Canadian:
                    {
                        var helper = new CanadianSectionHelper();

                        values = helper.GetDimensionsArray(shape, name);
                        break;
                    }
                // The bars around each value show empty strings or stray spaces in the message.
                default: throw new ArgumentException("Unsupported shape |" + region + "|" + shape + "|" + name+ "|");
            }
            return values;
        }
        /// <summary>
        /// The first three characters are dropped before splitting on a lowercase 'x', so
        /// "ABC4x2x1/4" gives 4, 2 and 0.25. Names shorter than three characters throw, and an
        /// uppercase 'X' is not split.
        /// </summary>
        internal static double[] ParseAmericanInch(string section)
            => section.Remove(0, 3).Split('x').Select(ss => ParseCompoundUnit(ss)).ToArray();
        /// <summary>
        /// One number is taken as is, two as a fraction, three as a whole number plus a fraction,
        /// e.g. "2-1/2" gives 2.5. Decimals break into separate digit runs.
        /// </summary>
        internal static double ParseCompoundUnit(string str)
        {
            double[] sections = Regex.Matches(str, @"\d+").Cast<Match>()
                .Select(match => double.Parse(match.Value)).ToArray();
            // Zero numbers, or four and more, throw. A decimal such as "0.5" gives the runs 0 and
            // 5, so it lands in case 2 and returns 0.
            switch (sections.Length)
            {
                case 1: return sections[0];
                case 2: return sections[0] / sections[1];
                case 3: return sections[0] + sections[1] / sections[2];
                default: throw new ArgumentException("Supplied string is not a compound unit");
            }
        }
        //in metric it's like
        //125PFC, 125UAC 5
        //there seems to be no whitespace in metric file
        internal static double[] ParseMetric(string section)
            => Regex.Matches(section, @"\d+").Cast<Match>()
                .Select(match => double.Parse(match.Value)).ToArray();
        //the metric file does not have whitespace, e.g. 300x150x10x8
        //worth noting ParseMetric and ParseImperial don't seem to be used
        //It's AmericanParser and BritishParser which are used
        internal static double[] ParseImperial(string section)
            => section.Split('x').Select(d => double.Parse(d, CultureInfo.InvariantCulture)).ToArray();


        /// <summary>
        /// Declared after the switch that uses it as a label, which a constant allows.
        /// </summary>
        internal const string Canadian = "Canadian";
        /// <summary>
        /// Holds a shape group name spelled with a capital "A", unlike "Equal angles".
        /// </summary>
        internal const string UnEqualAngles = "Unequal Angles";






    }
}
