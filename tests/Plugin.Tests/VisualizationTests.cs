using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Plugin.Tests
{
    public class VisualizationTests
    {
        // One analysis of the frame in AnalysisTests (beam at z = 3 from x = 0 to 4), drawn six ways
        // at scale 0.1 in case "Dead"; each drawing goes to its own layer, in component order.
        static readonly string[] Types = { "reactions_fz", "member_displacements_z", "member_shear_force_y", "member_bending_moment_z", "member_displacements_y", "member_shear_force_z" };
        static readonly Lazy<JObject> Run = new Lazy<JObject>(() => Draw(Types, AnalysisTests.StartService()));

        static JObject Draw(string[] types, Dictionary<string, string> environment) => Host.Run(AnalysisTests.Frame(AnalysisTests.Temp(),
            string.Concat(types.Select((t, i) => $", {{ 'id': 'v{i}', 'type': 'SkyCivAnalysisVisualization', 'inputs': {{ 'LC': 'Dead', 'RT': '{t}', 'S': 0.1 }} }}")),
            string.Concat(types.Select((t, i) => $", {{ 'from': 'an.AnalysisJSON', 'to': 'v{i}.AJ' }}"))), environment);

        static JToken[] Drawn(int layer, string kind, JObject run = null) => (run ?? Run.Value)["rhino"].Where(o => (int)o["layer"] == layer && (string)o["kind"] == kind).ToArray();

        static double[][] Points(JToken polyline) => polyline["geometry"].Select(p => new[] { (double)p["X"], (double)p["Y"], (double)p["Z"] }).ToArray();

        [Fact]
        public void ReactionsArePointsAndVectorsAtTheSupports()
        {
            Assert.Equal(new[] { "[0.0,0.0,0.0]", "[4.0,0.0,0.0]" }, Host.Output(Run.Value, "v0", "Points").Select(p => p.ToString(Newtonsoft.Json.Formatting.None)));
            Assert.Equal(new[] { "[0.0,0.0,10.0]", "[0.0,0.0,10.0]" }, Host.Output(Run.Value, "v0", "Vectors").Select(p => p.ToString(Newtonsoft.Json.Formatting.None)));
            Assert.Equal(new[] { "Fz: 10.00", "Fz: 10.00" }, Drawn(0, "Text").Select(t => (string)t["geometry"]));
            Assert.Equal(1, (double)Drawn(0, "Line")[0]["geometry"]["ToZ"], 6);   // the arrow: 10 kN times the scale
            Assert.Equal(2, Drawn(0, "Line").Length);   // the first drawing of a type goes to its new layer too
            Assert.All(Run.Value["rhino"], o => Assert.InRange((int)o["layer"], 0, Types.Length - 1));
        }

        [Fact]
        public void DisplacementsMoveTheMemberEnds()
        {
            // Both beam ends sink 0.024 mm (column shortening): the larger end moves a tenth of the 4 m beam.
            var ends = Drawn(1, "Point").Select(p => ((double)p["geometry"]["X"], (double)p["geometry"]["Z"])).ToList();
            Assert.Contains((0.0, 2.6), ends);
            Assert.Contains((4.0, 2.6), ends);
            Assert.Contains("Δz: -0.02 mm", Drawn(1, "Text").Select(t => (string)t["geometry"]));
            // The planar frame does not move along Y: the members are drawn where they are.
            Assert.Equal(new double[6], Drawn(4, "Point").Select(p => (double)p["geometry"]["Y"]));
        }

        [Fact]
        public void ForceDiagramsFollowTheMemberForces()
        {
            // Beam shear runs from -10 to 10 kN, drawn a tenth of the beam (0.4) to each side along Y.
            var shear = Points(Drawn(2, "Polyline")[1]);
            Assert.Equal(-0.4, shear[0][1], 6);
            Assert.Equal(0.4, shear[10][1], 6);
            // Beam moment: -4.84 at the ends, +5.16 at midspan (wL^2/8 = 10 between them), times the scale.
            var moment = Points(Drawn(3, "Polyline")[1]);
            Assert.Equal(3 + 0.1 * 5.161485, moment[5][2], 6);
            Assert.Equal(3 - 0.1 * 4.838515, moment[0][2], 6);
            Assert.Contains("+5.16 ", Drawn(3, "Text").Select(t => (string)t["geometry"]));
            // The planar frame has no shear along Z: the beam's diagram lies flat on the beam.
            Assert.All(Points(Drawn(5, "Polyline")[1]), p => Assert.Equal(3, p[2], 6));
        }

        [Fact]
        public void DiagramStationsReadAlikeInACommaDecimalCulture()
        {
            var environment = AnalysisTests.StartService();
            environment["LANG"] = "de_DE.UTF-8";
            var run = Draw(new[] { "member_shear_force_y", "member_bending_moment_z" }, environment);
            // The beam's stations 0.0 to 100.0 run from x = 0 to x = 4, the midspan at x = 2.
            var shear = Points(Drawn(0, "Polyline", run)[1]);
            Assert.Equal(4, shear[10][0], 6);
            Assert.Equal(0.4, shear[10][1], 6);
            var moment = Points(Drawn(1, "Polyline", run)[1]);
            Assert.Equal(2, moment[5][0], 6);
            Assert.Equal(3 + 0.1 * 5.161485, moment[5][2], 6);
        }

        [Fact]
        public void SavedStateIsReadWithoutADocument()
        {
            // The host reads a saved component before it joins a document; its renamed output comes back.
            var result = Host.Run(@"{ 'components': [ { 'id': 'v', 'type': 'SkyCivAnalysisVisualization', 'read': { 'param_output0': { 'Name': 'Reaction points' } } } ] }");
            Assert.NotNull(result["objects"].Single()["outputs"]["Reaction points"]);
        }
    }
}
