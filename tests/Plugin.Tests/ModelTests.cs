/*
 * Checks the model assembled from a frame definition: nodes, members, sections, materials,
 * supports, plates, loads, self weight and combinations, all read from one shared fixture run.
 * Further tests build small definitions inline, wiring components by id and by output or input
 * name, to cover member numbering across branches, a point before a curve, a null point, a
 * comma-decimal culture and menu changes made after the first solve.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>Runs defs/frame.json once: every model component feeding one SkyCivAssemble.</summary>
    public class FrameFixture
    {
        /// <summary>
        /// Runs once for all ModelTests through xUnit's class fixture; tests that need another
        /// definition call Host.Run themselves.
        /// </summary>
        public readonly JObject Result = Host.Run(File.ReadAllText("defs/frame.json"));
        public JObject Model => Host.Model(Result);
    }

    public class ModelTests : IClassFixture<FrameFixture>
    {
        private readonly JObject result;
        private readonly JObject model;

        public ModelTests(FrameFixture frame)
        {
            result = frame.Result;
            model = frame.Model;
        }

        /// <summary>
        /// Reads a node's coordinates in x, y, z order so that a whole point compares in one
        /// assertion.
        /// </summary>
        private static double[] Xyz(JToken node) => new[] { (double)node["x"], (double)node["y"], (double)node["z"] };

        [Fact]
        public void NodesFromPointsAndText()
        {
            // Index 1 is the second node from the text component's own output; node 2 below comes
            // from the assembled model instead.
            Assert.Equal(new[] { 4.0, 5.0, 6.0 }, Xyz(Host.Output(result, "txt", "Nodes")[1]));
            Assert.Equal(new[] { 0.0, 0.0, 3.0 }, Xyz(model["nodes"]["2"]));
        }

        [Fact]
        public void NodesFromXyzListsBroadcastASingleValue()
        {
            var nodes = Host.Output(result, "xyz", "Nodes");
            // The second node taken from the X, Y and Z lists; the test expects a list holding one
            // value to serve every node.
            Assert.Equal(new[] { 4.0, 0.0, 0.0 }, Xyz(nodes[1]));
        }

        [Fact]
        public void MembersFromPointsAreNumberedFromOneWithTheirSection()
        {
            // Member ids are the property names, in order and without gaps from 1 to 7.
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, ((JObject)model["members"]).Properties().Select(p => p.Name));
            Assert.Equal(1, (int)model["members"]["2"]["section_id"]);
            Assert.Equal(new[] { 3, 4 }, new[] { (int)model["members"]["2"]["node_A"], (int)model["members"]["2"]["node_B"] });
        }

        [Fact]
        public void MemberFromLineTakesTheCustomSectionAndAttributes()
        {
            var beam = model["members"]["3"];
            Assert.Equal(new[] { 2, 4, 2 }, new[] { (int)beam["node_A"], (int)beam["node_B"], (int)beam["section_id"] });
            Assert.Equal(90, (double)beam["rotation_angle"]);
            Assert.Equal("0.1", (string)beam["offset_Az"]);
            // Arc and polyline members (4-7) name new nodes at their vertices; the model holds every node named.
            Assert.All(model["members"].Values().SelectMany(m => new[] { m["node_A"], m["node_B"] }), id => Assert.NotNull(model["nodes"][(string)id]));
            // Member 4's end node is looked up through the id it names rather than through a
            // literal id.
            Assert.Equal(new[] { 2.0, 0, -2 }, Xyz(model["nodes"][(string)model["members"]["4"]["node_B"]]));
            // No node has id 0: ids start at 1, while 0 appears in the node field of a support or
            // moment that sits on a line or a member instead.
            Assert.Null(model["nodes"]["0"]);
        }

        [Fact]
        public void SectionsCarryTheirMaterials()
        {
            // The four strings are the library path: country, library, shape family and size.
            Assert.Equal(new[] { "American", "AISC", "W shapes", "W10x33" }, model["sections"]["1"]["load_section"].Values<string>());
            Assert.Equal(1, (int)model["sections"]["1"]["material_id"]);
            Assert.Equal("rectangle", (string)model["sections"]["2"]["custom_shape"]["shape"]);
            // Custom shape dimensions sit under custom_shape.dimensions, keyed by letter, with h
            // being 400 here.
            Assert.Equal(400, (double)model["sections"]["2"]["custom_shape"]["dimensions"]["h"]);
            Assert.Equal(2, (int)model["sections"]["2"]["material_id"]);
            // The I-shape's unset fillet radius is 0, not the web thickness before it.
            Assert.Equal(0, (double)model["sections"]["3"]["custom_shape"]["dimensions"]["r"]);
        }

        [Fact]
        public void MaterialsFromTheListAndCustom()
        {
            Assert.Equal(200000, (double)model["materials"]["1"]["elasticity_modulus"]);
            Assert.Equal(30000, (double)model["materials"]["2"]["elasticity_modulus"]);
            Assert.Equal(2400, (double)model["materials"]["2"]["density"]);
            // Read from its saved state, the custom material keeps its one output.
            Assert.Single(result["objects"].First(o => (string)o["id"] == "conc")["outputs"]);
        }

        [Fact]
        public void SupportsOnNodesAndALine()
        {
            // The third support has node 0 and a nodes list instead, since it lies on a line
            // through nodes 2 and 4.
            Assert.Equal(new[] { 1, 3, 0 }, model["supports"].Values().Select(s => (int)s["node"]));
            Assert.Equal("2,4", (string)model["supports"]["3"]["nodes"]);
            // In FFFFSR the S is the fifth of six letters, and of rx, ry and rz the test expects
            // only ry to carry the 500 stiffness.
            Assert.Equal("FFFFSR", (string)model["supports"]["1"]["restraint_code"]);
            // The restraint code output gives the same six-letter string that the support stores.
            Assert.Equal("FFFFSR", (string)Host.Output(result, "rest", "Restraint Code").Single());
            // The spring's stiffness goes in the field of its 'S'.
            Assert.Equal(new[] { 0, 500.0, 0 }, new[] { (double)model["supports"]["1"]["rx"], (double)model["supports"]["1"]["ry"], (double)model["supports"]["1"]["rz"] });
        }

        [Fact]
        public void PlateWithAttributes()
        {
            var plate = model["plates"]["1"];
            Assert.Equal(new[] { 2, 4, 5, 6 }, plate["nodes"].Values<int>());
            Assert.Equal(new[] { 30, 0.05 }, new[] { (double)plate["rotZ"], (double)plate["offset"] });
            // Diaphragm is stored as the text yes, not as a boolean.
            Assert.Equal("yes", (string)plate["diaphragm"]);
            Assert.Equal(0.5, (double)plate["drilling_stiffness_factor"]);
        }

        [Fact]
        public void NodalPointLoadsByPointAndByIdWithVector()
        {
            // Two points, each its own load; a single magnitude applies to both.
            Assert.Equal(new[] { 2, 4, 3 }, model["point_loads"].Values().Select(l => (int)l["node"]));
            // By the order above, load 2 is on node 4 and load 3 is on node 3.
            Assert.Equal(10, (double)model["point_loads"]["2"]["x_mag"]);
            Assert.Equal(-20, (double)model["point_loads"]["3"]["z_mag"]);
            // Integer node ids reach the generic node input as goo.
            Assert.Equal(2, (int)Host.Output(result, "pli", "Point Load").Single()["node"]);
        }

        [Fact]
        public void MomentsOnNodesAndOnAMember()
        {
            var moments = model["moments"].Values().ToList();
            // The third moment has node 0 because it lies on member 3 at position 25.
            Assert.Equal(new[] { 4, 2, 0 }, moments.Select(m => (int)m["node"]));
            // Take(2) checks the load groups of the two nodal moments only.
            Assert.Equal(new[] { "W", "LG" }, moments.Take(2).Select(m => (string)m["load_group"]));
            Assert.Equal(new[] { 3, 25.0 }, new[] { (double)moments[2]["member"], (double)moments[2]["position"] });
        }

        [Fact]
        public void AreaLoadsOfThreeTypes()
        {
            var load = model["area_loads"]["1"];
            Assert.Equal("column_wind_load", (string)load["type"]);
            Assert.Equal("general_one_way", (string)model["area_loads"]["2"]["type"]);
            // Elevations are one comma-joined string, while the nodes and members below are
            // arrays.
            Assert.Equal("0,1.5,3", (string)load["elevations"]);
            Assert.Equal(new[] { 1, 3 }, model["area_loads"]["2"]["nodes"].Values<int>());
            Assert.Equal(30, (double)model["area_loads"]["2"]["distribution_angle"]);
            Assert.Equal(new[] { 1, 3, 2 }, model["area_loads"]["3"]["members"].Values<int>());
        }

        [Fact]
        public void MembersFromPointsSkipAPointFollowedByACurve()
        {
            // The branch holds a point, a line curve from (0,0,0) to (0,0,3), then two points. The
            // point before the curve makes no member, the curve makes one, and the last two points
            // make another.
            var model = Host.Model(Host.Run(@"{""components"":[
              {""id"":""sec"",""type"":""SkyCivSectionCustom"",""menu"":[""Rectangular""],""inputs"":{""Name"":""R1"",""Depth"":300,""Width"":200}},
              {""id"":""mfp"",""type"":""SkyCivMemberFromPoints"",""inputs"":{""Points"":{""tree"":[[[0,0,0],{""linecurve"":[[0,0,0],[0,0,3]]},[4,0,0],[4,0,3]]]}}},
              {""id"":""model"",""type"":""SkyCivAssemble""}],
             ""wires"":[{""from"":""sec.0"",""to"":""mfp.Section""},{""from"":""mfp.0"",""to"":""model.Members""}]}"));
            // Both node_B values sit at z 3: one at the curve's end and one at (4,0,3).
            Assert.Equal(new[] { 3.0, 3 }, model["members"].Values().Select(m => (double)model["nodes"][(string)m["node_B"]]["z"]));
        }

        [Fact]
        public void TextNumbersTakeADotUnderACommaCulture()
        {
            // Runs the host with LANG set to a German locale, where the comma is the decimal
            // separator, to check that dotted text still parses.
            var result = Host.Run(@"{""components"":[
              {""id"":""xyz"",""type"":""SkyCivCreateNodesXYZ"",""inputs"":{""X"":[""1.5""],""Y"":[0],""Z"":[0]}},
              {""id"":""txt"",""type"":""SkyCivCreateNodes"",""inputs"":{""Points"":[""{4.5,5,6}""]}},
              {""id"":""sec"",""type"":""SkyCivSectionCustom"",""menu"":[""Rectangular""],""inputs"":{""Name"":""R1"",""Depth"":300,""Width"":200}},
              {""id"":""attrs"",""type"":""SkyCivMemberAttrs"",""inputs"":{""Node A Offsets"":""0,0,0.1""}},
              {""id"":""mfp"",""type"":""SkyCivMemberFromPoints"",""inputs"":{""Points"":[[0,0,0],[4,0,0]]}},
              {""id"":""blc"",""type"":""SkyCivMemberFromBLC"",""inputs"":{""Brep/Lines/Curves"":[{""line"":[[0,0,0],[0,0,3]]}]}},
              {""id"":""lc"",""type"":""SkyCivLoadCombos"",""inputs"":{""Name"":""X"",""Criteria"":""Strength"",""LoadCases"":[""W"",""L""],""LCFactors"":""1.5,x""}}],
             ""wires"":[{""from"":""sec.0"",""to"":""mfp.Section""},{""from"":""attrs.0"",""to"":""mfp.Member Attrs""},{""from"":""sec.0"",""to"":""blc.Section""},{""from"":""attrs.0"",""to"":""blc.Member Attrs""}]}",
                new Dictionary<string, string> { ["LANG"] = "de_DE.UTF-8" });
            // The text '1.5' must read as 1.5 under that locale.
            Assert.Equal(1.5, (double)Host.Output(result, "xyz", "Nodes").Single()["x"]);
            Assert.Equal(4.5, (double)Host.Output(result, "txt", "Nodes").Single()["x"]);
            // The Node A Offsets text 0,0,0.1 splits on commas, so its third part gives offset_Az
            // as the string 0.1.
            Assert.Equal("0.1", (string)Host.Output(result, "mfp", "Members").Single()["offset_Az"]);
            Assert.Equal("0.1", (string)Host.Output(result, "blc", "Members").Single()["offset_Az"]);
            var combo = Host.Output(result, "lc", "LCombo").Single()["1"];
            // LCFactors 1.5,x pairs with load cases W and L: W takes 1.5, and L takes 0 because x
            // is unreadable.
            Assert.Equal(new[] { 1.5, 0 }, new[] { (double)combo["W"], (double)combo["L"] });
            // A factor that is not a number is 0, with a warning.
            Assert.Contains(result["objects"].First(o => (string)o["id"] == "lc")["messages"], m => ((string)m["text"]).Contains("'x'"));
        }

        [Fact]
        public void MenuPicksAndRecomputesKeepTheDefinition()
        {
            // The after list changes menus once the definition has solved, first the area load to
            // One-Way and then the custom section to Circular.
            var result = Host.Run(@"{""components"":[
              {""id"":""d0"",""param"":""Number"",""value"":300},
              {""id"":""dep"",""param"":""Number""},
              {""id"":""cs"",""type"":""SkyCivSectionCustom"",""menu"":[""Rectangular""],""inputs"":{""Name"":""R1"",""Width"":200}},
              {""id"":""lg0"",""param"":""Text"",""value"":""W""},
              {""id"":""lg"",""param"":""Text""},
              {""id"":""al"",""type"":""SkyCivAreaLoad"",""menu"":[""Two-Way""],""inputs"":{""Corner Node IDs"":[""1,2,3""]}},
              {""id"":""txt"",""type"":""SkyCivCreateNodes"",""inputs"":{""Points"":[""{1,2,3}""]}}],
             ""wires"":[{""from"":""d0"",""to"":""dep""},{""from"":""dep"",""to"":""cs.Depth""},{""from"":""lg0"",""to"":""lg""},{""from"":""lg"",""to"":""al.Load Group""}],
             ""after"":[{""menu"":""al"",""item"":""One-Way""},{""menu"":""cs"",""item"":""Circular""}]}");
            // The shape picked is the one the section takes at once.
            Assert.Equal("circle", (string)Host.Output(result, "cs", "Section").Single()["custom_shape"]["shape"]);
            // Rebuilding the inputs leaves the parameters upstream with their own wires and data.
            Assert.Equal(300, (double)result["objects"].First(o => (string)o["id"] == "dep")["data"][0][0]);
            // Both chains pass through a bare parameter (d0 to dep, lg0 to lg), whose data must
            // survive the rebuilt inputs of the component it feeds.
            Assert.Equal("W", (string)result["objects"].First(o => (string)o["id"] == "lg")["data"][0][0]);
            // Text points are shown in the Rhino document once, however often the component solves.
            Assert.Single(result["rhino"]);
        }

        [Fact]
        public void EveryBranchOfMaterialSectionAndMemberOutputsIsCollectedOnce()
        {
            // Custom materials in two branches; one component makes two sections, so the columns
            // come out once per section, in two branches, and the beam is numbered after both.
            var model = Host.Model(Host.Run("{'components':[{'id':'mat','type':'SkyCivMaterialCustom','inputs':{'Name':{'tree':[['C30'],['C40']]}," +
                "'Young Modulus':30000,'Density':2400,'Yield Strength':30,'Ultimate Strength':35}}," +
                "{'id':'rs','type':'SkyCivSectionCustom','menu':['Rectangular'],'inputs':{'Name':['R1','R2'],'Depth':400,'Width':200}}," +
                "{'id':'bs','type':'SkyCivSectionCustom','menu':['Rectangular'],'inputs':{'Name':'B1','Depth':300,'Width':200}}," +
                "{'id':'cols','type':'SkyCivMemberFromPoints','inputs':{'Points':[[0,0,0],[0,0,3]]}}," +
                "{'id':'beam','type':'SkyCivMemberFromBLC','inputs':{'Brep/Lines/Curves':[{'line':[[0,0,3],[4,0,3]]}]}},{'id':'model','type':'SkyCivAssemble'}]," +
                "'wires':[{'from':'rs.Section','to':'cols.Section'},{'from':'bs.Section','to':'beam.Section'},{'from':'cols.Members','to':'model.Members'},{'from':'beam.Members','to':'model.Members'}]}"));
            // The names C30 and C40 sit in two branches, so two materials come out, in branch
            // order.
            Assert.Equal(new[] { "C30", "C40" }, model["materials"].Values().Select(m => (string)m["name"]));
            // rs has two names, giving R1 and R2, ahead of B1 from bs.
            Assert.Equal(new[] { "R1", "R2", "B1" }, model["sections"].Values().Select(s => (string)s["name"]));
            // cols makes one member per section, ids 1 and 2, so the beam becomes 3.
            Assert.Equal("3", ((JObject)model["members"]).Properties().Last().Name);
        }

        [Fact]
        public void ANullPointOfOneMemberComponentStopsNoOtherComponent()
        {
            // cols has a null third point and is not wired to the model, so only the beam reaches
            // it. Nodes 1 and 2 are the column's (0,0,0) and (0,0,3), so the beam from (0,0,3) to
            // (4,0,3) gets nodes 2 and 3.
            var model = Host.Model(Host.Run("{'components':[{'id':'rs','type':'SkyCivSectionCustom','menu':['Rectangular'],'inputs':{'Name':'R1','Depth':400,'Width':200}}," +
                "{'id':'cols','type':'SkyCivMemberFromPoints','inputs':{'Points':[[0,0,0],[0,0,3],null]}}," +
                "{'id':'beam','type':'SkyCivMemberFromBLC','inputs':{'Brep/Lines/Curves':[{'line':[[0,0,3],[4,0,3]]}]}},{'id':'model','type':'SkyCivAssemble'}]," +
                "'wires':[{'from':'rs.Section','to':'cols.Section'},{'from':'rs.Section','to':'beam.Section'},{'from':'beam.Members','to':'model.Members'}]}"));
            // The column's two points before the null still number nodes 1 and 2.
            Assert.Equal(new[] { 2, 3 }, model["members"].Values().SelectMany(m => new[] { (int)m["node_A"], (int)m["node_B"] }));
        }

        [Fact]
        public void SelfWeightAndLoadCombinations()
        {
            Assert.Equal(-1, (double)model["self_weight"]["1"]["z"]);
            // Combination 1 gives the case SW1 a factor of 1.35.
            Assert.Equal(1.35, (double)model["load_combinations"]["1"]["SW1"]);
            Assert.Equal("SLS", (string)model["load_combinations"]["2"]["name"]);
        }
    }
}
