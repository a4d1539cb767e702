/*
 * Checks how section names and profile paths map to library sections and dimensions.
 * Mapper.ClosestSection takes a helper, built from a country code or from a profile path, plus a
 * name, and returns the closest catalogue name together with its country, material and family.
 * Country helpers from SectionTypeFactory and from SectionUtil read dimensions from
 * comma-separated rows, and GetDimensionsArray parses numbers out of names. One test switches the
 * thread culture to a comma-decimal one and restores it afterwards.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using cs_section_mapper.util;
using Newtonsoft.Json.Linq;
using SeldeZa.Sections;
using SeldeZa.Sections.Country;
using SeldeZa.Sections.factory;
using Xunit;

namespace Sections.Tests
{
    public class SectionsTests
    {
        /// <summary>
        /// Builds a relative path under weldment profiles ending in .sldlfp: Profile("ansi inch",
        /// "W Section", "W12X30") gives weldment profiles/ansi inch/W Section/W12X30.sldlfp, using
        /// the platform's separator.
        /// </summary>
        static string Profile(params string[] parts) => Path.Combine("weldment profiles", Path.Combine(parts)) + ".sldlfp";

        /// <summary>
        /// The profile's file name without its extension is the name matched, and only the section
        /// name of the returned pair is kept.
        /// </summary>
        static string SolidWorks(string path) => new Mapper().ClosestSection(new SolidWorksHelper(path), Path.GetFileNameWithoutExtension(path)).Item1;

        [Fact]
        public void S1_HyparWideFlangeInUkGetsClosestUniversalBeam()
        {
            var (name, path) = new Mapper().ClosestSection(new HyparHelper("UK"), "W12x26");
            Assert.Equal(("305x165x40", ("British", "Steel", "Universal beams")), (name, path));
        }

        [Fact]
        public void S2_WeldmentProfileGetsClosestCatalogueSection()
            => Assert.Equal("W12x26", SolidWorks(Profile("ansi inch", "W Section", "W12X30")));

        [Fact]
        public void S3_CountryHelperReadsDimensionsFromResourceRows()
        {
            var helper = SectionTypeFactory.GetSectionHelper("USA", Profile("ansi inch", "Al Tube (square)", "2 x 2 x 0.125"));
            var dims = helper.GetSectionWiseDims("2 x 2 x 0.125", "", "Al Tube (square)");
            Assert.IsType<AmericanSectionHelper>(helper);
            Assert.Equal("hollow rectangle", dims.Shape);
            // The inch values come back in millimetres: 2 × 25.4 = 50.8 and 0.125 × 25.4 = 3.175.
            Assert.Equal(new[] { 50.8, 50.8, 3.175 }, new[] { dims.DimsDict["h"], dims.DimsDict["b"], dims.DimsDict["t"] });
        }

        [Fact]
        public void S4_ChannelRowGivesFlangeAndWebDimensions()
        {
            // Rows are matched by their first field, so only the C8x11.5 row is read. It gives h
            // 203 from the fourth field, then BFw 57, TFt 9.9, Wt 5.6 and r 8 from the sixth to
            // the ninth fields.
            var dims = SectionUtil.GetSectionWiseDims("C8x11.5", "", "C Channel", new[] { "C6x10.5,x,x,152,0,49,8.7,11.1,7", "C8x11.5,x,x,203,0,57,9.9,5.6,8" });
            Assert.Equal("channel", dims.Shape);
            Assert.Equal(new[] { 203, 57, 9.9, 5.6, 8 }, new[] { dims.DimsDict["h"], dims.DimsDict["BFw"], dims.DimsDict["TFt"], dims.DimsDict["Wt"], dims.DimsDict["r"] });
        }

        [Theory]
        [InlineData("BSI", "Rectangular Hollow Section", "200x100x8", "200x100x8")]
        [InlineData("AS/C250", "Rectangular Hollow Section", "150x50x5.0", "150x50x5.0RHS")]
        [InlineData("BSI", "Universal Beam", "305x165x40", "305x165x40")]
        [InlineData("CISC", "MC Channel", "MC200x29.8", "MC200x29.8")]
        [InlineData("CISC", "C Channel", "C200x17", "C200x17")]
        public void MetricTablesMatchOnTheirOwnUnitsAndShapes(string library, string folder, string name, string expected)
            => Assert.Equal(expected, SolidWorks(Profile(library.Replace('/', Path.DirectorySeparatorChar), folder, name)));

        [Fact]
        public void RectangularTubeFamilyIsAHollowRectangle()
            => Assert.Equal("hollow rectangle", SectionUtil.GetShape("Al Tube (rectangular)"));

        [Fact]
        public void HyparProfileOutsideTheMatchedShapesIsNotSupported()
            => Assert.Equal("NotSupported", new Mapper().ClosestSection(new HyparHelper("USA"), "C10x20").Item1);

        [Theory]
        [InlineData("iso", "NotSupported")]
        [InlineData("my profiles", null)]
        public void WeldmentRegionWithoutTablesGivesNoSection(string library, string expected)
            => Assert.Equal(expected, SolidWorks(Profile(library, "square tube", "40x40x4")));

        [Fact]
        public void FamilyWithoutResourceOrHelperWithoutOverrideGivesNoDimensions()
        {
            string path = Profile("AS", "Al Tube (square)", "2 x 2 x 0.125");
            // Both helpers return null rather than throwing: the first when asked for a C Channel
            // family, the second when the Australian helper is asked for a square tube.
            Assert.Null(SectionTypeFactory.GetSectionHelper("USA", path).GetSectionWiseDims("C8X11.5", "", "C Channel"));
            Assert.Null(SectionTypeFactory.GetSectionHelper("Australia", path).GetSectionWiseDims("2 x 2 x 0.125", "", "Al Tube (square)"));
        }

        [Fact]
        public void SectionNamesGiveEachDimension()
        {
            // Numbers are pulled from the name in order: W12X30 gives 12 and 30, and 1/4x2 reads
            // the fraction 1/4 as 0.25.
            Assert.Equal(new[] { 12.0, 30 }, new AmericanSectionHelper().GetDimensionsArray("W shapes", "W12X30"));
            Assert.Equal(new[] { 12.0, 30 }, new CustomSectionHelper().GetDimensionsArray("W shapes", "W12X30"));
            Assert.Equal(new[] { 0.25, 2 }, new AmericanSectionHelper().GetDimensionsArray("Equal angles", "1/4x2"));
            Assert.Equal(new[] { 0.25, 2 }, new CustomSectionHelper().GetDimensionsArray("Equal angles", "1/4x2"));
        }

        [Fact]
        public void CommaDecimalCultureReadsDotDecimalNames()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The culture is set per thread, so it is saved above and put back in finally even
            // when an assertion throws.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("114.3x6.3", SolidWorks(Profile("BSI", "Circular Hollow Section", "100x5")));
                // Two different weldment sizes, 100x5 and 114.5x6, both map to the nearest
                // catalogue size, 114.3x6.3.
                Assert.Equal("114.3x6.3", SolidWorks(Profile("BSI", "Circular Hollow Section", "114.5x6")));
                Assert.Equal(new[] { 203, 152, 9.5 }, new CanadianSectionHelper().GetDimensionsArray("Rectangular hollow sections", "HSS203x152x9.5"));
                Assert.Equal(new[] { 48.3, 3.2 }, new AustralianSectionHelper().GetDimensionsArray("CHS (Grade 350)", "48.3x3.2"));
                // The leading L is dropped and 1/4 reads as 0.25 whatever the culture.
                Assert.Equal(new[] { 2, 2, 0.25 }, new CustomSectionHelper().GetDimensionsArray("Equal angles", "L2x2x1/4"));
                Assert.Equal(new[] { 3, 2, 0.375 }, new AmericanSectionHelper().GetDimensionsArray("Equal angles", "L3x2x3/8"));
                var dims = SectionUtil.GetSectionWiseDims("C8x11.5", "", "C Channel", new[] { "C8x11.5,x,x,203,0,57,9.9,5.6,8" });
                Assert.Equal(new[] { 9.9, 5.6 }, new[] { dims.DimsDict["TFt"], dims.DimsDict["Wt"] });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AustralianCircularHollowSectionsFallBackToTheChsTable()
        {
            var json = JObject.Parse("{ 'Australian': { 'Steel (300 Grade)': { 'CHS (Grade 350)': ['48.3x3.2', '60.3x4.5'] } } }");
            // The requested family is absent from the JSON, whose only table is CHS (Grade 350),
            // and that table's two names come back.
            var sections = new SolidWorksHelper(Profile("AS", "Circular Hollow Section", "48.3x3.2")).GetSections(("Australian", "Steel (300 Grade)", "Circular hollow sections (350)"), json);
            Assert.Equal(new[] { "48.3x3.2", "60.3x4.5" }, sections.ToObject<string[]>());
        }
    }
}
