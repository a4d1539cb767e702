/*
 * Converts line-like Grasshopper inputs into beam objects that carry a cross section and numbered
 * members. SolveInstance reads the cross-section string and every Line input tree, and turns
 * curves, lines, point pairs and arcs into straight Rhino lines. It then builds one beam per line,
 * whose end nodes are the positions of matching entries in the list returned by
 * NodeUtil.GetAllNodes. Member ids come from the static MemberSettings dictionaries keyed by this
 * instance's GUID, so each instance keeps its own id range across solves, and a new instance
 * starts after the highest end id recorded so far. Write and Read save and restore the number of
 * inputs, so extra Line inputs are recreated when a document is opened.
 */
using Constants;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using CalvaDor;
using ZalviVio;
using ZalviVio.Util;
using ZalviVio.Util.NodeOperation;
using ZalviVioUtil;
using Rhino.Geometry;

namespace GhcSeldeZaPlugin
{
    /// <summary>
    /// Grasshopper component with one item-access cross-section input, one or more tree-access Line
    /// inputs and a list output of beams.
    /// </summary>
    public class GhcSeldeZaLine2Beam : GH_Component
    {

        /// <summary>
        /// Holds the member id reached after the latest solve, under the key "endMember".
        /// </summary>
        Dictionary<string, int> startMemberDict = new Dictionary<string, int>();
        public GhcSeldeZaLine2Beam() : base("SeldeZaLine2Beam", "Line2Beam", "Component for Converting Line to Beam and Associate Cross Section with it", "SeldeZa", Constants.IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }

        public override void CreateAttributes()
        {
            m_attributes = new CustomLineAttributes(this);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("CrossSection", "CS", "CrossSection", GH_ParamAccess.item);
            pManager.AddGenericParameter("Line1", "Line1", "Line1", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Beam", "Beam", "Beam", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {


            try
            {
                // These defaults apply when no ids have been recorded yet, so the first instance
                // in a document numbers its members from 1.
                int nodeEndId = 1;
                int nodeStartId = 0;
                int memberEndId = 0;
                int memberStartId = 1;
                // Contains start and end node Id. Start and end Id is used when creating the 3d Model
                MemberIdSettings memberIdSettings = null;
                // Get start and end Id from Dictionary
                if (MemberSettings.memberStartIdDict.ContainsKey(InstanceGuid.ToString()))
                {
                    // A repeat solve of this instance keeps the start id it was given the first
                    // time, so its beams keep the same member ids.
                    MemberSettings.memberStartIdDict.TryGetValue(InstanceGuid.ToString(), out memberStartId);
                    MemberSettings.memberEndIdDict.TryGetValue(InstanceGuid.ToString(), out memberEndId);
                }
                else
                {
                    // On the first solve, numbering starts at the highest end id any instance has
                    // recorded. For example, if another instance stored 4, this one starts at 4,
                    // because stored end ids are one past that instance's last member.
                    if (MemberSettings.memberEndIdDict.Values.Count > 0)
                    { memberStartId = MemberSettings.memberEndIdDict.Values.Max(); }
                    MemberSettings.memberStartIdDict.Add(InstanceGuid.ToString(), memberStartId);
                }




                List<Line> lines = new List<Line>();

                // Node ids used below are positions in this list, so its order decides every
                // member's start and end node id.
                List<NodeCoordinates> existingNodeArray = ZalviVio.Util.NodeUtil.GetAllNodes(OnPingDocument(), InstanceGuid.ToString());
                List<NodeCoordinates>  nodeArray = existingNodeArray;




                List<CalvaDorBeam> beams = new List<CalvaDorBeam>();
                string cs = null;
                // The string is parsed only when at least one line reaches the beam loop.
                DA.GetData("CrossSection", ref cs);


                List<Line> rhinoLines = new List<Line>();
                // Input 0 is CrossSection. Inputs 1 onward are named Line1, Line2 and so on, and
                // they are fetched by those names, which Read must reproduce.
                for (int j = 1; j <= Params.Input.Count - 1; j++)
                {
                    string name = "Line" + j.ToString();
                    GH_Structure<IGH_Goo> branch_line = new GH_Structure<IGH_Goo>();
                    GH_Path pth;
                    DA.GetDataTree(name, out branch_line);
                    for (int m = 0, loopTo1 = branch_line.Branches.Count - 1; m <= loopTo1; m++)
                    {
                        var data = branch_line.Branches[m];
                        pth = branch_line.Paths[m];
                        for (int i = 0; i <= data.Count - 1; i++)
                        {

                            // Only curves that are LineCurve instances are kept, and other curve
                            // types produce no line.
                            if (data[i].TypeName == "Curve")
                            {
                                GH_Curve refCrv = (GH_Curve)data[i];
                                var newRefLine = refCrv.Value;
                                if (newRefLine is Rhino.Geometry.LineCurve)
                                    rhinoLines.Add(((Rhino.Geometry.LineCurve)newRefLine).Line);
                            }
                            else if (data[i].TypeName == "Line")
                            {
                                GH_Line newRefLine = (GH_Line)data[i];
                                var x = new Rhino.Geometry.Point3d(newRefLine.Value.FromX, newRefLine.Value.FromY, newRefLine.Value.FromZ);
                                var y = new Rhino.Geometry.Point3d(newRefLine.Value.ToX, newRefLine.Value.ToY, newRefLine.Value.ToZ);
                                var refLine = new Rhino.Geometry.Line(x, y);
                                rhinoLines.Add(refLine);
                            }
                            else if (data[i].TypeName == "Point")
                            {
                                // Each point is joined to the item after it, so points p0, p1, p2
                                // give lines p0-p1 and p1-p2, and the last item of a branch starts
                                // no line.
                                if (i + 1 > data.Count - 1)
                                    break;
                                GH_Point refPointLeft = (GH_Point)data[i];
                                GH_Point refPointRight = (GH_Point)data[i + 1];
                                var refPointLeftX = new Rhino.Geometry.Point3d(refPointLeft.Value.X, refPointLeft.Value.Y, refPointLeft.Value.Z);
                                var refPointRightY = new Rhino.Geometry.Point3d(refPointRight.Value.X, refPointRight.Value.Y, refPointRight.Value.Z);
                                var refLine = new Rhino.Geometry.Line(refPointLeftX, refPointRightY);
                                rhinoLines.Add(refLine);
                            }
                            else if (data[i].TypeName == "Arc")
                            {
                                // An arc is replaced by its chord from start point to end point,
                                // so its curvature is not carried over.
                                GH_Arc refArc = (GH_Arc)data[i];
                                Arc arc = refArc.Value;
                                var startPnt = arc.StartPoint;
                                var endPnt = arc.EndPoint;
                                var line = new Rhino.Geometry.Line(startPnt, endPnt);
                                rhinoLines.Add(line);
                            }
                        }
                    }
                }

                CalvaDorBeam beam = null;
                foreach (Rhino.Geometry.Line line in rhinoLines)
                {
                    var refEndNodeId = 1;
                    var refNodeId = 1;
                    // Once per instance, this records a node start id equal to the highest node
                    // end id any instance has recorded, or 1 when none exists. The beams below
                    // take their node ids from positions in the existing node list instead.
                    if (MemberSettings.NodeEndIdDict.ContainsKey(InstanceGuid.ToString()))
                    {
                        
                        MemberSettings.NodeEndIdDict.TryGetValue(InstanceGuid.ToString(), out nodeEndId);
                    }
                    else
                    {
                        if (MemberSettings.NodeEndIdDict.Values.Count > 0)
                        {
                            nodeEndId = MemberSettings.NodeEndIdDict.Values.Max();
                            
                        }
                        if(!MemberSettings.NodeStartIdDict.ContainsKey(InstanceGuid.ToString()))
                        MemberSettings.NodeStartIdDict.Add(InstanceGuid.ToString(), nodeEndId);
                    }


                    beam = new CalvaDorBeam();
                    Dictionary<string, NodeCoordinates> nodeIndex = new Dictionary<string, NodeCoordinates>();
                    var apiNodes = new CalvaDorNodes();
                    NodeCoordinates startNodeCoordinates = new NodeCoordinates(line.FromX, line.FromY, line.FromZ);
                    NodeCoordinates endNodeCoordinates = new NodeCoordinates(line.ToX, line.ToY, line.ToZ);
                    // FindIndex returns -1 when no existing node equals the endpoint, and
                    // int.Parse of its text gives back the same number.
                    refNodeId = int.Parse(existingNodeArray.FindIndex(x => x != null && x.Equals(startNodeCoordinates)).ToString());
                    if (!nodeIndex.ContainsKey(refNodeId.ToString()))
                        nodeIndex.Add(refNodeId.ToString(), startNodeCoordinates);
                    refEndNodeId = int.Parse(existingNodeArray.FindIndex(x => x != null && x.Equals(endNodeCoordinates)).ToString());
                    if (!nodeIndex.ContainsKey(refEndNodeId.ToString()))
                        nodeIndex.Add(refEndNodeId.ToString(), endNodeCoordinates);
                    // Lines whose two ends map to the same id are skipped. This covers zero-length
                    // lines sitting on one node, and lines whose ends both miss the node list,
                    // where both ids are -1.
                    if (refNodeId == refEndNodeId)
                        continue;
                    apiNodes.nodes = nodeIndex;
                    // Each beam holds a single member, keyed by its member id.
                    beam.MemberId = memberStartId;
                    beam.calvaDorNodes = apiNodes;
                    Dictionary<string, MemberDefinition> memberIndex = new Dictionary<string, MemberDefinition>();
                    var keyCoordinates =(new List<string>( apiNodes.nodes.Keys));
                    var md = new MemberDefinition();
                    md.startNodeId = refNodeId;
                    md.endNodeId = refEndNodeId;
                    md.startNodeCoordinates = startNodeCoordinates;
                    md.endNodeCoordinates = endNodeCoordinates;

                    string[] sepStr = { "::" };
                    // The cross-section string must split on "::" into at least five non-empty
                    // parts, or the indexing below throws and the catch block rethrows it.
                    string[] values_splits = cs.Split(sepStr, StringSplitOptions.RemoveEmptyEntries);
                    string value_material = values_splits[0];
                    int startindex = value_material.IndexOf("(") + 1;
                    var endindex = value_material.IndexOf(")");
                    // This takes the text between the first pair of parentheses. For a part
                    // "A(12)", the open parenthesis is at 1, so startindex is 2 and endindex is 4,
                    // and the length of 2 gives "12".
                    var sketch_name = value_material.Substring(value_material.IndexOf("(") + 1, endindex - startindex);
                    string value_cs_string = values_splits[4];
                    startindex = value_cs_string.IndexOf("(") + 1;
                    endindex = value_cs_string.IndexOf(")");
                    var section_name = value_cs_string.Substring(value_cs_string.IndexOf("(") + 1, endindex - startindex);
                    var value_cs_trimmed = value_cs_string.Substring(0, startindex - 1);
                    string[] values_formated = { values_splits[1], values_splits[2], values_splits[3], values_splits[4] };
                    // Parts 1 to 4 go to the beam as its cross section, and the number in
                    // parentheses in part 4 becomes the section id. Int32.Parse throws if that
                    // text is not an integer.
                    md.sectionId = Int32.Parse(section_name);
                    memberIndex.Add(memberStartId.ToString(), md);
                    
                    beam.Members = memberIndex;
                    beam.CrossSection = values_formated;
                    beam.MaterialSection = value_material;
                    beams.Add(beam);
                    // For example, starting at 1 with three kept lines gives members 1, 2 and 3
                    // and leaves memberStartId at 4, which is then stored as this instance's end
                    // id.
                    memberStartId += 1;
                }
                memberEndId = memberStartId;




                // The end id is stored on every solve, so later solves that produce more beams
                // extend the recorded range.
                MemberSettings.memberEndIdDict[InstanceGuid.ToString()] = memberStartId;


                // Removing the key first lets Add replace the previous value without a
                // duplicate-key exception.
                startMemberDict.Remove("endMember");
                startMemberDict.Add("endMember", memberStartId);
                string jsonSerializeStr = JsonConvert.SerializeObject(beams);
                
                DA.SetDataList("Beam", beams);



            }
            catch (Exception e)
            {
                // The exception is rethrown as a plain Exception whose message carries the
                // original message and the stack trace text.
                throw new Exception(string.Format("Exception: {0} Trace: {1}", e.Message, e.StackTrace));
            }


        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            var chunk = new GH_IO.Serialization.GH_LooseChunk("Line2BeamData");
            chunk.SetGuid("OriginId", InstanceGuid);
            chunk.SetInt32("Count", Params.Input.Count);
            // This stores the total input count, including CrossSection, under the key that Read
            // looks for.
            writer.SetInt32("Count", Params.Input.Count);
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            int inputCount = 0;
            if (reader.ItemExists("Count"))
            {
                inputCount = reader.GetInt32("Count");

                // CrossSection and Line1 already exist from registration, so Count minus 2 inputs
                // are added. Each is named from the current input count, so a saved Count of 4
                // adds Line2 and then Line3, matching the names SolveInstance fetches.
                for (int i = 2; i <= inputCount - 1; i++)
                {
                    var _Param = new Grasshopper.Kernel.Parameters.Param_GenericObject();
                    _Param.Optional = true;
                    _Param.Name = string.Format("Line{0}", Params.Input.Count);
                    _Param.NickName = string.Format("Line{0}", Params.Input.Count);
                    _Param.Access = GH_ParamAccess.tree;
                    Params.RegisterInputParam(_Param);
                }
            }
            return base.Read(reader);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // You can add image files to your project resources and access them like this:
                return ZalviVio.Properties.Resources.line_2_beam;

            }
        }
        /// <summary>
        /// This fixed GUID identifies the component type in saved documents, so it must stay
        /// unchanged for those documents to load it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("ffa19825-b328-4eed-9d08-7d75ba922bdf"); }
        }
    }
}
