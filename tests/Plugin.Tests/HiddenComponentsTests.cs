/*
 * Loads old definitions made of hidden components through the host runner. Each test checks the
 * model JSON from the hidden assemble, or a written file, a component output or the dialogs shown.
 * Most tests use Frame, which starts with a Point2Beam chain on the given points and a fixed
 * support at the origin, wired to the assemble's Beam1 and Support1. Frame splices the test's
 * components, wires, extra definition entries and assemble entries into the JSON text. A 'read'
 * count or a 'press' on a bounds button creates the extra inputs (Beam2, Plate3 and so on) that
 * the test's wires target. Ends reduces members to node pairs for comparison, and tests that need
 * a working folder or raw output call Host.Start directly.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// The hidden components that load old definitions, run by the host runner; each test reads
    /// what reaches the hidden assemble's model JSON (or the model writer's file, a component's
    /// output or what the host shows).
    /// </summary>
    public class HiddenComponentsTests
    {
        /// <summary>
        /// Material with its id in brackets, then the four catalogue parts that end up in a
        /// section's load_section, the last carrying the section id.
        /// </summary>
        private const string Steel = "Structural Steel(1)::American::AISC::W shapes::W10x33(1)";
        /// <summary>
        /// Five vertices and two faces, a quad 0-1-2-3 and a triangle 1-4-2 sharing edge 1-2, so
        /// one plate input yields two plates that share two nodes.
        /// </summary>
        private const string Mesh = "{'mesh':{'vertices':[[0,5,0],[2,5,0],[2,7,0],[0,7,0],[4,5,0]],'faces':[[0,1,2,3],[1,4,2]]}}";

        /// <summary>
        /// A Point2Beam portal frame (or the given points), fixed at the origin, wired into the
        /// hidden assemble "model" along with the given components, wires and definition entries.
        /// </summary>
        private static JObject Frame(string components = "", string wires = "", string more = "", string model = "",
            string points = "[[0,0,0],[0,0,3],[2.5,0,3],[2.5,0,0]]") => Host.Model(Host.Run(
            "{'components':[{'id':'pb','type':'GhcSkyCivPoint2Beam_OBSOLETE','inputs':{'CrossSection':'" + Steel + "','Points':" + points + "}}," +
            "{'id':'fx','type':'GhcSkyCivFixedSupport_OBSOLETE','inputs':{'Point':[[0,0,0]]}}," + components +
            "{'id':'model','type':'GhcSkyCivAssemble_OBSOLETE'" + model + "}],'wires':[{'from':'pb.Beam','to':'model.Beam1'}," +
            "{'from':'fx.0','to':'model.Support1'}" + wires + "]" + more + "}"));

        /// <summary>
        /// Node pairs in the order members appear in the model JSON; node ids start at 0 for the
        /// first Point2Beam point.
        /// </summary>
        private static int[][] Ends(JObject model) =>
            model["members"].Values().Select(m => new[] { (int)m["node_A"], (int)m["node_B"] }).ToArray();

        [Fact]
        public void ModelWriterWritesTheModelToItsDefaultFolderWhenNoPathIsGiven()
        {
            // The definition file sits beside the working folder, not inside it, and the folder
            // starts empty, so the one frame.json found below must be the writer's.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), definition = dir + ".json";
            Directory.CreateDirectory(dir);
            // The file name comes from filePath (frame); no path input is wired, so the writer
            // falls back to its default folder.
            File.WriteAllText(definition, "{'filePath':'/tmp/x/frame.gh','components':[{'id':'m','param':'Text','value':'{}'}," +
                "{'id':'w','type':'GhcSkyCivModelWriter'}],'wires':[{'from':'m','to':'w.JsonModel'}]}");
            string output = Host.Start("\"" + definition + "\"", dir);
            // The runner prints a "--- result ---" marker; 14 is that marker's length, and the
            // JSON after it is the result.
            var result = JObject.Parse(output.Substring(output.IndexOf("--- result ---") + 14));
            // The message reports a Windows user-profile path, while the file itself is searched
            // for anywhere under the working folder.
            Assert.StartsWith(@"File is written at C:\Users\", (string)Host.Output(result, "w", "Output").Single());
            string file = Directory.GetFiles(dir, "frame.json", SearchOption.AllDirectories).Single();
            Assert.EndsWith(Path.Combine("skyciv_localhost", "grasshopper", "frame.json"), file);
            Assert.Equal("{}", File.ReadAllText(file));
        }

        [Fact]
        public void AssembleRestoresItsBeamInputsAndKeepsMembersWhoseNodeIdsRunTogether()
        {
            // Members 1-12 and 11-2 read alike when their node ids are joined without a separator.
            var model = Frame("{'id':'lb','type':'GhcSkyCivLine2Beam_OBSOLETE','inputs':{'CrossSection':'" + Steel +
                "','Line1':[{'line':[[1,0,0],[12,0,0]]},{'line':[[11,0,0],[2,0,0]]}]}},", ",{'from':'lb.Beam','to':'model.Beam2'}",
                model: ",'read':{'beamCount':2}", points: "[" + string.Join(",", Enumerable.Range(0, 13).Select(i => "[" + i + ",0,0]")) + "]");
            // 13 points on the x axis give 12 Point2Beam members on nodes 0..12, and the lines add
            // 1-12 and 11-2 on those same nodes: 12 + 2 = 14, with 11-2 last, so neither line is
            // dropped as the other's duplicate.
            Assert.Equal(14, Ends(model).Length);
            Assert.Equal(new[] { 11, 2 }, Ends(model).Last());
        }

        [Fact]
        public void Line2BeamMakesMembersOfTheLinesInEachOfItsLineInputs()
        {
            // LineAddBounds gives Line2Beam a Line2 input and BeamAddBounds gives the assemble
            // Beam2; both 'line' and 'linecurve' entries are taken as lines.
            var model = Frame("{'id':'lb','type':'GhcSkyCivLine2Beam_OBSOLETE','press':['LineAddBounds'],'inputs':{'CrossSection':" +
                "'Aluminium(2)::American::AISC::Square HSS::HSS4x4x1/4(2)','Line1':[{'line':[[0,0,0],[2.5,0,3]]}]," +
                "'Line2':[{'linecurve':[[0,0,3],[5,0,0]]}]}},", ",{'from':'lb.Beam','to':'model.Beam2'}", model: ",'press':['BeamAddBounds']");
            // Frame points (0,0,0), (0,0,3), (2.5,0,3), (2.5,0,0) are nodes 0..3 and their three
            // members come first. Line1 reuses nodes 0 and 2; Line2 runs from node 1 to the new
            // node 4 at (5,0,0).
            Assert.Equal(new[] { new[] { 0, 2 }, new[] { 1, 4 } }, Ends(model).Skip(3));
            // Section 2 comes from the "(2)" after the size, and material 2 from "Aluminium(2)".
            Assert.Equal(new[] { 2, 2 }, model["members"].Values().Skip(3).Select(m => (int)m["section_id"]));
            Assert.Equal("HSS4x4x1/4", (string)model["sections"]["2"]["load_section"][3]);
            Assert.Equal("Aluminium", (string)model["materials"]["2"]["name"]);
        }

        [Fact]
        public void Line2BeamReadsATreeInARestoredOrAddedLineInputOnce()
        {
            // Line2 is restored by Read, Line3 added by the button; each holds two branches.
            var result = Host.Run("{'components':[{'id':'lb','type':'GhcSkyCivLine2Beam_OBSOLETE','read':{'Count':3},'press':['LineAddBounds'],'inputs':{'CrossSection':'" + Steel +
                "','Line1':[{'line':[[0,0,0],[0,0,3]]}],'Line2':{'tree':[[{'line':[[0,0,3],[1,0,3]]}],[{'line':[[1,0,3],[2,0,3]]}]]}," +
                "'Line3':{'tree':[[{'line':[[2,0,3],[2,0,0]]}],[{'line':[[2,0,0],[3,0,0]]}]]}}}]}");
            // Line1 has one line, while Line2 and Line3 hold two one-line branches each, five
            // lines in all; member ids 1 to 5 show each tree is read once, not once per branch.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Host.Output(result, "lb", "Beam").Select(b => (int)b["MemberId"]));
        }

        [Fact]
        public void Line2BeamRemoveButtonWithNoLineInputLeftDoesNothing()
        {
            // The definition is written and run through Host.Start so the raw output can be
            // searched for its "# dialog" and "# exception" lines.
            string definition = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            File.WriteAllText(definition, "{'components':[{'id':'lb','type':'GhcSkyCivLine2Beam_OBSOLETE','inputs':{'CrossSection':'" + Steel +
                "','Line1':[{'line':[[0,0,0],[2,0,0]]}]}}],'after':[{'press':'lb','button':'LineMinusBounds'},{'press':'lb','button':'LineMinusBounds'}]," +
                "'dialogs':[{'click':'Yes'}]}");
            string output = Host.Start("\"" + definition + "\"");
            // The first press asks before removing Line1 and the "Yes" answer removes it; the
            // second press finds no line input left and must not throw.
            Assert.Contains("# dialog 'Warning': Do you really want to Remove the Line1?", output);
            Assert.DoesNotContain("# exception", output);
        }

        [Fact]
        public void Point2BeamJoinsThePointsAndLinesOfEveryBranch()
        {
            // The first branch holds two points and the second two curves that start at the shared
            // point (0,0,3.125), giving the chain 0-1, 1-2, 2-3.
            var model = Frame(points: "{'tree':[[[0,0,0],[0,0,3.125]],[{'linecurve':[[0,0,3.125],[2,0,3]]},{'linecurve':[[2,0,3],[2,0,0]]}]]}");
            Assert.Equal(new[] { new[] { 0, 1 }, new[] { 1, 2 }, new[] { 2, 3 } }, Ends(model));
            // The fixed support at the origin lands on node 0.
            Assert.Equal(0, (int)model["supports"]["1"]["node"]);
        }

        [Fact]
        public void Point2BeamPassesOverANullPointAndAPointBeforeACurve()
        {
            // The null item is skipped without joining across it: (0,0,3) is node 1 and (2.5,0,3)
            // node 2, with no 1-2 member. The point before the curve shares the curve's start, so
            // the curve alone makes 2-3.
            var model = Frame(points: "[[0,0,0],[0,0,3],null,[2.5,0,3],{'linecurve':[[2.5,0,3],[2.5,0,0]]}]");
            Assert.Equal(new[] { new[] { 0, 1 }, new[] { 2, 3 } }, Ends(model));
        }

        [Fact]
        public void PointNodalLoadDialogPutsTheLoadOnEveryBeamNode()
        {
            // "ps" holds loads saved on the points of nodes 1 and 2; its reopened dialog keeps them.
            var model = Frame("{'id':'pl','type':'GhcSkyCivPointNodalLoad_OBSOLETE'},{'id':'ps','type':'GhcSkyCivPointNodalLoad_OBSOLETE','read':{'CustomLoadData':{'PointLoad':" +
                "'{\"1\":{\"x_mag\":10,\"z_mag\":-5,\"load_group\":\"Wind\",\"XPos\":0,\"ZPos\":3},\"2\":{\"XPos\":2.5,\"ZPos\":3}}'}}},",
                ",{'from':'pb.Beam','to':'pl.Beams'},{'from':'pl.0','to':'model.PointLoads1'},{'from':'pb.Beam','to':'ps.Beams'},{'from':'ps.0','to':'model.PointLoads2'}",
                ",'after':[{'menu':'pl','item':'Apply Load'},{'menu':'ps','item':'Apply Load'}],'dialogs':[{'fields':['10','0','-5','Wind','true','false']," +
                "'click':'Apply Loads '},{'click':'Apply Loads '}]", model: ",'read':{'pointLoadsCount':2}");
            var loads = model["point_loads"].Values().ToList();
            // pl is applied through its dialog to every frame node 0..3, and ps keeps its saved
            // loads on nodes 1 and 2, so the sorted nodes are 0,1,1,2,2,3.
            Assert.Equal(new[] { 0, 1, 1, 2, 2, 3 }, loads.Select(l => (int)l["node"]).OrderBy(n => n));
            // All six loads end with type n, x 10, z -5 and group Wind, including the saved entry
            // that held positions only.
            Assert.All(loads, l => Assert.Equal("n|10|-5|Wind", l["type"] + "|" + l["x_mag"] + "|" + l["z_mag"] + "|" + l["load_group"]));
        }

        [Fact]
        public void PointNodalLoadDialogKeepsItsLoadsOnAnEmptyForceAndOpensOnAnEmptyLoadSet()
        {
            // "pn" holds a load on node 3 and is reapplied with Fx left empty; "pe" was saved with no
            // loads and is opened and applied to all nodes.
            var model = Frame("{'id':'pn','type':'GhcSkyCivPointNodalLoad_OBSOLETE','read':{'CustomLoadData':{'PointLoad':" +
                "'{\"1\":{\"type\":\"n\",\"x_mag\":10,\"z_mag\":-5,\"load_group\":\"Wind\",\"XPos\":2.5}}'}}},{'id':'pe','type':'GhcSkyCivPointNodalLoad_OBSOLETE','read':{'CustomLoadData':{'PointLoad':'{}'}}},",
                ",{'from':'pb.Beam','to':'pn.Beams'},{'from':'pn.0','to':'model.PointLoads1'},{'from':'pb.Beam','to':'pe.Beams'},{'from':'pe.0','to':'model.PointLoads2'}",
                ",'after':[{'menu':'pn','item':'Apply Load'},{'menu':'pe','item':'Apply Load'},{'solve':true}],'dialogs':[{'fields':[''],'click':'Apply Loads '}," +
                "{'fields':['10','0','-5','Wind','true'],'click':'Apply Loads '}]", model: ",'read':{'pointLoadsCount':2}");
            var loads = model["point_loads"].Values().ToList();
            // pn's saved load at XPos 2.5 with no ZPos sits on node 3 at (2.5,0,0) and survives
            // the empty Fx; pe adds one load on each of nodes 0..3.
            Assert.Equal(new[] { 0, 1, 2, 3, 3 }, loads.Select(l => (int)l["node"]).OrderBy(n => n));
            Assert.All(loads, l => Assert.Equal("n|10|-5|Wind", l["type"] + "|" + l["x_mag"] + "|" + l["z_mag"] + "|" + l["load_group"]));
        }

        [Fact]
        public void DistributedLoadRestoredFromAnOldFileReachesTheModel()
        {
            var model = Frame("{'id':'dl','type':'GhcSkyCivDistributedLoad_OBSOLETE','read':{'CustomDistLoadData':{'DistributedLoad':" +
                "'{\"1\":{\"member\":2,\"z_mag_A\":-4,\"z_mag_B\":-4,\"position_B\":100,\"load_group\":\"Dead\",\"axes\":\"global\"}}'}}},",
                ",{'from':'pb.Beam','to':'dl.Beams'},{'from':'dl.0','to':'model.DistLoads1'}");
            var load = model["distributed_loads"]["1"];
            // Member 2, both end magnitudes, position_B 100 and the group all pass from the saved
            // text to the first distributed load unchanged.
            Assert.Equal("2|-4|-4|100|Dead", load["member"] + "|" + load["z_mag_A"] + "|" + load["z_mag_B"] + "|" + load["position_B"] + "|" + load["load_group"]);
        }

        [Fact]
        public void PlatePressureDialogLoadsEveryPlate()
        {
            // The mesh makes plates 1 and 2; the first dialog sets Z -3, group Snow and Local
            // axes, which appear in the model as lowercase "local".
            var model = Frame("{'id':'pl','type':'GhcSkyCivPlates_OBSOLETE','inputs':{'Mesh':" + Mesh + ",'M&T':'Concrete(4)::0.2(1)'}}," +
                "{'id':'pp','type':'GhcSkyCivPlatePressure_OBSOLETE','menu':['Apply Pressure']},",
                ",{'from':'pl.0','to':'model.Plate1'},{'from':'pp.0','to':'model.PlatePressures'}",
                ",'after':[{'menu':'pp','item':'Apply Pressure'},{'solve':true}],'dialogs':[{'fields':['0','0','-3','Snow','Local'],'click':'Apply Pressures '}," +
                "{'fields':['0','','-4'],'click':'Apply Pressures '}]");
            // The reopened dialog's empty Y leaves the applied pressures as they were.
            Assert.Equal(new[] { "1|-3|Snow|local", "2|-3|Snow|local" },
                model["pressures"].Values().Select(p => p["plate_id"] + "|" + p["z_mag"] + "|" + p["load_group"] + "|" + p["axes"]));
        }

        [Fact]
        public void PlatesMakeOnePlatePerMeshFaceFromEveryPlateInput()
        {
            // Plate2 is restored by Read, Plate3 added by the button; p2's two meshes share face
            // indices and lie on existing nodes only.
            var model = Frame("{'id':'p1','type':'GhcSkyCivPlates_OBSOLETE','inputs':{'Mesh':" + Mesh + ",'M&T':'Concrete(4)::0.2(1)'}}," +
                "{'id':'p2','type':'GhcSkyCivPlates_OBSOLETE','inputs':{'Mesh':[{'mesh':{'vertices':[[0,0,0],[0,0,3],[2.5,0,3]],'faces':[[0,1,2]]}}," +
                "{'mesh':{'vertices':[[0,5,0],[2,5,0],[2,7,0]],'faces':[[0,1,2]]}}],'M&T':'Aluminium(2)::0.3(1)'}},",
                ",{'from':'p1.0','to':'model.Plate2'},{'from':'p2.0','to':'model.Plate3'}", model: ",'read':{'plateCount':2},'press':['PlateAddBounds']");
            // p1 fills Plate2, so it comes first: its vertices become nodes 4..8 after the frame's
            // 0..3, with (4,5,0) as node 8, giving 4,5,6,7 and 5,8,6. p2's first mesh lies on
            // frame nodes 0,1,2, and its second reuses nodes 4,5,6.
            Assert.Equal(new[] { "4,5,6,7|0.2", "5,8,6|0.2", "0,1,2|0.3", "4,5,6|0.3" },
                model["plates"].Values().Select(p => string.Join(",", p["nodes"]) + "|" + p["thickness"]));
            // Material ids come from the brackets: Concrete(4) and Aluminium(2).
            Assert.Equal("Concrete", (string)model["materials"]["4"]["name"]);
            Assert.Equal("Aluminium", (string)model["materials"]["2"]["name"]);
        }

        [Fact]
        public void SelfWeightDialogReachesTheModel()
        {
            // The dialog opens on the saved self weight; only X is typed. "s2" feeds the
            // SelfWeight2 input restored by Read.
            var model = Frame("{'id':'sw','type':'GhcSkyCivSelfWeight_OBSOLETE','menu':['Apply Self Weight'],'read':{'CustomSelfWeightData':{'SelfWeight':" +
                "'{\"x\":0,\"y\":0,\"z\":-1,\"LG\":\"SW1\"}'}}},{'id':'s2','type':'GhcSkyCivSelfWeight_OBSOLETE','read':{'CustomSelfWeightData':{'SelfWeight':" +
                "'{\"x\":0,\"y\":0,\"z\":-2,\"LG\":\"SW2\"}'}}},", ",{'from':'sw.0','to':'model.SelfWeight'},{'from':'s2.0','to':'model.SelfWeight2'}",
                ",'dialogs':[{'fields':['0.5'],'click':'Apply Self  Weight '}]", model: ",'read':{'selfWeightCount':2}");
            var weight = model["self_weight"]["1"];
            // Only the first field, X = 0.5, is typed and replaces the saved 0; y, z and group
            // keep 0, -1 and SW1.
            Assert.Equal("0.5|0|-1|SW1", weight["x"] + "|" + weight["y"] + "|" + weight["z"] + "|" + weight["LG"]);
            // s2 is never opened, so its saved -2 and SW2 pass through to self_weight 2 unchanged.
            Assert.Equal("-2|SW2", model["self_weight"]["2"]["z"] + "|" + model["self_weight"]["2"]["LG"]);
        }

        [Fact]
        public void MaterialAndThicknessDialogGivesThePlatesTheirMaterialAndThickness()
        {
            // mt's dialog output feeds the plates' M&T input, so every plate gets material 2 and
            // thickness 0.15 with no inline M&T text.
            var model = Frame("{'id':'mt','type':'GhcSkyCivMatThickFamily_OBSOLETE','menu':['Select Material & Set Thickness']}," +
                "{'id':'pl','type':'GhcSkyCivPlates_OBSOLETE','inputs':{'Mesh':" + Mesh + "}},",
                ",{'from':'mt.0','to':'pl.M&T'},{'from':'pl.0','to':'model.Plate1'}",
                ",'dialogs':[{'fields':['Aluminium(2)','0.15'],'click':'Select '}]");
            Assert.All(model["plates"].Values(), p => Assert.Equal("2|0.15", p["material_id"] + "|" + p["thickness"]));
            Assert.Equal("Aluminium", (string)model["materials"]["2"]["name"]);
        }

        [Fact]
        public void CrossSectionDialogGivesTheBeamsTheirSectionAndMaterial()
        {
            var model = Frame("{'id':'cs','type':'GhcSeldeZaCrossSecFamily_OBSOLETE','menu':['Select Section & Material']},",
                ",{'from':'cs.0','to':'pb.CrossSection'}",
                ",'dialogs':[{'fields':['British','BS','Universal beams','254x146x31','Aluminium(2)'],'click':'Select '}]");
            // The catalogue parts chosen in the dialog reach section 1 through the wire into
            // pb.CrossSection, in place of the inline Steel text.
            Assert.Equal("British|BS|Universal beams|254x146x31", string.Join("|", model["sections"]["1"]["load_section"]));
            Assert.Equal(2, (int)model["sections"]["1"]["material_id"]);
            Assert.Equal("Aluminium", (string)model["materials"]["2"]["name"]);
        }

        [Fact]
        public void CrossSectionDialogListsOnlyTheChosenShapesSizesAndGoesOnPastMissingCatalogues()
        {
            // The working folder's db holds only a British catalogue whose shape names nest: no
            // material file and no Chinese catalogue, each shown by its message.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), definition = dir + ".json";
            Directory.CreateDirectory(Path.Combine(dir, "db"));
            // One shape name begins with the other; choosing "Universal beams" must not list the
            // size that belongs to "Universal beams (old)".
            File.WriteAllText(Path.Combine(dir, "db", "British.json"), "{'response':{'data':{'BS':{'Universal beams':['254x146x31'],'Universal beams (old)':['999x999x9']}}}}");
            File.WriteAllText(definition, "{'components':[{'id':'cs','type':'GhcSeldeZaCrossSecFamily_OBSOLETE','menu':['Select Section & Material']}," +
                "{'id':'cn','type':'GhcSeldeZaCrossSecFamily_OBSOLETE','menu':['Select Section & Material']}],'dialogs':[{'click':'OK'}," +
                "{'fields':['British','BS','Universal beams','999x999x9'],'click':'Select '},{'click':'OK'},{'fields':['China',''],'click':'Select '},{'click':'OK'},{'click':'OK'}]}");
            string output = Host.Start("\"" + definition + "\"", dir);
            var result = JObject.Parse(output.Substring(output.IndexOf("--- result ---") + 14));
            // The size typed, 999x999x9, belongs only to the "(old)" shape, so it is not offered;
            // the output keeps the other parts and is left with no size or material.
            Assert.Equal("::British::BS::Universal beams::(1)", (string)Host.Output(result, "cs", "::(1)").Single());
            const string form = "Family name | Code name | Shape | Size | Material Type|Select ", materials = "materials_metric.json is not found. |OK", china = "China.json is not found. |OK";
            // Per component, the missing-materials message comes before the form. cn's choice of
            // China then brings its missing-catalogue message twice, and each message is closed
            // with OK.
            Assert.Equal(new[] { materials, form, materials, form, china, china }, result["dialogs"].Select(d => d["text"] + "|" + d["clicked"]));
        }

        [Fact]
        public void CrossSectionRestoredFromAnOldFileFeedsTheBeams()
        {
            var model = Frame("{'id':'cs','type':'GhcSeldeZaCrossSecFamily_OBSOLETE','read':{'CrossSecFamOutputCount':1," +
                "'param_output0':{'Name':'Aluminium(2)::203x133x25(1)','Data':'Aluminium(2)::British::BS::Universal beams::203x133x25(1)'}}},",
                ",{'from':'cs.0','to':'pb.CrossSection'}");
            // The restored Data text carries material and all catalogue parts, so pb gets the same
            // section as if it had been chosen in the dialog.
            Assert.Equal("British|BS|Universal beams|203x133x25", string.Join("|", model["sections"]["1"]["load_section"]));
            Assert.Equal(2, (int)model["sections"]["1"]["material_id"]);
        }

        [Fact]
        public void FixedCodeSupportsGiveTheirNodesTheirRestraintCodes()
        {
            string[] types = { "3DPinSuppport", "PinnedXYSupport", "RollerXSupport", "RollerYSupport", "SpringXYSupport", "SpringYSupport" };
            // Supports s0..s5 sit on points 1..6 and feed Support2..Support7, which supportCount 7
            // restores; the frame's fixed support stays on node 0.
            var model = Frame(string.Concat(types.Select((t, i) => "{'id':'s" + i + "','type':'GhcSkyCiv" + t + "_OBSOLETE','inputs':{'Point':[[" + (i + 1) + ",0,0]]}},")),
                string.Concat(types.Select((t, i) => ",{'from':'s" + i + ".0','to':'model.Support" + (i + 2) + "'}")),
                model: ",'read':{'supportCount':7}", points: "[[0,0,0],[1,0,0],[2,0,0],[3,0,0],[4,0,0],[5,0,0],[6,0,0]]");
            // Each support type gives its node the restraint code listed, in input order.
            Assert.Equal(new[] { "0 FFFFFF", "1 FFFRRR", "2 FFFFRR", "3 RFFRRR", "4 FRFRRR", "5 FFFFRS", "6 FSFRRR" },
                model["supports"].Values().Select(s => s["node"] + " " + s["restraint_code"]));
        }
    }
}
