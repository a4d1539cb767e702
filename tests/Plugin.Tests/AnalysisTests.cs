/*
 * Runs portal-frame and bare definitions through the host runner against a local analysis service,
 * then checks what comes back: the written result files, the component outputs, the dialogs shown
 * and the exported workbook. It also covers the messages shown when the service refuses a request,
 * cannot be reached or has no settings. Each test builds a definition string with Frame or Bare,
 * extended with extra components, wires and dialog answers, and passes it to Host.Run with the
 * environment from StartService. The result is then read through Host.Output and Host.Model. The
 * service starts on the first read of the Lazy port and is shared by every later test. The last
 * test calls the client library directly, using the same service URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CalvaDor.Client;
using CalvaDor.Extensions;
using CalvaDor.Models;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using Xunit;
using File = System.IO.File;

namespace Plugin.Tests
{
    public class AnalysisTests
    {
        /// <summary>
        /// The analysis service stand-in, started once on a free port for all tests (two listeners
        /// started at once could be handed the same port); the result points the runner at it.
        /// </summary>
        static readonly Lazy<int> Port = new Lazy<int>(() =>
        {
            // Binding to port 0 makes the OS pick a free port; the listener is stopped at once so
            // the service can bind that same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Lazy runs this factory only on the first Port.Value read, so later reads return the
            // same port without starting a second service.
            AnalysisService.Program.Start(port);
            return port;
        });

        /// <summary>
        /// Only the runner process gets this variable, pointing at the loopback service under /v3;
        /// reading Port.Value here is what starts the service on first use.
        /// </summary>
        internal static Dictionary<string, string> StartService() =>
            new Dictionary<string, string> { ["CALVADOR_API_URL"] = $"http://127.0.0.1:{Port.Value}/v3" };

        /// <summary>
        /// Each call creates a new folder under the system temp path, named by a GUID without
        /// dashes, so file-existence checks never see another test's output.
        /// </summary>
        internal static string Temp() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// A portal frame (columns 3 high at x = 0 and 4, fixed feet) with 5 kN/m down on the beam in
        /// case "Dead", assembled and analysed after the settings form took a user name and key.
        /// </summary>
        internal static string Frame(string dir, string components = "", string wires = "", string dialogs = "") => @"{
            'filePath': '" + dir + @"/frame.gh',
            'components': [
                { 'id': 'set', 'type': 'GhcSkyCivSettings', 'menu': ['Apply Settings'] },
                { 'id': 'feet', 'type': 'SkyCivCreateNodes', 'inputs': { 'Points': [[0,0,0], [4,0,0]] } },
                { 'id': 'steel', 'type': 'SkyCivMaterialDB', 'menu': ['Structural Steel'] },
                { 'id': 'w10', 'type': 'SkyCivSectionDB', 'inputs': { 'Country': 'American', 'Family': 'AISC', 'Shape': 'W shapes', 'Size': 'W10x33' } },
                { 'id': 'frame', 'type': 'SkyCivMemberFromPoints', 'inputs': { 'Points': [[0,0,0], [0,0,3], [4,0,3], [4,0,0]] } },
                { 'id': 'bases', 'type': 'SkyCivSupport', 'inputs': { 'Type': 'Node', 'Restraint': 'FFFFFF' } },
                { 'id': 'udl', 'type': 'SkyCivDistributedLoad', 'inputs': { 'M': [{'int': 2}], 'Zs': [-5], 'Ze': [-5], 'LG': ['Dead'] } },
                { 'id': 'model', 'type': 'SkyCivAssemble' },
                { 'id': 'an', 'type': 'SkyCivAnalysis' }" + components + @" ],
            'wires': [
                { 'from': 'steel.0', 'to': 'w10.Material' }, { 'from': 'w10.Section', 'to': 'frame.Section' },
                { 'from': 'feet.Nodes', 'to': 'bases.1' }, { 'from': 'frame.Members', 'to': 'model.Members' },
                { 'from': 'bases.Support', 'to': 'model.Supports' }, { 'from': 'udl.0', 'to': 'model.DistLoads' },
                { 'from': 'model.Model', 'to': 'an.JsonModel' }" + wires + @" ],
            'after': [ { 'press': 'an', 'button': '_buttonBounds' } ],
            'dialogs': [ { 'fields': ['me', 'k1'], 'click': 'Apply' }, {}" + dialogs + @" ] }";

        /// <summary>A model the service refuses or cannot take, analysed without the settings form.</summary>
        static string Bare(string dir) => @"{ 'filePath': '" + dir + @"/bare.gh',
            'components': [ { 'id': 'm', 'panel': '{}' }, { 'id': 'an', 'type': 'SkyCivAnalysis' } ],
            'wires': [ { 'from': 'm', 'to': 'an.JsonModel' } ], 'after': [ { 'press': 'an', 'button': '_buttonBounds' } ] }";

        [Fact]
        public void RunAnalysisWritesResultFilesSetsOutputsShowsTheGridAndExports()
        {
            string dir = Temp(), xlsx = Path.Combine(dir, "results.xlsx");
            // The extra dialog entries follow Frame's own two, so they answer the third and fourth
            // dialogs: a click on the export button, then a save dialog given the workbook path.
            var result = Host.Run(Frame(dir, dialogs: ", { 'click': 'Export to Excel' }, { 'fields': ['Excel Files', '" + xlsx + "'], 'click': 'Save' }"), StartService());
            // A definition saved as frame.gh gets three JSON files beside it, each named frame
            // plus one of these suffixes.
            foreach (string suffix in new[] { "_analysis", "_mod_input", "_result_output" })
                Assert.True(File.Exists(Path.Combine(dir, "frame" + suffix + ".json")), suffix);
            var analysis = JObject.Parse((string)Host.Output(result, "an", "AnalysisJSON").Single());
            // 5 kN/m over 4 m is 20 kN, shared by the two fixed feet; the value read is under key
            // "0", node "1", Fz, compared to six decimal places.
            Assert.Equal(10, (double)analysis["0"]["reactions"]["1"]["Fz"], 6);   // half of 5 kN/m x 4
            Assert.Equal(new[] { "Dead" }, Host.Output(result, "an", "LoadCombinations").Select(t => (string)t));
            Assert.Equal(15, Host.Output(result, "an", "ResultTypes").Length);
            // Dialogs are matched by title, and Single fails if the results grid opened zero times
            // or more than once.
            var grid = result["dialogs"].Single(d => (string)d["title"] == "Analysis Results");
            Assert.Contains("TabPage: Member Forces", grid["controls"].Select(c => (string)c));
            var progress = result["dialogs"].Single(d => (string)d["title"] == "SkyCiv Analysis - In Progress");
            Assert.Contains("Button: Cancel", progress["controls"].Select(c => (string)c));
            Assert.Equal("kg/m3", (string)Host.Output(result, "set", "Settings").Single()["density"]);   // the metric code the service reads
            // Row 2, column 4 of the Reactions sheet must hold the same 10 as the JSON reaction.
            using (var book = new XLWorkbook(xlsx))
                Assert.Equal(10, book.Worksheet("Reactions").Cell(2, 4).GetDouble());
        }

        [Fact]
        public void SettingsFormAppliesTheUnitSystem()
        {
            // No environment is passed, since only the settings and assemble outputs are read; the
            // fields after user name and key choose Imperial and Y.
            var result = Host.Run(@"{ 'components': [ { 'id': 'set', 'type': 'GhcSkyCivSettings', 'menu': ['Apply Settings'] }, { 'id': 'model', 'type': 'SkyCivAssemble' } ],
                'dialogs': [ { 'fields': ['me', 'k1', 'Imperial', 'Y'], 'click': 'Apply' } ] }");
            var units = Host.Output(result, "set", "Settings").Single();
            Assert.Equal("ft", (string)units["length"]);
            Assert.Equal("kip", (string)units["force"]);
            // The assemble component copies the unit system into the model JSON under
            // settings.units and the axis under settings.vertical_axis.
            Assert.Equal("ft", (string)Host.Model(result)["settings"]["units"]["length"]);
            Assert.Equal("Y", (string)Host.Model(result)["settings"]["vertical_axis"]);
            // A settings component read back from a saved file gives the model its unit system.
            var restored = Host.Run(@"{ 'components': [ { 'id': 'set', 'type': 'GhcSkyCivSettings', 'read': { 'UnitSystem': 'Imperial' } }, { 'id': 'model', 'type': 'SkyCivAssemble' } ] }");
            // No dialog is opened here: the unit system comes only from the 'read' entry.
            Assert.Equal("ft", (string)Host.Model(restored)["settings"]["units"]["length"]);
        }

        [Fact]
        public void RefusalShowsTheServiceMessage()
        {
            // Without the settings form the shipped config file is read; it holds no key.
            string dir = Temp();
            // Bare has no settings component, so the request carries no user name or key; the
            // service's refusal text becomes the component's single message.
            var result = Host.Run(Bare(dir), StartService());
            var an = result["objects"].Single(o => (string)o["id"] == "an");
            Assert.Equal("Request refused: auth.username and auth.key are required.", (string)an["messages"].Single()["text"]);
            // A refused request leaves the temp folder empty, unlike the three files of a
            // successful run.
            Assert.Empty(Directory.GetFiles(dir));
        }

        [Fact]
        public void AnUnsavedDocumentIsAnalysedInTheTempFolderAndDrawn()
        {
            // An unsaved document writes unnamed_*.json into the system temp folder; deleting them
            // first, which does nothing for absent files, means the later check proves this run
            // wrote them.
            foreach (string suffix in new[] { "_analysis", "_mod_input", "_result_output" })
                File.Delete(Path.Combine(Path.GetTempPath(), "unnamed" + suffix + ".json"));
            // The visualization takes the analysis JSON with LC Dead and RT reactions_fz; removing
            // filePath below is what makes the document unsaved.
            var definition = JObject.Parse(Frame(Temp(), ", { 'id': 'v', 'type': 'SkyCivAnalysisVisualization', 'inputs': { 'LC': 'Dead', 'RT': 'reactions_fz' } }",
                ", { 'from': 'an.AnalysisJSON', 'to': 'v.AJ' }"));
            definition.Remove("filePath");
            var result = Host.Run(definition.ToString(), StartService());
            Assert.Equal("Done!", (string)result["objects"].Single(o => (string)o["id"] == "an")["message"]);
            Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "unnamed_analysis.json")));
            Assert.Equal(2, Host.Output(result, "v", "Points").Length);
        }

        [Fact]
        public void AnUnreachableServiceShowsTheError()
        {
            // A free port is probed but nothing is started on it, so the runner cannot connect;
            // the component shows one message at Error level and emits no analysis JSON.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string dir = Temp();
            var result = Host.Run(Frame(dir), new Dictionary<string, string> { ["CALVADOR_API_URL"] = $"http://127.0.0.1:{port}/v3" });
            var an = result["objects"].Single(o => (string)o["id"] == "an");
            Assert.Equal("Error", (string)an["messages"].Single()["level"]);
            Assert.Empty(Host.Output(result, "an", "AnalysisJSON"));
        }

        [Fact]
        public void WithoutSettingsTheAnalysisAsksForThem()
        {
            string dir = Temp(), file = Path.Combine(dir, "bare.json");   // no db folder, so no config file
            File.WriteAllText(file, Bare(dir));
            // Host.Start returns the raw printed output, so the prompt is found as a substring;
            // the working directory is the new folder, which has no db folder to read.
            Assert.Contains("Please set the settings using SkyCivSettings component and come back.", Host.Start("\"" + file + "\"", dir));
        }

        // A 4 m member along X, EIz = 2e4 kN m2, in the model's own units unless the changes say otherwise.
        const string Beam = @"{ 'nodes': { '1': { 'x': 0, 'y': 0, 'z': 0 }, '2': { 'x': 4, 'y': 0, 'z': 0 } },
            'members': { '1': { 'node_A': 1, 'node_B': 2, 'section_id': 1 } },
            'sections': { '1': { 'area': 5000, 'Iy': 5e7, 'Iz': 1e8, 'J': 1e6, 'material_id': 1 } },
            'materials': { '1': { 'elasticity_modulus': 200000, 'poissons_ratio': 0.3, 'density': 7850 } },
            'supports': { '1': { 'node': 1, 'restraint_code': 'FFFFRR' }, '2': { 'node': 2, 'restraint_code': 'RFFRRR' } } }";

        /// <summary>
        /// JObject.Merge with default settings adds new properties and merges into existing
        /// objects, so "{ 'point_loads': ... }" is added beside the beam's own keys.
        /// </summary>
        static JObject Model(string changes)
        {
            var model = JObject.Parse(Beam);
            model.Merge(JObject.Parse(changes));
            return model;
        }

        [Fact]
        public void ClientRequestGoesThroughTheService()
        {
            // The client reads the URL from the environment, so it is set on this test process
            // itself and stays set for the rest of the run.
            Environment.SetEnvironmentVariable("CALVADOR_API_URL", StartService()["CALVADOR_API_URL"]);
            var request = new SkyCivRequestObject();
            request.Auth.Username = "me";
            request.Auth.Key = "k1";
            // Functions are added in order (start, set, solve), so the solve result is read at
            // index 2 of the response's functions array.
            request.Functions.Add("S3D.session.start", new Dictionary<string, string>());
            request.Functions.Add("S3D.model.set", new Dictionary<string, string> { ["s3d_model"] = Model("{ 'point_loads': { '1': { 'type': 'm', 'member': 1, 'position': 50, 'z_mag': -8 } } }").ToString() });
            request.Functions.Add("S3D.model.solve", new Dictionary<string, string>());
            var response = new CalvaDorObject().Request(request);
            Assert.Equal("0", response.Status);
            Assert.Equal("Linear static analysis done.", Task.FromResult(response).GetResponseMessage("S3D.model.solve"));
            Assert.Equal(4, (double)response.RespJsonObject["functions"][2]["data"]["0"]["reactions"]["2"]["Fz"], 6);   // half of 8
        }
    }
}
