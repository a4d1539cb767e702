using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AnalysisService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AnalysisService.Tests
{
    public class SolverTests
    {
        // A 4 m member along X; EIz = 200000 MPa x 1e8 mm4 = 2e4 kN m2 takes the vertical (Z) loads.
        static Solver Beam(string supports, string loads) => new Solver(JObject.Parse(@"{
            'nodes': { '1': { 'x': 0, 'y': 0, 'z': 0 }, '2': { 'x': 4, 'y': 0, 'z': 0 } },
            'members': { '1': { 'node_A': 1, 'node_B': 2, 'section_id': 1 } },
            'sections': { '1': { 'area': 5000, 'Iy': 5e7, 'Iz': 1e8, 'J': 1e6, 'material_id': 1 } },
            'materials': { '1': { 'elasticity_modulus': 200000, 'poissons_ratio': 0.3, 'density': 0 } },
            'supports': {" + supports + "}, " + loads + "}"));

        const string SimpleSupports = "'1': { 'node': 1, 'restraint_code': 'FFFFRR' }, '2': { 'node': 2, 'restraint_code': 'RFFRRR' }";
        const string Udl = "'distributed_loads': { '1': { 'member': 1, 'z_mag_A': -5, 'z_mag_B': -5, 'position_A': 0, 'position_B': 100, 'load_group': 'D', 'axes': 'global' } }";

        [Fact]
        public void CantileverTipLoad()
        {
            var r = Beam("'1': { 'node': 1, 'restraint_code': 'FFFFFF' }",
                "'point_loads': { '1': { 'type': 'n', 'node': 2, 'z_mag': -10, 'load_group': 'P' } }").Solve().Single();
            Assert.Equal(-10.0 * 64 / (3 * 2e4) * 1000, r.Displacements["1"][100][2], 6);   // PL^3/3EI in mm
            Assert.Equal(-40, r.Forces["1"][0][5], 6);                                      // PL, hogging
            Assert.Equal(new double[] { 0, 0, 10, 0, -40, 0 }, r.Reactions["1"].Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void SimplySupportedUdl()
        {
            var r = Beam(SimpleSupports, Udl).Solve().Single();
            Assert.Equal(5.0 * 16 / 8, r.Forces["1"][50][5], 6);                                    // wL^2/8
            Assert.Equal(-5 * 5.0 * 256 / (384 * 2e4) * 1000, r.Displacements["1"][50][2], 6);     // 5wL^4/384EI in mm
            Assert.Equal(10, r.Reactions["1"][2], 6);                                               // wL/2
            Assert.Equal(10, r.Reactions["2"][2], 6);
        }

        [Fact]
        public void CombinationFactorsItsCases()
        {
            var sets = Beam(SimpleSupports, Udl + @", 'point_loads': { '1': { 'type': 'm', 'member': 1, 'position': 50, 'z_mag': -8, 'load_group': 'L' } },
                'load_combinations': { '1': { 'name': 'ULS', 'criteria': 'strength', 'D': 1.2, 'L': 1.5 } }").Solve();
            Assert.Equal(new[] { "L", "D", "ULS" }, sets.Select(s => s.Name));
            Assert.Equal(1.2 * 10 + 1.5 * 4, sets[2].Reactions["1"][2], 6);
            Assert.Equal(1.2 * 10 + 1.5 * 8, sets[2].Forces["1"][50][5], 6);
        }

        [Fact]
        public void UnsupportedModelIsUnstable()
        {
            var e = Assert.Throws<InvalidOperationException>(() => Beam("", Udl).Solve());
            Assert.Contains("unstable", e.Message);
        }

        [Fact]
        public async Task RequestWithoutCredentialsIsRefused()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = Program.Start(port);
            try
            {
                var body = "{'auth': { 'username': 'me' }, 'functions': [ { 'function': 'S3D.model.solve', 'arguments': {} } ] }";
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync($"http://127.0.0.1:{port}/v3", new StringContent(body, Encoding.UTF8));
                    var reply = JObject.Parse(await response.Content.ReadAsStringAsync());
                    Assert.Equal(1, (int)reply["response"]["status"]);
                    Assert.Equal(1, (int)reply["functions"][0]["status"]);
                    Assert.Contains("auth.key", (string)reply["functions"][0]["msg"]);
                }
            }
            finally { listener.Stop(); }
        }
    }
}
