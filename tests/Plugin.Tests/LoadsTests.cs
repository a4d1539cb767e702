/*
 * Checks how one loads definition becomes model entries: point and distributed member loads,
 * moments, plates built from mesh faces or from nodes, uniform and linear pressures, and the
 * mesher's face counts. One fixture runs the definition once, and every test reads that shared
 * result and its assembled model.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>Runs defs/loads.json once: member loads, plates, plate pressures and the mesher.</summary>
    public class LoadsFixture
    {
        /// <summary>
        /// Initialised once per fixture instance; xUnit shares a single instance among all tests of
        /// LoadsTests, so the definition runs one time.
        /// </summary>
        public readonly JObject Result = Host.Run(File.ReadAllText("defs/loads.json"));
        /// <summary>
        /// A property, so each read calls Host.Model again; the test constructor reads it once per
        /// test.
        /// </summary>
        public JObject Model => Host.Model(Result);
    }

    public class LoadsTests : IClassFixture<LoadsFixture>
    {
        private readonly JObject result;
        private readonly JObject model;

        public LoadsTests(LoadsFixture loads)
        {
            result = loads.Result;
            model = loads.Model;
        }

        [Fact]
        public void MemberPointLoadFromALineAtAnAbsolutePosition()
        {
            var load = model["point_loads"]["1"];
            // Mixing int and double literals makes both arrays double[], so member 1 compares as
            // 1.0.
            Assert.Equal(new[] { 1, 25.0, -10 }, new[] { (double)load["member"], (double)load["position"], (double)load["z_mag"] });
            Assert.Equal("m", (string)load["type"]);
        }

        [Fact]
        public void MemberPointLoadFromAVector()
        {
            var load = model["point_loads"]["2"];
            Assert.Equal(new[] { 1, 50.0, -2, -5 }, new[] { (double)load["member"], (double)load["position"], (double)load["y_mag"], (double)load["z_mag"] });
        }

        [Fact]
        public void DistributedLoadBetweenAbsolutePositions()
        {
            var load = model["distributed_loads"]["1"];
            Assert.Equal(new[] { 25.0, 75, -1, -2 }, new[] { (double)load["position_A"], (double)load["position_B"], (double)load["z_mag_A"], (double)load["z_mag_B"] });
        }

        [Fact]
        public void DistributedLoadFromVectorsOverTheWholeMember()
        {
            var load = model["distributed_loads"]["2"];
            // Positions 0 and 100 bound the load when it spans the whole member.
            Assert.Equal(new[] { 1, 0.0, 100, -3 }, new[] { (double)load["member"], (double)load["position_A"], (double)load["position_B"], (double)load["z_mag_B"] });
        }

        [Fact]
        public void MemberMomentFromAVector()
        {
            var moment = model["moments"]["1"];
            Assert.Equal(new[] { 1, 50.0, 3 }, new[] { (double)moment["member"], (double)moment["position"], (double)moment["y_mag"] });
        }

        [Fact]
        public void PlatesFromMeshFaces()
        {
            Assert.Equal(new[] { 1, 3, 4, 5 }, model["plates"]["1"]["nodes"].Values<int>());
            // Plate 2 shares nodes 3 and 4 with plate 1, so a vertex common to two faces keeps one
            // node id.
            Assert.Equal(new[] { 3, 2, 4 }, model["plates"]["2"]["nodes"].Values<int>());
        }

        [Fact]
        public void PlateFromNodes()
        {
            Assert.Equal(new[] { 6, 7, 8, 9 }, model["plates"]["3"]["nodes"].Values<int>());
            Assert.Equal(0.25, (double)model["plates"]["3"]["thickness"]);
            // Every branch of the Point parameter gives a plate; typed points become model nodes.
            Assert.Equal(new[] { 7, 10, 11 }, model["plates"]["5"]["nodes"].Values<int>());
            Assert.Equal(new[] { 12, 13, 14 }, model["plates"]["4"]["nodes"].Values<int>());
            Assert.Equal(2, (double)model["nodes"]["14"]["z"]);
        }

        [Fact]
        public void UniformPressuresOnWiredPlates()
        {
            // Plate ids as the Plates input numbers them (merged by path), from any plate component.
            Assert.Equal(new[] { 1, 2, 4 }, model["pressures"].Values().Take(3).Select(p => (int)p["plate_id"]));
            // Pressures are keyed by their own ids, separate from the plate_id each one names.
            Assert.Equal(-5, (double)model["pressures"]["2"]["z_mag"]);
        }

        [Fact]
        public void LinearPressureThroughThreeNodes()
        {
            var pressure = model["pressures"]["4"];
            Assert.Equal("Linear", (string)pressure["type"]);
            Assert.Equal(new[] { 3, 2, 4 }, pressure["attributes"]["nodes"].Values<int>());
            // Magnitudes pair with nodes by index: 1 at node 3, 3 at node 2 and 0 at node 4.
            Assert.Equal(new[] { 1.0, 3, 0 }, pressure["attributes"]["mags"].Values<double>());
        }

        [Fact]
        public void MesherSplitsEachPlate()
        {
            var meshes = Host.Output(result, "msh", "Mesh");
            // Four meshes with four faces each; only meshes 0 and 2 are also checked to be all
            // quads.
            Assert.Equal(new[] { 4, 4, 4, 4 }, meshes.Select(m => m["Faces"].Count()));
            Assert.True(meshes[2]["Faces"].All(f => (bool)f["IsQuad"]));
            Assert.True(meshes[0]["Faces"].All(f => (bool)f["IsQuad"]));
        }
    }
}
