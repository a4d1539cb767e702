/*
 * Turns the geometry on the Points input into beam objects, one per straight segment, each tagged
 * with the section and material parsed from the CrossSection input. Every branch of the tree is
 * scanned: line curves are taken as they are, arcs are replaced by their chord, and neighbouring
 * points are joined into segments. Each segment's rounded end coordinates are looked up in the
 * list of nodes already on the canvas to get node ids. Member ids come from a block kept per
 * component instance in the shared MemberSettings dictionaries, so a newly added component starts
 * numbering after the highest end id recorded so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using ZalviVio;
using ZalviVio.CalvaDor;
using ZalviVio.Util;
using ZalviVioUtil;
using GhcSkyCivPlugin;
using CalvaDor;

using Newtonsoft.Json;

using Rhino.Geometry;

using Constants;

using Line = Rhino.Geometry.Line;

namespace ZalviVio
{
    public class GhcSkyCivPoint2Beam : GH_Component
    {
        public GhcSkyCivPoint2Beam() : base("SkyCivPoint2Beam", "Point2Beam", "Component for Converting Points to Beam and Associate Cross Section", "SkyCiv", IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The cross section arrives as a single string; its '::'-separated parts are parsed
            // again for every beam further down.
            pManager.AddGenericParameter("CrossSection", "CS", "CrossSection", GH_ParamAccess.item);
            // Tree access keeps the branches apart, so points in different branches are never
            // joined into one segment.
            pManager.AddGenericParameter("Points", "Points", "Points", GH_ParamAccess.tree);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Beam", "Beam", "Beam", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                List<CalvaDorBeam> outputBeams = new List<CalvaDorBeam>();
                string selectedCrossSection = null;
                // Stays null when nothing is connected; the first segment's Split then throws, and
                // the catch block below rethrows it.
                DA.GetData("CrossSection", ref selectedCrossSection);
                int startId = 0, endId = 0, currentMaxId = 0;
                List<Line> lines = new List<Line>();

                // Member ids are reserved per component instance, keyed by its GUID. An instance
                // that solved before reuses its stored start id, so a recompute numbers its beams
                // from the same value. A new one starts at the largest end id any instance has
                // stored, or 0 when none has; for example, with stored end ids 5 and 9 it starts
                // at 9.
                if (MemberSettings.memberStartIdDict.ContainsKey(InstanceGuid.ToString()))
                {
                    MemberSettings.memberStartIdDict.TryGetValue(InstanceGuid.ToString(), out currentMaxId);
                    MemberSettings.memberEndIdDict.TryGetValue(InstanceGuid.ToString(), out endId);
                }
                else
                {
                    if (MemberSettings.memberEndIdDict.Values.Count > 0)
                    {
                        currentMaxId = MemberSettings.memberEndIdDict.Values.Max();
                    }
                    MemberSettings.memberStartIdDict.Add(InstanceGuid.ToString(), currentMaxId);
                }

                // ------------------------------------------------------------------------------------------
                // Get already existing nodes from the grasshopper workspace

                List<NodeCoordinates> allNodeCoordinates = NodeUtil.GetAllNodesForPoint2Beam(this.OnPingDocument());
                // ------------------------------------------------------------------------------------------

                GH_Path path;
                string param = "Points";
                GH_Structure<IGH_Goo> ghPoints = new GH_Structure<IGH_Goo>();
                List<Point3d> points = new List<Point3d>();
                DA.GetDataTree(param, out ghPoints);

                int numberOfBranches = ghPoints.Branches.Count;

                for (int i = 0; i < numberOfBranches; i++)
                {
                    List<IGH_Goo> branch = ghPoints.Branches[i];
                    path = ghPoints.Paths[i];
                    // The Point case pairs item j with a following point j + 1. Consecutive points
                    // form a chain, so points A, B, C give lines AB and BC, and the last item is
                    // never read as a start; a curve or arc in the last slot is still read.
                    for (int j = 0; j < branch.Count; j++)
                    {

                        // Items are told apart by their Goo type name. Only curves whose value is
                        // a LineCurve give a segment; other curve types are skipped.
                        if (branch[j].TypeName == "Curve")
                        {
                            GH_Curve currentCurve = (GH_Curve)branch[j];
                            if (currentCurve.Value is LineCurve lineCurve)
                            {
                                lines.Add(lineCurve.Line);
                            }
                        }
                        else if (branch[j].TypeName == "Point" && j + 1 < branch.Count && branch[j + 1].TypeName == "Point")
                        {
                            GH_Point startPoint = (GH_Point)branch[j];
                            GH_Point endPoint = (GH_Point)branch[j + 1];

                            var startPoint3D = new Point3d(startPoint.Value.X, startPoint.Value.Y, startPoint.Value.Z);
                            var endPoint3D = new Point3d(endPoint.Value.X, endPoint.Value.Y, endPoint.Value.Z);
                            Line line1 = new Line(startPoint3D, endPoint3D);
                            lines.Add(line1);
                        }
                        else if (branch[j].TypeName == "Arc")
                        {
                            // An arc becomes the straight chord between its end points, so its
                            // bulge is not kept.
                            GH_Arc currentArc = (GH_Arc)branch[j];
                            Arc arcValue = currentArc.Value;

                            var startPoint3D = arcValue.StartPoint;
                            var endPoint3D = arcValue.EndPoint;

                            Line line1 = new Line(startPoint3D, endPoint3D);
                            lines.Add(line1);
                        }
                    }
                }

                // Each segment becomes one beam holding one member. For example, with a start id
                // of 9 and three segments, the beams get MemberId 9, 10 and 11, and 12 is stored
                // as the end id.
                foreach (var line in lines)
                {
                    int sNodeId = 0, eNodeId = 0;
                    CalvaDorBeam calvaDorBeam = new CalvaDorBeam();
                    // Built fresh for each beam, so the duplicate checks below only compare a
                    // beam's two ends with each other.
                    Dictionary<string, NodeCoordinates> nodes = new Dictionary<string, NodeCoordinates>();
                    CalvaDorNodes calvaDorNodes = new CalvaDorNodes();

                    // Coordinates are rounded to two decimals, halves away from zero, before
                    // matching, so 1.2371 becomes 1.24 and tiny floating differences between a
                    // segment end and a canvas node do not stop the match.
                    var startNodeCoordinates = new NodeCoordinates(Math.Round(line.FromX, 2, MidpointRounding.AwayFromZero),
                        Math.Round(line.FromY, 2, MidpointRounding.AwayFromZero),
                        Math.Round(line.FromZ, 2, MidpointRounding.AwayFromZero));

                    // The node id is the position of the first equal entry in the canvas node
                    // list, or -1 when none matches; the string round trip through TryParse leaves
                    // that number unchanged.
                    string sNodeIndex = allNodeCoordinates.FindIndex(x => (x != null && x.Equals(startNodeCoordinates))).ToString();
                    int.TryParse(sNodeIndex, out sNodeId);

                    // Only ids other than 0 enter the node map, so an end matched at index 0 keeps
                    // id 0 on the member but gets no node entry; an unmatched end is added under
                    // key "-1".
                    if (!nodes.ContainsValue(startNodeCoordinates) && sNodeId != 0 &&
                        !nodes.ContainsKey(sNodeId.ToString()))
                    {
                        nodes.Add(sNodeId.ToString(), startNodeCoordinates);
                    }

                    var endNodeCoordinates = new NodeCoordinates(Math.Round(line.ToX, 2, MidpointRounding.AwayFromZero),
                        Math.Round(line.ToY, 2, MidpointRounding.AwayFromZero),
                        Math.Round(line.ToZ, 2, MidpointRounding.AwayFromZero));

                    string eNodeIndex = allNodeCoordinates.FindIndex(x => (x != null && x.Equals(endNodeCoordinates)))
                        .ToString();
                    int.TryParse(eNodeIndex, out eNodeId);

                    // The end is not added again when its coordinates or id equal the start's, as
                    // on a zero-length segment.
                    if (!nodes.ContainsValue(endNodeCoordinates) && eNodeId != 0 && !nodes.ContainsKey(eNodeId.ToString()))
                    {
                        nodes.Add(eNodeId.ToString(), endNodeCoordinates);
                    }

                    calvaDorNodes.nodes = nodes;

                    // MemberId takes the value before the increment, while the members dictionary
                    // below is keyed with the value after it, one higher.
                    calvaDorBeam.MemberId = currentMaxId;
                    currentMaxId++;

                    calvaDorBeam.calvaDorNodes = calvaDorNodes;

                    MemberDefinition member = new MemberDefinition();

                    List<string> nodeIds = new List<string>(calvaDorNodes.nodes.Keys);

                    member.startNodeId = sNodeId;
                    member.endNodeId = eNodeId;
                    member.startNodeCoordinates = startNodeCoordinates;
                    member.endNodeCoordinates = endNodeCoordinates;

                    Dictionary<string, MemberDefinition> membersDictionary = new Dictionary<string, MemberDefinition>();

                    string[] parentCrossSections = { "::" };
                    // The selection is split on '::' with empty parts dropped, and at least five
                    // parts are needed. Part 0 is the material and part 4 the cross section, each
                    // carrying an id between its first '(' and first ')'. For example,
                    // 'Steel(3)::a::b::c::IPE200(45)' gives material id 3, section id 45 and
                    // section name IPE200.
                    string[] items = selectedCrossSection.Split(parentCrossSections, StringSplitOptions.RemoveEmptyEntries);

                    string material = items[0];

                    int startIndex = material.IndexOf("(") + 1;
                    int endIndex = material.IndexOf(")");
                    string materialId = material.Substring(material.IndexOf("(") + 1, endIndex - startIndex);

                    string crossSection = items[4];

                    startIndex = crossSection.IndexOf("(") + 1;
                    endIndex = crossSection.IndexOf(")");
                    string csId = crossSection.Substring(crossSection.IndexOf("(") + 1, endIndex - startIndex);

                    string csName = crossSection.Substring(0, startIndex - 1);

                    // Parts 1 to 4 are kept as the beam's cross-section path; part 0 is stored
                    // separately as the material text.
                    string[] selections = { items[1], items[2], items[3], items[4] };

                    // Int16.Parse throws on an id that is not a number or lies outside -32768 to
                    // 32767.
                    member.sectionId = Int16.Parse(csId);

                    membersDictionary.Add(currentMaxId.ToString(), member);

                    calvaDorBeam.Members = membersDictionary;
                    calvaDorBeam.CrossSection = selections;
                    calvaDorBeam.MaterialSection = material;
                    outputBeams.Add(calvaDorBeam);

                }
                endId = currentMaxId;

                // The end id is stored on every solve, so the block reserved for this instance
                // grows when later solves produce more beams.
                MemberSettings.memberEndIdDict[InstanceGuid.ToString()] = currentMaxId;

                string lintInJson = JsonConvert.SerializeObject(outputBeams);

                DA.SetDataList("Beam", outputBeams);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message carries the original
                // message and stack trace; the original exception type is not kept.
                throw new Exception($"Exception: {ex.Message} Trace: {ex.StackTrace}");
            }

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return ZalviVio.Properties.Resources.point_2_beam;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved files by this fixed GUID, so changing
            // it stops existing definitions from finding it.
            get { return new Guid("cb8818e8-3f3b-4f3d-97df-35c1a7a7ed56"); }
        }
    }
}
